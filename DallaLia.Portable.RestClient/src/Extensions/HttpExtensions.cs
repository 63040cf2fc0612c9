/*
 * Sends HTTP requests, configures an HttpClient from an ApiEndpoint, and builds query strings.
 * Setup copies the endpoint's timeout, base address and default headers onto a client, and it must
 * run before that client sends anything. ExecuteHttpRequestAsync then sends one message built from
 * a full URL, a payload and extra headers. ExecuteHttpRequest is a blocking wrapper around it.
 * AppendQueryString and IsValidUrl serve URL building and checking, the latter driven by
 * RestClientConfig.UrlValidationRegex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using DallaLia.Portable.RestClient.Client;
using DallaLia.Portable.RestClient.Models;

namespace DallaLia.Portable.RestClient.Extensions
{
    public static class HttpExtensions
    {   
        internal static async Task<HttpResponseMessage> ExecuteHttpRequestAsync(this HttpClient httpClient, HttpMethod httpMethod, string requestUrl, HttpContent payload = null, IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            var requestMessage = new HttpRequestMessage
            {
                RequestUri = new Uri(requestUrl),
                Method = httpMethod,
                Content = payload
            };

            if (headers != null)
            {
                foreach (var header in headers)
                {
                    // These go on the request headers. A content header such as Content-Type is
                    // rejected here and has to be set on the payload instead.
                    requestMessage.Headers.Add(header.Key, header.Value);
                }
            }
            
            // Disposing the request also disposes its payload once the send completes. The
            // response is returned undisposed, and the caller owns it.
            using (requestMessage)
            {
                return await httpClient.SendAsync(requestMessage).ConfigureAwait(false);
            }
        }

        internal static HttpResponseMessage ExecuteHttpRequest(this HttpClient httpClient, HttpMethod httpMethod, string requestUrl, HttpContent payload = null, IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            // Blocks the calling thread until the async send finishes. The ConfigureAwait(false)
            // calls inside keep that send from needing the caller's synchronization context.
            return httpClient.ExecuteHttpRequestAsync(httpMethod, requestUrl, payload, headers).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        internal static void Setup(this HttpClient client, string serverUrl, ApiEndpoint endpoint)
        {
            // HttpClient refuses changes to Timeout and BaseAddress once it has started a request,
            // so Setup has to come first.
            client.Timeout = endpoint.RequestTimeout;
            client.BaseAddress = new Uri(serverUrl);

            if (endpoint.AcceptHeaders != null)
            {
                // Header values are appended and never cleared, so running Setup twice on one
                // client repeats every Accept value.
                foreach (var header in endpoint.AcceptHeaders)
                {
                    client.DefaultRequestHeaders.Accept.Add(header);
                }
            }
            if (endpoint.AcceptCharsetHeaders != null)
            {
                foreach (var header in endpoint.AcceptCharsetHeaders)
                {
                    client.DefaultRequestHeaders.AcceptCharset.Add(header);
                }
            }
            if (endpoint.AcceptEncodingHeaders != null)
            {
                foreach (var header in endpoint.AcceptEncodingHeaders)
                {
                    client.DefaultRequestHeaders.AcceptEncoding.Add(header);
                }
            }
            if (endpoint.AcceptLanguageHeaders != null)
            {
                foreach (var header in endpoint.AcceptLanguageHeaders)
                {
                    client.DefaultRequestHeaders.AcceptLanguage.Add(header);
                }
            }
            
            // A null Authorization leaves any header already on the client in place.
            if(endpoint.Authorization != null)
            {
                client.DefaultRequestHeaders.Authorization = endpoint.Authorization;
            }

            if (endpoint.InitialRequestHeaders != null)
            {
                foreach (var header in endpoint.InitialRequestHeaders)
                {
                    client.DefaultRequestHeaders.Add(header.Key, header.Value);
                }
            }
        }
        
        public static string AppendQueryString(this string url, IEnumerable<KeyValuePair<string, string>> parameters)
        {
            var parameterList = parameters?.ToList();
            // A null or empty parameter set returns the URL unchanged, with no '?' added.
            if (parameterList == null || !parameterList.Any()) { return url; }
            
            var sb = new StringBuilder();
            sb.Append(url);

            // Keys and values are written as given, without URL-encoding. For example, "users"
            // with [(id,5),(page,2)] gives "users?id=5&page=2".
            sb.Append('?');
            for (var it = 0; it < parameterList.Count - 1; it++)
            {
                var pair = parameterList[it];
                sb.Append($"{pair.Key}={pair.Value}&");
            }

            // The last pair is written outside the loop so that no trailing '&' appears.
            var lastPair = parameterList[parameterList.Count - 1];
            sb.Append($"{lastPair.Key}={lastPair.Value}");

            return sb.ToString();
        }

        public static bool IsValidUrl(this string url)
        {
            // A null or empty pattern turns validation off, so every URL passes.
            if (string.IsNullOrEmpty(RestClientConfig.UrlValidationRegex))
            {
                return true;
            }

            return Regex.IsMatch(url, RestClientConfig.UrlValidationRegex);
        }
    }
}
