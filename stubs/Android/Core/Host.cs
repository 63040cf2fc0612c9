// Stand-in for the Android platform: the host that runs the app in-process (activities, back stack,
// dialogs, toasts, outgoing intents, pick requests, connectivity, broadcasts, pushes) for the device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Views;

namespace Android.StandIn
{
    /// <summary>A StartActivityForResult that only a user outside the app can answer (pick or capture).</summary>
    public sealed class PendingRequest
    {
        internal PendingRequest(object target, int requestCode, Intent intent)
        {
            Target = target;
            RequestCode = requestCode;
            Intent = intent;
        }

        /// <summary>The activity or fragment that asked.</summary>
        public object Target { get; }
        public int RequestCode { get; }
        public Intent Intent { get; }
    }

    public static class Host
    {
        static readonly object gate = new object();
        static readonly List<Activity> stack = new List<Activity>();
        static readonly List<Dialog> dialogs = new List<Dialog>();
        static readonly List<string> toasts = new List<string>();
        static readonly List<Intent> outgoing = new List<Intent>();
        static readonly List<PendingRequest> requests = new List<PendingRequest>();
        static readonly List<string> errors = new List<string>();
        static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> receivers = new List<(BroadcastReceiver, IntentFilter)>();
        static readonly Dictionary<BroadcastReceiver, Context> receiverOwners = new Dictionary<BroadcastReceiver, Context>();
        static readonly List<Notification> notifications = new List<Notification>();
        static UiLoop ui;
        static volatile bool connected = true;
        static readonly System.Net.IWebProxy onlineProxy = System.Net.Http.HttpClient.DefaultProxy;

        public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";

        public static Assembly AppAssembly { get; private set; }
        public static string DataFolder { get; private set; }
        public static Application Application { get; private set; }
        public static bool Connected => connected;

        public static UiLoop Ui => ui ??= CreateLoop();

        static UiLoop CreateLoop()
        {
            var loop = new UiLoop();
            loop.Error += e => AddError(e);
            return loop;
        }

        /// <summary>Prepares the host for the app: its assembly and the device's data folder (HOME points there).</summary>
        public static void Initialize(Assembly appAssembly, string dataDir)
        {
            AppAssembly = appAssembly;
            DataFolder = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(DataFolder);
            Environment.SetEnvironmentVariable("HOME", DataFolder);
            // The app's personal folder (Environment.SpecialFolder.Personal) exists from the start, as on Android.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify));
            ResourceTable.Reset(appAssembly);
            lock (gate)
            {
                stack.Clear();
                dialogs.Clear();
                toasts.Clear();
                outgoing.Clear();
                requests.Clear();
                errors.Clear();
                receivers.Clear();
                receiverOwners.Clear();
                notifications.Clear();
            }
            connected = true;
            System.Net.Http.HttpClient.DefaultProxy = onlineProxy;
            Application = null;
            Ui.Restart();
        }

