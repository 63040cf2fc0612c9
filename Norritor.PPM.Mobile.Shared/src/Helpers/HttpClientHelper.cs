/*
 * Wraps the app's calls to its web API: JSON GET and POST through a REST client, file download to
 * local storage, and multipart uploads of one or several files. Each call except the download
 * first waits for the session token from AppSession and sends it as the Authorization header.
 * Relative URLs are joined to AppSession's API base URL. The synchronous methods block on their
 * tasks, and PostJson runs under one static lock so posts from any instance go one at a time. A
 * failed GET or POST calls OnNoInternet, a failed download shows a message, and uploads return the
 * default value.
 */
using DallaLia.Portable.RestClient.Client;
using DallaLia.Portable.RestClient.Models;
using Newtonsoft.Json;
using Norritor.PPM.Mobile.Shared.Service;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.IO;
using System.Net.Http.Headers;
namespace Norritor.PPM.Mobile.Shared.Helpers
{
    class HttpClientHelper : IHttpClientHelper
    {

        /// <summary>
        /// Returns the raw response body of a GET to the API base URL plus url, blocking until both
        /// the token and the request finish. Unlike the JSON methods, it parses the token into the
        /// header without a blank check.
        /// </summary>
        public string GetRawData(string url)
        {
            var token = AppSession.Instance.GetToken();
            token.Wait();
            var endpoint = new ApiEndpoint(AppSession.Instance.APIBaseUrl, url, HttpMethod.Get)
            {
                Authorization = AuthenticationHeaderValue.Parse(token.Result)
            };

            var httpClientHelper = new DallaLia.Portable.RestClient.Client.RestClient(new DefaultHttpClientFactory());
            var task = httpClientHelper.GetAsync(endpoint);
            task.Wait();
            return task.Result.RawData;
        }

