/*
 * Keeps a local SQLite copy of countries and their languages in step with the server, and tracks
 * which country and language the user has picked. Server lists fetched through HttpClient are
 * written with AddCountry and AddCountryLanguage, each wrapped in CountryLangExecute. The
 * IsSelected, IsLanguageShow and IsSelectedLanguage flags on the local rows hold the user's
 * choice. UpdateSelectedCountry and UpdateSelectedLanguage move those flags, and
 * GetSelectedCountryLanguage turns them into the stored UserPreference row that GetUserPreference
 * reads back. Callers share this state through the static Instance.
 */
using System.Collections.Generic;
using System;
using Norritor.PPM.Mobile.Shared.Models;
using System.Linq;
using SQLite;
using System.Threading.Tasks;

namespace Norritor.PPM.Mobile.Shared.Service
{
    public class CountryService : BaseService
    {
        /// <summary>
        /// Created once when the type is first used; Instance returns this same object to every
        /// caller.
        /// </summary>
        private static CountryService instance = new CountryService();
        public static CountryService Instance
        {
            get
            {
                return instance;
            }
        }
        /// <summary>
		/// Get Countries for dropdown
		/// </summary>
		/// <returns>The countries dropdown.</returns>
		public List<Country> GetCountriesList()
        {

            LanguageService.Instance.GetLanguagesList();
            List<Country> countryList = HttpClient.GetJson<List<Country>>("/Account/Countries");
            List<Country> countriesList = new List<Country>();


            // When the server returns null or an empty list, both local tables stay as they are
            // and the method returns the cached countries from GetAll.
            if (countryList != null)
            {
                if (countryList.Any())
                {
                    // The current selection is read before the tables are cleared below. Reversing
                    // these two steps would lose the user's country and language choice. When
                    // nothing is flagged, FirstOrDefault leaves these null and every server
                    // country takes the plain branch at the end.
                    var selectedCountry = new Country();
                    var SelectedcountryLanguage = new CountryLanguage();
                    CountryLangExecute((database) =>
                                       {
                        selectedCountry = database.Table<Country>().Where(x => x.IsSelected == true).FirstOrDefault();
                        SelectedcountryLanguage = database.Table<CountryLanguage>().Where(x => x.IsSelectedLanguage == true).FirstOrDefault();
                    });
                    CountryLangExecute((database) =>
                    {
                        // An id of -1 makes both delete helpers empty their whole table, so the
                        // rows written next come only from this server answer plus the restored
                        // selection.
                        DeleteCountry(-1);
                        DeleteCountryLanguage(-1);

                    });
                    foreach (var country in countryList)
                    {
                        if (selectedCountry != null)
                        {
                            if (selectedCountry.Id != country.Id)
                            {
                                // The first write stores the server row. A country with two or
                                // more languages is written again with IsLanguageShow set, and
                                // that second write replaces the first.
                                AddCountry(country);
                                if (country.CountryLanguages != null)
                                {
                                    if (country.CountryLanguages.Count > 1)
                                    {
                                        country.IsLanguageShow = true;
                                        AddCountry(country);
                                    }
                                    foreach (var language in country.CountryLanguages)
                                    {
                                        AddCountryLanguage(language);
                                    }
                                }
                            }
                            else
                            {
                                // For the previously chosen country the local row is written
                                // first, so its IsSelected flag survives. With two or more
                                // languages, the server row, flagged selected and with
                                // IsLanguageShow, then replaces it. Example: local country 5 is
                                // selected and the server sends 5 with three languages, so the
                                // final row is the server copy with both flags true; with one
                                // language the local row stays.
                                AddCountry(selectedCountry);
                                if (country.CountryLanguages != null)
                                {
                                    if (country.CountryLanguages.Count > 1)
                                    {
                                        country.IsSelected = true;
                                        country.IsLanguageShow = true;
                                        AddCountry(country);
                                    }
                                    foreach (var language in country.CountryLanguages)
                                    {
                                        // Only the language row that was flagged before the wipe
                                        // is restored from the local copy, which keeps
                                        // IsSelectedLanguage; every other language takes the
                                        // server copy.
                                        if (SelectedcountryLanguage == null || SelectedcountryLanguage.Id != language.Id)
                                        {
                                            AddCountryLanguage(language);
                                        }
                                        else
                                        {
                                            AddCountryLanguage(SelectedcountryLanguage);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            AddCountry(country);
                            if (country.CountryLanguages != null)
                            {
                                if (country.CountryLanguages.Count > 1)
                                {
                                    country.IsLanguageShow = true;
                                    AddCountry(country);
                                }
                                foreach (var language in country.CountryLanguages)
                                {
                                    AddCountryLanguage(language);
                                }
                            }
                        }
                    }
                }
            }
            // Reads the table back, so the result holds the rows just written or, when the server
            // answered with nothing, the cached ones.
            return GetAll();

        }


        /// <summary>
        /// Get Country by id
        /// </summary>
        /// <param name="countryId">country id</param>
        /// <returns>country</returns>
        public Country GetById(int countryId)
        {
            var country = new Country();
            CountryLangExecute((database) =>
            {
                // FirstOrDefault returns null when no row has this id, so callers get null rather
                // than the empty Country created above.
                country = database.Table<Country>().Where(x => x.Id == countryId).FirstOrDefault();
            });

            return country;
        }


        /// <summary>
		///  it will give the count of notifications of user
		/// </summary>
		/// <param name="appUserId">App user identifier.</param>
		public int UserNotificationCount(int appUserId)
        {
            // The count comes straight from the server endpoint; nothing is read from or written
            // to the local database.
            return HttpClient.GetJson<int>("/Notifications/UserNotificationCount");
        }



        /// <summary>
        /// Update Selected Country
        /// </summary>
        /// <param name="countryId">country id</param>
        public void UpdateSelectedCountry(int countryId)
        {
            var country = new Country();
            CountryLangExecute((database) =>
            {
                // An id with no local row leaves the current selection untouched.
                if (database.Table<Country>().Where(x => x.Id == countryId).FirstOrDefault() == null)
                    return;
                // Clearing the old flag before setting the new one keeps at most one country
                // selected, provided only one was selected before. Example: with country 3
                // selected, calling with 5 unflags 3 and flags 5; calling with 3 clears and then
                // sets the same row.
                country = database.Table<Country>().Where(x => x.IsSelected == true).FirstOrDefault();

                if (country != null)
                {
                    country.IsSelected = false;
                    AddCountry(country);
                }

                country = database.Table<Country>().Where(x => x.Id == countryId).FirstOrDefault();
                country.IsSelected = true;
                AddCountry(country);
            });
        }

        /// <summary>
        /// Selected Language by country
        /// </summary>
        /// <param name="langId">country language  id</param>
        public void UpdateSelectedLanguage(int langId)
        {
            var country = new Country();

            var countrylang = new CountryLanguage();

            CountryLangExecute((database) =>
            {
                // The language choice is scoped to the currently selected country; when no country
                // is selected, nothing changes.
                country = database.Table<Country>().Where(x => x.IsSelected == true).FirstOrDefault();

                if (country != null)
                {
                    countrylang = database.Table<CountryLanguage>().Where(x => x.IsSelectedLanguage == true && x.CountryId == country.Id).FirstOrDefault();
                    if (countrylang != null)
                    {
                        countrylang.IsSelectedLanguage = false;
                        AddCountryLanguage(countrylang);
                    }

                    // langId is matched against LanguageId, not against the CountryLanguage row's
                    // own Id.
                    countrylang = database.Table<CountryLanguage>().Where(x => x.CountryId == country.Id && x.LanguageId == langId).FirstOrDefault();
                    if (countrylang != null)
                    {
                        countrylang.IsSelectedLanguage = true;
                    }
                    AddCountryLanguage(countrylang);
                    // Rebuilds and stores the UserPreference row from the new flags; the returned
                    // value is not used here.
                    GetSelectedCountryLanguage();
                }
            });
        }

        /// <summary>
        /// Get Languages By country Id
        /// </summary>
        /// <returns>list of language based on country</returns>
        /// <param name="countryId">country id</param>
        public List<Language> GetLanguageByCountry(int countryId)
        {
            var countryLanguages = new List<CountryLanguage>();
            var languageList = new List<Language>();
            // Selecting the country is a side effect of this read; GetLanguages returns the same
            // list without changing the selection.
            UpdateSelectedCountry(countryId);
            CountryLangExecute((database) =>
            {
                countryLanguages = database.Table<CountryLanguage>().Where(x => x.CountryId == countryId).ToList();

            });
            if (countryLanguages != null)
            {
                foreach (var lan in countryLanguages)
                {
                    var lang = new Language();
                    // Each CountryLanguage costs one further Language lookup, and its
                    // IsSelectedLanguage flag is copied onto the returned Language as IsSelected.
                    CountryLangExecute((database) =>
                    {
                        lang = database.Table<Language>().Where(x => x.Id == lan.LanguageId).FirstOrDefault();
                    });
                    lang.IsSelected = lan.IsSelectedLanguage;
                    languageList.Add(lang);
                }
            }
            return languageList;
        }

        public async Task GetCountriesUpdates()
        {



            // GetJson returns its value directly, so the whole update runs on a thread-pool task
            // to keep the calling thread free.
            await Task.Run(() =>
            {
                try
                {
                    // When offline, the method ends without a request and the local rows stay
                    // unchanged.
                    if (AppSession.Instance.Platform.IsOnline() == false)
                        return;

                    var data = HttpClient.GetJson<DataResponseModel<int, List<Country>>>("/Account/GetCountryUpdates?lastUpdate=" + string.Empty);

                    if (data != null && data.Result != null && data.Result.Any())
                    {
                        foreach (var country in data.Result)
                        {
                            // Each country from the server replaces the row with the same id,
                            // keeping the local IsSelected and IsLanguageShow flags.
                            // CountryLanguage rows are not touched here.
                            var local = GetById(country.Id);
                            if (local != null)
                            {
                                country.IsSelected = local.IsSelected;
                                country.IsLanguageShow = local.IsLanguageShow;
                            }
                            DeleteCountry(country.Id);
                            AddCountry(country);
                        }
                    }
                    else if (data?.Result != null)
                    {
                        // A failed request keeps the cached countries; an empty list, the answer
                        // to a request with no date, deletes every cached country.
                        DeleteCountry(-1);
                    }
                }
                catch (Exception)
                {

                    // Any exception ends the task quietly, so awaiting callers see a completed
                    // task and keep whatever rows were written before the failure.
                    return;
                }
            });

        }
        /// <summary>
        /// get all countries from database
        /// </summary>
        /// <returns>list of country</returns>
        public List<Country> GetAll()
        {
            var countryies = new List<Country>();

            CountryLangExecute((database) =>
            {
                // Returns every stored country with no filtering; an empty table gives an empty
                // list.
                countryies = database.Table<Country>().ToList();
            });

            return countryies;
        }
        /// <summary>
        /// To add country in database
        /// </summary> 
        /// <param name="country">country</param>
        public void AddCountry(Country country)
        {
            // InsertOrReplace writes a new row or replaces the row with the same primary key, so
            // the same object can be saved repeatedly to update its flags.
            CountryLangExecute((database) =>
            {
                database.InsertOrReplace(country);
            });
        }

        /// <summary>
        /// To add  countrylanguage in database
        /// </summary> 
        /// <param name="countlan">country language</param>
        public void AddCountryLanguage(CountryLanguage countlan)
        {
            // Same upsert as AddCountry, applied to CountryLanguage rows.
            CountryLangExecute((database) =>
            {
                database.InsertOrReplace(countlan);
            });
        }

        /// <summary>
        /// Delete countrylanguage in database base on language id
        /// </summary>
        public void DeleteCountryLanguage(int countLanId)
        {

            // A positive id removes that one row; zero or any negative id, such as the -1 used by
            // GetCountriesList, empties the table.
            if (countLanId > 0)
            {
                CountryLangExecute((database) =>
                {
                    database.Table<CountryLanguage>().Delete(x => x.Id == countLanId);
                });
            }
            else
            {
                CountryLangExecute((database) =>
                {
                    database.Table<CountryLanguage>().Delete(x => true);
                });
            }
        }
        /// <summary>
        /// Delete countrylanguage in database base on country id
        /// </summary>
        public void DeleteCountryLanguageByCountry(int countLanId)
        {

            // countLanId is compared with CountryId, so every language row of one country is
            // removed. Unlike the other delete helpers, an id of zero or below deletes nothing.
            if (countLanId > 0)
            {
                CountryLangExecute((database) =>
                {
                    database.Table<CountryLanguage>().Delete(x => x.CountryId == countLanId);
                });
            }
        }
        /// <summary>
        /// To delete country from database
        /// </summary>
        public void DeleteCountry(int countryId)
        {
            // Same rule as DeleteCountryLanguage: a positive id deletes one country, and any other
            // value deletes every country.
            if (countryId > 0)
            {
                CountryLangExecute((database) =>
                {
                    database.Table<Country>().Delete(x => x.Id == countryId);
                });
            }
            else
            {
                CountryLangExecute((database) =>
                {
                    database.Table<Country>().Delete(x => true);
                });
            }
        }
        /// <summary>
        /// Get User Selected Selected country id, country name,langauge id and language name
        /// </summary>
        /// <returns>user preference</returns>
        public UserPreference GetSelectedCountryLanguage()
        {
            var country = new Country();
            var language = new Language();
            var countryLanguage = new CountryLanguage();
            var selectedCountryLanguage = new UserPreference();
            CountryLangExecute((database) =>
            {
                country = database.Table<Country>().Where(x => x.IsSelected == true).FirstOrDefault();
                if (country != null)
                {
                    // With several languages, the language the user flagged is used. Otherwise the
                    // country's first language row is taken and flagged here, so a country without
                    // the language picker gets its language chosen automatically.
                    if (country.IsLanguageShow == true)
                    {
                        countryLanguage = database.Table<CountryLanguage>().Where(x => x.CountryId == country.Id && x.IsSelectedLanguage == true).FirstOrDefault();
                    }
                    else
                    {
                        countryLanguage = database.Table<CountryLanguage>().Where(x => x.CountryId == country.Id).FirstOrDefault();
                        if (countryLanguage != null)
                        {
                            countryLanguage.IsSelectedLanguage = true;
                            AddCountryLanguage(countryLanguage);
                        }
                    }
                }
                // When no country is selected, countryLanguage still holds the fresh instance
                // created above, so this lookup runs, but the null-country check below leaves the
                // preference empty.
                if (countryLanguage != null)
                {
                    language = database.Table<Language>().Where(x => x.Id == countryLanguage.LanguageId).FirstOrDefault();
                }
            });
            // The preference is filled only when the country, its language link and the language
            // are all found; otherwise a UserPreference with default values is stored and
            // returned.
            if (country != null && countryLanguage != null && language != null)
            {
                selectedCountryLanguage.CountryId = country.Id;
                selectedCountryLanguage.Name = country.Name;
                selectedCountryLanguage.FlagImage = country.FlagImage;
                selectedCountryLanguage.Language1 = language.Language1;
                selectedCountryLanguage.LanguageId = language.Id;
                selectedCountryLanguage.Abbrivation = language.Abbrivation;
                selectedCountryLanguage.CountryCode = country.Code;
            }
            CountryLangExecute((database) =>
            {
                // Clearing the table first leaves just this row, which GetUserPreference reads
                // back with FirstOrDefault.
                database.Table<UserPreference>().Delete(x => true);
                database.InsertOrReplace(selectedCountryLanguage);
            });
            return selectedCountryLanguage;
        }
        /// <summary>
        /// Get languages by country
        /// </summary>
        /// <returns>List of language based on country id</returns>
        /// <param name="countryId">country id</param>
        public List<Language> GetLanguages(int countryId)
        {
            var countryLanguages = new List<CountryLanguage>();
            var languageList = new List<Language>();
            CountryLangExecute((database) =>
            {
                countryLanguages = database.Table<CountryLanguage>().Where(x => x.CountryId == countryId).ToList();
            });
            if (countryLanguages != null)
            {
                foreach (var lan in countryLanguages)
                {
                    var lang = new Language();
                    CountryLangExecute((database) =>
                    {
                        lang = database.Table<Language>().Where(x => x.Id == lan.LanguageId).FirstOrDefault();
                    });
                    lang.IsSelected = lan.IsSelectedLanguage;
                    languageList.Add(lang);
                }
            }
            return languageList;
        }
        public UserPreference GetUserPreference()
        {
            var userPreference = new UserPreference();
            CountryLangExecute((database) =>
            {
                // Null when no preference has been stored yet, since FirstOrDefault replaces the
                // new instance created above.
                userPreference = database.Table<UserPreference>().FirstOrDefault();
            });

            return userPreference;

        }

        public void DefaultUserCountrySelecton()
        {
            AppUser user = AccountService.Instance.GetCurrentUser();

            // With no current user, nothing is fetched or written.
            if (user != null)
            {
                // The user record is refreshed from the server first. A failed or unsuccessful
                // answer keeps the local record, and the method still goes on to the country sync.
                UserLoginResponse result = HttpClient.GetJson<UserLoginResponse>("/Account/GetAppUserById?appUserId=" + user.Id);
                if (result != null && result.IsSuccess)
                {
                    // A null IsNotificationAllow from the server is stored as true.
                    AppUser newUser = new AppUser() { Id = result.AppUserId, FirstName = result.FirstName, LastName = result.LastName, CountryId = result.CountryId, CountryCode = result.CountryCode, AccessToken = result.AccessToken, CountryName = result.CountryName, IsNotificationAllow = result.IsNotificationAllow ?? true, LanguageId = result.LanguageId, EmailAddress = result.EmailAddress, IsPrivacyPolicyExists = result.IsPrivacyPolicyExists };
                    UserExecute((database) =>
                    {
                        database.InsertOrReplace(newUser);
                    });
                }
                LanguageService.Instance.GetLanguagesList();
                List<Country> countries = HttpClient.GetJson<List<Country>>("/Account/Countries");
               
                if (countries != null)
                {
                    // Unlike GetCountriesList, the tables are not cleared first. Each server
                    // country and language is upserted, and server rows replace local ones with
                    // the flags the server objects carry, until UpdateSelectedCountry below sets
                    // the user's country.
                    foreach (var country in countries)
                    {
                        AddCountry(country);
                        if (country.CountryLanguages != null)
                        {
                            if (country.CountryLanguages.Count > 1)
                            {
                                country.IsLanguageShow = true;
                                AddCountry(country);
                            }
                            foreach (var lan in country.CountryLanguages)
                            {
                                AddCountryLanguage(lan);
                            }
                        }
                    }
                    // Uses the CountryId of the user read at the start, not the refreshed record
                    // stored above.
                    UpdateSelectedCountry(user.CountryId);
                    var countryobj = GetById(user.CountryId);
                    if (countryobj != null)
                    {
                        // The stored language is reapplied only when the country row has a nonzero
                        // LanguageId and a preference row exists. UpdateSelectedLanguage then
                        // rewrites the preference, while translations load for the Abbrivation
                        // read before that rewrite.
                        if (countryobj.LanguageId != 0)
                        {
                            var userPref = GetUserPreference();
                            if (userPref != null)
                            {
                                UpdateSelectedLanguage(userPref.LanguageId);
                                TranslationService.Instance.GetTranslationsByLangCode(userPref.Abbrivation);
                            }
                        }
                    }

                }
            }
        }
    }


}
