/*
 * Keeps several locally stored reference tables in step with a server: label markets, labelled
 * pests, the support contact, indication types, businesses, application methods and infestation
 * levels. Each check method reads the newest ModifiedOn in its local table through Execute and
 * sends it as lastUpdate to a /Master endpoint. It then deletes local rows whose ids are missing
 * from the response's ActiveEntities and replaces each returned row through the class's Delete and
 * Add helpers. A method returns true only when the server sent rows that were written, so the
 * caller can tell whether anything new arrived.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norritor.PPM.Mobile.Shared.Models;
using DallaLia.Portable.RestClient;

namespace Norritor.PPM.Mobile.Shared.Service
{
    public partial class MasterService : BaseService
    {
        /// <summary>
        /// One shared MasterService, created when the class is first initialized.
        /// </summary>
        private static MasterService instance = new MasterService();
        #region LabelMarket
        /// <summary>
        /// Returns true only when the server sent at least one label market; removing stale rows
        /// alone leaves the result false.
        /// </summary>
        internal bool CheckForLabelMarketUpdates()
        {
            var result = false;
            // MinValue stays as the cut-off when the table is empty, so an empty table asks for
            // every row.
            var lastUpdateDateTime = DateTime.MinValue;
            Execute(connection =>
            {
                // Max over an empty sequence of DateTime throws, so Any is checked first.
                lastUpdateDateTime = connection.Table<LabelMarket>().Any() ? connection.Table<LabelMarket>().Max(x => x.ModifiedOn) : DateTime.MinValue;
            });
            // The format drops fractions of a second, and "MMM" follows the invariant
            // culture. A row modified at 10:15:30.700 is sent as 10:15:30, so rows from that same
            // second can come back again. The delete-then-add below makes such repeats harmless.
            var remoteResult = HttpClient.GetJson<DataResponseModel<int, List<LabelMarket>>>("/Master/GetLabelMarkets?lastUpdate=" + lastUpdateDateTime.ToString("dd-MMM-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));

            // A null response leaves the table untouched and the method returns false.
            if (remoteResult != null)
            {
                var curentMarkets = new List<int>();
                Execute(database =>
                {
                    // Loads the ids of every local row, not only recently modified ones, because
                    // the stale-row check below must see all of them.
                    curentMarkets = database.Table<LabelMarket>().ToList().Select(x => x.Id).ToList();
                });

                // ActiveEntities lists every id the server still holds, not just changed ones. For
                // example, local ids {1, 2, 3} against active {1, 3} leave {2} to delete.
                var unwanted = curentMarkets.Except(remoteResult.ActiveEntities).ToList();
                foreach (var itm in unwanted)
                {
                    // Ids of zero or below are never deleted here, even when the server does not
                    // list them.
                    if (itm > 0)
                        DeleteLabelMarket(itm);
                }

                if (remoteResult.Result != null && remoteResult.Result.Any())
                {
                    foreach (var itm in remoteResult.Result)
                    {
                        // Deleting before adding makes each returned row an upsert. A row that
                        // already exists is replaced rather than added twice, which also covers
                        // rows sent again because of the whole-second cut-off.
                        DeleteLabelMarket(itm.Id);
                        AddLabelMarket(itm);
                    }
                    // Set only after rows were written; a response with a null or empty Result
                    // returns false even if deletions happened above.
                    result = true;
                }
            }

            return result;
        }

        #endregion
        #region LabelledPests
        /// <summary>
        /// Same flow as the label market check, applied to LabelledPest rows and the
        /// GetLabelledPests endpoint.
        /// </summary>
        internal bool CheckForLabelledPestUpdates()
        {
            var result = false;
            var lastUpdateDateTime = DateTime.MinValue;
            Execute(connection =>
            {
                // Any is checked before Max for the same empty-table reason as the label market
                // check.
                lastUpdateDateTime = connection.Table<LabelledPest>().Any() ? connection.Table<LabelledPest>().Max(x => x.ModifiedOn) : DateTime.MinValue;
            });
            var remoteResult = HttpClient.GetJson<DataResponseModel<int, List<LabelledPest>>>("/Master/GetLabelledPests?lastUpdate=" + lastUpdateDateTime.ToString("dd-MMM-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));

            if (remoteResult != null)
            {
                var curentPests = new List<int>();
                Execute(database =>
                {
                    curentPests = database.Table<LabelledPest>().ToList().Select(x => x.Id).ToList();
                });

                var unwanted = curentPests.Except(remoteResult.ActiveEntities).ToList();
                foreach (var itm in unwanted)
                {
                    // Non-positive ids are kept, as with label markets.
                    if (itm > 0)
                        DeleteLabelledPest(itm);
                }

                if (remoteResult.Result != null && remoteResult.Result.Any())
                {
                    foreach (var itm in remoteResult.Result)
                    {
                        // Delete then add replaces an existing pest with the server's copy.
                        DeleteLabelledPest(itm.Id);
                        AddLabelledPest(itm);
                    }
                    result = true;
                }
            }

            return result;
        }

        #endregion
        #region Support Contacts
        /// <summary>
        /// The server returns a single SupportContact here rather than a list, so there is no
        /// per-row stale check or replace loop.
        /// </summary>
        internal bool CheckForSupportContactUpdates()
        {
            var result = false;
            var lastUpdateDateTime = DateTime.MinValue;
            Execute(connection =>
            {
                lastUpdateDateTime = connection.Table<SupportContact>().Any() ? connection.Table<SupportContact>().Max(x => x.ModifiedOn) : DateTime.MinValue;
            });
            var remoteResult = HttpClient.GetJson<DataResponseModel<int, SupportContact>>("/Master/GetSupportContactUpdates?lastUpdate=" + lastUpdateDateTime.ToString("dd-MMM-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));

            if (remoteResult != null)
            {
                // Only an empty active-id list causes a deletion, done by calling
                // DeleteSupportContact with -1. When any ids are listed, nothing is removed here.
                if (remoteResult.ActiveEntities.Count == 0)
                {
                    DeleteSupportContact(-1);
                }
                if (remoteResult.Result != null)
                {
                    // The returned contact is added without deleting a row of the same id first.
                    // Whether duplicates are possible depends on AddSupportContact.
                    AddSupportContact(remoteResult.Result);
                    // True whenever the server sent a contact, even one unchanged from the stored
                    // copy.
                    result = true;
                }
            }

            return result;
        }

        #endregion
        #region Indication Types
        /// <summary>
        /// Same sync flow for IndicationType rows, using the GetCheckForIndicationTypeUpdates
        /// endpoint.
        /// </summary>
        internal bool CheckForIndicationTypeUpdates()
        {
            var result = false;
            var lastUpdateDateTime = DateTime.MinValue;
            Execute(connection =>
            {
                lastUpdateDateTime = connection.Table<IndicationType>().Any() ? connection.Table<IndicationType>().Max(x => x.ModifiedOn) : DateTime.MinValue;
            });
            var remoteResult = HttpClient.GetJson<DataResponseModel<int, List<IndicationType>>>("/Master/GetCheckForIndicationTypeUpdates?lastUpdate=" + lastUpdateDateTime.ToString("dd-MMM-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));

            if (remoteResult != null)
            {
                var currentIndicationTypeIds = new List<int>();
                Execute(database =>
                {
                    currentIndicationTypeIds = database.Table<IndicationType>().ToList().Select(x => x.Id).ToList();
                });

                // Removes local indication types the server no longer lists as active.
                var unwanted = currentIndicationTypeIds.Except(remoteResult.ActiveEntities).ToList();
                foreach (var itm in unwanted)
                {
                    if (itm > 0)
                        DeleteIndicationType(itm);
                }

                if (remoteResult.Result != null && remoteResult.Result.Any())
                {
                    foreach (var itm in remoteResult.Result)
                    {
                        // Replaces each returned indication type by deleting and re-adding it.
                        DeleteIndicationType(itm.Id);
                        AddIndicationType(itm);
                    }
                    result = true;
                }
            }

            return result;
        }

        #endregion
        #region Business Types
        /// <summary>
        /// Same sync flow for Business rows through GetBusinessUpdates; true only when at least one
        /// business was returned.
        /// </summary>
        internal bool CheckForBusinessTypeUpdates()
        {
            var result = false;
            var lastUpdateDateTime = DateTime.MinValue;
            Execute(connection =>
            {
                // Cut-off is the newest ModifiedOn among stored businesses, or MinValue when none
                // are stored.
                lastUpdateDateTime = connection.Table<Business>().Any() ? connection.Table<Business>().Max(x => x.ModifiedOn) : DateTime.MinValue;
            });
            var remoteResult = HttpClient.GetJson<DataResponseModel<int, List<Business>>>("/Master/GetBusinessUpdates?lastUpdate=" + lastUpdateDateTime.ToString("dd-MMM-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));

            if (remoteResult != null)
            {
                var currentBusinessIds = new List<int>();
                Execute(database =>
                {
                    currentBusinessIds = database.Table<Business>().ToList().Select(x => x.Id).ToList();
                });

                var unwanted = currentBusinessIds.Except(remoteResult.ActiveEntities).ToList();
                foreach (var itm in unwanted)
                {
                    // Businesses with ids of zero or below survive the stale-row pass.
                    if (itm > 0)
                        DeleteBusiness(itm);
                }

                if (remoteResult.Result != null && remoteResult.Result.Any())
                {
                    foreach (var itm in remoteResult.Result)
                    {
                        // Delete-then-add keeps a single local row per returned business id.
                        DeleteBusiness(itm.Id);
                        AddBusiness(itm);
                    }
                    result = true;
                }
            }

            return result;
        }

        #endregion
        #region ApplicationMethod
        /// <summary>
        /// Same sync flow for ApplicationMetdhod rows through GetApplicationMethodUpdates. The
        /// model type keeps its spelling, while the Delete and Add helpers use ApplicationMethod.
        /// </summary>
        internal bool CheckForApplicationMetdhodUpdates()
        {
            var result = false;
            var lastUpdateDateTime = DateTime.MinValue;
            Execute(connection =>
            {
                lastUpdateDateTime = connection.Table<ApplicationMetdhod>().Any() ? connection.Table<ApplicationMetdhod>().Max(x => x.ModifiedOn) : DateTime.MinValue;
            });
            var remoteResult = HttpClient.GetJson<DataResponseModel<int, List<ApplicationMetdhod>>>("/Master/GetApplicationMethodUpdates?lastUpdate=" + lastUpdateDateTime.ToString("dd-MMM-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));

            if (remoteResult != null)
            {
                var currentApplicationMethodIds = new List<int>();
                Execute(database =>
                {
                    currentApplicationMethodIds = database.Table<ApplicationMetdhod>().ToList().Select(x => x.Id).ToList();
                });

                // Ids stored locally but absent from the active list are removed.
                var unwanted = currentApplicationMethodIds.Except(remoteResult.ActiveEntities).ToList();
                foreach (var itm in unwanted)
                {
                    if (itm > 0)
                        DeleteApplicationMethod(itm);
                }

                if (remoteResult.Result != null && remoteResult.Result.Any())
                {
                    foreach (var itm in remoteResult.Result)
                    {
                        // Replaces each returned application method, so repeated deliveries of a
                        // row are harmless.
                        DeleteApplicationMethod(itm.Id);
                        AddApplicationMethod(itm);
                    }
                    result = true;
                }
            }

            return result;
        }

        #endregion
        #region InfestationLevel
        /// <summary>
        /// Same sync flow for InfestationLevel rows through GetInfestationLevelUpdates; the result
        /// is true only when levels were returned and written.
        /// </summary>
        internal bool CheckForInfestationLevelsUpdates()
        {
            var result = false;
            var lastUpdateDateTime = DateTime.MinValue;
            Execute(connection =>
            {
                lastUpdateDateTime = connection.Table<InfestationLevel>().Any() ? connection.Table<InfestationLevel>().Max(x => x.ModifiedOn) : DateTime.MinValue;
            });
            var remoteResult = HttpClient.GetJson<DataResponseModel<int, List<InfestationLevel>>>("/Master/GetInfestationLevelUpdates?lastUpdate=" + lastUpdateDateTime.ToString("dd-MMM-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));

            if (remoteResult != null)
            {
                var currentInfestationLevelIds = new List<int>();
                Execute(database =>
                {
                    currentInfestationLevelIds = database.Table<InfestationLevel>().ToList().Select(x => x.Id).ToList();
                });

                // For example, local {4, 5} against active {5} removes level 4, provided its id is
                // positive.
                var unwanted = currentInfestationLevelIds.Except(remoteResult.ActiveEntities).ToList();
                foreach (var itm in unwanted)
                {
                    if (itm > 0)
                        DeleteInfestationLevel(itm);
                }

                if (remoteResult.Result != null && remoteResult.Result.Any())
                {
                    foreach (var itm in remoteResult.Result)
                    {
                        // Delete then add replaces an existing level with the server's version.
                        DeleteInfestationLevel(itm.Id);
                        AddInfestationLevel(itm);
                    }
                    result = true;
                }
            }

            return result;
        }

        #endregion
    }
}
