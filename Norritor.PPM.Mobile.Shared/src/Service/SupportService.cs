using System.Collections.Generic;
using Norritor.PPM.Mobile.Shared.Models;
using SQLite;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Norritor.PPM.Mobile.Shared.Service
{
    /// <summary>
    /// Contains Platform Support methods.
    /// </summary>
    public class SupportService : BaseService
    {
        /// <summary>
        /// The instance
        /// </summary>
        private static SupportService instance = new SupportService();

        /// <summary>
        /// Initializes a new instance of the <see cref="SupportService"/> class.
        /// </summary>
        private SupportService() { }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        public static SupportService Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Adds all the platform support response
        /// </summary>
        /// <param name="requests">The requests.</param>
        public void AddAllSupports(List<SupportRequestForm> requests)
        {
            base.UserExecute(database =>
            {
                // Empties the local form table before the new list is saved; markets are cleared
                // only per request as each one is saved.
                database.Table<SupportRequestForm>().Delete(x => true);
                foreach (var request in requests)
                {
                    SaveSupportRequest(request);
                }
            });
        }

        /// <summary>
        /// Saves the support request.
        /// </summary>
        /// <param name="request">The request.</param>
        public bool SaveSupportRequest(SupportRequestForm request)
        {
            // The serialized text is never used, and serializing happens before the null check.
            var r = JsonConvert.SerializeObject(request);
            if (request != null)
            {
                // Requests without a UniqueId get a new GUID, because markets are tied to their
                // request through this value.
                if (string.IsNullOrEmpty(request.UniqueId))
                {
                    request.UniqueId = Guid.NewGuid().ToString();
                }

                base.UserExecute(dataBase =>
                {
                    this.AddSupportRequest(request);

                });
            }
            else
            {
                AppSession.Instance.Platform.LogInfo("Support Request null.");
            }
            return true;
        }

        /// <summary>
        /// Add Updates Support request
        /// </summary>
        /// <param name="request"></param>
        public void AddSupportRequest(SupportRequestForm request)
        {
          
            this.UserExecute(database =>
            {
                // The request row is written first, then its old markets are removed and the
                // current ones stored. Removing them first keeps markets taken off the request
                // from surviving.
                database.InsertOrReplace(request);
                this.DeleteSupportRequestMarket(request.UniqueId);
                foreach (var item in request.Markets)
                {
                    // Each market takes the parent's UniqueId and BusinessId, because reads match
                    // markets to requests on both values.
                    item.SupportRequestUniqueId = request.UniqueId;
                    item.BusinessId = request.BusinessId;
                    this.AddSupportRequestMarkets(item);
                }                
            });
        }

        /// <summary>
        /// Gets the support requests.
        /// <returns>return support request</returns>
        /// </summary>
        public List<SupportRequestForm> GetSupportRequests()
        {
            var requests = new List<SupportRequestForm>();
            this.UserExecute(database =>
            {
                requests = database.Table<SupportRequestForm>().ToList();
                foreach (var request in requests)
                {
                    request.Date = request.ModifiedOn.ToString("dd-MM-yyyy");
                    // Markets are loaded in full and then filtered in memory, matching UniqueId
                    // without regard to case and BusinessId exactly.
                    request.Markets = database.Table<SupportRequestMarket>().ToList().Where(x => x.SupportRequestUniqueId.ToLower().ToString() == request.UniqueId.ToLower().ToString() && x.BusinessId == request.BusinessId).ToList();
                    request.Date = request.ModifiedOn.ToString("dd-MM-yyyy");
                }
            });


            return requests;
        }

        /// <summary>
        /// Adds the support request markets.
        /// </summary>
        /// <param name="market">The market.</param>
        public void AddSupportRequestMarkets(SupportRequestMarket market)
        {
            this.UserExecute(database =>
            {
                database.InsertOrReplace(market);
            });
        }

        /// <summary>
        /// Update platform support
        /// </summary>
        public void UpdateSupportRequest(SupportRequestForm request)
        {
            this.UserExecute(database =>
            {
                // Rows are removed by UniqueId without regard to case before the insert, so a copy
                // whose key differs only in case does not leave a duplicate.
                database.Table<SupportRequestForm>().Delete(x => x.UniqueId.ToLower() == request.UniqueId.ToLower());

                database.InsertOrReplace(request);
            });

        }

        /// <summary>
        /// Gets the platform support response.
        /// </summary>
        /// <param name="responseId">The response identifier.</param>
        /// <returns></returns>
        public SupportRequestForm GetOnDemandSupportResponse(int responseId)
        {
            var request = new SupportRequestForm();
            // The server copy is returned even when no local row has this Id; in that case nothing
            // is written.
            request = this.HttpClient.GetJson<SupportRequestForm>("/Master/GetSupportRequestFormById?Id=" + responseId);
            if (request != null)
            {
                request.Date = request.ModifiedOn.ToString("dd-MM-yyyy");
                var existing = this.GetSupportResponseById(responseId);
                if (existing!=null)
                {
                    // Only the Response field is copied onto the local row; the other local fields
                    // stay as they are.
                    existing.Response = request.Response;
                    this.UpdateSupportRequest(existing);
                }
            }
            return request;
        }

        /// <summary>
        /// Gets the support response.
        /// </summary>
        /// <param name="responseId">The response identifier.</param>
        /// <returns>response</returns>
        public SupportRequestForm GetSupportResponseById(int responseId)
        {
            var result = new SupportRequestForm();
            this.UserExecute(dataBase =>
            {
                // Returns null when no row has this Id, even though result starts as a new object.
                result = dataBase.Table<SupportRequestForm>().Where(x => x.Id == responseId).FirstOrDefault();
            });
            return result;
        }

        /// <summary>
        /// Gets the support responses
        /// <returns> return support response</returns>
        /// </summary>
        public List<SupportRequestForm> GetSupportResponses()
        {
            var result = new List<SupportRequestForm>();
            // Server results are only formatted and returned; none are stored locally.
            var responses = this.HttpClient.GetJson<List<SupportRequestForm>>("/Support/GetSupportRequests");
            if(responses!=null)
            {
                foreach (var item in responses)
                {
                    var response = new SupportRequestForm();
                    response = item;
                    response.Date = item.ModifiedOn.ToString("dd-MM-yyyy");
                    result.Add(response);
                }
            }            
            return result;
        }

        /// <summary>
        /// Deletes the markets of a support request from the database.
        /// </summary>
        /// <param name="uniqueId">The unique identifier.</param>
        private void DeleteSupportRequestMarket(string uniqueId)
        {
            this.UserExecute(database =>
            {
                database.Table<SupportRequestMarket>().Delete(x => x.SupportRequestUniqueId.ToLower() == uniqueId.ToLower());
            });
        }

        /// <summary>
        /// Deletes the support request.
        /// </summary>
        /// <param name="uniqueId">The unique identifier.</param>
        /// <returns>returns response</returns>
        public string DeleteSupportRequest(string uniqueId)
        {           
            // Blank Ids are ignored and are still returned unchanged to the caller.
            if (!string.IsNullOrWhiteSpace(uniqueId))
            {
                this.UserExecute(database =>
                {
                    // The lookup compares UniqueId case-sensitively, unlike most other lookups in
                    // this class.
                    var result = database.Table<SupportRequestForm>().Where(x => x.UniqueId == uniqueId).FirstOrDefault();
                    if (result != null)
                    {
                        // Soft delete: the row is kept with IsDeleted set so that
                        // SyncDeleteSupportRequest can report it to the server later.
                        result.IsDeleted = true;
                        result.Markets = database.Table<SupportRequestMarket>().ToList().Where(x => x.SupportRequestUniqueId.ToLower() == result.UniqueId.ToLower()).ToList();
                        foreach (var market in result.Markets)
                        {
                            market.IsDeleted = true;
                        }
                        // AddSupportRequest replaces the stored markets with these, already
                        // flagged deleted.
                        AddSupportRequest(result);
                    }
                });
            }
            return uniqueId;
        }

        /// <summary>
        /// Sync the delete support request.
        /// </summary>
        /// <returns>result</returns>
        public async Task<bool> SyncDeleteSupportRequest()
        {
            await Task.Run(() =>
            {
                List<SupportRequestMarket> lstSupportRequestMarket = new List<SupportRequestMarket>();
                // Loops until no row has IsDeleted set; it stops early when the server does not
                // confirm a row, which is then left for a later sync.
                while (true)
                {
                    var supportRequestForm = new SupportRequestForm();
                    this.UserExecute(database =>
                    {
                        supportRequestForm = database.Table<SupportRequestForm>().Where(x => x.IsDeleted == true).FirstOrDefault();
                    });

                    if (supportRequestForm == null)
                    {
                        break;
                    }

                    this.UserExecute(database =>
                    {
                        lstSupportRequestMarket = database.Table<SupportRequestMarket>().ToList().Where(x => x.SupportRequestUniqueId.ToLower() == supportRequestForm.UniqueId.ToLower()).ToList();
                    });

                    supportRequestForm.Markets = lstSupportRequestMarket;

                    // Sent info to server
                    var result = this.HttpClient.PostJson<SupportRequestForm, SupportRequestForm>("/Support/SyncDeleteSupportRequest", supportRequestForm);
                  
                    // Only a non-blank UniqueId from the server counts as confirmation; then the
                    // markets and the form are removed locally, matched without regard to case.
                    if (result != null && !string.IsNullOrWhiteSpace(result.UniqueId))
                    {
                        this.DeleteSupportRequestMarket(result.UniqueId);
                        this.UserExecute(database =>
                        {
                            database.Table<SupportRequestForm>().Delete(x => x.UniqueId.ToLower() == result.UniqueId.ToLower());
                        });
                    }
                    else
                    {
                        // No confirmation (offline or refused): the row stays for the next sync.
                        break;
                    }
                }
            });
            return true;
        }

        /// <summary>
        /// Checks the support request form updates.
        /// </summary>
        /// <returns>result</returns>
        public bool CheckSupportRequestFormtUpdates()
        {
            bool result = false;
            DateTime lastUpdateDateTime = DateTime.MinValue;

            this.UserExecute(connection =>
            {
                // Uses the newest local ModifiedOn as the cut-off, or DateTime.MinValue when the
                // table is empty, so the server can return only rows changed since then.
                lastUpdateDateTime = connection.Table<SupportRequestForm>().Any() ? connection.Table<SupportRequestForm>().Max(x => x.ModifiedOn) : DateTime.MinValue;
            });


            // The cut-off is sent as text, for example 05-Mar-2024 14:30:00, because of the
            // "dd-MMM-yyyy HH:mm:ss" format.
            var dataResult = this.HttpClient.GetJson<DataResponseModel<int, List<SupportRequestForm>>>("/Support/GetSupportRequestFormUpdates?lastUpdate=" + lastUpdateDateTime.ToString("dd-MMM-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
            if (dataResult != null)
            {
                var curentSupportRequestFormIds = new List<int>();
                this.UserExecute(database =>
                {
                    curentSupportRequestFormIds = database.Table<SupportRequestForm>().ToList().Select(x => x.Id).ToList();
                });

                // Local Ids missing from the server's ActiveEntities are treated as removed on the
                // server and deleted here together with their markets.
                var deletedSupportRequestFormIds = curentSupportRequestFormIds.Except(dataResult.ActiveEntities).ToList();

                foreach (var supportRequestFormId in deletedSupportRequestFormIds)
                {
                    // Ids of zero or less are skipped, so local rows without a server Id survive
                    // this cleanup.
                    if (supportRequestFormId > 0)
                    {
                        this.Delete(supportRequestFormId);
                    }
                }

                if (dataResult.Result != null && dataResult.Result.Count > 0)
                {
                  
                    foreach (SupportRequestForm support in dataResult.Result)
                    {
                        // Each changed form is deleted with its markets before it is added, so
                        // markets the server dropped do not stay behind.
                        this.Delete(support.Id);
                        this.AddSupport(support);
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Delete a support request form and support request markets
        /// </summary>
        /// <param name="supportrequestformId">support form request id</param>
        internal void Delete(int supportrequestformId)
        {
            this.UserExecute(database =>
            {
                if (supportrequestformId > 0)
                {
                    var supportrequestform = database.Table<SupportRequestForm>().Where(y => y.Id == supportrequestformId).FirstOrDefault();
                    if (supportrequestform != null)
                    {
                        // Markets and the form are matched by exact UniqueId here, not without
                        // regard to case.
                        database.Table<SupportRequestMarket>().Delete(x => x.SupportRequestUniqueId == supportrequestform.UniqueId);
                        database.Table<SupportRequestForm>().Delete(x => x.UniqueId == supportrequestform.UniqueId);
                    }
                }
            });
        }

        /// <summary>
        ///  Add a support request form and support request markets
        /// </summary>
        /// <param name="support">The support.</param>
        public void AddSupport(SupportRequestForm support)
        {
            this.UserExecute(database =>
            {
                database.InsertOrReplace(support);
                // Markets are stored as received; their links to the form are not reset, and old
                // markets are not cleared first.
                foreach (var market in support.Markets)
                {
                    this.AddSupportRequestMarkets(market);
                }
            });
        }

        /// <summary>
        /// Get support request is deleted or not
        /// </summary>
        /// <param name="UniqueId"></param>
        /// <returns></returns>
        public bool GetSupportIsDeletedOrNot(string UniqueId)
        {
            if (string.IsNullOrWhiteSpace(UniqueId))
            {
                return false;
            }
            var result = new SupportRequestForm();
                result = HttpClient.GetJson<SupportRequestForm>("/Support/GetSupportByUniqueID?UniqueId=" + UniqueId);

            if (result != null)
            {
                // True only when the server copy exists and is flagged deleted; blank Ids and
                // missing copies give false.
                if (result.IsDeleted && result.IsDeleted)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Syncs the support requests.
        /// </summary>
        /// <returns></returns>
        public async Task<bool> SyncSupportRequests()
        {
            await Task.Run(() =>
            {
                List<SupportRequestMarket> lstMarkets = new List<SupportRequestMarket>();
                // Keeps taking the first row with IsSaved set. A successful post replaces the row
                // with the server's copy with IsSaved cleared; an unconfirmed post ends the loop.
                while (true)
                {
                    SupportRequestForm support = new SupportRequestForm();
                    this.UserExecute(dataBase =>
                    {
                        support = dataBase.Table<SupportRequestForm>().Where(x => x.IsSaved == true).FirstOrDefault();
                    });

                    if (support == null)
                    {
                        break;
                    }
                    this.UserExecute(database =>
                    {
                        lstMarkets = database.Table<SupportRequestMarket>().ToList().Where(x => x.SupportRequestUniqueId.ToLower() == support.UniqueId.ToLower()).ToList();
                    });

                    support.Markets = lstMarkets;

                    // Sent info to server
                    var result = this.HttpClient.PostJson<SupportRequestForm, SupportRequestForm>("/Support/SyncSupportRequest", support);
                    // A positive server Id counts as accepted; the returned form replaces the
                    // local row matched by UniqueId and is marked IsSynced.
                    if (result != null && result.Id > 0)
                    {
                        result.IsSynced = true;
                        result.IsSaved = false;
                        this.UpdateSupportRequest(result);
                    }
                    else
                    {
                        // Not accepted (offline or refused): the row stays saved for the next sync.
                        break;
                    }
                }
            });
            return true;
        }

        /// <summary>
        /// Gets the support request form by unique identifier.
        /// </summary>
        /// <param name="uniqueId">The unique identifier.</param>
        /// <returns> supportRequestForm</returns>
        public SupportRequestForm GetSupportRequestFormByUniqueId(string uniqueId)
        {
            var supportRequestForm = new SupportRequestForm();
            this.UserExecute(dataBase =>
            {
                // FirstOrDefault can return null when nothing matches; markets are then not
                // loaded.
                supportRequestForm = dataBase.Table<SupportRequestForm>().Where(x => x.UniqueId.ToLower() == uniqueId.ToLower()).FirstOrDefault();
                if (supportRequestForm != null)
                    supportRequestForm.Markets = dataBase.Table<SupportRequestMarket>().ToList().Where(x => x.SupportRequestUniqueId.ToLower() == uniqueId.ToLower()).ToList();
            });
            return supportRequestForm;
        }
    }
}
