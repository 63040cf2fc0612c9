// Stand-in for the Android platform: Android.Provider (settings, media store, documents and
// calendar contracts) and Android.Database (an in-memory cursor), with the device's media
// library that the media store answers from.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Database;
using Uri = Android.Net.Uri;

namespace Android.Database
{
    /// <summary>Read access to the rows a query returned.</summary>
    public interface ICursor : global::System.IDisposable
    {
        int GetColumnIndex(string columnName);

        int GetColumnIndexOrThrow(string columnName);

        bool MoveToFirst();

        string GetString(int columnIndex);

        void Close();
    }

    /// <summary>A cursor over rows held in memory.</summary>
    public class MatrixCursor : Java.Lang.Object, ICursor
    {
        readonly string[] columns;
        readonly List<object[]> rows = new List<object[]>();

        public MatrixCursor(string[] columnNames)
        {
            columns = columnNames;
        }

        public void AddRow(object[] columnValues)
        {
            if (columnValues.Length != columns.Length)
            {
                throw new global::System.ArgumentException("columnValues.Length " + columnValues.Length + " != columns.Length " + columns.Length);
            }
            rows.Add(columnValues);
        }

        int Position { get; set; } = -1;

        bool IsClosed { get; set; }

        public int GetColumnIndex(string columnName)
        {
            return global::System.Array.IndexOf(columns, columnName);
        }

        public int GetColumnIndexOrThrow(string columnName)
        {
            int index = GetColumnIndex(columnName);
            if (index < 0)
            {
                throw new Java.Lang.RuntimeException("column '" + columnName + "' does not exist");
            }
            return index;
        }

        public bool MoveToFirst()
        {
            Position = rows.Count > 0 ? 0 : rows.Count;
            return rows.Count > 0;
        }

        object Value(int columnIndex)
        {
            if (IsClosed)
            {
                throw new Java.Lang.RuntimeException("the cursor is closed");
            }
            if (Position < 0 || Position >= rows.Count)
            {
                throw new CursorIndexOutOfBoundsException(Position, rows.Count);
            }
            return rows[Position][columnIndex];
        }

        public string GetString(int columnIndex)
        {
            return Value(columnIndex)?.ToString();
        }

        public void Close()
        {
            IsClosed = true;
        }

        public override void Dispose()
        {
            Close();
        }
    }

    public class CursorIndexOutOfBoundsException : Java.Lang.Exception
    {
        public CursorIndexOutOfBoundsException(int index, int size)
            : base("Index " + index + " requested, with a size of " + size)
        {
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            static readonly object Gate = new object();

            /// <summary>
            /// The secure setting's value; the device id is made once (16 hex digits) and kept in
            /// the device's data folder. Other settings are unset (null).
            /// </summary>
            public static string GetString(ContentResolver resolver, string name)
            {
                // Any name other than the device id gives null in this stub and the resolver is
                // ignored, whereas Android returns whatever value that secure setting holds.
                if (name != AndroidId)
                {
                    return null;
                }
                lock (Gate)
                {
                    string path = Path.Combine(Android.StandIn.Host.DataFolder ?? Path.GetTempPath(), "android_id");
                    if (!File.Exists(path))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        File.WriteAllText(path, global::System.Guid.NewGuid().ToString("N").Substring(0, 16));
                    }
                    return File.ReadAllText(path).Trim();
                }
            }
        }
    }

    public enum VideoThumbnailKind
    {
        MiniKind = 1,
    }

    public static class MediaStore
    {
        public static class Images
        {
            public static class Media
            {
                public static Uri ExternalContentUri { get; } = Uri.Parse("content://media/external/images/media");
            }
        }

        public static class Audio
        {
            public static class Media
            {
                public static Uri ExternalContentUri { get; } = Uri.Parse("content://media/external/audio/media");
            }
        }

        public static class Video
        {
            public static class Media
            {
                public static Uri ExternalContentUri { get; } = Uri.Parse("content://media/external/video/media");

                public static class InterfaceConsts
                {
                    public const string Data = "_data";
                }
            }

            public static class Thumbnails
            {
                /// <summary>
                /// The thumbnail of the video with that media id: a bitmap of the video's size
                /// fitted into 512 x 384 (the mini kind), or null when the library has no such video.
                /// </summary>
                public static Android.Graphics.Bitmap GetThumbnail(ContentResolver resolver, long origId, VideoThumbnailKind kind, Android.Graphics.BitmapFactory.Options options)
                {
                    // The resolver, kind and options are ignored, so every call gives a frame
                    // fitted into 512 x 384; on Android the micro kind gives a 96 x 96 thumbnail
                    // instead.
                    string path = Android.StandIn.MediaLibrary.PathOf(Uri.WithAppendedPath(Media.ExternalContentUri, origId.ToString()));
                    if (path == null || !File.Exists(path))
                    {
                        return null;
                    }
                    return Android.Media.MediaMetadataRetriever.FrameOf(path, 512, 384);
                }
            }
        }
    }

    /// <summary>Document Uris: content://AUTHORITY/document/ID (or /tree/ROOT/document/ID).</summary>
    public static class DocumentsContract
    {
        public static bool IsDocumentUri(Context context, Uri uri)
        {
            // Only the scheme and the shape of the path are checked and the context is ignored;
            // Android also requires the authority to belong to an installed documents provider.
            if (uri == null || uri.Scheme != "content")
            {
                return false;
            }
            var segments = uri.PathSegments;
            return (segments.Count == 2 && segments[0] == "document")
                || (segments.Count == 4 && segments[0] == "tree" && segments[2] == "document");
        }

        public static string GetDocumentId(Uri documentUri)
        {
            var segments = documentUri.PathSegments;
            int at = segments.IndexOf("document");
            if (at < 0 || at + 1 >= segments.Count)
            {
                // Android throws IllegalArgumentException for such a Uri; this stub throws a plain
                // RuntimeException, which a catch for the narrower type will not take.
                throw new Java.Lang.RuntimeException("Invalid URI: " + documentUri);
            }
            return segments[at + 1];
        }
    }

    public static class CalendarContract
    {
        public const string ExtraEventAllDay = "allDay";
        public const string ExtraEventBeginTime = "beginTime";
        public const string ExtraEventEndTime = "endTime";

        public static class Events
        {
            public static Uri ContentUri { get; } = Uri.Parse("content://com.android.calendar/events");

            public static class InterfaceConsts
            {
                public const string Title = "title";
                public const string Description = "description";
            }
        }
    }

    public static class ContactsContract
    {
        public static class CommonDataKinds
        {
            /// <summary>Notes about a contact (the app only imports it).</summary>
            public static class Note
            {
            }
        }
    }
}

