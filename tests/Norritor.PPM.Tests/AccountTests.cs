using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Xunit;

namespace Norritor.PPM.Tests
{
    // J06-J16: the account jobs run on the device against the server stand-in.
    [Collection("AppSession")]
    public class AccountTests
    {
        private const string Password = "Secret123";

        private static readonly string[] ToNaStart = { "item countryrecyclerview 0", "tap textViewNext", "wait" };

        private static readonly string[] ToFrStart = { "item countryrecyclerview 1", "tap textViewNext", "wait", "item languagerecyclerview 1", "tap textViewNext", "wait" };

        // A user made on the server as sign-up would (country 1 NA, 2 France), verified unless asked otherwise.
        private static void Register(AppTestHost app, string email, int countryId, bool verify = true)
        {
            using (var http = new HttpClient())
            {
                http.PostAsJsonAsync(app.Server.Url + "/api/Global/Account/Register", new
                {
                    CountryId = countryId, EmailAddress = email, Password, FirstName = "Ann", LastName = "Martin", Zip = "75001", BusinessId = 1, LanguageId = 1,
                    IsTCAccepted = true, IsPolicyAccepted = true, SecurityAnswers = new[] { new { SecurityQuestionId = 3, Answer = "Rex" } }, Markets = new[] { new { MarketId = 1 } }
                }, new System.Text.Json.JsonSerializerOptions()).Result.EnsureSuccessStatusCode();
                for (int i = 0; i < 50 && !File.Exists(Path.Combine(app.Server.StateDir, "state.json")); i++)
                {
                    System.Threading.Thread.Sleep(100);
                }
                var code = (string)app.Server.User(email)["ActivationCode"];
                if (verify && code != null)
                {
                    http.GetStringAsync($"{app.Server.Url}/api/Global/Account/ValidateTokenForNa?email={email}&otp={code}").Wait();
                }
            }
        }

        // The devices the server keeps registered for the e-mail.
        private static int Devices(AppTestHost app, string email) =>
            (JsonNode.Parse(File.ReadAllText(Path.Combine(app.Server.StateDir, "state.json")))["devices"]?.AsArray() ?? new JsonArray())
            .Count(x => (string)x["RegistrationId"] == email);

