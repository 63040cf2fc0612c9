// Stand-in for the Android platform: the java.io, java.net, java.util(.concurrent, .regex) and
// java.lang.reflect types the app calls, over global::System.IO, collections, Regex and .NET reflection.
using System.Collections.Generic;
using System.Linq;

namespace Java.IO
{
    /// <summary>Marker interface of serializable Java objects.</summary>
    public interface ISerializable
    {
    }

    /// <summary>A file system path; every query goes to the file system when it is made.</summary>
    public class File : Java.Lang.Object, ISerializable
    {
        public File(string pathname)
        {
            Path = pathname ?? throw new global::System.ArgumentNullException(nameof(pathname));
        }

        public File(string parent, string child)
            : this(parent == null ? child : global::System.IO.Path.Combine(parent, child))
        {
        }

        public File(File parent, string child)
            : this(parent?.Path, child)
        {
        }

        public string Path { get; }

        public string AbsolutePath => global::System.IO.Path.GetFullPath(Path);

        public string Name => global::System.IO.Path.GetFileName(Path.TrimEnd('/'));

        public string Parent => global::System.IO.Path.GetDirectoryName(Path.TrimEnd('/'));

        public bool IsDirectory => global::System.IO.Directory.Exists(Path);

        public bool IsFile => global::System.IO.File.Exists(Path);

        public bool Exists()
        {
            return global::System.IO.File.Exists(Path) || global::System.IO.Directory.Exists(Path);
        }

        /// <summary>Creates the folder and its missing parents; false when it already existed or failed.</summary>
        public bool Mkdirs()
        {
            if (Exists())
            {
                return false;
            }
            try
            {
                global::System.IO.Directory.CreateDirectory(Path);
                return true;
            }
            catch (global::System.Exception)
            {
                return false;
            }
        }

        /// <summary>Length in bytes, 0 for a folder or a missing file.</summary>
        public long Length()
        {
            return global::System.IO.File.Exists(Path) ? new global::System.IO.FileInfo(Path).Length : 0;
        }

        /// <summary>Deletes the file or the empty folder.</summary>
        public bool Delete()
        {
            try
            {
                if (global::System.IO.File.Exists(Path))
                {
                    global::System.IO.File.Delete(Path);
                    return true;
                }
                if (global::System.IO.Directory.Exists(Path) && !global::System.IO.Directory.EnumerateFileSystemEntries(Path).Any())
                {
                    global::System.IO.Directory.Delete(Path);
                    return true;
                }
            }
            catch (global::System.Exception)
            {
            }
            return false;
        }

        /// <summary>The entries of the folder, or null when this is not a folder.</summary>
        public File[] ListFiles()
        {
            return global::System.IO.Directory.Exists(Path)
                ? global::System.IO.Directory.EnumerateFileSystemEntries(Path).OrderBy(p => p, global::System.StringComparer.Ordinal).Select(p => new File(p)).ToArray()
                : null;
        }

        public override string ToString()
        {
            return Path;
        }

        public override bool Equals(object obj)
        {
            return obj is File other && other.Path == Path;
        }

        public override int GetHashCode()
        {
            return Path.GetHashCode();
        }
    }

    public class IOException : Java.Lang.Exception
    {
        public IOException()
        {
        }

        public IOException(string message)
            : base(message)
        {
        }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException()
        {
        }

        public FileNotFoundException(string message)
            : base(message)
        {
        }
    }
}

namespace Java.Net
{
    public class MalformedURLException : Java.IO.IOException
    {
        public MalformedURLException()
        {
        }

        public MalformedURLException(string message)
            : base(message)
        {
        }
    }
}

namespace Java.Util
{
    /// <summary>A hash map from keys to Java objects.</summary>
    public class HashMap : Java.Lang.Object
    {
        readonly Dictionary<object, Java.Lang.Object> map = new Dictionary<object, Java.Lang.Object>();

        public bool ContainsKey(object key)
        {
            return key != null && map.ContainsKey(key);
        }

        /// <summary>The value for the key, or null.</summary>
        public Java.Lang.Object Get(object key)
        {
            return key != null && map.TryGetValue(key, out var value) ? value : null;
        }

        /// <summary>Stores the value and returns the one it replaced, or null.</summary>
        public Java.Lang.Object Put(object key, Java.Lang.Object value)
        {
            var previous = Get(key);
            map[key] = value;
            return previous;
        }
    }
}

namespace Java.Util.Concurrent
{
    /// <summary>Time units and conversions between them (truncating, as Java does).</summary>
    public sealed class TimeUnit : Java.Lang.Object
    {
        readonly long nanos;

        TimeUnit(long nanos)
        {
            this.nanos = nanos;
        }

        public static TimeUnit Milliseconds { get; } = new TimeUnit(1000L * 1000);
        public static TimeUnit Seconds { get; } = new TimeUnit(1000L * 1000 * 1000);
        public static TimeUnit Minutes { get; } = new TimeUnit(60L * 1000 * 1000 * 1000);

        long Convert(long duration, TimeUnit target)
        {
            if (nanos >= target.nanos)
            {
                return duration * (nanos / target.nanos);
            }
            return duration / (target.nanos / nanos);
        }

        public long ToMinutes(long duration)
        {
            return Convert(duration, Minutes);
        }

        public long ToSeconds(long duration)
        {
            return Convert(duration, Seconds);
        }
    }
}

namespace Java.Util.Regex
{
    /// <summary>A compiled regular expression.</summary>
    public sealed class Pattern : Java.Lang.Object
    {
        readonly global::System.Text.RegularExpressions.Regex regex;

        Pattern(string expression)
        {
            regex = new global::System.Text.RegularExpressions.Regex(expression);
        }

        public static Pattern Compile(string expression)
        {
            return new Pattern(expression);
        }

        public Matcher Matcher(string input)
        {
            return new Matcher(regex, input ?? string.Empty);
        }

        public override string ToString()
        {
            return regex.ToString();
        }
    }

    /// <summary>Matches one input against a pattern.</summary>
    public sealed class Matcher : Java.Lang.Object
    {
        readonly global::System.Text.RegularExpressions.Regex regex;
        readonly string input;

        internal Matcher(global::System.Text.RegularExpressions.Regex regex, string input)
        {
            this.regex = regex;
            this.input = input;
        }

        /// <summary>True when the whole input matches the pattern.</summary>
        public bool Matches()
        {
            var anchored = new global::System.Text.RegularExpressions.Regex(@"\A(?:" + regex + @")\z", regex.Options);
            return anchored.IsMatch(input);
        }
    }
}

namespace Java.Lang.Reflect
{
    /// <summary>A field of a class, read and written through .NET reflection.</summary>
    public sealed class Field : Java.Lang.Object
    {
        readonly global::System.Reflection.FieldInfo info;

        public Field(global::System.Reflection.FieldInfo field)
        {
            info = field ?? throw new global::System.ArgumentNullException(nameof(field));
        }

        public bool Accessible { get; set; }

        public void SetBoolean(object obj, bool value)
        {
            info.SetValue(obj, value);
        }
    }
}
