// Stand-in for the Android platform: Android.Net (Uri, and connectivity that reports the host's
// connectivity flag).
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Android.Net
{
    /// <summary>
    /// An immutable URI reference: "scheme:[//authority]path[?query][#fragment]", or opaque
    /// ("tel:123", "mailto:a@b"). Parts are kept encoded; Path and LastPathSegment are decoded.
    /// </summary>
    public sealed class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
            int end = text.IndexOfAny(new[] { ':', '/', '?', '#' });
            if (end > 0 && text[end] == ':')
            {
                Scheme = text.Substring(0, end);
            }
            int rest = Scheme == null ? 0 : Scheme.Length + 1;
            int fragmentAt = text.IndexOf('#', rest);
            string body = fragmentAt < 0 ? text.Substring(rest) : text.Substring(rest, fragmentAt - rest);
            if (fragmentAt >= 0)
            {
                EncodedFragment = text.Substring(fragmentAt + 1);
            }
            IsOpaque = Scheme != null && !body.StartsWith("/");
            if (IsOpaque)
            {
                return;
            }
            int queryAt = body.IndexOf('?');
            if (queryAt >= 0)
            {
                EncodedQuery = body.Substring(queryAt + 1);
                body = body.Substring(0, queryAt);
            }
            if (body.StartsWith("//"))
            {
                int pathAt = body.IndexOf('/', 2);
                EncodedAuthority = pathAt < 0 ? body.Substring(2) : body.Substring(2, pathAt - 2);
                body = pathAt < 0 ? string.Empty : body.Substring(pathAt);
            }
            EncodedPath = body;
        }

        static string Decode(string s)
        {
            return s == null ? null : global::System.Uri.UnescapeDataString(s);
        }

        /// <summary>Encodes everything but unreserved characters and the ones in allow.</summary>
        static string Encode(string s, string allow = null)
        {
            if (s == null)
            {
                return null;
            }
            var sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(s))
            {
                char c = (char)b;
                if (b < 128 && (char.IsLetterOrDigit(c) || "_-!.~'()*".IndexOf(c) >= 0 || (allow != null && allow.IndexOf(c) >= 0)))
                {
                    sb.Append(c);
                }
                else
                {
                    sb.Append('%').Append(b.ToString("X2"));
                }
            }
            return sb.ToString();
        }

        public string Scheme { get; }

        public bool IsOpaque { get; }

        public string EncodedAuthority { get; }

        public string Authority => Decode(EncodedAuthority);

        public string EncodedPath { get; }

        public string Path => Decode(EncodedPath);

        public string EncodedQuery { get; }

        public string EncodedFragment { get; }

        /// <summary>The decoded path segments, empty ones left out.</summary>
        public IList<string> PathSegments =>
            (EncodedPath ?? string.Empty).Split('/').Where(s => s.Length > 0).Select(Decode).ToList();

        public string LastPathSegment => PathSegments.LastOrDefault();

        public static Uri Parse(string uriString)
        {
            if (uriString == null)
            {
                throw new global::System.ArgumentNullException(nameof(uriString));
            }
            return new Uri(uriString);
        }

        /// <summary>A "file://" Uri for the file's path.</summary>
        public static Uri FromFile(Java.IO.File file)
        {
            if (file == null)
            {
                throw new global::System.ArgumentNullException(nameof(file));
            }
            return new Uri("file://" + Encode(file.AbsolutePath, "/"));
        }

        /// <summary>The base Uri with one more encoded path segment.</summary>
        public static Uri WithAppendedPath(Uri baseUri, string pathSegment)
        {
            string path = baseUri.EncodedPath ?? string.Empty;
            // Android's withAppendedPath takes the segment as already encoded and appends it
            // unchanged, but this stub encodes it again, so "a%20b" becomes "a%2520b" and "a/b"
            // becomes the single segment "a%2Fb".
            string appended = (path.EndsWith("/") ? path : path + "/") + Encode(pathSegment);
            var sb = new StringBuilder();
            if (baseUri.Scheme != null)
            {
                sb.Append(baseUri.Scheme).Append(':');
            }
            if (baseUri.EncodedAuthority != null)
            {
                sb.Append("//").Append(baseUri.EncodedAuthority);
            }
            sb.Append(appended);
            if (baseUri.EncodedQuery != null)
            {
                sb.Append('?').Append(baseUri.EncodedQuery);
            }
            if (baseUri.EncodedFragment != null)
            {
                sb.Append('#').Append(baseUri.EncodedFragment);
            }
            return new Uri(sb.ToString());
        }

        public override string ToString()
        {
            return text;
        }

        public override bool Equals(object obj)
        {
            return obj is Uri other && other.text == text;
        }

        public override int GetHashCode()
        {
            return text.GetHashCode();
        }
    }

    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1,
    }

    /// <summary>The state of the active network.</summary>
    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo(ConnectivityType type, bool isConnected)
        {
            Type = type;
            IsConnected = isConnected;
        }

        public ConnectivityType Type { get; }

        public bool IsConnected { get; }
    }

    /// <summary>
    /// The connectivity service (Context.GetSystemService(Context.ConnectivityService)). The
    /// device is on wifi while the host's connectivity flag is on, and has no active network
    /// while it is off.
    /// </summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo ActiveNetworkInfo =>
            Android.StandIn.Host.Connected ? new NetworkInfo(ConnectivityType.Wifi, true) : null;
    }
}
