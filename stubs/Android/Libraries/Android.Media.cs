// Stand-in for the Android platform: Android.Media (video metadata read from the MP4 container,
// the default ringtone), Android.Graphics.Pdf (a PDF's page count and page sizes; no drawing),
// Android.Icu.Text and Android.Preferences.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Graphics;

namespace Android.Media
{
    public enum MetadataKey
    {
        Duration = 9,
    }

    public enum RingtoneType
    {
        Ringtone = 1,
        Notification = 2,
    }

    public class RingtoneManager : Java.Lang.Object
    {
        /// <summary>The settings Uri of the default sound of that type.</summary>
        public static Android.Net.Uri GetDefaultUri(RingtoneType type)
        {
            string name = type == RingtoneType.Notification ? "notification_sound" : "ringtone";
            return Android.Net.Uri.Parse("content://settings/system/" + name);
        }
    }

    /// <summary>
    /// Reads a video's metadata from its MP4/3GP container (the movie header's duration, the
    /// video track's size). Frames are not decoded: a frame is a bitmap of the video's size that names the video.
    /// </summary>
    public class MediaMetadataRetriever : Java.Lang.Object
    {
        string path;

        public void SetDataSource(string path)
        {
            if (!File.Exists(path))
            {
                throw new Java.Lang.RuntimeException("setDataSource failed: " + path);
            }
            this.path = path;
        }

        public void SetDataSource(Context context, Android.Net.Uri uri)
        {
            SetDataSource(Android.StandIn.MediaLibrary.PathOf(uri) ?? uri.ToString());
        }

        /// <summary>The value as text, or null when the file does not hold it.</summary>
        public string ExtractMetadata(MetadataKey key)
        {
            return key == MetadataKey.Duration
                ? Mp4Info.Read(path).DurationMillis?.ToString(global::System.Globalization.CultureInfo.InvariantCulture)
                : null;
        }

        /// <summary>The frame nearest the time (microseconds), or null when the file has no video track.</summary>
        public Bitmap GetFrameAtTime(long timeUs)
        {
            return FrameOf(path, 0, 0);
        }

        public void Release()
        {
            path = null;
        }

        /// <summary>A bitmap of the video's size (fitted into maxWidth x maxHeight when given), or null without a video track.</summary>
        internal static Bitmap FrameOf(string path, int maxWidth, int maxHeight)
        {
            var info = Mp4Info.Read(path);
            if (info.Width <= 0 || info.Height <= 0)
            {
                return null;
            }
            double scale = maxWidth > 0 && maxHeight > 0 ? global::System.Math.Min(1.0, global::System.Math.Min((double)maxWidth / info.Width, (double)maxHeight / info.Height)) : 1.0;
            return new Bitmap(global::System.Math.Max(1, (int)(info.Width * scale)), global::System.Math.Max(1, (int)(info.Height * scale)), "frame of " + path);
        }
    }

    /// <summary>The few facts read from an ISO base media file: movie duration and video track size.</summary>
    internal sealed class Mp4Info
    {
        public long? DurationMillis { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public static Mp4Info Read(string path)
        {
            var info = new Mp4Info();
            if (path == null || !File.Exists(path))
            {
                return info;
            }
            try
            {
                using (var stream = File.OpenRead(path))
                using (var reader = new BinaryReader(stream))
                {
                    foreach (var moov in Boxes(reader, 0, stream.Length).Where(b => b.Type == "moov"))
                    {
                        foreach (var box in Boxes(reader, moov.Start, moov.End))
                        {
                            if (box.Type == "mvhd")
                            {
                                stream.Position = box.Start;
                                int version = reader.ReadByte();
                                stream.Position = box.Start + 4 + (version == 1 ? 16 : 8);
                                long timescale = ReadUInt(reader, 4);
                                long duration = ReadUInt(reader, version == 1 ? 8 : 4);
                                if (timescale > 0)
                                {
                                    info.DurationMillis = duration * 1000 / timescale;
                                }
                            }
                            else if (box.Type == "trak" && info.Width == 0)
                            {
                                foreach (var tkhd in Boxes(reader, box.Start, box.End).Where(b => b.Type == "tkhd"))
                                {
                                    stream.Position = tkhd.Start;
                                    int version = reader.ReadByte();
                                    // version/flags, times, track id, reserved, duration, reserved, layer,
                                    // group, volume, reserved, matrix; then width and height in 16.16.
                                    stream.Position = tkhd.Start + 4 + (version == 1 ? 32 : 20) + 8 + 8 + 36;
                                    info.Width = (int)(ReadUInt(reader, 4) >> 16);
                                    info.Height = (int)(ReadUInt(reader, 4) >> 16);
                                }
                            }
                        }
                    }
                }
            }
            catch (EndOfStreamException)
            {
            }
            return info;
        }

        static long ReadUInt(BinaryReader reader, int bytes)
        {
            long value = 0;
            for (int i = 0; i < bytes; i++)
            {
                value = (value << 8) | reader.ReadByte();
            }
            return value;
        }

        /// <summary>The boxes between start and end: type, content start, box end.</summary>
        static List<(string Type, long Start, long End)> Boxes(BinaryReader reader, long start, long end)
        {
            var boxes = new List<(string, long, long)>();
            long at = start;
            while (at + 8 <= end)
            {
                reader.BaseStream.Position = at;
                long size = ReadUInt(reader, 4);
                string type = Encoding.ASCII.GetString(reader.ReadBytes(4));
                long header = 8;
                if (size == 1)
                {
                    size = ReadUInt(reader, 8);
                    header = 16;
                }
                else if (size == 0)
                {
                    size = end - at;
                }
                if (size < header || at + size > end)
                {
                    break;
                }
                boxes.Add((type, at + header, at + size));
                at += size;
            }
            return boxes;
        }
    }
}

namespace Android.Graphics.Pdf
{
    public enum PdfRenderMode
    {
        ForDisplay = 1,
        ForPrint = 2,
    }

