/*
 * HTTP operations: synchronous raw, JSON GET and JSON POST calls, plus asynchronous file download,
 * multi-file upload and chunked upload. The download returns the HTTP status together with a
 * string.
 */
using System;
using System.Threading.Tasks;
using System.Net;

namespace Norritor.PPM.Mobile.Shared.Helpers
{
	public interface IHttpClientHelper
	{
		string GetRawData(string url);

		T GetJson<T>(string url);

		T2 PostJson<T1, T2>(string url, T1 data);

		/// <summary>
		/// The result pairs the response status code with a string returned by the download.
		/// </summary>
		Task<Tuple<HttpStatusCode, string>> DownLoadFile(string url, string targetPath, string targetFileName, bool isBaserUrlSet = false);

		Task<T2> UploadFile<T1, T2>(string url, string[] fileNames, byte[][] fileContents, T1 formData, bool isBaserUrlSet = false) where T1 : class;

		Task<T2> UploadFileNew<T1, T2>(string url, string[] fileNames, byte[][] fileContents, T1 formData, bool isBaserUrlSet = false) where T1 : class;

		Task<T1> UploadChunkFile<T1>(string url, string fileName, byte[] fileContents, bool isBaserUrlSet = false);

    }
}
