// Stand-in for the Android platform: Android.Content and Android.Content.Res (contexts, intents,
// receivers, shared preferences in the device's data folder, resources and assets).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.StandIn;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        NoHistory = 0x40000000,
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        ClearTop = 0x04000000,
        ReorderToFront = 0x00020000,
        NoAnimation = 0x00010000,
        ClearTask = 0x00008000,
    }

    public enum FileCreationMode
    {
        Private = 0,
        WorldReadable = 1,
        WorldWriteable = 2,
        Append = 32768,
    }

    public class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";
        public const string WindowService = "window";
        public const string LayoutInflaterService = "layout_inflater";

        public virtual Context ApplicationContext => (Context)Host.Application ?? this;
        public virtual Android.Content.PM.ApplicationInfo ApplicationInfo => new Android.Content.PM.ApplicationInfo();
        public virtual Android.Content.Res.AssetManager Assets => Android.Content.Res.AssetManager.Instance;
        public virtual ContentResolver ContentResolver => ContentResolver.Instance;
        public virtual Android.Content.PM.PackageManager PackageManager => new Android.Content.PM.PackageManager();
        public virtual string PackageName => ApplicationInfo.PackageName;
        public virtual Android.Content.Res.Resources Resources => Android.Content.Res.Resources.Instance;
        public virtual Android.Content.Res.Resources.Theme Theme => Resources.NewTheme();

        public virtual Java.IO.File FilesDir => Dir("files");
        public virtual Java.IO.File CacheDir => Dir("cache");
        /// <summary>
        /// External files sit under external/files in the same data folder here, and the result is
        /// never null; on Android the directory is on shared storage and the call gives null when
        /// that storage is unavailable.
        /// </summary>
        public virtual Java.IO.File GetExternalFilesDir(string type) => Dir(type == null ? "external/files" : "external/files/" + type);

        static Java.IO.File Dir(string name)
        {
            var path = Path.Combine(Host.DataFolder ?? Path.GetTempPath(), name);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        public virtual Java.IO.File GetFileStreamPath(string name) => new Java.IO.File(Path.Combine(FilesDir.Path, name));
        public virtual Stream OpenFileOutput(string name, FileCreationMode mode) =>
            new FileStream(GetFileStreamPath(name).Path, mode == FileCreationMode.Append ? FileMode.Append : FileMode.Create);
        public virtual bool DeleteFile(string name) => GetFileStreamPath(name).Delete();

        /// <summary>
        /// The mode argument is ignored here, while Android refuses the world-readable and
        /// world-writeable modes on current releases.
        /// </summary>
        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Get(name);

        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] args) => Resources.GetString(resId, args);
        public Android.Graphics.Drawables.Drawable GetDrawable(int resId) => Resources.GetDrawable(resId);
        public Android.Graphics.Color GetColor(int resId) => Resources.GetColor(resId);

        public Android.Content.Res.TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs) =>
            new Android.Content.Res.TypedArray(set, attrs);

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case ConnectivityService: return new Android.Net.ConnectivityManager();
                case InputMethodService: return new Android.Views.InputMethods.InputMethodManager();
                case Android.App.Service.NotificationService: return Android.App.NotificationManager.Instance;
                case WindowService: return Android.Views.WindowManager.Instance;
                case LayoutInflaterService: return Android.Views.LayoutInflater.From(this);
                default: return null;
            }
        }

        public virtual void StartActivity(Intent intent) => Host.StartActivity(this, intent, -1, null);
        public virtual void StartActivity(System.Type type) => StartActivity(new Intent(this, type));
        public virtual void SendBroadcast(Intent intent) => Host.SendBroadcast(intent);
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => Host.Register(receiver, filter, this);
        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => Host.Unregister(receiver);
        /// <summary>
        /// Starts nothing and returns null; Android starts the service named by the intent and
        /// returns its component name.
        /// </summary>
        public virtual ComponentName StartService(Intent service) => null;
        /// <summary>
        /// Every permission is reported Granted here; Android reports Denied for any runtime
        /// permission the user has not granted.
        /// </summary>
        public virtual Android.Content.PM.Permission CheckSelfPermission(string permission) => Android.Content.PM.Permission.Granted;
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper() { }
        public ContextWrapper(Context baseContext) { BaseContext = baseContext; }
        public Context BaseContext { get; private set; }
        internal void AttachBase(Context baseContext) => BaseContext = baseContext;
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(Context context, System.Type type) { ClassName = type.FullName; }
        public string ClassName { get; }
    }

    public interface IDialogInterface
    {
        void Dismiss();
        void Cancel();
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public class Intent : Java.Lang.Object, Android.OS.IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionEdit = "android.intent.action.EDIT";
        public const string ActionInsert = "android.intent.action.INSERT";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";

        readonly Android.OS.Bundle extras = new Android.OS.Bundle();

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, System.Type type) { ComponentType = type; }
        /// <summary>
        /// Categories and a class name set through SetClassName are not copied here; Android's copy
        /// constructor copies the categories and the component as well.
        /// </summary>
        public Intent(Intent other)
        {
            Action = other.Action;
            Data = other.Data;
            Type = other.Type;
            Flags = other.Flags;
            ComponentType = other.ComponentType;
            extras.PutAll(other.extras);
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        public ActivityFlags Flags { get; set; }
        public System.Type ComponentType { get; private set; }
        public string ComponentClassName { get; private set; }
        public List<string> Categories { get; } = new List<string>();
        public Android.OS.Bundle Extras => extras.IsEmpty ? null : extras;

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent AddCategory(string category) { Categories.Add(category); return this; }
        public Intent SetClassName(Context context, string className) { ComponentClassName = className; return this; }
        public Intent SetClass(Context context, System.Type type) { ComponentType = type; return this; }
        /// <summary>
        /// The package is ignored here; on Android it limits which app's components can handle the
        /// intent.
        /// </summary>
        public Intent SetPackage(string package) => this;

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.PutExtra(ExtraIntent, target);
            chooser.PutExtra(ExtraTitle, title);
            return chooser;
        }

        public Intent PutExtra(string name, string value) { extras.Put(name, value); return this; }
        public Intent PutExtra(string name, int value) { extras.Put(name, value); return this; }
        public Intent PutExtra(string name, long value) { extras.Put(name, value); return this; }
        public Intent PutExtra(string name, bool value) { extras.Put(name, value); return this; }
        public Intent PutExtra(string name, double value) { extras.Put(name, value); return this; }
        public Intent PutExtra(string name, float value) { extras.Put(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { extras.Put(name, value); return this; }
        public Intent PutExtra(string name, int[] value) { extras.Put(name, value); return this; }
        public Intent PutExtra(string name, Android.OS.Bundle value) { extras.Put(name, value); return this; }
        public Intent PutExtra(string name, Android.OS.IParcelable value) { extras.Put(name, value); return this; }
        public Intent PutExtra(string name, Java.IO.ISerializable value) { extras.Put(name, value); return this; }
        public Intent PutExtras(Android.OS.Bundle bundle) { extras.PutAll(bundle); return this; }

        public bool HasExtra(string name) => extras.ContainsKey(name);
        public string GetStringExtra(string name) => extras.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => extras.GetInt(name, defaultValue);
        public long GetLongExtra(string name, long defaultValue) => extras.GetLong(name, defaultValue);
        public bool GetBooleanExtra(string name, bool defaultValue) => extras.GetBoolean(name, defaultValue);
        public double GetDoubleExtra(string name, double defaultValue) => extras.Raw(name) is double d ? d : defaultValue;
        public Java.Lang.Object GetParcelableExtra(string name) => extras.Raw(name) as Java.Lang.Object;
        public Java.Lang.Object GetSerializableExtra(string name) => extras.Raw(name) as Java.Lang.Object;
        public Android.OS.Bundle GetBundleExtra(string name) => extras.Raw(name) as Android.OS.Bundle;

        /// <summary>A one-line description for the device: action, data, type and extras.</summary>
        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null) { parts.Add(Action); }
            if (ComponentType != null) { parts.Add(ComponentType.Name); }
            if (Data != null) { parts.Add("data=" + Data); }
            if (Type != null) { parts.Add("type=" + Type); }
            foreach (var key in extras.KeySet())
            {
                var v = extras.Raw(key);
                parts.Add(key + "=" + (v is string[] a ? string.Join(",", a) : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)));
            }
            return string.Join(" ", parts);
        }
    }

    public class IntentFilter : Java.Lang.Object
    {
        public IntentFilter() { }
        public IntentFilter(string action) { AddAction(action); }
        public List<string> Actions { get; } = new List<string>();
        public void AddAction(string action) => Actions.Add(action);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public interface ISharedPreferences
    {
        bool Contains(string key);
        ISharedPreferencesEditor Edit();
        IDictionary<string, object> All { get; }
        bool GetBoolean(string key, bool defValue);
        float GetFloat(string key, float defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        string GetString(string key, string defValue);
    }

    public interface ISharedPreferencesEditor
    {
        void Apply();
        bool Commit();
        ISharedPreferencesEditor Clear();
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutString(string key, string value);
    }

    /// <summary>Preferences kept as Android keeps them: one XML map a name, under shared_prefs/ in the data folder.</summary>
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> open = new Dictionary<string, SharedPreferences>();
        readonly string path;
        readonly Dictionary<string, object> map = new Dictionary<string, object>();

        SharedPreferences(string path)
        {
            this.path = path;
            if (File.Exists(path))
            {
                foreach (var e in XDocument.Load(path).Root.Elements())
                {
                    var key = (string)e.Attribute("name");
                    var v = (string)e.Attribute("value");
                    switch (e.Name.LocalName)
                    {
                        case "string": map[key] = e.Value; break;
                        case "boolean": map[key] = bool.Parse(v); break;
                        case "int": map[key] = int.Parse(v); break;
                        case "long": map[key] = long.Parse(v); break;
                        case "float": map[key] = float.Parse(v, System.Globalization.CultureInfo.InvariantCulture); break;
                    }
                }
            }
        }

        public static SharedPreferences Get(string name)
        {
            var path = Path.Combine(Host.DataFolder ?? Path.GetTempPath(), "shared_prefs", name + ".xml");
            lock (open)
            {
                if (!open.TryGetValue(path, out var prefs))
                {
                    open[path] = prefs = new SharedPreferences(path);
                }
                return prefs;
            }
        }

        T Read<T>(string key, T defValue)
        {
            lock (map) { return map.TryGetValue(key, out var v) && v is T t ? t : defValue; }
        }

        public IDictionary<string, object> All { get { lock (map) { return new Dictionary<string, object>(map); } } }
        public bool Contains(string key) { lock (map) { return map.ContainsKey(key); } }
        public ISharedPreferencesEditor Edit() => new Editor(this);
        public bool GetBoolean(string key, bool defValue) => Read(key, defValue);
        public float GetFloat(string key, float defValue) => Read(key, defValue);
        public int GetInt(string key, int defValue) => Read(key, defValue);
        public long GetLong(string key, long defValue) => Read(key, defValue);
        public string GetString(string key, string defValue) => Read(key, defValue);

        void Save()
        {
            XElement root;
            lock (map)
            {
                root = new XElement("map", map.Select(kv => kv.Value is string s
                    ? new XElement("string", new XAttribute("name", kv.Key), s)
                    : new XElement(kv.Value is bool ? "boolean" : kv.Value is int ? "int" : kv.Value is long ? "long" : "float",
                        new XAttribute("name", kv.Key), new XAttribute("value", Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture).ToLowerInvariant()))));
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            lock (this) { new XDocument(root).Save(path); }
        }

        sealed class Editor : ISharedPreferencesEditor
        {
            readonly SharedPreferences prefs;
            readonly Dictionary<string, object> changes = new Dictionary<string, object>();
            readonly List<string> removals = new List<string>();
            bool clear;

            public Editor(SharedPreferences prefs) { this.prefs = prefs; }

            ISharedPreferencesEditor Put(string key, object value) { changes[key] = value; return this; }
            public ISharedPreferencesEditor Clear() { clear = true; return this; }
            public ISharedPreferencesEditor Remove(string key) { removals.Add(key); return this; }
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
            public ISharedPreferencesEditor PutString(string key, string value) => value == null ? Remove(key) : Put(key, value);
            /// <summary>
            /// Apply writes the file synchronously here, through Commit; Android's Apply updates
            /// memory at once and writes to disk in the background.
            /// </summary>
            public void Apply() => Commit();
            public bool Commit()
            {
                lock (prefs.map)
                {
                    if (clear) { prefs.map.Clear(); }
                    foreach (var k in removals) { prefs.map.Remove(k); }
                    foreach (var kv in changes) { prefs.map[kv.Key] = kv.Value; }
                }
                prefs.Save();
                return true;
            }
        }
    }

    public class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();

        static string LocalPath(Android.Net.Uri uri) =>
            uri.Scheme == null ? uri.Path : MediaLibrary.PathOf(uri) ?? throw new Java.IO.FileNotFoundException("No content provider: " + uri);

        public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(LocalPath(uri));
        public Stream OpenOutputStream(Android.Net.Uri uri) => File.Create(LocalPath(uri));

        /// <summary>The media store is the only content provider on the device.</summary>
        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) =>
            MediaLibrary.Query(uri, projection, selection, selectionArgs);
    }

    public static class ContentUris
    {
        public static Android.Net.Uri WithAppendedId(Android.Net.Uri contentUri, long id) =>
            Android.Net.Uri.WithAppendedPath(contentUri, id.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
        public Configuration Configuration { get; } = new Configuration();

        public string GetString(int id) => ResourceTable.GetString(id);
        public string GetString(int id, params Java.Lang.Object[] args) =>
            string.Format(System.Globalization.CultureInfo.InvariantCulture, JavaFormat(GetString(id)), args.Select(a => (object)a?.ToString()).ToArray());
        public Android.Graphics.Color GetColor(int id) => new Android.Graphics.Color(ResourceTable.ColorOf(id));
        public Android.Graphics.Color GetColor(int id, Theme theme) => GetColor(id);
        public Android.Graphics.Drawables.Drawable GetDrawable(int id) => new Android.Graphics.Drawables.Drawable(id);
        public Android.Graphics.Drawables.Drawable GetDrawable(int id, Theme theme) => GetDrawable(id);
        /// <summary>
        /// Always 0 here; Android returns the dimension converted to pixels for the current
        /// display.
        /// </summary>
        public float GetDimension(int id) => 0;
        public Theme NewTheme() => new Theme();

        /// <summary>
        /// Only %s and %d, with or without a position such as 1$, become .NET placeholders: "%1$s
        /// of %2$d" gives "{0} of {1}" and "%s, %s" gives "{0}, {1}". Other Java specifiers such as
        /// %.2f are left as they are, and every argument is formatted by ToString, unlike Android's
        /// full Java formatting.
        /// </summary>
        static string JavaFormat(string s)
        {
            int n = 0;
            s = System.Text.RegularExpressions.Regex.Replace(s, @"%(\d+\$)?[sd]", m =>
                "{" + (m.Groups[1].Success ? int.Parse(m.Groups[1].Value.TrimEnd('$')) - 1 : n++) + "}");
            return s;
        }

        public class Theme : Java.Lang.Object
        {
            /// <summary>
            /// defStyleAttr and defStyleRes are ignored, so only attributes written on the view are
            /// read; Android also falls back to the theme and the default style.
            /// </summary>
            public TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) =>
                new TypedArray(set, attrs);
            public TypedArray ObtainStyledAttributes(int[] attrs) => new TypedArray(null, attrs);
        }

        public class NotFoundException : Java.Lang.Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }

    public class Configuration : Java.Lang.Object
    {
    }

    /// <summary>The values of a view's XML attributes named by a styleable (attribute ids from the app's Resource class).</summary>
    public class TypedArray : Java.Lang.Object
    {
        readonly Android.Util.IAttributeSet set;
        readonly int[] attrs;

        public TypedArray(Android.Util.IAttributeSet set, int[] attrs)
        {
            this.set = set;
            this.attrs = attrs ?? new int[0];
        }

        public int Length() => attrs.Length;

        string Raw(int index)
        {
            if (set == null || index < 0 || index >= attrs.Length) { return null; }
            var name = ResourceTable.Name(attrs[index]);
            return name == null ? null : set.GetAttributeValue(ResourceTable.AppNs.NamespaceName, name)
                ?? set.GetAttributeValue(ResourceTable.AndroidNs.NamespaceName, name);
        }

        public bool HasValue(int index) => Raw(index) != null;
        public string GetString(int index) { var v = Raw(index); return v == null ? null : ResourceTable.Text(v); }
        public int GetInteger(int index, int defValue) => int.TryParse(Raw(index), out int v) ? v : defValue;
        public int GetInt(int index, int defValue) => GetInteger(index, defValue);
        public bool GetBoolean(int index, bool defValue) => bool.TryParse(Raw(index), out bool v) ? v : defValue;
        /// <summary>
        /// The unit suffix is stripped and the number returned as it is, so "16dp" gives 16;
        /// Android converts dp and sp to pixels using the display density.
        /// </summary>
        public float GetDimension(int index, float defValue) =>
            float.TryParse(System.Text.RegularExpressions.Regex.Replace(Raw(index) ?? "", "[a-z]+$", ""), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float v) ? v : defValue;
        /// <summary>
        /// Truncates toward zero; Android's GetDimensionPixelSize rounds and keeps any nonzero size
        /// at least one pixel.
        /// </summary>
        public int GetDimensionPixelSize(int index, int defValue) => (int)GetDimension(index, defValue);
        public void Recycle() { }
    }

    public class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();

        public Stream Open(string fileName) => ResourceTable.OpenAsset(fileName);
        /// <summary>
        /// Lists files from an Assets folder beside the program; on Android the list comes from the
        /// assets packaged in the APK.
        /// </summary>
        public string[] List(string path)
        {
            var dir = Path.Combine(AppContext.BaseDirectory, "Assets", path);
            return Directory.Exists(dir) ? Directory.GetFileSystemEntries(dir).Select(Path.GetFileName).ToArray() : new string[0];
        }
    }
}
