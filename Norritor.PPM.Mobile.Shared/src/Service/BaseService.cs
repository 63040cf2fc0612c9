/*
 * Shared base for services: gives each subclass an HTTP helper and a set of wrappers that open a
 * SQLite connection, run a caller's action on it and dispose it. Every wrapper takes the same
 * Database.SyncLock, so only one of these connections is in use at a time across threads. Read
 * helpers such as GetActiveLanguageId and GetActiveUser go through these wrappers and copy the
 * result out of the closure. Path helpers turn a stored file name into a local offline path or an
 * online document URL.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Norritor.PPM.Mobile.Shared.Helpers;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.DataAccess;

namespace Norritor.PPM.Mobile.Shared.Service
{
    public class BaseService
    {
        internal int DefaultLanguageId = 1;
        internal int ActiveUser = 1;
        protected readonly IHttpClientHelper HttpClient;

        /// <summary>
        /// The parameterless constructor chains to the injecting one with a new HttpClientHelper,
        /// so singleton subclasses get a default client without passing one in.
        /// </summary>
        public BaseService() : this(new HttpClientHelper())
        {
            
        }

        public BaseService(IHttpClientHelper httpClient)
        {
            HttpClient = httpClient;
        }

        /// <summary>
        /// Passes null as the file name to GetDatabase, unlike the user, translation and
        /// country-language variants below. The connection is disposed as soon as the action
        /// returns, so the action must not keep it. C# lock is reentrant on one thread, so calling
        /// another wrapper inside the action works, but it opens a second connection.
        /// </summary>
        public void Execute(Action<SQLite.SQLiteConnection> action)
        {
            lock (Database.SyncLock)
            {
                using (var database = Database.Instance.GetDatabase(null))
                {
                    action(database);
                }
            }
        }

        public void UserExecute(Action<SQLite.SQLiteConnection> action)
        {
            lock (Database.SyncLock)
            {
                using (var database = Database.Instance.GetDatabase(Database.Instance.UserDatabaseFileFullName))
                {
                    action(database);
                }
            }
        }

        public void TranslationExecute(Action<SQLite.SQLiteConnection> action)
        {
            lock (Database.SyncLock)
            {
                using (var database = Database.Instance.GetDatabase(Database.Instance.TranslationsDatabaseFileFullName))
                {
                    action(database);
                }
            }
        }

        public void CountryLangExecute(Action<SQLite.SQLiteConnection> action)
        {
            lock (Database.SyncLock)
            {
                using (var database = Database.Instance.GetDatabase(Database.Instance.CountryLanguageDatabaseFileFullName))
                {
                    action(database);
                }
            }
        }

        public void Execute(string databaseFileFullName, Action<SQLite.SQLiteConnection> action)
        {
            lock (Database.SyncLock)
            {
                using (var database = Database.Instance.GetDatabase(databaseFileFullName))
                {
                    action(database);
                }
            }
        }

        public string GetFormattedDateString(DateTime dateTime)
        {
            // The invariant culture keeps the slashes literal and pads the month and day, so month
            // 3, day 5 comes out as "03/05/" followed by the four-digit year, whatever the device
            // locale.
            return dateTime.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
        }

        protected string GetLocalPath(string directory, string fileName)
        {
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                // Turning both '\\' and ':' into '/' lets GetFileName strip a Windows-style
                // folder. For example, "C:\docs\Report.PDF" yields "report.pdf" under
                // PersonalFolder/OfflineFiles/directory.
                fileName = fileName.Replace('\\', '/');
                fileName = fileName.Replace(':', '/');
                return System.IO.Path.Combine(AppSession.Instance.Platform.PersonalFolder, "OfflineFiles", directory, System.IO.Path.GetFileName(fileName).ToLower());
            }
            else
            {
                return string.Empty;
            }

        }

        protected string GetDocumnetOnlinePathPath(string directory, string fileName)
        {
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                fileName = fileName.Replace('\\', '/');
                fileName = fileName.Replace(':', '/');

                // Unlike GetLocalPath, the file name keeps its original case here. A null, empty
                // or whitespace name gives an empty string.
                return AppSession.Instance.APIBaseUrl + string.Format("/Document/GetDocument/{0}/?fileName={1}", directory,System.IO.Path.GetFileName(fileName));
            }
            else
            {
                return string.Empty;
            }

        }

        public int GetActiveLanguageId()
        {
            int defaultLanguageId = 1;
            CountryLangExecute((database) =>
            {
                // If no row is marked as the selected language, the result falls back to language
                // id 1.
                var defaultLanguage = database.Table<CountryLanguage>().Where(x => x.IsSelectedLanguage == true).FirstOrDefault();
                defaultLanguageId = defaultLanguage == null ? 1 : defaultLanguage.LanguageId;
            });
            return defaultLanguageId;
        }

        public AppUser GetActiveUser()
        {
            AppUser user = null;
            UserExecute((database) =>
            {
                // Reads the first AppUser row, and gives null when the user database has no rows.
                user = database.Table<AppUser>().FirstOrDefault();
            });
            return user;
        }
    }
}
