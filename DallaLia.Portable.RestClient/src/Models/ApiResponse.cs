/*
 * Holds the outcome of one HTTP call. That outcome is either a transport-level exception or the
 * response's status, headers, reason phrase and body text. GetJsonDataAs deserializes the body on
 * demand through DeserializeJsonTo.
 */
using System;
using System.Net;
using System.Net.Http.Headers;

using DallaLia.Portable.RestClient.Extensions;

namespace DallaLia.Portable.RestClient.Models
{
    public class ApiResponse
    {
        /// <summary>
        /// Used when no response arrived. StatusCode keeps its default of 0, and the other fields
        /// stay null or false.
        /// </summary>
        internal ApiResponse(Exception exception)
        {
            Error = exception;
            HasRequestSucceeded = false;
        }

        internal ApiResponse(HttpStatusCode statusCode, HttpResponseHeaders responseHeaders, string body, string reasonPhrase, bool isSuccessStatusCode)
        {
            StatusCode = statusCode;
            ResponseHeaders = responseHeaders;
            RawData = body;
            ReasonPhrase = reasonPhrase;
            IsSuccessStatusCode = isSuccessStatusCode;
            // True whenever a response arrived, even for a 4xx or 5xx status, so callers check
            // IsSuccessStatusCode for the HTTP outcome.
            HasRequestSucceeded = true;
        }

        public bool HasRequestSucceeded { get; }

        public HttpStatusCode StatusCode { get; }

        public HttpResponseHeaders ResponseHeaders { get; }

        public string ReasonPhrase { get; }

        public bool IsSuccessStatusCode { get; }

        public Exception Error { get; }

        public string RawData { get; }

        public T GetJsonDataAs<T>() where T : class
        {
            var json = RawData;
            // A response that holds only an exception has no body, so the result is null. An empty
            // body also yields null, through DeserializeJsonTo.
            if (json == null) { return null; }

            return json.DeserializeJsonTo<T>();
        }
    }
}
