/*
 * Keeps the app's reference tables in local SQLite and reads them back: territories, territory
 * managers with their state links, account types, tank sizes, venues, the support contact and
 * indication types. Every database step runs as a lambda given to Execute, and results are
 * captured in locals that the lambda overwrites. Bulk adds first empty the table, then upsert each
 * item, so the stored set matches the last list received. Reads load the whole table and then
 * filter by the user's language preference. A last helper rewrites YouTube watch links into embed
 * links.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norritor.PPM.Mobile.Shared.Models;
using SQLite;

namespace Norritor.PPM.Mobile.Shared.Service
{
    /// <summary>
    /// Defile the master service.
    /// </summary>
    public partial class MasterService : BaseService
    {
        #region TERRITORY

        /// <summary>
        /// Add Territory.
        /// </summary>
        /// <param name="territory">Territory.</param>
        public void AddTerritory(Territory territory)
        {
            // Any id of zero or less empties the whole table, so only the incoming territory
            // remains; a null territory still leaves the table empty.
            DeleteTerritory(-1);
            if (territory != null)
            {
                Execute((database) =>
                {
                    database.InsertOrReplace(territory);
                });
            }
            else
                AppSession.Instance.Platform.LogInfo("Territory data null.");
        }

        /// <summary>
        /// Deletes the territory.
        /// </summary>
        /// <param name="territoryId">Territory identifier.</param>
        public void DeleteTerritory(int territoryId)
        {
            // Positive ids delete a single row; zero or negative ids, such as the -1 passed by
            // AddTerritory, delete every territory.
            if (territoryId > 0)
                Execute((database) =>
                {
                    database.Table<Territory>().Delete(x => x.Id == territoryId);
                });
            else
                Execute((database) =>
                {
                    database.Table<Territory>().Delete(x => true);
                });
        }
        #endregion

        #region Territory Managers

        /// <summary>
        /// Gets the territory managers.
        /// </summary>
        /// <returns>The territory managers.</returns>
        public List<TerritoryManager> GetTerritoryManagers(string zipcode, int stateId)
        {
            // The lambda replaces this list with the query result, so the empty list is only the
            // starting value.
            var territoryManagers = new List<TerritoryManager>();
            Execute((database) =>
            {
                territoryManagers = database.Table<TerritoryManager>().ToList<TerritoryManager>();
                // The search: an empty code or state id 0 does not narrow the list.
                var stateManagerIds = database.Table<TerritoryManagerState>().Where(x => x.StateId == stateId).ToList().Select(x => x.TerritoryManagerId).ToList();
                // For example, zipcode "" and stateId 0 keep every manager; zipcode "12345" and
                // stateId 7 keep only managers whose ZipCode is "12345" and whose Id appears in a
                // TerritoryManagerState row with StateId 7. The state ids are queried even when
                // stateId is 0 and then go unused.
                territoryManagers = territoryManagers.Where(x => (string.IsNullOrEmpty(zipcode) || x.ZipCode == zipcode) && (stateId == 0 || stateManagerIds.Contains(x.Id))).ToList();
            });

            // The language filter below compares the user's chosen language with the language of
            // the user's chosen country; GetUserPreference is called once for each value.
            int? currentLanguageId = CountryService.Instance.GetUserPreference()?.LanguageId;
            var countryId = CountryService.Instance.GetUserPreference()?.CountryId;
            // With no preference or the NA country, the list keeps only the zip and state
            // filtering.
            if (countryId == null || countryId == (int)Constants.CountryType.NA)
                return territoryManagers;
            // The cast needs a non-null country; a missing user preference returns above unfiltered.
            var countryLanguageId = CountryService.Instance.GetById((int)countryId).LanguageId;
            // For example, if the country's language is 1 and the user's language is 1, managers
            // with LanguageId -1 or 1 are kept; if the user's language is 2, only managers with
            // LanguageId 2 remain and the -1 rows are dropped.
            if (countryLanguageId == currentLanguageId)
                territoryManagers = territoryManagers.Where(x => x.LanguageId == -1 || x.LanguageId == currentLanguageId).ToList();
            else
                territoryManagers = territoryManagers.Where(x => x.LanguageId == currentLanguageId).ToList();

            return territoryManagers;
        }

        /// <summary>
        /// Add territory managers.
        /// </summary>
        /// <param name="territoryManagers">Territory Managers.</param>
        public void AddTerritoryManagers(List<TerritoryManager> territoryManagers)
        {
            // Passing -1 clears both the managers and all their state links before the new list is
            // written.
            DeleteTerritoryManager(-1);
            // A null or empty list only logs, leaving both tables empty after the delete above.
            if (territoryManagers != null && territoryManagers.Any())
            {
                foreach (var item in territoryManagers)
                {
                    AddTerritoryManager(item);
                }
            }
            else
                AppSession.Instance.Platform.LogInfo("territory Managers null.");
        }

        /// <summary>
        /// Add territory manager.
        /// </summary>
        /// <param name="territoryManager">Territory manager.</param>
        public void AddTerritoryManager(TerritoryManager territoryManager)
        {
            Execute((database) =>
            {
                // InsertOrReplace overwrites any row with the same primary key, so repeating an id
                // updates rather than duplicates it.
                database.InsertOrReplace(territoryManager);

                // Each manager's state links are written in the same Execute call; these rows are
                // what the stateId filter in GetTerritoryManagers matches on.
                foreach (var item in territoryManager.TerritoryManagerStates)
                {
                    database.InsertOrReplace(item);
                }
            });
        }

        /// <summary>
        /// Deletes the territory manager.
        /// </summary>
        /// <param name="territoryManagerId">Territory manager identifier.</param>
        public void DeleteTerritoryManager(int territoryManagerId)
        {
            // Both branches delete the matching state links along with the managers, so no link is
            // left pointing at a removed manager.
            if (territoryManagerId > 0)
                Execute((database) =>
                {
                    database.Table<TerritoryManager>().Delete(x => x.Id == territoryManagerId);
                    database.Table<TerritoryManagerState>().Delete(x => x.TerritoryManagerId == territoryManagerId);
                });
            else
                Execute((database) =>
                {
                    database.Table<TerritoryManager>().Delete(x => true);
                    database.Table<TerritoryManagerState>().Delete(x => true);
                });
        }

        /// <summary>
        /// Deletes the territory manager and its states.
        /// </summary>
        /// <param name="managerId">Territory manager identifier.</param>
        public void Delete(int managerId)
        {
            // Unlike DeleteTerritoryManager, there is no delete-all case here: -1 only matches
            // rows whose id is -1.
            Execute((database) =>
                    {
                        database.Table<TerritoryManager>().Delete(x => x.Id == managerId);
                        database.Table<TerritoryManagerState>().Delete(x => x.TerritoryManagerId == managerId);
                    });
        }
        #endregion

        #region AccountType

        /// <summary>
        /// Gets the account types.
        /// </summary>
        /// <returns>The account types.</returns>
        public List<AccountType> GetAccountTypes()
        {
            var AccountTypeSources = new List<AccountType>();
            Execute((database) =>
            {
                // Loads the table unsorted; the order is whatever the query returns.
                AccountTypeSources = database.Table<AccountType>().ToList<AccountType>();
            });

            int? currentLanguageId = CountryService.Instance.GetUserPreference()?.LanguageId;
            var countryId = CountryService.Instance.GetUserPreference()?.CountryId;
            if (countryId == null || countryId == (int)Constants.CountryType.NA)
                return AccountTypeSources;
            var countryLanguageId = CountryService.Instance.GetById((int)countryId).LanguageId;
            // Here the rows kept alongside the user's language are those with a null LanguageId,
            // not the -1 marker used for territory managers.
            if (countryLanguageId == currentLanguageId)
                AccountTypeSources = AccountTypeSources.Where(x => (x.LanguageId == null || x.LanguageId == currentLanguageId)).ToList();
            else
                AccountTypeSources = AccountTypeSources.Where(x => (x.LanguageId == currentLanguageId)).ToList();

            return AccountTypeSources;
        }

        /// <summary>
        /// Add All Account Types.
        /// </summary>
        /// <param name="accountTypes">Account types.</param>
        public void AddAllAccountTypes(List<AccountType> accountTypes)
        {
            // This deletes every stored account type, so the stored set is exactly the incoming list.
            Execute((database) => database.Table<AccountType>().Delete(x => true));
            // A null or empty list only logs, and the table stays empty after the delete above.
            if (accountTypes != null && accountTypes.Any())
            {
                foreach (var item in accountTypes)
                {
                    AddAccountType(item);
                }
            }
            else
                AppSession.Instance.Platform.LogInfo("Account Types null.");
        }

        /// <summary>
        /// Add Account Type.
        /// </summary>
        /// <param name="accountType">Account type.</param>
        public void AddAccountType(AccountType accountType)
        {
            // Upserts by primary key, so a later item with the same id replaces an earlier one in
            // AddAllAccountTypes.
            Execute((database) => database.InsertOrReplace(accountType));
        }

        /// <summary>
        /// Delete Account types.
        /// </summary>
        /// <param name="accountTypeId">Account type identifier.</param>
        public void DeleteAccountType(int accountTypeId)
        {
            // No delete-all convention: only the row with this exact id is removed.
            Execute((database) => database.Table<AccountType>().Delete(x => x.Id == accountTypeId));
        }
        #endregion

        #region TANKSIZE

        /// <summary>
        /// Gets the Tank sizes.
        /// </summary>
        /// <returns>The tank sizes.</returns>
        public List<TankSize> GetTankSizes()
        {
            var tankSizes = new List<TankSize>();
            Execute((database) =>
            {
                // Sorted by Key in memory after loading; the Where filters below keep this order.
                tankSizes = database.Table<TankSize>().ToList().OrderBy(x => x.Key).ToList();
            });
            int? currentLanguageId = CountryService.Instance.GetUserPreference()?.LanguageId;
            var countryId = CountryService.Instance.GetUserPreference()?.CountryId;
            if (countryId == null || countryId == (int)Constants.CountryType.NA)
                return tankSizes;
            var countryLanguageId = CountryService.Instance.GetById((int)countryId).LanguageId;
            if (countryLanguageId == currentLanguageId)
                tankSizes = tankSizes.Where(x => (x.LanguageId == null || x.LanguageId == currentLanguageId)).ToList();
            else
                tankSizes = tankSizes.Where(x => (x.LanguageId == currentLanguageId)).ToList();
            return tankSizes;
        }

        /// <summary>
        /// Add Tank Sizes.
        /// </summary>
        /// <param name="tankSizes">Tank sizes.</param>
        public void AddTankSizes(List<TankSize> tankSizes)
        {
            // -1 selects the delete-all branch of DeleteTankSize, clearing the table before
            // reinsertion.
            DeleteTankSize(-1);
            // A null or empty list only logs and leaves no tank sizes stored.
            if (tankSizes != null && tankSizes.Any())
            {
                foreach (var item in tankSizes)
                {
                    AddTankSize(item);
                }
            }
            else
                AppSession.Instance.Platform.LogInfo("tank Sizes null.");
        }

        /// <summary>
        /// Add Tank Size.
        /// </summary>
        /// <param name="tankSize">Tank size.</param>
        public void AddTankSize(TankSize tankSize)
        {
            Execute((database) => database.InsertOrReplace(tankSize));
        }

        /// <summary>
        /// Deletes the Tank size.
        /// </summary>
        /// <param name="tankSizeId">Tank size identifier.</param>
        public void DeleteTankSize(int tankSizeId)
        {
            // Same convention as the other deletes: positive ids remove one row, anything else
            // clears the table.
            if (tankSizeId > 0)
                Execute((database) =>
                {
                    database.Table<TankSize>().Delete(x => x.Id == tankSizeId);
                });
            else
                Execute((database) =>
                {
                    database.Table<TankSize>().Delete(x => true);
                });
        }
        #endregion

        #region VENUES

        /// <summary>
        /// Gets the venus.
        /// </summary>
        /// <returns>The venus.</returns>
        public List<Venue> GetVenues()
        {
            var venues = new List<Venue>();
            Execute((database) =>
            {
                // Venues are returned in query order with no sorting.
                venues = database.Table<Venue>().ToList();
            });
            int? currentLanguageId = CountryService.Instance.GetUserPreference()?.LanguageId;
            var countryId = CountryService.Instance.GetUserPreference()?.CountryId;
            if (countryId == null || countryId == (int)Constants.CountryType.NA)
                return venues;
            var countryLanguageId = CountryService.Instance.GetById((int)countryId).LanguageId;
            // Same language rule as the account types: null-language rows are kept only when the
            // user's language is the country's language.
            if (countryLanguageId == currentLanguageId)
                venues = venues.Where(x => (x.LanguageId == null || x.LanguageId == currentLanguageId)).ToList();
            else
                venues = venues.Where(x => (x.LanguageId == currentLanguageId)).ToList();
            return venues;
        }

        /// <summary>
        /// Add venues list.
        /// </summary>
        /// <param name="venues">Venues.</param>
        public void AddVenues(List<Venue> venues)
        {
            // Like the account types, this deletes the whole table, so the stored venues are exactly the incoming list.
            Execute((database) => database.Table<Venue>().Delete(x => true));
            if (venues != null && venues.Any())
            {
                foreach (var item in venues)
                {
                    AddVenue(item);
                }
            }
            else
                AppSession.Instance.Platform.LogInfo("venues null.");
        }

        /// <summary>
        /// Add Venue.
        /// </summary>
        /// <param name="venue">Venue.</param>
        public void AddVenue(Venue venue)
        {
            Execute((database) => database.InsertOrReplace(venue));
        }

        /// <summary>
        /// Deletes the venue.
        /// </summary>
        /// <param name="venueId">Venue identifier.</param>
        public void DeleteVenue(int venueId)
        {
            // Only the row with this exact id is removed; -1 does not clear the table here.
            Execute((database) => database.Table<Venue>().Delete(x => x.Id == venueId));
        }
        #endregion

        #region SupportContact

        /// <summary>
        /// Add supportContact.
        /// </summary>
        /// <param name="supportContact">Support Contact.</param>
        public void AddSupportContact(SupportContact supportContact)
        {
            // Deletes every stored contact, then upserts the new one, so GetSupportContact returns
            // the new one.
            DeleteSupportContact(-1);
            // A null contact only logs, and no contact remains stored.
            if (supportContact != null)
            {
                Execute((database) =>
                {
                    database.InsertOrReplace(supportContact);
                });
            }
            else
                AppSession.Instance.Platform.LogInfo("support Contact null.");
        }

        /// <summary>
        /// Deletes the support contact.
        /// </summary>
        /// <param name="id">Support Contact identifier.</param>
        public void DeleteSupportContact(int id)
        {
            // -1 deletes every contact, as the other master tables' deletes do.
            Execute((database) => database.Table<SupportContact>().Delete(x => id == -1 || x.Id == id));
        }

        /// <summary>
        /// Gets the support contact.
        /// </summary>
        /// <returns>The support contacts.</returns>
        public SupportContact GetSupportContact()
        {
            // Every return path replaces this object with a FirstOrDefault result, so callers get
            // null when the table is empty or no contact passes the filter.
            var supportContact = new SupportContact();
            List<SupportContact> supportContactList = new List<SupportContact>();
            Execute((database) =>
            {
                supportContactList = database.Table<SupportContact>().ToList();
            });
            int? currentLanguageId = CountryService.Instance.GetUserPreference()?.LanguageId;
            var countryId = CountryService.Instance.GetUserPreference()?.CountryId;
            // With no preference or the NA country, the first stored contact is returned without
            // language filtering.
            if (countryId == null || countryId == (int)Constants.CountryType.NA)
                return supportContact = supportContactList.FirstOrDefault();
            var countryLanguageId = CountryService.Instance.GetById((int)countryId).LanguageId;
            // Of the contacts that pass the language filter, the first one in table order is
            // returned.
            if (countryLanguageId == currentLanguageId)
                supportContact = supportContactList.Where(x => (x.LanguageId == null || x.LanguageId == currentLanguageId)).FirstOrDefault();
            else
                supportContact = supportContactList.Where(x => (x.LanguageId == currentLanguageId)).FirstOrDefault();
            return supportContact;
        }
        #endregion

        #region IndicationType

        /// <summary>
        /// Add Indication Types.
        /// </summary>
        /// <param name="IndicationTypes">Indication types.</param>
        public void AddIndicationTypes(List<IndicationType> IndicationTypes)
        {
            // Clears the table through the delete-all branch, so the stored indication types match
            // the incoming list.
            DeleteIndicationType(-1);
            // A null or empty list only logs, leaving the table empty.
            if (IndicationTypes != null && IndicationTypes.Any())
            {
                foreach (var item in IndicationTypes)
                {
                    AddIndicationType(item);
                }
            }
            else
                AppSession.Instance.Platform.LogInfo("Indication Type null.");
        }

        /// <summary>
        /// Add Indication Type.
        /// </summary>
        /// <param name="indicationType">Indication type.</param>
        public void AddIndicationType(IndicationType indicationType)
        {
            // Upserts by primary key, so repeated ids in one list keep the last item.
            Execute((database) => database.InsertOrReplace(indicationType));
        }

        /// <summary>
        /// Gets the Indication types.
        /// </summary>
        /// <returns>The Indication types.</returns>
        public List<IndicationType> GetIndicationTypes()
        {
            var IndicationTypes = new List<IndicationType>();
            Execute((database) =>
            {
                IndicationTypes = database.Table<IndicationType>().ToList();
            });
            int? currentLanguageId = CountryService.Instance.GetUserPreference()?.LanguageId;
            var countryId = CountryService.Instance.GetUserPreference()?.CountryId;
            if (countryId == null || countryId == (int)Constants.CountryType.NA)
                return IndicationTypes;
            var countryLanguageId = CountryService.Instance.GetById((int)countryId).LanguageId;
            // Applies the same language rule as the other master lists, returning the filtered
            // list directly.
            return countryLanguageId == currentLanguageId ? IndicationTypes.Where(x => (x.LanguageId == null || x.LanguageId == currentLanguageId)).ToList()
                : IndicationTypes.Where(x => (x.LanguageId == currentLanguageId)).ToList();
        }

        /// <summary>
        /// Indications the type by identifier.
        /// </summary>
        /// <returns>The type by identifier.</returns>
        /// <param name="id">Identifier.</param>
        public IndicationType IndicationTypeById(int id)
        {
            // Get looks up by primary key; in sqlite-net it throws when no row has that id instead
            // of returning null.
            var result = new IndicationType();
            Execute(database => result = database.Get<IndicationType>(id));
            return result;
        }

        /// <summary>
        /// Deletes the Indication type.
        /// </summary>
        /// <param name="indicationId">Indication type identifier.</param>
        public void DeleteIndicationType(int indicationId)
        {
            // Positive ids remove one indication type; zero or negative ids clear the table.
            if (indicationId > 0)
                Execute((database) =>
                 {
                     database.Table<IndicationType>().Delete(x => x.Id == indicationId);
                 });
            else
                Execute((database) =>
                {
                    database.Table<IndicationType>().Delete(x => true);
                });
        }
        #endregion

        #region Youtube

        /// <summary>
		/// Get youtube url link from mobile url link.
		/// </summary>
		/// <param name="youtubeUrl">Youtube url.</param>
		/// <returns>Desktop youtube url link.</returns>
		public string GetYoutubeUrlLink(string youtubeUrl)
        {
            // A null or empty input is returned unchanged.
            string url = youtubeUrl;
            if (!string.IsNullOrEmpty(youtubeUrl))
            {
                var youtubeUrlPattern = youtubeUrl.Split(new string[] { "https://www.youtube.com/watch?v=" }, StringSplitOptions.None);
                if (youtubeUrlPattern.Count() == 2)
                    url = "https://www.youtube.com/embed/" + youtubeUrlPattern[1];
            }
            return url;
        }
        #endregion
    }
}
