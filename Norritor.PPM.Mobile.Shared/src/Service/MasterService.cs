/*
 * Provides reference data for the app (businesses with their markets, security questions,
 * countries, application methods, infestation levels and pests), fetching some lists from the
 * server over HTTP and caching others in a local SQLite database. Cached lists are replaced
 * wholesale: each bulk Add method first deletes every row of its table, then inserts items one at
 * a time with InsertOrReplace. Reads run through Execute with a database lambda, then narrow the
 * rows by language using the country looked up in CountryService. HTTP and local reads share one
 * rule: CountryType.NA gets no filtering, and otherwise rows must match the current language, with
 * language-less rows also kept when that language is the country's own.
 */
using SQLite;
using Norritor.PPM.Mobile.Shared.Models;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace Norritor.PPM.Mobile.Shared.Service
{
   public partial class MasterService : BaseService
    {
        /// <summary>
        /// Private constructor, so callers reach the service only through Instance.
        /// </summary>
        private MasterService()
        {

        }

        /// <summary>
        /// Returns the shared instance field, so every caller gets the same service object.
        /// </summary>
        public static MasterService Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Downloads businesses for the country and applies the language rule. Example: with
        /// country language 2 and current language 2, rows with LanguageId 2 or null are kept; with
        /// current language 3, only rows with LanguageId 3 remain and the null ones are dropped.
        /// </summary>
        public System.Collections.Generic.List<Norritor.PPM.Mobile.Shared.Models.Business> GetBusinesses(int countryId, int currentLanguageId)
        {
            var data = HttpClient.GetJson<List<Norritor.PPM.Mobile.Shared.Models.Business>>($"/Master/Businesses/{countryId}");

            // CountryType.NA skips the CountryService lookup and returns the server list
            // unfiltered.
            if (countryId == (int)Constants.CountryType.NA)
                return data;

            else
            {
                // The country record supplies its own language, which decides whether rows without
                // a language are still shown.
                var _userCountry = CountryService.Instance.GetById(countryId);
                if (_userCountry.LanguageId == currentLanguageId)
                    data = data.Where(x => x.LanguageId == currentLanguageId || x.LanguageId == null).ToList();
                else
                    data = data.Where(x => x.LanguageId == currentLanguageId).ToList();
            }

            return data;
        }

        /// <summary>
        /// Follows the same download-then-filter path as GetBusinesses, against the security
        /// questions endpoint.
        /// </summary>
        public System.Collections.Generic.List<SecurityQuestion> GetSecurityQuestions(int countryId, int currentLanguageId)
        {
            var data = HttpClient.GetJson<List<SecurityQuestion>>($"/Master/SecurityQuestions/{countryId}");
            if (countryId == (int)Constants.CountryType.NA)
                return data;

            else
            {
                var _userCountry = CountryService.Instance.GetById(countryId);
                if (_userCountry.LanguageId == currentLanguageId)
                    data = data.Where(x => x.LanguageId == currentLanguageId || x.LanguageId == null).ToList();
                else
                    data = data.Where(x => x.LanguageId == currentLanguageId).ToList();
            }
            return data;
        }

        /// <summary>
        /// Countries are sorted by Id in ascending order; a null or empty response is returned as
        /// it came back.
        /// </summary>
        public System.Collections.Generic.List<Norritor.PPM.Mobile.Shared.Models.Country> GetCountries()
        {
            var countries = HttpClient.GetJson<List<Norritor.PPM.Mobile.Shared.Models.Country>>($"/Account/Countries");
            if (countries != null && countries.Any())
                countries = countries.OrderBy(i => i.Id).ToList();
            return countries;
        }

        public IndicationType GetIndicationTypeById(int Id)
        {
            return HttpClient.GetJson<IndicationType>("Master/GetIndicationTypeById" + Id.ToString());
        }

        #region Application Methods

        /// <summary>
        /// Replaces the cached application methods. Passing -1 to DeleteApplicationMethod clears
        /// the table before inserting, so a null or empty list leaves the table empty and only logs
        /// a message.
        /// </summary>
        public void AddApplicationMethods(System.Collections.Generic.List<ApplicationMetdhod> applicationMetdhods)
        {
            DeleteApplicationMethod(-1);
            if (applicationMetdhods != null && applicationMetdhods.Any())
            {
                foreach (var applicationMethod in applicationMetdhods)
                {
                    AddApplicationMethod(applicationMethod);
                }
            }
            else
                AppSession.Instance.Platform.LogInfo("Application Metdhods null.");
        }

        /// <summary>
        /// Reads every cached method, then filters by the stored user preference rather than by
        /// parameters.
        /// </summary>
        public List<ApplicationMetdhod> GetApplicationMethods()
        {
            List<ApplicationMetdhod> applicationMetdhods = new List<ApplicationMetdhod>();
            Execute(database =>
            {
                applicationMetdhods = database.Table<ApplicationMetdhod>().ToList();
            });

            // The preference is read twice; if it is null, both ids are null and the list comes
            // back unfiltered.
            int? currentLanguageId = CountryService.Instance.GetUserPreference()?.LanguageId;
            int? _countryID = CountryService.Instance.GetUserPreference()?.CountryId;
            // Country 1, or no stored preference, gets every stored method with no language filter.
            if (_countryID == null || _countryID == (int)Constants.CountryType.NA)
                return applicationMetdhods;
            else
            {
                var _userCountry = CountryService.Instance.GetById((int)_countryID);
                if (_userCountry.LanguageId == currentLanguageId)
                    applicationMetdhods = applicationMetdhods.Where(x => x.LanguageId == currentLanguageId || x.LanguageId == null).ToList();
                else
                    applicationMetdhods = applicationMetdhods.Where(x => x.LanguageId == currentLanguageId).ToList();
            }
            return applicationMetdhods;
        }

        /// <summary>
        /// FirstOrDefault overwrites the initial new object, so an unknown id returns null.
        /// </summary>
        public ApplicationMetdhod GetApplicationMethodById(int id)
        {
            ApplicationMetdhod result = new ApplicationMetdhod();
            Execute(database =>
            {
                result = database.Table<ApplicationMetdhod>().FirstOrDefault(s => s.Id == id);
            });
            return result;
        }

        /// <summary>
        /// Any id of zero or below deletes all rows; a positive id deletes only the matching row.
        /// </summary>
        public void DeleteApplicationMethod(int methodId)
        {
            if (methodId > 0)
            {
                Execute(database =>
                {
                    database.Table<ApplicationMetdhod>().Delete(x => x.Id == methodId);
                });
            }
            else
            {
                Execute(database =>
                {
                    database.Table<ApplicationMetdhod>().Delete(x => true);
                });
            }
        }

        /// <summary>
        /// InsertOrReplace overwrites a row with the same primary key, so adding an existing method
        /// again updates it.
        /// </summary>
        public void AddApplicationMethod(ApplicationMetdhod applicationMethod)
        {
            Execute(database =>
            {
                database.InsertOrReplace(applicationMethod);
            });
        }
        #endregion
        #region Businesses

        /// <summary>
        /// Clears both businesses and markets before inserting, so markets from an earlier sync
        /// never outlive their business. Each business is stored first, then each entry of its
        /// Markets list.
        /// </summary>
        public void AddBusiness(System.Collections.Generic.List<Business> businesses)
        {
            DeleteBusiness(-1);
            DeleteMarket(-1);
            if (businesses != null && businesses.Any())
            {
                foreach (var business in businesses)
                {
                    AddBusiness(business);
                    foreach (var market in business.Markets)
                    {
                        AddMarket(market);
                    }
                }
            }
            else
                AppSession.Instance.Platform.LogInfo("business data null.");
        }

        /// <summary>
        /// Loads all businesses and attaches to each the markets whose BusinessId equals its Id. It
        /// then filters by the given country and language using the same rule as GetBusinesses.
        /// </summary>
        public List<Business> GetBusiness(int countryId, int languageId)
        {
            List<Business> businesses = new List<Business>();
            Execute(database =>
            {
                businesses = database.Table<Business>().ToList();

                foreach (var business in businesses)
                {
                    // The Market table is read again for each business, inside the same Execute
                    // call.
                    business.Markets = (database.Table<Market>().ToList()).Where(x => x.BusinessId == business.Id).ToList();
                }

            });
            if (countryId == (int)Constants.CountryType.NA)
                return businesses;
            else
            {
                var _userCountry = CountryService.Instance.GetById(countryId);
                if (_userCountry.LanguageId == languageId)
                    businesses = businesses.Where(x => x.LanguageId == languageId || x.LanguageId == null).ToList();
                else
                    businesses = businesses.Where(x => x.LanguageId == languageId).ToList();

            }
            return businesses;
        }

        /// <summary>
        /// Follows the same rule as the other Delete methods: an id above zero deletes one row,
        /// otherwise the table is emptied. Markets are not touched here.
        /// </summary>
        public void DeleteBusiness(int businessId)
        {
            if (businessId > 0)
            {
                Execute(database =>
                {
                    database.Table<Business>().Delete(x => x.Id == businessId);
                });
            }
            else
            {
                Execute(database =>
                {
                    database.Table<Business>().Delete(x => true);
                });
            }
        }

        public void AddBusiness(Business business)
        {
            Execute(database =>
            {
                database.InsertOrReplace(business);
            });
        }

        public void AddMarket(Market market)
        {
            Execute(database =>
            {
                database.InsertOrReplace(market);
            });
        }

        /// <summary>
        /// Shares the id rule with DeleteBusiness; AddBusiness(List) calls it with -1 to clear
        /// every market.
        /// </summary>
        public void DeleteMarket(int marketId)
        {
            if (marketId > 0)
            {
                Execute(database =>
                {
                    database.Table<Market>().Delete(x => x.Id == marketId);
                });
            }
            else
            {
                Execute(database =>
                {
                    database.Table<Market>().Delete(x => true);
                });
            }
        }
        #endregion
        #region infestationlevels
        /// <summary>
        /// Replaces the cached infestation levels in one pass: clear the table, then insert each
        /// level. Null or empty input is only logged.
        /// </summary>
        public void AddInfestationLevels(System.Collections.Generic.List<InfestationLevel> infestationLevels)
        {
            DeleteInfestationLevel(-1);
            if (infestationLevels != null && infestationLevels.Any())
            {
                foreach (var level in infestationLevels)
                {
                    AddInfestationLevel(level);
                }
            }
            else
                AppSession.Instance.Platform.LogInfo("Infestation levels null.");
        }


        /// <summary>
        /// Filtered by the stored preference, in the same way as GetApplicationMethods.
        /// </summary>
        public List<InfestationLevel> GetInfestationLevels()
        {
            List<InfestationLevel> result = new List<InfestationLevel>();
            Execute(database =>
            {
                result = database.Table<InfestationLevel>().ToList();


            });

            int? currentLanguageId = CountryService.Instance.GetUserPreference()?.LanguageId;
            int? _countryID = CountryService.Instance.GetUserPreference()?.CountryId;
            if (_countryID == null || _countryID == (int)Constants.CountryType.NA)
                return result;
            else
            {
                var _userCountry = CountryService.Instance.GetById((int)_countryID);
                if (_userCountry.LanguageId == currentLanguageId)
                    result = result.Where(x => x.LanguageId == currentLanguageId || x.LanguageId == null).ToList();
                else
                    result = result.Where(x => x.LanguageId == currentLanguageId).ToList();
            }
            return result;
        }

        public InfestationLevel GetInfestationLevelById(int id)
        {
            InfestationLevel result = new InfestationLevel();
            Execute(database =>
            {
                result = database.Table<InfestationLevel>().FirstOrDefault(s => s.Id == id);
            });
            // Unlike GetApplicationMethodById, a missing id yields an empty InfestationLevel
            // instead of null.
            return result ?? new InfestationLevel();
        }

        public void DeleteInfestationLevel(int level)
        {
            if (level > 0)
            {
                Execute(database =>
                {
                    database.Table<InfestationLevel>().Delete(x => x.Id == level);
                });
            }
            else
            {
                Execute(database =>
                {
                    database.Table<InfestationLevel>().Delete(x => true);
                });
            }
        }

        public void AddInfestationLevel(InfestationLevel level)
        {
            Execute(database =>
            {
                database.InsertOrReplace(level);
            });
        }
        #endregion
        #region pests
        /// <summary>
        /// Clears the pest table and inserts each pest through AddPest, so every stored pest has
        /// its Image rewritten.
        /// </summary>
        public void AddPests(System.Collections.Generic.List<Pest> pests)
        {
            DeletePest(-1);
            if (pests != null && pests.Any())
            {
                foreach (var pest in pests)
                {
                    AddPest(pest);
                }
            }
            else
                AppSession.Instance.Platform.LogInfo("Pests data null.");
        }

        /// <summary>
        /// Applies the same preference-based language filter as GetInfestationLevels.
        /// </summary>
        public List<Pest> GetPests()
        {
            List<Pest> result = new List<Pest>();
            Execute(database =>
            {
                result = database.Table<Pest>().ToList();
            });

            int? currentLanguageId = CountryService.Instance.GetUserPreference()?.LanguageId;
            int? _countryID = CountryService.Instance.GetUserPreference()?.CountryId;
            if (_countryID == null || _countryID == (int)Constants.CountryType.NA)
                return result;
            else
            {
                var _userCountry = CountryService.Instance.GetById((int)_countryID);
                if (_userCountry.LanguageId == currentLanguageId)
                    result = result.Where(x => x.LanguageId == currentLanguageId || x.LanguageId == null).ToList();
                else
                    result = result.Where(x => x.LanguageId == currentLanguageId).ToList();
            }
            return result;
        }

        public void DeletePest(int pestId)
        {
            if (pestId > 0)
            {
                Execute(database =>
                {
                    database.Table<Pest>().Delete(x => x.Id == pestId);
                });
            }
            else
            {
                Execute(database =>
                {
                    database.Table<Pest>().Delete(x => true);
                });
            }
        }

        public void AddPest(Pest pest)
        {
            Execute(database =>
            {
                // Image is replaced on the caller's object with the result of GetLocalPath for the
                // "pestimages" folder before the row is written. The stored value is therefore
                // what GetLocalPath returned, not the original.
                pest.Image = GetLocalPath("pestimages", pest.Image);
                database.InsertOrReplace(pest);
            });
        }
        #endregion

    }
}
