/*
 * Collects the string keys the app's text lookups use, grouped into nested classes by screen or
 * feature so callers write paths like TranslationKeys.Account.LogIn.Email. Apart from two static
 * methods in ApplicationRateCalculation, every member is a const string whose value is the key
 * itself. Those two methods fill a code into a key pattern and resolve it through the shared
 * TranslationService.Instance singleton, returning display text instead of a key. No class here
 * holds state, so no call order is needed. Because the members are const, C# copies their values
 * into each compiled caller, so a changed key only takes effect in code rebuilt against it.
 */
using Norritor.PPM.Mobile.Shared.Service;

namespace Norritor.PPM.Mobile.Shared
{
    /// <summary>
    /// Acts only as a container: it has no fields or methods of its own, and its nested classes are
    /// public so callers reach a key by its full path. It is not static, so it can be instantiated,
    /// but an instance carries nothing.
    /// </summary>
    public class TranslationKeys
    {
        /// <summary>
        /// The one group whose constants are patterns rather than finished keys: each holds a {0}
        /// slot for a code, and the two methods format and look up the key in one step so callers
        /// get text back instead of a key.
        /// </summary>
        public class ApplicationRateCalculation
        {
            /// <summary>
            /// Format pattern with one placeholder; string.Format puts the code in place of {0}, so
            /// code "X1" gives "applicationratecalculation.X1.header". Passing this constant
            /// straight to a lookup would pass a key that still contains {0}.
            /// </summary>
            public const string Header = "applicationratecalculation.{0}.header";
            /// <summary>
            /// Same shape as Header but ending in "select", so help text for a code lives under a
            /// sibling key: code "X1" gives "applicationratecalculation.X1.select". The constant
            /// name and the key's last segment differ, so search translation data by the value.
            /// </summary>
            public const string HelpText = "applicationratecalculation.{0}.select";

            /// <summary>
            /// Returns the translated header for a code by formatting Header and passing the key to
            /// TranslationService.Instance.GetByKey, handing back whatever that call returns. A
            /// null code formats as an empty string, giving "applicationratecalculation..header"
            /// with two dots in a row.
            /// </summary>
            public static string GetHeader(string code)
            {
                // Braces inside code cause no trouble here: only the pattern is parsed for format
                // items, and the argument is inserted as it is. No trimming or case change is
                // applied, so "x1" and "X1" give different keys.
                var header = string.Format(Header, code);
                // The text comes from the shared singleton's current state at call time; nothing
                // is cached in this class, so repeated calls repeat the lookup.
                return TranslationService.Instance.GetByKey(header);
            }

            /// <summary>
            /// Mirrors GetHeader with the HelpText pattern; both methods take the same code, so a
            /// header and its help text stay paired by code. For code "X1" this looks up
            /// "applicationratecalculation.X1.select".
            /// </summary>
            public static string GetHelpText(string code)
            {
                var helpText = string.Format(HelpText, code);
                return TranslationService.Instance.GetByKey(helpText);
            }
        }

        /// <summary>
        /// Keys for the bookmarks screen; its NoBookmarks ("bookmarks.nobookmarks") is separate
        /// from Labels.NoBookmarks ("labels.nobookmarks"), so the two screens can show different
        /// empty-state text.
        /// </summary>
        public class Bookmarks
        {
            public const string NavigationTitle = "bookmarks.navigationTitle";
            public const string NoBookmarks = "bookmarks.nobookmarks";
        }

        /// <summary>
        /// Keys for the country picker; all four share the "country.selectcountry." prefix.
        /// </summary>
        public class Country
        {
            public const string ChooseYourCountry = "country.selectcountry.chooseyourcountry.text";
            public const string CountryText = "country.selectcountry.country.text";
            public const string NoCountryFound = "country.selectcountry.nocountryfound";
            public const string PleaseSelectCountry = "country.selectcountry.pleaseselectcountry";
        }

        /// <summary>
        /// Although the class is named Language, both its keys sit under "country.selectlanguage.",
        /// so look for them next to the country keys in translation data.
        /// </summary>
        public class Language
        {
            public const string NoLanugageFound = "country.selectlanguage.nolanugagefound";
            public const string SelectLanguage = "country.selectlanguage.text";
        }

        /// <summary>
        /// Notification keys span two prefixes: "notifications." for NavigationTitle, Today,
        /// Previous and NoNotifications, and "pushnotification." from Update onward.
        /// </summary>
        public class Notification
        {
            public const string NavigationTitle = "notifications.navigationTitle";
            public const string Today = "notifications.today";
            public const string Previous = "notifications.previous";
            public const string NoNotifications = "notifications.notfound";
            /// <summary>
            /// Update is the only key directly under "pushnotification."; SupportRequestUpdate,
            /// ProductsUpdate and RespondedSuccesfully all share the "pushnotification.message."
            /// segment.
            /// </summary>
            public const string Update = "pushnotification.update";
            public const string SupportRequestUpdate = "pushnotification.message.supportrequest";
            public const string ProductsUpdate = "pushnotification.message.products";
            public const string RespondedSuccesfully = "pushnotification.message.success";

        }

