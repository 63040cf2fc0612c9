/*
 * Supplies each caller with a new HttpClient built on a fresh HttpClientHandler.
 */
using System.Net.Http;

using DallaLia.Portable.RestClient.Interfaces;

namespace DallaLia.Portable.RestClient.Client
{
    public sealed class DefaultHttpClientFactory : IHttpClientFactory
    {
        public HttpClient GetClient()
        {
            return new HttpClient(new HttpClientHandler());
        }
    }
}
