/*
 * Looks up UI text by key, combining translations downloaded from the server with a fixed set of
 * English defaults built in the constructor. The download methods hand the list to Add, which
 * replaces both the in-memory dictionary and the local SQLite table. Load then rebuilds the
 * dictionary from the table. GetByKey checks the downloaded dictionary first, then the defaults,
 * and falls back to the key itself. CheckForTranslationUpdates writes changed rows into the table
 * only, so they appear in lookups only after a later Load.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SQLite;
using System.Linq;
using System.Globalization;
using Norritor.PPM.Mobile.Shared.Models;

namespace Norritor.PPM.Mobile.Shared.Service
{
	public class TranslationService :BaseService
	{
		/// <summary>
		/// Created once when the type initializes; because the constructor is public, any other
		/// instance gets its own, separate dictionaries.
		/// </summary>
		static TranslationService instance = new TranslationService();
		/// <summary>
		/// Holds the downloaded strings; it is replaced as a whole by Add(list) and by Load, and
		/// lookups consult it before the defaults.
		/// </summary>
		Dictionary<string, string> translations = new Dictionary<string, string>();
		/// <summary>
		/// Filled only in the constructor and never changed afterwards, so it is the fallback
		/// whenever the downloaded set lacks a key.
		/// </summary>
		Dictionary<string, string> staticTranslations = new Dictionary<string, string>();

		public static TranslationService Instance {
			get {
				return instance;
			}
		}

		public TranslationService ()
		{
			// These keys use the same dotted form as server rows; a default shows only when no
			// downloaded row has that key.
			staticTranslations ["account.accountLabel"] = "Account";
			staticTranslations ["account.alreadynorritoruser"] = "ALREADY A NORRITOR USER?";
			staticTranslations ["account.forgotpassword.emailaddress"] = "Email Address*";
			staticTranslations ["account.forgotpassword.enteremail"] = "Enter your email address or username below, and you will be " +
			"asked your security question. If you answer correctly your password will be" +
			" sent to you by email.";
			staticTranslations ["account.forgotpassword.ifyoudonotreceivepassword"] = "If you do not receive a password reset email in 24 hours, please " +
			"contact Norritor PPM Customer Service.";
			staticTranslations ["account.forgotpassword.navigationtitle"] = "Forgot Password";
			staticTranslations ["account.forgotpassword.pleaseEnterValidSecurityAnswer"] = "Please enter a valid security answer.";
			staticTranslations ["account.forgotpassword.securityQuestion"] = "Security Question:";
			staticTranslations ["account.forgotpassword.securityQuestionAnswer"] = "Security Question Answer";
			staticTranslations ["account.forgotpassword.submit"] = "Submit";
			staticTranslations ["account.forgotpassword.userid"] = "User ID:";
			staticTranslations ["account.login"] = "LOGIN";
			staticTranslations ["account.login.back"] = "Back";
			staticTranslations ["account.login.email"] = "Email";
			staticTranslations ["account.login.forgotpassword"] = "Forgot Password?";
			staticTranslations ["account.login.nointernetconnection"] = "No internet connection";
			staticTranslations ["account.login.password"] = "Password";
			staticTranslations ["account.login.pleaseenteremail"] = "Enter email";
			staticTranslations ["account.login.pleaseenterpassword"] = "Enter password";
			staticTranslations ["account.login.pleaseentervalidemail"] = "Enter valid email";
			staticTranslations ["account.loginwithexistingaccount"] = "Login with your existing account.";
			staticTranslations ["account.logoutButton"] = "LOGOUT";
			staticTranslations ["account.or"] = "OR";
			staticTranslations ["account.privacypolicy"] = "Privacy Policy";
			staticTranslations ["account.signup"] = "SIGN UP";
			staticTranslations ["account.signup.businesstype"] = "Business Type*";
			staticTranslations ["account.signup.confirmpassword"] = "Confirm Password*";
			staticTranslations ["account.signup.continue"] = "Continue";
			staticTranslations ["account.signup.country"] = "Country*";
			staticTranslations ["account.signup.emailaddress"] = "Email Address*";
			staticTranslations ["account.signup.firstname"] = "First Name*";
			staticTranslations ["account.signup.lastname"] = "Last Name*";
			staticTranslations ["account.signup.password"] = "Password*";
			staticTranslations ["account.signup.passworddoesnotmatch"] = "Your password and confirmation password do not match.";
			staticTranslations ["account.signup.pleaseenterconfirmpassword"] = "Please re-enter the password for your account.";
			staticTranslations ["account.signup.pleaseenteremail"] = "Please enter your email address.";
			staticTranslations ["account.signup.pleaseenterfirstname"] = "Please enter your first name.";
			staticTranslations ["account.signup.pleaseenterlastname"] = "Please enter your last name.";
			staticTranslations ["account.signup.pleaseenterpassword"] = "Please enter password having 8-15 alphanumeric characters";
			staticTranslations ["account.signup.pleaseentersecurityquestionanswer"] = "Please enter the answer to your security question.";
			staticTranslations ["account.signup.pleaseentervalidemail"] = "Please enter a valid email address.";
			staticTranslations ["account.signup.pleaseentervalidzip"] = "Please enter a valid 5 digit zip code.";
			staticTranslations ["account.signup.pleaseenterzip"] = "Please enter your zip code.";
			staticTranslations ["account.signup.pleaseselectbusinesstype"] = "Please select your business type.";
			staticTranslations ["account.signup.pleaseselectcountry"] = "Please select your country.";
			staticTranslations ["account.signup.pleaseselectmarkets"] = "Please select your markets.";
			staticTranslations ["account.signup.pleaseselectsecurityquestion"] = "Please select a security question.";
			staticTranslations ["account.signup.registerasnewuser"] = "Register as a New User";
			staticTranslations ["account.signup.securityquestionanswer"] = "Security Question Answer*";
			staticTranslations ["account.signup.selectmarkets"] = "*Select all markets that your business operates in:";
			staticTranslations ["account.signup.selectsecurityquestion"] = "-Select Security Question-";
			staticTranslations ["account.signup.zipcode"] = "Zip Code*";
			staticTranslations ["account.termsofuse"] = "Terms of Use";
			staticTranslations ["alert.noInternet"] = "No internet connection.";
			staticTranslations ["alert.ok"] = "OK";
			staticTranslations ["alert.loading"] = "Loading...";
			staticTranslations ["alert.acceptTermsTitle"] = "Accept Terms";
			staticTranslations ["alert.acceptTermsMessage"] = "By creating an account to use the app, you agree to the Norritor " +
			"Terms & Conditions and Privacy Policy";
			staticTranslations ["alert.disagreeMessage"] = "By disagreeing with the Norritor Terms & Conditions and Privacy Policy," +
			" you will not be entitled to use the app";
			staticTranslations ["alert.disagree"] = "Disagree";
			staticTranslations ["alert.agree"] = "Agree";
			staticTranslations ["account.profileInformation.text"] = "Profile Information";
			staticTranslations ["account.changePassword.text"] = "Change Password";
			staticTranslations ["account.supportRequest.text"] = "Support Request";
			staticTranslations ["account.wrongpassword"] = "You have entered wrong password";
			staticTranslations ["country.selectcountry.chooseyourcountry.text"] = "Choose Your Country";
			staticTranslations ["country.selectcountry.country.text"] = "Country";
			staticTranslations ["country.selectcountry.nocountryfound"] = "No country found";
			staticTranslations ["country.selectcountry.pleaseselectcountry"] = "Please select country";
			staticTranslations ["country.selectlanguage.nolanugagefound"] = "No language found";
			staticTranslations ["country.selectlanguage.text"] = "Select your language";
		}

		/// <summary>
		/// Runs synchronously on the caller's thread; offline it skips the request but still
		/// reaches Load.
		/// </summary>
		public void GetTranslationsByCountry ()
		{
			try {
				if (!AppSession.Instance.Platform.IsOnline ()) {
					return;
				}

				var translation = HttpClient.GetJson<List<Norritor.PPM.Mobile.Shared.Models.Translation>> ($"/Translation/ByCountry");
				if (translation != null) {
					Add (translation);
				} else {
					AppSession.Instance.Platform.LogInfo ("Translation null.");
				}
			} catch (Exception ex) {
			}

			// After a successful Add this re-reads the rows just written; otherwise it restores
			// the dictionary from whatever was stored earlier.
			Load ();
		}

		/// <summary>
		/// Downloads only when the table is empty. Once any rows are stored, the language code is
		/// ignored: with EN rows present, a request for FR returns early and only Load runs.
		/// </summary>
		public async Task GetTranslationsByLanguage (string languageCode)
		{
			await Task.Run (() => {
				try {
					var dataabseTranslationsCount = 0;
					TranslationExecute (connection => {
						dataabseTranslationsCount = connection.Table<Translation> ().Count ();
					});

					// A nonzero count means some set is already cached, so no request is made
					// regardless of the requested language.
					if (dataabseTranslationsCount > 0) {
						return;
					}

					if (!AppSession.Instance.Platform.IsOnline ()) {
						return;
					}

					var translation = HttpClient.GetJson<List<Norritor.PPM.Mobile.Shared.Models.Translation>> ($"/Translation/ByLanguage?code={languageCode}");
					if (translation != null) {
						Add (translation);
					} else {
						AppSession.Instance.Platform.LogInfo ("Translation By Language null.");
					}
				} catch (Exception ex) {
				}
			});

			// Runs after the background work finishes, so the dictionary reflects the table
			// whether or not a download happened.
			Load ();
		}

		/// <summary>
		/// Does the same as GetTranslationsByLanguage without the empty-table check, so it always
		/// downloads when online and replaces what is stored. Returns the downloaded list, or null
		/// when offline or when nothing came back.
		/// </summary>
		public List<Translation> GetTranslationsByLangCode(string languageCode)
		{
			// Stays null when offline or when the request returns nothing, which is what the
			// caller receives in those cases.
			List<Translation> translation = null;
			try {
				if (!AppSession.Instance.Platform.IsOnline ()) {
					return translation;
				}

				translation = HttpClient.GetJson<List<Norritor.PPM.Mobile.Shared.Models.Translation>> ($"/Translation/ByLanguage?code={languageCode}");
				if (translation != null) {
					Add (translation);
				} else {
					AppSession.Instance.Platform.LogInfo ("Translation By Language null.");
				}
			} catch (Exception ex) {
			}

			Load ();
			// If Add throws after a successful download, the downloaded list is still returned.
			return translation;
		}

		/// <summary>
		/// Replaces everything with the given list; a null list throws at the foreach. With
		/// duplicate keys, the last entry wins in the dictionary.
		/// </summary>
		public void Add(List<Translation> translationsList)
		{
			translations.Clear ();
			foreach (var translation in translationsList) {
				translations [translation.Key] = translation.Value;
			}

			TranslationExecute (connection => {
				// The delete and the insert run inside one transaction so they are committed
				// together.
				connection.BeginTransaction ();
				connection.DeleteAll<Translation> ();
				connection.InsertAll (translationsList, true);
				connection.Commit ();
			});
		}

		/// <summary>
		/// Writes to the table only; the in-memory dictionary is unchanged until Load runs.
		/// </summary>
		public void Add(Translation translation)
		{
			TranslationExecute (connection => {
				connection.Insert (translation);
			});
		}

		/// <summary>
		/// Rebuilds the dictionary from the table, but only when the table has rows; an empty table
		/// leaves the current dictionary as it is.
		/// </summary>
		public void Load()
		{
			var dataabseTranslations = new List<Translation> ();
			TranslationExecute (connection => {
				dataabseTranslations = connection.Table<Translation>().ToList();
			});

			if (dataabseTranslations.Count > 0) {
				translations.Clear ();
				foreach (var translation in dataabseTranslations) {
					translations [translation.Key] = translation.Value;
				}
			}
		}

		/// <summary>
		/// Lookup order is downloaded, then default, then the key. For example, "account.or" with
		/// no downloaded row gives "OR", and an unknown "foo.bar" gives "foo.bar". A null key
		/// throws from Dictionary.ContainsKey.
		/// </summary>
		public string GetByKey(string key)
		{
			if (translations.ContainsKey (key)) {
				return translations [key];
			} else if (staticTranslations.ContainsKey (key)) {
				return staticTranslations [key];
			}
			return key;
		}

		/// <summary>
		/// With a null or empty key, every row is deleted; otherwise only rows whose Key matches
		/// are deleted. Only the table is affected, not the dictionary.
		/// </summary>
		internal void Delete (string key)
		{
			TranslationExecute (database => {
				if (!string.IsNullOrEmpty(key)) {
					database.Table<Translation> ().Delete (x => x.Key == key);
				} else {
					database.Table<Translation> ().Delete (x => true);
				}
			});
		}

		/// <summary>
		/// Returns true when at least one changed row came back. It has no try/catch, so request or
		/// database errors reach the caller.
		/// </summary>
		internal bool CheckForTranslationUpdates ()
		{
			var retVal = false;
			// Used when the stored preference has no abbreviation.
			var code = "EN";
			DateTime lastUpdateDateTime = DateTime.MinValue;

			// Takes the newest stored ModifiedOn as the cutoff. With an empty table it uses
			// DateTime.MinValue, formatted as "01-Jan-0001 00:00:00", so every update is
			// requested.
			TranslationExecute (connection => {
				lastUpdateDateTime = connection.Table<Translation>().Any() ?
							connection.Table<Translation>().Max(x=>x.ModifiedOn) : DateTime.MinValue;
			});

			UserPreference userPreference = CountryService.Instance.GetUserPreference ();
			// The preference's abbreviation, when set, selects which language the updates are
			// requested for.
			if (!string.IsNullOrEmpty (userPreference.Abbrivation)) {
				code = userPreference.Abbrivation;
			}

			// The "MMM" part uses the invariant culture's month name, whatever the device culture.
			var translations = HttpClient.GetJson<List<Norritor.PPM.Mobile.Shared.Models.Translation>> ($"/Translation/TranslationUpdatesByCountry?lastUpdate={lastUpdateDateTime.ToString ("dd-MMM-yyyy HH:mm:ss", CultureInfo.InvariantCulture)}&code={code}");
			// Each returned row replaces stored rows with the same key through Delete then Add.
			// The local list here shadows the field, so the dictionary is not refreshed, and a
			// caller needs Load for the new values to show.
			if (translations != null && translations.Count > 0) {
				foreach (var translation in translations) {
					Delete (translation.Key);
					Add (translation);
					retVal = true;
				}
			}
			// Stays false when the response is null or empty.
			return retVal;
		}
	}
}