        /// <summary>
        /// Keys for the PestPartner section, all under "pestpartner.", plus DocumentsPathPrefix,
        /// which is grouped here but has no dotted form.
        /// </summary>
        public class PestPartner
        {
            /// <summary>
            /// Unlike every other member of the class, this value is a single word without dots, in
            /// the same form as SecureChoice.DocumentsPathPrefix.
            /// </summary>
            public const string DocumentsPathPrefix = "PestPartnerDocuments";
            public const string Header = "pestpartner.header";
            public const string NavigationTitle = "pestpartner.navigationTitle";
            public const string ViewRebates = "pestpartner.viewRebates";
            public const string LearnMore = "pestpartner.learnMore";
            public const string NoDataFound = "pestpartner.noDataFound";
            public const string PackageSizeHeader = "pestpartner.packageSizeHeader";
            public const string PackageSize = "pestpartner.packageSize";
            public const string AgencyPrice = "pestpartner.agencyPrice";
            public const string LevelRebate = "pestpartner.levelRebate";
            public const string NetPriceAfterRebate = "pestpartner.netPriceAfterRebate";
            /// <summary>
            /// From here down the key segments are all lowercase, unlike the camel-case keys above,
            /// so copy a key's text exactly as written rather than inferring it from the constant
            /// name.
            /// </summary>
            public const string KeyProgramDates = "pestpartner.keyprogramdates";
            public const string NoRebetsFound = "pestpartner.noRebetsFound";
            public const string ProductsAndRebate = "pestpartner.productsandrebate";
            public const string ProgramOverview = "pestpartner.programoverview";
            public const string SummerPay = "pestpartner.summerpay";
            public const string AddToCalendar = "pestpartner.addtocalendar";
            public const string AddKeyProgramDatesToCalendar = "pestpartner.addkeyprogramdatestocalendar";
            public const string EarlyOrderBonusOffer = "pestpartner.earlyorderbonusoffer";
            public const string HowTheProgramWorks = "pestpartner.howtheprogramworks";
            public const string ReadMore = "pestpartner.readmore";
            public const string SummerPayProducts = "pestpartner.summerpayproducts";
            /// <summary>
            /// The only PestPartner key with three segments, placing the description under
            /// "pestpartner.keyprogramdate." (singular), next to KeyProgramDates'
            /// "pestpartner.keyprogramdates".
            /// </summary>
            public const string KeyProgramDescription = "pestpartner.keyprogramdate.description";

        }

        /// <summary>
        /// Keys for the SecureChoice section, all under "securechoice." except DocumentsPathPrefix,
        /// which has the same undotted form as the PestPartner one.
        /// </summary>
        public class SecureChoice
        {
            public const string DocumentsPathPrefix = "SecureChoiceDocuments";
            public const string NavigationTitle = "securechoice.navigationTitle";
            public const string Header = "securechoice.header";
            public const string ProductsIncluded = "securechoice.productsIncluded";
            public const string IntrodctionLabel = "securechoice.introdctionLabel";
            public const string ProtocolsButton = "securechoice.protocolsButton";
            public const string NoAssurancesFound = "securechoice.noAssurancesFound";
            public const string AssuranceVideos = "securechoice.assuranceVideos";
            public const string ThereAreNoProducts = "securechoice.thereAreNoProducts";
        }

        /// <summary>
        /// Holds a single key; Account.PrivacyPolicy and Account.PrivacyPolicyText are separate
        /// keys under "account.", so the three can carry different text.
        /// </summary>
        public class PrivacyPolicyKeys
        {
            public const string Title = "privacypolicy.title";
        }
        /// <summary>
        /// Single-key holder like PrivacyPolicyKeys; Account.TermsOfUse and Account.TermsOfUseText
        /// are different keys from this one.
        /// </summary>
        public class TermsAndConditionKeys
        {
            public const string Title = "termsandcondition.title";
        }
        /// <summary>
        /// The largest group, with the nested LogIn, SignUp, ForgotPassword, ProfileInfo,
        /// ChangePasswordKeys and SupportKeys classes. Among its direct members, SupportContacts,
        /// the two GDPR keys and ResendOTPErmsg do not start with "account.", and some constants
        /// share one key value.
        /// </summary>
        public class Account
        {
            public const string AlreadyNorritorUser = "account.alreadynorritoruser";
            public const string LoginWithExistingAccount = "account.loginwithexistingaccount";
            public const string TermsOfUse = "account.termsofuse";
            public const string PrivacyPolicy = "account.privacypolicy";
            public const string Login = "account.login";
            public const string Or = "account.or";
            public const string Signup = "account.signup";
            public const string AccountLabel = "account.accountLabel";
            public const string AccountNavigationTitle = "account.navigationTitle";
            public const string LogoutButton = "account.logoutButton";
            /// <summary>
            /// The key sits under "country.support." even though the constant is declared in
            /// Account.
            /// </summary>
            public const string SupportContacts = "country.support.contact";
            public const string MyDownloads = "account.myDownloads";
            /// <summary>
            /// Distinct from LogoutButton ("account.logoutButton") and LogoutText
            /// ("account.logout.text"); the three are looked up separately.
            /// </summary>
            public const string Logout = "account.Logout";
            public const string TreatmentReports = "account.treatmentReports";
            public const string NoDownloads = "account.noDownloads";
            public const string NoReportsFound = "account.noReportsFound";
            public const string LoggedInCountry = "account.loggedInCountry";
            /// <summary>
            /// Both GDPR keys use the "gdpr.privacypolicy." prefix and are separate from
            /// PrivacyPolicy and PrivacyPolicyText.
            /// </summary>
            public const string PrivacyPolicyMenu = "gdpr.privacypolicy.menu";
            public const string PrivacyPolicyTextGDPR = "gdpr.privacypolicy.text";

