/*
 * Brings the local SQLite copies of the reference tables in line with the server, one table per
 * method, using the same sequence in each. Each method reads the newest local ModifiedOn, sends it
 * to a /Master endpoint, and gets back the changed records plus the ids that are still active.
 * Local rows whose ids are missing from that active list are deleted first. Each returned record
 * is then replaced by deleting it by id and adding it again. CheckUpdates runs the checks one
 * after another, and every check runs whatever the earlier ones returned.
 */
using System;
using System.Linq;
using SQLite;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Net.Http;
using Norritor.PPM.Mobile.Shared.Models;

namespace Norritor.PPM.Mobile.Shared.Service
{
    public partial class MasterService : BaseService
    {
        #region Check Updates
        /// <summary>
        /// Each check is a separate statement with no short-circuiting, so every table is synced on
        /// each call, in this fixed order.
        /// </summary>
        internal bool CheckUpdates()
        {
            bool ret = false;
            bool pests = CheckPestsUpdates();
            bool producttypes = CheckProductTypeUpdates();
            bool states = CheckStatesUpdates();
            bool distributors = CheckDistributorsUpdates();
            bool accountTypes = CheckAccountTypeUpdates();
            bool venues = CheckVenueUpdates();
            bool territorymanagers = CheckTerritoryManagersUpdates();
            bool tankSizes = CheckTankSizesUpdates();
            bool labelmarkets = CheckForLabelMarketUpdates();
            bool labelledpests = CheckForLabelledPestUpdates();
            bool supportcontact = CheckForSupportContactUpdates();
            bool indicationtypes = CheckForIndicationTypeUpdates();
            bool businesstypes = CheckForBusinessTypeUpdates();
            bool applicationmethods = CheckForApplicationMetdhodUpdates();
            bool infestationlevels = CheckForInfestationLevelsUpdates();

            // The return value is true exactly when the pest check received and stored at least
            // one changed pest.
            if (pests)
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Returns true only when the server sent changed pests. A null response leaves the table
        /// untouched and returns false. A response with deletions but no changed records also
        /// returns false.
        /// </summary>
        internal bool CheckPestsUpdates()
        {
            bool ret = false;

            DateTime lastUpdateDateTime = DateTime.MinValue;
            Execute(connection =>
            {
                // Any is checked before Max because Enumerable.Max on an empty DateTime sequence
                // throws InvalidOperationException. An empty table therefore asks for everything
                // since DateTime.MinValue.
                lastUpdateDateTime = (connection.Table<Pest>().Any() ? connection.Table<Pest>().Max(x => x.ModifiedOn) : DateTime.MinValue);
            });

            // InvariantCulture fixes the English month abbreviation in the MMM part, whatever the
            // device locale. Fractional seconds are not sent, because the format stops at whole
            // seconds.
            DataResponseModel<int, List<Pest>> response = this.HttpClient.GetJson<DataResponseModel<int, List<Pest>>>("/Master/GetPestUpdates?lastUpdate=" + lastUpdateDateTime.ToString("dd-MMM-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));

            // A null response makes no local change, so a failed or empty reply never deletes
            // data.
            if (response != null)
            {
                List<int> curentPestIds = new List<int>();
                Execute(database =>
                {
                    // ToList loads the full rows before the Ids are projected out.
                    curentPestIds = database.Table<Pest>().ToList().Select(x => x.Id).ToList();
                });
                // Except is a set difference that also drops duplicates. For example, local ids
                // {1, 2, 3, -1} against active {1, 3} give {2, -1}. ActiveEntities must not be
                // null here, since Enumerable.Except throws on a null second sequence.
                var pestsToDelete = curentPestIds.Except(response.ActiveEntities).ToList();
                foreach (var pestId in pestsToDelete)
                {
                    // Ids of zero or below are never removed by the sync. In the example above,
                    // only 2 is deleted and -1 stays.
                    if (pestId > 0)
                        this.DeletePest(pestId);
                }
                if (response.Result != null && response.Result.Any())
                {
                    foreach (var pest in response.Result)
                    {
                        // Deleting before adding makes the add act as a replace, so a record
                        // already present locally is overwritten rather than duplicated. A new id
                        // simply gets added.
                        DeletePest(pest.Id);
                        AddPest(pest);
                    }
                    ret = true;
                }
            }

            return ret;
        }

        /// <summary>
        /// Product types follow the pest sequence step by step. The watermark is the newest local
        /// ModifiedOn, and the result is true only when changed records arrive.
        /// </summary>
        internal bool CheckProductTypeUpdates()
        {
            bool ret = false;
            DateTime lastUpdateDateTime = DateTime.MinValue;
            Execute(connection =>
            {
                lastUpdateDateTime = (connection.Table<ProductType>().Any() ? connection.Table<ProductType>().Max(x => x.ModifiedOn) : DateTime.MinValue);
            });
            DataResponseModel<int, List<ProductType>> response = this.HttpClient.GetJson<DataResponseModel<int, List<ProductType>>>("/Master/GetProductTypeUpdates?lastUpdate=" + lastUpdateDateTime.ToString("dd-MMM-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));

            if (response != null)
            {
                List<int> curentProductTypes = new List<int>();
                Execute(database =>
                {
                    curentProductTypes = database.Table<ProductType>().ToList().Select(x => x.Id).ToList();
                });
                // Stale product types are removed before the changed ones are written back. A
                // record that is both inactive and returned would first be deleted and then added
                // again by the loop below.
                var productTypesToDelete = curentProductTypes.Except(response.ActiveEntities).ToList();
                foreach (var producttypeId in productTypesToDelete)
                {
                    if (producttypeId > 0)
                        this.DeleteProductType(producttypeId);
                }
                // A non-null response with a null or empty Result still performs the deletions
                // above but returns false.
                if (response.Result != null && response.Result.Any())
                {
                    foreach (var producttype in response.Result)
                    {
                        DeleteProductType(producttype.Id);
                        AddProductType(producttype);
                    }
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Unlike its sibling checks, this one is public, so it can be run on its own to refresh
        /// states outside CheckUpdates.
        /// </summary>
        public bool CheckStatesUpdates()
        {
            bool ret = false;
            DateTime lastUpdateDateTime = DateTime.MinValue;
            Execute(connection =>
            {
                lastUpdateDateTime = (connection.Table<State>().Any() ? connection.Table<State>().Max(x => x.ModifiedOn) : DateTime.MinValue);
            });
            // The watermark sent is the newest ModifiedOn among local states, or DateTime.MinValue
            // when the table is empty, which requests the whole list.
            DataResponseModel<int, List<State>> response = this.HttpClient.GetJson<DataResponseModel<int, List<State>>>("/Master/GetStateUpdates?lastUpdate=" + lastUpdateDateTime.ToString("dd-MMM-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));

            if (response != null)
            {
                List<int> curentStates = new List<int>();
                Execute(database =>
                {
                    curentStates = database.Table<State>().ToList().Select(x => x.Id).ToList();
                });
                // States absent from the server's active list are removed. Only positive ids are
                // deleted.
                var statesToDelete = curentStates.Except(response.ActiveEntities).ToList();
                foreach (var stateId in statesToDelete)
                {
                    if (stateId > 0)
                        this.DeleteState(stateId);
                }
                if (response.Result != null && response.Result.Any())
                {
                    foreach (var state in response.Result)
                    {
                        DeleteState(state.Id);
                        AddState(state);
                    }
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Distributors are synced with the same delete-stale, then replace-changed sequence. The
        /// result is true only if changed distributors were received.
        /// </summary>
        internal bool CheckDistributorsUpdates()
        {
            bool ret = false;
            DateTime lastUpdateDateTime = DateTime.MinValue;
            Execute(connection =>
            {
                lastUpdateDateTime = (connection.Table<Distributor>().Any() ? connection.Table<Distributor>().Max(x => x.ModifiedOn) : DateTime.MinValue);
            });
            // The endpoint name and the type argument of GetJson must both match Distributor,
            // because the response is deserialized straight into a list of that type.
            DataResponseModel<int, List<Distributor>> response = this.HttpClient.GetJson<DataResponseModel<int, List<Distributor>>>("/Master/GetDistributorsUpdates?lastUpdate=" + lastUpdateDateTime.ToString("dd-MMM-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
            if (response != null)
            {
                List<int> curentDistributors = new List<int>();
                Execute(database =>
                {
                    curentDistributors = database.Table<Distributor>().ToList().Select(x => x.Id).ToList();
                });
                var distributorsToDelete = curentDistributors.Except(response.ActiveEntities).ToList();
                foreach (var distributorId in distributorsToDelete)
                {
                    if (distributorId > 0)
                        this.DeleteDistributor(distributorId);
                }
                if (response.Result != null && response.Result.Any())
                {
                    foreach (var distributor in response.Result)
                    {
                        // Each returned distributor replaces any local row with the same id.
                        // Distributors that were not returned keep their local values.
                        DeleteDistributor(distributor.Id);
                        AddDistributor(distributor);
                    }
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Territory managers use the same watermark, prune and replace steps. Pruning relies only
        /// on the active id list, not on the changed records.
        /// </summary>
        internal bool CheckTerritoryManagersUpdates()
        {
            bool ret = false;
            DateTime lastUpdateDateTime = DateTime.MinValue;
            Execute(connection =>
            {
                lastUpdateDateTime = (connection.Table<TerritoryManager>().Any() ? connection.Table<TerritoryManager>().Max(x => x.ModifiedOn) : DateTime.MinValue);
            });
            DataResponseModel<int, List<TerritoryManager>> response = this.HttpClient.GetJson<DataResponseModel<int, List<TerritoryManager>>>("/Master/GetTerritoryManagersUpdates?lastUpdate=" + lastUpdateDateTime.ToString("dd-MMM-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));

            if (response != null)
            {
                List<int> curenTerritoryManagers = new List<int>();
                Execute(database =>
                {
                    curenTerritoryManagers = database.Table<TerritoryManager>().ToList().Select(x => x.Id).ToList();
                });
                // An empty ActiveEntities list marks every local territory manager with a positive
                // id for deletion.
                var territorymanagersToDelete = curenTerritoryManagers.Except(response.ActiveEntities).ToList();
                foreach (var territorymanagerId in territorymanagersToDelete)
                {
                    if (territorymanagerId > 0)
                        this.DeleteTerritoryManager(territorymanagerId);
                }
                if (response.Result != null && response.Result.Any())
                {
                    foreach (var territorymanager in response.Result)
                    {
                        DeleteTerritoryManager(territorymanager.Id);
                        AddTerritoryManager(territorymanager);
                    }
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Tank sizes are synced the same way. The watermark comes from TankSize.ModifiedOn, so a
        /// local edit that advances it would narrow the next server query.
        /// </summary>
        internal bool CheckTankSizesUpdates()
        {
            bool ret = false;
            DateTime lastUpdateDateTime = DateTime.MinValue;
            Execute(connection =>
            {
                lastUpdateDateTime = (connection.Table<TankSize>().Any() ? connection.Table<TankSize>().Max(x => x.ModifiedOn) : DateTime.MinValue);
            });
            DataResponseModel<int, List<TankSize>> response = this.HttpClient.GetJson<DataResponseModel<int, List<TankSize>>>("/Master/GetTankSizesUpdates?lastUpdate=" + lastUpdateDateTime.ToString("dd-MMM-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));

            if (response != null)
            {
                List<int> curenTankSizes = new List<int>();
                Execute(database =>
                {
                    curenTankSizes = database.Table<TankSize>().ToList().Select(x => x.Id).ToList();
                });
                // The local ids are read after the response arrives, so the comparison uses the
                // table as it stands at that moment.
                var tankSizesToDelete = curenTankSizes.Except(response.ActiveEntities).ToList();
                foreach (var tankSizeId in tankSizesToDelete)
                {
                    if (tankSizeId > 0)
                        this.DeleteTankSize(tankSizeId);
                }
                if (response.Result != null && response.Result.Any())
                {
                    foreach (var tankSize in response.Result)
                    {
                        DeleteTankSize(tankSize.Id);
                        AddTankSize(tankSize);
                    }
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Account types follow the same steps. A null response leaves the table as it was and
        /// returns false.
        /// </summary>
        internal bool CheckAccountTypeUpdates()
        {
            bool ret = false;
            DateTime lastUpdateDateTime = DateTime.MinValue;
            Execute(connection =>
            {
                lastUpdateDateTime = (connection.Table<AccountType>().Any() ? connection.Table<AccountType>().Max(x => x.ModifiedOn) : DateTime.MinValue);
            });
            DataResponseModel<int, List<AccountType>> response = this.HttpClient.GetJson<DataResponseModel<int, List<AccountType>>>("/Master/GetAccountTypeUpdates?lastUpdate=" + lastUpdateDateTime.ToString("dd-MMM-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));

            if (response != null)
            {
                List<int> curentAccountTypes = new List<int>();
                Execute(database =>
                {
                    curentAccountTypes = database.Table<AccountType>().ToList().Select(x => x.Id).ToList();
                });
                var accountTypesToDelete = curentAccountTypes.Except(response.ActiveEntities).ToList();
                foreach (var accountTypeId in accountTypesToDelete)
                {
                    if (accountTypeId > 0)
                        this.DeleteAccountType(accountTypeId);
                }
                // The upsert loop runs only when Result has items. The flag becomes true after all
                // returned account types have been written.
                if (response.Result != null && response.Result.Any())
                {
                    foreach (var accountType in response.Result)
                    {
                        DeleteAccountType(accountType.Id);
                        AddAccountType(accountType);
                    }
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Venues are the last table in this set. They use the same watermark query, active-id
        /// pruning and delete-then-add replacement.
        /// </summary>
        internal bool CheckVenueUpdates()
        {
            bool ret = false;
            DateTime lastUpdateDateTime = DateTime.MinValue;
            Execute(connection =>
            {
                lastUpdateDateTime = (connection.Table<Venue>().Any() ? connection.Table<Venue>().Max(x => x.ModifiedOn) : DateTime.MinValue);
            });
            DataResponseModel<int, List<Venue>> response = this.HttpClient.GetJson<DataResponseModel<int, List<Venue>>>("/Master/GetVenueUpdates?lastUpdate=" + lastUpdateDateTime.ToString("dd-MMM-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));

            if (response != null)
            {
                List<int> curentVenues = new List<int>();
                Execute(database =>
                {
                    curentVenues = database.Table<Venue>().ToList().Select(x => x.Id).ToList();
                });
                // Venue ids kept locally but missing from the server's active list are queued for
                // deletion here.
                var venuesToDelete = curentVenues.Except(response.ActiveEntities).ToList();
                foreach (var venueId in venuesToDelete)
                {
                    if (venueId > 0)
                        this.DeleteVenue(venueId);
                }
                if (response.Result != null && response.Result.Any())
                {
                    foreach (var venue in response.Result)
                    {
                        DeleteVenue(venue.Id);
                        AddVenue(venue);
                    }
                    ret = true;
                }
            }
            // The result is true only when the server returned changed venues, not when venues
            // were only deleted.
            return ret;
        }
        #endregion
    }
}