    /// <summary>
    /// Opens a PDF for page-by-page display: the page count and each page's size (in points)
    /// come from the file's page objects and media boxes. Pages are not drawn.
    /// </summary>
    public sealed class PdfRenderer : Java.Lang.Object
    {
        static readonly Regex PageType = new Regex(@"/Type\s*/Page(?![A-Za-z])");
        static readonly Regex MediaBox = new Regex(@"/MediaBox\s*\[\s*(-?[\d.]+)\s+(-?[\d.]+)\s+(-?[\d.]+)\s+(-?[\d.]+)\s*\]");
        static readonly Regex PagesCount = new Regex(@"/Type\s*/Pages\b[^>]*?/Count\s+(\d+)|/Count\s+(\d+)[^>]*?/Type\s*/Pages\b");

        readonly List<(int Width, int Height)> pages = new List<(int, int)>();
        Page openPage;
        bool closed;

        public PdfRenderer(Android.OS.ParcelFileDescriptor input)
        {
            string text = Encoding.Latin1.GetString(File.ReadAllBytes(input.FilePath));
            if (!text.StartsWith("%PDF-"))
            {
                throw new Java.IO.IOException("not a PDF file");
            }
            var defaultBox = MediaBox.Match(text);
            foreach (string obj in text.Split("endobj").Where(o => PageType.IsMatch(o)))
            {
                var box = MediaBox.Match(obj);
                pages.Add(SizeOf(box.Success ? box : defaultBox));
            }
            if (pages.Count == 0)
            {
                // Page objects packed in compressed object streams: the page tree's count is all there is.
                int count = PagesCount.Matches(text).Select(m => int.Parse(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value)).DefaultIfEmpty(0).Max();
                pages.AddRange(Enumerable.Repeat(SizeOf(defaultBox), count));
            }
        }

        static (int, int) SizeOf(Match box)
        {
            if (!box.Success)
            {
                return (612, 792);
            }
            double Value(int group) => double.Parse(box.Groups[group].Value, global::System.Globalization.CultureInfo.InvariantCulture);
            return ((int)global::System.Math.Abs(Value(3) - Value(1)), (int)global::System.Math.Abs(Value(4) - Value(2)));
        }

        public int PageCount => pages.Count;

        /// <summary>Opens a page; only one page may be open at a time.</summary>
        public Page OpenPage(int index)
        {
            if (closed)
            {
                throw new Java.Lang.RuntimeException("Already closed");
            }
            if (openPage != null)
            {
                throw new Java.Lang.RuntimeException("Current page not closed");
            }
            if (index < 0 || index >= pages.Count)
            {
                throw new Java.Lang.RuntimeException("Invalid page index");
            }
            openPage = new Page(this, index, pages[index].Width, pages[index].Height);
            return openPage;
        }

        public void Close()
        {
            if (openPage != null)
            {
                throw new Java.Lang.RuntimeException("Current page not closed");
            }
            closed = true;
        }

        public sealed class Page : Java.Lang.Object
        {
            readonly PdfRenderer renderer;

            internal Page(PdfRenderer renderer, int index, int width, int height)
            {
                this.renderer = renderer;
                Index = index;
                Width = width;
                Height = height;
            }

            public int Index { get; }

            public int Width { get; }

            public int Height { get; }

            /// <summary>Nothing is drawn on the stand-in; the destination must still be a bitmap.</summary>
            public void Render(Bitmap destination, Rect destClip, Matrix transform, PdfRenderMode renderMode)
            {
                if (destination == null)
                {
                    throw new global::System.ArgumentNullException(nameof(destination));
                }
            }

            public void Close()
            {
                if (renderer.openPage == this)
                {
                    renderer.openPage = null;
                }
            }
        }
    }
}

namespace Android.Icu.Text
{
    /// <summary>Locale-aware case mapping (the app only imports it).</summary>
    public abstract class CaseMap : Java.Lang.Object
    {
    }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        /// <summary>The app's default preferences file, "PACKAGE_preferences".</summary>
        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
        {
            return context.GetSharedPreferences(context.PackageName + "_preferences", FileCreationMode.Private);
        }
    }
}
