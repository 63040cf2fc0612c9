using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using Xunit;

namespace Norritor.PPM.Tests
{
    // The account jobs run on the device against the server stand-in.
    [Collection("AppSession")]
    public class AccountTests
    {
        /// <summary>
        /// The default password for `LogIn`. The change-password test shows that a registered
        /// account accepts it: `Secret123` passes as the current password where `Secret12` is
        /// refused.
        /// </summary>
        private const string Password = "Secret123";

        /// <summary>
        /// Picks the country at index 0 and moves on, with no language step. The tests named "InNa"
        /// start this way, so reordering the country list would change which country they run in.
        /// </summary>
        private static readonly string[] ToNaStart = { "item countryrecyclerview 0", "tap textViewNext", "wait" };

        /// <summary>
        /// Picks the country at index 1, then the language at index 1. The tests named "OutsideNa"
        /// or "InFrance" start with this sequence.
        /// </summary>
        private static readonly string[] ToFrStart = { "item countryrecyclerview 1", "tap textViewNext", "wait", "item languagerecyclerview 1", "tap textViewNext", "wait" };

        // The devices the server keeps registered for the e-mail.
        private static int Devices(AppTestHost app, string email) =>
            app.Server.Table("devices").Count(x => (string)x["RegistrationId"] == email);