            public const string ProfileInformation = "account.profileInformation.text";
            /// <summary>
            /// Same key text as ChangePasswordText below, so both constants give one translation;
            /// changing the value of only one would split them.
            /// </summary>
            public const string ChangePassword = "account.changePassword.text";
            public const string SupportRequest = "account.supportRequest.text";
            public const string WrongPassword = "account.wrongpassword";

            public const string NotificationsOffText = "account.off.text";
            public const string NotificationsOnText = "account.on.text";
            /// <summary>
            /// Separate from Alert.NotificationAllowFail, which uses "alert.notificationallowfail";
            /// the two can hold different text.
            /// </summary>
            public const string NotificationsAllowFail = "account.isnotificationallw.isnotificationAllow";
            public const string NoDataFound = "account.data.notfound";


            /// <summary>
            /// The ".text" keys from here on are distinct from the shorter keys above
            /// (TreatmentReports is "account.treatmentReports", TreatmentReportsText is
            /// "account.treatmentreports.text"), except ChangePasswordText, which repeats
            /// ChangePassword's key.
            /// </summary>
            public const string TreatmentReportsText = "account.treatmentreports.text";
            public const string PrivacyPolicyText = "account.privacypolicy.text";
            public const string MyDownloadsText = "account.mydownloads.text";
            public const string PersonalInformationText = "account.personalInformation.text";
            /// <summary>
            /// Shares its key with ChangePassword; a translation edit for
            /// "account.changePassword.text" shows wherever either constant is used.
            /// </summary>
            public const string ChangePasswordText = "account.changePassword.text";
            public const string DeleteAccount = "account.deleteAccount";
            public const string LogoutText = "account.logout.text";
            public const string TermsOfUseText = "account.termsofuse.text";
            public const string NotificationsText = "account.notifcations.text";
            /// <summary>
            /// NeedToVerifyEmail and SentYouEmail below sit under "account.signup." even though
            /// they are declared here and not in SignUp.
            /// </summary>
            public const string PasswordInvalidToken = "account.passwordInvalidToken";
            public const string SentTemporaryCodeToEmail = "account.sentTemporaryCodeToEmailString";
            public const string NeedToVerifyEmail = "account.signup.needToVerifyEmail";
            public const string SentYouEmail = "account.signup.sentYouEmail";
            public const string PleaseEnterTemporaryCode = "account.pleaseenterTemporaryCode";
            public const string EnterTemporaryCodeHere = "account.enterTemporaryCodeHere";
            public const string EnterValidLastName = "account.pleaseEnterValidLastName";
            public const string EnterValidFirsttName = "account.pleaseEnterValidFirstName";
            /// <summary>
            /// PasswordNonNACharError, PasswordNonNACharacterError below and
            /// ChangePasswordKeys.PasswordNonNACharacterError all hold
            /// "account.passwordNonNACharacterError", so all three give one text.
            /// </summary>
            public const string PasswordCharError = "account.passwordCharacterError";
            public const string PasswordNonNACharError = "account.passwordNonNACharacterError";
            public const string PasswordDoNotMeetRequirements = "account.passwordDoesNotMeetRequirements";
            public const string VerifyEmailSuccess = "account.verifyemail.success";
            public const string EnterEmailTemporaryCodeHere = "account.enterEmailTemporaryCodeHere";
            /// <summary>
            /// Same value as PasswordNonNACharError; either constant gives the same key.
            /// </summary>
            public const string PasswordNonNACharacterError = "account.passwordNonNACharacterError";
            public const string ResendOTP = "account.resendOTPmsg";

            /// <summary>
            /// Has no "account." prefix and no dot at all, unlike the neighbouring code-related
            /// keys.
            /// </summary>
            public const string ResendOTPErmsg = "resendActivationCodeErrorMsg";
            public const string TempCodeNotReceived = "account.noCodeReceived";
            public const string ResendCode = "account.resendCode";
            public const string ReceivedCode = "account.receiveCode";
            /// <summary>
            /// Login form keys, all under "account.login."; its PleaseEnterEmail and
            /// PleaseEnterValidEmail are separate from SignUp's keys of the same names.
            /// </summary>
            public class LogIn
            {
                public const string Email = "account.login.email";
                public const string Password = "account.login.password";
                public const string ForgotPassword = "account.login.forgotpassword";
                public const string LoginFailed = "account.login.loginfailed";
                public const string Back = "account.login.back";
                public const string PleaseEnterEmail = "account.login.pleaseenteremail";
                public const string PleaseEnterValidEmail = "account.login.pleaseentervalidemail";
                public const string PleaseEnterPassword = "account.login.pleaseenterpassword";
                public const string NoInternetConnection = "account.login.nointernetconnection";
            }

