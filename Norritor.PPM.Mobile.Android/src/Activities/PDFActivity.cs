using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Pdf;
using Android.OS;
using Android.Widget;
using System.IO;
using static Android.Graphics.Pdf.PdfRenderer;
using static Android.OS.ParcelFileDescriptor;

namespace Norritor.PPM.Mobile.Android.Activities
{
    /// <summary>
    /// Shows the pages of a PDF bundled in assets one at a time, with previous and next buttons.
    /// </summary>
    [Activity(Label = "PDFActivity", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class PDFActivity : Activity
    {
        ParcelFileDescriptor mFileDescriptor;
        PdfRenderer mPdfRenderer;
        PdfRenderer.Page mCurrentPage;

        ImageView mImageView;
        Button mButtonPrevious;
        Button mButtonNext;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Pdf_page);

            mImageView = (ImageView)FindViewById(Resource.Id.image);
            mButtonPrevious = (Button)FindViewById(Resource.Id.previous);
            mButtonNext = (Button)FindViewById(Resource.Id.next);

            // The buttons can only be clicked once a page is open, and UpdateUi keeps them off at
            // the first and last pages, so the index stays in range.
            mButtonPrevious.Click += (object sender, System.EventArgs args) =>
            {
                showPage(mCurrentPage.Index - 1);
            };

            mButtonNext.Click += (object sender, System.EventArgs args) =>
            { showPage(mCurrentPage.Index + 1); };
        }

        /// <summary>
        /// The renderer is opened on every start and closed on every stop, so the copied file and
        /// its descriptor live only while the screen is visible.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            try
            {
                OpenRenderer(this);
            }
            catch (Java.IO.IOException e)
            {
                e.PrintStackTrace();
                Toast.MakeText(this, "Error! " + e.Message, ToastLength.Short).Show();
                this.Finish();
            }
        }

        /// <summary>
        /// Closed before base.OnStop so the page, renderer and descriptor are released while the
        /// activity is still in a known state.
        /// </summary>
        protected override void OnStop()
        {
            try
            {
                CloseRenderer();
            }
            catch (Java.IO.IOException e)
            {
                e.PrintStackTrace();
            }
            base.OnStop();
        }



        private void OpenRenderer(global::Android.Content.Context context)
        {
            // In this sample, we read a PDF from the assets directory.
            // Since PdfRenderer cannot handle the compressed asset file directly,
            // we copy it into a private file of the app.
            using (var asset = context.Assets.Open("AdivonAntGelCurrentLabel.pdf"))
            {
                // Private mode overwrites the copy on each start, so it always matches the asset.
                using (var output = context.OpenFileOutput("_sample.pdf", FileCreationMode.Private))
                {
                    asset.CopyTo(output);
                }
            }
            var file = context.GetFileStreamPath("_sample.pdf");
            mFileDescriptor = Open(file, ParcelFileMode.ReadOnly);
            // This is the PdfRenderer we use to render the PDF.
            mPdfRenderer = new PdfRenderer(mFileDescriptor);

            showPage(0);
        }

        private void CloseRenderer()
        {
            // A page must be closed before the renderer that opened it, and the renderer before
            // its descriptor.
            if (mCurrentPage != null)
            {
                mCurrentPage.Close();
                mCurrentPage = null;
            }
            mPdfRenderer?.Close();
            mPdfRenderer = null;
            mFileDescriptor?.Close();
            mFileDescriptor = null;
        }

        /// <summary>
        /// Only an index at or beyond PageCount is rejected here; negative values are kept out by
        /// the previous button being off at page 0.
        /// </summary>
        private void showPage(int index)
        {
            if (mPdfRenderer.PageCount <= index)
            {
                return;
            }
            // Make sure to close the current page before opening another one.
            if (mCurrentPage != null)
            {
                mCurrentPage.Close();
            }
            // Use `openPage` to open a specific page in PDF.
            mCurrentPage = mPdfRenderer.OpenPage(index);
            // Important: the destination bitmap must be ARGB (not RGB).
            Bitmap bitmap = Bitmap.CreateBitmap(mCurrentPage.Width, mCurrentPage.Height,
                Bitmap.Config.Argb8888);
            // Here, we render the page onto the Bitmap.
            // To render a portion of the page, use the second and third parameter. Pass nulls to get
            // the default result.
            // Pass either RENDER_MODE_FOR_DISPLAY or RENDER_MODE_FOR_PRINT for the last parameter.
            mCurrentPage.Render(bitmap, null, null, PdfRenderMode.ForDisplay);
            // We are ready to show the Bitmap to user.
            mImageView.SetImageBitmap(bitmap);
            // Button states come from the page just opened; for example, on page 2 of 3 (index 1)
            // both are on.
            UpdateUi();
        }

        private void UpdateUi()
        {
            var index = mCurrentPage.Index;
            var pageCount = mPdfRenderer.PageCount;
            // Next is on only when another page follows, for example index 2 of a 3-page file
            // leaves it off.
            mButtonPrevious.Enabled = 0 != index;
            mButtonNext.Enabled = index + 1 < pageCount;
        }
    }
}
