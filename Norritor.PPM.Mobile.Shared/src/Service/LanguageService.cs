/*
 * Keeps a local language table in step with the server's /Account endpoints, using the
 * country-language database that CountryLangExecute opens. GetLanguagesList and GetLanguages fetch
 * languages over HttpClient and store them through AddLanguage and DeleteLanguage. GetAll reads
 * the table back. DeleteLanguage also clears the whole table when it is given an id that is not
 * positive.
 */
using Norritor.PPM.Mobile.Shared.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Norritor.PPM.Mobile.Shared.Service
{
    public class LanguageService : BaseService
    {
        private static LanguageService instance = new LanguageService();

        public static LanguageService Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Fetches synchronously and replaces the whole table only when the server returns a
        /// non-empty list: DeleteLanguage(-1) empties the table, then each language is inserted
        /// again. A null or empty reply leaves the table as it is and is returned to the caller
        /// unchanged.
        /// </summary>
        public List<Language> GetLanguagesList()
        {
            List<Language> languageslist = HttpClient.GetJson<List<Language>>("/Account/Languages");
            if (languageslist != null && languageslist.Any())
            {
                DeleteLanguage(-1);
                foreach (Language lang in languageslist)
                {
                    AddLanguage(lang);
                }
            }

            return languageslist;
        }

        public async Task GetLanguages()
        {
            // Runs on a worker thread, and any exception from the request or the database is
            // caught and dropped, so awaiting this task does not throw.
            await Task.Run(() =>
            {
                try
                {
                    if (!AppSession.Instance.Platform.IsOnline()) return;

                    var result = HttpClient.GetJson<DataResponseModel<int, List<Language>>>("/Account/GetLanguageUpdates?lastUpdate=" + default(DateTime?));
                    // A missing result (a failed request) keeps the cached languages; an empty
                    // list, the answer to a request with no date, clears the whole table.
                    if (result?.Result != null && result.Result.Any())
                    {
                        foreach (var item in result.Result)
                        {
                            // Deleting by id before InsertOrReplace turns each item into an upsert
                            // of that one language and leaves the other rows untouched.
                            DeleteLanguage(item.Id);
                            AddLanguage(item);
                        }
                    }
                    else if (result?.Result != null)
                    {
                        DeleteLanguage(-1);
                    }
                }
                catch (Exception) { }
            });
        }

        public List<Language> GetAll()
        {
            List<Language> languages = new List<Language>();
            CountryLangExecute((database) =>
            {
                languages = database.Table<Language>().ToList();
            });
            return languages;
        }
        public void AddLanguage(Language language)
        {
            CountryLangExecute((database) =>
            {
                database.InsertOrReplace(language);
            });
        }

        public void DeleteLanguage(int languageId)
        {
            // Only a positive id deletes a single row; -1, 0 or any other non-positive value
            // empties the table.
            if (languageId > 0)
            {
                CountryLangExecute((database) =>
                {
                    database.Table<Language>().Delete(x => x.Id == languageId);
                });
            }
            else
            {
                CountryLangExecute((database) =>
                {
                    database.Table<Language>().Delete(x => true);
                });
            }
        }
    }
}
