/*
 * Keeps pest partner programme content in a local SQLite database and reads it back to match the
 * user's country and language preference. CheckForUpdates asks the server for changes made since
 * the newest local ModifiedOn. It deletes programmes the server no longer lists as active, then
 * replaces each returned programme by calling Delete on its id and inserting its object graph
 * again with AddPestPartner. Add instead clears every table and inserts a whole list in one
 * transaction. The readers load a programme row and then attach child rows by id. All database
 * work goes through BaseService.Execute, and the private constructor makes Instance the only way
 * to reach the service.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Norritor.PPM.Mobile.Shared.Models;

namespace Norritor.PPM.Mobile.Shared.Service
{
    public class PestPartnerService : BaseService
    {
        /// <summary>
        /// Created once when the type is initialised; the private constructor below stops any other
        /// instance from being made.
        /// </summary>
        static PestPartnerService instance = new PestPartnerService();
        private PestPartnerService()
        {
        }
        public static PestPartnerService Instance {
            get {
                return instance;
            }
        }

        /// <summary>
        /// Returns null when the user has no country preference. If the user's language is the
        /// country's default language, a row with a null LanguageId also matches; otherwise only an
        /// exact language match counts. For example, with default language 1 and user language 1, a
        /// row with LanguageId 1 or null is taken; with user language 2, only a LanguageId 2 row is
        /// taken and null rows are skipped.
        /// </summary>
        public PestPartner Get()
        {
            PestPartner result = null;
            var currentLanguageId = CountryService.Instance.GetUserPreference()?.LanguageId;
            var countryId = CountryService.Instance.GetUserPreference()?.CountryId;
            if (countryId == null)
                return null;
            // The country's own language decides whether programmes with no language set may stand
            // in for the user's language.
            var defaultLanguageId = CountryService.Instance.GetById(countryId.Value).LanguageId;
            Execute((connection) =>
            {
                if (defaultLanguageId == currentLanguageId)
                {
                    // No ordering is applied, so when several rows match, the one returned is
                    // whichever the query yields first.
                    result = connection.Table<PestPartner>().Where(x => x.LanguageId == currentLanguageId || x.LanguageId == null).FirstOrDefault();
                    if (result != null)
                    {
                        result.Rebates = connection.Table<PestPartnerRebet>().Where(x => x.PestPartnerId == result.Id).ToList();
                        // Videos are read into memory first and then sorted by SortOrder, highest
                        // first.
                        result.PestPartnerVideos = connection.Table<PestPartnerVideo>().Where(x => x.PestPartnerId == result.Id).ToList().OrderByDescending(x => x.SortOrder).ToList();
                    }
                }
                else
                {
                    // In a non-default language, a programme with no language set is not offered
                    // as a fallback.
                    result = connection.Table<PestPartner>().Where(x => x.LanguageId == currentLanguageId).FirstOrDefault();
                    if (result != null)
                    {
                        result.Rebates = connection.Table<PestPartnerRebet>().Where(x => x.PestPartnerId == result.Id).ToList();
                        result.PestPartnerVideos = connection.Table<PestPartnerVideo>().Where(x => x.PestPartnerId == result.Id).ToList().OrderByDescending(x => x.SortOrder).ToList();
                    }
                }
            });
            return result;
        }

        public List<PestPartnerRebetCategory> GetPestPartnerRebetCategoriesByRebetId(int rebateId)
        {
            var result = new List<PestPartnerRebetCategory>();
            Execute((connection) =>
            {
                // Lists the categories whose PestPartnerRebateId equals the given rebate id.
                result = connection.Table<PestPartnerRebetCategory>().Where(x => x.PestPartnerRebateId == rebateId).ToList();
            });
            return result;
        }

        public List<PestPartnerRebetCategoryProduct> GetPestPartnerRebetCategoryProductByRebetCategoryId(int rebateId, int rebateCategoryId)
        {
            var result = new List<PestPartnerRebetCategoryProduct>();
            Execute((connection) =>
            {
                // Both the rebate id and the category id must match.
                result = connection.Table<PestPartnerRebetCategoryProduct>().Where(x => x.PestPartnerCategoryId == rebateCategoryId && x.PestPartnerRebateId == rebateId).ToList();
            });
            // Products are sorted by ProductName in memory after Execute has returned.
            return result.OrderBy(x => x.ProductName).ToList();
        }

        /// <summary>
        /// Replaces the whole cache. Delete(-1) runs in its own Execute and clears every table
        /// before this transaction starts. Every child collection on each programme must be
        /// non-null, because foreach over a null collection throws.
        /// </summary>
        public void Add(List<PestPartner> pestPartner)
        {
            Delete(-1);
            Execute((SQLite.SQLiteConnection database) =>
            {
                database.BeginTransaction();
                foreach (var pest in pestPartner)
                {
                    // The programme row goes in first, and its children follow. Categories,
                    // products, overviews, section images and summer pay images get PestPartnerId
                    // from pest.Id. Videos, rebates, key dates, banner images and summer pays keep
                    // whatever PestPartnerId they already had.
                    database.Insert(pest);

                    foreach (var video in pest.PestPartnerVideos)
                    {
                        // The stored URL is the value GetYoutubeUrlLink returns, not the URL as it
                        // was received.
                        video.URL = MasterService.Instance.GetYoutubeUrlLink(video.URL);
                        database.Insert(video);
                    }
            
                    foreach (var rebate in pest.Rebates)
                    {
                        // A MaxAmount of -1 means there is no upper bound. With Name "Tier" and
                        // MinAmount 500, this gives "Tier ($500+)". With MaxAmount 999 instead, it
                        // gives "Tier ($500-$999)". The suffix is written into the Name that gets
                        // stored.
                        if (rebate.MaxAmount == -1)
                            rebate.Name = rebate.Name + " ($" + rebate.MinAmount.ToString() + "+)";
                        else
                            rebate.Name = rebate.Name + " ($" + rebate.MinAmount.ToString() + "-$" + rebate.MaxAmount.ToString() + ")";

                        database.Insert(rebate);
                        foreach (var rebateCategory in rebate.PestPartnerRebateCategories)
                        {
                            rebateCategory.PestPartnerId = pest.Id;
                            database.Insert(rebateCategory);
                            foreach (var rebateProduct in rebateCategory.PestPartnerRebateProducts)
                            {
                                rebateProduct.PestPartnerId = pest.Id;
                                database.Insert(rebateProduct);
                            }
                        }
                        
                    }
                    foreach (var keyprogramdDate in pest.KeyProgramDates)
                    {
                        database.Insert(keyprogramdDate);
                    }
                    foreach (var bannerImage in pest.BannerImages)
                    {
                        // Image is replaced by the result of GetLocalPath for the "ppbannerimage"
                        // key before the row is stored.
                        bannerImage.Image = GetLocalPath("ppbannerimage", bannerImage.Image);
                        database.Insert(bannerImage);
                    }

                    foreach (var programOverview in pest.ProgramOverviews)
                    {
                        programOverview.PestPartnerId = pest.Id;
                        database.Insert(programOverview);
                        foreach (var sectionimage in programOverview.SectionImages)
                        {
                            sectionimage.PestPartnerId = pest.Id;
                            sectionimage.Image = GetLocalPath("ppsectionimage", sectionimage.Image);
                            database.Insert(sectionimage);
                        }
                    }

                    foreach (var summerPayObj in pest.SummerPays)
                    {
                        database.Insert(summerPayObj);
                        foreach (var summerPayImage in summerPayObj.SummerPayImages)
                        {
                            summerPayImage.PestPartnerId = pest.Id;
                            // ImageName is taken from the original Image value before GetLocalPath
                            // rewrites it. It is the text before the first dot, so
                            // "beach.small.jpg" gives "beach". If the name has no dot or starts
                            // with a dot, ImageName is left as it was.
                            var index = summerPayImage.Image.IndexOf(".");
                            if (index > 0)
                                summerPayImage.ImageName = summerPayImage.Image.Substring(0, index);
                            
							summerPayImage.Image = GetLocalPath("ppsummerpayimage", summerPayImage.Image);
							database.Insert(summerPayImage);
                        }

                    }
                }
                // All inserts for the whole list become visible together when this commit runs.
                database.Commit();
            });
        }

        /// <summary>
        /// Inserts one programme graph using the same rules as Add, but deletes nothing first. A
        /// caller replacing a programme must remove the old rows itself, as CheckForUpdates does
        /// with Delete(item.Id).
        /// </summary>
        public void AddPestPartner(PestPartner pest)
        {
            
            Execute((SQLite.SQLiteConnection database) =>
            {
                database.BeginTransaction();
                database.Insert(pest);

                foreach (var video in pest.PestPartnerVideos)
                {
                    video.URL = MasterService.Instance.GetYoutubeUrlLink(video.URL);
                    
                    database.Insert(video);
                }

                foreach (var rebate in pest.Rebates)
                {
                    if (rebate.MaxAmount == -1)
                        rebate.Name = rebate.Name + " ($" + rebate.MinAmount.ToString() + "+)";
                    else
                        rebate.Name = rebate.Name + " ($" + rebate.MinAmount.ToString() + "-$" + rebate.MaxAmount.ToString() + ")";

                    database.Insert(rebate);

                    foreach (var rebateCategory in rebate.PestPartnerRebateCategories)
                    {
                        rebateCategory.PestPartnerId = pest.Id;
                        database.Insert(rebateCategory);
                        foreach (var rebateProduct in rebateCategory.PestPartnerRebateProducts)
                        {
                            rebateProduct.PestPartnerId = pest.Id;
                            database.Insert(rebateProduct);
                        }
                    }

                }
                foreach (var keyprogramdDate in pest.KeyProgramDates)
                {
                    database.Insert(keyprogramdDate);
                }

                foreach (var bannerImage in pest.BannerImages)
                {
                    bannerImage.Image = GetLocalPath("ppbannerimage", bannerImage.Image);
                    database.Insert(bannerImage);
                }

                foreach (var programOverview in pest.ProgramOverviews)
                {
                    programOverview.PestPartnerId = pest.Id;
                    database.Insert(programOverview);
                    foreach (var sectionimage in programOverview.SectionImages)
                    {
                        sectionimage.PestPartnerId = pest.Id;
                        sectionimage.Image = GetLocalPath("ppsectionimage", sectionimage.Image);
                        database.Insert(sectionimage);
                    }
                }
                foreach (var summerPayObj in pest.SummerPays)
                {
                    database.Insert(summerPayObj);
                    foreach (var summerPayImage in summerPayObj.SummerPayImages)
                    {
                        summerPayImage.PestPartnerId = pest.Id;
                        var index = summerPayImage.Image.IndexOf(".");
                        if (index > 0)
                            summerPayImage.ImageName = summerPayImage.Image.Substring(0, index);

                        summerPayImage.Image = GetLocalPath("ppsummerpayimage", summerPayImage.Image);
                        database.Insert(summerPayImage);
                    }

                }
                database.Commit();

            });
        }

        public List<PestPartnerProgramOverview> GetPestPartnerProgramOverviews(int pestPartnerId)
        {
            var prgoverviews = new List<PestPartnerProgramOverview>();
            Execute((SQLite.SQLiteConnection database) =>
            {
                
                // Each overview gets its section images through a separate query keyed by the
                // overview's Id.
                prgoverviews = database.Table<PestPartnerProgramOverview>().Where(x => x.PestPartnerId == pestPartnerId).ToList();
                foreach (var overview in prgoverviews)
                {
                    overview.SectionImages = database.Table<PestPartnerSectionImage>().Where(x => x.ProgramOverviewId == overview.Id).ToList();
                }

            });
            return prgoverviews;
        }

        public List<PestPartnerKeyProgramDate> GetPestPartnerKeyProgramDates(int pestPartnerId)
        {
            var keydates = new List<PestPartnerKeyProgramDate>();
            Execute((SQLite.SQLiteConnection database) =>
            {
                // Returns the key dates whose PestPartnerId matches; they are only found if they
                // carried that id when they were inserted.
                keydates = database.Table<PestPartnerKeyProgramDate>().Where(x => x.PestPartnerId == pestPartnerId).ToList();
            });
            return keydates;
        }

        public List<PestPartnerBannerImage> GetPestPartnerBannerImages(int pestPartnerId)
        {
            var bannerImages = new List<PestPartnerBannerImage>();
            Execute((SQLite.SQLiteConnection database) =>
            {
                // Returns the banner images whose PestPartnerId matches. The Image values are the
                // local paths stored by the insert methods.
                bannerImages = database.Table<PestPartnerBannerImage>().Where(x => x.PestPartnerId == pestPartnerId).ToList();
            });
            return bannerImages;
        }
        public PestPartnerSummerPay GetPestPartnerSummerPays(int pestPartnerId)
        {
            var summerPay = new PestPartnerSummerPay();
            Execute((SQLite.SQLiteConnection database) =>
            {
                // Only the first matching summer pay is returned. When no row matches, the query
                // result replaces the new object assigned above, so the method returns null.
                summerPay = database.Table<PestPartnerSummerPay>().Where(x => x.PestPartnerId == pestPartnerId).FirstOrDefault();
                if (summerPay != null)
                {
                    summerPay.SummerPayImages = database.Table<PestPartnerSummerPayImage>().Where(x => x.SummerPayId == summerPay.Id).ToList();
                }
            });
            return summerPay;
        }

        /// <summary>
        /// Any pestId of zero or less clears all eleven tables; Add and CheckForUpdates pass -1 for
        /// this. A positive id removes the programme row by Id and each child table's rows by
        /// PestPartnerId. These deletes are not wrapped in a transaction.
        /// </summary>
        public void Delete(int pestId)
        {
            Execute((SQLite.SQLiteConnection database) =>
            {
                if (pestId <= 0)
                {
                    database.Table<PestPartner>().Delete(x => true);
                    database.Table<PestPartnerRebet>().Delete(x => true);
                    database.Table<PestPartnerRebetCategory>().Delete(x => true);
                    database.Table<PestPartnerRebetCategoryProduct>().Delete(x => true);
                    database.Table<PestPartnerVideo>().Delete(x => true);
                    database.Table<PestPartnerKeyProgramDate>().Delete(x => true);
                    database.Table<PestPartnerProgramOverview>().Delete(x => true);
                    database.Table<PestPartnerBannerImage>().Delete(x => true);
                    database.Table<PestPartnerSectionImage>().Delete(x => true);
                    database.Table<PestPartnerSummerPay>().Delete(x => true);
                    database.Table<PestPartnerSummerPayImage>().Delete(x => true);
                }
                else
                {
                    // Only the programme itself is matched on Id; every other table below is
                    // matched on PestPartnerId.
                    database.Table<PestPartner>().Delete(x => x.Id == pestId);
                    database.Table<PestPartnerRebet>().Delete(x => x.PestPartnerId == pestId);
                    database.Table<PestPartnerRebetCategory>().Delete(x => x.PestPartnerId == pestId);
                    database.Table<PestPartnerRebetCategoryProduct>().Delete(x => x.PestPartnerId == pestId);
                    database.Table<PestPartnerVideo>().Delete(x => x.PestPartnerId == pestId);
                    database.Table<PestPartnerKeyProgramDate>().Delete(x => x.PestPartnerId == pestId);
                    database.Table<PestPartnerProgramOverview>().Delete(x => x.PestPartnerId == pestId);
                    database.Table<PestPartnerBannerImage>().Delete(x => x.PestPartnerId == pestId);
                    database.Table<PestPartnerSectionImage>().Delete(x => x.PestPartnerId == pestId);
                    database.Table<PestPartnerSummerPay>().Delete(x => x.PestPartnerId == pestId);
                    database.Table<PestPartnerSummerPayImage>().Delete(x => x.PestPartnerId == pestId);
                }
            });
        }
        
        /// <summary>
        /// Returns true only when the server sent a non-empty Result. If the response is null,
        /// nothing is changed and false is returned.
        /// </summary>
        public bool CheckForUpdates()
        {
            var isUpdateFound = false;
            var lastUpdateDateTime = DateTime.MinValue;
            Execute(connection =>
            {
                // With an empty table, the request carries DateTime.MinValue, so the server is
                // asked for every change.
                lastUpdateDateTime = connection.Table<PestPartner>().Any() ? connection.Table<PestPartner>().Max(x => x.ModifiedOn) : DateTime.MinValue;
            });
            // The timestamp is sent as day, abbreviated month name, year and 24-hour time. The
            // month name follows the invariant culture's formatting.
            var response = HttpClient.GetJson<DataResponseModel<int, List<PestPartner>>>("/PestPartner/GetUpdates?lastUpdate=" + lastUpdateDateTime.ToString("dd-MMM-yyyy HH:mm:ss", CultureInfo.InvariantCulture));
            if (response != null)
            {
                if (response.ActiveEntities.Count == 0) //Remove disabled 
                    Delete(-1);
                // A programme missing from a non-empty active set was disabled, so its local
                // content is removed.
                List<int> pestPartnerIds = new List<int>();
                // Local ids are read again here, after any full clear above, so they show what is
                // actually left in the table.
                Execute(connection => { pestPartnerIds = connection.Table<PestPartner>().ToList().Select(x => x.Id).ToList(); });
                // Any local id that is not in the server's active list is deleted along with all
                // its child rows.
                foreach (var pestPartnerId in pestPartnerIds.Except(response.ActiveEntities).ToList())
                    Delete(pestPartnerId);
                if (response.Result != null && response.Result.Any())
                {
                    foreach (var item in response.Result)
                    {
                        if (item != null)
                        {
                            // Deleting the programme first keeps AddPestPartner's inserts from
                            // piling up on top of the old rows for the same id.
                            Delete(item.Id);
                            AddPestPartner(item);
                            isUpdateFound = true;
                        }
                    }
                    // This is set even when every item was null, so a non-empty Result is always
                    // reported as an update.
                    isUpdateFound = true;
                }
            }
            return isUpdateFound;
        }
    }
}
