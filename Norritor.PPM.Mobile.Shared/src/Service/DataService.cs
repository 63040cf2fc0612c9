/*
 * Fills the app's local SQLite store from the server and keeps it current. A single shared
 * instance offers two ways in: DownloadData fetches each data section in turn and skips any
 * section whose flag is already set in the one DownloadStatus row, while DownLoadContent pulls one
 * content archive, unpacks it and rewrites stored file references to the local copies. Both end by
 * setting IsAllDataDownloaded, which is the gate CheckForUpdates waits for. StartDataSyncTask then
 * runs CheckForUpdates on a fixed interval; each pass pulls server changes, pushes local
 * treatments and refreshes the image archive when a watched section reports updates.
 */
namespace Norritor.PPM.Mobile.Shared.Service
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using SQLite;
    using Norritor.PPM.Mobile.Shared.Models;
    using Xamarin.Forms;

    /// <summary>
    /// Relies on members not declared here (HttpClient, Execute, GetLocalPath). Every server call
    /// goes through HttpClient and every local read or write goes through Execute.
    /// </summary>
    public class DataService: BaseService
    {
        /// <summary>
        /// Created once when the class is first used, and the private constructor below prevents
        /// other instances. The status handling, the sync task field and the lock object are
        /// therefore shared by every caller of Instance.
        /// </summary>
        private static DataService instance = new DataService();
        /// <summary>
        /// Null until StartDataSyncTask creates the loop. It is read and set only under the lock on
        /// instance, so at most one loop is started.
        /// </summary>
        private Task backgroundDataUpdateTask;
        private DataService()
        {
        }

        public static DataService Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Fetches everything as one archive instead of per-section JSON. Progress is reported only
        /// as translated status texts, not as percentages. A missing or non-OK reply returns false
        /// without calling OnFailure. Any thrown exception is passed to OnFailure, logged and also
        /// turned into false.
        /// </summary>
        public async Task<bool> DownLoadContent(IDownloadProgress downloadProgress)
        {
            try
            {
                downloadProgress.OnStatusChanged(TranslationService.Instance.GetByKey("alert.download.started"));
                // Path.Combine with a single argument returns it unchanged. The archive is
                // therefore saved to, and unpacked into, the personal folder itself, not the
                // OfflineFiles subfolder that DownLoadImages uses.
                var documentsFolderName = System.IO.Path.Combine(AppSession.Instance.Platform.PersonalFolder);

                // The reply is a tuple of status code and saved file path, and the path is used
                // only when the status is OK.
                var response = await this.HttpClient.DownLoadFile("/Document/GetContent?version=2", documentsFolderName, "Content.zip");

                string localFilePath = string.Empty;
                if (response != null && response.Item1 == System.Net.HttpStatusCode.OK)
                {
                    localFilePath = response.Item2;
                }

                // Empty here means the request failed or returned another status. The status row
                // is left untouched, so a later call can try again from scratch.
                if (string.IsNullOrEmpty(localFilePath))
                {
                    return false;
                }

                downloadProgress.OnStatusChanged(TranslationService.Instance.GetByKey("alert.download.completed"));
                // Extraction must come before the path update below, because that update points
                // rows at files that exist only once the archive is unpacked.
                AppSession.Instance.Platform.ExtractZipFile(localFilePath, null, documentsFolderName);

                downloadProgress.OnStatusChanged(TranslationService.Instance.GetByKey("alert.download.zipextracted"));

                // Delete zip file
                AppSession.Instance.Platform.DeleteFile(localFilePath);

                // Update local path of photos and documents
                this.UpdateDocumentLocalPaths();

                // Marks everything as downloaded, images included, without setting the other
                // section flags. DownloadData relies on those flags, but the background loop only
                // checks IsAllDataDownloaded and IsZipDownloaded.
                var downLoadStatus = this.GetDownloadStatus();
                downLoadStatus.IsAllDataDownloaded = true;
                downLoadStatus.IsZipDownloaded = true;
                downLoadStatus.LastUpdateCheckTime = DateTime.UtcNow;
                this.SaveDownloadStatus(downLoadStatus);
                // GetUserData is not awaited, but its body runs synchronously and catches its own
                // errors. User data is therefore stored before true is returned, and a failure
                // there never makes this method return false.
                this.GetUserData();

                return true;
            }
            catch (Exception ex)
            {
                // log error
                downloadProgress.OnFailure(ex.Message);
                LogService.Instance.LogException(ex);
                return false;
            }
        }       

        /// <summary>
        /// Walks seven flagged sections in a fixed order (master data, products, pest partners,
        /// secure choices, calculations, videos, image archive), then user data and translations.
        /// Each flag is saved as soon as its section succeeds, so an interrupted run resumes at the
        /// first unfinished section. Progress rises in fixed steps. A fresh run with translations
        /// reaches 32+30+10+5+5+5+10+2 = 99. A run that skips every section reaches
        /// 30+30+10+5+5+10+8+2 = 100.
        /// </summary>
        public async Task<bool> DownloadData(IDownloadProgress downloadProgress)
        {
            // Holds the text appended to the error shown from the catch block. Sections after
            // secure choices do not set it, so it keeps the last value assigned above.
            string message = string.Empty;
            try
            {
                var downLoadStatus = this.GetDownloadStatus();
                // Running total passed to OnDownloadProgressChange. Each step updates it through
                // the assignment inside the call, so the value passed is always the new total.
                decimal percentage = 0;
                downloadProgress.OnDownloadProgressChange(percentage);

                if (!downLoadStatus.IsMasterDataDownloaded)
                {
                    message = "downloading master data";
                    AppSession.Instance.Platform.LogInfo(message);

                    // Lists are fetched and stored one at a time, and the flag is set only after
                    // all of them. A failure part way leaves IsMasterDataDownloaded false, so the
                    // next run fetches every list again.
                    var pests = this.HttpClient.GetJson<List<Pest>>("/Master/Pests");
                    MasterService.Instance.AddPests(pests);
                    AppSession.Instance.Platform.LogInfo("/Master/Pests downloaded.");
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 2);

                    var productTypes = this.HttpClient.GetJson<List<ProductType>>("/Master/ProductTypes");
                    MasterService.Instance.AddProductTypes(productTypes);
                    AppSession.Instance.Platform.LogInfo("/Master/ProductTypes downloaded.");
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 2);

                    var states = this.HttpClient.GetJson<List<State>>("/Master/States");
                    MasterService.Instance.AddStates(states);
                    AppSession.Instance.Platform.LogInfo("/Master/States downloaded.");
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 2);

                    var distributors = this.HttpClient.GetJson<List<Distributor>>("/Master/Distributors");
                    MasterService.Instance.AddDistributors(distributors);
                    AppSession.Instance.Platform.LogInfo("/Master/Distributors downloaded.");
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 2);

                    // Territory and territory managers add 1 each and the other fourteen lists add
                    // 2, so the sixteen lists add 30 in total before the final 2.
                    var territory = this.HttpClient.GetJson<Territory>("/Master/Territory");
                    MasterService.Instance.AddTerritory(territory);
                    AppSession.Instance.Platform.LogInfo("/Master/Territory data downloaded.");
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 1);

                    var territoryManagers = this.HttpClient.GetJson<List<TerritoryManager>>("/Master/TerritoryManagers");
                    MasterService.Instance.AddTerritoryManagers(territoryManagers);
                    AppSession.Instance.Platform.LogInfo("/Master/TerritoryManagers downloaded.");
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 1);

                    var tankSizes = this.HttpClient.GetJson<List<TankSize>>("/Master/TankSizes");
                    MasterService.Instance.AddTankSizes(tankSizes);
                    AppSession.Instance.Platform.LogInfo("/Master/TankSizes downloaded.");
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 2);
                    
                    var applicationMethods = this.HttpClient.GetJson<List<ApplicationMetdhod>>("/Master/ApplicationMethods");
                    MasterService.Instance.AddApplicationMethods(applicationMethods);
                    AppSession.Instance.Platform.LogInfo("/Master/ApplicationMethods downloaded.");
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 2);

                    var infestationLevels = this.HttpClient.GetJson<List<InfestationLevel>>("/Master/InfestationLevels");
                    MasterService.Instance.AddInfestationLevels(infestationLevels);
                    AppSession.Instance.Platform.LogInfo("/Master/InfestationLevels downloaded.");
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 2);

                    var businesses = this.HttpClient.GetJson<List<Business>>("/Master/Businesses");
                    MasterService.Instance.AddBusiness(businesses);
                    AppSession.Instance.Platform.LogInfo("/Master/Businesses downloaded.");
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 2);

                    var accountType = this.HttpClient.GetJson<List<AccountType>>("/Master/AccountType");
                    MasterService.Instance.AddAllAccountTypes(accountType);
                    AppSession.Instance.Platform.LogInfo("/Master/AccountType downloaded.");
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 2);

                    var venues = this.HttpClient.GetJson<List<Venue>>("/Master/Venue");
                    MasterService.Instance.AddVenues(venues);
                    AppSession.Instance.Platform.LogInfo("/Master/Venue downloaded.");
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 2);

                    // Unlike the plain lists above, these replies wrap the rows in a
                    // DataResponseModel, and only its Result is passed to MasterService.
                    var labelMarket = this.HttpClient.GetJson<DataResponseModel<int, List<LabelMarket>>>("/Master/GetLabelMarkets?lastUpdate=empty");
                    MasterService.Instance.AddLabelMarkets(labelMarket.Result);
                    AppSession.Instance.Platform.LogInfo("/Master/GetLabelMarkets downloaded.");
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 2);

                    var labelledPest = this.HttpClient.GetJson<DataResponseModel<int, List<LabelledPest>>>("/Master/GetLabelledPests?lastUpdate=empty");
                    MasterService.Instance.AddLabelledPests(labelledPest.Result);
                    AppSession.Instance.Platform.LogInfo("/Master/GetLabelledPests downloaded.");
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 2);

                    var supportContact = this.HttpClient.GetJson<SupportContact>("/Master/GetSupportContacts");
                    MasterService.Instance.AddSupportContact(supportContact);
                    AppSession.Instance.Platform.LogInfo("/Master/GetSupportContacts downloaded.");
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 2);

                    var indicationTypes = this.HttpClient.GetJson<List<IndicationType>>("/Master/GetIndicationTypes");
                    MasterService.Instance.AddIndicationTypes(indicationTypes);
                    AppSession.Instance.Platform.LogInfo("/Master/GetIndicationTypes downloaded.");
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 2);

                    downLoadStatus.IsMasterDataDownloaded = true;
                    this.SaveDownloadStatus(downLoadStatus);
                    AppSession.Instance.Platform.LogInfo("All master data downloaded.");
                    // This extra 2, added after the flag is saved, brings a fresh master run to
                    // 32, two more than the 30 added when the section is skipped.
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 2);
                }
                else
                {
                    AppSession.Instance.Platform.LogInfo("Master data already downloaded..");
                    // Adds the whole master share at once so the later steps start from the same
                    // total as a fresh run, give or take 2.
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 30);
                }                   

                if (!downLoadStatus.IsProductsDownloaded)
                {
                    message = "downloading products";
                    // The product share is split into two 15-point steps, one after the fetch and
                    // one after the local save, which matches the 30 added when the section is
                    // skipped.
                    var products = this.HttpClient.GetJson<List<Product>>("/Product/Get");
                    AppSession.Instance.Platform.LogInfo("Products fetched from API.");
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 15);
                    ProductService.Instance.Add(products);
                    AppSession.Instance.Platform.LogInfo("Products saved into local DB.");
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 15);
                    downLoadStatus.IsProductsDownloaded = true;
                    this.SaveDownloadStatus(downLoadStatus);
                }
                else
                {
                    AppSession.Instance.Platform.LogInfo("Products data already downloaded.");
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 30);
                }
                
                if (!downLoadStatus.IsPestPartnersDownloaded)
                {
                    message = "downloading PestPartners";
                    var pestPartners = this.HttpClient.GetJson<List<PestPartner>>("/PestPartner/Get");
                    AppSession.Instance.Platform.LogInfo("PestPartner fetched from API");
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 5);
                    // A null reply is only logged and leaves IsPestPartnersDownloaded false, so
                    // the next run retries this section. The second 5 points are added either way,
                    // totalling the 10 given when skipped.
                    if (pestPartners != null)
                    {
                        PestPartnerService.Instance.Add(pestPartners);
                        AppSession.Instance.Platform.LogInfo("PestPartner saved into Local DB.");
                        downLoadStatus.IsPestPartnersDownloaded = true;
                        this.SaveDownloadStatus(downLoadStatus);
                    }
                    else
                    {
                        AppSession.Instance.Platform.LogInfo("PestPartner null.");
                    }

                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 5);
                }
                else
                {
                    AppSession.Instance.Platform.LogInfo("Pest partner data already downloaded..");
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 10);
                }

                if (!downLoadStatus.IsSecureChoicesDownloaded)
                {
                    message = "downloading SecureChoices";
                    var secureChoice = this.HttpClient.GetJson<List<SecureChoice>>("/SecureChoice/Get");
                    AppSession.Instance.Platform.LogInfo("SecureChoice fetched from API");
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 2);
                    // As with pest partners, a null reply keeps the flag false for a retry, and 2
                    // + 3 always equals the 5 given when skipped.
                    if (secureChoice != null)
                    {
                        SecureChoiceService.Instance.AddSecureChoice(secureChoice);
                        AppSession.Instance.Platform.LogInfo("SecureChoice saved into Local DB.");
                        downLoadStatus.IsSecureChoicesDownloaded = true;
                        this.SaveDownloadStatus(downLoadStatus);
                    }
                    else
                    {
                        AppSession.Instance.Platform.LogInfo("SecureChoice null.");
                    }

                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 3);
                }
                else
                {
                    AppSession.Instance.Platform.LogInfo("Secure choice data already downloaded..");
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 5);
                }

                // Calculations
                if (!downLoadStatus.IsCalculationsDataDownloaded)
                {
                    AppSession.Instance.Platform.LogInfo("downloading calculations");
                    // Formulas and fields are stored first without any check. Only the rates reply
                    // decides the calculations flag.
                    var formulas = this.HttpClient.GetJson<DataResponseModel<int, List<CalculationFormula>>>("/Calculation/GetCalculationFormula?lastUpdate=empty");
                    AppSession.Instance.Platform.LogInfo("Calculation formulas fetched from API");
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 1);
                    ApplicationCalculationRateService.Instance.AddCalculationFormulas(formulas.Result);
                    AppSession.Instance.Platform.LogInfo("Calculation formulas saved into local DB.");

                    var fields = this.HttpClient.GetJson<List<CalculationField>>("/Calculation/GetCalculationFields");
                    AppSession.Instance.Platform.LogInfo("Calculation Fields fetched from API");
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 1);
                    ApplicationCalculationRateService.Instance.AddCalculationFields(fields);
                    AppSession.Instance.Platform.LogInfo("Calculation Fields saved into local DB.");

                    var rates = this.HttpClient.GetJson<DataResponseModel<int, List<ApplicationCalculationRate>>>("/Calculation/ApplicationCalculationRates?lastUpdate=empty");
                    AppSession.Instance.Platform.LogInfo("Application calculation rates fetched from API");
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 1);
                    // Setting the flag to false explicitly means the saved row asks for a retry.
                    // The steps 1+1+1+2 add the same 5 as the skipped branch.
                    if (rates != null)
                    {
                        ApplicationCalculationRateService.Instance.AddApplicationCalculationRates(rates.Result);
                        AppSession.Instance.Platform.LogInfo("Application calculation rates saved into local DB.");
                        downLoadStatus.IsCalculationsDataDownloaded = true;
                    }
                    else
                    {
                        AppSession.Instance.Platform.LogInfo("Application calculation rates null.");
                        downLoadStatus.IsCalculationsDataDownloaded = false;
                    }

                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 2);
                    this.SaveDownloadStatus(downLoadStatus);
                }
                else
                {
                    AppSession.Instance.Platform.LogInfo("Calculations already downloaded.");
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 5);
                }

                // Videos
                if (!downLoadStatus.IsVideosDownloaded)
                {
                    AppSession.Instance.Platform.LogInfo("downloading Videos");
                    var videoCategories = this.HttpClient.GetJson<List<VideoCategory>>("/video/GetCategories");
                    // All three video lists are fetched before any is stored, and only the video
                    // list decides the outcome. When it is null or empty, no categories are stored
                    // either and the flag stays false.
                    var ppmvideoCategories = this.HttpClient.GetJson<List<PPMVideoCategory>>("/video/GetPPMCategories");
                    var videos = this.HttpClient.GetJson<List<Video>>("/video/Get");
                    if (videos != null && videos.Any())
                    {
                        AppSession.Instance.Platform.LogInfo("Videos data fetched from API");
                        VideosService.Instance.AddVideoCategories(videoCategories);
                        VideosService.Instance.AddPPMVideoCategories(ppmvideoCategories);
                        VideosService.Instance.AddVideos(videos);
                        AppSession.Instance.Platform.LogInfo("Videos data saved to local DB.");
                        downLoadStatus.IsVideosDownloaded = true;
                    }
                    else
                    {
                        AppSession.Instance.Platform.LogInfo("Video data null");
                        downLoadStatus.IsVideosDownloaded = false;
                    }

                    // A fresh video section adds 5 whether or not it succeeded, against 10 when it
                    // is skipped.
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 5);
                    this.SaveDownloadStatus(downLoadStatus);
                }
                else
                {
                    AppSession.Instance.Platform.LogInfo("Videos already downloaded..");
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 10);
                }

                // user based data downloads - favorites, videos if any and treatments of user
                this.GetUserData();

                // Download product images, certificate pdfs, etc
                if (!downLoadStatus.IsZipDownloaded)
                {
                    AppSession.Instance.Platform.LogInfo("downloading Zip Images");
                    // The callback runs once the archive request returns, before its status is
                    // checked. Its +5 changes the same captured percentage, so the +5 after the
                    // await builds on it. On a fresh run the total goes 87, then 92, then 97.
                    var isZipExtracted = await this.DownLoadImages(() =>
                    {
                        AppSession.Instance.Platform.LogInfo("Zip file downloaded from server.");
                        downloadProgress.OnDownloadProgressChange(percentage = percentage + 5);
                    });
                    AppSession.Instance.Platform.LogInfo("Zip file extracted locally.");
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 5);
                    // Stores whether the archive was actually unpacked. A failed request leaves
                    // the flag false, so both this method and CheckForUpdates try again.
                    downLoadStatus.IsZipDownloaded = isZipExtracted;
                    this.SaveDownloadStatus(downLoadStatus);
                }
                else
                {
                    AppSession.Instance.Platform.LogInfo("Zip file already downloaded..");
                    // Skipping adds 8 instead of the 10 of a fresh download, which is what lets an
                    // all-skipped run with translations end at exactly 100.
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 8);
                }

                // Translations
                var translations = this.HttpClient.GetJson<List<Translation>>("/Translation/ByCountry");
                // Translations have no status flag and are fetched on every run. An empty or null
                // reply stores nothing and adds no points.
                if (translations != null && translations.Any())
                {
                    TranslationService.Instance.Add(translations);
                    AppSession.Instance.Platform.LogInfo("/Translation/ByCountry");
                    downloadProgress.OnDownloadProgressChange(percentage = percentage + 2);
                }

                // Reached only when nothing above threw. It opens the gate CheckForUpdates checks
                // even when some section flags stayed false after null or empty replies.
                downLoadStatus.IsAllDataDownloaded = true;
                downLoadStatus.LastUpdateCheckTime = DateTime.UtcNow;
                this.SaveDownloadStatus(downLoadStatus);

                return true;
            }
            catch (Exception ex)
            {
                // Errors are logged and shown through the platform, not reported through
                // IDownloadProgress as DownLoadContent does. Flags saved before the failure stay
                // saved, so a retry resumes after the last finished section.
                AppSession.Instance.Platform.LogError(ex);

                if (ex.GetHashCode() == 930152453)
                {
                    AppSession.Instance.Platform.ShowMessage(string.Empty + 930152453.ToString());
                }
                else
                {
                    AppSession.Instance.Platform.ShowMessage(ex.Message + "-" + message);
                }
                
                return false;
            }
        }

        /// <summary>
        /// Returns the first DownloadStatus row. When the table is empty it creates one with ID 1
        /// and every other field at its default. InsertOrReplace writes the row back even when it
        /// was just read, so the table holds a row afterwards. The local variable is filled inside
        /// the callback, so the method relies on Execute having run it before returning.
        /// </summary>
        public DownloadStatus GetDownloadStatus()
        {
            DownloadStatus downloadStatus = null;
            this.Execute(connection =>
            {
                downloadStatus = connection.Table<DownloadStatus>().FirstOrDefault();
                if (downloadStatus == null)
                {
                    downloadStatus = new DownloadStatus();
                    downloadStatus.ID = 1;
                }

                connection.InsertOrReplace(downloadStatus);
            });

            return downloadStatus;
        }

        /// <summary>
        /// Writes the whole object back. Callers read it with GetDownloadStatus, change flags and
        /// save it, so the object's ID decides which row is replaced.
        /// </summary>
        public void SaveDownloadStatus(DownloadStatus item)
        {
            this.Execute(connection =>
            {
                connection.InsertOrReplace(item);
            });
        }

        /// <summary>
        /// The first call creates and starts the loop, and later calls find the field set and do
        /// nothing. The loop never ends: each pass runs CheckForUpdates and then blocks its thread
        /// for DataSyncTimeIntervalInMinutes. With a 15-minute setting, passes start 15 minutes
        /// plus the previous pass's run time apart.
        /// </summary>
        public void StartDataSyncTask()
        {
            // Locking on the shared instance prevents two threads from both seeing null and
            // starting two loops.
            lock (instance)
            {
                if (this.backgroundDataUpdateTask == null)
                {
                    // Built with the Task constructor, so it does not run until Start is called
                    // below. CheckForUpdates swallows its own exceptions, which keeps the loop
                    // running after a failed pass.
                    this.backgroundDataUpdateTask = new Task(() =>
                    {
                        while (true)
                        {
                            CheckForUpdates();
                            Task.Delay(TimeSpan.FromMinutes(Config.EnvironmentSettings.DataSyncTimeIntervalInMinutes)).Wait();
                        }
                    });

                    this.backgroundDataUpdateTask.Start();
                }
            }
        }

        /// <summary>
        /// Runs one sync pass. It does nothing while offline or before a first full download has
        /// finished. Otherwise it asks each service for server changes, pushes local treatments and
        /// logged exceptions, records the check time and refreshes images when needed. Every
        /// exception is swallowed, so a failing step also skips the steps after it until the next
        /// pass.
        /// </summary>
        public void CheckForUpdates()
        {
            try
            {
                if (!AppSession.Instance.Platform.IsOnline())
                {
                    return;
                }

                var downloadStatus = this.GetDownloadStatus();
                bool isAllDataDownloaded = downloadStatus.IsAllDataDownloaded;
                if (!isAllDataDownloaded)
                {
                    return;
                }

                // The six results kept here feed the image-refresh test below. The later calls'
                // results, if any, are not kept.
                var isMasterDataUpdated = MasterService.Instance.CheckUpdates();
                var isProductsUpdated = ProductService.Instance.CheckForUpdates();
                var isPestPartnersUpdated = PestPartnerService.Instance.CheckForUpdates();
                var isSecureChoicesUpdated = SecureChoiceService.Instance.CheckForUpdates();
                var isTreatmentsUpdated = TreatmentService.Instance.CheckTreatmentUpdates();
                var issupportrequestupdted = SupportService.Instance.CheckSupportRequestFormtUpdates();
                // Local treatment changes and deletions are pushed only after the treatment update
                // check above has run.
                TreatmentService.Instance.SyncTreatments();
                TreatmentService.Instance.SyncDeleteTreatments();
                LogService.Instance.SyncExceptions();
                TranslationService.Instance.CheckForTranslationUpdates();
                VideosService.Instance.CheckUpdates();

                // update calculations
                ApplicationCalculationRateService.Instance.CheckForCalculationFormulaUpdates();
                ApplicationCalculationRateService.Instance.CheckForCalculationFieldUpdates();
                ApplicationCalculationRateService.Instance.CheckApplicationCalculationRateUpdates();

                // Saved before the image step, so the check time is recorded even if the image
                // download then throws.
                downloadStatus.LastUpdateCheckTime = DateTime.UtcNow;
                this.SaveDownloadStatus(downloadStatus);

                // Only these six results, or images not yet extracted, trigger an image refresh.
                // Translation, video and calculation updates never do.
                if (!downloadStatus.IsZipDownloaded || isProductsUpdated || isSecureChoicesUpdated || isMasterDataUpdated || isPestPartnersUpdated || isTreatmentsUpdated || issupportrequestupdted)
                {
                    // Blocks on the image download. IsZipDownloaded records whether the archive
                    // was unpacked, so a failure is retried on the next pass through the
                    // !IsZipDownloaded test.
                    downloadStatus.IsZipDownloaded = this.DownLoadImages().Result;
                    this.SaveDownloadStatus(downloadStatus);
                }
            }
            catch (Exception)
            {
                // ignore any other exceptions. Let it work until next sync
            }
        }

        /// <summary>
        /// Fetches the image archive into the OfflineFiles subfolder, unpacks it there and deletes
        /// the archive. The optional callback fires right after the request returns, whatever its
        /// status, and DownloadData uses it to advance progress. Exceptions from the request,
        /// extraction or delete are not caught here and reach the caller.
        /// </summary>
        private async Task<bool> DownLoadImages(Action action = null)
        {
            var localFilePath = string.Empty;
            var documentsFolderName = System.IO.Path.Combine(AppSession.Instance.Platform.PersonalFolder, "OfflineFiles");

            var response = await this.HttpClient.DownLoadFile("/Document/GetImages", documentsFolderName, "Images.zip");
            action?.Invoke();
            if (response != null && response.Item1 == System.Net.HttpStatusCode.OK)
            {
                localFilePath = response.Item2;
            }
            else
            {
                // Returns false without extracting when the response is null or not OK, so callers
                // can tell that nothing was extracted.
                return false;
            }

            // The archive is unpacked into the same folder that received it, and it is deleted
            // only after extraction returns.
            AppSession.Instance.Platform.ExtractZipFile(localFilePath, null, documentsFolderName);

            // Delete zip file
            AppSession.Instance.Platform.DeleteFile(localFilePath);
            return true;
        }

        /// <summary>
        /// For each table that holds file references, reads every row and passes each reference
        /// with a folder name to GetLocalPath. It then deletes all rows and inserts the changed
        /// list. Each table has its own Execute call and transaction, so tables committed before a
        /// failure keep their rewritten values.
        /// </summary>
        private void UpdateDocumentLocalPaths()
        {
            // Products
            this.Execute(database =>
            {
                database.BeginTransaction();
                var products = database.Table<Product>().ToList();
                foreach (var item in products)
                {
                    item.Image = this.GetLocalPath("productimages", item.Image);
                }

                // Delete-then-insert replaces every row with its changed copy inside the
                // transaction, and the row count stays the same because the full list is
                // reinserted.
                database.DeleteAll<Product>();
                database.InsertAll(products);
                database.Commit();
            });

            // Label
            this.Execute(database =>
            {
                database.BeginTransaction();
                var labels = database.Table<ProductLabel>().ToList();
                foreach (var item in labels)
                {
                    // Each label row has three document references, all mapped under the same
                    // labeldocuments folder.
                    item.CurrentEPAApproved = this.GetLocalPath("labeldocuments", item.CurrentEPAApproved);
                    item.PreviousEPAApproved = this.GetLocalPath("labeldocuments", item.PreviousEPAApproved);
                    item.SDS = this.GetLocalPath("labeldocuments", item.SDS);
                }

                database.DeleteAll<ProductLabel>();
                database.InsertAll(labels);
                database.Commit();
            });

            // Product Additional Documents
            this.Execute(database =>
            {
                database.BeginTransaction();
                var docs = database.Table<ProductAdditionalDocuments>().ToList();
                foreach (var item in docs)
                {
                    item.PDF = this.GetLocalPath("productadditionaldocuments", item.PDF);
                }

                database.DeleteAll<ProductAdditionalDocuments>();
                database.InsertAll(docs);
                database.Commit();
            });

            // Product Special Label Documents
            this.Execute(database =>
            {
                database.BeginTransaction();
                var specialLabels = database.Table<ProductSpecialLabel>().ToList();
                foreach (var item in specialLabels)
                {
                    item.DocumentUrl = this.GetLocalPath("speciallabeldocuments", item.DocumentUrl);
                }

                database.DeleteAll<ProductSpecialLabel>();
                database.InsertAll(specialLabels);
                database.Commit();
            });

            // Pests
            this.Execute(database =>
            {
                database.BeginTransaction();
                var pests = database.Table<Pest>().ToList();
                foreach (var item in pests)
                {
                    item.Image = this.GetLocalPath("pestimages", item.Image);
                }

                database.DeleteAll<Pest>();
                database.InsertAll(pests);
                database.Commit();
            });

            // Secure choices
            this.Execute(database =>
            {
                database.BeginTransaction();
                var scs = database.Table<SecureChoiceAssurance>().ToList();
                foreach (var item in scs)
                {
                    item.Image = this.GetLocalPath("securechoiceimages", item.Image);
                }

                database.DeleteAll<SecureChoiceAssurance>();
                database.InsertAll(scs);
                database.Commit();
            });

            this.Execute(database =>
            {
                database.BeginTransaction();
                var scfs = database.Table<SecureChoiceAssuranceDocument>().ToList();
                foreach (var item in scfs)
                {
                    item.URL = this.GetLocalPath("securechoicedocuments", item.URL);
                }

                database.DeleteAll<SecureChoiceAssuranceDocument>();
                database.InsertAll(scfs);
                database.Commit();
            });

            this.Execute(database =>
            {
                database.BeginTransaction();
                var scps = database.Table<SecureChoiceAssuranceProduct>().ToList();
                foreach (var item in scps)
                {
                    // Secure choice product images use the productimages folder and, below, secure
                    // choice pest images use pestimages, the same folders used for Product and
                    // Pest rows.
                    item.ProductImage = this.GetLocalPath("productimages", item.ProductImage);
                }

                database.DeleteAll<SecureChoiceAssuranceProduct>();
                database.InsertAll(scps);
                database.Commit();
            });

            this.Execute(database =>
            {
                database.BeginTransaction();
                var scpsPests = database.Table<SecureChoiceAssurancePest>().ToList();
                foreach (var item in scpsPests)
                {
                    item.PestImage = this.GetLocalPath("pestimages", item.PestImage);
                }

                database.DeleteAll<SecureChoiceAssurancePest>();
                database.InsertAll(scpsPests);
                database.Commit();
            });

            // PestPartner
            this.Execute(database =>
            {
                database.BeginTransaction();
                // Each of the three pest partner image tables gets its own folder name. The
                // variable name is reused because each callback is a separate scope.
                var ppsPestImage = database.Table<PestPartnerBannerImage>().ToList();
                foreach (var item in ppsPestImage)
                {
                    item.Image = this.GetLocalPath("ppbannerimage", item.Image);
                }

                database.DeleteAll<PestPartnerBannerImage>();
                database.InsertAll(ppsPestImage);
                database.Commit();
            });

            this.Execute(database =>
            {
                database.BeginTransaction();
                var ppsPestImage = database.Table<PestPartnerSectionImage>().ToList();
                foreach (var item in ppsPestImage)
                {
                    item.Image = this.GetLocalPath("ppsectionimage", item.Image);
                }

                database.DeleteAll<PestPartnerSectionImage>();
                database.InsertAll(ppsPestImage);
                database.Commit();
            });

            this.Execute(database =>
            {
                database.BeginTransaction();
                var ppsPestImage = database.Table<PestPartnerSummerPayImage>().ToList();
                foreach (var item in ppsPestImage)
                {
                    item.Image = this.GetLocalPath("ppsummerpayimage", item.Image);
                }

                database.DeleteAll<PestPartnerSummerPayImage>();
                database.InsertAll(ppsPestImage);
                database.Commit();
            });
        }

        /// <summary>
        /// Fetches and stores per-user videos, filters, favourites, treatments and support
        /// requests, in that order. Any exception is logged and stops the remaining fetches, giving
        /// a completed task with false; success gives true. Nothing here awaits, so the returned
        /// task is already complete when the method returns.
        /// </summary>
        private Task GetUserData()
        {
            try
            {
                var userVideos = this.HttpClient.GetJson<List<PPMVideo>>("/video/GetByUser");
                VideosService.Instance.AddUserVideos(userVideos);

                var filters = this.HttpClient.GetJson<List<Filter>>("/Account/GetFilters");
                FilterService.Instance.AddAllFilters(filters);

                var favourites = this.HttpClient.GetJson<List<Favourite>>("/Account/GetFavorites");
                ProductService.Instance.AddAllFavourites(favourites);

                var userTreatment = this.HttpClient.GetJson<TreatmentResponseModel>("/Treatment/GetTreatmentIdbyUserId");

                // Cleared once before the loop, so the per-id adds below rebuild treatment data
                // from the server's id list. If the id request above throws, this step is not
                // reached and the existing data stays.
                TreatmentService.Instance.DeleteTreatmentmethods();
                foreach (var id in userTreatment.TreatmentIds)
                {
                    // The returned task is not awaited. GetTreatmentsByTreatmentId has no await,
                    // so each report is fetched and stored before the loop moves on. Its errors
                    // are logged inside it without stopping the loop.
                    this.GetTreatmentsByTreatmentId(id);
                }

                var support = this.HttpClient.GetJson<List<SupportRequestForm>>("/Support/GetSupportRequestsByUserDetails");
                SupportService.Instance.AddAllSupports(support);
                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                LogService.Instance.LogException(ex);
            }

            return Task.FromResult(false);
        }

        /// <summary>
        /// Fetches one treatment report and stores it; for example, Id 42 requests treatmentId=42.
        /// Errors are logged and give false. With no await, the body finishes before the task is
        /// returned.
        /// </summary>
        public async Task<bool> GetTreatmentsByTreatmentId(int Id)
        {
            try
            {
                TreatmentReport treatmentReportresult;
                treatmentReportresult = this.HttpClient.GetJson<TreatmentReport>("Treatment/GetTreatmentsByTreatmentId?treatmentId=" + Id.ToString());
                TreatmentService.Instance.AddTreatmentsByTreatmentId(treatmentReportresult);
                return true; }
            catch (Exception ex)
            {
                LogService.Instance.LogException(ex);
            }
            return false;

        }

        /// <summary>
        /// Refreshes only the distributor list, outside the DownloadData flags. No exception
        /// handling here, so failures reach the caller.
        /// </summary>
        public void UpdateDistributorsAddress()
        {           
            var distributors = this.HttpClient.GetJson<List<Distributor>>("/Master/Distributors");
            MasterService.Instance.AddDistributors(distributors);
        }
    }
}