            /// <summary>
            /// Sign-up form keys, all under "account.signup."; each field has a label key and a
            /// separate "pleaseenter" or "pleaseselect" prompt key.
            /// </summary>
            public class SignUp
            {
                public const string RegisterAsNewUser = "account.signup.registerasnewuser";
                public const string Firstname = "account.signup.firstname";
                public const string LastName = "account.signup.lastname";
                public const string EmailAddress = "account.signup.emailaddress";
                public const string ZipCode = "account.signup.zipcode";
                public const string Country = "account.signup.country";
                public const string BusinessType = "account.signup.businesstype";
                public const string Password = "account.signup.password";
                public const string ConfirmPassword = "account.signup.confirmpassword";
                public const string SelectSecurityQuestion = "account.signup.selectsecurityquestion";
                public const string SecurityQuestionAnswer = "account.signup.securityquestionanswer";
                public const string Continue = "account.signup.continue";
                public const string SelectMarkets = "account.signup.selectmarkets";
                public const string PleaseEnterFirstName = "account.signup.pleaseenterfirstname";
                public const string PleaseEnterLastName = "account.signup.pleaseenterlastname";
                public const string PleaseEnterEmail = "account.signup.pleaseenteremail";
                public const string PleaseEnterValidEmail = "account.signup.pleaseentervalidemail";
                public const string PleaseEnterZip = "account.signup.pleaseenterzip";
                public const string PleaseSelectCountry = "account.signup.pleaseselectcountry";
                public const string PleaseSelectBusinessType = "account.signup.pleaseselectbusinesstype";
                public const string PleaseEnterPassword = "account.signup.pleaseenterpassword";
                public const string PleaseEnterConfirmPassword = "account.signup.pleaseenterconfirmpassword";
                public const string PleaseSelectSecurityQuestion = "account.signup.pleaseselectsecurityquestion";
                public const string PleaseEnterSecurityQuestionAnswer = "account.signup.pleaseentersecurityquestionanswer";
                public const string PleaseSelectMarkets = "account.signup.pleaseselectmarkets";
                public const string PasswordDoesNotMatch = "account.signup.passworddoesnotmatch";
                /// <summary>
                /// Generic zip prompt; UkZipValidation and NordicZipValidation are separate keys,
                /// and which one a screen shows is chosen outside this class.
                /// </summary>
                public const string PleaseEnterValidZip = "account.signup.pleaseentervalidzip";
                public const string UkZipValidation = "account.signup.ukzipvalidation";
                public const string NordicZipValidation = "account.signup.nordiczipvalidation";

                /// <summary>
                /// VerifyEmail and AccountDetailsAvailable switch to camel-case segments
                /// ("verifyEmail", "detailsAvailable"), while UserAlreadyExists stays lowercase.
                /// </summary>
                public const string VerifyEmail = "account.signup.verifyEmail";
                public const string AccountDetailsAvailable = "account.signup.detailsAvailable";
                public const string UserAlreadyExists = "account.signup.useralreadyexists";

            }

            /// <summary>
            /// Forgot-password keys; three carry an inserted ".na." segment: EnterYourEmailNA and
            /// IfYouDoNotNa each have a plain partner, while PasswordChangedNA has none.
            /// </summary>
            public class ForgotPassword
            {
                public const string NavigationTitle = "account.forgotpassword.navigationtitle";
                public const string EnterYourEmail = "account.forgotpassword.enteremail";
                public const string EnterYourEmailNA = "account.forgotpassword.na.enteremail";
                public const string EmailAddress = "account.forgotpassword.emailaddress";
                public const string Submit = "account.forgotpassword.submit";
                public const string IfYouDoNot = "account.forgotpassword.ifyoudonotreceivepassword";
                public const string IfYouDoNotNa = "account.forgotpassword.na.ifyoudonotreceivepassword";
                public const string PasswordChangedNA = "account.forgotpassword.na.passwordchanged";
                public const string UserId = "account.forgotpassword.userid";
                /// <summary>
                /// The security-question keys use camel-case segments, unlike the lowercase ones
                /// above.
                /// </summary>
                public const string SecurityQuestion = "account.forgotpassword.securityQuestion";
                public const string PleaseEnterValidSecurityAnswer = "account.forgotpassword.pleaseEnterValidSecurityAnswer";
                public const string SecurityQuestionAnswer = "account.forgotpassword.securityQuestionAnswer";
            }

            /// <summary>
            /// Profile keys span two prefixes: field labels, Save and the update messages use
            /// "personalinformation.", while the prompts and NoDataFound use
            /// "account.personalinformation.".
            /// </summary>
            public class ProfileInfo
            {
                public const string NavigationTitle = "personalinformation.navigationTitle";
                /// <summary>
                /// UpdatedSuccessfully's key is the stem of ErrorWhileUpdating's
                /// ("personalinformation.update" and "personalinformation.update.error"), but they
                /// are still separate keys.
                /// </summary>
                public const string UpdatedSuccessfully = "personalinformation.update";
                public const string ErrorWhileUpdating = "personalinformation.update.error";
                public const string FirstName = "personalinformation.firstname";
                public const string LastName = "personalinformation.lastname";
                public const string EmailAddress = "personalinformation.emailaddress";
                public const string Country = "personalinformation.country";
                public const string ZipCode = "personalinformation.zipcode";
                public const string Language = "personalinformation.language";
                public const string BusinessType = "personalinformation.businesstype";
                /// <summary>
                /// SelectMarkets and PleaseSelectMarkets differ only in prefix,
                /// "personalinformation." versus "account.personalinformation.".
                /// </summary>
                public const string SelectMarkets = "personalinformation.selectmarkets";
                public const string PleaseSelectMarkets = "account.personalinformation.selectmarkets";
                public const string PleaseEnterFirstName = "account.personalinformation.pleaseenterfirstname";
                public const string PleaseEnterLastName = "account.personalinformation.pleaseenterlastname";
                public const string NoDataFound = "account.personalinformation.noDataFound";

                public const string Save = "personalinformation.save";
                public const string ResponseError = "personalinformation.response.error";

            }

