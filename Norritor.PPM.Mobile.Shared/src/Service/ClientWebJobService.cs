/*
 * Eagerly created singleton client for the web-job API. It uses the default HttpClientHelper from
 * BaseService. One call fetches a job through a GET with version=2, and the other posts job
 * details and returns the bool read from the response.
 */
using Norritor.PPM.Mobile.Shared.Models;

namespace Norritor.PPM.Mobile.Shared.Service
{
    public class ClientWebJobService : BaseService
    {
        private ClientWebJobService()
        {

        }

        private static ClientWebJobService instance = new ClientWebJobService();

        public static ClientWebJobService Instance
        {
            get { return instance; }
        }

        public ClientWebJob GetWebJob()
        {
            return HttpClient.GetJson<ClientWebJob>("/ClientWebJob/GenerateWebJob?version=2");
        }

        public bool UpdateCountryJobStatus(ClientWebJobDetails jobDetails)
        {
            return HttpClient.PostJson<ClientWebJobDetails,bool>("/ClientWebJob/UpdateCountryJobStatus/",jobDetails);

        }
    }
}