        /// <summary>Creates the app's [Application] class and starts its MainLauncher activity.</summary>
        public static void Launch()
        {
            var types = AppTypes();
            var appType = types.FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null)
                ?? types.FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && !t.IsAbstract)
                ?? typeof(Application);
            var main = types.FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException("no activity with MainLauncher = true");
            Ui.Invoke(() =>
            {
                Application = (Application)Activator.CreateInstance(appType, true);
                Application.OnCreate();
            });
            var intent = new Intent(Application, main);
            intent.SetAction(Intent.ActionMain);
            StartActivity(Application, intent, -1, null);
        }

        public static Type[] AppTypes()
        {
            try { return AppAssembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
        }

        // ---- UI queue ----

        public static void Post(Action action) => Ui.Post(action);
        public static void PostDelayed(Action action, long delayMillis) => Ui.PostDelayed(action, delayMillis);
        public static void RunOnUi(Action action) => Ui.Invoke(action);
        public static T RunOnUi<T>(Func<T> func) => Ui.Invoke(func);
        public static bool WaitIdle(int idleMillis = 500, int timeoutMillis = 60000) => Ui.WaitIdle(idleMillis, timeoutMillis);
        public static bool IsUiThread => ui != null && ui.IsCurrent;

        // ---- what the screen shows ----

        public static IReadOnlyList<Activity> Activities { get { lock (gate) { return stack.ToList(); } } }
        public static Activity CurrentActivity { get { lock (gate) { return stack.LastOrDefault(); } } }
        public static IReadOnlyList<Dialog> Dialogs { get { lock (gate) { return dialogs.ToList(); } } }

        /// <summary>The open dialogs of the current activity (a dialog shows in its own activity's window).</summary>
        public static IReadOnlyList<Dialog> ShownDialogs
        {
            get
            {
                var current = CurrentActivity;
                // Dialogs whose context is not an activity show here over whatever activity is
                // current. Android refuses to show such a dialog, throwing a BadTokenException,
                // unless it is given a system window type.
                lock (gate) { return dialogs.Where(d => d.Context == current || !(d.Context is Activity)).ToList(); }
            }
        }
        public static IReadOnlyList<Intent> OutgoingIntents { get { lock (gate) { return outgoing.ToList(); } } }
        public static IReadOnlyList<PendingRequest> PendingRequests { get { lock (gate) { return requests.ToList(); } } }
        public static IReadOnlyList<string> Notifications { get { lock (gate) { return notifications.Select(n => n.ToString()).ToList(); } } }
        public static IReadOnlyList<string> Errors { get { lock (gate) { return errors.ToList(); } } }

        /// <summary>Toasts and snackbars shown since the last call.</summary>
        public static IReadOnlyList<string> TakeToasts()
        {
            lock (gate)
            {
                var list = toasts.ToList();
                toasts.Clear();
                return list;
            }
        }

        /// <summary>Exceptions the app's UI work threw since the last call.</summary>
        public static IReadOnlyList<string> TakeErrors()
        {
            lock (gate)
            {
                var list = errors.ToList();
                errors.Clear();
                return list;
            }
        }

        public static void ClearOutgoingIntents() { lock (gate) { outgoing.Clear(); } }

        internal static void AddToast(string text) { lock (gate) { toasts.Add(text); } }
        internal static void AddNotification(Notification notification) { lock (gate) { notifications.Add(notification); } }

        /// <summary>Taps the notification whose text or title is given: it goes away and its intent starts.</summary>
        public static bool OpenNotification(string text)
        {
            Notification hit;
            lock (gate)
            {
                hit = notifications.LastOrDefault(n => string.Equals(n.Text, text, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(n.Title, text, StringComparison.OrdinalIgnoreCase) || string.Equals(n.ToString(), text, StringComparison.OrdinalIgnoreCase));
                if (hit == null) { return false; }
                // The notification goes away on every tap here, whether or not it was built with
                // auto-cancel. Android keeps a tapped notification unless auto-cancel is set.
                notifications.Remove(hit);
            }
            // The content intent is always started as an activity here, even when it wraps a
            // broadcast or a service. Android would send such a PendingIntent as a broadcast or
            // start it as a service.
            if (hit.ContentIntent != null) { StartActivity(Application, hit.ContentIntent.Intent, -1, null); }
            return true;
        }
        internal static void AddError(Exception e)
        {
            lock (gate) { errors.Add(e.GetType().Name + ": " + e.Message); }
            Console.Error.WriteLine("[app error] " + e);
        }
        internal static void DialogShown(Dialog d) { lock (gate) { if (!dialogs.Contains(d)) { dialogs.Add(d); } } }
        internal static void DialogDismissed(Dialog d) { lock (gate) { dialogs.Remove(d); } }

        // ---- activities ----

        static readonly HashSet<string> pickActions = new HashSet<string>
        {
            Intent.ActionPick, Intent.ActionGetContent, "android.media.action.IMAGE_CAPTURE", "android.media.action.VIDEO_CAPTURE",
            "android.intent.action.OPEN_DOCUMENT",
        };

        /// <summary>Starts an activity of the app, or records the intent for another app (a pick request when a result is wanted).</summary>
        internal static void StartActivity(Context from, Intent intent, int requestCode, object resultTarget)
        {
            var type = intent.ComponentType;
            if (type == null && intent.ComponentClassName != null)
            {
                type = AppTypes().FirstOrDefault(t => t.FullName == intent.ComponentClassName || t.Name == intent.ComponentClassName);
            }
            // An intent that names no activity class of the app is only recorded here, as an
            // outgoing intent or a pending pick, and nothing starts. Android would resolve it to
            // another app's activity, or throw ActivityNotFoundException when none matches.
            if (type == null || !typeof(Activity).IsAssignableFrom(type))
            {
                lock (gate)
                {
                    // A chooser asks the user for an app that handles the intent inside it.
                    var asked = intent.Action == Intent.ActionChooser ? intent.GetParcelableExtra(Intent.ExtraIntent) as Intent ?? intent : intent;
                    // Only these pick and capture actions wait for an answer. Any other request
                    // for a result sent outside the app stays in the outgoing list, and its caller
                    // never gets a result. Android would deliver the other app's result, or
                    // RESULT_CANCELED.
                    if (requestCode >= 0 && asked.Action != null && pickActions.Contains(asked.Action))
                    {
                        requests.Add(new PendingRequest(resultTarget ?? from, requestCode, asked));
                    }
                    else
                    {
                        outgoing.Add(intent);
                    }
                }
                return;
            }
            Post(() => Launch(type, intent, requestCode, resultTarget));
        }

        static void Launch(Type type, Intent intent, int requestCode, object resultTarget)
        {
            var flags = intent.Flags;
            var mode = type.GetCustomAttribute<ActivityAttribute>()?.LaunchMode ?? Android.Content.PM.LaunchMode.Multiple;
            Activity top = CurrentActivity;
            if (flags.HasFlag(ActivityFlags.ClearTask) && flags.HasFlag(ActivityFlags.NewTask))
            {
                foreach (var a in Activities.Reverse())
                {
                    Destroy(a, a == top);
                }
                top = null;
            }
            else
            {
                int index = Activities.ToList().FindLastIndex(a => a.GetType() == type && !a.IsFinishing);
                if (index >= 0 && (flags.HasFlag(ActivityFlags.ClearTop) || mode == Android.Content.PM.LaunchMode.SingleTask))
                {
                    var existing = Activities[index];
                    foreach (var a in Activities.Skip(index + 1).Reverse())
                    {
                        Destroy(a, a == top);
                    }
                    if (flags.HasFlag(ActivityFlags.SingleTop) || mode != Android.Content.PM.LaunchMode.Multiple)
                    {
                        if (existing == top) { existing.PerformPause(); }
                        existing.PerformNewIntent(intent);
                        existing.PerformResume();
                        return;
                    }
                    Destroy(existing, existing == top || top?.IsDestroyed == true);
                    top = CurrentActivity;
                    if (top != null && top.IsResumed) { top.PerformPause(); }
                    top?.PerformStop();
                    top = null;
                }
                else if (index >= 0 && flags.HasFlag(ActivityFlags.ReorderToFront))
                {
                    var existing = Activities[index];
                    if (existing != top)
                    {
                        top?.PerformPause();
                        lock (gate) { stack.Remove(existing); stack.Add(existing); }
                        existing.PerformNewIntent(intent);
                        existing.PerformRestart();
                        existing.PerformResume();
                        top?.PerformStop();
                    }
                    return;
                }
                else if (top != null && top.GetType() == type && (flags.HasFlag(ActivityFlags.SingleTop) || mode == Android.Content.PM.LaunchMode.SingleTop))
                {
                    top.PerformPause();
                    top.PerformNewIntent(intent);
                    top.PerformResume();
                    return;
                }
            }
            if (top != null && top.IsResumed) { top.PerformPause(); }
            var activity = (Activity)Activator.CreateInstance(type, true);
            activity.Attach(Application, intent, requestCode, resultTarget);
            lock (gate) { stack.Add(activity); }
            activity.PerformCreate();
            if (!activity.IsFinishing)
            {
                activity.PerformStart();
                activity.PerformResume();
            }
            top?.PerformStop();
        }

        static void Destroy(Activity a, bool wasTop)
        {
            lock (gate) { stack.Remove(a); }
            if (a.IsResumed) { a.PerformPause(); }
            a.PerformStop();
            a.PerformDestroy();
        }

        /// <summary>Removes a finishing activity, hands its result to whoever asked for it and resumes the one below.</summary>
        internal static void FinishNow(Activity activity)
        {
            bool wasTop;
            lock (gate)
            {
                if (!stack.Contains(activity)) { return; }
                wasTop = stack.LastOrDefault() == activity;
                stack.Remove(activity);
            }
            if (activity.IsResumed) { activity.PerformPause(); }
            if (activity.RequestCode >= 0)
            {
                DeliverResult(activity.ResultTarget, activity.RequestCode, activity.ResultCode, activity.ResultData);
            }
            if (wasTop)
            {
                var next = CurrentActivity;
                if (next != null && !next.IsResumed)
                {
                    next.PerformRestart();
                    next.PerformResume();
                }
            }
            activity.PerformStop();
            activity.PerformDestroy();
        }

        static void DeliverResult(object target, int requestCode, Result resultCode, Intent data)
        {
            switch (target)
            {
                case AndroidX.Fragment.App.Fragment f:
                    f.OnActivityResult(requestCode, (int)resultCode, data);
                    break;
                case Activity a when !a.IsDestroyed:
                    a.PerformActivityResult(requestCode, resultCode, data);
                    break;
            }
        }

        /// <summary>Back: closes the top cancelable dialog, else the activity's OnBackPressed.</summary>
        public static void Back()
        {
            RunOnUi(() =>
            {
                var dialog = ShownDialogs.LastOrDefault();
                if (dialog != null)
                {
                    if (dialog.Cancelable) { dialog.Cancel(); }
                    return;
                }
                CurrentActivity?.OnBackPressed();
            });
        }

        /// <summary>Starts an activity of the app by class name, as the system can, with string extras.</summary>
        public static void StartByName(string className, IDictionary<string, string> extras)
        {
            var type = AppTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && (t.Name == className || t.FullName == className))
                ?? throw new ArgumentException("no activity " + className);
            var from = (Context)CurrentActivity ?? Application;
            var intent = new Intent(from, type);
            foreach (var kv in extras ?? new Dictionary<string, string>())
            {
                if (int.TryParse(kv.Value, out int i)) { intent.PutExtra(kv.Key, i); }
                else if (bool.TryParse(kv.Value, out bool b)) { intent.PutExtra(kv.Key, b); }
                else { intent.PutExtra(kv.Key, kv.Value); }
            }
            StartActivity(from, intent, -1, null);
        }

        /// <summary>Answers the oldest pending pick or capture request with the given file.</summary>
        public static bool AnswerPick(string path)
        {
            PendingRequest request;
            lock (gate)
            {
                request = requests.FirstOrDefault();
                if (request == null) { return false; }
                requests.RemoveAt(0);
            }
            path = Path.GetFullPath(path);
            var data = new Intent();
            var output = request.Intent.GetParcelableExtra("output") as Android.Net.Uri;
            if (output != null && output.Scheme == "file")
            {
                Directory.CreateDirectory(Path.GetDirectoryName(output.Path));
                File.Copy(path, output.Path, true);
                data.SetData(output);
            }
            else
            {
                data.SetData(MediaLibrary.Add(path));
            }
            RunOnUi(() => DeliverResult(request.Target, request.RequestCode, Result.Ok, data));
            return true;
        }

        // ---- broadcasts, connectivity, pushes ----

        /// <summary>
        /// Registers the receiver; when the filter names CONNECTIVITY_ACTION, the current (sticky) connectivity
        /// broadcast reaches it at once, as on Android, and is returned.
        /// </summary>
        internal static Intent Register(BroadcastReceiver receiver, IntentFilter filter, Context owner = null)
        {
            lock (gate) { receivers.Add((receiver, filter)); if (owner is Activity) { receiverOwners[receiver] = owner; } }
            if (!filter.Actions.Contains(ConnectivityAction)) { return null; }
            // The sticky connectivity intent is built bare, with no extras, and so is the one
            // SetConnected broadcasts. Android's connectivity broadcast carries extras such as the
            // no-connectivity flag.
            var sticky = new Intent(ConnectivityAction);
            Post(() =>
            {
                bool registered;
                lock (gate) { registered = receivers.Any(r => r.Receiver == receiver); }
                if (registered) { receiver.OnReceive((Context)CurrentActivity ?? Application, sticky); }
            });
            return sticky;
        }
        internal static void Unregister(BroadcastReceiver receiver) { lock (gate) { receivers.RemoveAll(r => r.Receiver == receiver); } }

        /// <summary>Drops the receivers a destroyed activity left registered, as Android does (it reports them as leaked).</summary>
        internal static void UnregisterOwnedBy(Context owner)
        {
            lock (gate) { receivers.RemoveAll(r => receiverOwners.TryGetValue(r.Receiver, out var o) && o == owner && receiverOwners.Remove(r.Receiver)); }
        }

        /// <summary>Delivers the intent to every registered receiver whose filter names its action, on the UI thread.</summary>
        public static void SendBroadcast(Intent intent)
        {
            List<(BroadcastReceiver Receiver, IntentFilter Filter)> targets;
            // Receivers are matched on the action alone. Android's IntentFilter matching also
            // checks categories, data type and scheme.
            lock (gate) { targets = receivers.Where(r => r.Filter.Actions.Contains(intent.Action)).ToList(); }
            foreach (var t in targets)
            {
                // Each receiver gets the current activity, or else the application, as its
                // context. Android passes the context the receiver was registered from.
                Post(() => t.Receiver.OnReceive((Context)CurrentActivity ?? Application, intent));
            }
        }

        /// <summary>Switches connectivity and broadcasts CONNECTIVITY_ACTION.</summary>
        public static void SetConnected(bool on)
        {
            connected = on;
            // Offline, the app's requests fail as on a device without a network: they go to a proxy that nothing answers.
            System.Net.Http.HttpClient.DefaultProxy = on ? onlineProxy : new System.Net.WebProxy("http://127.0.0.1:" + ClosedPort()) { BypassProxyOnLocal = false };
            SendBroadcast(new Intent(ConnectivityAction));
        }

        static int ClosedPort()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Delivers a push message to the app's FirebaseMessagingService subclass.</summary>
        public static void Push(IDictionary<string, string> data)
        {
            var baseType = Type.GetType("Firebase.Messaging.FirebaseMessagingService")
                ?? throw new InvalidOperationException("no Firebase.Messaging stand-in");
            var serviceType = AppTypes().FirstOrDefault(t => baseType.IsAssignableFrom(t) && !t.IsAbstract)
                ?? throw new InvalidOperationException("the app has no FirebaseMessagingService");
            var messageType = Type.GetType("Firebase.Messaging.RemoteMessage");
            var ctor = messageType.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .First(c => c.GetParameters().FirstOrDefault()?.ParameterType.IsAssignableFrom(typeof(Dictionary<string, string>)) == true);
            var ctorArgs = ctor.GetParameters().Select((p, i) => i == 0 ? new Dictionary<string, string>(data) : (p.HasDefaultValue ? p.DefaultValue : null)).ToArray();
            var message = ctor.Invoke(ctorArgs);
            var service = (Service)Activator.CreateInstance(serviceType, true);
            service.AttachBase(Application);
            var method = serviceType.GetMethod("OnMessageReceived", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { messageType }, null);
            Ui.Invoke(() => { service.OnCreate(); });
            System.Threading.Tasks.Task.Run(() =>
            {
                try { method.Invoke(service, new[] { message }); }
                catch (TargetInvocationException e) { AddError(e.InnerException); }
            }).Wait();
        }

        // ---- acting on views ----

        /// <summary>All views of the current screen (activity content, then open dialogs), laid out first.</summary>
        public static View ContentRoot(Activity activity) => activity?.ContentRoot;
    }
}
