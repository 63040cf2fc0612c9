/*
 * Supplies the HttpClient that RestClient takes and disposes for each request.
 */
using System.Net.Http;

namespace DallaLia.Portable.RestClient.Interfaces
{
    public interface IHttpClientFactory
    {
        #region Public Methods

        HttpClient GetClient();

        #endregion
    }
}
