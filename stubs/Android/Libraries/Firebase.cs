// Stand-in for the Android platform: Firebase (app, analytics, crashlytics, instance id,
// messaging), Google Play services availability and the Azure notification hub. Calls are
// recorded in Android.StandIn.ServiceLog; messaging delivers what the device pushes.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Android.StandIn
{
    /// <summary>The calls the app made to the outside services (analytics, crash reports, push hub), in order.</summary>
    public static class ServiceLog
    {
        static readonly List<string> calls = new List<string>();

        public static IReadOnlyList<string> Calls
        {
            get
            {
                lock (calls)
                {
                    return calls.ToList();
                }
            }
        }

        internal static void Record(string call)
        {
            lock (calls)
            {
                calls.Add(call);
            }
        }

        internal static string Format(Bundle bundle)
        {
            if (bundle == null)
            {
                return "{}";
            }
            return "{" + string.Join(", ", bundle.KeySet().OrderBy(k => k, global::System.StringComparer.Ordinal).Select(k => k + "=" + bundle.Get(k))) + "}";
        }
    }
}

namespace Firebase
{
    public sealed class FirebaseApp : Java.Lang.Object
    {
        static FirebaseApp instance;

        FirebaseApp()
        {
        }

        /// <summary>Initialises the default app once; later calls return it.</summary>
        public static FirebaseApp InitializeApp(Context context)
        {
            lock (typeof(FirebaseApp))
            {
                if (instance == null)
                {
                    instance = new FirebaseApp();
                    Android.StandIn.ServiceLog.Record("FirebaseApp.InitializeApp");
                }
                return instance;
            }
        }
    }
}

namespace Firebase.Analytics
{
    public sealed class FirebaseAnalytics : Java.Lang.Object
    {
        static readonly FirebaseAnalytics instance = new FirebaseAnalytics();

        FirebaseAnalytics()
        {
        }

        public static FirebaseAnalytics GetInstance(Context context)
        {
            return instance;
        }

        public void LogEvent(string name, Bundle parameters)
        {
            // The event is only appended to the service log, with its parameters sorted by key;
            // nothing is sent anywhere.
            Android.StandIn.ServiceLog.Record("FirebaseAnalytics.LogEvent " + name + " " + Android.StandIn.ServiceLog.Format(parameters));
        }

        public void SetUserProperty(string name, string value)
        {
            Android.StandIn.ServiceLog.Record("FirebaseAnalytics.SetUserProperty " + name + "=" + value);
        }

        public static class Param
        {
            public const string ScreenName = "screen_name";
        }
    }
}

namespace Firebase.Crashlytics
{
    public sealed class FirebaseCrashlytics : Java.Lang.Object
    {
        FirebaseCrashlytics()
        {
        }

        public static FirebaseCrashlytics Instance { get; } = new FirebaseCrashlytics();

        public void SetUserId(string identifier)
        {
            Android.StandIn.ServiceLog.Record("FirebaseCrashlytics.SetUserId " + identifier);
        }

        public void SetCrashlyticsCollectionEnabled(bool enabled)
        {
            Android.StandIn.ServiceLog.Record("FirebaseCrashlytics.SetCrashlyticsCollectionEnabled " + enabled);
        }
    }
}

namespace Firebase.Iid
{
    /// <summary>The app instance's push token: made on first use, kept in the device's data folder until deleted.</summary>
    public sealed class FirebaseInstanceId : Java.Lang.Object
    {
        FirebaseInstanceId()
        {
        }

        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        static string TokenFile => Path.Combine(Android.StandIn.Host.DataFolder ?? Path.GetTempPath(), "firebase_token");

        /// <summary>The token; a new one is handed to the app's FirebaseInstanceIdService.OnTokenRefresh, as the system does.</summary>
        public string Token
        {
            get
            {
                string token;
                lock (this)
                {
                    // The token is made locally from two GUIDs and returned at once, while the
                    // real getter can return null when the token has not been fetched yet.
                    if (File.Exists(TokenFile))
                    {
                        return File.ReadAllText(TokenFile).Trim();
                    }
                    token = global::System.Guid.NewGuid().ToString("N") + ":" + global::System.Guid.NewGuid().ToString("N");
                    Directory.CreateDirectory(Path.GetDirectoryName(TokenFile));
                    File.WriteAllText(TokenFile, token);
                }
                var serviceType = Android.StandIn.Host.Application == null ? null
                    : Android.StandIn.Host.AppTypes().FirstOrDefault(t => typeof(FirebaseInstanceIdService).IsAssignableFrom(t) && !t.IsAbstract);
                if (serviceType != null)
                {
                    global::System.Threading.Tasks.Task.Run(() =>
                    {
                        try
                        {
                            var service = (FirebaseInstanceIdService)global::System.Activator.CreateInstance(serviceType, true);
                            service.AttachBase(Android.StandIn.Host.Application);
                            service.OnTokenRefresh();
                        }
                        catch (global::System.Exception e)
                        {
                            Android.StandIn.Host.AddError(e);
                        }
                    });
                }
                return token;
            }
        }