namespace Android.StandIn
{
    /// <summary>
    /// The device's media library: files the device offers to the app's pickers get a media id
    /// and a content Uri (content://media/external/{video|images|audio}/media/ID), and the media
    /// store's queries are answered from here.
    /// </summary>
    public static class MediaLibrary
    {
        static readonly object Gate = new object();
        static readonly List<(long Id, string Table, string Path)> Files = new List<(long, string, string)>();

        static string TableOf(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".mp4": case ".3gp": case ".mkv": case ".webm": case ".mov": case ".avi":
                    return "video";
                case ".mp3": case ".m4a": case ".aac": case ".ogg": case ".wav": case ".flac":
                    return "audio";
                default:
                    return "images";
            }
        }

        /// <summary>Adds the file (once) and returns its content Uri.</summary>
        public static Uri Add(string path)
        {
            path = Path.GetFullPath(path);
            lock (Gate)
            {
                var row = Files.FirstOrDefault(f => f.Path == path);
                if (row.Path == null)
                {
                    row = (Files.Count + 1, TableOf(path), path);
                    Files.Add(row);
                }
                return Uri.Parse("content://media/external/" + row.Table + "/media/" + row.Id);
            }
        }

        /// <summary>The file behind a media or file Uri, or null.</summary>
        public static string PathOf(Uri uri)
        {
            if (uri == null)
            {
                return null;
            }
            if (uri.Scheme == "file")
            {
                return uri.Path;
            }
            var segments = uri.PathSegments;
            if (uri.Authority != "media" || segments.Count != 4 || !long.TryParse(segments[3], out var id))
            {
                return null;
            }
            lock (Gate)
            {
                return Files.FirstOrDefault(f => f.Id == id && f.Table == segments[1]).Path;
            }
        }

        /// <summary>
        /// Runs a media store query: the rows of the Uri's table (or the one row of an item Uri),
        /// filtered by "_id=?" when given, with the projected columns (_id, _data,
        /// _display_name, mime_type, _size; all of them when projection is null).
        /// </summary>
        public static ICursor Query(Uri uri, string[] projection, string selection, string[] selectionArgs)
        {
            var segments = uri.PathSegments;
            if (uri.Authority != "media" || segments.Count < 3 || segments[2] != "media")
            {
                return null;
            }
            string table = segments[1];
            long? id = segments.Count == 4 && long.TryParse(segments[3], out var itemId) ? itemId : (long?)null;
            if (!string.IsNullOrWhiteSpace(selection))
            {
                // Only the selection "_id=?" with exactly one argument is accepted and anything
                // else throws, whereas the media store takes any SQL where clause.
                if (selection.Replace(" ", string.Empty) != "_id=?" || selectionArgs == null || selectionArgs.Length != 1)
                {
                    throw new Java.Lang.RuntimeException("unsupported selection: " + selection);
                }
                long wanted = long.TryParse(selectionArgs[0], out var parsed) ? parsed : -1;
                if (id.HasValue && id != wanted)
                {
                    id = -1;
                }
                id = id ?? wanted;
            }
            string[] columns = projection ?? new[] { "_id", "_data", "_display_name", "mime_type", "_size" };
            var cursor = new MatrixCursor(columns);
            lock (Gate)
            {
                foreach (var file in Files.Where(f => f.Table == table && (!id.HasValue || f.Id == id)))
                {
                    cursor.AddRow(columns.Select(c => ColumnValue(file.Id, file.Table, file.Path, c)).ToArray());
                }
            }
            return cursor;
        }

        static object ColumnValue(long id, string table, string path, string column)
        {
            switch (column)
            {
                case "_id": return id;
                case "_data": return path;
                case "_display_name": return Path.GetFileName(path);
                case "mime_type": return (table == "images" ? "image" : table) + "/" + Path.GetExtension(path).TrimStart('.').ToLowerInvariant();
                case "_size": return File.Exists(path) ? new FileInfo(path).Length : 0L;
                default: throw new Java.Lang.RuntimeException("no such column: " + column);
            }
        }
    }
}
