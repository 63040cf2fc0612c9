// Stand-in for the Android platform: the Xamarin.Essentials members the app calls (device
// version, permissions, platform init), and the namespaces the app imports without using a type
// from them (App Center, Org.Json, PdfPrint, the Azure hub binding, and a few platform ones).
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>The device's platform version, from the Android release (Build.VERSION.Release).</summary>
    public static class DeviceInfo
    {
        public static global::System.Version Version
        {
            get
            {
                string release = Android.OS.Build.VERSION.Release ?? string.Empty;
                if (int.TryParse(release, out var major))
                {
                    return new global::System.Version(major, 0);
                }
                return global::System.Version.TryParse(release, out var version) ? version : new global::System.Version(0, 0);
            }
        }
    }

    public enum PermissionStatus
    {
        Unknown = 0,
        Denied = 1,
        Disabled = 2,
        Granted = 3,
        Restricted = 4,
    }

    /// <summary>Runtime permissions: the device grants every one.</summary>
    public static class Permissions
    {
        public abstract class BasePermission
        {
        }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return Task.FromResult(PermissionStatus.Granted);
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return Task.FromResult(PermissionStatus.Granted);
        }
    }

    public static class Platform
    {
        /// <summary>Nothing to set up on the stand-in.</summary>
        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle)
        {
        }
    }
}

namespace Microsoft.AppCenter
{
    internal static class LibrariesNamespaceMarker
    {
    }
}

namespace Microsoft.AppCenter.Analytics
{
    internal static class LibrariesNamespaceMarker
    {
    }
}

namespace Microsoft.AppCenter.Crashes
{
    internal static class LibrariesNamespaceMarker
    {
    }
}

namespace Org.Json
{
    internal static class LibrariesNamespaceMarker
    {
    }
}

namespace PdfPrint
{
    internal static class LibrariesNamespaceMarker
    {
    }
}

namespace Xamarin.Azure.NotificationHubs.Android
{
    internal static class LibrariesNamespaceMarker
    {
    }
}

namespace Java.Interop
{
    internal static class LibrariesNamespaceMarker
    {
    }
}

namespace Java.Security
{
    internal static class LibrariesNamespaceMarker
    {
    }
}

namespace Java.Security.Cert
{
    internal static class LibrariesNamespaceMarker
    {
    }
}

namespace Java.Chrono
{
    internal static class LibrariesNamespaceMarker
    {
    }
}

namespace Android.App.Usage
{
    internal static class LibrariesNamespaceMarker
    {
    }
}

namespace Android.Icu.Util
{
    internal static class LibrariesNamespaceMarker
    {
    }
}

namespace Android.Views.Animations
{
    internal static class LibrariesNamespaceMarker
    {
    }
}

namespace Google.Android.Material.FloatingActionButton
{
    internal static class LibrariesNamespaceMarker
    {
    }
}
