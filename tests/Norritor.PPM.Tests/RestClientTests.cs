/*
 * Sends RestClient requests to a one-shot HttpListener on a loopback port, and to a port where
 * nothing listens. This shows how status, body and transport failure come back in an ApiResponse.
 */
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using DallaLia.Portable.RestClient.Client;
using DallaLia.Portable.RestClient.Models;
using Xunit;

namespace Norritor.PPM.Tests
{
    public class RestClientTests
    {
        /// <summary>
        /// Binding to port 0 makes the OS pick a free port. The method reads that port and releases
        /// it for the test.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Theory]
        [InlineData(200, true)]
        [InlineData(404, false)]
        public async Task A_request_comes_back_with_the_servers_status_and_body(int status, bool isSuccessStatus)
        {
            int port = FreePort();
            using (var server = new HttpListener())
            {
                server.Prefixes.Add($"http://127.0.0.1:{port}/");
                server.Start();
                // Serves one request in the background and echoes the method, the path with query,
                // and the body. This lets the assertions see exactly what the client sent.
                var served = Task.Run(async () =>
                {
                    var context = await server.GetContextAsync();
                    string body = await new System.IO.StreamReader(context.Request.InputStream).ReadToEndAsync();
                    byte[] reply = System.Text.Encoding.UTF8.GetBytes(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " " + body);
                    context.Response.StatusCode = status;
                    await context.Response.OutputStream.WriteAsync(reply, 0, reply.Length);
                    context.Response.Close();
                });

                var endpoint = new ApiEndpoint($"http://127.0.0.1:{port}/api", "Account/Login", HttpMethod.Post);
                ApiResponse response = await new RestClient(new DefaultHttpClientFactory()).PostAsync(endpoint, new { Username = "a" },
                    new[] { new System.Collections.Generic.KeyValuePair<string, string>("code", "EN") });
                // Awaiting the serving task raises any exception thrown while the request was
                // handled.
                await served;

                // HasRequestSucceeded only says that a reply arrived, so a 404 still counts.
                // IsSuccessStatusCode is what follows the status.
                Assert.True(response.HasRequestSucceeded);
                Assert.Equal(isSuccessStatus, response.IsSuccessStatusCode);
                Assert.Equal((HttpStatusCode)status, response.StatusCode);
                // The base URL and path are joined with a slash, the key-value pair becomes the
                // query string, and the object is sent as JSON.
                Assert.Equal("POST /api/Account/Login?code=EN {\"Username\":\"a\"}", response.RawData);
            }
        }

        [Fact]
        public void A_refused_connection_comes_back_as_a_failed_response()
        {
            var endpoint = new ApiEndpoint($"http://127.0.0.1:{FreePort()}/api", "Master/Pests", HttpMethod.Get);

            // Nothing listens on the fresh port, so the connection is refused. This call is the
            // synchronous Get.
            ApiResponse response = new RestClient(new DefaultHttpClientFactory()).Get(endpoint);

            // The failure is carried in the response instead of being thrown: Error holds the
            // HttpRequestException, and there is no JSON to read.
            Assert.False(response.HasRequestSucceeded);
            Assert.IsAssignableFrom<HttpRequestException>(response.Error);
            Assert.Null(response.GetJsonDataAs<object>());
        }
    }
}
