// Stand-in for the app's API server: accounts. Codes and temporary passwords are generated, kept with the user and
// written to the server's log, since no mail leaves this machine.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace PestAppServer
{
    public static class AccountRoutes
    {
        public static void Map(RouteGroupBuilder api, Store store)
        {
            api.MapPost("Account/Login", async (HttpContext h) =>
            {
                var body = (await new Ctx(h, store).Body()).AsObject();
                var user = Find(store, (string)body["Username"]);
                var languageId = Store.Int(body["LanguageId"]);
                if (user == null || (string)user["PasswordHash"] != Hash((string)body["Password"]))
                {
                    return Json.Of(Fail(store, "account.wrongpassword", languageId, 2));
                }
                if (user["IsVerified"]?.GetValue<bool>() != true)
                {
                    return Json.Of(Fail(store, "account.signup.needToVerifyEmail", languageId, 4));
                }
                var mustChange = user["MustChangePassword"]?.GetValue<bool>() == true || !MeetsRules((string)body["Password"]);
                return Json.Of(LoginResponse(store, user, mustChange ? 5 : 1));
            });

            api.MapPost("Account/Register", async (HttpContext h) =>
            {
                var body = (await new Ctx(h, store).Body()).AsObject();
                var email = ((string)body["EmailAddress"])?.Trim();
                var languageId = Store.Int(body["LanguageId"]);
                var country = store.Rows("countries").FirstOrDefault(x => Store.Int(x["Id"]) == Store.Int(body["CountryId"]));
                if (country == null || string.IsNullOrWhiteSpace(email))
                {
                    return Json.Of(Fail(store, "country.selectcountry.pleaseselectcountry", languageId, 0));
                }
                if (Find(store, email) != null)
                {
                    return Json.Of(Fail(store, "account.signup.useralreadyexists", languageId, 0));
                }
                if (!MeetsRules((string)body["Password"]))
                {
                    return Json.Of(Fail(store, "account.passwordCharacterError", languageId, 0));
                }
                if (!ZipFits(country, (string)body["Zip"]))
                {
                    return Json.Of(Fail(store, "account.signup.pleaseentervalidzip", languageId, 0));
                }
                var id = store.NextId("users");
                // The NA flow and company addresses verify the e-mail with an activation code before the first login.
                var verify = Store.Eq(country["Code"], "NA") || email.Contains("@norritor.com", StringComparison.OrdinalIgnoreCase);
                var user = new JsonObject
                {
                    ["Id"] = id,
                    ["EmailAddress"] = email,
                    ["PasswordHash"] = Hash((string)body["Password"]),
                    ["FirstName"] = (string)body["FirstName"],
                    ["LastName"] = (string)body["LastName"],
                    ["CountryId"] = Store.Int(country["Id"]),
                    ["LanguageId"] = languageId ?? Store.Int(country["LanguageId"]),
                    ["Zip"] = (string)body["Zip"],
                    ["State"] = string.Empty,
                    ["BusinessId"] = Store.Int(body["BusinessId"]),
                    ["Markets"] = Markets(body["Markets"], id),
                    ["SecurityAnswers"] = body["SecurityAnswers"]?.DeepClone() ?? new JsonArray(),
                    ["IsVerified"] = !verify,
                    ["IsNotificationAllow"] = true,
                    ["TCAcceptedOn"] = body["IsTCAccepted"]?.GetValue<bool>() == true && body["IsPolicyAccepted"]?.GetValue<bool>() == true ? Store.Now() : null,
                    ["AccessToken"] = NewToken(),
                    ["CreatedOn"] = Store.Now(),
                    ["ModifiedOn"] = Store.Now()
                };
                store.Table("users").Add(user);
                if (verify)
                {
                    NewCode(user, "ActivationCode", "activation code");
                }
                store.Changed();
                return Json.Of(LoginResponse(store, user, 1));
            });

            api.MapGet("Account/ValidateTokenForNa", (HttpContext h, string email, string otp) =>
            {
                var user = Find(store, email);
                if (user == null || string.IsNullOrEmpty(otp) || (string)user["ActivationCode"] != otp.Trim())
                {
                    return Json.Of(Json.Response(false, CatalogueRoutes.Translate(store, "account.passwordInvalidToken", Store.Int(user?["LanguageId"]))));
                }
                user["IsVerified"] = true;
                user.Remove("ActivationCode");
                Touch(store, user);
                return Json.Of(Json.Response(true, CatalogueRoutes.Translate(store, "account.verifyemail.success", Store.Int(user["LanguageId"]))));
            });

            api.MapGet("Account/ResendActivationCode", (string email) =>
            {
                var user = Find(store, email);
                if (user == null || user["IsVerified"]?.GetValue<bool>() == true)
                {
                    return Json.Of(Json.Response(false, CatalogueRoutes.Translate(store, "resendActivationCodeErrorMsg", Store.Int(user?["LanguageId"]))));
                }
                NewCode(user, "ActivationCode", "activation code");
                Touch(store, user);
                return Json.Of(Json.Response(true, CatalogueRoutes.Translate(store, "account.resendOTPmsg", Store.Int(user["LanguageId"]))));
            });

            // Forgot password, NA: a temporary code by mail, then the code with a new password.
            api.MapGet("Account/ForgotPasswordForNA", (string email) =>
            {
                var user = Find(store, email);
                if (user == null)
                {
                    return Json.Of(Json.Response(false, CatalogueRoutes.Translate(store, "account.login.pleaseentervalidemail", null)));
                }
                NewCode(user, "TemporaryCode", "temporary code");
                Touch(store, user);
                return Json.Of(Json.Response(true, CatalogueRoutes.Translate(store, "account.sentTemporaryCodeToEmailString", Store.Int(user["LanguageId"]))));
            });

            api.MapPost("Account/ChangeAppUserPasswordForNA", async (HttpContext h) =>
            {
                var body = (await new Ctx(h, store).Body()).AsObject();
                var user = Find(store, (string)body["Username"]);
                if (user == null || user["TemporaryCode"] == null || (string)user["TemporaryCode"] != ((string)body["Token"])?.Trim())
                {
                    return Json.Of(Json.Response(false, CatalogueRoutes.Translate(store, "account.passwordInvalidToken", Store.Int(user?["LanguageId"]))));
                }
                if (!MeetsRules((string)body["NewPassword"]))
                {
                    return Json.Of(Json.Response(false, CatalogueRoutes.Translate(store, "account.passwordCharacterError", Store.Int(user["LanguageId"]))));
                }
                SetPassword(store, user, (string)body["NewPassword"]);
                return Json.Of(Json.Response(true, CatalogueRoutes.Translate(store, "account.forgotpassword.na.passwordchanged", Store.Int(user["LanguageId"]))));
            });

            // Forgot password, other countries: the security question, then a temporary password for the right answer.
            api.MapGet("Account/ValidateEmailwithCountryCode", (string email, string countryCode) =>
            {
                var user = Find(store, email);
                var country = store.Rows("countries").FirstOrDefault(x => Store.Eq(x["Code"], countryCode));
                var question = user == null || country == null || Store.Int(user["CountryId"]) != Store.Int(country["Id"]) ? null : Question(store, user);
                return Json.Of(new JsonObject
                {
                    ["Answer"] = null,
                    ["EmailAddress"] = question == null ? null : (string)user["EmailAddress"],
                    ["SecurityQuestion"] = (string)question?["Question"],
                    ["CountryId"] = question == null ? 0 : Store.Int(user["CountryId"])
                });
            });
            api.MapPost("Account/ValidateSecurityAnswer", async (HttpContext h) =>
            {
                var (user, ok) = CheckAnswer(store, (await new Ctx(h, store).Body()).AsObject());
                if (!ok)
                {
                    return Json.Of(Json.Response(false, CatalogueRoutes.Translate(store, "account.forgotpassword.pleaseEnterValidSecurityAnswer", Store.Int(user?["LanguageId"]))));
                }
                var password = "Tmp" + RandomNumberGenerator.GetInt32(100000, 999999) + "x";
                SetPassword(store, user, password);
                user["MustChangePassword"] = true;
                user["TemporaryPassword"] = password;
                Console.WriteLine($"[PestAppServer] temporary password for {user["EmailAddress"]}: {password}");
                return Json.Of(Json.Response(true, "A temporary password has been sent to " + user["EmailAddress"]));
            });
            api.MapPost("Account/ValidateSecurityAnswerToChangePassword", async (HttpContext h) =>
            {
                var (user, ok) = CheckAnswer(store, (await new Ctx(h, store).Body()).AsObject());
                return Json.Of(Json.Response(ok, ok ? "Answer accepted" : CatalogueRoutes.Translate(store, "account.forgotpassword.pleaseEnterValidSecurityAnswer", Store.Int(user?["LanguageId"]))));
            });

            api.MapPost("Account/UpdateAppUserPassword", async (HttpContext h) =>
            {
                var body = (await new Ctx(h, store).Body()).AsObject();
                var user = Find(store, (string)body["Username"]);
                var languageId = Store.Int(body["LanguageId"]) ?? Store.Int(user?["LanguageId"]);
                var token = ((string)body["Token"])?.Trim();
                var proven = user != null && (string.IsNullOrEmpty(token)
                    ? (string)user["PasswordHash"] == Hash((string)body["CurrentPassword"])
                    : (string)user["TemporaryCode"] == token);
                if (!proven)
                {
                    return Json.Of(Fail(store, string.IsNullOrEmpty(token) ? "account.wrongpassword" : "account.passwordInvalidToken", languageId, 2));
                }
                if (!MeetsRules((string)body["NewPassword"]))
                {
                    return Json.Of(Fail(store, "account.passwordNonNACharacterError", languageId, 5));
                }
                SetPassword(store, user, (string)body["NewPassword"]);
                return Json.Of(LoginResponse(store, user, 1));
            });

            api.MapPost("Account/UpdateUserNotificationAllow", async (HttpContext h) =>
            {
                var body = (await new Ctx(h, store).Body()).AsObject();
                var user = store.Rows("users").FirstOrDefault(x => Store.Int(x["Id"]) == Store.Int(body["AppUserId"]) && x["IsDeleted"] == null);
                if (user == null)
                {
                    return Json.Of(Fail(store, "account.data.notfound", null, 0));
                }
                user["IsNotificationAllow"] = body["IsAllow"]?.GetValue<bool>() ?? true;
                Touch(store, user);
                return Json.Of(LoginResponse(store, user, 1));
            });

            api.MapPost("Account/UpdateAppUser", async (HttpContext h) =>
            {
                var c = new Ctx(h, store);
                var body = (await c.Body()).AsObject();
                var user = c.User;
                if (user == null || Store.Int(body["Id"]) is int id && id != 0 && id != c.UserId)
                {
                    return Json.Of(Fail(store, "personalinformation.update.error", c.LanguageId, 0));
                }
                foreach (var field in new[] { "FirstName", "LastName", "Zip", "State" })
                {
                    user[field] = (string)body[field] ?? (string)user[field];
                }
                user["BusinessId"] = Store.Int(body["BusinessId"]) ?? Store.Int(user["BusinessId"]);
                user["LanguageId"] = Store.Int(body["LanguageId"]) ?? Store.Int(user["LanguageId"]);
                user["Markets"] = Markets(body["Markets"], c.UserId);
                Touch(store, user);
                return Json.Of(LoginResponse(store, user, 1));
            });

            api.MapGet("Account/UserPersonalInformation", (HttpContext h, string email) =>
            {
                var c = new Ctx(h, store);
                var user = Find(store, email);
                return Json.Of(user != null && user == c.User ? LoginResponse(store, user, 1) : Fail(store, "account.personalinformation.noDataFound", c.LanguageId, 0));
            });
            api.MapGet("Account/GetAppUserById", (HttpContext h, int appUserId) =>
            {
                var user = store.Rows("users").FirstOrDefault(x => Store.Int(x["Id"]) == appUserId && x["IsDeleted"] == null);
                return Json.Of(user != null && user == new Ctx(h, store).User ? LoginResponse(store, user, 1) : Fail(store, "account.data.notfound", null, 0));
            });
            api.MapGet("Account/GetBasicUserDetails", (string email) =>
            {
                var user = Find(store, email);
                return Json.Of(new JsonObject
                {
                    ["Id"] = Store.Int(user?["Id"]) ?? 0,
                    ["FirstName"] = (string)user?["FirstName"],
                    ["LastName"] = (string)user?["LastName"],
                    ["EmailAddress"] = (string)user?["EmailAddress"] ?? email,
                    ["Zip"] = (string)user?["Zip"],
                    ["CountryId"] = Store.Int(user?["CountryId"]) ?? 0,
                    ["OktaUserId"] = null,
                    ["OktaId"] = null
                });
            });
            api.MapGet("Account/CheckIfUserExist", (int appUserId) =>
            {
                var exists = store.Rows("users").Any(x => Store.Int(x["Id"]) == appUserId && x["IsDeleted"] == null);
                return Json.Of(new JsonObject { ["IsSuccess"] = exists, ["Data"] = exists ? appUserId : 0, ["Message"] = exists ? "User exists" : "User not found" });
            });
            api.MapGet("Account/DeleteAppUser", (HttpContext h, string email) =>
            {
                var user = Find(store, email);
                if (user == null || user != new Ctx(h, store).User)
                {
                    return Json.Of(Json.Response(false, "User not found"));
                }
                user["IsDeleted"] = true;
                user["AccessToken"] = null;
                Touch(store, user);
                Console.WriteLine($"[PestAppServer] account deleted: {email}");
                return Json.Of(Json.Response(true, "Account deleted"));
            });

            // Terms: accepted when the user agreed after the country's latest terms and privacy policy.
            api.MapGet("Account/IsTCAndPolicyAccepted", (int appUserId) =>
            {
                var user = store.Rows("users").FirstOrDefault(x => Store.Int(x["Id"]) == appUserId);
                if (user?["TCAcceptedOn"] == null)
                {
                    return Json.Of(false);
                }
                var latest = store.Rows("termsConditions").Concat(store.Rows("privacyPolicies")).Where(x => Store.Int(x["CountryId"]) == Store.Int(user["CountryId"]))
                    .Select(x => Store.Date(x["ModifiedOn"])).DefaultIfEmpty(DateTime.MinValue).Max();
                return Json.Of(Store.Date(user["TCAcceptedOn"]) >= latest);
            });
            api.MapGet("Account/UpdateAppUserTCAndPolicy", (int appUserId) =>
            {
                var user = store.Rows("users").FirstOrDefault(x => Store.Int(x["Id"]) == appUserId && x["IsDeleted"] == null);
                if (user == null)
                {
                    return Json.Of(false);
                }
                user["TCAcceptedOn"] = Store.Now();
                Touch(store, user);
                return Json.Of(true);
            });

            // Devices: one row per device id and token, named by the user's e-mail.
            api.MapPost("Account/RegisterDevice", async (HttpContext h) =>
            {
                var body = (await new Ctx(h, store).Body()).AsObject();
                var devices = store.Table("devices");
                foreach (var old in devices.OfType<JsonObject>().Where(x => Store.Eq(x["UUID"], (string)body["UUID"]) || Store.Eq(x["Token"], (string)body["Token"])).ToList())
                {
                    devices.Remove(old);
                }
                body["ModifiedOn"] = Store.Now();
                devices.Add(body);
                store.Changed();
                var user = Find(store, (string)body["RegistrationId"]);
                return Json.Of(user == null ? Fail(store, "account.data.notfound", null, 0) : LoginResponse(store, user, 1));
            });
            api.MapGet("Account/UnRegisteredDevice", (string email) =>
            {
                var devices = store.Table("devices");
                var mine = devices.OfType<JsonObject>().Where(x => Store.Eq(x["RegistrationId"], email)).ToList();
                mine.ForEach(x => devices.Remove(x));
                store.Changed();
                return Json.Of(new JsonObject { ["IsSuccess"] = mine.Count > 0, ["ErrorCode"] = mine.Count > 0 ? null : "No device registered" });
            });

            api.MapPost("Account/SaveExceptions", async (HttpContext h) =>
            {
                var body = await new Ctx(h, store).Body();
                store.Table("exceptions").Add(body);
                store.Changed();
                return Json.Of(Json.Response(true, "Saved"));
            });
        }

        public static JsonObject Find(Store store, string email) =>
            string.IsNullOrWhiteSpace(email) ? null : store.Rows("users").FirstOrDefault(x => Store.Eq(x["EmailAddress"], email) && x["IsDeleted"] == null);

        /// <summary>The login-type answer: the user's data and token, or only the failure.</summary>
        public static JsonObject LoginResponse(Store store, JsonObject user, int status)
        {
            var country = store.Rows("countries").FirstOrDefault(x => Store.Int(x["Id"]) == Store.Int(user["CountryId"]));
            return new JsonObject
            {
                ["IsSuccess"] = true,
                ["ErrorCode"] = null,
                ["LoginStatus"] = status,
                ["DownLoadDataAsZipContent"] = File.Exists(Path.Combine(store.DataDir, "Content.zip")),
                ["AppUserId"] = Store.Int(user["Id"]),
                ["FirstName"] = (string)user["FirstName"],
                ["LastName"] = (string)user["LastName"],
                ["EmailAddress"] = (string)user["EmailAddress"],
                ["CountryId"] = Store.Int(user["CountryId"]),
                ["CountryCode"] = (string)country?["Code"],
                ["CountryName"] = (string)country?["Name"],
                ["AccessToken"] = (string)user["AccessToken"],
                ["IsNotificationAllow"] = user["IsNotificationAllow"]?.GetValue<bool>() ?? true,
                ["LanguageId"] = Store.Int(user["LanguageId"]),
                ["IsPrivacyPolicyExists"] = store.Rows("privacyPolicies").Any(x => Store.Int(x["CountryId"]) == Store.Int(user["CountryId"])),
                ["Zip"] = (string)user["Zip"],
                ["State"] = (string)user["State"],
                ["BusinessId"] = Store.Int(user["BusinessId"]),
                ["AppUserMarkets"] = user["Markets"]?.DeepClone() ?? new JsonArray()
            };
        }

        private static JsonObject Fail(Store store, string key, int? languageId, int status) => new JsonObject
        {
            ["IsSuccess"] = false,
            ["LoginStatus"] = status,
            ["ErrorCode"] = CatalogueRoutes.Translate(store, key, languageId)
        };

        /// <summary>Eight characters or more with an upper-case letter, a lower-case letter and a digit.</summary>
        private static bool MeetsRules(string password) =>
            password != null && password.Length >= 8 && password.Any(char.IsUpper) && password.Any(char.IsLower) && password.Any(char.IsDigit);

        /// <summary>The country's zip rule: length between min and max, digits only for type 1.</summary>
        private static bool ZipFits(JsonObject country, string zip)
        {
            zip = zip?.Trim() ?? string.Empty;
            var min = Store.Int(country["ZipCodeMinLength"]) ?? 0;
            var max = Store.Int(country["ZipCodeMaxLength"]) ?? int.MaxValue;
            return zip.Length >= min && zip.Length <= max && (Store.Int(country["ZipCodeType"]) != 1 || zip.All(char.IsDigit));
        }

        private static JsonArray Markets(JsonNode markets, int userId) => new JsonArray((markets?.AsArray() ?? new JsonArray()).OfType<JsonObject>()
            .Select((x, i) => (JsonNode)new JsonObject { ["Id"] = userId * 100 + i + 1, ["AppUserId"] = userId, ["MarketId"] = Store.Int(x["MarketId"]) })
            .ToArray());

        private static JsonObject Question(Store store, JsonObject user)
        {
            var answer = user["SecurityAnswers"]?.AsArray().OfType<JsonObject>().FirstOrDefault();
            return store.Rows("securityQuestions").FirstOrDefault(x => Store.Int(x["SecurityQuestionId"]) == Store.Int(answer?["SecurityQuestionId"]));
        }

        private static (JsonObject User, bool Ok) CheckAnswer(Store store, JsonObject body)
        {
            var user = Find(store, (string)body["EmailAddress"]);
            var answers = user?["SecurityAnswers"]?.AsArray().OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>();
            return (user, answers.Any(x => Store.Eq(x["Answer"], (string)body["Answer"])));
        }

        private static void SetPassword(Store store, JsonObject user, string password)
        {
            user["PasswordHash"] = Hash(password);
            user["MustChangePassword"] = false;
            user.Remove("TemporaryCode");
            user.Remove("TemporaryPassword");
            Touch(store, user);
        }

        private static void NewCode(JsonObject user, string field, string what)
        {
            var code = RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
            user[field] = code;
            Console.WriteLine($"[PestAppServer] {what} for {user["EmailAddress"]}: {code}");
        }

        private static void Touch(Store store, JsonObject user)
        {
            user["ModifiedOn"] = Store.Now();
            store.Changed();
        }

        private static string NewToken() => "Bearer " + Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();

        private static string Hash(string password) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password?.Trim() ?? string.Empty)));
    }
}