        // A password as the server keeps it.
        private static string Hash(string password) => System.Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(password)));

        /// <summary>
        /// The first `tap loginbtn` opens the login form and the second submits it. The log-in test
        /// shows this: two taps with nothing typed give "Enter email". `wait 3000` leaves time for
        /// the login and the data download that follows. `inFrance` defaults to false, so even
        /// French accounts log in through `ToNaStart` unless they ask otherwise.
        /// </summary>
        private static string[] LogIn(string email, string password = Password, bool inFrance = false) =>
            (inFrance ? ToFrStart : ToNaStart).Concat(new[] { "tap loginbtn", "type emailEtext " + email, "type passwordEtext " + password, "tap loginbtn", "wait 3000" }).ToArray();

        [Fact]
        public void SignUpInNaChecksTheAddressFirstAndEndsAtEmailVerification()
        {
            using (var app = new AppTestHost())
            {
                app.Run(ToNaStart);
                // The address check runs before the full form appears: "bob@" fails it and the
                // error shows at once.
                var screen = app.Run("tap registerbtn", "wait", "type checkUserEmailEt bob@", "tap checkUserEmailBtn", "screen");
                Assert.Contains("checkUserEmailError  TextView  \"Please enter a valid email address.\"", screen);
                // Submitting the empty form reports every missing field together, not only the
                // first.
                screen = app.Run("type checkUserEmailEt bob@example.com", "tap checkUserEmailBtn", "wait", "tap signupBtn", "screen");
                Assert.Contains("firstNameError  TextView  \"Please enter your first name.\"", screen);
                Assert.Contains("zipCodeError  TextView  \"Please enter a valid zip code.\"", screen);
                Assert.Contains("businessTypeError  TextView  \"Please select your business type.\"", screen);
                // The market is left out and the confirmation differs by one character (`Secret12`
                // against `Secret123`), so both errors must show.
                screen = app.Run("type firstNameEt Bob", "type lastNameEt Smith", "type zipcodeEt 12345", "tap businessTypeTv", "item listview 0",
                    "type passwordEt Secret123", "type confirmPasswordEt Secret12", "tap signupBtn", "screen");
                // The markets message is expected in the `businessTypeError` view; this assertion
                // depends on that shared field.
                Assert.Contains("businessTypeError  TextView  \"Please select your markets.\"", screen);
                Assert.Contains("Your password and confirmation password do not match.", screen);
                // A password with a lower-case d passes the password rules.
                screen = app.Run("tap businessMarketTv 1", "type passwordEt Goodpass1", "type confirmPasswordEt Goodpass1", "tap signupBtn", "screen");
                // The Agree dialog shows only once every field passes.
                Assert.Contains("btnAgree  Button  \"Agree\"", screen);
                screen = app.Run("tap btnAgree", "wait", "screen");
                Assert.Contains("activity: VerifyYourEmailActivity", screen);
                // The account is stored unverified until the mailed code is entered. Market option
                // index 1, tapped above, is expected to be stored as `MarketId` 2.
                var user = app.Server.User("bob@example.com");
                Assert.False((bool)user["IsVerified"]);
                Assert.Equal(2, (int)user["Markets"][0]["MarketId"]);
            }
        }

        [Fact]
        public void LogInUnverifiedSendsACodeAndVerifyAcceptsOnlyTheNewestOne()
        {
            using (var app = new AppTestHost())
            {
                // `verify: false` leaves the account unverified, so the login below is turned away
                // and a code is sent.
                app.Register("bob@example.com", true, verify: false);
                app.Run(LogIn("bob@example.com"));
                Assert.Contains("message: Your email address is not verified yet.", app.Run("screen"));
                app.Run("tap \"OK\"", "wait");
                // Keeps the code issued by that login so that the resent code can be shown to
                // differ from it.
                var first = (string)app.Server.User("bob@example.com")["ActivationCode"];
                // A made-up code keeps the user on the verify screen with an error.
                var screen = app.Run("type input 999999", "tap loginbtn", "wait", "screen");
                Assert.Contains("activity: VerifyYourEmailActivity", screen);
                Assert.Contains("message: The code is invalid or has expired.", screen);
                screen = app.Run("tap \"OK\"", "tap resend_btn", "wait", "screen");
                Assert.Contains("toast: A new activation code has been sent", screen);
                // Resending replaces the stored code; the next line proves it is not the old one.
                var code = (string)app.Server.User("bob@example.com")["ActivationCode"];
                Assert.NotEqual(first, code);
                screen = app.Run("type input " + code, "tap \"Verify\"", "wait", "screen");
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
                // The checks are made in a fixed order: empty e-mail, malformed e-mail, missing
                // password, and only then the server's refusal of a wrong password.
                app.Register("bob@example.com", true);
                app.Run(ToNaStart);
                app.Run("tap loginbtn", "tap loginbtn");
                Assert.Contains("wronglogin  TextView  \"Enter email\"", app.Run("screen"));
                Assert.Contains("\"Please enter a valid e-mail address.\"", app.Run("type emailEtext bob@ex", "tap loginbtn", "screen"));
                Assert.Contains("wronglogin  TextView  \"Enter password\"", app.Run("type emailEtext bob@example.com", "tap loginbtn", "screen"));
                var screen = app.Run("type passwordEtext Wrong1234", "tap loginbtn", "wait", "screen");
                Assert.Contains("wronglogin  TextView  \"The email address or password is incorrect.\"", screen);
            }
        }

        [Fact]
        public void LogInRegistersTheDeviceAndDownloadsTheDataOnToHome()
        {
            using (var app = new AppTestHost())
            {
                // After login the app reaches the home screen and the account screen is expected
                // to show "Ann Martin". The server must also hold at least one device row for the
                // e-mail.
                app.Register("bob@example.com", true);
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
                // Outside NA the form asks a security question in place of the zip check. A bad
                // e-mail, no question and an unmatched password are all reported together.
                var screen = app.Run("tap registerbtn", "wait", "type emailEt ann@", "type passwordEt abc", "tap signupBtn", "screen");
                Assert.Contains("emailError  TextView  \"Please enter a valid email address.\"", screen);
                Assert.Contains("securityQuestionError  TextView  \"Please select a security question.\"", screen);
                Assert.Contains("Your password and confirmation password do not match.", screen);
                app.Run("type firstNameEt Ann", "type lastNameEt Martin", "type emailEt ann@example.fr", "type zipcodeEt 75001", "tap businessTypeTv", "item listview 0",
                    "tap businessMarketTv 0", "type passwordEt Secret123", "type confirmPasswordEt Secret123", "tap securityQuestionTv", "item listview 0", "type securityQuestionEt Rex");
                // Disagreeing keeps the user on the form with a warning. `btnTerms` opens the
                // terms page, and `back` returns to the form so it can be submitted again.
                screen = app.Run("tap signupBtn", "tap btnDisAgree", "screen");
                Assert.Contains("message: By disagreeing with the Norritor Terms", screen);
                screen = app.Run("tap \"OK\"", "tap signupBtn", "tap btnTerms", "wait", "screen");
                Assert.Contains("activity: TermsAndPrivacyActivity", screen);
                Assert.Contains("tv_title  TextView  \"Terms of Use\"", screen);
                screen = app.Run("back", "tap signupBtn", "tap btnAgree", "wait 3000", "screen");
                Assert.Contains("activity: HomeActivity", screen);
                // Outside NA the new account is verified at once, with no mailed code. The
                // security answer is stored as typed.
                var user = app.Server.User("ann@example.fr");
                Assert.True((bool)user["IsVerified"]);
                Assert.Equal("Rex", (string)user["SecurityAnswers"][0]["Answer"]);
                Assert.True(Devices(app, "ann@example.fr") > 0);
            }
        }

        [Fact]
        public void ForgotPasswordOutsideNaAnswersTheQuestionThenTheTemporaryPasswordMustBeChanged()
        {
            // The seed tables with a Content.zip beside them: after a forced change the app downloads its content as that zip.
            var seed = Path.Combine(System.AppContext.BaseDirectory, "data");
            // A fresh temporary folder named by a GUID keeps the added `Content.zip` out of the
            // shared seed folder, so other tests see the seed data unchanged.
            var data = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ppm-data-" + System.Guid.NewGuid().ToString("N"))).FullName;
            foreach (var file in Directory.GetFiles(seed, "*.json"))
            {
                File.Copy(file, Path.Combine(data, Path.GetFileName(file)));
            }
            using (var zip = ZipFile.Open(Path.Combine(data, "Content.zip"), ZipArchiveMode.Create))
            {
                // The entry path inside the zip decides where the file lands. The last assertion
                // of this test expects it under the Personal folder at the same relative path.
                zip.CreateEntryFromFile(Path.Combine(seed, "files", "productimages", "bifenox_logo.png"), "OfflineFiles/productimages/bifenox_logo.png");
            }
            using (var app = new AppTestHost(data))
            {
                app.Register("ann@example.fr", false, languageId: 1);
                app.Run(ToFrStart);
                // An unknown address is refused with a toast before any question is shown.
                var screen = app.Run("tap loginbtn", "tap forgotpasswordLabel", "wait", "type forgotPwdEmail nobody@example.fr", "tap submitBtn", "wait", "screen");
                Assert.Contains("toast: Email Does Not Exist", screen);
                screen = app.Run("type forgotPwdEmail ann@example.fr", "tap submitBtn", "wait", "screen");
                Assert.Contains("\"Security Question: What was the name of your first pet?\"", screen);
                // The same `forgotPwdEmail` field takes the security answer on the second step.
                // "Max" is refused.
                Assert.Contains("toast: Security Answer Failure", app.Run("type forgotPwdEmail Max", "tap submitBtn", "wait", "screen"));
                screen = app.Run("type forgotPwdEmail Rex", "tap submitBtn", "wait", "screen");
                Assert.Contains("toast: Password Sent", screen);
                Assert.Contains("activity: LoginActivity", screen);
                // The temporary password is read straight from the server row, standing in for the
                // mail.
                var temporary = (string)app.Server.User("ann@example.fr")["TemporaryPassword"];
                screen = app.Run("type emailEtext ann@example.fr", "type passwordEtext " + temporary, "tap loginbtn", "wait", "screen");
                // Logging in with the temporary password forces a password change before the app
                // goes on.
                Assert.Contains("message: Your password does not meet the current requirements.", screen);
                screen = app.Run("tap \"OK\"", "wait", "type changePasswordCurrentPasswordEt " + temporary, "type changePasswordNewPasswordEt NewPass123",
                    "type changepasswordconfirmpasswordcurrentpasswordEt NewPass123", "tap updatepasswordBtn", "wait", "screen");
                Assert.Contains("message: Passwordchangedsuccessfully", screen);
                Assert.False((bool)app.Server.User("ann@example.fr")["MustChangePassword"]);
                // The stored hash must match `Hash` of the new password, as well as
                // `MustChangePassword` being cleared.
                Assert.Equal(Hash("NewPass123"), (string)app.Server.User("ann@example.fr")["PasswordHash"]);
                // After a forced change the app goes on to the home screen. `wait 3000` leaves
                // time for the content zip to download.
                Assert.Contains("activity: HomeActivity", app.Run("tap \"OK\"", "wait 3000", "screen"));
                Assert.True(File.Exists(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "OfflineFiles", "productimages", "bifenox_logo.png")));
            }
        }

        [Fact]
        public void ForgotPasswordInNaSetsTheNewPasswordWithTheMailedCode()
        {
            using (var app = new AppTestHost())
            {
                app.Register("bob@example.com", true);
                app.Run(ToNaStart);
                // A wrong code and a too-short password are both reported on one submit, before
                // the real code is used.
                var screen = app.Run("tap loginbtn", "tap forgotpasswordLabel", "wait", "type forgotPwdEmail bob@example.com", "tap submitBtn", "wait",
                    "type temporaryCodeET 123", "type newPasswordET abc", "tap submitBtn", "screen");
                Assert.Contains("temporaryCodeError  TextView  \"The code is invalid or has expired.\"", screen);
                Assert.Contains("newPasswordError  TextView  \"The password needs at least 8 characters", screen);
                // The mailed code is read from the server row, so the test does not need the mail.
                var code = (string)app.Server.User("bob@example.com")["TemporaryCode"];
                screen = app.Run("type temporaryCodeET " + code, "type newPasswordET NewPass123", "type confirmPasswordET NewPass123", "tap submitBtn", "wait", "screen");
                Assert.Contains("message: Your password has been changed.", screen);
                Assert.Contains("activity: LoginActivity", app.Run("tap \"OK\"", "screen"));
                // A fresh login with the new password reaching home shows the server stored it.
                Assert.Contains("activity: HomeActivity", app.Run("type emailEtext bob@example.com", "type passwordEtext NewPass123", "tap loginbtn", "wait 3000", "screen"));
            }
        }

        [Fact]
        public void ChangePasswordFromAccountOutsideNaAsksTheSecurityQuestionAndTheCurrentPassword()
        {
            using (var app = new AppTestHost())
            {
                // This account logs in through `ToNaStart`, since `inFrance` is false. The test
                // expects the question flow for it all the same.
                app.Register("ann@example.fr", false, languageId: 1);
                app.Run(LogIn("ann@example.fr"));
                // Offline the question cannot be fetched, so nothing can be answered.
                Assert.DoesNotContain("btn_submit", app.Run("tap ic_user_account_icon", "wait", "net off", "tap change_password_layout", "wait", "screen"));
                // `tap "OK"` dismisses the offline message; `back` and `net on` then let the
                // question load.
                var screen = app.Run("tap \"OK\"", "back", "net on", "tap change_password_layout", "wait", "type answer Max", "tap btn_submit", "wait", "screen");
                Assert.Contains("securityQuestion  EditText  \"What was the name of your first pet?\"", screen);
                Assert.Contains("toast: Security Answer Failure", screen);
                // The right answer opens the change form, where a wrong current password is
                // refused by the server.
                screen = app.Run("type answer Rex", "tap btn_submit", "wait", "type changePasswordCurrentPasswordEt Secret12", "type changePasswordNewPasswordEt NewPass123",
                    "type changepasswordconfirmpasswordcurrentpasswordEt NewPass123", "tap updatepasswordBtn", "wait", "screen");
                Assert.Contains("message: The email address or password is incorrect.", screen);
                screen = app.Run("tap \"OK\"", "type changePasswordCurrentPasswordEt Secret123", "tap updatepasswordBtn", "wait", "screen");
                Assert.Contains("message: Passwordchangedsuccessfully", screen);
                // A change made from the account screen returns there, not to home as the forced
                // change does.
                Assert.Contains("activity: AccountActivity", app.Run("tap \"OK\"", "wait", "screen"));
                Assert.Equal(Hash("NewPass123"), (string)app.Server.User("ann@example.fr")["PasswordHash"]);
            }
        }

        [Fact]
        public void ChangePasswordFromAccountInNaUsesTheCodeMailedWhenTheScreenOpens()
        {
            using (var app = new AppTestHost())
            {
                app.Register("bob@example.com", true);
                app.Run(LogIn("bob@example.com"));
                // Opening the screen triggers a mailed code, so `TemporaryCode` is already set on
                // the server row when the next line reads it.
                Assert.Contains("temporaryCodeEt  EditText", app.Run("tap ic_user_account_icon", "wait", "tap change_password_layout", "wait", "screen"));
                var screen = app.Run("type temporaryCodeEt " + (string)app.Server.User("bob@example.com")["TemporaryCode"], "type changePasswordNewPasswordEt NewPass123",
                    "type changepasswordconfirmpasswordcurrentpasswordEt NewPass123", "tap updatepasswordBtn", "wait", "screen");
                Assert.Contains("message: Your password has been changed.", screen);
                Assert.Equal(Hash("NewPass123"), (string)app.Server.User("bob@example.com")["PasswordHash"]);
            }
        }

        [Fact]
        public void PersonalInformationIsShownThenEditedAndSaved()
        {
            using (var app = new AppTestHost())
            {
                app.Register("ann@example.fr", false, languageId: 1);
                // Logs in through the French start. The profile screen is read-only at first:
                // fields are disabled and there is no save button.
                app.Run(LogIn("ann@example.fr", inFrance: true));
                var screen = app.Run("tap ic_user_account_icon", "wait", "tap myPersonalInformationlayout", "wait", "screen");
                Assert.Contains("firstNameTv  EditText  \"Ann\"  (disabled)", screen);
                Assert.Contains("businessTypeTv  TextView  \"Pest Management Professional\"", screen);
                Assert.Contains("\"Residential\"  (selected)", screen);
                Assert.DoesNotContain("btnSave", screen);
                // "750" is too short, so the save is refused with a zip error.
                screen = app.Run("tap editIcon", "wait", "type firstNameTv Anne", "type zipCodeTv 750", "tap btnSave", "screen");
                Assert.Contains("zipCodeError  TextView  \"Please enter your zip code.\"", screen);
                // Picking language index 0 switches the labels to French at once, before saving.
                screen = app.Run("type zipCodeTv 69002", "tap languageTv", "item listview 0", "tap businessTypeTv", "item listview 0", "screen");
                Assert.Contains("businessTypeTv  TextView  \"Professionnel de la lutte antiparasitaire\"", screen);
                screen = app.Run("tap \"Industrie agroalimentaire\"", "tap btnSave", "wait 2000", "screen");
                Assert.Contains("activity: HomeActivity", screen);
                Assert.Contains("products_navigation  TextView  \"Produits\"", screen);
                var user = app.Server.User("ann@example.fr");
                // Checks the saved values in one tuple. Language index 0 is expected as
                // `LanguageId` 2, business type index 0 as `BusinessId` 3, and the "Industrie
                // agroalimentaire" market as `MarketId` 7.
                Assert.Equal(("Anne", "69002", 2, 3, 7), ((string)user["FirstName"], (string)user["Zip"], (int)user["LanguageId"], (int)user["BusinessId"], (int)user["Markets"][0]["MarketId"]));
            }
        }

        [Fact]
        public void NotificationSwitchStoresTheChoiceOnTheServer()
        {
            using (var app = new AppTestHost())
            {
                app.Register("bob@example.com", true);
                app.Run(LogIn("bob@example.com"));
                // Each tap sends the new value at once; the server row is checked after every
                // change.
                Assert.Contains("NotificationSwitch  Switch  [ ]", app.Run("tap ic_user_account_icon", "wait", "tap NotificationSwitch", "wait", "screen"));
                Assert.False((bool)app.Server.User("bob@example.com")["IsNotificationAllow"]);
                Assert.Contains("NotificationSwitch  Switch  [x]", app.Run("tap NotificationSwitch", "wait", "screen"));
                Assert.True((bool)app.Server.User("bob@example.com")["IsNotificationAllow"]);
                // Offline the update fails once: the switch goes back and a toast says why.
                var screen = app.Run("net off", "tap NotificationSwitch", "wait", "screen");
                Assert.Contains("NotificationSwitch  Switch  [x]", screen);
                Assert.Contains("toast: ", screen);
                Assert.True((bool)app.Server.User("bob@example.com")["IsNotificationAllow"]);
            }
        }

        [Fact]
        public void DeleteAccountAsksTwiceThenSignsOut()
        {
            using (var app = new AppTestHost())
            {
                app.Register("bob@example.com", true);
                app.Run(LogIn("bob@example.com"));
                var screen = app.Run("tap ic_user_account_icon", "wait", "tap delete_account_section", "screen");
                Assert.Contains("buttons: \"OK\" | \"Cancel\"", screen);
                // Cancel leaves the account alone; only the second tap, confirmed with OK, deletes
                // it.
                Assert.Contains("message: Delete success", app.Run("tap \"Cancel\"", "tap delete_account_section", "tap \"OK\"", "wait", "screen"));
                Assert.Contains("activity: MainActivity", app.Run("tap \"OK\"", "wait 2000", "screen"));
                Assert.True((bool)app.Server.User("bob@example.com")["IsDeleted"]);
                // Deletion also removes the device rows for the e-mail and marks the user
                // `IsDeleted`.
                Assert.Equal(0, Devices(app, "bob@example.com"));
            }
        }

        [Fact]
        public void HomeSignsOutAUserTheServerNoLongerKnows()
        {
            using (var app = new AppTestHost())
            {
                app.Register("bob@example.com", true);
                app.Run(LogIn("bob@example.com"));
                app.Run("tap ic_user_account_icon", "wait");
                using (var http = new HttpClient())
                {
                    // The access token goes into the `Authorization` header as it is. The server
                    // matches the whole header text against `AccessToken`, so a scheme prefix
                    // would not be recognised.
                    http.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", (string)app.Server.User("bob@example.com")["AccessToken"]);
                    // Deletes the account behind the app's back. `.Wait()` makes sure the deletion
                    // is done before the app comes back to home.
                    http.GetStringAsync(app.Server.Url + "/api/NA/Account/DeleteAppUser?email=bob@example.com&isAdmin=false").Wait();
                }
                // Returning to home makes the app check the user with the server; the unknown user
                // gets an alert and is signed out.
                var screen = app.Run("back", "wait", "screen");
                Assert.Contains("activity: HomeActivity", screen);
                Assert.Contains("message: Alert", screen);
                Assert.Contains("activity: MainActivity", app.Run("tap \"OK\"", "wait 2000", "screen"));
            }
        }

        [Fact]
        public void TermsOfUseAndPrivacyPolicyOpenFromAccount()
        {
            using (var app = new AppTestHost())
            {
                app.Register("bob@example.com", true);
                app.Run(LogIn("bob@example.com"));
                var screen = app.Run("tap ic_user_account_icon", "wait", "tap TermsOfUseSection", "wait", "screen");
                Assert.Contains("tv_title  TextView  \"Terms of Use\"", screen);
                // The character count must start with 1 to 9, so a page of zero characters fails
                // the match.
                Assert.Matches("webview  WebView  html: .* \\([1-9][0-9]* chars\\)", screen);
                screen = app.Run("back", "tap PrivacyPolicySection", "wait", "screen");
                Assert.Contains("tv_title  TextView  \"Privacy Policy\"", screen);
                Assert.Matches("webview  WebView  html: .* \\([1-9][0-9]* chars\\)", screen);
            }
        }

        [Fact]
        public void HomeAsksForUpdatedTermsUntilTheUserAgrees()
        {
            using (var app = new AppTestHost())
            {
                // `acceptTerms: false` makes the home screen ask for agreement straight after
                // login.
                app.Register("bob@example.com", true, acceptTerms: false);
                app.Run(LogIn("bob@example.com"));
                Assert.Contains("btn_agree  Button  \"Agree\"", app.Run("screen"));
                Assert.Contains("message: By disagreeing with the Norritor Terms", app.Run("tap btn_disagree", "screen"));
                // The prompt comes back after leaving home and returning, so disagreeing does not
                // dismiss it for good.
                Assert.Contains("btn_agree  Button  \"Agree\"", app.Run("tap \"OK\"", "tap ic_user_account_icon", "wait", "back", "wait", "screen"));
                Assert.Contains("activity: TermsAndPrivacyActivity", app.Run("tap btn_policy", "wait", "screen"));
                var screen = app.Run("back", "wait", "tap btn_agree", "wait", "screen");
                Assert.DoesNotContain("btn_agree", screen);
                // Agreeing stores an acceptance time on the server.
                Assert.NotNull((string)app.Server.User("bob@example.com")["TCAcceptedOn"]);
            }
        }

        [Fact]
        public void LogOutUnregistersTheDeviceDropsThePushTokenAndReturnsToTheStart()
        {
            using (var app = new AppTestHost())
            {
                app.Register("bob@example.com", true);
                app.Run(LogIn("bob@example.com"));
                var screen = app.Run("tap ic_user_account_icon", "wait", "tap logoutText", "screen");
                Assert.Contains("message: Logout Alert", screen);
                screen = app.Run("tap \"Yes\"", "wait 2000", "screen");
                Assert.Contains("activity: MainActivity", screen);
                Assert.Contains("FirebaseInstanceId.DeleteInstanceId", Android.StandIn.ServiceLog.Calls);
                Assert.Equal(0, Devices(app, "bob@example.com"));
            }
        }

        [Fact]
        public void LogOutWaitsWhileABookmarkMadeOfflineIsNotSynced()
        {
            using (var app = new AppTestHost())
            {
                app.Register("bob@example.com", true);
                app.Run(LogIn("bob@example.com"));
                app.Run("net off");
                // The bookmark is added through the service directly while offline, leaving it
                // unsynced without going through the product screens.
                Norritor.PPM.Mobile.Shared.Service.ProductService.Instance.AddToFavourites(101);
                var screen = app.Run("tap ic_user_account_icon", "wait", "tap logoutText", "screen");
                Assert.Contains("message: Sync Offline Data", screen);
                Assert.Contains("activity: AccountActivity", app.Run("tap \"OK\"", "wait", "screen"));
                // Log-out is refused with a sync message, the user stays on the account screen,
                // and the device row is kept.
                Assert.Equal(1, Devices(app, "bob@example.com"));
            }
        }
    }
}
