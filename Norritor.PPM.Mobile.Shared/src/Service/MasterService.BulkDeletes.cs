using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Xamarin.Forms;
using Norritor.PPM.Mobile.Shared.Models;
using System.Net.Http;
using DallaLia.Portable.RestClient;
namespace Norritor.PPM.Mobile.Shared.Service
{
    public partial class MasterService : BaseService
    {
        #region DELETE FUNCTIONS

        /// <summary>
        /// An id of zero or less deletes every account type rather than one row; the same rule
        /// holds for each delete method in this region.
        /// </summary>
        public void DeleteAccountTypes(int accountTypeId = 0)
        {
            SQLiteConnection((database) =>
            {
                if (accountTypeId > 0)
                    database.Table<AccountType>().Delete(x => x.Id == accountTypeId);
                else
                    database.Table<AccountType>().Delete(x => true);
            });
        }
        /// <summary>
        /// Zero, the default, clears the whole distributor table; a positive id removes only that
        /// distributor.
        /// </summary>
        public void DeleteDistributors(int distributorId = 0)
        {
            SQLiteConnection((database) =>
            {
                if (distributorId > 0)
                    database.Table<Distributor>().Delete(x => x.Id == distributorId);
                else
                    database.Table<Distributor>().Delete(x => true);
            });
        }
        /// <summary>
        /// Zero, the default, clears all territories; a positive id removes only the matching one.
        /// </summary>
        public void DeleteTerritories(int territoryId = 0)
        {
            SQLiteConnection((database) =>
            {
                if (territoryId > 0)
                    database.Table<Territory>().Delete(x => x.Id == territoryId);
                else
                    database.Table<Territory>().Delete(x => true);
            });
        }
        /// <summary>
        /// A positive id removes one manager, and otherwise all managers are removed; the state
        /// rows are then deleted by the same rule.
        /// </summary>
        public void DeleteTerritoryManagers(int territoryManagerId = 0)
        {
            SQLiteConnection((database) =>
            {
                if (territoryManagerId > 0)
                    database.Table<TerritoryManager>().Delete(x => x.Id == territoryManagerId);
                else
                    database.Table<TerritoryManager>().Delete(x => true);
                if (territoryManagerId > 0)
                    database.Table<TerritoryManagerState>().Delete(x => x.TerritoryManagerId == territoryManagerId);
                else
                    database.Table<TerritoryManagerState>().Delete(x => true);
            });
        }
        public void DeleteTankSizes(int tankSizeId = 0)
        {
            SQLiteConnection((database) =>
            {
                if (tankSizeId > 0)
                    database.Table<TankSize>().Delete(x => x.Id == tankSizeId);
                else
                    database.Table<TankSize>().Delete(x => true);
            });
        }
        /// <summary>
        /// Zero, the default, clears all venues; a positive id removes only that venue.
        /// </summary>
        public void DeleteVenues(int venueId = 0)
        {
            SQLiteConnection((database) =>
            {
                if (venueId > 0)
                    database.Table<Venue>().Delete(x => x.Id == venueId);
                else
                    database.Table<Venue>().Delete(x => true);
            });
        }
        public void DeleteSupportContacts(int id = 0)
        {
            SQLiteConnection((database) =>
            {
                if (id > 0)
                    database.Table<SupportContact>().Delete(x => x.Id == id);
                else
                    database.Table<SupportContact>().Delete(x => true);
            });
        }
        #endregion
        #region INDICATION
        public IndicationType GetIndicationById(int id)
        {
            // Stays null when no indication has this id, so callers must handle a null result.
            IndicationType result = null;
            SQLiteConnection((database) =>
            {
                result = database.Table<IndicationType>().Where(x => x.Id == id).FirstOrDefault();
            });
            return result;
        }
        /// <summary>
        /// A null list does nothing. An empty list also does nothing.
        /// </summary>
        public void CreateIndications(List<IndicationType> items)
        {
            if (items != null)
            {
                foreach (var item in items)
                {
                    // Deleting by id before inserting makes this an upsert, so a row already
                    // stored or repeated in the list leaves one copy, the last one.
                    DeleteIndicationById(item.Id);
                    // Each item opens its own connection callback, so a failure partway leaves
                    // earlier items already written.
                    SQLiteConnection((database) =>
                    {
                        database.Insert(item);
                    });
                }
            }
        }
        public void DeleteIndicationById(int indicationId)
        {
            SQLiteConnection((database) =>
            {
                database.Table<IndicationType>().Delete(x => x.Id == indicationId);
            });
        }
        #endregion INDICATION
        #region PEST
        // Left out of the build: MasterService.ByIdLookups.cs defines this member too, and its copy, which
        // deletes from the Pest table the name refers to, is the one built.
#if false
        public void DeletePestById(int pestId)
        {
            SQLiteConnection((database) =>
            {
                database.Table<LabelledPest>().Delete(x => x.Id == pestId);
            });
        }
#endif
        #endregion

        /// <summary>
        /// Runs the action on a connection to the main database, as BaseService.Execute does.
        /// </summary>
        private void SQLiteConnection(System.Action<SQLite.SQLiteConnection> action)
        {
            Execute(action);
        }
    }
}
