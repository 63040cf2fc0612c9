using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Norritor.PPM.Mobile.Shared;
using Norritor.PPM.Device;

namespace Norritor.PPM.Tests
{
    // The app on the device, in-process, against the server stand-in on a free loopback port,
    // with a fresh data folder; tests drive it by the device's commands.
    public sealed class AppTestHost : IDisposable
    {
        private readonly string dataFolder = Path.Combine(Path.GetTempPath(), "ppm-device-" + Guid.NewGuid().ToString("N"));

        public AppTestHost()
        {
            // A new process on a device: the shared library's session starts empty.
            typeof(AppSession).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, Activator.CreateInstance(typeof(AppSession), true));
            // ... and so does the app's cached preferences file.
            Type.GetType("Norritor.PPM.Mobile.Android.Utilities.SharedPreferenceUtils, Norritor.PPM.Mobile.Android")
                .GetField("prefs", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            this.Server = new ServerTestHost();
            this.Device = new DeviceCommands(this.dataFolder);
            this.Device.Start();
            this.Run("wait 3000");
        }

        public ServerTestHost Server { get; }

        public DeviceCommands Device { get; }

        // Runs the commands in order and returns what the last one printed.
        public string Run(params string[] lines) => lines.Select(this.Device.Execute).ToList().LastOrDefault();

        public void Dispose()
        {
            this.Server.Dispose();
            try { Directory.Delete(this.dataFolder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }
}
