/*
 * Keeps one shared instance that checks for local files through the platform, downloads a file
 * over HTTP to a given path, and keeps a record of downloads in the user database. Database reads
 * and writes run inside callbacks passed to UserExecute.
 */
using System;
using System.Net;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using Norritor.PPM.Mobile.Shared.Models;
using System.Xml.Serialization;
using System.Net.Http;
namespace Norritor.PPM.Mobile.Shared.Service
{
    public class DocumentService : BaseService
    {
        private static DocumentService instance = new DocumentService();

        private DocumentService()
        {
        }

        public static DocumentService Instance
        {
            get
            {
                return instance;
            }
        }
        public bool IsFileExists(string fileName){
            return AppSession.Instance.Platform.FileExists (fileName);
        }

        /// <summary>
        /// Because this is async void, callers cannot await it, so onComplete is the only way to
        /// learn when the download ends.
        /// </summary>
        public async void DownLoadFile(string onlineUrl,string filePath, UserDownload userDownload = null, Action<bool> onComplete= null)
		{
			var result = await HttpClient.DownLoadFile(onlineUrl, Path.GetDirectoryName(filePath), Path.GetFileName(filePath),true);

            bool success = result!=null && result.Item1 == System.Net.HttpStatusCode.OK;

			if (success) {
                // The record is stored only when the result's second value is non-empty and a
                // UserDownload was given, but success is reported either way.
                if(!string.IsNullOrEmpty(result.Item2) && userDownload !=null)
                {
					UserExecute((database) =>
					{
						database.InsertOrReplace(userDownload);
					});

                }
			}
            // Runs after success and failure alike, passing false on failure.
            if(onComplete !=null) onComplete(success);
		}

        #region UserDownload
        public List<UserDownload> GetUserDownloads(){
            // Starts empty, so callers get an empty list rather than null if the callback never
            // assigns it.
            List<UserDownload> result= new List<UserDownload>();
            UserExecute((database)=>{
                result = database.Table<UserDownload>().ToList();;
            });
            return result;
        }
        #endregion
    }
}
