using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Norritor.PPM.Mobile.Shared;
using Xunit;

namespace Norritor.PPM.Tests
{
    // The server stand-in started in-process on a free loopback port, with its own state folder
    // (and the given seed folder, else the shipped one); the shared library is pointed at it through PPM_API_BASE_URL while the tests run.
    public sealed class ServerTestHost : IDisposable
    {
        private readonly WebApplication app;

        public ServerTestHost()
            : this(null)
        {
        }

        internal ServerTestHost(string dataDir)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            this.Url = $"http://127.0.0.1:{port}";
            this.StateDir = Path.Combine(Path.GetTempPath(), "ppm-server-tests-" + Guid.NewGuid().ToString("N"));
            this.app = PestAppServer.Program.Build(new[] { "--urls", this.Url, "--state", this.StateDir }.Concat(dataDir == null ? new string[0] : new[] { "--data", dataDir }).ToArray());
            this.app.StartAsync().GetAwaiter().GetResult();
            Environment.SetEnvironmentVariable("PPM_API_BASE_URL", this.Url + "/api/{0}");
        }

        public string Url { get; }

        public string StateDir { get; }

        // A user row as the server keeps it (codes and temporary passwords included).
        public JsonObject User(string email) => this.Table("users").OfType<JsonObject>().Single(x => (string)x["EmailAddress"] == email);

        // One table of the server's saved state (empty while it holds no row).
        public JsonArray Table(string name) => JsonNode.Parse(File.ReadAllText(Path.Combine(this.StateDir, "state.json")))[name]?.AsArray() ?? new JsonArray();

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PPM_API_BASE_URL", null);
            this.app.StopAsync().GetAwaiter().GetResult();
            try { Directory.Delete(this.StateDir, true); } catch (IOException) { }
        }
    }

    public sealed class ServerTestProgress : IDownloadProgress
    {
        public void OnDownloadProgressChange(decimal val) { }
        public void OnStatusChanged(string statusMsg) { }
        public void OnFailure(string errorMsg) { }
    }
}
