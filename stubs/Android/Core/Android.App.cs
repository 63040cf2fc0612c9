// Stand-in for the Android platform: Android.App (activities and their lifecycle, the application,
// services, dialogs, platform fragments, notifications) and the manifest attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.StandIn;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool Exported { get; set; }
        public bool NoHistory { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
        public Android.Views.SoftInput WindowSoftInputMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool AllowBackup { get; set; }
        public bool Debuggable { get; set; }
        public bool UsesCleartextTraffic { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public int Priority { get; set; }
    }

    public class Application : ContextWrapper
    {
        public Application() { }
        public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

        public static Context Context => Host.Application;

        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }
    }

    public class Service : ContextWrapper
    {
        /// <summary>Declared here rather than on Context: the app's activities name their own NotificationService class.</summary>
        public const string NotificationService = "notification";

        public virtual void OnCreate() { }
        public virtual void OnDestroy() { }
        public virtual IBinder OnBind(Intent intent) => null;
        /// <summary>
        /// Does nothing here; on Android it stops the service, which then receives OnDestroy.
        /// </summary>
        public void StopSelf() { }
    }

    public class Activity : ContextWrapper
    {
        enum State { New, Created, Started, Resumed, Paused, Stopped, Destroyed }

        State state;
        Window window;
        FrameLayout contentRoot;
        FragmentManager fragmentManager;
        string title;

        public Activity() { }

        internal void Attach(Context app, Intent intent, int requestCode, object resultTarget)
        {
            AttachBase(app);
            Intent = intent;
            RequestCode = requestCode;
            ResultTarget = resultTarget;
        }

        internal int RequestCode { get; private set; } = -1;
        internal object ResultTarget { get; private set; }
        internal Result ResultCode { get; private set; } = Result.Canceled;
        internal Intent ResultData { get; private set; }
        public bool IsResumed => state == State.Resumed;
        public bool IsDestroyed => state == State.Destroyed;

        /// <summary>The decor content (android.R.id.content) holding what SetContentView set.</summary>
        public FrameLayout ContentRoot => contentRoot ??= new FrameLayout(this);

        public Application Application => Host.Application;
        public virtual Intent Intent { get; set; }
        public bool IsFinishing { get; private set; }
        public bool IsTaskRoot => Host.Activities.FirstOrDefault(a => !a.IsFinishing) == this;
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public virtual MenuInflater MenuInflater => new MenuInflater(this);
        public Window Window => window ??= new Window(this);
        public IWindowManager WindowManager => Android.Views.WindowManager.Instance;
        public FragmentManager FragmentManager => fragmentManager ??= new FragmentManager(this);
        public View CurrentFocus => ContentRoot.FindFocus();
        public Activity Parent => null;
        public ComponentName ComponentName => new ComponentName(this, GetType());

        public string Title
        {
            get => title ?? GetType().GetCustomAttributes(typeof(ActivityAttribute), true).OfType<ActivityAttribute>().FirstOrDefault()?.Label;
            set => title = value;
        }
        public Java.Lang.ICharSequence TitleFormatted { get => Title == null ? null : new Java.Lang.String(Title); set => Title = value?.ToString(); }
        public void SetTitle(int resId) => Title = GetString(resId);

        public void SetContentView(int layoutResId)
        {
            ContentRoot.RemoveAllViews();
            LayoutInflater.Inflate(layoutResId, ContentRoot, true);
        }

        public void SetContentView(View view)
        {
            ContentRoot.RemoveAllViews();
            ContentRoot.AddView(view);
        }

        public View FindViewById(int id) => ContentRoot.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)ContentRoot.FindViewById(id);

        public void RunOnUiThread(Action action)
        {
            if (Host.IsUiThread) { action(); }
            else { Host.Post(action); }
        }

        public virtual void Finish()
        {
            if (IsFinishing) { return; }
            IsFinishing = true;
            Host.Post(() => Host.FinishNow(this));
        }

        public void SetResult(Result resultCode) => SetResult(resultCode, null);
        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public virtual void StartActivityForResult(Intent intent, int requestCode) => Host.StartActivity(this, intent, requestCode, this);
        public virtual void StartActivityForResult(Type type, int requestCode) => StartActivityForResult(new Intent(this, type), requestCode);

        public void RequestPermissions(string[] permissions, int requestCode)
        {
            // Every permission is reported Granted here, through a posted callback and without
            // asking; Android shows a prompt and can report Denied for any of them.
            Host.Post(() => OnRequestPermissionsResult(requestCode, permissions, permissions.Select(_ => Android.Content.PM.Permission.Granted).ToArray()));
        }


        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPostResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults) { }
        public virtual void OnBackPressed() => Finish();
        public virtual bool OnCreateOptionsMenu(IMenu menu) => false;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnAttachedToWindow() { }
        public virtual void OnWindowFocusChanged(bool hasFocus) { }

        /// <summary>Fragments of this activity, resumed and paused with it.</summary>
        internal virtual IEnumerable<AndroidX.Fragment.App.Fragment> Fragments => Enumerable.Empty<AndroidX.Fragment.App.Fragment>();

        internal void PerformCreate()
        {
            state = State.Created;
            // OnCreate and OnPostCreate always get null here, while Android passes the bundle
            // filled by OnSaveInstanceState when an activity is recreated.
            OnCreate(null);
            OnPostCreate(null);
        }

        internal void PerformStart()
        {
            state = State.Started;
            OnStart();
        }

        internal void PerformRestart()
        {
            if (state == State.Stopped)
            {
                OnRestart();
                OnStart();
            }
        }

        internal void PerformResume()
        {
            state = State.Resumed;
            OnResume();
            OnPostResume();
            foreach (var f in Fragments.ToList()) { f.PerformResume(); }
        }

        internal void PerformPause()
        {
            if (state != State.Resumed) { return; }
            state = State.Paused;
            foreach (var f in Fragments.ToList()) { f.PerformPause(); }
            OnPause();
        }

        internal void PerformStop()
        {
            if (state == State.Stopped || state == State.Destroyed) { return; }
            state = State.Stopped;
            OnStop();
        }

        internal void PerformDestroy()
        {
            if (state == State.Destroyed) { return; }
            IsFinishing = true;
            state = State.Destroyed;
            OnDestroy();
            foreach (var d in Host.Dialogs.Where(d => d.Context == this)) { Host.DialogDismissed(d); }
            Host.UnregisterOwnedBy(this);
        }

        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        Window window;
        FrameLayout content;

        public Dialog(Context context) { Context = context; }
        /// <summary>
        /// The theme id is ignored here; on Android it selects the dialog's theme.
        /// </summary>
        public Dialog(Context context, int themeResId) : this(context) { }

        public Context Context { get; }
        public bool IsShowing { get; private set; }
        public bool Cancelable { get; private set; } = true;
        public Window Window => window ??= new Window(Context);
        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);

        /// <summary>The dialog's views (SetContentView, or an alert's custom view).</summary>
        public FrameLayout Content => content ??= new FrameLayout(Context);

        public event EventHandler CancelEvent;
        public event EventHandler DismissEvent;
        public event EventHandler ShowEvent;

        public void SetContentView(int layoutResId)
        {
            Content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResId, Content, true);
        }
        public void SetContentView(View view)
        {
            Content.RemoveAllViews();
            Content.AddView(view);
        }
        public View FindViewById(int id) => Content.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)Content.FindViewById(id);

        public virtual void SetTitle(string title) => Title = title;
        public string Title { get; set; }
        public void SetCancelable(bool flag) => Cancelable = flag;
        /// <summary>
        /// Ignored here; on Android a touch outside the window cancels the dialog when this is
        /// true.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel) { }
        public bool RequestWindowFeature(int featureId) => true;

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        bool created;

        public virtual void Show()
        {
            if (!created)
            {
                created = true;
                OnCreate(null);
            }
            IsShowing = true;
            Host.DialogShown(this);
            ShowEvent?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Dismiss()
        {
            if (!IsShowing) { return; }
            IsShowing = false;
            Host.DialogDismissed(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        public void Cancel()
        {
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }

        /// <summary>
        /// Hide dismisses here, clearing IsShowing and raising DismissEvent; Android's Hide only
        /// makes the window invisible, so no dismiss listener runs and the dialog still counts as
        /// showing.
        /// </summary>
        public void Hide() => Dismiss();
    }

    public class AlertDialog : Dialog
    {
        /// <summary>The buttons by which (Positive = -1, Negative = -2, Neutral = -3), in that order.</summary>
        internal readonly SortedDictionary<int, (string Text, EventHandler<DialogClickEventArgs> Handler)> buttons =
            new SortedDictionary<int, (string, EventHandler<DialogClickEventArgs>)>(Comparer<int>.Create((a, b) => b.CompareTo(a)));

        protected internal AlertDialog(Context context) : base(context) { }

        public string Message { get; private set; }
        public string[] Items { get; internal set; }
        internal EventHandler<DialogClickEventArgs> ItemsHandler { get; set; }

        public void SetMessage(string message) => Message = message;
        public override void SetTitle(string title) => base.SetTitle(title);
        public void SetView(View view) => SetContentView(view);
        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => buttons[whichButton] = (text, handler);
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(-1, text, handler);
        public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(-2, text, handler);
        public void SetButton3(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(-3, text, handler);

        public IEnumerable<string> ButtonTexts => buttons.Values.Select(b => b.Text);

        /// <summary>Clicks the button with that text (case-insensitive): its handler runs, then the dialog closes.</summary>
        public bool ClickButton(string text)
        {
            foreach (var kv in buttons)
            {
                if (string.Equals(kv.Value.Text, text, StringComparison.OrdinalIgnoreCase))
                {
                    kv.Value.Handler?.Invoke(this, new DialogClickEventArgs(kv.Key));
                    Dismiss();
                    return true;
                }
            }
            int index = Array.FindIndex(Items ?? new string[0], i => string.Equals(i, text, StringComparison.OrdinalIgnoreCase));
            if (index >= 0)
            {
                ItemsHandler?.Invoke(this, new DialogClickEventArgs(index));
                Dismiss();
                return true;
            }
            return false;
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog;

            public Builder(Context context) { dialog = new AlertDialog(context); }
            public Builder(Context context, int themeResId) : this(context) { }

            public Context Context => dialog.Context;

            public Builder SetTitle(string title) { dialog.SetTitle(title); return this; }
            public Builder SetTitle(int resId) => SetTitle(Context.GetString(resId));
            public Builder SetMessage(string message) { dialog.SetMessage(message); return this; }
            public Builder SetMessage(int resId) => SetMessage(Context.GetString(resId));
            public Builder SetView(View view) { dialog.SetView(view); return this; }
            public Builder SetView(int layoutResId) { dialog.SetContentView(layoutResId); return this; }
            public Builder SetCancelable(bool cancelable) { dialog.SetCancelable(cancelable); return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton(-1, text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton(-2, text, handler); return this; }
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton(-3, text, handler); return this; }
            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { dialog.Items = items; dialog.ItemsHandler = handler; return this; }
            public Builder SetOnDismissListener(EventHandler handler) { dialog.DismissEvent += handler; return this; }
            public AlertDialog Create() => dialog;
            public AlertDialog Show() { dialog.Show(); return dialog; }
        }
    }

    public enum ProgressDialogStyle
    {
        Spinner = 0,
        Horizontal = 1,
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
        public ProgressDialog(Context context, int theme) : base(context) { }
        public bool Indeterminate { get; set; }
        public int Progress { get; set; }
        public int Max { get; set; }
        /// <summary>
        /// The style is ignored here; on Android Horizontal draws a progress bar instead of a
        /// spinner.
        /// </summary>
        public void SetProgressStyle(ProgressDialogStyle style) { }
        public void SetIndeterminate(bool indeterminate) => Indeterminate = indeterminate;
        public static ProgressDialog Show(Context context, string title, string message)
        {
            var d = new ProgressDialog(context);
            d.SetTitle(title);
            d.SetMessage(message);
            d.Show();
            return d;
        }
    }

    public class DatePickerDialog : AlertDialog
    {
        readonly IOnDateSetListener listener;

        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) : base(context)
        {
            this.listener = listener;
            DatePicker = new DatePicker(context);
            DatePicker.UpdateDate(year, month, dayOfMonth);
            SetContentView(DatePicker);
            // The button texts are the fixed English OK and Cancel here; Android uses the
            // platform's localized strings.
            SetButton(-1, "OK", (s, e) => listener?.OnDateSet(DatePicker, DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth));
            SetButton(-2, "Cancel", null);
        }

        public DatePicker DatePicker { get; }

        public interface IOnDateSetListener
        {
            void OnDateSet(DatePicker view, int year, int month, int dayOfMonth);
        }
    }

    /// <summary>The platform fragment: only what DialogFragment needs.</summary>
    public class Fragment : Java.Lang.Object
    {
        public Activity Activity { get; internal set; }
        public Bundle Arguments { get; set; }
        public string Tag { get; internal set; }
        public virtual void OnCreate(Bundle savedInstanceState) { }
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal FragmentManager(Activity activity) { Activity = activity; }
        internal Activity Activity { get; }
        internal List<Fragment> Fragments { get; } = new List<Fragment>();
    }

    public class DialogFragment : Fragment
    {
        public Dialog Dialog { get; private set; }
        public bool Cancelable { get; set; } = true;

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

        public void Show(FragmentManager manager, string tag)
        {
            Activity = manager.Activity;
            Tag = tag;
            manager.Fragments.Add(this);
            Host.Post(() =>
            {
                OnCreate(null);
                Dialog = OnCreateDialog(null);
                Dialog.SetCancelable(Cancelable);
                Dialog.DismissEvent += (s, e) => manager.Fragments.Remove(this);
                Dialog.Show();
            });
        }

        public void Dismiss() => Dialog?.Dismiss();
    }

    public enum NotificationImportance
    {
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
        NoCreate = 0x20000000,
        CancelCurrent = 0x10000000,
        UpdateCurrent = 0x08000000,
        Immutable = 0x04000000,
    }

    public class PendingIntent : Java.Lang.Object
    {
        PendingIntent(Intent intent) { Intent = intent; }
        public Intent Intent { get; }
        /// <summary>
        /// Each call wraps the intent in a new object, ignoring the request code and flags; Android
        /// can hand back an existing PendingIntent for an equal intent and applies flags such as
        /// UpdateCurrent or CancelCurrent to it.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent);
    }

    public class Notification : Java.Lang.Object
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public PendingIntent ContentIntent { get; set; }
        public override string ToString() => (Title + ": " + Text).Trim(' ', ':');
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }
        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }

    /// <summary>Notifications are recorded on the host for the device to list.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Instance = new NotificationManager();
        readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();

        public static NotificationManager FromContext(Context context) => Instance;
        public void CreateNotificationChannel(NotificationChannel channel) { lock (channels) { channels[channel.Id] = channel; } }
        /// <summary>
        /// The id is ignored and every call adds a record; on Android a second Notify with the same
        /// id replaces the notification already shown.
        /// </summary>
        public void Notify(int id, Notification notification) => Host.AddNotification(notification);
        /// <summary>
        /// Cancel and CancelAll do nothing here; on Android they remove the notification with that
        /// id, or all of this app's notifications.
        /// </summary>
        public void Cancel(int id) { }
        public void CancelAll() { }
    }
}
