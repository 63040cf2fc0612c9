/*
 * Handles the app's account operations: login, registration, password recovery and change, profile
 * and notification updates, device registration and account deletion. Each operation calls a
 * server endpoint through the inherited HttpClient, and most successful responses are mirrored
 * into the local SQLite AppUser table. Several methods build an AppUser from a UserLoginResponse
 * with nearly the same field mapping; Login and Register also put it in the AppSession and clear
 * the table first, while the update methods write over a row by Id. IsUserLoggedIn reads the
 * session and GetCurrentUser reads the database copy, so both have to be set for a login to show
 * everywhere. Login, UpdateIsNotificationAllow and UserProfileDetails catch and log exceptions
 * themselves; the other methods have no handler of their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norritor.PPM.Mobile.Shared.Helpers;
using Norritor.PPM.Mobile.Shared.Models;
using SQLite;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace Norritor.PPM.Mobile.Shared.Service
{
	/// <summary>
	/// Singleton: the private constructor and the static field initializer mean one instance
	/// exists, created when the type is first initialized and reached through Instance.
	/// </summary>
	public class AccountService : BaseService
	{
		private AccountService() { }

		private static AccountService instance = new AccountService();

		public static AccountService Instance
		{
			get
			{
				return AccountService.instance;
			}
		}

		//whether is user logged in
		public bool IsUserLoggedIn()
		{
			// The answer comes from AppSession alone; this method does not query the local AppUser
			// table.
			if (AppSession.Instance.GetUser() != null)
			{
				return true;
			}
			return false;
		}

		//login
		public UserLoginResponse Login(UserLogin user)
		{
			var result = new UserLoginResponse();
            try
            {
                string json = JsonConvert.SerializeObject(user);
                // The UserLogin is posted as the request body and the reply is deserialized. If
                // anything in the try throws, the catch logs it and the UserLoginResponse created
                // on the first line is returned instead of null, so callers read IsSuccess either
                // way.
                result = HttpClient.PostJson<UserLogin, UserLoginResponse>("/Account/Login", user);
                if (result.IsSuccess)
                {
                    // A null IsNotificationAllow from the server is stored as true, so
                    // notifications count as allowed unless the server says otherwise.
                    AppUser appUser = new AppUser()
                    {
                        Id = result.AppUserId,
                        FirstName = result.FirstName,
                        LastName = result.LastName,
                        CountryId = result.CountryId,
                        CountryCode = result.CountryCode,
                        CountryName = result.CountryName,
                        AccessToken = result.AccessToken,
                        IsNotificationAllow = result.IsNotificationAllow ?? true,
                        LanguageId = result.LanguageId,
                        IsPrivacyPolicyExists = result.IsPrivacyPolicyExists,
                        EmailAddress = result.EmailAddress
                    };
                    // The session is set before the database write, so if the write throws, the
                    // catch logs it but the session still holds this user.
                    AppSession.Instance.SetUser(appUser, true);
                    UserExecute(database =>
                      {
                          // Deleting all rows before inserting keeps the table at one row, so
                          // GetCurrentUser's FirstOrDefault returns this user and not one who
                          // signed in earlier.
                          database.DeleteAll<AppUser>();
                          database.InsertOrReplace(appUser);
                      });
                }
            }
            catch (Exception ex)
            {
                LogService.Instance.LogException(ex);
            }
			return result;
		}

		//get current logged in user
		public AppUser GetCurrentUser()
		{
			AppUser user = null;
			UserExecute(database =>
			{
				// No ordering is applied, so which row comes back depends on Login and Register
				// leaving a single row; null when the table is empty.
				user = database.Table<AppUser>().FirstOrDefault();
			});
			return user;
		}

		//logout
		public void LogoutUser(IPlatformSpecific platform)
		{
            // The database and the offline files are removed before Initialize runs, so Initialize
            // starts after the stored data is gone.
            AppSession.Instance.DeleteDataBase(platform);
            AppSession.Instance.DeleteFolder(platform, "OfflineFiles");
            AppSession.Instance.Initialize(platform);
		}

		//Checks whether all offline data has been synced or not
		public bool IsOfflineDataSynced()
		{
			// Each of the three tables is read in full and checked for rows whose IsSynced is
			// false. Any such row in Filter, Favourite or PPMVideo makes the result false, and
			// three empty tables give true.
			bool isSynced = true;

			List<Filter> filters = new List<Filter>();
			UserExecute(database =>
			{
				filters = database.Table<Filter>().ToList();
			});

			if (filters.Where(x => x.IsSynced == false).ToList().Any())
			{
				isSynced = false;
			}

			List<Favourite> favourites = new List<Favourite>();
			UserExecute(database =>
			{
				favourites = database.Table<Favourite>().ToList();
			});

			if (favourites.Where(x => x.IsSynced == false).ToList().Any())
			{
				isSynced = false;
			}

			List<PPMVideo> videos = new List<PPMVideo>();
			UserExecute(database =>
			{
				videos = database.Table<PPMVideo>().ToList();
			});

			if (videos.Where(x => x.IsSynced == false).ToList().Any())
			{
				isSynced = false;
			}

			return isSynced;
		}

		//register
		public UserLoginResponse Register(UserRegister user)
		{
            string json = JsonConvert.SerializeObject(user);
            // The server call happens before the check below, so the account request is sent to
            // the server even when the device then skips the local sign-in.
            UserLoginResponse result = HttpClient.PostJson<UserRegister, UserLoginResponse>("/Account/Register", user);
			
            // Returns before any local save: a country id of 1 or an email containing
            // "norritor.com" gets the server response back but is not signed in on this device.
            if (user.CountryId == (int)Constants.CountryType.NA || user.EmailAddress.Contains("norritor.com"))
            {
                return result;
            }

            // Same mapping and single-row replacement as Login, but with no catch, so an exception
            // from the database write reaches the caller after the session is already set.
            if (result.IsSuccess)
            {
                AppUser appUser = new AppUser()
                {
                    Id = result.AppUserId,
                    FirstName = result.FirstName,
                    LastName = result.LastName,
                    CountryId = result.CountryId,
                    CountryCode = result.CountryCode,
                    AccessToken = result.AccessToken,
                    CountryName = result.CountryName,
                    IsNotificationAllow = result.IsNotificationAllow ?? true,
                    LanguageId = result.LanguageId,
                    IsPrivacyPolicyExists = result.IsPrivacyPolicyExists,
                    EmailAddress = result.EmailAddress
                };

                AppSession.Instance.SetUser(appUser, true);
                UserExecute(database =>
                {
                    database.DeleteAll<AppUser>();
                    database.InsertOrReplace(appUser);
                });
            }
            return result;
		}
        

		public ForgotPasswordResponse ValidateEmail(string email, string countrycode)
		{
			// Its ForgotPasswordResponse result is the same type the two security-answer methods
			// below post back to the server.
			return HttpClient.GetJson<ForgotPasswordResponse>(string.Format("/Account/ValidateEmailwithCountryCode?email={0}&CountryCode={1}", email, countrycode));
		}

		public APIResponse ValidateUserAnswer(ForgotPasswordResponse response)
		{
			return HttpClient.PostJson<ForgotPasswordResponse, APIResponse>("/Account/ValidateSecurityAnswer", response);
		}

		public APIResponse ValidateUserAnswerToChangePassword(ForgotPasswordResponse response)
		{
			return HttpClient.PostJson<ForgotPasswordResponse, APIResponse>("/Account/ValidateSecurityAnswerToChangePassword", response);
		}

        public UserLoginResponse UpdateIsNotificationAllow(NotificationAllow notificationAllow)
        {
            // A non-success response is returned as is; after a logged exception the response from
            // this line is returned.
            var loginResponse = new UserLoginResponse();
            try
            {
                loginResponse = HttpClient.PostJson<NotificationAllow, UserLoginResponse>("/Account/UpdateUserNotificationAllow", notificationAllow);

                if (loginResponse.IsSuccess)
                {
                    AppUser currentUser = new AppUser()
                    {
                        Id = loginResponse.AppUserId,
                        FirstName = loginResponse.FirstName,
                        LastName = loginResponse.LastName,
                        CountryId = loginResponse.CountryId,
                        CountryCode = loginResponse.CountryCode,
                        AccessToken = loginResponse.AccessToken,
                        CountryName = loginResponse.CountryName,
                        IsNotificationAllow = loginResponse.IsNotificationAllow ?? true,
                        LanguageId = loginResponse.LanguageId,
                        IsPrivacyPolicyExists = loginResponse.IsPrivacyPolicyExists,
                        EmailAddress = loginResponse.EmailAddress
                    };
                    // InsertOrReplace writes the row even when this user Id is not stored yet; the
                    // AppSession user is not changed here.
                    UserExecute(database =>
                    {
                        database.InsertOrReplace(currentUser);
                    });
                }
                else
                {
                    return loginResponse;
                }
            }
            catch (Exception ex)
            {
                LogService.Instance.LogException(ex);
            }

            return loginResponse;
        }

		//Update Account
		public bool UpdateUser(AppUser user)
		{
            var loginResponse = new UserLoginResponse();
            var appUserMarketsList = new List<AppUserMarkets>();
			if (user != null)
			{
				// Selections in the user's nested lists become the flat fields the server takes:
				// when several businesses or languages are selected, the last selected one sets
				// BusinessId or LanguageId.
				foreach (var business in user.Businesses)
				{
					if (business.IsSelected == true)
					{
						user.BusinessId = business.Id;
					}

					if (business.Markets != null)
					{
						foreach (var market in business.Markets)
						{
							if (market.IsSelected == true)
							{
                                var appUserMarkets = new AppUserMarkets();
                                appUserMarkets.AppUserId = user.Id;
                                appUserMarkets.MarketId = market.Id;
                                appUserMarketsList.Add(appUserMarkets);
							}
						}
                        // The same list object is assigned for every business, so it collects the
                        // selected markets of all businesses: market 3 under one business and
                        // market 7 under another give Markets [3, 7]. If no business has a Markets
                        // list, user.Markets keeps its earlier value.
                        user.Markets = appUserMarketsList;
					}
				}

                foreach (var language in user.Languages)
                {
                    if (language.IsSelected == true)
                    {
                        user.LanguageId = language.Id;
                    }
                }

				loginResponse = HttpClient.PostJson<AppUser, UserLoginResponse>("/Account/UpdateAppUser", user);

				if (loginResponse.IsSuccess)
				{
                    // LanguageId is nullable, so CountryService is told about the selected
                    // language only when the server returns one.
                    if (loginResponse.LanguageId != null)
                    {
                        CountryService.Instance.UpdateSelectedLanguage(loginResponse.LanguageId.Value);
                    }
                    var currentUser = new AppUser()
                    {
                        Id = loginResponse.AppUserId,
                        FirstName = loginResponse.FirstName,
                        LastName = loginResponse.LastName,
                        CountryId = loginResponse.CountryId,
                        CountryCode = loginResponse.CountryCode,
                        AccessToken = loginResponse.AccessToken,
                        CountryName = loginResponse.CountryName,
                        IsNotificationAllow = loginResponse.IsNotificationAllow ?? true,
                        LanguageId = loginResponse.LanguageId,
                        IsPrivacyPolicyExists = loginResponse.IsPrivacyPolicyExists,
                        EmailAddress = loginResponse.EmailAddress
                    };
					UserExecute(database =>
					{
                        // Update changes only an existing row with this Id; sqlite-net writes
                        // nothing when there is none, and the true returned below does not depend
                        // on it.
                        database.Update(currentUser);
					});
					return true;
				}
				else
				{
					return false;
				}
			}
			// A null user gives false without sending any request, the same value as a server
			// failure.
			return false;
		}

		//Update Password
		public UserLoginResponse UpdatePassword(UpdatePassword pwdData)
		{
            var loginResponse = HttpClient.PostJson<UpdatePassword, UserLoginResponse>("/Account/UpdateAppUserPassword", pwdData);

			if (loginResponse.IsSuccess)
			{
                // Unlike Login, Register and the update methods above, this mapping stores a null
                // LanguageId as 1, as UserProfileDetails also does.
                var currentUser = new AppUser()
                {
                    Id = loginResponse.AppUserId,
                    FirstName = loginResponse.FirstName,
                    LastName = loginResponse.LastName,
                    CountryId = loginResponse.CountryId,
                    CountryCode = loginResponse.CountryCode,
                    CountryName = loginResponse.CountryName,
                    AccessToken = loginResponse.AccessToken,
                    IsNotificationAllow = loginResponse.IsNotificationAllow ?? true,
                    LanguageId = loginResponse.LanguageId ?? 1,
                    IsPrivacyPolicyExists = loginResponse.IsPrivacyPolicyExists,
                    EmailAddress = loginResponse.EmailAddress
                };
                UserExecute(database =>
                {
                    database.Update(currentUser);
                });
			}

			return loginResponse;
		}

		/// <summary>
		/// change password for Non active users
		/// </summary>
		/// <param name="pwdData"></param>
		/// <returns></returns>
		public APIResponse ChangePasswordForNA(UpdatePassword pwdData)
		{
			return HttpClient.PostJson<UpdatePassword, APIResponse>("/Account/ChangeAppUserPasswordForNA", pwdData);
		}

		/// <summary>
		/// validate token to onboard users for non active users
		/// </summary>
		/// <param name="email"></param>
		/// <param name="otp"></param>
		/// <returns></returns>
		public APIResponse ValidateTokenForNa(string email, string otp)
		{
			return HttpClient.GetJson<APIResponse>(string.Format("/Account/ValidateTokenForNa?email={0}&otp={1}", email, otp));
		}

		/// <summary>
		/// Forgot Password for Non active users
		/// </summary>
		/// <param name="email"></param>
		/// <returns></returns>
		public APIResponse ForgotPasswordForNA(string email)
		{
			return HttpClient.GetJson<APIResponse>(string.Format("/Account/ForgotPasswordForNA?email={0}", email));
		}

		//Edit Profile
		public AppUser UserProfileDetails(string email)
		{
			var loginResponse = new UserLoginResponse();
			var user = new AppUser();
            try
            {
                loginResponse = HttpClient.GetJson<UserLoginResponse>("/Account/UserPersonalInformation?email=" + email);

                if (loginResponse.IsSuccess)
                {
                    // Besides the login fields, this adds Zip, State and BusinessId and builds
                    // Businesses and Languages from local data. These are the same lists whose
                    // IsSelected flags UpdateUser reads.
                    user = new AppUser()
                    {
                        Id = loginResponse.AppUserId,
                        FirstName = loginResponse.FirstName,
                        LastName = loginResponse.LastName,
                        CountryId = loginResponse.CountryId,
                        CountryCode = loginResponse.CountryCode,
                        AccessToken = loginResponse.AccessToken,
                        CountryName = loginResponse.CountryName,
                        IsNotificationAllow = loginResponse.IsNotificationAllow ?? true,
                        LanguageId = loginResponse.LanguageId ?? 1,
                        IsPrivacyPolicyExists = loginResponse.IsPrivacyPolicyExists,
                        EmailAddress = loginResponse.EmailAddress,
                        Zip = loginResponse.Zip,
                        State = loginResponse.State,
                        BusinessId = loginResponse.BusinessId,
                        Businesses = GetAppUserBusiness(loginResponse.BusinessId, loginResponse.AppUserMarkets),
                        Languages = CountryService.Instance.GetLanguages(loginResponse.CountryId)
                    };
                    UserExecute(database =>
                    {
                        // InsertOrReplace writes the row keyed by Id without clearing the table
                        // first, unlike Login and Register.
                        database.InsertOrReplace(user);
                    });
                }
                else
                {
                    // On failure an empty AppUser is returned, not null, the same as after a
                    // logged exception.
                    return user;
                }
            }
            catch (Exception ex)
            {
                LogService.Instance.LogException(ex);
            }
            return user;
		}

		//Get basic details of account before login
		public Tuple<UserCustomResponseModel, AppUser> GetBasicUserDetailsOnline(string email)
		{
			// The country id in the query is fixed at 1 whatever the user's country.
			var appUser = HttpClient.GetJson<AppUser>(string.Format("/Account/GetBasicUserDetails?email={0}&countryId={1}", email, 1));

			UserCustomResponseModel responseModel = new UserCustomResponseModel();

			// The flags are set in order and the Id check last overrides them. Example: Id 0 with
			// OktaUserId 5 first sets IsUserAlreayExist to true, then the Id check resets both
			// flags to false, so Okta ids alone never mark a user as existing.
			if((appUser.OktaUserId.HasValue && appUser.OktaUserId.Value > 0) ||  appUser.Id > 0)
			{
				responseModel.IsUserAlreayExist = true;
			}
			if (!string.IsNullOrEmpty(appUser.OktaId))
			{
				responseModel.IsUserExistInOktaNetwork = true;
			}

			if (appUser.Id == 0)
			{
				responseModel.IsUserAlreayExist = false;
				responseModel.IsUserExistInOktaNetwork = false;
			}
			return new Tuple<UserCustomResponseModel, AppUser>(responseModel, appUser);
		}

		//Register Device
		public void RegisterDevice(DeviceModel deviceModel)
		{
			// Nothing is sent when the device token is null or empty.
			if (!string.IsNullOrEmpty(deviceModel.Token))
			{
                // Falls back to language 1 when no user preference is stored.
                deviceModel.LanguageId = CountryService.Instance.GetUserPreference() == null ? 1 : CountryService.Instance.GetUserPreference().LanguageId;
				var loginResponse = HttpClient.PostJson<DeviceModel, UserLoginResponse>("/Account/RegisterDevice", deviceModel);
			}
		}

		//Get registered business of app user
		public List<Business> GetAppUserBusiness(int? bussId, List<AppUserMarkets> appUserMarket)
		{
			// Both ids are null when no user preference is stored.
			int? currentLanguageId = CountryService.Instance.GetUserPreference()?.LanguageId;
            int? currentCountryId = CountryService.Instance.GetUserPreference()?.CountryId;
            List<Business> userBusiness = new List<Business>();
			// A null or non-positive business id returns an empty list without opening the
			// database.
			if (bussId > 0 && bussId != null)
			{
				Execute(database =>
				{
					userBusiness = database.Table<Business>().ToList();
                    // In the NA country every business is kept whatever its language. A null
                    // country id also enters this branch, because a null int? compares as not
                    // equal to 1.
                    if(currentCountryId != (int)Constants.CountryType.NA)
                    {
                        // When the user's language is the country's own language, businesses with
                        // no LanguageId are kept too; otherwise only exact language matches stay.
                        // Without a stored user preference only exact language matches stay.
                        if (currentCountryId.HasValue && CountryService.Instance.GetById(currentCountryId.Value).LanguageId == currentLanguageId)
                        {
                            userBusiness = userBusiness.Where(x => (x.LanguageId != null ? x.LanguageId == currentLanguageId : true)).ToList();
                        }
                        else
                        {
                            // With no stored preference currentLanguageId is null, so only
                            // businesses whose LanguageId is also null pass this filter.
                            userBusiness = userBusiness.Where(x => x.LanguageId == currentLanguageId).ToList();
                        }
                    }
					foreach (var item in userBusiness)
					{
						if (item.Id == bussId)
						{
							item.IsSelected = true;
						}

                        // The whole Market table is read again for each business and filtered in
                        // memory by BusinessId.
                        item.Markets = database.Table<Market>().ToList().Where(x => x.BusinessId == item.Id).ToList();
						// A market is marked selected when its Id equals some entry's MarketId, so
						// entries for markets 4 and 9 mark those two under whichever business owns
						// them.
						foreach (var m in appUserMarket)
						{
							foreach (var selectedMarket in item.Markets)
							{
								if (m.MarketId == selectedMarket.Id)
								{
									selectedMarket.IsSelected = true;
								}
							}
						}
					}
				});
			}
			return userBusiness;
		}

		//Delete registered device
		public bool DeleteRegisteredDevice(string email)
		{
			// Only IsSuccess of the response is used; any other content is dropped.
			var response = HttpClient.GetJson<UserLoginResponse>("/Account/UnRegisteredDevice?email=" + email);
			if (response.IsSuccess)
			{
				return true;
			}
			return false;
		}

		//Delete AppUser from db
		public APIResponse DeleteAppUser(string email)
		{
            bool isAdmin = false;
			// isAdmin is always false, so the query string always carries isAdmin=False, the form
			// string.Format gives a bool.
			var result = HttpClient.GetJson<APIResponse>(string.Format("/Account/DeleteAppUser?email={0}&isAdmin={1}", email, isAdmin));
			if (result != null && result.IsSuccess)
			{
				UserExecute(database =>
				{
					// Both sides are lowercased, so the match ignores case and removes every
					// stored row with that address. The AppSession user is not cleared here.
					database.Table<AppUser>().Delete(x => (x.EmailAddress.ToLower() == email.ToLower()));
				});
			}
			// A new object is returned that carries only IsSuccess and Message from the server
			// response, or a failure without a message when there was none.
			return new APIResponse { IsSuccess = result?.IsSuccess ?? false, Message = result?.Message };
		}

        public APIDataResponse<int> CheckIfUserExist(int appUserId, int? languageId)
        {
            // A null languageId concatenates as an empty string, giving a query that ends in
            // languageId= with no value.
            return HttpClient.GetJson<APIDataResponse<int>>("/Account/CheckIfUserExist?appUserId=" + appUserId + "&languageId=" + languageId);
        }

        public APIResponse resendActivationCodeForNa(string email, int languageId)
        {
            return HttpClient.GetJson<APIResponse>(string.Format("/Account/ResendActivationCode?email={0}&languageId={1}", email, languageId));
        }
	}
}