            /// <summary>
            /// Most keys here are under "account.changepassword.", but UpdatePasswordSuccessText
            /// and UpdatePasswordFail use "account.updatepassword.", and
            /// PasswordNonNACharacterError reuses an Account key.
            /// </summary>
            public class ChangePasswordKeys
            {
                /// <summary>
                /// The three field keys end in ".hint", while UpdatePassword ends in ".text".
                /// </summary>
                public const string CurrentPassword = "account.changepassword.currentpassword.hint";
                public const string NewPassword = "account.changepassword.newpassword.hint";
                public const string ConfirmPassword = "account.changepassword.confirmpassword.hint";
                public const string UpdatePassword = "account.changepassword.updatepassword.text";
                public const string PasswordNotMatched = "account.changepassword.passworddoesnotmatch";
                public const string PleaseEnterPassword = "account.changepassword.pleaseenterpassword";
                public const string TypeYourAnswer = "account.changepassword.typeyouranswer";
                public const string PasswordChangedSuccessfully = "account.changepassword.passwordchangedsuccessfully";
                public const string UpdatePasswordSuccessText = "account.updatepassword.sucess";
                public const string UpdatePasswordFail = "account.updatepassword.error";
                public const string PleaseEnterAnswer = "account.changepassword.pleaseenteranswer";
                public const string PleaseEnterConfirmPassword = "account.changepassword.pleaseenterconfirmpassword";
                public const string PasswordCannotEmpty = "account.changepassword.passwordempty";
                /// <summary>
                /// Same key as Account.PasswordNonNACharacterError and
                /// Account.PasswordNonNACharError.
                /// </summary>
                public const string PasswordNonNACharacterError = "account.passwordNonNACharacterError";
                
            }

            /// <summary>
            /// Nested under Account but keyed "support."; SupportNavigationTitle has the same value
            /// as Support.NavigationTitle, while SupportWaitingForResponse
            /// ("support.waitingforresponse") differs from Support.WaitingForResponse
            /// ("support.response.waiting").
            /// </summary>
            public class SupportKeys
            {
                public const string SupportWaitingForResponse = "support.waitingforresponse";
                public const string NeedSupportText = "support.needsupport";
                public const string SupportNavigationTitle = "support.navigationTitle";
            }

        }

        /// <summary>
        /// Product list and detail keys under "products."; the three filter keys share
        /// "products.filter.".
        /// </summary>
        public class Products
        {
            public const string NavigationTitle = "products.navigationTitle";
            public const string Search = "products.search";
            public const string FilterBy = "products.filterby";
            public const string Reset = "products.reset";
            public const string FilterProductType = "products.filter.producttype";
            public const string FilterPestType = "products.filter.pests";
            public const string FilterState = "products.filter.stateOrCountry";
            public const string Apply = "products.apply";
            public const string Cancel = "products.cancel";
            public const string Overview = "products.overview";
            public const string LabelInformation = "products.labelinformation";
            public const string KeyFeatures = "products.keyfeatures";
            public const string KeyBenefits = "products.keybenefits";
            public const string NoProductFound = "products.noproductsfound";
            public const string DownloadingStopped = "products.downloadingstopped";
            public const string DownloadingProducts = "products.downloadingproducts";
            public const string NoFiltersAvailable = "products.noFiltersAvailable";
            public const string MixingApplicationRates = "products.MixingApplicationRates";
            public const string NoProductsMatchCriteria = "products.noProductsMatchCriteria";
            public const string AccountType = "products.accountType";
            public const string Venue = "products.venue";
        }

        /// <summary>
        /// Keys for the pests section, all under "pests.".
        /// </summary>
        public class Pests
        {
            public const string NavigationTitle = "pests.navigationTitle";
            public const string ProductsList = "pests.productsList";
            public const string AssuranceProgram = "pests.assuranceProgram";
            public const string IntroductionItems = "pests.introductionItems";
            public const string NoPestsFound = "pests.noPestsFound";

        }

        /// <summary>
        /// Label keys under "labels."; several constant names shorten their key, for example EPA
        /// maps to "labels.epaOrRegistration" and CurrentlyApprovedStates to
        /// "labels.currentlyApprovedStatesOrCountires".
        /// </summary>
        public class Labels
        {
            public const string Header = "labels.header";
            public const string NavigationTitle = "labels.navigationTitle";
            public const string FindLabel = "labels.findLabel";
            public const string Bookmarked = "labels.bookmarked";
            public const string SelectProduct = "labels.selectProduct";
            public const string ReadProduct = "labels.readProduct";
            public const string ActiveIngredient = "labels.activeIngredient";
            public const string HRACClassification = "labels.hracClassification";
            public const string EPA = "labels.epaOrRegistration";
            public const string CurrentlyApprovedStates = "labels.currentlyApprovedStatesOrCountires";
            public const string CurrentlyApprovedMarkets = "labels.currentlyApprovedMarkets";
            public const string LabeledPests = "labels.labeledPests";
            public const string WorkerSafetyInformation = "labels.workerSafetyInformation";
            public const string CurrentEPAApprovedLabel = "labels.currentEPAApprovedLabel";
            public const string SafetyDataSheet = "labels.safetyDataSheet";
            public const string PreviousEPSApprovedLabel = "labels.previousEPSApprovedLabel";
            /// <summary>
            /// Labels.Email ("labels.email") is separate from LogIn.Email and Support.Email, so
            /// each screen's "email" text can differ.
            /// </summary>
            public const string Download = "labels.download";
            public const string Email = "labels.email";
            public const string View = "labels.view";
            public const string FindAttachmentMsg = "labels.findAttachmentMsg";
            public const string Done = "labels.done";
            public const string NoBookmarks = "labels.nobookmarks";
            public const string ThereAreNo = "labels.thereAreNo";
            public const string NoProductLabelsFound = "labels.noProductLabelsFound";
            public const string SpecialLabels = "labels.specialLabels";
            public const string Effective = "labels.effective";
            public const string Expires = "labels.expires";
            public const string Renewal = "labels.renewal";
            public const string UseAgainst = "labels.useAgainst";
            public const string NA = "labels.na";

        }

