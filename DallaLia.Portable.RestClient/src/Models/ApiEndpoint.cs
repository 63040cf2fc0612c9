/*
 * Describes one REST endpoint: server URL, path, allowed HTTP methods, and the encoding,
 * serializer, timeout and headers used when calling it. The constructors check the arguments and
 * then seed every setting from RestClientConfig. The settings stay writable, so a single endpoint
 * can change them afterwards. CreateRequestUrl joins server, path and query parameters into the
 * absolute URL that request sending expects.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using DallaLia.Portable.RestClient.Client;
using DallaLia.Portable.RestClient.Extensions;

namespace DallaLia.Portable.RestClient.Models
{
    public class ApiEndpoint
    {
        /// <summary>
        /// Falls back to the server URL configured in RestClientConfig.DefaultServerUrl.
        /// </summary>
        public ApiEndpoint(string endpointPath, params HttpMethod[] acceptedHttpMethods)
            : this(RestClientConfig.DefaultServerUrl, endpointPath, acceptedHttpMethods)
        {
        }

        public ApiEndpoint(string serverUrl, string endpointPath, params HttpMethod[] acceptedHttpMethods)
        {
            // Only a null path is rejected here, so an empty path is accepted and points at the
            // server root.
            if (endpointPath == null) { throw new ArgumentNullException(nameof(endpointPath), "The endpoint path cannot be null or empty"); }
            if (string.IsNullOrEmpty(serverUrl)) { throw new ArgumentNullException(nameof(serverUrl), "The server URL cannot be null or empty"); }
            if (acceptedHttpMethods == null || acceptedHttpMethods.Length == 0) { throw new ArgumentNullException(nameof(acceptedHttpMethods), "The specified collection of accepted http methods cannot be null or empty"); }
            // Runs last so that a null or empty server URL fails with ArgumentNullException before
            // the regex check runs.
            if (!serverUrl.IsValidUrl()) { throw new ArgumentException("The server URL is not valid", nameof(serverUrl)); }

            // Trimming both sides lets CreateRequestUrl join with exactly one slash. For example,
            // "S//" and "/users" become "S/users".
            ServerUrl = serverUrl.TrimEnd('/');
            EndpointPath = endpointPath.TrimStart('/');
            AcceptedHttpMethods = acceptedHttpMethods;
            
            // The settings are read from RestClientConfig once, here, so assigning new config
            // values later doesn't update endpoints already built.
            DataEncoding = RestClientConfig.Encoding;
            DataSerializer = RestClientConfig.Serializer;
            DataContentType = RestClientConfig.ContentType;
            RequestTimeout = RestClientConfig.RequestTimeout;

            InitialRequestHeaders = RestClientConfig.InitialRequestHeaders;
            Authorization = RestClientConfig.Authorization;
            AcceptHeaders = RestClientConfig.AcceptHeaders;
            AcceptCharsetHeaders = RestClientConfig.AcceptCharsetHeaders;
            AcceptEncodingHeaders = RestClientConfig.AcceptEncodingHeaders;
            AcceptLanguageHeaders = RestClientConfig.AcceptLanguageHeaders;
        }

        public string ServerUrl { get; }

        public string EndpointPath { get; }

        public ICollection<HttpMethod> AcceptedHttpMethods { get; }
        
        public Encoding DataEncoding { get; set; }

        public Func<object, string> DataSerializer { get; set; }

        public string DataContentType { get; set; }

        public TimeSpan RequestTimeout { get; set; }

        public ICollection<KeyValuePair<string, string>> InitialRequestHeaders { get; set; }

        public AuthenticationHeaderValue Authorization { get; set; }

        public ICollection<MediaTypeWithQualityHeaderValue> AcceptHeaders { get; set; }

        public ICollection<StringWithQualityHeaderValue> AcceptCharsetHeaders { get; set; }

        public ICollection<StringWithQualityHeaderValue> AcceptEncodingHeaders { get; set; }

        public ICollection<StringWithQualityHeaderValue> AcceptLanguageHeaders { get; set; }
        
        public bool IsHttpMethodAllowed(HttpMethod httpMethod)
        {
            // Checks membership in the array passed to the constructor.
            return AcceptedHttpMethods.Contains(httpMethod);
        }
        
        public string CreateRequestUrl(IEnumerable<KeyValuePair<string, string>> parameters = null)
        {
            if (EndpointPath == null) { throw new NullReferenceException("The url for the mapped endpoint is null. Check the endpoint mapping configuration"); }

            var url = EndpointPath;
            if (parameters != null)
            {
                url = url.AppendQueryString(parameters);
            }
            // For example, ServerUrl S, path "users" and [(id,5)] give "S/users?id=5".
            return $"{ServerUrl}/{url}";
        }
    }
}
