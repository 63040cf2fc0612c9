/*
 * Sends HTTP requests described by an ApiEndpoint through an HttpClient from the injected factory,
 * and turns each outcome into an ApiResponse. The public Get, Post, Put, Delete, Patch and
 * SendRequest members, both async and blocking, only fix the HTTP method and forward to one of
 * four private workers. The workers differ only in being async or blocking and in whether a typed
 * body is serialized. Each worker checks that the endpoint accepts the method, builds the URL,
 * takes a client from the factory, sets it up, sends, reads the body as a string and disposes
 * response and client, returning any exception inside an ApiResponse instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using DallaLia.Portable.RestClient.Extensions;
using DallaLia.Portable.RestClient.Interfaces;
using DallaLia.Portable.RestClient.Models;

namespace DallaLia.Portable.RestClient.Client
{
    public class RestClient : IRestClient
    {
        #region Fields

        /// <summary>
        /// The only instance state; GetClient is called once per request, and the client it returns
        /// is disposed when that request ends.
        /// </summary>
        private readonly IHttpClientFactory mHttpClientFactory;

        #endregion

        #region Constructor

        /// <summary>
        /// No null check is made here, so a null factory only shows up at request time, as a
        /// NullReferenceException that the worker catches and returns inside an ApiResponse.
        /// </summary>
        public RestClient(IHttpClientFactory httpClientFactory)
        {
            mHttpClientFactory = httpClientFactory;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Any HttpMethod may be passed; the worker asks the endpoint through IsHttpMethodAllowed,
        /// and a refused method comes back as an ApiResponse holding an exception, not as a throw.
        /// </summary>
        public async Task<ApiResponse> SendRequestAsync(ApiEndpoint endpoint, HttpMethod httpMethod,
            IEnumerable<KeyValuePair<string, string>> parameters = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            return await ExecuteHttpRequestAsync(httpMethod, endpoint, parameters, headers).ConfigureAwait(false);
        }

        /// <summary>
        /// The body is serialized by the endpoint's own DataSerializer, encoding and content type,
        /// so the same T may be sent differently to different endpoints.
        /// </summary>
        public async Task<ApiResponse> SendRequestAsync<T>(ApiEndpoint endpoint, HttpMethod httpMethod, T data,
            IEnumerable<KeyValuePair<string, string>> parameters = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            var result =
                await ExecuteHttpRequestAsync(httpMethod, endpoint, data, parameters, headers).ConfigureAwait(false);
            return result;
        }

        public async Task<ApiResponse> GetAsync(ApiEndpoint endpoint,
            IEnumerable<KeyValuePair<string, string>> parameters = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            var result =
                await ExecuteHttpRequestAsync(HttpMethod.Get, endpoint, parameters, headers).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// The body-less worker sends null content, so the parameters reach the server only through
        /// the URL that CreateRequestUrl builds.
        /// </summary>
        public async Task<ApiResponse> PostAsync(ApiEndpoint endpoint,
            IEnumerable<KeyValuePair<string, string>> parameters = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            var result =
                await ExecuteHttpRequestAsync(HttpMethod.Post, endpoint, parameters, headers).ConfigureAwait(false);
            return result;
        }

        public async Task<ApiResponse> PostAsync<T>(ApiEndpoint endpoint, T data,
            IEnumerable<KeyValuePair<string, string>> parameters = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            var result =
                await ExecuteHttpRequestAsync(HttpMethod.Post, endpoint, data, parameters, headers)
                    .ConfigureAwait(false);
            return result;
        }

        public async Task<ApiResponse> PutAsync<T>(ApiEndpoint endpoint, T data,
            IEnumerable<KeyValuePair<string, string>> parameters = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            var result =
                await ExecuteHttpRequestAsync(HttpMethod.Put, endpoint, data, parameters, headers).ConfigureAwait(false);
            return result;
        }

        public async Task<ApiResponse> DeleteAsync(ApiEndpoint endpoint,
            IEnumerable<KeyValuePair<string, string>> parameters = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            var result =
                await ExecuteHttpRequestAsync(HttpMethod.Delete, endpoint, parameters, headers)
                    .ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// PATCH is built from its name, while the other verbs use HttpMethod's static members;
        /// HttpMethod compares by method name, so this new instance equals any other PATCH
        /// instance.
        /// </summary>
        public async Task<ApiResponse> PatchAsync(ApiEndpoint endpoint,
            IEnumerable<KeyValuePair<string, string>> parameters = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            var result =
                await ExecuteHttpRequestAsync(new HttpMethod("PATCH"), endpoint, parameters, headers)
                    .ConfigureAwait(false);
            return result;
        }

        public async Task<ApiResponse> PatchAsync<T>(ApiEndpoint endpoint, T data,
            IEnumerable<KeyValuePair<string, string>> parameters = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            var result =
                await ExecuteHttpRequestAsync(new HttpMethod("PATCH"), endpoint, data, parameters, headers)
                    .ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// The blocking members mirror the async ones one for one, but call the synchronous
        /// workers, which hold the calling thread until the body has been read.
        /// </summary>
        public ApiResponse SendRequest(ApiEndpoint endpoint, HttpMethod httpMethod,
            IEnumerable<KeyValuePair<string, string>> parameters = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            return ExecuteHttpRequest(httpMethod, endpoint, parameters, headers);
        }

        public ApiResponse SendRequest<T>(ApiEndpoint endpoint, HttpMethod httpMethod, T data,
            IEnumerable<KeyValuePair<string, string>> parameters = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            return ExecuteHttpRequest(httpMethod, endpoint, data, parameters, headers);
        }

        public ApiResponse Get(ApiEndpoint endpoint,
            IEnumerable<KeyValuePair<string, string>> parameters = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            return ExecuteHttpRequest(HttpMethod.Get, endpoint, parameters, headers);
        }

        public ApiResponse Post(ApiEndpoint endpoint, IEnumerable<KeyValuePair<string, string>> parameters = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            return ExecuteHttpRequest(HttpMethod.Post, endpoint, parameters, headers);
        }

        public ApiResponse Post<T>(ApiEndpoint endpoint, T data,
            IEnumerable<KeyValuePair<string, string>> parameters = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            return ExecuteHttpRequest(HttpMethod.Post, endpoint, data, parameters, headers);
        }

        public ApiResponse Put<T>(ApiEndpoint endpoint, T data,
            IEnumerable<KeyValuePair<string, string>> parameters = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            return ExecuteHttpRequest(HttpMethod.Put, endpoint, data, parameters, headers);
        }

        public ApiResponse Delete(ApiEndpoint endpoint,
            IEnumerable<KeyValuePair<string, string>> parameters = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            return ExecuteHttpRequest(HttpMethod.Delete, endpoint, parameters, headers);
        }

        public ApiResponse Patch(ApiEndpoint endpoint,
            IEnumerable<KeyValuePair<string, string>> parameters = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            return ExecuteHttpRequest(new HttpMethod("PATCH"), endpoint, parameters, headers);
        }

        public ApiResponse Patch<T>(ApiEndpoint endpoint, T data,
            IEnumerable<KeyValuePair<string, string>> parameters = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            return ExecuteHttpRequest(new HttpMethod("PATCH"), endpoint, data, parameters, headers);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Async worker for requests without a body; content is passed as null. The method check
        /// runs before any URL or client is made, so a refused method never takes a client from the
        /// factory.
        /// </summary>
        private async Task<ApiResponse> ExecuteHttpRequestAsync(HttpMethod httpMethod, ApiEndpoint endpoint,
            IEnumerable<KeyValuePair<string, string>> parameters = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            try
            {
                if (!endpoint.IsHttpMethodAllowed(httpMethod))
                {
                    // Thrown only so that control reaches the catch below; the caller gets it
                    // wrapped by the ApiResponse(Exception) constructor.
                    throw new NullReferenceException(
                        "The url for the mapped endpoint is null. Check the endpoint mapping configuration");
                }

                // The URL is built before a client is requested, so a failure here never creates a
                // client.
                var url = endpoint.CreateRequestUrl(parameters);
                // The using disposes the client when this request ends, so the factory must hand
                // out a client that this class may dispose.
                using (var httpClient = mHttpClientFactory.GetClient())
                {
                    // Setup runs on every request, after the URL is built and before sending, with
                    // the endpoint's ServerUrl and the endpoint itself.
                    httpClient.Setup(endpoint.ServerUrl, endpoint);

                    using (var response = await httpClient.ExecuteHttpRequestAsync(httpMethod, url, null, headers)
                                                           .ConfigureAwait(false))
                    {
                        // A null response is turned into an HttpRequestException so that it takes
                        // the same catch path as every other failure.
                        if (response == null)
                        {
                            throw new HttpRequestException("Failed to get a response from the target server");
                        }

                        // The body is read inside the response's using, since disposing an
                        // HttpResponseMessage also disposes its content. It is read whatever the
                        // status, so error bodies reach the ApiResponse too.
                        var responseContentString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        // IsSuccessStatusCode is true only for 200 to 299; a 404, for example,
                        // gives false, while the body, headers and reason phrase are still kept.
                        return new ApiResponse(response.StatusCode, response.Headers, responseContentString,
                            response.ReasonPhrase, response.IsSuccessStatusCode);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception raised inside the try ends here, including the two thrown on
                // purpose above, so none of these methods lets one propagate.
                return new ApiResponse(ex);
            }
        }

        /// <summary>
        /// Same steps as the body-less async worker, plus serializing data into the request content
        /// after the client is set up.
        /// </summary>
        private async Task<ApiResponse> ExecuteHttpRequestAsync<T>(HttpMethod httpMethod, ApiEndpoint endpoint,
            T data, IEnumerable<KeyValuePair<string, string>> parameters = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            try
            {
                if (!endpoint.IsHttpMethodAllowed(httpMethod))
                {
                    throw new NullReferenceException(
                        "The url for the mapped endpoint is null. Check the endpoint mapping configuration");
                }

                var url = endpoint.CreateRequestUrl(parameters);
                using (var httpClient = mHttpClientFactory.GetClient())
                {
                    httpClient.Setup(endpoint.ServerUrl, endpoint);

                    // Example: if DataSerializer turns new { Id = 5 } into {"Id":5}, with UTF-8
                    // encoding and application/json, the body is {"Id":5} and StringContent sets a
                    // Content-Type of application/json; charset=utf-8.
                    var content = new StringContent(endpoint.DataSerializer(data), endpoint.DataEncoding,
                        endpoint.DataContentType);

                    using (var response = await httpClient.ExecuteHttpRequestAsync(httpMethod, url, content, headers)
                                                           .ConfigureAwait(false))
                    {
                        if (response == null)
                        {
                            throw new HttpRequestException("Failed to get a response from the target server");
                        }

                        var responseContentString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        return new ApiResponse(response.StatusCode, response.Headers, responseContentString,
                            response.ReasonPhrase, response.IsSuccessStatusCode);
                    }
                }
            }
            catch (Exception ex)
            {
                return new ApiResponse(ex);
            }
        }

        /// <summary>
        /// Blocking counterpart of the body-less async worker, with the same checks, order and
        /// error wrapping.
        /// </summary>
        private ApiResponse ExecuteHttpRequest(HttpMethod httpMethod, ApiEndpoint endpoint,
            IEnumerable<KeyValuePair<string, string>> parameters = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            try
            {
                if (!endpoint.IsHttpMethodAllowed(httpMethod))
                {
                    throw new NullReferenceException(
                        "The url for the mapped endpoint is null. Check the endpoint mapping configuration");
                }

                var url = endpoint.CreateRequestUrl(parameters);
                using (var httpClient = mHttpClientFactory.GetClient())
                {
                    httpClient.Setup(endpoint.ServerUrl, endpoint);

                    using (var response = httpClient.ExecuteHttpRequest(httpMethod, url, null, headers))
                    {
                        if (response == null)
                        {
                            throw new HttpRequestException("Failed to get a response from the target server");
                        }

                        // GetAwaiter().GetResult() blocks until the body is read and rethrows the
                        // original exception, not an AggregateException, so the catch below sees
                        // the real error type.
                        var responseContentString =
                            response.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                        return new ApiResponse(response.StatusCode, response.Headers, responseContentString,
                            response.ReasonPhrase, response.IsSuccessStatusCode);
                    }
                }
            }
            catch (Exception ex)
            {
                return new ApiResponse(ex);
            }
        }

        /// <summary>
        /// Blocking counterpart of the typed async worker.
        /// </summary>
        private ApiResponse ExecuteHttpRequest<T>(HttpMethod httpMethod, ApiEndpoint endpoint,
            T data, IEnumerable<KeyValuePair<string, string>> parameters = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            try
            {
                if (!endpoint.IsHttpMethodAllowed(httpMethod))
                {
                    throw new NullReferenceException(
                        "The url for the mapped endpoint is null. Check the endpoint mapping configuration");
                }

                var url = endpoint.CreateRequestUrl(parameters);
                using (var httpClient = mHttpClientFactory.GetClient())
                {
                    httpClient.Setup(endpoint.ServerUrl, endpoint);

                    // Serialization runs inside the client's using and the try, so an exception
                    // from the serializer still disposes the client and is returned as an
                    // ApiResponse.
                    var content = new StringContent(endpoint.DataSerializer(data), endpoint.DataEncoding,
                        endpoint.DataContentType);

                    using (var response = httpClient.ExecuteHttpRequest(httpMethod, url, content, headers))
                    {
                        if (response == null)
                        {
                            throw new HttpRequestException("Failed to get a response from the target server");
                        }

                        var responseContentString = response.Content.ReadAsStringAsync().ConfigureAwait(false)
                                                            .GetAwaiter().GetResult();
                        return new ApiResponse(response.StatusCode, response.Headers, responseContentString,
                            response.ReasonPhrase, response.IsSuccessStatusCode);
                    }
                }
            }
            catch (Exception ex)
            {
                return new ApiResponse(ex);
            }
        }

        #endregion
    }
}
