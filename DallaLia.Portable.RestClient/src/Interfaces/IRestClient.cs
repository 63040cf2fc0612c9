using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using DallaLia.Portable.RestClient.Models;

namespace DallaLia.Portable.RestClient.Interfaces
{
    public interface IRestClient
    {
        #region Async

        /// <summary>
        /// Send API request
        /// </summary>
        /// <param name="endpoint">API endpoint</param>
        /// <param name="httpMethod">HTTP method</param>
        /// <param name="parameters">Optional API params</param>
        /// <param name="headers">Optional HTTP request headers</param>
        /// <returns>API response object</returns>
        Task<ApiResponse> SendRequestAsync(ApiEndpoint endpoint, HttpMethod httpMethod, IEnumerable<KeyValuePair<string, string>> parameters = null, IEnumerable<KeyValuePair<string, string>> headers = null);

        /// <summary>
        /// Send API request including request data
        /// </summary>
        /// <param name="endpoint">API endpoint</param>
        /// <param name="httpMethod">HTTP method</param>
        /// <param name="data">Data to add to the request body</param>
        /// <param name="parameters">Optional API params</param>
        /// <param name="headers">Optional HTTP request headers</param>
        /// <returns>API response object</returns>
        Task<ApiResponse> SendRequestAsync<T>(ApiEndpoint endpoint, HttpMethod httpMethod, T data, IEnumerable<KeyValuePair<string, string>> parameters = null, IEnumerable<KeyValuePair<string, string>> headers = null);

        /// <summary>
        /// Send HTTP GET request
        /// </summary>
        /// <param name="endpoint">API endpoint</param>
        /// <param name="parameters">Optional API params</param>
        /// <param name="headers">Optional HTTP request headers</param>
        /// <returns>API response object</returns>
        Task<ApiResponse> GetAsync(ApiEndpoint endpoint, IEnumerable<KeyValuePair<string, string>> parameters = null, IEnumerable<KeyValuePair<string, string>> headers = null);

        /// <summary>
        /// Send HTTP POST request
        /// </summary>
        /// <param name="endpoint">API endpoint</param>
        /// <param name="parameters">Optional API params</param>
        /// <param name="headers">Optional HTTP request headers</param>
        /// <returns>API response object</returns>
        Task<ApiResponse> PostAsync(ApiEndpoint endpoint, IEnumerable<KeyValuePair<string, string>> parameters = null, IEnumerable<KeyValuePair<string, string>> headers = null);
        
        /// <summary>
        /// Send HTTP POST request including request data
        /// </summary>
        /// <param name="endpoint">API endpoint</param>
        /// <param name="data">Data to add to the request body</param>
        /// <param name="parameters">Optional API params</param>
        /// <param name="headers">Optional HTTP request headers</param>
        /// <returns>API response object</returns>
        Task<ApiResponse> PostAsync<T>(ApiEndpoint endpoint, T data, IEnumerable<KeyValuePair<string, string>> parameters = null, IEnumerable<KeyValuePair<string, string>> headers = null);

        /// <summary>
        /// Send HTTP PUT request including request data
        /// </summary>
        /// <param name="endpoint">API endpoint</param>
        /// <param name="data">Data to add to the request body</param>
        /// <param name="parameters">Optional API params</param>
        /// <param name="headers">Optional HTTP request headers</param>
        /// <returns>API response object</returns>
        Task<ApiResponse> PutAsync<T>(ApiEndpoint endpoint, T data, IEnumerable<KeyValuePair<string, string>> parameters = null, IEnumerable<KeyValuePair<string, string>> headers = null);

        /// <summary>
        /// Send HTTP DELETE request
        /// </summary>
        /// <param name="endpoint">API endpoint</param>
        /// <param name="parameters">Optional API params</param>
        /// <param name="headers">Optional HTTP request headers</param>
        /// <returns>API response object</returns>
        Task<ApiResponse> DeleteAsync(ApiEndpoint endpoint, IEnumerable<KeyValuePair<string, string>> parameters = null, IEnumerable<KeyValuePair<string, string>> headers = null);

        /// <summary>
        /// Send HTTP PATCH request
        /// </summary>
        /// <param name="endpoint">API endpoint</param>
        /// <param name="parameters">Optional API params</param>
        /// <param name="headers">Optional HTTP request headers</param>
        /// <returns>API response object</returns>
        Task<ApiResponse> PatchAsync(ApiEndpoint endpoint, IEnumerable<KeyValuePair<string, string>> parameters = null, IEnumerable<KeyValuePair<string, string>> headers = null);

        /// <summary>
        /// Send HTTP PATCH request including request data
        /// </summary>
        /// <param name="endpoint">API endpoint</param>
        /// <param name="data">Data to add to the request body</param>
        /// <param name="parameters">Optional API params</param>
        /// <param name="headers">Optional HTTP request headers</param>
        /// <returns>API response object</returns>
        Task<ApiResponse> PatchAsync<T>(ApiEndpoint endpoint, T data, IEnumerable<KeyValuePair<string, string>> parameters = null, IEnumerable<KeyValuePair<string, string>> headers = null);

