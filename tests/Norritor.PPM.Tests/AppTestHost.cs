using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;
using Norritor.PPM.Mobile.Shared;
using Norritor.PPM.Device;
using Xunit;

namespace Norritor.PPM.Tests
{
    // The app on the device, in-process, against the server stand-in on a free loopback port,
    // with a fresh data folder (and the server's seed folder when one is given); tests drive it by the device's commands.
    public sealed class AppTestHost : IDisposable
    {
        private readonly string dataFolder = Path.Combine(Path.GetTempPath(), "ppm-device-" + Guid.NewGuid().ToString("N"));

        public AppTestHost(string serverData = null)
        {
            // A new process on a device: the shared library's session starts empty.
            typeof(AppSession).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, Activator.CreateInstance(typeof(AppSession), true));
            // ... and the app's cached preferences are read afresh from the new data folder.
            typeof(Norritor.PPM.Mobile.Android.Utilities.SharedPreferenceUtils).GetField("prefs", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            this.Server = new ServerTestHost(serverData);
            this.Device = new DeviceCommands(this.dataFolder);
            this.Device.Start();
            this.Run("wait 3000");
        }

        public ServerTestHost Server { get; }

        public DeviceCommands Device { get; }

        // Runs the commands in order and returns what the last one printed.
        public string Run(params string[] lines) => lines.Select(this.Device.Execute).ToList().LastOrDefault();

        // A user made on the server as sign-up would, in North America (verified with its activation code unless asked otherwise)
        // or France, reading the country's own language unless another is given; returns the user's access token.
        public string Register(string email, bool northAmerica, string password = "Secret123", int? languageId = null, bool verify = true, bool acceptTerms = true)
        {
            var code = northAmerica ? "NA" : "FR";
            var body = new JsonObject
            {
                ["EmailAddress"] = email, ["Password"] = password, ["FirstName"] = "Ann", ["LastName"] = "Martin",
                ["CountryId"] = northAmerica ? 1 : 2, ["LanguageId"] = languageId ?? (northAmerica ? 1 : 2), ["Zip"] = northAmerica ? "78701" : "75001",
                ["BusinessId"] = northAmerica ? 1 : 5, ["IsTCAccepted"] = acceptTerms, ["IsPolicyAccepted"] = true,
                ["SecurityAnswers"] = new JsonArray(new JsonObject { ["SecurityQuestionId"] = 3, ["Answer"] = "Rex" }),
                ["Markets"] = new JsonArray(new JsonObject { ["MarketId"] = northAmerica ? 1 : 10 })
            };
            using (var http = new HttpClient())
            {
                var response = http.PostAsync(this.Server.Url + "/api/" + code + "/Account/Register", new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json")).Result;
                response.EnsureSuccessStatusCode();
                if (northAmerica && verify)
                {
                    var otp = (string)this.Server.User(email)["ActivationCode"];
                    http.GetStringAsync(this.Server.Url + "/api/NA/Account/ValidateTokenForNa?email=" + email + "&otp=" + otp).Wait();
                }
                return (string)JsonNode.Parse(response.Content.ReadAsStringAsync().Result)["AccessToken"];
            }
        }

        // Registers the user, then chooses the country (and for France the language in that row) on the device and logs in
        // through the login screen up to Home, failing on the first command the device refuses; returns the access token.
        public string SignIn(string email, bool northAmerica, string password = "Secret123", int languageRow = 0)
        {
            var token = this.Register(email, northAmerica, password);
            var steps = northAmerica
                ? new[] { "item countryrecyclerview 0", "tap textViewNext", "wait" }
                : new[] { "item countryrecyclerview 1", "tap textViewNext", "wait", "item languagerecyclerview " + languageRow, "tap textViewNext", "wait" };
            var output = string.Empty;
            foreach (var line in steps.Concat(new[] { "tap loginbtn", "wait", "type emailEtext " + email, "type passwordEtext " + password, "tap loginbtn", "wait 3000", "screen" }))
            {
                output = this.Run(line);
                Assert.False(output.StartsWith("error", StringComparison.Ordinal), line + " -> " + output);
            }
            Assert.Contains("activity: HomeActivity", output);
            return token;
        }

        public void Dispose()
        {
            this.Server.Dispose();
            try { Directory.Delete(this.dataFolder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }
}
