// Stand-in for the Android platform: Android.OS (Bundle, Handler, Looper, Build, Environment, file
// descriptors), the Android.Manifest permission names and Android.Util.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.StandIn;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string CallPhone = "android.permission.CALL_PHONE";
            public const string Camera = "android.permission.CAMERA";
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string ReadMediaImages = "android.permission.READ_MEDIA_IMAGES";
            public const string ReadMediaVideo = "android.permission.READ_MEDIA_VIDEO";
            public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";
        }
    }
}

namespace Android.OS
{
    public interface IParcelable : Android.Runtime.IJavaObject
    {
    }

    public interface IBinder
    {
    }

    public class Bundle : Java.Lang.Object, IParcelable
    {
        readonly Dictionary<string, object> map = new Dictionary<string, object>();

        public Bundle() { }
        public Bundle(Bundle other) { PutAll(other); }

        public bool IsEmpty => map.Count == 0;
        public int Size() => map.Count;
        internal object Raw(string key) { lock (map) { return key != null && map.TryGetValue(key, out var v) ? v : null; } }
        internal void Put(string key, object value) { lock (map) { map[key] = value; } }
        public void PutAll(Bundle other) { if (other != null) { lock (other.map) { foreach (var kv in other.map) { Put(kv.Key, kv.Value); } } } }

        public ICollection<string> KeySet() { lock (map) { return map.Keys.ToList(); } }
        public bool ContainsKey(string key) { lock (map) { return key != null && map.ContainsKey(key); } }
        public void Remove(string key) { lock (map) { map.Remove(key); } }
        public void Clear() { lock (map) { map.Clear(); } }
        public Java.Lang.Object Get(string key)
        {
            var v = Raw(key);
            switch (v)
            {
                case null: return null;
                case Java.Lang.Object o: return o;
                case string s: return new Java.Lang.String(s);
                default: return new Java.Lang.Object.Boxed(v);
            }
        }

        public void PutString(string key, string value) => Put(key, value);
        public void PutInt(string key, int value) => Put(key, value);
        public void PutLong(string key, long value) => Put(key, value);
        public void PutBoolean(string key, bool value) => Put(key, value);
        public void PutDouble(string key, double value) => Put(key, value);
        public void PutFloat(string key, float value) => Put(key, value);
        public void PutStringArray(string key, string[] value) => Put(key, value);
        public void PutParcelable(string key, IParcelable value) => Put(key, value);
        public void PutSerializable(string key, Java.IO.ISerializable value) => Put(key, value);
        public void PutBundle(string key, Bundle value) => Put(key, value);

        /// <summary>
        /// Any stored value is converted to text here, unlike Android, which returns null when the
        /// value is not a String.
        /// </summary>
        public string GetString(string key) => Raw(key) is object v ? Convert.ToString(v, CultureInfo.InvariantCulture) : null;
        public string GetString(string key, string defaultValue) => GetString(key) ?? defaultValue;
        public int GetInt(string key) => GetInt(key, 0);
        public int GetInt(string key, int defaultValue) => Raw(key) is int i ? i : defaultValue;
        public long GetLong(string key) => GetLong(key, 0);
        /// <summary>
        /// An int is widened here, whereas Android returns the default for a value stored as an
        /// int.
        /// </summary>
        public long GetLong(string key, long defaultValue) => Raw(key) switch { long l => l, int i => i, _ => defaultValue };
        public bool GetBoolean(string key) => GetBoolean(key, false);
        public bool GetBoolean(string key, bool defaultValue) => Raw(key) is bool b ? b : defaultValue;
        public double GetDouble(string key) => Raw(key) is double d ? d : 0;
        public string[] GetStringArray(string key) => Raw(key) as string[];
        public Java.Lang.Object GetParcelable(string key) => Raw(key) as Java.Lang.Object;
        public Java.Lang.Object GetSerializable(string key) => Raw(key) as Java.Lang.Object;
        public Bundle GetBundle(string key) => Raw(key) as Bundle;

        public override string ToString() { lock (map) { return "Bundle[" + string.Join(", ", map.Select(kv => kv.Key + "=" + kv.Value)) + "]"; } }
    }

    public sealed class Looper : Java.Lang.Object
    {
        internal static readonly Looper Main = new Looper();
        public static Looper MainLooper => Main;
        public static Looper MyLooper() => Host.IsUiThread ? Main : null;
        /// <summary>
        /// This stub prepares nothing, so MyLooper still returns null on a background thread,
        /// unlike Android.
        /// </summary>
        public static void Prepare() { }
    }