        /// <summary>Forgets the instance and its token; the next Token read makes a new one.</summary>
        public void DeleteInstanceId()
        {
            lock (this)
            {
                File.Delete(TokenFile);
            }
            Android.StandIn.ServiceLog.Record("FirebaseInstanceId.DeleteInstanceId");
        }
    }

    /// <summary>Told when the push token changes.</summary>
    public class FirebaseInstanceIdService : Android.App.Service
    {
        public virtual void OnTokenRefresh()
        {
        }
    }
}

namespace Firebase.Messaging
{
    /// <summary>A pushed message: its data pairs and, when sent with one, its notification.</summary>
    public class RemoteMessage : Java.Lang.Object
    {
        readonly Notification notification;

        public RemoteMessage(IDictionary<string, string> data)
            : this(data, null, null)
        {
        }

        public RemoteMessage(IDictionary<string, string> data, string from, Notification notification)
        {
            Data = new Dictionary<string, string>(data ?? new Dictionary<string, string>());
            From = from;
            this.notification = notification;
        }

        public IDictionary<string, string> Data { get; }

        public string From { get; }

        public Notification GetNotification()
        {
            return notification;
        }

        public class Notification : Java.Lang.Object
        {
            public Notification(string title, string body)
            {
                Title = title;
                Body = body;
            }

            public string Title { get; }

            public string Body { get; }
        }
    }

    /// <summary>Receives the pushed messages the device delivers.</summary>
    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }
    }
}

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
        public const int ServiceVersionUpdateRequired = 2;
        public const int ServiceDisabled = 3;
        public const int ServiceInvalid = 9;
        public const int ServiceUpdating = 18;
    }

    /// <summary>Play services are present and current on the device.</summary>
    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Context context)
        {
            // Always Success in this stub and the context is ignored; on Android the result
            // depends on the state of Play services on the device.
            return ConnectionResult.Success;
        }

        public bool IsUserResolvableError(int errorCode)
        {
            return errorCode == ConnectionResult.ServiceMissing || errorCode == ConnectionResult.ServiceVersionUpdateRequired
                || errorCode == ConnectionResult.ServiceDisabled || errorCode == ConnectionResult.ServiceInvalid
                || errorCode == ConnectionResult.ServiceUpdating;
        }

        public string GetErrorString(int errorCode)
        {
            switch (errorCode)
            {
                case ConnectionResult.Success: return "SUCCESS";
                case ConnectionResult.ServiceMissing: return "SERVICE_MISSING";
                case ConnectionResult.ServiceVersionUpdateRequired: return "SERVICE_VERSION_UPDATE_REQUIRED";
                case ConnectionResult.ServiceDisabled: return "SERVICE_DISABLED";
                case ConnectionResult.ServiceInvalid: return "SERVICE_INVALID";
                case ConnectionResult.ServiceUpdating: return "SERVICE_UPDATING";
                default: return "UNKNOWN_ERROR_CODE(" + errorCode + ")";
            }
        }
    }
}

namespace WindowsAzure.Messaging
{
    public class Registration : Java.Lang.Object
    {
        internal Registration(string registrationId)
        {
            RegistrationId = registrationId;
        }

        public string RegistrationId { get; }
    }

    /// <summary>A notification hub client; a push handle keeps its registration id while the program runs.</summary>
    public class NotificationHub : Java.Lang.Object
    {
        static readonly Dictionary<string, string> registrations = new Dictionary<string, string>();
        readonly string hubPath;

        public NotificationHub(string notificationHubPath, string connectionString, Context context)
        {
            hubPath = notificationHubPath;
        }

        public Registration Register(string pnsHandle, params string[] tags)
        {
            if (string.IsNullOrEmpty(pnsHandle))
            {
                throw new global::System.ArgumentException("pnsHandle");
            }
            string id;
            lock (registrations)
            {
                // Registrations live only in this process's memory, keyed by hub path and handle;
                // the connection string is never used and no hub is contacted, so a handle keeps
                // its id only until the program ends.
                string key = hubPath + "\n" + pnsHandle;
                if (!registrations.TryGetValue(key, out id))
                {
                    id = global::System.Guid.NewGuid().ToString();
                    registrations[key] = id;
                }
            }
            Android.StandIn.ServiceLog.Record("NotificationHub.Register " + hubPath + " " + pnsHandle + " [" + string.Join(",", tags ?? new string[0]) + "]");
            return new Registration(id);
        }
    }
}
