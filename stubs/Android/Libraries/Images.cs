// Stand-in for the Android platform: the image loaders (Glide, Picasso), the PDF view and the
// print-to-PDF helper. Nothing is drawn: the image view records the source it was given, the
// PDF view records its file, and printing writes the web page's HTML to the output file.
using System.IO;
using Android.Content;
using Android.Widget;

namespace Bumptech.Glide
{
    public static class Glide
    {
        public static RequestManager With(Context context)
        {
            if (context == null)
            {
                throw new global::System.ArgumentNullException(nameof(context), "You cannot start a load on a null Context");
            }
            return new RequestManager();
        }
    }

    public class RequestManager : Java.Lang.Object
    {
        /// <summary>A load of a URL or file path (null clears the target).</summary>
        public RequestBuilder Load(string model)
        {
            return new RequestBuilder(model);
        }

        public RequestBuilder Load(Android.Net.Uri model)
        {
            return new RequestBuilder(model?.ToString());
        }
    }

    public class RequestBuilder : Java.Lang.Object
    {
        readonly string source;

        internal RequestBuilder(string source)
        {
            this.source = source;
        }

        public RequestBuilder FitCenter()
        {
            return this;
        }

        public RequestBuilder CenterInside()
        {
            return this;
        }

        /// <summary>Shows the source in the view (records it; nothing is decoded).</summary>
        public void Into(ImageView view)
        {
            if (view == null)
            {
                throw new global::System.ArgumentNullException(nameof(view));
            }
            view.Source = source;
        }
    }
}

namespace Square.Picasso
{
    /// <summary>Told when a load into a view has finished.</summary>
    public interface ICallback
    {
        void OnSuccess();

        void OnError();
    }

    public class Picasso : Java.Lang.Object
    {
        static readonly Picasso instance = new Picasso();

        public static Picasso With(Context context)
        {
            if (context == null)
            {
                throw new global::System.ArgumentException("Context must not be null.");
            }
            return instance;
        }

        public RequestCreator Load(string path)
        {
            if (path != null && path.Trim().Length == 0)
            {
                throw new global::System.ArgumentException("Path must not be empty.");
            }
            return new RequestCreator(path);
        }

        public RequestCreator Load(Android.Net.Uri uri)
        {
            return new RequestCreator(uri?.ToString());
        }

        /// <summary>Drops the image from the memory cache; the stand-in keeps none.</summary>
        public void Invalidate(string path)
        {
        }
    }

    public class RequestCreator : Java.Lang.Object
    {
        readonly string source;

        internal RequestCreator(string source)
        {
            this.source = source;
        }

        public void Into(ImageView target)
        {
            Into(target, null);
        }

        /// <summary>
        /// Records the source on the view; the callback hears of success, or of an error when
        /// the source is a local file that is missing.
        /// </summary>
        public void Into(ImageView target, ICallback callback)
        {
            if (target == null)
            {
                throw new global::System.ArgumentException("Target must not be null.");
            }
            target.Source = source;
            if (callback == null)
            {
                return;
            }
            string localPath = null;
            if (source != null && source.StartsWith("/"))
            {
                localPath = source;
            }
            else if (source != null && source.StartsWith("file:"))
            {
                localPath = Android.Net.Uri.Parse(source).Path;
            }
            if (source == null || (localPath != null && !File.Exists(localPath)))
            {
                callback.OnError();
            }
            else
            {
                callback.OnSuccess();
            }
        }
    }
}

namespace Com.Joanzapata.Pdfview
{
    /// <summary>Shows a PDF file; the view records the file it was given.</summary>
    public class PDFView : Android.Views.View
    {
        public PDFView(Context context, Android.Util.IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        /// <summary>The file shown, once Load has run.</summary>
        public Java.IO.File LoadedFile { get; private set; }

        public Configurator FromFile(Java.IO.File file)
        {
            return new Configurator(this, file);
        }

        public class Configurator : Java.Lang.Object
        {
            readonly PDFView view;
            readonly Java.IO.File file;
            internal Configurator(PDFView view, Java.IO.File file)
            {
                this.view = view;
                this.file = file;
            }

            /// <summary>Page direction; nothing is laid out on the stand-in.</summary>
            public Configurator SwipeVertical(bool swipeVertical)
            {
                return this;
            }

            public void Load()
            {
                if (!file.Exists())
                {
                    throw new Java.IO.FileNotFoundException(file.Path);
                }
                view.LoadedFile = file;
            }
        }
    }
}

namespace Com.Printpdf
{
    /// <summary>Prints a web page to a PDF file.</summary>
    public static class PrintUtil
    {
        /// <summary>
        /// Writes the page behind the adapter to FOLDER/NAME.pdf; with no typesetter on the
        /// device, the file holds the page's HTML.
        /// </summary>
        public static void CreateWebPrintJob(Android.Print.PrintDocumentAdapter printAdapter, Java.IO.File path, string fileName)
        {
            Directory.CreateDirectory(path.Path);
            string output = Path.Combine(path.Path, fileName + ".pdf");
            File.WriteAllText(output, printAdapter.Html ?? string.Empty);
        }
    }
}