    /// <summary>Posts work to the UI thread's queue (every handler here is bound to the main looper).</summary>
    public class Handler : Java.Lang.Object
    {
        readonly HashSet<Action> removed = new HashSet<Action>();

        public Handler() { }
        public Handler(Looper looper) { }

        public bool Post(Action action) { Host.Post(() => Run(action)); return true; }
        public bool PostDelayed(Action action, long delayMillis) { Host.PostDelayed(() => Run(action), delayMillis); return true; }
        /// <summary>
        /// Only a mark is kept: the next run of this action is skipped, even one posted later,
        /// instead of removing pending posts as Android does.
        /// </summary>
        public void RemoveCallbacks(Action action) { lock (removed) { removed.Add(action); } }
        /// <summary>
        /// This does nothing, whereas Android removes every pending callback and message when the
        /// token is null.
        /// </summary>
        public void RemoveCallbacksAndMessages(Java.Lang.Object token) { }

        void Run(Action action)
        {
            lock (removed) { if (removed.Remove(action)) { return; } }
            action();
        }
    }

    public enum BuildVersionCodes
    {
        IceCreamSandwich = 14,
        JellyBean = 16,
        Kitkat = 19,
        Lollipop = 21,
        M = 23,
        N = 24,
        O = 26,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        Tiramisu = 33,
    }

    public static class Build
    {
        public static string Model => "Device";
        public static string Manufacturer => "StandIn";

        public static class VERSION
        {
            public static string Release => "13";
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download";
        public const string DirectoryPictures = "Pictures";
        public const string DirectoryDocuments = "Documents";

        static string External
        {
            get
            {
                var path = Path.Combine(Host.DataFolder ?? Path.GetTempPath(), "sdcard");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(External);
        /// <summary>
        /// Always "mounted" here; Android reports the real storage state.
        /// </summary>
        public static string ExternalStorageState => "mounted";
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(Path.Combine(External, type));
    }

    public enum ParcelFileMode
    {
        ReadOnly = 0x10000000,
        WriteOnly = 0x20000000,
        ReadWrite = 0x30000000,
    }

    public class ParcelFileDescriptor : Java.Lang.Object
    {
        ParcelFileDescriptor(string path) { FilePath = path; }
        public string FilePath { get; }
        public static ParcelFileDescriptor Open(Java.IO.File file, ParcelFileMode mode)
        {
            if (mode == ParcelFileMode.ReadOnly && !file.Exists()) { throw new Java.IO.FileNotFoundException(file.Path); }
            return new ParcelFileDescriptor(file.Path);
        }
        public void Close() { }
    }
}

namespace Android.Util
{
    public interface IAttributeSet
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        string GetAttributeValue(string namespaceUri, string name);
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
        Pt = 3,
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 2f;
        public float ScaledDensity { get; set; } = 2f;
        public int DensityDpi { get; set; } = 320;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
        public float Xdpi { get; set; } = 320f;
        public float Ydpi { get; set; } = 320f;
    }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Dip: return value * metrics.Density;
                case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
                case ComplexUnitType.Pt: return value * metrics.Xdpi / 72f;
                default: return value;
            }
        }
    }

    public static class Log
    {
        static int Write(string level, string tag, string msg)
        {
            // Output appears only when PPM_LOG is set, and 0 is returned where Android returns the
            // number of bytes written.
            if (System.Environment.GetEnvironmentVariable("PPM_LOG") != null) { Console.Error.WriteLine(level + "/" + tag + ": " + msg); }
            return 0;
        }
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Debug(string tag, string format, params object[] args) => Write("D", tag, string.Format(format, args));
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Warn(string tag, string msg) => Write("W", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);
        public static int Error(string tag, string format, params object[] args) => Write("E", tag, string.Format(format, args));
        public static int Verbose(string tag, string msg) => Write("V", tag, msg);
    }

    public static class Patterns
    {
        public static readonly Java.Util.Regex.Pattern EmailAddress = Java.Util.Regex.Pattern.Compile(
            "[a-zA-Z0-9+._%\\-]{1,256}@[a-zA-Z0-9][a-zA-Z0-9\\-]{0,64}(\\.[a-zA-Z0-9][a-zA-Z0-9\\-]{0,25})+");
    }
}
