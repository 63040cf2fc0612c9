/*
 * Keeps a local copy of catalogue videos, their categories and product links, and of the user's
 * own uploaded videos, and moves user videos to the server in chunks. Catalogue rows go through
 * Execute and the user's videos and filters through UserExecute, both inherited from BaseService;
 * each query writes into a local inside the callback, and the method then returns that local.
 * CheckUpdates refreshes catalogue tables wholesale and user videos incrementally from a
 * last-modified time. Upload2 stores a new video as unsynced and starts VideoSync, which sends
 * pending videos in 512 KiB chunks and saves progress after each accepted chunk so an interrupted
 * upload can resume.
 */
using Newtonsoft.Json;
using SQLite;
using Norritor.PPM.Mobile.Shared.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Norritor.PPM.Mobile.Shared.Service
{
    public class VideosService : BaseService
    {
        /// <summary>
        /// Created once when the type is first used; with the private constructor below, every
        /// caller shares this one object and its isVideoSyncRunning flag.
        /// </summary>
        private static VideosService instance = new VideosService();

        private VideosService()
        {
        }

        public static VideosService Instance
        {
            get
            {
                return instance;
            }
        }
        
        public void AddVideoCategories(List<VideoCategory> videoCategories)
        {
            Execute((dataBase) => 
            {
                // All existing categories are removed before the new list is inserted, so the
                // table ends up holding only the given list.
                dataBase.Table<VideoCategory>().Delete(x => true);

                dataBase.BeginTransaction();
                foreach (VideoCategory videoCategory in videoCategories)
                {
                    dataBase.Insert(videoCategory);
                }
                dataBase.Commit();
            });
        }

        public List<VideoCategory> GetVideoCategories()
        {
            List<VideoCategory> result = new List<VideoCategory>();

            Execute((dataBase) =>
            {
                result = dataBase.Table<VideoCategory>().OrderBy(x => x.Name).ToList();
            });
            // Language filter example: if the user's language is 2 and the preferred country's
            // language is also 2, categories with no language or language 2 are kept; if the
            // country's language is 3, only language 2 is kept.
            int? currentLanguageId = CountryService.Instance.GetUserPreference()?.LanguageId;
            
            if(CountryService.Instance.GetUserPreference()?.CountryId != null && CountryService.Instance.GetById((CountryService.Instance.GetUserPreference()?.CountryId).Value).LanguageId == currentLanguageId)            
            result = result.Where(x => x.LanguageId == null || x.LanguageId == currentLanguageId).OrderBy(x => x.Name).ToList();
             else
            result = result.Where(x => x.LanguageId == currentLanguageId).OrderBy(x => x.Name).ToList();    
            
            return result;
        }

        public void AddVideos(List<Video> videos)
        {
            // Clears Video and VideoProduct in a separate call before the transaction, so the
            // tables hold only the incoming list afterwards.
            Delete();
            Execute((dataBase) =>
            {
                dataBase.BeginTransaction();
                foreach (Video video in videos)
                {
                    // The stored URL is the rewritten link, not the one received from the server.
                    video.URL = MasterService.Instance.GetYoutubeUrlLink(video.URL);

                    // Product links are written before their video, inside the same transaction.
                    foreach (VideoProduct videoProduct in video.VideoProducts)
                    {
                        dataBase.InsertOrReplace(videoProduct);
                    }

                    dataBase.InsertOrReplace(video);
                }
                dataBase.Commit();
            });
        }

        public List<Video> GetVideos(bool applyFilters = true)
        {
            List<Video> result = new List<Video>();
            List<Filter> filters = new List<Filter>();            

            if (applyFilters)
            {
                UserExecute((database) =>
                {
                    // Only filter rows whose ParentType is "video.filters" are used; their
                    // ParentId is matched against a video's CategoryId.
                    filters = database.Table<Filter>().Where(i => i.ParentType == "video.filters").ToList();
                });
            }

            Execute((database) =>
            {
                result = database.Table<Video>().ToList();

                // An empty filter list, or applyFilters set to false, returns every stored video.
                if (filters != null && filters.Any())
                {
                    result = result.Where(x => filters.Select(y => y.ParentId).Contains(x.CategoryId)).ToList();
                }
            });

            // Highest SortOrder comes first.
            return result.OrderByDescending(x => x.SortOrder).ToList();
        }

        public List<Video> GetVideosByProductId(int productId)
        {
            List<Video> result = new List<Video>();

            Execute((dataBase) =>
            {
                // VideoProduct acts as a link table from products to videos; its VideoIds select
                // the videos in memory after all Video rows are loaded.
                List<VideoProduct> videoProducts = dataBase.Table<VideoProduct>().Where(x => x.ProductId == productId).ToList();
                List<int> videoIds = videoProducts.Select(x => x.VideoId).ToList();
                result = dataBase.Table<Video>().ToList().Where(x => videoIds.Contains(x.Id)).OrderByDescending(x => x.SortOrder).ToList();
            });

            return result;
        }

        //PPM Videos
        public void AddPPMVideoCategories(List<PPMVideoCategory> ppmVideoCategories)
        {
            Execute((dataBase) =>
            {
                // As with catalogue categories, the table is replaced rather than merged.
                dataBase.Table<PPMVideoCategory>().Delete(x => true);

                dataBase.BeginTransaction();
                foreach (PPMVideoCategory videoCategory in ppmVideoCategories)
                {
                    dataBase.Insert(videoCategory);
                }
                dataBase.Commit();
            });
        }

        public List<PPMVideoCategory> GetPPMVideoCategories()
        {
            List<PPMVideoCategory> result = new List<PPMVideoCategory>();

            Execute((dataBase) =>
            {
                result = dataBase.Table<PPMVideoCategory>().ToList();
            });

            return result;
        }

        public void AddUserVideos(List<PPMVideo> userVideos)
        {
            UserExecute((dataBase) =>
            {
                // Every PPMVideo row is removed first, whatever its sync state, so the table ends
                // holding exactly the given list.
                dataBase.Table<PPMVideo>().Delete(x => true);

                dataBase.BeginTransaction();
                foreach (PPMVideo userVideo in userVideos)
                {
                    // A missing UniqueVideoId falls back to the numeric Id as text (Id 42 gives
                    // "42"), because UpdateVideoChange, IsDisplayMoreOptions and the delete calls
                    // look rows up by UniqueVideoId.
                    if (string.IsNullOrWhiteSpace(userVideo.UniqueVideoId))
                    {
                        userVideo.UniqueVideoId = userVideo.Id.ToString();
                    }
                    dataBase.InsertOrReplace(userVideo);
                }
                dataBase.Commit();
            });
        }
        public void AddUserVideo(PPMVideo userVideo)
        {
            UserExecute((dataBase) =>
            {
                dataBase.BeginTransaction();

                if (string.IsNullOrWhiteSpace(userVideo.UniqueVideoId))
                {
                    userVideo.UniqueVideoId = userVideo.Id.ToString();
                }
                dataBase.InsertOrReplace(userVideo);
                dataBase.Commit();
            });
        }

        public List<PPMVideo> GetMyVideos()
        {
            List<PPMVideo> result = new List<PPMVideo>();

            UserExecute((dataBase) =>
            {
                // Newest or highest SortOrder first.
                result = dataBase.Table<PPMVideo>().Where(x => true).ToList().OrderByDescending(x => x.SortOrder).ToList();
            });

            return result;
        }

        public void Delete()
        {
            Execute((database) =>
            {
                database.Table<Video>().Delete(x => true);

                database.Table<VideoProduct>().Delete(x => true);
            });
        }

        /// <summary>
        /// Reads both files whole into memory and posts them together with the video metadata in
        /// one request; only a non-null server reply is stored locally and reported as true.
        /// </summary>
        public async Task<bool> Upload(string filePath, string thumbnailPath, PPMVideo video)
        {
            string[] fileNames = {
                Path.GetFileName(filePath),
                Path.GetFileName(thumbnailPath)
            };
            byte[][] fileBytes =
            {
                AppSession.Instance.Platform.ReadFile(filePath) ,
                AppSession.Instance.Platform.ReadFile(thumbnailPath)
            };

            var result = await HttpClient.UploadFile<PPMVideo, PPMVideo>("/Video/Upload", fileNames, fileBytes, video);
            if (result != null)
            {
                // Same Id-as-text fallback as AddUserVideos, for a server reply with no
                // UniqueVideoId.
                if (string.IsNullOrWhiteSpace(result.UniqueVideoId))
                {
                    result.UniqueVideoId = result.Id.ToString();
                }
                UserExecute((database) =>
                {
                    database.InsertOrReplace(result);
                });
                return true;
            }

            return false;
        }

        public bool Upload2(string filePath, string thumbnailPath, PPMVideo video)
        {
            if (video == null)
            {
                return false;
            }

            // A fresh GUID gives the unsent video a key before the server assigns an Id; it also
            // names the chunk file in VideoSync.
            video.UniqueVideoId = Guid.NewGuid().ToString();
            video.LocalThumbnailPath = thumbnailPath;
            video.LocalVideoPath = filePath;
            video.IsSynced = false;
            video.IsThumbnailSynced = false;
            // TotalSize and UploadedSize drive the chunk loop in VideoSync and the percentage in
            // GetUploadedSizePercentage.
            video.TotalSize = AppSession.Instance.Platform.GetFileLength(video.LocalVideoPath);
            video.UploadedSize = 0;

            UserExecute((database) =>
            {
                database.InsertOrReplace(video);
            });

            // VideoSync is started without being awaited, so true is returned once the row is
            // stored, whatever the upload outcome.
            VideoSync();
            return true;
        }

        /// <summary>
        /// Set while a VideoSync pass runs; a second call made meanwhile returns false at once
        /// instead of sending the same chunks again.
        /// </summary>
        private bool isVideoSyncRunning = false;
        internal async Task<bool> VideoSync()
        {
            if (isVideoSyncRunning)
            {
                return false;
            }

            try
            {
                isVideoSyncRunning = true;
                // 524,288 bytes per request. Example: TotalSize 1,200,000 is sent as 524,288,
                // 524,288 and 151,424 bytes.
                int chunkSize = 512 * 1024;

                while (true)
                {
                    PPMVideo video = new PPMVideo();
                    UserExecute((dataBase) =>
                    {
                        // Picks any unsynced video each pass; the loop ends when none remain, the
                        // device goes offline or a video cannot be sent to its end.
                        video = dataBase.Table<PPMVideo>().Where(x => !x.IsSynced).FirstOrDefault();
                    });
                    if (video == null || !AppSession.Instance.Platform.IsOnline())
                    {
                        break;
                    }

                    if (!video.IsThumbnailSynced)
                    {
                        // UploadThumbnail saves the thumbnail state itself; if it fails, the flag
                        // stays false and the video chunks are still sent, so the thumbnail is
                        // retried on a later pass.
                        if (await this.UploadThumbnail(video))
                        {
                            video.IsThumbnailSynced = true;
                        }
                    }

                    // The server file name is the UniqueVideoId plus the local extension, for
                    // example "<guid>.mp4" for a local "clip.mp4"; every chunk of one video uses
                    // the same name.
                    string fileName = $"{Path.GetExtension(video.LocalVideoPath)}";
                    fileName = $"{video.UniqueVideoId}{fileName}";

                    while (video.TotalSize > video.UploadedSize)
                    {
                        byte[] fileBytes = new byte[chunkSize];
                        // Reads at most chunkSize bytes starting at the saved UploadedSize offset,
                        // so a resumed upload continues where the last accepted chunk ended.
                        int bytesRead = AppSession.Instance.Platform.ReadFile(video.LocalVideoPath, fileBytes, video.UploadedSize, chunkSize);
                        // A zero read or a lost connection leaves the video unsynced with its
                        // progress saved, and the pass ends below; a later VideoSync picks it up
                        // again.
                        if (bytesRead == 0 || !AppSession.Instance.Platform.IsOnline())
                        {
                            break;
                        }

                        // The final chunk is usually shorter; trimming keeps the buffer's zero
                        // padding out of the upload (151,424 bytes in the example above).
                        if (bytesRead < chunkSize)
                        {
                            Array.Resize(ref fileBytes, bytesRead);
                        }

                        var result = await HttpClient.UploadChunkFile<PPMVideo>($"/Video/UploadChunk", fileName, fileBytes);
                        // A null result on the last chunk still counts it as uploaded, so the
                        // video can be marked synced; a null result on any earlier chunk leaves
                        // UploadedSize unchanged and ends the pass, and a later VideoSync sends
                        // the same offset again.
                        if (video.UploadedSize + bytesRead >= video.TotalSize && result == null)
                        {
                            video.UploadedSize += bytesRead;
                        }
                        // Each accepted chunk copies the server's URLs, status and ModifiedOn onto
                        // the video and saves it, so progress survives an app restart.
                        if (result != null)
                        {
                            video.UploadedSize += bytesRead;
                            video.ThumbnailURL = result.ThumbnailURL;
                            video.VideoURL = result.VideoURL;
                            video.Status = result.Status;
                            video.ModifiedOn = result.ModifiedOn;
                            UpdateVideoChange(video);
                        }
                        else if (video.TotalSize > video.UploadedSize)
                        {
                            break;
                        }
                        fileBytes = null;
                    }

                    // Reached when the inner loop either finished or stopped early; only a fully
                    // sent video is marked synced.
                    if (video.TotalSize <= video.UploadedSize)
                    {
                        video.IsSynced = true;
                        UpdateVideoChange(video);

                        // The notification request is only made when the preferred country differs
                        // from the NA country type and a current user exists; its reply is not
                        // checked.
                        if (CountryService.Instance.GetUserPreference()?.CountryId != (int)Constants.CountryType.NA)
                        {
                            var user = AccountService.Instance.GetCurrentUser();
                            if (user != null)
                            {
                                HttpClient.GetJson<APIResponse>($@"/video/SendEmailNotification?email={user.EmailAddress}");
                            }
                        }
                    }
                    else
                    {
                        // An unfinished video would be picked again at once, so the pass ends here.
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                isVideoSyncRunning = false;
                throw e;
            }
            
            // The flag is cleared on normal exit and before an exception is rethrown, so a later
            // call can sync again.
            isVideoSyncRunning = false;
            return true;
        }

        public async Task<bool> UploadThumbnail(PPMVideo video)
        {
            // A null video returns false without any request.
            if (video != null)
            {
                string[] fileNames =
                {
                    Path.GetFileName(video.LocalThumbnailPath)
                };

                byte[][] fileBytes =
                {
                    AppSession.Instance.Platform.ReadFile(video.LocalThumbnailPath)
                };

                // Sends the thumbnail alone with the video metadata; on success the returned
                // ThumbnailURL is saved and IsThumbnailSynced set, so VideoSync skips it next
                // time.
                var result = await HttpClient.UploadFileNew<PPMVideo, PPMVideo>("/Video/UploadNew", fileNames, fileBytes, video);
                if (result != null)
                {
                    video.IsThumbnailSynced = true;
                    video.ThumbnailURL = result.ThumbnailURL;
                    UpdateVideoChange(video);
                    return true;
                }
                return false;
            }
            return false;
        }

        public APIResponse DeleteMyVideo(int videoId = 0, string uniqueId = "")
        {
            // The server is asked to delete by both id and uniqueId; the local row is removed only
            // by uniqueId and only when IsSuccess is true. A null reply is returned as null.
            var result = HttpClient.GetJson<APIResponse>($@"/video/Delete?id={videoId}&uniqueId={uniqueId}");
            if (result?.IsSuccess == true)
            {
                UserExecute((database) =>
                {
                    database.Table<PPMVideo>().Delete(x => x.UniqueVideoId == uniqueId);
                });
            }
            return result;
        }

        public bool DeleteMyVideos()
        {
            UserExecute((database) =>
            {
                database.Table<PPMVideo>().Delete(x => true);
            });
            // Returns true without checking how many rows were removed.
            return true;
        }
        internal void DeleteMyVideo(int id)
        {
            UserExecute((database) =>
            {
                // An id of 0 or below removes every user video, which is why CheckUpdates passes
                // only positive ids here.
                if (id > 0)
                {
                    database.Table<PPMVideo>().Delete(x => x.Id == id);
                }
                else
                {
                    database.Table<PPMVideo>().Delete(x => true);
                }
            });
        }

        public bool IsDisplayMoreOptions(string ppmVideoId)
        {
            bool result = false;

            UserExecute((database) =>
            {
                // UniqueVideoId is compared case-insensitively by lowering both sides.
                PPMVideo video = database.Table<PPMVideo>().Where(x => x.UniqueVideoId.ToLower() == ppmVideoId.ToLower()).FirstOrDefault();
                // True once every byte is uploaded, so more options are offered only for completed
                // uploads.
                if (video.UploadedSize >= video.TotalSize)
                {
                    result = true;
                }
            });

            return result;
        }

        public string GetUploadedSizePercentage(string ppmVideoId)
        {
            string result = string.Empty;

            UserExecute((database) =>
            {
                PPMVideo video = database.Table<PPMVideo>().Where(x => x.UniqueVideoId.ToLower() == ppmVideoId.ToLower()).FirstOrDefault();

                // The cast truncates: 300,000 of 1,200,000 gives 25 and a label like
                // "<translation> 25%", and 99.9 shows as 99; exactly 100 gives an empty string so
                // the label disappears.
                int percentage = (int)(((double)video.UploadedSize / (double)video.TotalSize) * 100);
                if (percentage == 100)
                    result = string.Empty;
                else
                    result = TranslationService.Instance.GetByKey("videos.uploading") + " " + percentage.ToString() + "%";
            });

            return result;
        }

        internal void CheckUpdates()
        {
            // A failed request (null) keeps what is stored.
            List<VideoCategory> videoCategories = HttpClient.GetJson<List<VideoCategory>>("/video/GetCategories");
            if (videoCategories != null)
                Instance.AddVideoCategories(videoCategories);

            // Each catalogue table is fetched and replaced on its own, so one failed request does
            // not stop the others.
            List<PPMVideoCategory> ppmVideoCategories = HttpClient.GetJson<List<PPMVideoCategory>>("/video/GetPPMCategories");
            if (ppmVideoCategories != null)
                Instance.AddPPMVideoCategories(ppmVideoCategories);

            List<Video> videos = HttpClient.GetJson<List<Video>>("/video/Get");
            if (videos != null)
                Instance.AddVideos(videos);

            DateTime lastUpdateDateTime = DateTime.MinValue;
            this.UserExecute(connection =>
            {
                // The newest stored ModifiedOn marks where the incremental fetch starts; with no
                // rows, DateTime.MinValue asks for everything.
                lastUpdateDateTime = connection.Table<PPMVideo>().Any() ? connection.Table<PPMVideo>().Max(x => x.ModifiedOn) : DateTime.MinValue;
            });
            // The invariant culture keeps the month abbreviation and digits the same on every
            // device culture, so the server always receives one format.
            var response = HttpClient.GetJson<DataResponseModel<int, List<PPMVideo>>>("/Video/GetPPMVideoUpdates?lastUpdate=" + lastUpdateDateTime.ToString("dd-MMM-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
            if (response != null)
            {
                List<int> curentPPMVideoIds = new List<int>();
                UserExecute(database =>
                {
                    // Only synced videos are compared with the server's active list; unsynced ones
                    // have no server record yet and must survive.
                    curentPPMVideoIds = database.Table<PPMVideo>().Where(x => x.IsSynced == true).ToList().Select(x => x.Id).ToList();
                });

                // Example: local synced ids 5, 7 and 9 with active ids 5 and 9 gives 7, whose row
                // is then removed.
                List<int> deletedIds = curentPPMVideoIds.Except(response.ActiveEntities).ToList();
                foreach (int id in deletedIds)
                {
                    if (id > 0)
                    {
                        DeleteMyVideo(id);
                    }
                }

                if (response.Result != null && response.Result.Count > 0)
                {
                    foreach (PPMVideo userVideo in response.Result)
                    {
                        // Each changed video replaces the stored one with the same Id: the old row
                        // is deleted first, then the new one goes through AddUserVideo with its
                        // UniqueVideoId fallback.
                        DeleteMyVideo(userVideo.Id);
                        AddUserVideo(userVideo);
                    }
                }
            }
        }

        private void UpdateVideoChange(PPMVideo video)
        {
            UserExecute((database) =>
            {
                // Deleting by UniqueVideoId before InsertOrReplace keeps a single row per upload,
                // even if its primary key changed when the server assigned an Id.
                database.Table<PPMVideo>().Delete(x => x.UniqueVideoId.ToLower() == video.UniqueVideoId.ToLower());
                database.InsertOrReplace(video);
            });
        }
        
        public List<Video>GetVideosByCatogaryId(int catogaryId)
        {
            List<Video> result = new List<Video>();

            Execute((dataBase) =>
            {
                result = dataBase.Table<Video>().Where(x => x.CategoryId == catogaryId).ToList();
            });
            // Same language rule as GetVideoCategories, then ordered by descending SortOrder.
            int? currentLanguageId = CountryService.Instance.GetUserPreference()?.LanguageId;
            
            if(CountryService.Instance.GetUserPreference()?.CountryId != null && CountryService.Instance.GetById((CountryService.Instance.GetUserPreference()?.CountryId).Value).LanguageId == currentLanguageId)            
            {
            result = result.Where(x => x.LanguageId == null || x.LanguageId ==currentLanguageId).ToList();
             }
            else
            {
            result = result.Where(x => x.LanguageId == currentLanguageId).ToList();
            }
            return result.OrderByDescending(x => x.SortOrder).ToList();            
        }
        
        public Video GetOnDemandVideo(int  videoId)
        {
            Video video = new Video();
            try
            {
                // A null reply keeps the empty Video; any exception also returns the Video built
                // so far instead of throwing.
                video = HttpClient.GetJson<Video>("/Video/GetById?Id=" + videoId.ToString()) ?? video;
                // The link is rewritten only when a URL is present, as the empty fallback has
                // none.
                if (!string.IsNullOrWhiteSpace(video.URL))
                {
                    video.URL = MasterService.Instance.GetYoutubeUrlLink(video.URL);
                }
                return video;
            }
            catch (Exception ex)
            {
                return video;
            }
        }

        public Video GetVideo(int videoId)
        { 
            Video result = new Video();

            Execute((dataBase) =>
            {
                // Looks up the stored catalogue video by Id and rewrites its URL the same way
                // AddVideos and GetOnDemandVideo do.
                result = dataBase.Table<Video>().Where(x => x.Id == videoId).FirstOrDefault();

                if (!string.IsNullOrWhiteSpace(result.URL))
                {
                    result.URL = MasterService.Instance.GetYoutubeUrlLink(result.URL);
                }
            });

            return result;
        }              
    }
}