        #endregion Async

        #region Sync

        /// <summary>
        /// Send API request
        /// </summary>
        /// <param name="endpoint">API endpoint</param>
        /// <param name="httpMethod">HTTP method</param>
        /// <param name="parameters">Optional API params</param>
        /// <param name="headers">Optional HTTP request headers</param>
        /// <returns>API response object</returns>
        ApiResponse SendRequest(ApiEndpoint endpoint, HttpMethod httpMethod, IEnumerable<KeyValuePair<string, string>> parameters = null, IEnumerable<KeyValuePair<string, string>> headers = null);

        /// <summary>
        /// Send API request including request data
        /// </summary>
        /// <param name="endpoint">API endpoint</param>
        /// <param name="httpMethod">HTTP method</param>
        /// <param name="data">Data to add to the request body</param>
        /// <param name="parameters">Optional API params</param>
        /// <param name="headers">Optional HTTP request headers</param>
        /// <returns>API response object</returns>
        ApiResponse SendRequest<T>(ApiEndpoint endpoint, HttpMethod httpMethod, T data, IEnumerable<KeyValuePair<string, string>> parameters = null, IEnumerable<KeyValuePair<string, string>> headers = null);

        /// <summary>
        /// Send HTTP GET request
        /// </summary>
        /// <param name="endpoint">API endpoint</param>
        /// <param name="parameters">Optional API params</param>
        /// <param name="headers">Optional HTTP request headers</param>
        /// <returns>API response object</returns>
        ApiResponse Get(ApiEndpoint endpoint, IEnumerable<KeyValuePair<string, string>> parameters = null, IEnumerable<KeyValuePair<string, string>> headers = null);

        /// <summary>
        /// Send HTTP POST request
        /// </summary>
        /// <param name="endpoint">API endpoint</param>
        /// <param name="parameters">Optional API params</param>
        /// <param name="headers">Optional HTTP request headers</param>
        /// <returns>API response object</returns>
        ApiResponse Post(ApiEndpoint endpoint, IEnumerable<KeyValuePair<string, string>> parameters = null, IEnumerable<KeyValuePair<string, string>> headers = null);
        
        /// <summary>
        /// Send HTTP POST request including request data
        /// </summary>
        /// <param name="endpoint">API endpoint</param>
        /// <param name="data">Data to add to the request body</param>
        /// <param name="parameters">Optional API params</param>
        /// <param name="headers">Optional HTTP request headers</param>
        /// <returns>API response object</returns>
        ApiResponse Post<T>(ApiEndpoint endpoint, T data, IEnumerable<KeyValuePair<string, string>> parameters = null, IEnumerable<KeyValuePair<string, string>> headers = null);

        /// <summary>
        /// Send HTTP PUT request including request data
        /// </summary>
        /// <param name="endpoint">API endpoint</param>
        /// <param name="data">Data to add to the request body</param>
        /// <param name="parameters">Optional API params</param>
        /// <param name="headers">Optional HTTP request headers</param>
        /// <returns>API response object</returns>
        ApiResponse Put<T>(ApiEndpoint endpoint, T data, IEnumerable<KeyValuePair<string, string>> parameters = null, IEnumerable<KeyValuePair<string, string>> headers = null);

        /// <summary>
        /// Send HTTP DELETE request
        /// </summary>
        /// <param name="endpoint">API endpoint</param>
        /// <param name="parameters">Optional API params</param>
        /// <param name="headers">Optional HTTP request headers</param>
        /// <returns>API response object</returns>
        ApiResponse Delete(ApiEndpoint endpoint, IEnumerable<KeyValuePair<string, string>> parameters = null, IEnumerable<KeyValuePair<string, string>> headers = null);

        /// <summary>
        /// Send HTTP PATCH request
        /// </summary>
        /// <param name="endpoint">API endpoint</param>
        /// <param name="parameters">Optional API params</param>
        /// <param name="headers">Optional HTTP request headers</param>
        /// <returns>API response object</returns>
        ApiResponse Patch(ApiEndpoint endpoint, IEnumerable<KeyValuePair<string, string>> parameters = null, IEnumerable<KeyValuePair<string, string>> headers = null);

        /// <summary>
        /// Send HTTP PATCH request including request data
        /// </summary>
        /// <param name="endpoint">API endpoint</param>
        /// <param name="data">Data to add to the request body</param>
        /// <param name="parameters">Optional API params</param>
        /// <param name="headers">Optional HTTP request headers</param>
        /// <returns>API response object</returns>
        ApiResponse Patch<T>(ApiEndpoint endpoint, T data, IEnumerable<KeyValuePair<string, string>> parameters = null, IEnumerable<KeyValuePair<string, string>> headers = null);

        #endregion Sync
    }
}