        /// <summary>
        /// Sends an authorized GET and deserializes the JSON body into T. A null or empty body
        /// returns default(T), which is null for a class.
        /// </summary>
        public T GetJson<T>(string url)
        {
            var token = AppSession.Instance.GetToken();
            token.Wait();
            var endpoint = new ApiEndpoint(AppSession.Instance.APIBaseUrl, url, HttpMethod.Get);
            // A blank token leaves the request without an Authorization header instead of trying
            // to parse it.
            if (!string.IsNullOrWhiteSpace(token.Result))
            {
                endpoint.Authorization = AuthenticationHeaderValue.Parse(token.Result);
            }
            var client = new DallaLia.Portable.RestClient.Client.RestClient(new DefaultHttpClientFactory());
            var task = client.GetAsync(endpoint);
            task.Wait(40000);
            // A failed request only notifies the platform. The body is still inspected below, so
            // the caller gets default(T) or whatever data was returned.
            if (!task.Result.HasRequestSucceeded)
            {
                AppSession.Instance.Platform.OnNoInternet();
            }

            if (task.Result.RawData != null
                && task.Result.RawData.Length > 0)
            {
                return JsonConvert.DeserializeObject<T>(task.Result.RawData);
            }
            else
            {
                return default(T);
            }
        }
        /// <summary>
        /// Static, so it is shared by every instance and PostJson calls from different threads
        /// never overlap.
        /// </summary>
        private static System.Object syncLock = new System.Object();
        /// <summary>
        /// Posts data, serialized by the REST client, and deserializes the reply into T2, waiting
        /// for completion inside the lock.
        /// </summary>
        public T2 PostJson<T1, T2>(string url, T1 data)
        {
            lock (syncLock)
            {
	
            var token = AppSession.Instance.GetToken();
            token.Wait();
            var endpoint = new ApiEndpoint(AppSession.Instance.APIBaseUrl, url, HttpMethod.Post);
            if (!string.IsNullOrWhiteSpace(token.Result))
            {
                endpoint.Authorization = AuthenticationHeaderValue.Parse(token.Result);
            }

            var client = new DallaLia.Portable.RestClient.Client.RestClient(new DefaultHttpClientFactory());
            var task = client.PostAsync<T1>(endpoint, data);
            task.Wait();
            if (!task.Result.HasRequestSucceeded)
            {
                // Notification only; execution still goes on to deserialize the raw data.
                AppSession.Instance.Platform.OnNoInternet();

            }

            return JsonConvert.DeserializeObject<T2>(task.Result.RawData);
        }
        }
        /// <summary>
        /// Downloads url, prefixed with the API base URL unless isBaserUrlSet is true, without an
        /// Authorization header, and saves it as targetFileName under targetPath. On 200 it returns
        /// the status with the saved path, and on any other status the status with the reason
        /// phrase. If an exception is raised, its message is shown and null is returned.
        /// </summary>
        public async Task<Tuple<HttpStatusCode, string>> DownLoadFile(string url, string targetPath, string targetFileName, bool isBaserUrlSet = false)
        {
            using (var client = new HttpClient())
            {
                try
                {
                    string uri = url;
                    if (!isBaserUrlSet)
                    {
                        uri = AppSession.Instance.APIBaseUrl + url;
                    }
                    var response = await client.GetAsync(uri);

                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        using (var content = await response.Content.ReadAsStreamAsync())
                        {

                            // The directory is created on demand so the first save into a new
                            // folder succeeds.
                            if (!AppSession.Instance.Platform.DirectoryExists(targetPath))
                            {
                                AppSession.Instance.Platform.CreateDirectory(targetPath);
                            }
                            string strPersonalFile = Path.Combine(targetPath, targetFileName);
                            // The whole body is copied into memory before the platform writes it
                            // out.
                            AppSession.Instance.Platform.SaveFile(strPersonalFile, ConvertByteArray(content));

                            return Tuple.Create(response.StatusCode, strPersonalFile);
                        }

                    }
                    else
                    {
                        AppSession.Instance.Platform.ShowMessage(response.ReasonPhrase);
                    }

                    return Tuple.Create(response.StatusCode, response.ReasonPhrase);
                }
                catch (Exception e)
                {
                    AppSession.Instance.Platform.ShowMessage(e.Message);
                }

                return null;
            }
        }
        /// <summary>
        /// Posts files as multipart form data, with parts named file1, file2 and so on by position,
        /// plus an optional formdata part. fileContents must hold at least as many arrays as
        /// fileNames, matched by index. Returns the deserialized body on 200, and default(T2) on
        /// any other status or exception.
        /// </summary>
        public async Task<T2> UploadFile<T1, T2>(string url, string[] fileNames, byte[][] fileContents, T1 formData, bool isBaserUrlSet = false)
        where T1 : class
        {
            // Every stream created below is stored here so the finally block disposes all of them,
            // even when the post throws.
            MemoryStream[] memoryStreams = new MemoryStream[fileNames.Length];
            try
            {
                var token = AppSession.Instance.GetToken();
                token.Wait();
                string uri = url;
                if (!isBaserUrlSet)
                {
                    uri = AppSession.Instance.APIBaseUrl + url;
                }
                using (var client = new HttpClient())
                {
                    if (!string.IsNullOrWhiteSpace(token.Result))
                    {
                        client.DefaultRequestHeaders.Authorization = AuthenticationHeaderValue.Parse(token.Result);
                    }
                    using (var content = new MultipartFormDataContent())
                    {
                        int index = 0;
                        foreach (var fileName in fileNames)
                        {
                            // Assigning into the array inside the constructor call both records
                            // the stream for disposal and wraps it as the part's content.
                            var fileContent = new StreamContent(memoryStreams[index] = new MemoryStream(fileContents[index]));
                            content.Add(fileContent, "file" + (index + 1).ToString(), fileName);
                            index++;
                        }
                        if (formData != null)
                        {
                            var jsonContent = new StringContent(JsonConvert.SerializeObject(formData));
                            // The JSON goes in as a plain string part named formdata, with no file
                            // name.
                            content.Add(jsonContent, "formdata");
                        }
                        using (var message = await client.PostAsync(uri, content))
                        {
                            if (message.StatusCode == System.Net.HttpStatusCode.OK)
                            {
                                var responseJson = await message.Content.ReadAsStringAsync();

                                return JsonConvert.DeserializeObject<T2>(responseJson);
                            }
                            // Any status other than 200 OK, including other 2xx codes, returns
                            // default(T2) without reading the body.
                            return default(T2);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The exception is not logged here; callers see only the default value.
                return default(T2);
            }
            finally
            {
                if (memoryStreams != null)
                {
                    foreach (var memoryStream in memoryStreams)
                    {
                        if (memoryStream != null)
                        {
                            memoryStream.Dispose();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same as UploadFile, except that null entries in fileNames are skipped and exceptions are
        /// logged through LogService before default(T2) is returned.
        /// </summary>
        public async Task<T2> UploadFileNew<T1, T2>(string url, string[] fileNames, byte[][] fileContents, T1 formData, bool isBaserUrlSet = false)
        where T1 : class
        {
            MemoryStream[] memoryStreams = new MemoryStream[fileNames.Length];
            try
            {
                var token = AppSession.Instance.GetToken();
                token.Wait();
                string uri = url;
                if (!isBaserUrlSet)
                {
                    uri = AppSession.Instance.APIBaseUrl + url;
                }
                using (var client = new HttpClient())
                {
                    if (!string.IsNullOrWhiteSpace(token.Result))
                    {
                        client.DefaultRequestHeaders.Authorization = AuthenticationHeaderValue.Parse(token.Result);
                    }
                    using (var content = new MultipartFormDataContent())
                    {
                        int index = 0;
                        foreach (var fileName in fileNames)
                        {
                            // Only non-null names add a part; the index moves forward for every
                            // name, so each file keeps its own content.
                            if (fileName != null)
                            {
                                var fileContent = new StreamContent(memoryStreams[index] = new MemoryStream(fileContents[index]));
                                // Part names keep the original position: names a, null, c give
                                // parts file1 and file3.
                                content.Add(fileContent, "file" + (index + 1).ToString(), fileName);
                            }
                            index++;
                        }
                        if (formData != null)
                        {
                            var jsonContent = new StringContent(JsonConvert.SerializeObject(formData));
                            content.Add(jsonContent, "formdata");
                        }
                        using (var message = await client.PostAsync(uri, content))
                        {
                            if (message.StatusCode == System.Net.HttpStatusCode.OK)
                            {
                                var responseJson = await message.Content.ReadAsStringAsync();

                                return JsonConvert.DeserializeObject<T2>(responseJson);
                            }
                            return default(T2);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                LogService.Instance.LogException(exception);
                return default(T2);
            }
            finally
            {
                if (memoryStreams != null)
                {
                    foreach (var memoryStream in memoryStreams)
                    {
                        if (memoryStream != null)
                        {
                            memoryStream.Dispose();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Uploads one byte array as the single part file1 and deserializes a 200 reply into T1.
        /// Other statuses and exceptions give default(T1). No formdata part is sent, and a null
        /// fileName posts an empty multipart body.
        /// </summary>
        public async Task<T1> UploadChunkFile<T1>(string url, string fileName, byte[] fileContents, bool isBaserUrlSet = false)
        {
            MemoryStream memoryStream = new MemoryStream();
            try
            {
                var token = AppSession.Instance.GetToken();
                token.Wait();
                string uri = url;
                if (!isBaserUrlSet)
                {
                    uri = AppSession.Instance.APIBaseUrl + url;
                }
                using (var client = new HttpClient())
                {
                    if (!string.IsNullOrWhiteSpace(token.Result))
                    {
                        client.DefaultRequestHeaders.Authorization = AuthenticationHeaderValue.Parse(token.Result);
                    }
                    using (var content = new MultipartFormDataContent())
                    {
                        if (fileName != null)
                        {
                            // The stream assigned here is the one disposed in the finally block.
                            memoryStream = new MemoryStream(fileContents);
                            var fileContent = new StreamContent(memoryStream);
                            content.Add(fileContent, "file1", fileName);

                        }

                        using (var message = await client.PostAsync(uri, content))
                        {
                            if (message.StatusCode == System.Net.HttpStatusCode.OK)
                            {
                                var responseJson = await message.Content.ReadAsStringAsync();

                                return JsonConvert.DeserializeObject<T1>(responseJson);
                            }
                            return default(T1);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                LogService.Instance.LogException(exception);
                return default(T1);
            }
            finally
            {
                if (memoryStream != null)
                {
                    memoryStream.Dispose();

                }
            }
        }
        /// <summary>
        /// Copies a stream to a byte array in 16 KB reads until Read returns 0, so the whole stream
        /// is consumed whatever its length.
        /// </summary>
        private byte[] ConvertByteArray(Stream input)
        {
            byte[] buffer = new byte[16384];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

    }
}
