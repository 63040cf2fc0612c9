// Stand-in for the Android platform: Android.Graphics and Android.Graphics.Drawables. Nothing is
// rendered: bitmaps and drawables remember where they came from, for the device's listing.
using System;
using System.IO;
using Android.StandIn;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;

        public Color(int argb) { this.argb = argb; }
        public Color(int r, int g, int b) : this(255, r, g, b, true) { }
        public Color(int r, int g, int b, int a) : this(a, r, g, b, true) { }
        Color(int a, int r, int g, int b, bool _) { argb = (a & 255) << 24 | (r & 255) << 16 | (g & 255) << 8 | (b & 255); }

        public byte A => (byte)(argb >> 24);
        public byte R => (byte)(argb >> 16);
        public byte G => (byte)(argb >> 8);
        public byte B => (byte)argb;
        public int ToArgb() => argb;

        public static Color Transparent => new Color(0);
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color Gray => new Color(unchecked((int)0xFF888888));
        public static Color LightGray => new Color(unchecked((int)0xFFCCCCCC));
        public static Color DarkGray => new Color(unchecked((int)0xFF444444));
        public static Color Red => new Color(unchecked((int)0xFFFF0000));
        public static Color Green => new Color(unchecked((int)0xFF00FF00));
        public static Color Blue => new Color(unchecked((int)0xFF0000FF));

        public static Color ParseColor(string colorString) => new Color(ResourceTable.ParseColor(colorString));
        public static int Argb(int alpha, int red, int green, int blue) => new Color(red, green, blue, alpha).ToArgb();
        public static int Rgb(int red, int green, int blue) => new Color(red, green, blue).ToArgb();

        public override string ToString() => "#" + ((uint)argb).ToString("X8");
    }

    public class Point : Java.Lang.Object
    {
        public int X;
        public int Y;
        public Point() { }
        public Point(int x, int y) { X = x; Y = y; }
    }

    public class PointF : Java.Lang.Object
    {
        public float X;
        public float Y;
        public PointF() { }
        public PointF(float x, float y) { X = x; Y = y; }
    }

    public class Rect : Java.Lang.Object
    {
        public int Left, Top, Right, Bottom;
    }

    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

    public class Typeface : Java.Lang.Object
    {
        Typeface(string name, TypefaceStyle style) { Name = name; Style = style; }

        public string Name { get; }
        public TypefaceStyle Style { get; }
        public bool IsBold => (Style & TypefaceStyle.Bold) != 0;
        public bool IsItalic => (Style & TypefaceStyle.Italic) != 0;

        public static readonly Typeface Default = new Typeface("sans-serif", TypefaceStyle.Normal);
        public static readonly Typeface DefaultBold = new Typeface("sans-serif", TypefaceStyle.Bold);

        /// <summary>A font of the app's assets, known by its path (nothing is drawn, so the font file itself is not read).</summary>
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path) => new Typeface(path, TypefaceStyle.Normal);

        public static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface(family?.Name ?? Default.Name, style);
        public static Typeface Create(string familyName, TypefaceStyle style) => new Typeface(familyName, style);
    }

    public class Paint : Java.Lang.Object
    {
        public Typeface Typeface { get; set; }
        public float TextSize { get; set; }
        public float TextSkewX { get; set; }
        public bool FakeBoldText { get; set; }
        public int Color { get; set; }
        public Typeface SetTypeface(Typeface typeface) { Typeface = typeface; return typeface; }
    }

    /// <summary>A bitmap is only its size and where it came from.</summary>
    public class Bitmap : Java.Lang.Object
    {
        internal Bitmap(int width, int height, string source) { Width = width; Height = height; Source = source; }

        public int Width { get; }
        public int Height { get; }
        public string Source { get; }
        public bool IsRecycled { get; private set; }

        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height, "created " + width + "x" + height);
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap(dstWidth, dstHeight, src.Source);

        static readonly byte[] Png1x1 = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

        /// <summary>Writes a placeholder image (a 1x1 PNG); nothing is drawn here.</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            // The format and quality are ignored, so a Jpeg or Webp request still gets PNG bytes;
            // real Android encodes in the format asked for.
            stream.Write(Png1x1, 0, Png1x1.Length);
            return true;
        }

        /// <summary>
        /// This only sets the flag and frees nothing, unlike Android, where the pixel data is
        /// released.
        /// </summary>
        public void Recycle() => IsRecycled = true;

        public override string ToString() => Source;

        public sealed class Config : Java.Lang.Object
        {
            Config(string name) { Name = name; }
            public string Name { get; }
            public static readonly Config Argb8888 = new Config("ARGB_8888");
            public static readonly Config Rgb565 = new Config("RGB_565");
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            CompressFormat(string name) { Name = name; }
            public string Name { get; }
            public static readonly CompressFormat Png = new CompressFormat("PNG");
            public static readonly CompressFormat Jpeg = new CompressFormat("JPEG");
            public static readonly CompressFormat Webp = new CompressFormat("WEBP");
        }
    }

    public class Matrix : Java.Lang.Object
    {
        public float Rotation { get; private set; }
        public bool PostRotate(float degrees) { Rotation += degrees; return true; }
        /// <summary>
        /// This stub only adds up an angle, so pre- and post-rotation are the same here, unlike
        /// Android, where they concatenate on opposite sides.
        /// </summary>
        public bool PreRotate(float degrees) => PostRotate(degrees);
    }

    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; }
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
        }

        /// <summary>
        /// InSampleSize is ignored here, unlike Android, which divides the decoded size by it.
        /// </summary>
        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            var bitmap = DecodeFile(pathName);
            if (opts != null && bitmap != null) { opts.OutWidth = bitmap.Width; opts.OutHeight = bitmap.Height; }
            return opts?.InJustDecodeBounds == true ? null : bitmap;
        }

        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id) =>
            ResourceTable.Name(id) is string name ? new Bitmap(100, 100, "drawable/" + name) : null;
        /// <summary>
        /// Any existing file gives a fixed 100x100 bitmap whatever it holds, while Android reads
        /// the real size and returns null for data it cannot decode.
        /// </summary>
        public static Bitmap DecodeFile(string pathName) => File.Exists(pathName) ? new Bitmap(100, 100, pathName) : null;
        public static Bitmap DecodeStream(Stream stream) => stream == null ? null : new Bitmap(100, 100, "stream");
        /// <summary>
        /// Offset and length are ignored in this stub.
        /// </summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => data == null ? null : new Bitmap(100, 100, "bytes");
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public Drawable() { }
        internal Drawable(int resId) { Source = ResourceTable.Name(resId) is string n ? "drawable/" + n : "res/" + resId; }
        public string Source { get; protected set; }
        public override string ToString() => Source;
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; Source = color.ToString(); }
        public Color Color { get; }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap) { Bitmap = bitmap; Source = bitmap?.Source; }
        public Bitmap Bitmap { get; }
    }
}