        /// <summary>
        /// Mixing-calculator keys under "mixingCalculator."; segment casing varies, with some
        /// starting lowercase ("selectProduct") and some uppercase ("ApplicationRateDescription"),
        /// so copy values exactly.
        /// </summary>
        public class MixingCalculator
        {
            public const string NavigationTitle = "mixingCalculator.navigationTitle";
            public const string SelectProduct = "mixingCalculator.selectProduct";
            public const string SelectProductDescription = "mixingCalculator.selectProductDescription";
            public const string TankSize = "mixingCalculator.tankSize";
            public const string TankSizeDescription = "mixingCalculator.tankSizeDescription";
            public const string ApplicationRate = "mixingCalculator.applicationRate";
            public const string ApplicationRateDescription = "mixingCalculator.ApplicationRateDescription";
            public const string PerimeterApplicationVolume = "mixingCalculator.PerimeterApplicationVolume";
            public const string PerimeterApplicationVolumeDescription = "mixingCalculator.PerimeterApplicationVolumeDescription";
            public const string ResultTitle = "mixingCalculator.ResultTitle";
            public const string WatchVideos = "mixingCalculator.WatchVideos";
            public const string SelectValue = "mixingCalculator.selectValue";
            public const string SelectPest = "mixingCalculator.selectPest";
            public const string SelectVenue = "mixingCalculator.selectVenue";
            public const string ApplicationMethod = "mixingCalculator.applicationMethod";
            public const string ApplicationTool = "mixingCalculator.applicationTool";
            /// <summary>
            /// Separate from TreatmentReport.InfestationLevel ("treatmentReport.infestationLevel")
            /// even though the constant names match.
            /// </summary>
            public const string InfestationLevel = "mixingCalculator.infestationLevel";
            public const string DilutionRate = "mixingCalculator.dilutionRate";
            public const string ApplicationSize = "mixingCalculator.applicationSize";
            public const string AreaToTreat = "mixingCalculator.areaToTreat";
            public const string NumberOfBaitStations = "mixingCalculator.numberOfBaitStations";
            public const string AmountOfProductUsed = "mixingCalculator.amountOfProductUsed";
            
            /// <summary>
            /// Result ("mixingCalculator.result") is a different key from ResultTitle
            /// ("mixingCalculator.ResultTitle").
            /// </summary>
            public const string EnterArea = "mixingCalculator.enterArea";
            public const string Result = "mixingCalculator.result";
            public const string VideosTitle = "mixingCalculator.videosTitle";

        }


        /// <summary>
        /// Video section keys, all under "videos."; CancelButton here is separate from Alert.Cancel
        /// and Products.Cancel.
        /// </summary>
        public class Videos
        {
            public const string NavigationTitle = "videos.navigationTitle";
            public const string NorritorVideos = "videos.norritorVideos";
            public const string MyVideos = "videos.myVideos";
            public const string UploadVideo = "videos.uploadVideo";
            public const string UploadVideoDesc = "videos.uploadVideoDesc";
            public const string NextButton = "videos.nextButton";
            public const string TitleText = "videos.titleText";
            public const string CategoryText = "videos.categoryText";
            public const string DescriptionText = "videos.descriptionText";
            public const string DeleteUploadButton = "videos.deleteUploadButton";
            public const string CancelButton = "videos.cancelButton";
            public const string FilterWebinar = "videos.filterWebinar";
            public const string FilterNews = "videos.filterNews";
            public const string FilterIndustry = "videos.filterIndustry";
            public const string NoVideosFound = "videos.noVideosFound";
            public const string Feedback = "videos.feedback";
            public const string SuccessStory = "videos.successStory";
            public const string Proposal = "videos.proposal";
            public const string Uploading = "videos.uploading";
        }

        /// <summary>
        /// Support section keys, all under "support."; NavigationTitle repeats
        /// Account.SupportKeys.SupportNavigationTitle, so both give one text.
        /// </summary>
        public class Support
        {
            public const string NavigationTitle = "support.navigationTitle";
            public const string TeritoryManager = "support.teritoryManager";
            public const string DistributorText = "support.distributorText";
            public const string TeritoryManagerHeader = "support.teritoryManagerHeader";
            public const string SearchByZipCode = "support.searchByZipCode";
            public const string SearchByState = "support.searchByState";
            public const string ResultsBy = "support.resultsBy";
            public const string DistributorHeader = "support.distributorHeader";
            public const string TeritoryManagerNotFound = "support.teritoryManagerNotFound";
            public const string NeedYourSupport = "support.needYourSupport";
            public const string Firstname = "support.firstname";
            public const string Lastname = "support.lastname";
            public const string Email = "support.email";
            public const string Phonenumber = "support.phonenumber";
            public const string Product = "support.product";
            public const string Pest = "support.pest";
            public const string BuisnessMarket = "support.buisnessmarket";
            public const string RequestDescription = "support.requestdescription";
            public const string Hi = "support.hi";
            public const string SupportRequestForm = "support.supportRequestForm";
            public const string Send = "support.send";
            public const string EnterPhoneNumber = "support.enterPhoneNumber";
            public const string SelectProduct = "support.selectProduct";
            public const string SelectPest = "support.selectPest";
            public const string SelectBusinessMarket = "support.selectBusinessMarket";
            public const string EnterRequestDesc = "support.enterRequestDesc";
            /// <summary>
            /// Only the message key is held here; no digit count is checked by this class.
            /// </summary>
            public const string EnterTenDigitPhone = "support.enterTenDigitPhone";
            public const string NoDistributorsFound = "support.noDistributorsFound";
            public const string NorritorCustomerCenter = "support.customerCenter";
            public const string ForProductSupport = "support.forProductSupport";
            public const string ForEmergencies = "support.forEmergencies";
            /// <summary>
            /// SendMailTo ("support.sendMail") and SendEmailTo ("support.sendEmailTo") are
            /// different keys despite their similar names.
            /// </summary>
            public const string SendMailTo = "support.sendMail";
            public const string WaitingForResponse = "support.response.waiting";
            public const string AdditionalInformation = "support.additionalInformation";
            public const string SendEmailTo = "support.sendEmailTo";
        }

