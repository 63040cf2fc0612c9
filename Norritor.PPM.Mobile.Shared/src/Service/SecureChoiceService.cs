/*
 * Keeps a local SQLite copy of secure choice programmes, each with assurances and their documents,
 * products, protocols, videos, pests and text lines, and syncs it from a web service.
 * CheckForUpdates drives the sync: it reads the newest stored ModifiedOn, asks the server for
 * changes, drops programmes no longer active, and replaces each returned one through Delete
 * followed by Add. AddSecureChoice instead wipes everything and reloads a full list. Child rows
 * point to their assurance by SecureChoiceAssuranceId, while text lines share the StringArrayItem
 * table, told apart by a ParentType string and ParentId that saving, reading and deleting must
 * spell identically.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Norritor.PPM.Mobile.Shared.Service;
using Norritor.PPM.Mobile.Shared.Models;
using Xamarin.Forms;

namespace Norritor.PPM.Mobile.Shared.Service
{
    public class SecureChoiceService : BaseService
    {
        /// <summary>
        /// The private constructor plus this eagerly created field make the class a single shared
        /// instance, created once when the type is initialised.
        /// </summary>
        private static SecureChoiceService instance = new SecureChoiceService();

        private SecureChoiceService()
            : base()
        {
        }

        public static SecureChoiceService Instance
        {
            get
            {
                return instance;
            }
        }

        #region CRUD
        /// <summary>
        /// Replaces the whole local store with the given list: Delete(-1) first clears every secure
        /// choice table, so the plain Insert calls below do not meet rows left from an earlier
        /// sync. All inserts then run inside one transaction committed after the last item; an
        /// empty list just leaves the tables empty.
        /// </summary>
        public void AddSecureChoice(List<Models.SecureChoice> secureChoice)
        {
            this.Delete(-1);
            Execute((SQLiteConnection database) =>
            {
                database.BeginTransaction();
                foreach (var sc in secureChoice)
                {
                    database.Insert(sc);
                    foreach (var assurance in sc.Assurances)
                    {
                        // Image and document paths are stored as whatever GetLocalPath returns for
                        // the folder name and received value, not the value as received.
                        assurance.Image = GetLocalPath("securechoiceimages",assurance.Image);
                        database.Insert(assurance);
                        foreach(var document in assurance.Documents)
                        {
                            document.URL = GetLocalPath("securechoicedocuments", document.URL);
                            document.OnlineURL = GetDocumnetOnlinePathPath("securechoicedocuments", document.URL);
                            database.Insert(document);
                        }

                        foreach(var assuranceProduct in assurance.Products)
                        {
                            // The product image is copied from the local Product table; when no
                            // product with that id is stored, FirstOrDefault gives null and
                            // ProductImage is saved as null, so products must already be stored
                            // for images to appear.
                            assuranceProduct.ProductImage = database.Table<Product>().Where(i => i.Id == assuranceProduct.ProductId).ToList().FirstOrDefault()?.Image;
                            database.Insert(assuranceProduct);
                        }

                        foreach(var protocol in assurance.Protocols)
                        {
                            database.Insert(protocol);
                            foreach (var protocolDescription in protocol.DescriptionItems) {
                                // Description lines are tagged with this ParentType and the
                                // protocol id; Delete and GetSecureChoiceAssuranceDetails look
                                // them up by the same string, so changing it here alone would
                                // leave them unreachable.
                                protocolDescription.ParentType = "securechoiceassuranceprotocol.description";
                                protocolDescription.ParentId = protocol.SecureChoiceAssuranceProtocolId;
                                database.InsertOrReplace(protocolDescription);
                            }
                        }
                        foreach(var video in assurance.Videos)
                        {
                            // The stored video URL is the value returned by MasterService's
                            // YouTube link helper, not the raw one received.
                            video.URL = MasterService.Instance.GetYoutubeUrlLink(video.URL);
                            database.InsertOrReplace(video);
                        }
                        foreach(var assurancePest in assurance.Pests)
                        {
                            // Pest name and image are copied from the local Pest table so the row
                            // can be shown without a join; a pest that is not stored leaves both
                            // null.
                            assurancePest.PestName = database.Table<Pest>().Where(i => i.Id == assurancePest.PestId).ToList().FirstOrDefault()?.Name;
                            assurancePest.PestImage = database.Table<Pest>().Where(i => i.Id == assurancePest.PestId).ToList().FirstOrDefault()?.Image;
                            database.InsertOrReplace(assurancePest);
                        }
                        foreach (var introItem in assurance.IntroductionItems)
                        {
                            // A separate ParentType keeps introduction lines apart from protocol
                            // descriptions in the shared table, even when an assurance id happens
                            // to equal a protocol id.
                            introItem.ParentType = "securechoiceassurance.introduction";
                            introItem.ParentId = assurance.SecureChoiceAssuranceId;
                            database.InsertOrReplace(introItem);
                        }
                    }
                }
                database.Commit();
            });
        }

        /// <summary>
        /// Inserts one choice and its whole tree the same way as AddSecureChoice, but clears
        /// nothing first and opens no explicit transaction. Choice, assurance, document, product
        /// and protocol rows use Insert, which fails on a primary key already stored, so callers
        /// delete the choice first, as CheckForUpdates does with Delete then Add.
        /// </summary>
        public void Add(SecureChoice choice)
        {
            Execute((SQLiteConnection database) =>
            {
                database.Insert(choice);
                foreach (var assurance in choice.Assurances)
                {
                    assurance.Image = GetLocalPath("securechoiceimages",assurance.Image);
                    database.Insert(assurance);
                    foreach (var document in assurance.Documents)
                    {
                        document.URL = GetLocalPath("securechoicedocuments",document.URL);
                        document.OnlineURL = GetDocumnetOnlinePathPath("securechoicedocuments", document.URL);
                        database.Insert(document);
                    }

                    foreach (var assuranceProduct in assurance.Products)
                    {
                        assuranceProduct.ProductImage = database.Table<Product>().Where(i => i.Id == assuranceProduct.ProductId).ToList().FirstOrDefault()?.Image;
                        database.Insert(assuranceProduct);
                    }

                    foreach (var protocol in assurance.Protocols)
                    {
                        database.Insert(protocol);
                        foreach (var protocolDescription in protocol.DescriptionItems)
                        {
                            protocolDescription.ParentType = "securechoiceassuranceprotocol.description";
                            protocolDescription.ParentId = protocol.SecureChoiceAssuranceProtocolId;
                            database.InsertOrReplace(protocolDescription);
                        }
                    }
                    foreach (var video in assurance.Videos)
                    {
                        video.URL = MasterService.Instance.GetYoutubeUrlLink(video.URL);
                        database.InsertOrReplace(video);
                    }
                    foreach (var assurancePest in assurance.Pests)
                    {
                        assurancePest.PestName = database.Table<Pest>().Where(i => i.Id == assurancePest.PestId).ToList().FirstOrDefault()?.Name;
                        assurancePest.PestImage = database.Table<Pest>().Where(i => i.Id == assurancePest.PestId).ToList().FirstOrDefault()?.Image;
                        database.InsertOrReplace(assurancePest);
                    }
                    foreach (var introItem in assurance.IntroductionItems)
                    {
                        introItem.ParentType = "securechoiceassurance.introduction";
                        introItem.ParentId = assurance.SecureChoiceAssuranceId;
                        database.InsertOrReplace(introItem);
                    }
                }
            });
        }

        /// <summary>
        /// A positive id removes that choice and every row hanging off its assurances; zero or any
        /// negative id, as with -1, clears all secure choice tables and both kinds of tagged text
        /// lines. An id with no stored rows deletes nothing.
        /// </summary>
        public void Delete(int choiceId)
        {
            Execute((SQLiteConnection database) =>
            {
                if (choiceId > 0)
                {
                    database.Table<SecureChoice>().Delete(x => x.Id == choiceId);
                    // Assurances are read with ToList before their children are deleted, and the
                    // assurance rows themselves go last, because the loop needs each
                    // SecureChoiceAssuranceId to find its documents, products, protocols, videos,
                    // pests and text lines.
                    foreach (var assurance in database.Table<SecureChoiceAssurance>().Where(x => x.SecureChoiceId == choiceId).ToList())
                    {
                        // Description lines are keyed by protocol id, not assurance id, so they
                        // are removed while the protocol rows still exist; deleting protocols
                        // first would lose the ids needed to find them.
                        foreach (var protocal in database.Table<SecureChoiceAssuranceProtocol>().Where(x => x.SecureChoiceAssuranceId == assurance.SecureChoiceAssuranceId).ToList())
                        {
                            database.Table<StringArrayItem>().Delete(x => x.ParentId == protocal.SecureChoiceAssuranceProtocolId && x.ParentType == "securechoiceassuranceprotocol.description");
                        }
                        database.Table<StringArrayItem>().Delete(x => x.ParentId == assurance.SecureChoiceAssuranceId && x.ParentType == "securechoiceassurance.introduction");
                        database.Table<SecureChoiceAssuranceDocument>().Delete(x => x.SecureChoiceAssuranceId == assurance.SecureChoiceAssuranceId);
                        database.Table<SecureChoiceAssuranceProduct>().Delete(x => x.SecureChoiceAssuranceId == assurance.SecureChoiceAssuranceId);
                        database.Table<SecureChoiceAssuranceProtocol>().Delete(x => x.SecureChoiceAssuranceId == assurance.SecureChoiceAssuranceId);
                        database.Table<SecureChoiceAssuranceVideo>().Delete(x => x.SecureChoiceAssuranceId == assurance.SecureChoiceAssuranceId);
                        database.Table<SecureChoiceAssurancePest>().Delete(x => x.SecureChoiceAssuranceId == assurance.SecureChoiceAssuranceId);
                    }
                    database.Table<SecureChoiceAssurance>().Delete(x => x.SecureChoiceId == choiceId);
                }
                else
                {
                    database.Table<SecureChoice>().Delete(x => true);
                    database.Table<SecureChoiceAssurance>().Delete(x => true);
                    database.Table<SecureChoiceAssuranceDocument>().Delete(x => true);
                    database.Table<SecureChoiceAssuranceProduct>().Delete(x => true);
                    database.Table<SecureChoiceAssuranceProtocol>().Delete(x => true);
                    database.Table<SecureChoiceAssuranceVideo>().Delete(x => true);
                    database.Table<SecureChoiceAssurancePest>().Delete(x => true);
                    // Only StringArrayItem rows carrying the two secure choice ParentType values
                    // are removed, so other items in that shared table stay.
                    database.Table<StringArrayItem>().Delete(x => x.ParentType == "securechoiceassuranceprotocol.description");
                    database.Table<StringArrayItem>().Delete(x => x.ParentType == "securechoiceassurance.introduction");
                }
            });
        }

        /// <summary>
        /// Returns the first stored choice matching the user's language with only its Assurances
        /// list filled; their details come from GetSecureChoiceAssuranceDetails. Returns null when
        /// no row matches.
        /// </summary>
        public SecureChoice GetSecureChoiceData()
        {
            SecureChoice result = new SecureChoice();
            Execute((SQLiteConnection database) =>
            {
                // A missing country id leaves countryLanguageId null, so only an exact language
                // match is returned.
                int? currentLanguageId = CountryService.Instance.GetUserPreference()?.LanguageId;
                int? selectedCountryId = CountryService.Instance.GetUserPreference()?.CountryId;
                int? countryLanguageId = selectedCountryId.HasValue ? CountryService.Instance.GetById(selectedCountryId.Value).LanguageId : default(int?);
                // When the selected country's language equals the user's language, rows with no
                // LanguageId also qualify. Example: user language 2 with country language 2
                // matches rows with LanguageId 2 or null; with country language 3 only LanguageId
                // 2 matches.
                if(countryLanguageId == currentLanguageId)
                result = database.Table<SecureChoice>().Where(x => x.LanguageId == currentLanguageId || x.LanguageId == null).FirstOrDefault();
                else
                    result = database.Table<SecureChoice>().Where(x => x.LanguageId == currentLanguageId).FirstOrDefault();

                if (result != null)
                {
                    result.Assurances = database.Table<SecureChoiceAssurance>().Where(x => x.SecureChoiceId == result.Id).ToList();
                }
            });
            return result;
        }

        /// <summary>
        /// Loads one assurance with its introduction lines, videos, products, documents and
        /// protocols including their description lines; pests are not filled here. Returns null
        /// when the id is not stored.
        /// </summary>
        public SecureChoiceAssurance GetSecureChoiceAssuranceDetails(int secureChoiceAssuranceId)
        {
            SecureChoiceAssurance result = new SecureChoiceAssurance();
            Execute((SQLiteConnection database) =>
            {
                result = database.Table<SecureChoiceAssurance>().FirstOrDefault(x => x.SecureChoiceAssuranceId == secureChoiceAssuranceId);
                if (result != null)
                {
                    // Sorting runs in memory after ToList: introduction and description lines
                    // ascend by Key, while videos descend by SortOrder, so a video with SortOrder
                    // 5 comes before one with 2.
                    result.IntroductionItems = database.Table<StringArrayItem>().Where(x => x.ParentType == "securechoiceassurance.introduction" && x.ParentId == result.SecureChoiceAssuranceId).ToList().OrderBy(x => x.Key).ToList();
                    result.Videos = database.Table<SecureChoiceAssuranceVideo>().Where(x => x.SecureChoiceAssuranceId == secureChoiceAssuranceId).ToList().OrderByDescending(x => x.SortOrder).ToList();
                    result.Products = database.Table<SecureChoiceAssuranceProduct>().Where(x => x.SecureChoiceAssuranceId == secureChoiceAssuranceId).ToList();
                    result.Protocols = database.Table<SecureChoiceAssuranceProtocol>().Where(x => x.SecureChoiceAssuranceId == secureChoiceAssuranceId).ToList();
                    result.Documents = database.Table<SecureChoiceAssuranceDocument>().Where(x => x.SecureChoiceAssuranceId == secureChoiceAssuranceId).ToList();
                    foreach (var protocol in result.Protocols)
                    {
                        protocol.DescriptionItems = database.Table<StringArrayItem>().Where(x => x.ParentType == "securechoiceassuranceprotocol.description" && x.ParentId == protocol.SecureChoiceAssuranceProtocolId).ToList().OrderBy(x => x.Key).ToList();
                    }
                }
            });
            return result;
        }

        /// <summary>
        /// Gathers the pests of every assurance in the given choice into one flat list, assurance
        /// by assurance; an unknown choice id or one without assurances gives an empty list.
        /// </summary>
        public List<SecureChoiceAssurancePest> GetSecureChoiceAssurancePests(int securechoiceId)
        {
            var secureChoiceAssurances = new List<SecureChoiceAssurance>();
            var result = new List<SecureChoiceAssurancePest>();

            Execute((SQLiteConnection database) =>
            {
                secureChoiceAssurances = database.Table<SecureChoiceAssurance>().Where(x => x.SecureChoiceId == securechoiceId).ToList();
                foreach (var assurance in secureChoiceAssurances)
                {
                    List<SecureChoiceAssurancePest> secureChoiceAssurancePests = new List<SecureChoiceAssurancePest>();
                    secureChoiceAssurancePests = database.Table<SecureChoiceAssurancePest>().Where(x => x.SecureChoiceAssuranceId == assurance.SecureChoiceAssuranceId).ToList();
                    result.AddRange(secureChoiceAssurancePests);
                }
            });
            return result;
        }
        #endregion

        #region webservice calls
        /// <summary>
        /// Syncs with the server and returns true when it sent at least one changed choice. The
        /// request carries the latest stored ModifiedOn, or DateTime.MinValue when no choice is
        /// stored.
        /// </summary>
        public bool CheckForUpdates()
        {
            bool hasUpdates = false;
            DateTime lastUpdateDateTime = DateTime.MinValue;

            Execute((connection) => {
                lastUpdateDateTime = connection.Table<SecureChoice>().Any() ? connection.Table<SecureChoice>().Max(x => x.ModifiedOn) : DateTime.MinValue;
            });

            // Formatting with the invariant culture keeps the month abbreviation in the query
            // independent of the device language.
            var secureChoice = HttpClient.GetJson<DataResponseModel<int, List<SecureChoice>>>($"/SecureChoice/GetUpdates?lastUpdate={lastUpdateDateTime.ToString("dd-MMM-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)}");
            // An empty active set clears the whole store; a null response makes this comparison
            // false, so no local data is touched here.
            if (secureChoice?.ActiveEntities.Count == 0)
            {
                Delete(-1);
            }
            // A programme missing from a non-empty active set was disabled, so its local copy is
            // removed.
            if (secureChoice != null)
            {
                List<int> secureChoiceIds = new List<int>();
                Execute((connection) => { secureChoiceIds = connection.Table<SecureChoice>().ToList().Select(x => x.Id).ToList(); });
                // Example: stored ids 1, 2 and 3 with active ids 1 and 3 give Except = {2}, so
                // only choice 2 is deleted.
                foreach (var secureChoiceId in secureChoiceIds.Except(secureChoice.ActiveEntities).ToList())
                {
                    Delete(secureChoiceId);
                }
            }
            if (secureChoice?.Result != null && secureChoice.Result.Any())
            {
                foreach (SecureChoice sc in secureChoice.Result)
                {
                    if (sc != null)
                    {
                        // Each returned choice replaces its stored copy: Delete removes the old
                        // tree first so the Insert calls in Add do not hit existing rows. Null
                        // entries are skipped.
                        Delete(sc.Id);
                        Add(sc);
                        hasUpdates = true;
                    }
                }
                hasUpdates = true;
            }
            return hasUpdates;
        }
        #endregion
    }
}
