/*
 * Holds MIME media type strings as compile-time constants; RestClientConfig uses ApplicationJson
 * for its default Accept header and content type. Because they are const, their values are copied
 * into callers when compiled, so changing one needs those callers rebuilt.
 */
namespace DallaLia.Portable.RestClient.Constants
{
    public static class HttpContentTypes
    {
        #region Public Fields

        public const string ApplicationJson = "application/json";

		public const string ApplicationXml = "application/xml";

		public const string ApplicationXWwwFormUrlencoded = "application/x-www-form-urlencoded";

		public const string ApplicationPdf = "application/pdf";

		public const string MultipartFormData = "multipart/form-data";

		public const string TextHtml = "text/html";

		public const string TextPlainText = "text/plain";

		public const string ImagePng = "image/png";

		public const string ImageJpeg = "image/jpeg";

		public const string ImageBmp = "image/bmp";

		public const string ImageGif = "image/gif";

        #endregion
    }
}
