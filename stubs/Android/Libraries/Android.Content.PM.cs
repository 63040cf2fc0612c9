// Stand-in for the Android platform: Android.Content.PM (package information read from the app's
// AndroidManifest.xml, permission results, activity attribute enums).
using System.IO;
using System.Xml.Linq;

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    /// <summary>The package name and version of the app, from its AndroidManifest.xml.</summary>
    internal static class AppManifest
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        static XElement root;
        static bool loaded;

        /// <summary>The manifest's root element, looked for beside the program and under Properties/; null when absent.</summary>
        static XElement Root
        {
            get
            {
                if (!loaded)
                {
                    loaded = true;
                    foreach (var candidate in new[] { "AndroidManifest.xml", Path.Combine("Properties", "AndroidManifest.xml") })
                    {
                        string path = Path.Combine(global::System.AppContext.BaseDirectory, candidate);
                        if (File.Exists(path))
                        {
                            root = XDocument.Load(path).Root;
                            break;
                        }
                    }
                }
                return root;
            }
        }

        static global::System.Reflection.AssemblyName AppAssemblyName => Android.StandIn.Host.AppAssembly?.GetName();

        /// <summary>The manifest's package, else the app assembly's name in lower case.</summary>
        public static string PackageName => (string)Root?.Attribute("package") ?? AppAssemblyName?.Name.ToLowerInvariant();

        /// <summary>The manifest's version name, else the app assembly's version.</summary>
        public static string VersionName => (string)Root?.Attribute(AndroidNs + "versionName") ?? AppAssemblyName?.Version?.ToString(2);
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        public string PackageName { get; set; } = AppManifest.PackageName;
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }

        public string VersionName { get; set; }
    }

    /// <summary>Knows one package: the app itself.</summary>
    public class PackageManager : Java.Lang.Object
    {
        /// <summary>The app's package information; another package name is not installed.</summary>
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            if (packageName != AppManifest.PackageName)
            {
                throw new NameNotFoundException(packageName);
            }
            return new PackageInfo
            {
                PackageName = packageName,
                VersionName = AppManifest.VersionName,
            };
        }
    }

    public class NameNotFoundException : Java.Lang.Exception
    {
        public NameNotFoundException(string name)
            : base(name)
        {
        }
    }
}