        // A password as the server keeps it.
        private static string Hash(string password) => System.Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(password)));

        private static string[] LogIn(string email, string password = Password) =>
            ToNaStart.Concat(new[] { "tap loginbtn", "type emailEtext " + email, "type passwordEtext " + password, "tap loginbtn", "wait 3000" }).ToArray();

        [Fact]
        public void SignUpInNaChecksTheAddressFirstAndEndsAtEmailVerification()
        {
            using (var app = new AppTestHost())
            {
                app.Run(ToNaStart);
                var screen = app.Run("tap registerbtn", "wait", "type checkUserEmailEt bob@", "tap checkUserEmailBtn", "screen");
                Assert.Contains("checkUserEmailError  TextView  \"Please enter a valid email address.\"", screen);
                screen = app.Run("type checkUserEmailEt bob@example.com", "tap checkUserEmailBtn", "wait", "tap signupBtn", "screen");
                Assert.Contains("firstNameError  TextView  \"Please enter your first name.\"", screen);
                Assert.Contains("zipCodeError  TextView  \"Please enter a valid zip code.\"", screen);
                Assert.Contains("businessTypeError  TextView  \"Please select your business type.\"", screen);
                screen = app.Run("type firstNameEt Bob", "type lastNameEt Smith", "type zipcodeEt 12345", "tap businessTypeTv", "item listview 0",
                    "type passwordEt Secret123", "type confirmPasswordEt Secret12", "tap signupBtn", "screen");
                Assert.Contains("businessTypeError  TextView  \"Please select your markets.\"", screen);
                Assert.Contains("Your password and confirmation password do not match.", screen);
                screen = app.Run("tap businessMarketTv 1", "type confirmPasswordEt Secret123", "tap signupBtn", "screen");
                Assert.Contains("btnAgree  Button  \"Agree\"", screen);
                screen = app.Run("tap btnAgree", "wait", "screen");
                Assert.Contains("activity: VerifyYourEmailActivity", screen);
                var user = app.Server.User("bob@example.com");
                Assert.False((bool)user["IsVerified"]);
                Assert.NotNull((string)user["ActivationCode"]);
                Assert.Equal(2, (int)user["Markets"][0]["MarketId"]);
            }
        }

        [Fact]
        public void VerifyEmailRejectsAWrongCodeResendsAndAcceptsTheNewOne()
        {
            using (var app = new AppTestHost())
            {
                Register(app, "bob@example.com", 1, verify: false);
                app.Run(LogIn("bob@example.com"));
                Assert.Contains("message: Your email address is not verified yet.", app.Run("screen"));
                app.Run("tap \"OK\"", "wait");
                var first = (string)app.Server.User("bob@example.com")["ActivationCode"];
                var screen = app.Run("type input 999999", "tap loginbtn", "wait", "screen");
                Assert.Contains("activity: VerifyYourEmailActivity", screen);
                Assert.Contains("message: The code is invalid or has expired.", screen);
                screen = app.Run("tap \"OK\"", "tap resend_btn", "wait", "screen");
                Assert.Contains("toast: A new activation code has been sent", screen);
                var code = (string)app.Server.User("bob@example.com")["ActivationCode"];
                Assert.NotEqual(first, code);
                screen = app.Run("type input " + code, "tap loginbtn", "wait", "screen");
                Assert.Contains("message: Your email address has been verified.", screen);
                Assert.Contains("activity: LoginActivity", app.Run("tap \"OK\"", "screen"));
                Assert.True((bool)app.Server.User("bob@example.com")["IsVerified"]);
            }
        }

        [Fact]
        public void LogInShowsTheFirstFieldErrorAndTheServersRefusal()
        {
            using (var app = new AppTestHost())
            {
                Register(app, "bob@example.com", 1);
                app.Run(ToNaStart);
                app.Run("tap loginbtn", "tap loginbtn");
                Assert.Contains("wronglogin  TextView  \"Enter email\"", app.Run("screen"));
                Assert.Contains("\"Please enter a valid e-mail address.\"", app.Run("type emailEtext bob@ex", "tap loginbtn", "screen"));
                Assert.Contains("wronglogin  TextView  \"Enter password\"", app.Run("type emailEtext bob@example.com", "tap loginbtn", "screen"));
                var screen = app.Run("type passwordEtext Wrong1234", "tap loginbtn", "wait", "screen");
                Assert.Contains("wronglogin  TextView  \"The email address or password is incorrect.\"", screen);
                Assert.Contains("activity: LoginActivity", screen);
            }
        }

        [Fact]
        public void LogInRegistersTheDeviceAndDownloadsTheDataOnToHome()
        {
            using (var app = new AppTestHost())
            {
                Register(app, "bob@example.com", 1);
                app.Run(LogIn("bob@example.com"));
                var screen = app.Run("screen");
                Assert.Contains("activity: HomeActivity", screen);
                Assert.Contains("products_navigation  TextView  \"Products\"", screen);
                Assert.Contains("\"Ann Martin\"", app.Run("tap ic_user_account_icon", "wait", "screen"));
                Assert.True(Devices(app, "bob@example.com") > 0);
            }
        }

        [Fact]
        public void SignUpOutsideNaAsksASecurityQuestionAndGoesStraightToTheDataDownload()
        {
            using (var app = new AppTestHost())
            {
                app.Run(ToFrStart);
                var screen = app.Run("tap registerbtn", "wait", "type emailEt ann@", "type passwordEt abc", "tap signupBtn", "screen");
                Assert.Contains("emailError  TextView  \"Please enter a valid email address.\"", screen);
                Assert.Contains("securityQuestionError  TextView  \"Please select a security question.\"", screen);
                Assert.Contains("Your password and confirmation password do not match.", screen);
                app.Run("type firstNameEt Ann", "type lastNameEt Martin", "type emailEt ann@example.fr", "type zipcodeEt 75001", "tap businessTypeTv", "item listview 0",
                    "tap businessMarketTv 0", "type passwordEt Secret123", "type confirmPasswordEt Secret123", "tap securityQuestionTv", "item listview 0", "type securityQuestionEt Rex");
                screen = app.Run("tap signupBtn", "tap btnDisAgree", "screen");
                Assert.Contains("message: By disagreeing with the Norritor Terms", screen);
                screen = app.Run("tap \"OK\"", "tap signupBtn", "tap btnTerms", "wait", "screen");
                Assert.Contains("activity: TermsAndPrivacyActivity", screen);
                Assert.Contains("tv_title  TextView  \"Terms of Use\"", screen);
                screen = app.Run("back", "tap signupBtn", "tap btnAgree", "wait 3000", "screen");
                Assert.Contains("activity: HomeActivity", screen);
                var user = app.Server.User("ann@example.fr");
                Assert.True((bool)user["IsVerified"]);
                Assert.Equal("Rex", (string)user["SecurityAnswers"][0]["Answer"]);
                Assert.True(Devices(app, "ann@example.fr") > 0);
            }
        }

        [Fact]
        public void ForgotPasswordOutsideNaAnswersTheQuestionThenTheTemporaryPasswordMustBeChanged()
        {
            using (var app = new AppTestHost())
            {
                Register(app, "ann@example.fr", 2);
                app.Run(ToFrStart);
                var screen = app.Run("tap loginbtn", "tap forgotpasswordLabel", "wait", "type forgotPwdEmail nobody@example.fr", "tap submitBtn", "wait", "screen");
                Assert.Contains("toast: Email Does Not Exist", screen);
                screen = app.Run("type forgotPwdEmail ann@example.fr", "tap submitBtn", "wait", "screen");
                Assert.Contains("\"Security Question: What was the name of your first pet?\"", screen);
                Assert.Contains("toast: Security Answer Failure", app.Run("type forgotPwdEmail Max", "tap submitBtn", "wait", "screen"));
                screen = app.Run("type forgotPwdEmail Rex", "tap submitBtn", "wait", "screen");
                Assert.Contains("toast: Password Sent", screen);
                Assert.Contains("activity: LoginActivity", screen);
                var temporary = (string)app.Server.User("ann@example.fr")["TemporaryPassword"];
                screen = app.Run("type emailEtext ann@example.fr", "type passwordEtext " + temporary, "tap loginbtn", "wait", "screen");
                Assert.Contains("message: Your password does not meet the current requirements.", screen);
                screen = app.Run("tap \"OK\"", "wait", "type changePasswordCurrentPasswordEt " + temporary, "type changePasswordNewPasswordEt NewPass123",
                    "type changepasswordconfirmpasswordcurrentpasswordEt NewPass123", "tap updatepasswordBtn", "wait", "screen");
                Assert.Contains("message: Passwordchangedsuccessfully", screen);
                Assert.False((bool)app.Server.User("ann@example.fr")["MustChangePassword"]);
                Assert.Equal(Hash("NewPass123"), (string)app.Server.User("ann@example.fr")["PasswordHash"]);
            }
        }

        [Fact]
        public void ForgotPasswordInNaSetsTheNewPasswordWithTheMailedCode()
        {
            using (var app = new AppTestHost())
            {
                Register(app, "bob@example.com", 1);
                app.Run(ToNaStart);
                var screen = app.Run("tap loginbtn", "tap forgotpasswordLabel", "wait", "type forgotPwdEmail bob@example.com", "tap submitBtn", "wait",
                    "type temporaryCodeET 123", "type newPasswordET abc", "tap submitBtn", "screen");
                Assert.Contains("temporaryCodeError  TextView  \"The code is invalid or has expired.\"", screen);
                Assert.Contains("newPasswordError  TextView  \"The password needs at least 8 characters", screen);
                var code = (string)app.Server.User("bob@example.com")["TemporaryCode"];
                screen = app.Run("type temporaryCodeET " + code, "type newPasswordET NewPass123", "type confirmPasswordET NewPass123", "tap submitBtn", "wait", "screen");
                Assert.Contains("message: Your password has been changed.", screen);
                Assert.Contains("activity: LoginActivity", app.Run("tap \"OK\"", "screen"));
                Assert.Contains("activity: HomeActivity", app.Run("type emailEtext bob@example.com", "type passwordEtext NewPass123", "tap loginbtn", "wait 3000", "screen"));
            }
        }

        [Fact]
        public void ChangePasswordFromAccountOutsideNaAsksTheSecurityQuestionAndTheCurrentPassword()
        {
            using (var app = new AppTestHost())
            {
                Register(app, "ann@example.fr", 2);
                app.Run(LogIn("ann@example.fr"));
                var screen = app.Run("tap ic_user_account_icon", "wait", "tap change_password_layout", "wait", "type answer Max", "tap btn_submit", "wait", "screen");
                Assert.Contains("securityQuestion  EditText  \"What was the name of your first pet?\"", screen);
                Assert.Contains("toast: Security Answer Failure", screen);
                screen = app.Run("type answer Rex", "tap btn_submit", "wait", "type changePasswordCurrentPasswordEt Secret12", "type changePasswordNewPasswordEt NewPass123",
                    "type changepasswordconfirmpasswordcurrentpasswordEt NewPass123", "tap updatepasswordBtn", "wait", "screen");
                Assert.Contains("message: The email address or password is incorrect.", screen);
                screen = app.Run("tap \"OK\"", "type changePasswordCurrentPasswordEt Secret123", "tap updatepasswordBtn", "wait", "screen");
                Assert.Contains("message: Passwordchangedsuccessfully", screen);
                Assert.Contains("activity: AccountActivity", app.Run("tap \"OK\"", "wait", "screen"));
                Assert.Equal(Hash("NewPass123"), (string)app.Server.User("ann@example.fr")["PasswordHash"]);
            }
        }

        [Fact]
        public void LogOutUnregistersTheDeviceDropsThePushTokenAndReturnsToTheStart()
        {
            using (var app = new AppTestHost())
            {
                Register(app, "bob@example.com", 1);
                app.Run(LogIn("bob@example.com"));
                var screen = app.Run("tap ic_user_account_icon", "wait", "tap logoutText", "screen");
                Assert.Contains("message: Logout Alert", screen);
                screen = app.Run("tap \"Yes\"", "wait 2000", "screen");
                Assert.Contains("activity: MainActivity", screen);
                Assert.Contains("FirebaseInstanceId.DeleteInstanceId", Android.StandIn.ServiceLog.Calls);
                Assert.Equal(0, Devices(app, "bob@example.com"));
            }
        }
    }
}
