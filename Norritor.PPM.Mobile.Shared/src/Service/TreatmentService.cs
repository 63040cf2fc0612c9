/*
 * Keeps a local SQLite copy of treatment reports and their child rows (about section, products,
 * user products, methods and images) and exchanges them with a server over HTTP. Local writes go
 * through SaveTreatment, which stores the report and rebuilds its child rows keyed by the report's
 * UniqueId. Reads put a report back together by matching each child's TreatmentUniqueId against
 * that key, mostly ignoring case. The sync methods push unsynced or soft-deleted reports and then
 * set IsSynced or purge local rows according to the server's reply, while CheckTreatmentUpdates
 * pulls server changes made since the newest local ModifiedOn. Every database access is wrapped in
 * UserExecute from the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Norritor.PPM.Mobile.Shared.Models;
using System.Threading.Tasks;
using System.IO;
using Newtonsoft.Json;

namespace Norritor.PPM.Mobile.Shared.Service
{
    /// <summary>
    /// Singleton: the constructor is private and the single instance is created when the type is
    /// first initialized, so callers reach it only through Instance.
    /// </summary>
    public class TreatmentService : BaseService
    {
        static TreatmentService instance = new TreatmentService();
        private TreatmentService()
        {

        }

        public static TreatmentService Instance
        {
            get { return TreatmentService.instance; }
        }
        #region Add
        /// <summary>
        /// Replaces the whole local treatment store with the given list. All six treatment tables
        /// are emptied first, so rows that are not in the list do not survive. Each report is then
        /// rebuilt through SaveTreatment.
        /// </summary>
        public void AddAllTreatments(List<TreatmentReport> treatments)
        {
            UserExecute(database =>
            {
                //Delete all the data related to treatment.
                database.Table<TreatmentReport>().Delete(x => true);
                database.Table<TreatmentProduct>().Delete(x => true);
                database.Table<TreatmentUserProduct>().Delete(x => true);
                database.Table<TreatmentMethod>().Delete(x => true);
                database.Table<TreatmentImage>().Delete(x => true);
                database.Table<TreatmentAbout>().Delete(x => true);



                // Every report is saved with IsSynced true, because it came from the server and
                // SyncTreatments must not post it back.
                foreach (var treatment in treatments)
                {
                    SaveTreatment(treatment, true);
                }
            });

        }
        /// <summary>
        /// Add Treatment to Local SQLite Table
        /// </summary>
        /// <param name="treatment">Treatments Model</param>
        /// <param name="IsSynced">From Server.</param>
        /// <returns>UDID</returns>
        public string SaveTreatment(TreatmentReport treatment, bool IsSynced = false)
        {

            var stringdta1 = JsonConvert.SerializeObject(treatment);
            // A null treatment writes nothing, only logs, and makes the method return null.
            if (treatment != null)
            {
                // Local edits call this with the default false, which leaves the report for
                // SyncTreatments to pick up. Server data passes true.
                treatment.IsSynced = (IsSynced == true) ? true : false;
                // The UniqueId is the key that links every child row to this report, so it must
                // exist before any child is written.
                if (string.IsNullOrEmpty(treatment.UniqueId))
                {
                    treatment.UniqueId = Guid.NewGuid().ToString();
                }
                UserExecute(dataBase =>
                {
                    // The report's link to its about row is copied here. If the about row has no
                    // id yet, the link is copied again after AddTreatmentAbout assigns one.
                    if (treatment.TreatmentAbout != null)
                    {
                        treatment.TreatmentAboutUniqueId = treatment.TreatmentAbout.UniqueId;
                        // With an existing id, AddTreatmentAbout deletes any row with that id,
                        // ignoring case, and inserts the object again. The same object is kept, so
                        // the link copied above stays valid.
                        if (!string.IsNullOrEmpty(treatment.TreatmentAbout.UniqueId))
                        {

                            treatment.TreatmentAbout.IsSynced = true;
                            AddTreatmentAbout(treatment.TreatmentAbout);
                        }
                        else
                        {
                            // AddTreatmentAbout sets IsSynced back to false and gives the row a
                            // new GUID when it has no id, so this true does not last for a new
                            // about row. The reassignment and the link copy after it pick up the
                            // new id.
                            treatment.TreatmentAbout.IsSynced = true;
                            treatment.TreatmentAbout = AddTreatmentAbout(treatment.TreatmentAbout);
                            treatment.TreatmentAboutUniqueId = treatment.TreatmentAbout.UniqueId;
                        }



                    }

                    // The report row is written first. Then every stored child row for this
                    // UniqueId is deleted and rebuilt from the lists on the object, so afterwards
                    // the tables hold exactly what was passed in. A null or empty list leaves that
                    // table with no rows for this report.
                    AddTreatment(treatment);
                    //TreatmentProduct
                    DeleteTreatmentProduct(treatment.UniqueId);
                    //Treatment Images
                    DeleteTreatmentImage(treatment.UniqueId);

                    //Tratment USer PRoducts
                    DeleteTreatmentUserProduct(treatment.UniqueId);

                    //Treatment Methods
                    DeleteTreatmentMethod(treatment.UniqueId);

                    // Each child is stamped with the report's UniqueId before it is inserted. The
                    // read methods find children only through this field.
                    if (treatment.TreatmentProducts != null && treatment.TreatmentProducts.Count > 0)
                    {
                        foreach (TreatmentProduct product in treatment.TreatmentProducts)
                        {
                            product.TreatmentUniqueId = treatment.UniqueId;
                            AddTreatmentProduct(product);
                        }

                    }
                    if (treatment.TreatmentImages != null && treatment.TreatmentImages.Count > 0)
                    {
                        foreach (var image in treatment.TreatmentImages)
                        {
                            // An image without its own id gets a GUID. DeleteImage and ImageUpload
                            // find a single image row by this id.
                            if (string.IsNullOrEmpty(image.TreatmentImageUniqueId))
                            {
                                image.TreatmentImageUniqueId = Guid.NewGuid().ToString();
                            }
                            image.TreatmentUniqueId = treatment.UniqueId;
                            AddTreatmentImages(image);
                        }
                    }
                    if (treatment.TreatmentUserProducts != null && treatment.TreatmentUserProducts.Count > 0)
                    {
                        foreach (TreatmentUserProduct userProduct in treatment.TreatmentUserProducts)
                        {
                            userProduct.TreatmentUniqueId = treatment.UniqueId;
                            AddTreatmentUserProduct(userProduct);
                        }
                    }
                    if (treatment.TreatmentMethods != null && treatment.TreatmentMethods.Count > 0)
                    {
                        foreach (TreatmentMethod method in treatment.TreatmentMethods)
                        {
                            method.TreatmentUniqueId = treatment.UniqueId;
                            AddTreatmentMethod(method);
                        }
                    }
                });
            }
            else
            {
                AppSession.Instance.Platform.LogInfo("treatment data null.");
            }

            // Returns the report's key, including a newly generated one. Returns null when no
            // treatment was given.
            return treatment?.UniqueId;
        }
        /// <summary>
        /// Stores an about row and returns the same object. A row with no id is treated as new: it
        /// is marked unsynced and given a GUID. A row with an id first has every stored row with
        /// that id removed, ignoring case, so a copy whose id differs only in case does not remain
        /// beside it. Any exception is swallowed and the object is returned unchanged.
        /// </summary>
        public TreatmentAbout AddTreatmentAbout(TreatmentAbout treatmentAbout)
        {
            try
            {
                UserExecute(database =>
                {

                    if (string.IsNullOrEmpty(treatmentAbout.UniqueId))
                    {
                        treatmentAbout.IsSynced = false;
                        treatmentAbout.UniqueId = Guid.NewGuid().ToString();
                    }
                    else
                    {
                        database.Table<TreatmentAbout>().Delete(x => x.UniqueId.ToLower() == treatmentAbout.UniqueId.ToLower());
                    }
                    database.InsertOrReplace(treatmentAbout);
                });
                return treatmentAbout;

            }
            catch (Exception e)
            {
                return treatmentAbout;
            }
        }

        /// <summary>
        /// This method and the four that follow it upsert one row by its table's primary key. None
        /// of them touches the row's children or sets any flags.
        /// </summary>
        public void AddTreatmentImages(TreatmentImage treatmentImages)
        {
            UserExecute(database =>
            {
                database.InsertOrReplace(treatmentImages);
            });
        }
        public void AddTreatment(TreatmentReport treatment)
        {
            UserExecute(database =>
            {

                database.InsertOrReplace(treatment);
            });
        }
        public void AddTreatmentProduct(TreatmentProduct product)
        {
            UserExecute(database =>
            {
                database.InsertOrReplace(product);
            });

        }

        public void AddTreatmentUserProduct(TreatmentUserProduct treatmentUserProduct)
        {
            UserExecute(database =>
            {
                database.InsertOrReplace(treatmentUserProduct);
            });
        }
        public void AddTreatmentMethod(TreatmentMethod treatmentMethod)
        {

            UserExecute(database =>
            {
                database.InsertOrReplace(treatmentMethod);
            });
        }
        #endregion

        /// <summary>
        /// Returns all reports not flagged IsDeleted, each with its children attached. For every
        /// report, each child table is read whole into memory and filtered in LINQ, ignoring case,
        /// so the cost grows with the number of reports times the table sizes. Soft-deleted
        /// children are left out.
        /// </summary>
        public List<TreatmentReport> GetTreatmentReports()
        {
            var reports = new List<TreatmentReport>();
            UserExecute(database =>
            {

                reports = database.Table<TreatmentReport>().Where(x => x.IsDeleted != true).ToList();
                foreach (var report in reports)
                {
                    // When TreatmentAboutUniqueId is null, the ?. operator yields null, no row
                    // matches, and TreatmentAbout becomes null.
                    report.TreatmentAbout = database.Table<TreatmentAbout>().ToList().Where(x => x.UniqueId.ToLower() == report.TreatmentAboutUniqueId?.ToLower() && x.IsDeleted==false).FirstOrDefault();
                    report.TreatmentProducts = database.Table<TreatmentProduct>().ToList().Where(x => x.TreatmentUniqueId.ToLower() == report.UniqueId.ToLower() && x.IsDeleted == false).ToList();
                    report.TreatmentImages = database.Table<TreatmentImage>().ToList().Where(x => x.TreatmentUniqueId.ToLower() == report.UniqueId.ToLower() && x.IsDeleted == false).ToList();
                    report.TreatmentUserProducts = database.Table<TreatmentUserProduct>().ToList().Where(x => x.TreatmentUniqueId.ToLower() == report.UniqueId.ToLower() && x.IsDeleted == false).ToList();
                    report.TreatmentMethods = database.Table<TreatmentMethod>().ToList().Where(x => x.TreatmentUniqueId.ToLower() == report.UniqueId.ToLower() && x.IsDeleted == false).ToList();
                }
            });
            return reports;
        }

        /// <summary>
        /// Finds a report by its UniqueId, matching case exactly, and returns null when no row
        /// matches because the placeholder object is overwritten. Unlike GetTreatmentReports, it
        /// returns soft-deleted reports too. Only the user products are filtered by IsDeleted.
        /// </summary>
        public TreatmentReport GetTreatmentById(string id)
        {
            TreatmentReport result = new TreatmentReport();

            UserExecute(database =>
            {
                result = database.Table<TreatmentReport>().Where(x => x.UniqueId == id).ToList().FirstOrDefault();
                if (result != null)
                {
                    result.TreatmentAbout = database.Table<TreatmentAbout>().ToList().Where(x => x.UniqueId.ToLower() == result.TreatmentAboutUniqueId?.ToLower()).FirstOrDefault();
                    result.TreatmentProducts = database.Table<TreatmentProduct>().ToList().Where(x => x.TreatmentUniqueId.ToLower() == result.UniqueId.ToLower()).ToList();
                    result.TreatmentImages = database.Table<TreatmentImage>().ToList().Where(x => x.TreatmentUniqueId.ToLower() == result.UniqueId.ToLower()).ToList();
                    result.TreatmentUserProducts = database.Table<TreatmentUserProduct>().ToList().Where(x => x.TreatmentUniqueId.ToLower() == result.UniqueId.ToLower() && x.IsDeleted == false).ToList();
                    result.TreatmentMethods = database.Table<TreatmentMethod>().ToList().Where(x => x.TreatmentUniqueId.ToLower() == result.UniqueId.ToLower()).ToList();
                }


            });
            return result;

        }
        /// <summary>
        /// Runs on a thread-pool thread. It reads every report whose IsSynced is not true, attaches
        /// all of its children including soft-deleted ones, and posts the reports one at a time.
        /// When the server accepts a report, its image files and about logo are uploaded and the
        /// server's copy is stored locally. The method returns true once the loop ends.
        /// </summary>
        public async Task<bool> SyncTreatments()
        {
            await Task.Run(() => {


                // These holders are declared once outside the loop and reassigned for each report
                // inside it.
                List<TreatmentProduct> lstproducts = new List<TreatmentProduct>();
                TreatmentAbout trtAbout = new TreatmentAbout();
                List<TreatmentImage> lstTreatmentImage = new List<TreatmentImage>();
                List<TreatmentUserProduct> lstTreatmentUserProduct = new List<TreatmentUserProduct>();
                List<TreatmentMethod> lstTreatmentMethods = new List<TreatmentMethod>();
                List<TreatmentReport> treatmentReports = new List<TreatmentReport>();


                UserExecute(dataBase =>
                {
                    treatmentReports = dataBase.Table<TreatmentReport>().Where(x => x.IsSynced != true).ToList();
                });

                foreach (var treatmentReport in treatmentReports)
                {
                    if (treatmentReport != null)
                    {
                        UserExecute(database =>
                        {

                            // This about lookup matches case exactly, while the child lookups
                            // below ignore case.
                            trtAbout = database.Table<TreatmentAbout>().ToList().Where(x => x.UniqueId == treatmentReport.TreatmentAboutUniqueId).FirstOrDefault();
                            lstproducts = database.Table<TreatmentProduct>().ToList().Where(x => x.TreatmentUniqueId.ToLower() == treatmentReport.UniqueId.ToLower()).ToList();
                            lstTreatmentImage = database.Table<TreatmentImage>().ToList().Where(x => x.TreatmentUniqueId.ToLower() == treatmentReport.UniqueId.ToLower()).ToList();
                            lstTreatmentUserProduct = database.Table<TreatmentUserProduct>().ToList().Where(x => x.TreatmentUniqueId.ToLower() == treatmentReport.UniqueId.ToLower()).ToList();
                            lstTreatmentMethods = database.Table<TreatmentMethod>().ToList().Where(x => x.TreatmentUniqueId.ToLower() == treatmentReport.UniqueId.ToLower()).ToList();
                        });
                    }

                    treatmentReport.TreatmentAbout = trtAbout;
                    treatmentReport.TreatmentProducts = lstproducts;
                    treatmentReport.TreatmentUserProducts = lstTreatmentUserProduct;
                    treatmentReport.TreatmentImages = lstTreatmentImage;
                    treatmentReport.TreatmentMethods = lstTreatmentMethods;
                }
                var json = JsonConvert.SerializeObject(treatmentReports);
                foreach (var treatment in treatmentReports)
                {
                    string json1 = JsonConvert.SerializeObject(treatment);
                    var result = HttpClient.PostJson<TreatmentReport, TreatmentReport>("/Treatment/SyncTreatmentReport", treatment);
                    // An Id above zero means the server accepted the report and assigned its own
                    // id. Any other reply leaves the local row unsynced, so it is posted again on
                    // the next run.
                    if (result.Id > 0)
                    {
                        List<TreatmentImage> treatmentImages = new List<TreatmentImage>();
                        TreatmentAbout trtAboutImage = new TreatmentAbout();
                        UserExecute(database =>
                        {
                            // The images are looked up by the UniqueId from the server's reply,
                            // and only rows with a non-empty Image path are kept. ImageUpload
                            // re-reads each row.
                            treatmentImages = database.Table<TreatmentImage>().ToList().Where(x => x.TreatmentUniqueId.ToLower() == result.UniqueId.ToLower() && x.Image != string.Empty).ToList();
                        });
                        bool isImageUploaded = true;
                        foreach (var img in treatmentImages)
                        {
                            // Uploads run one at a time and block this worker thread; a failed
                            // upload leaves the report unsynced below, so the next run sends the
                            // image again.
                            if (!ImageUpload(img).Result)
                            {
                                isImageUploaded = false;
                            }
                        }
                        // The reply's about id is copied to the report link before the reply is
                        // stored. Its logo is uploaded only when the stored row has a non-empty
                        // Logo.
                        if (result.TreatmentAbout != null)
                        {
                            result.TreatmentAboutUniqueId = result.TreatmentAbout.UniqueId;
                            UserExecute(database =>
                            {
                                trtAboutImage = database.Table<TreatmentAbout>().Where(x => x.UniqueId == result.TreatmentAbout.UniqueId && x.Logo != string.Empty).FirstOrDefault();
                            });
                            if (trtAboutImage != null && !AboutImageUpload(trtAboutImage).Result)
                            {
                                isImageUploaded = false;
                            }
                        }
                        // The report counts as synced only if every upload succeeded.
                        // UpdateTreatment replaces the local row with the server's copy, so a
                        // false here keeps the report in the next SyncTreatments pass.
                        result.IsSynced = isImageUploaded;
                        UpdateTreatment(result);
                    }
                    Task.Delay(5000);

                }


            });
            return true;

        }


        /// <summary>
        /// Deleting by UniqueId, ignoring case, before InsertOrReplace leaves one row per report,
        /// even when the incoming object's primary key differs from the key of the stored row.
        /// </summary>
        public void UpdateTreatment(TreatmentReport treatment)
        {
            UserExecute(database =>
            {
                database.Table<TreatmentReport>().Delete(x => x.UniqueId.ToLower() == treatment.UniqueId.ToLower());
                database.InsertOrReplace(treatment);
            });
        }
        /// <summary>
        /// Fetches all of the user's reports from the server, rebuilds the local store from them
        /// through AddAllTreatments, and returns the fetched list.
        /// </summary>
        public List<TreatmentReport> GetTreatmentsByUser()
        {

            var treatmentReports = HttpClient.GetJson<List<TreatmentReport>>("/Treatment/GetByUser");
            Instance.AddAllTreatments(treatmentReports);
            return treatmentReports;
        }

        #region Delete

        /// <summary>
        /// Each of these helpers removes the child rows of one report, matching the report's
        /// UniqueId and ignoring case.
        /// </summary>
        private void DeleteTreatmentProduct(string uniqueId)
        {
            UserExecute(database =>
            {
                database.Table<TreatmentProduct>().Delete(x => x.TreatmentUniqueId.ToLower() == uniqueId.ToLower());
            });
        }
        private void DeleteTreatmentUserProduct(string uniqueId)
        {
            UserExecute(database =>
            {
                database.Table<TreatmentUserProduct>().Delete(x => x.TreatmentUniqueId.ToLower() == uniqueId.ToLower());
            });
        }
        public void DeleteTreatmentMethod(string uniqueId)
        {
            UserExecute(database =>
            {
                database.Table<TreatmentMethod>().Delete(x => x.TreatmentUniqueId.ToLower() == uniqueId.ToLower());
            });
        }
        private void DeleteTreatmentImage(string uniqueId)
        {
            UserExecute(database =>
            {
                database.Table<TreatmentImage>().Delete(x => x.TreatmentUniqueId.ToLower() == uniqueId.ToLower());
            });
        }

        /// <summary>
        /// Permanently removes one image by its own id, then returns the parent report reloaded
        /// through GetTreatmentById. That result is null if the parent no longer exists.
        /// </summary>
        public TreatmentReport DeleteImage(TreatmentImage treatmentImage)
        {
            UserExecute(database =>
            {
                database.Table<TreatmentImage>().Delete(x => x.TreatmentImageUniqueId.ToLower() == treatmentImage.TreatmentImageUniqueId.ToLower());
            });
            return GetTreatmentById(treatmentImage.TreatmentUniqueId);
        }

        /// <summary>
        /// Removes an about row by its own UniqueId, ignoring case. SyncDeleteTreatments uses it
        /// once the server confirms a deletion.
        /// </summary>
        private void DeleteTreatmentAbout(string uniqueId)
        {
            UserExecute(database =>
            {
                database.Table<TreatmentAbout>().Delete(x => x.UniqueId.ToLower() == uniqueId.ToLower());
            });
        }

        /// <summary>
        /// Re-reads the image row and skips rows with an empty path. When no row is found, or the
        /// path contains "http" and so already points at the server, it returns true without
        /// uploading. Otherwise the platform reads the local file and uploads it under the image id
        /// plus the file's extension, for example id "abc" with path ".../p.jpg" gives "abc.jpg".
        /// The server's returned row then replaces the local one.
        /// </summary>
        internal async Task<bool> ImageUpload(TreatmentImage treatmentImage)
        {
            try
            {
                UserExecute(database =>
                {
                    treatmentImage = database.Table<TreatmentImage>().Where(x => x.TreatmentImageUniqueId == treatmentImage.TreatmentImageUniqueId
                    && x.Image != string.Empty).FirstOrDefault();

                });
                if (treatmentImage != null && !treatmentImage.Image.Contains("http") && !treatmentImage.Image.Contains("https"))
                {
                    var fileExtention = Path.GetExtension(treatmentImage.Image);
                    var resultImage = await HttpClient.UploadFile<TreatmentImage, TreatmentImage>("/Treatment/ImageUpload", new[] { treatmentImage.TreatmentImageUniqueId + fileExtention }, new[] { AppSession.Instance.Platform.ReadFile(treatmentImage.Image) }, treatmentImage);

                    // A null reply returns false, and so does any exception. Either one makes
                    // SyncTreatments leave the report unsynced.
                    if (resultImage != null)
                    {
                        UserExecute(database =>
                        {
                            database.InsertOrReplace(resultImage);
                        });
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                }
                else
                {
                    return true;
                }

            }
            catch(Exception e)
            {
                return false;
            }
        }
        /// <summary>
        /// Works the same way as ImageUpload, but for the about row's Logo, which is uploaded under
        /// the about id plus its extension. The returned row is marked synced before it is stored,
        /// so it is not sent again.
        /// </summary>
        internal async Task<bool> AboutImageUpload(TreatmentAbout treatmentAbout)
        {
            try
            {
                UserExecute(database =>
                {
                    treatmentAbout = database.Table<TreatmentAbout>().Where(x => x.UniqueId == treatmentAbout.UniqueId
                    && x.Logo != string.Empty).FirstOrDefault();

                });
                if (treatmentAbout != null && !treatmentAbout.Logo.Contains("http") && !treatmentAbout.Logo.Contains("https"))
                {
                    var fileExtention = Path.GetExtension(treatmentAbout.Logo);
                    var resultImage = await HttpClient.UploadFile<TreatmentAbout, TreatmentAbout>("/Treatment/AboutImageUpload", new[] { treatmentAbout.UniqueId + fileExtention }, new[] { AppSession.Instance.Platform.ReadFile(treatmentAbout.Logo) }, treatmentAbout);

                    if (resultImage != null)
                    {
                        resultImage.IsSynced = true;
                        UserExecute(database =>
                        {
                            database.InsertOrReplace(resultImage);
                        });
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                }
                else
                {
                    return true;
                }

            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Soft delete: sets IsDeleted on the report, its about row and every child, and rewrites
        /// each one through the Add methods. The rows stay in place until SyncDeleteTreatments gets
        /// confirmation from the server. A blank id changes nothing. The given id is returned
        /// either way.
        /// </summary>
        public string DeleteTreatment(string uniqueId)
        {
            if (!String.IsNullOrWhiteSpace(uniqueId))
            {
                UserExecute(database =>
                {
                    // The report is matched by exact case, while the children below are matched
                    // ignoring case.
                    var result = database.Table<TreatmentReport>().Where(x => x.UniqueId == uniqueId).FirstOrDefault();
                    if (result != null)
                    {
                        result.IsDeleted = true;
                        AddTreatment(result);
                        result.TreatmentAbout = database.Table<TreatmentAbout>().ToList().Where(x => x.UniqueId.ToLower() == result.TreatmentAboutUniqueId?.ToLower()).FirstOrDefault();
                        if (result.TreatmentAbout != null)
                        {
                            result.TreatmentAbout.IsDeleted = true;
                            // The about row already has an id, so AddTreatmentAbout deletes the
                            // stored row and reinserts it, keeping the IsDeleted flag set above.
                            AddTreatmentAbout(result.TreatmentAbout);
                        }
                        result.TreatmentProducts = database.Table<TreatmentProduct>().ToList().Where(x => x.TreatmentUniqueId.ToLower() == result.UniqueId.ToLower()).ToList();
                        foreach (var product in result.TreatmentProducts)
                        {
                            product.IsDeleted = true;
                            AddTreatmentProduct(product);

                        }
                        result.TreatmentImages = database.Table<TreatmentImage>().ToList().Where(x => x.TreatmentUniqueId.ToLower() == result.UniqueId.ToLower()).ToList();
                        foreach (var image in result.TreatmentImages)
                        {
                            image.IsDeleted = true;
                            AddTreatmentImages(image);

                        }
                        result.TreatmentUserProducts = database.Table<TreatmentUserProduct>().ToList().Where(x => x.TreatmentUniqueId.ToLower() == result.UniqueId.ToLower()).ToList();
                        foreach (var userProduct in result.TreatmentUserProducts)
                        {
                            userProduct.IsDeleted = true;
                            AddTreatmentUserProduct(userProduct);

                        }
                        result.TreatmentMethods = database.Table<TreatmentMethod>().ToList().Where(x => x.TreatmentUniqueId.ToLower() == result.UniqueId.ToLower()).ToList();
                        foreach (var treatmentMethod in result.TreatmentMethods)
                        {
                            treatmentMethod.IsDeleted = true;
                            AddTreatmentMethod(treatmentMethod);

                        }
                    }
                });


            }

            return uniqueId;
        }

        #endregion
        /// <summary>
        /// Runs on a thread-pool thread. In each pass, every report flagged IsDeleted gets its
        /// children attached, and the whole list is posted in a single request. For each reply item
        /// with a UniqueId, the report, its children and its about row are removed from the local
        /// tables for good. The method returns true once the loop ends.
        /// </summary>
        public async Task<bool> SyncDeleteTreatments()
        {
            await Task.Run(() =>
            {
                List<TreatmentProduct> lstproducts = new List<TreatmentProduct>();
                TreatmentAbout trtAbout = new TreatmentAbout();
                List<TreatmentImage> lstTreatmentImage = new List<TreatmentImage>();
                List<TreatmentUserProduct> lstTreatmentUserProduct = new List<TreatmentUserProduct>();
                List<TreatmentMethod> lstTreatmentMethods = new List<TreatmentMethod>();
                // Each pass re-reads all rows flagged IsDeleted and posts them again, until none is
                // left or the server confirms none of them.
                while (true)
                {
                    List<TreatmentReport> treatmentReports = new List<TreatmentReport>();
                    UserExecute(database =>
                    {
                        treatmentReports = database.Table<TreatmentReport>().Where(x => x.IsDeleted == true).ToList();
                    });
                    if (treatmentReports.Count == 0)
                    {
                        break;
                    }
                    bool purged = false;
                    foreach (var report in treatmentReports)
                    {

                        if (report == null)
                        {
                            break;
                        }
                        UserExecute(database =>
                        {
                            // The about row is matched by exact case here, while the child lists
                            // below ignore case.
                            trtAbout = database.Table<TreatmentAbout>().Where(x => x.UniqueId == report.TreatmentAboutUniqueId).FirstOrDefault();
                            lstproducts = database.Table<TreatmentProduct>().ToList().Where(x => x.TreatmentUniqueId.ToLower() == report.UniqueId.ToLower()).ToList();
                            lstTreatmentImage = database.Table<TreatmentImage>().ToList().Where(x => x.TreatmentUniqueId.ToLower() == report.UniqueId.ToLower()).ToList();
                            lstTreatmentUserProduct = database.Table<TreatmentUserProduct>().ToList().Where(x => x.TreatmentUniqueId.ToLower() == report.UniqueId.ToLower()).ToList();
                            lstTreatmentMethods = database.Table<TreatmentMethod>().ToList().Where(x => x.TreatmentUniqueId.ToLower() == report.UniqueId.ToLower()).ToList();
                        });


                        report.TreatmentAbout = trtAbout;
                        report.TreatmentProducts = lstproducts;
                        report.TreatmentUserProducts = lstTreatmentUserProduct;
                        report.TreatmentImages = lstTreatmentImage;
                        report.TreatmentMethods = lstTreatmentMethods;

                    }
                    string json = JsonConvert.SerializeObject(treatmentReports);
                    foreach (var result in HttpClient.PostJson<List<TreatmentReport>, List<TreatmentReport>>("/Treatment/SyncDeleteTreatmentReport", treatmentReports))
                    {
                        if (!String.IsNullOrWhiteSpace(result.UniqueId))
                        {
                            DeleteTreatmentProduct(result.UniqueId);
                            DeleteTreatmentImage(result.UniqueId);
                            DeleteTreatmentUserProduct(result.UniqueId);
                            DeleteTreatmentMethod(result.UniqueId);
                            DeleteTreatmentAbout(result.TreatmentAbout.UniqueId);
                            UserExecute(database =>
                            {
                                database.Table<TreatmentReport>().Delete(x => x.UniqueId.ToLower() == result.UniqueId.ToLower());
                            });
                            purged = true;
                        }
                    }
                    // Without this exit, a reply that confirms nothing would make the same rows be
                    // re-read and posted forever.
                    if (!purged)
                    {
                        break;
                    }
                }

            });
            return true;

        }



        /// <summary>
        /// Asks the server for changes since the newest local ModifiedOn. The reply lists the ids
        /// still active. Local reports whose Id is missing from that list are removed, and each
        /// changed report is replaced. Returns true only if the server returned at least one
        /// changed report.
        /// </summary>
        public bool CheckTreatmentUpdates()
        {
            bool isupdated = false;
            DateTime lastUpdateDateTime = DateTime.MinValue;
            UserExecute(connection =>
            {
                // Any guards against an empty table, which then gives DateTime.MinValue, so the
                // server returns all changes.
                lastUpdateDateTime = connection.Table<TreatmentReport>().Any() ? connection.Table<TreatmentReport>().Max(x => x.ModifiedOn) : DateTime.MinValue;
            });
            // Date is formatted with the invariant culture's month abbreviation, e.g. 05-Mar-2021
            // 14:30:00; the server has to parse the same format.
            var response = HttpClient.GetJson<DataResponseModel<int, List<TreatmentReport>>>("/Treatment/GetTreatmentUpdates?lastUpdate=" + lastUpdateDateTime.ToString("dd-MMM-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
            if (response != null)
            {
                List<int> curentTreatmentIds = new List<int>();
                UserExecute(database =>
                {
                    curentTreatmentIds = database.Table<TreatmentReport>().ToList().Select(x => x.Id).ToList();
                });
                // Example: local Ids {0, 5, 7} and active {5} give {0, 7}. Id 0, a report not yet
                // assigned one by the server, is skipped below, and 7 is removed.
                var deletedTreatmentIds = curentTreatmentIds.Except(response.ActiveEntities).ToList();
                foreach (var deletedTreatmentId in deletedTreatmentIds)
                {
                    if (deletedTreatmentId > 0)
                    {
                        Delete(deletedTreatmentId);
                    }
                }

                if (response.Result != null && response.Result.Count > 0)
                {
                    foreach (var item in response.Result)
                    {
                        // The old copy is removed first because AddTreatmentReports only upserts.
                        // Without this, children dropped on the server would stay behind locally.
                        Delete(item.Id);
                        AddTreatmentReports(item);
                        isupdated = true;
                    }
                }

            }
            return isupdated;
        }
        /// <summary>
        /// Permanently removes the report with this server Id, together with its children, which
        /// are matched by exact case on its UniqueId, and its about row. An id of zero or below, or
        /// an Id with no row, changes nothing.
        /// </summary>
        internal void Delete(int treatmentId)
        {
            UserExecute(database =>
            {
                if (treatmentId > 0)
                {
                    var treatment = database.Table<TreatmentReport>().Where(x => x.Id == treatmentId).FirstOrDefault();
                    if (treatment != null)
                    {
                        database.Table<TreatmentImage>().Delete(x => x.TreatmentUniqueId == treatment.UniqueId);
                        database.Table<TreatmentMethod>().Delete(x => x.TreatmentUniqueId == treatment.UniqueId);
                        database.Table<TreatmentProduct>().Delete(x => x.TreatmentUniqueId == treatment.UniqueId);
                        database.Table<TreatmentUserProduct>().Delete(x => x.TreatmentUniqueId == treatment.UniqueId);

                        database.Table<TreatmentReport>().Delete(x => x.Id == treatment.Id);
                        database.Table<TreatmentAbout>().Delete(x => x.UniqueId == treatment.TreatmentAboutUniqueId);

                    }
                }
            });

        }

        /// <summary>
        /// Upserts a report from the server without first clearing its existing children. The about
        /// row is written first so its UniqueId can be copied into the report's link. Images
        /// flagged deleted are skipped, and the other child rows are written as they are.
        /// TreatmentAbout and all four child lists must be non-null, or the write throws.
        /// </summary>
        public void AddTreatmentReports(TreatmentReport treatment)
        {
            UserExecute(database =>
            {

                database.InsertOrReplace(treatment.TreatmentAbout);
                treatment.TreatmentAboutUniqueId = treatment.TreatmentAbout.UniqueId;
                database.InsertOrReplace(treatment);
                foreach (var image in treatment.TreatmentImages)
                {
                    if (!image.IsDeleted) database.InsertOrReplace(image);
                }
                foreach (var method in treatment.TreatmentMethods)
                {
                    database.InsertOrReplace(method);
                }
                foreach (var product in treatment.TreatmentProducts)
                {
                    database.InsertOrReplace(product);
                }
                foreach (var userProduct in treatment.TreatmentUserProducts)
                {
                    database.InsertOrReplace(userProduct);
                }


            });
        }
        /// <summary>
        /// Asks the server whether the report with this UniqueId is flagged deleted. Returns false
        /// for a blank id or when the server returns no report.
        /// </summary>
        public bool GetTreatmentIsDeletedOrNot(string UniqueId)
        {
            if (string.IsNullOrWhiteSpace(UniqueId))
            {
                return false;
            }
            TreatmentReport treatment = new TreatmentReport();

            treatment = HttpClient.GetJson<TreatmentReport>("/Treatment/GetTreatmentByUniqueID?UniqueId=" + UniqueId);
            return treatment != null ? (treatment.IsDeleted ? true : false) : false;
        }


        /// <summary>
        /// Saves a report received from the server as already synced. SaveTreatment does the
        /// writing and makes its own UserExecute calls inside the outer one.
        /// </summary>
        public void AddTreatmentsByTreatmentId(TreatmentReport treatment)
        {

            UserExecute(database =>
            {

                SaveTreatment(treatment, true);

            });
        }

        /// <summary>
        /// Empties all six treatment tables, which is the same first step AddAllTreatments takes
        /// before it reloads them.
        /// </summary>
        public void DeleteTreatmentmethods()
        {
            UserExecute(database =>
            {
                //Delete all the data related to treatment.
                database.Table<TreatmentReport>().Delete(x => true);
                database.Table<TreatmentProduct>().Delete(x => true);
                database.Table<TreatmentUserProduct>().Delete(x => true);
                database.Table<TreatmentMethod>().Delete(x => true);
                database.Table<TreatmentImage>().Delete(x => true);
                database.Table<TreatmentAbout>().Delete(x => true);

            });
        }
    }
}