        /// <summary>
        /// Alert dialog keys; most use "alert.", but the last group switches to the "assurance."
        /// and "pestmanagers." prefixes.
        /// </summary>
        public class Alert
        {
            public const string NoInternet = "alert.noInternet";
            public const string DownloadAttachmentBeforeEmail = "alert.downloadAttachmentBeforeEmail";
            public const string UnableToAttachDocument = "alert.unableToAttachDocument";
            public const string MailNotSupported = "alert.mailNotSupported";
            public const string DocumentAlreadyDownloaded = "alert.documentAlreadyDownloaded";
            public const string SyncOfflineData = "alert.syncOfflineData";

            public const string EmailDoesNotExist = "alert.emailDoesNotExist";
            public const string PasswordSent = "alert.passwordSent";
            public const string SecurityAnswerFailure = "alert.securityAnswerFailure";

            public const string UnderDevelopment = "alert.underdevelopment";
            public const string DeleteUploadAlert = "alert.deleteUploadAlert";
            public const string DownloadingDataErrorAlert = "alert.downloadingDataErrorAlert";
            public const string MailSentAlert = "alert.mailSentAlert";
            public const string DocumentDownloadSuccessAlert = "alert.documentDownloadSuccessAlert";
            public const string DocumentNotAvailableAlert = "alert.documentNotAvailbleAlert";
            public const string LogoutAlert = "alert.logoutAlert";
            /// <summary>
            /// Dialog captions Yes, No, Ok and Cancel; Products.Cancel and Videos.CancelButton are
            /// different keys.
            /// </summary>
            public const string Yes = "alert.yes";
            public const string No = "alert.no";
            public const string Ok = "alert.ok";
            public const string Cancel = "alert.cancel";
            public const string EmptyTitle = "alert.emptyTitle";
            public const string SelectCategory = "alert.selectCategory";
            public const string EmptyDescription = "alert.emptyDescription";
            public const string VideoUploaded = "alert.videoUploaded";
            public const string VideoUploadFailed = "alert.videoUploadFailed";
            public const string ProblemInSendingEmail = "alert.problemInSendingEmail";
            public const string VideoDurationUptoFiveMinutes = "alert.videoDurationUptoFiveMinutes";
            public const string FindYourReports = "alert.findYourReports";

            public const string ProblemOccuredSavingReport = "alert.problemOccuredSavingReport";
            public const string RequestSubmitted = "alert.requestSubmitted";
            public const string FailedToSubmitRequest = "alert.failedToSubmitRequest";

            public const string Loading = "alert.loading";

            public const string AcceptTermsTitle = "alert.acceptTermsTitle";
            public const string AcceptTermsMessage = "alert.acceptTermsMessage";
            public const string DisagreeMessage = "alert.disagreeMessage";
            public const string Disagree = "alert.disagree";
            public const string Agree = "alert.agree";
            public const string NoCurrentEPALabelData = "alert.noCurrentEPALabelData";
            public const string NoSafetyDataSheet = "alert.noSafetyDataSheet";
            public const string NoPreviousEPALabelData = "alert.noPreviousEPALabelData";
            /// <summary>
            /// NotificationAllowSuccess and NotificationAllowFail are separate from
            /// Account.NotificationsAllowFail.
            /// </summary>
            public const string NotificationAllowSuccess = "alert.notificationallowsucess";
            public const string NotificationAllowFail = "alert.notificationallowfail";
            /// <summary>
            /// The three download keys share the "alert.download." segment.
            /// </summary>
            public const string DownloadStarted = "alert.download.started";
            public const string DownloadCompleted = "alert.download.completed";
            public const string ZipExtracted = "alert.download.zipextracted";

            /// <summary>
            /// From here the keys leave "alert.": four delete messages sit under "assurance." and
            /// the account-deletion keys under "pestmanagers.". These four constants also start
            /// with a lowercase letter.
            /// </summary>
            public const string supportRequestDeleteAlertMsg = "assurance.supportrequestformdelete";
            public const string treatmentDeleteAlertMsg = "assurance.treatmentdelete";
            public const string supportRequestDeleteAlerConfirmtMsg = "assurance.supportrequestformdeleteconfirm";
            public const string treatmentDeleteAlerConfirmtMsg = "assurance.treatmentdeleteconfirm";
            public const string AccountDeleteMsg = "pestmanagers.message.delete";
            public const string AccountDeleteAlert = "pestmanagers.message.alert";
            /// <summary>
            /// DeleteSuccess uses an underscore in its last segment, "delete_success", rather than
            /// camel case.
            /// </summary>
            public const string DeleteSuccess = "pestmanagers.delete_success";

        }

