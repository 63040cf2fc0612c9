/*
 * Stores caught exceptions in the local database and later posts them to the server one at a time.
 * LogException saves each record marked NeedToSync. SyncExceptions picks up those records, sends
 * each one, and writes back its new status, so a record that fails to send stays NeedToSync and is
 * sent again on the next sync.
 */
using Norritor.PPM.Mobile.Shared.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Norritor.PPM.Mobile.Shared.Service
{
    public class LogService : BaseService
    {
        private LogService()
        {
        }

        private static LogService instance = new LogService();

        public static LogService Instance
        {
            get { return instance; }
        }

        public void LogException(Exception ex)
        {
            // A null exception is ignored. A missing inner exception or stack trace is stored as
            // an empty string.
            if (ex != null)
            {
                MobileException exceptionLog = new MobileException()
                {
                    Message = ex.Message,
                    Exception = ex.InnerException != null ? ex.InnerException.ToString() : string.Empty,
                    StackTrace = ex.StackTrace != null ? ex.StackTrace.ToString() : string.Empty,
                    CreatedOn = DateTime.UtcNow,
                    SyncStatus = SyncStatus.NeedToSync
                };

                Execute((database) =>
                {
                    database.InsertOrReplace(exceptionLog);
                });
            }
        }

        public void SyncExceptions()
        {
            List<MobileException> allRecords = new List<MobileException>();
            Execute((database) =>
            {
                allRecords = database.Table<MobileException>().ToList();
            });

            List<MobileException> recordsToSync = allRecords.Count > 0 ? allRecords.Where(x => x.SyncStatus == SyncStatus.NeedToSync).ToList() : new List<MobileException>();
            if (recordsToSync.Count > 0)
            {
                foreach (var item in recordsToSync)
                {
                    // SyncInProgress is set only on the in-memory object; the stored row keeps
                    // NeedToSync until the write-back below.
                    item.SyncStatus = SyncStatus.SyncInProgress;
                    var serviceResponse = HttpClient.PostJson<MobileException, APIResponse>("/Account/SaveExceptions", item);
                    if (serviceResponse.IsSuccess)
                    {
                        item.SyncStatus = SyncStatus.Synced;
                    }
                    else
                    {
                        item.SyncStatus = SyncStatus.NeedToSync;
                    }
                }

                // All results are written in one database call after every post has finished, and
                // each row is replaced by its primary key with its Synced or NeedToSync status.
                Execute((database) =>
                {
                    foreach (var record in recordsToSync)
                    {
                        database.InsertOrReplace(record);
                    }
                });
            }
        }

    }
}