        /// <summary>
        /// Treatment report keys under "treatmentReport.", with the nested Pdf class holding its
        /// own set under "treatmentReport.pdf.".
        /// </summary>
        public class TreatmentReport
        {
            public const string CustomerDetails = "treatmentReport.customerDetails";
            public const string ApplicationReport = "treatmentReport.applicationReport";
            public const string InspectionFindings = "treatmentReport.inspectionFindings";
            public const string ActionTakenOrTreatmentDetails = "treatmentReport.actionTakenOrTreatmentDetails";
            public const string Recommendations = "treatmentReport.recommendations";
            public const string OperatorName = "treatmentReport.operatorName";
            public const string CustomerName = "treatmentReport.customerName";
            public const string Address = "treatmentReport.address";
            public const string PropertyType = "treatmentReport.propertyType";
            public const string ReportNo = "treatmentReport.reportNo";
            public const string Date = "treatmentReport.date";
            public const string InfestationLevel = "treatmentReport.infestationLevel";
            public const string LabourInHour = "treatmentReport.labourInHour";
            public const string TargerPest = "treatmentReport.targerPest";
            public const string SelectAllProducts = "treatmentReport.selectAllProducts";
            public const string Method = "treatmentReport.method";
            public const string NavigationTitle = "treatmentReport.navigationTitle";
            /// <summary>
            /// EnterCustomerName and EnterOperatorname end in "ErrorMsg", while the other Enter and
            /// Select keys here do not.
            /// </summary>
            public const string EnterCustomerName = "treatmentReport.enterCustomerNameErrorMsg";
            public const string EnterAddress = "treatmentReport.enterAddress";
            public const string SelectDate = "treatmentReport.selectDate";
            public const string SelectInfestationLevel = "treatmentReport.selectInfestationLevel";
            public const string SelectTargetPest = "treatmentReport.selectTargetPest";
            public const string SelectProducts = "treatmentReport.selectProducts";
            public const string SelectMethod = "treatmentReport.selectMethod";
            public const string EnterOperatorname = "treatmentReport.enterOperatornameErrorMsg";
            public const string Save = "treatmentReport.save";
            public const string SaveSend = "treatmentReport.saveSend";
            public const string SavedDataIsSecure = "treatmentReport.savedDataIsSecure";
            public const string Quantity = "treatmentReport.quantity";
            public const string EnterQuantityForProduct = "treatmentReport.enterQuantityForProduct";
            public const string ServiceName = "treatmentReport.serviceNmae";
            public const string PhoneNo = "treatmentReport.phoneNo";
            public const string AddLogo = "treatmentReport.addLogo";
            public const string ProductName = "treatmentReport.productName";
            public const string AddImages = "treatmentReport.addImages";
            public const string TypeOfCall = "treatmentReport.typeOfCall";
            public const string MyProducts = "treatmentReport.myProducts";
            public const string AddYourFindings = "treatmentReport.addYourFindings";
            public const string AddYourTreatmentDetails = "treatmentReport.addYourTreatmentDetails";
            public const string AddYourRecommendations = "treatmentReport.addYourRecommendations";
            public const string UserProducts = "treatmentReport.userProducts";


            /// <summary>
            /// Pdf keys parallel several form keys but stay separate, for example Pdf.Date is
            /// "treatmentReport.pdf.date" and TreatmentReport.Date is "treatmentReport.date", so
            /// the two sets can word a field differently.
            /// </summary>
            public class Pdf
            {
                public const string Title = "treatmentReport.pdf.title";
                public const string CustomerDetails = "treatmentReport.pdf.customerDetails";
                public const string Name = "treatmentReport.pdf.name";
                public const string Address = "treatmentReport.pdf.address";
                public const string Location = "treatmentReport.pdf.location";
                public const string ApplicationReport = "treatmentReport.pdf.applicationReport";
                public const string Date = "treatmentReport.pdf.date";
                public const string InfestationLevel = "treatmentReport.pdf.infestationLevel";
                public const string LabourInHour = "treatmentReport.pdf.labourInHour";
                /// <summary>
                /// Pdf.TargetPest ("treatmentReport.pdf.targetPest") is a separate key from the
                /// form's TargerPest ("treatmentReport.targerPest").
                /// </summary>
                public const string TargetPest = "treatmentReport.pdf.targetPest";
                public const string SelectedProducts = "treatmentReport.pdf.selectedProducts";
                public const string UserProducts = "treatmentReport.pdf.userProducts";
                public const string ProductName = "treatmentReport.pdf.productName";
                public const string Quantity = "treatmentReport.pdf.quantity";
                public const string ApplicationMethod = "treatmentReport.pdf.applicationMethod";
                public const string TreatmentImages = "treatmentReport.pdf.treatmentImages";
                public const string ProfileImage = "treatmentReport.pdf.profileImage";

            }
        }

        /// <summary>
        /// Tab captions under "bottomnavigation."; they are separate from each section's
        /// NavigationTitle, so a tab label and its screen title can differ.
        /// </summary>
        public class BottomNavigator
        {
            public const string Products = "bottomnavigation.products";
            public const string Calculator = "bottomnavigation.calculator";
            public const string Support = "bottomnavigation.support";
            public const string TreatmentReports = "bottomnavigation.treatmentreports";
            public const string Videos = "bottomnavigation.videos";
            public const string Labels = "bottomnavigation.labels";
            public const string Pests = "bottomnavigation.pests";
            public const string SecureChoice = "bottomnavigation.securechoice";
            /// <summary>
            /// The only key in this class with a camel-case segment, "pestPartner".
            /// </summary>
            public const string PestPartner = "bottomnavigation.pestPartner";
        }

     
       


    }
}
