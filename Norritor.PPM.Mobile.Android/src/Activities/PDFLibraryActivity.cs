/*
 * Shows a PDF stored on the device, with download and email buttons below it; its path, product
 * name, online path, id and file name arrive as Intent extras. The file is loaded only if it
 * exists at that path, and then the download button is hidden. The button is also hidden when the
 * product name equals the translated my-downloads title. Email attaches the file and logs a
 * "pdf_mail" analytics event, and the toolbar home icon returns to HomeActivity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Com.Joanzapata.Pdfview;
using Firebase.Analytics;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared.Service;
using System;
using System.IO;

namespace Norritor.PPM.Mobile.Android.Activities
{
    [Activity(Label = "PDFLibraryActivity", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class PDFLibraryActivity : BaseActivity, IClickCallback
    {
        PDFView PdfPageView;
        /// <summary>
        /// Used as a local file path: it is passed to Java.IO.File and File.Exists.
        /// </summary>
        string PDFUrl;
        string pdfName;
        string ProductName;
        string PDFOnlinePath;
        int ProductID;
        string DocumentType;
        private string ScreenName = "PDF View Screen (Offline)";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.SetContentView(Resource.Layout.Pdf_library_activity);
            InitToolbar();
            SetRightIconEnabled(Resource.Drawable.ic_home, this);
            SetScreenNameAnalytics(this, ScreenName);
            // Without a "PDFUrl" extra none of the extras are read, so the string fields stay null
            // and ProductID stays 0.
            if ((this.Intent != null) && this.Intent.HasExtra("PDFUrl"))
            {
                PDFUrl = this.Intent.GetStringExtra("PDFUrl");
                ProductName = this.Intent.GetStringExtra("productName");
                PDFOnlinePath = this.Intent.GetStringExtra("product_path");
                ProductID = this.Intent.GetIntExtra("ProductId", 0);
                DocumentType = this.Intent.GetStringExtra("document_type");
                pdfName = this.Intent.GetStringExtra("PDFName");
            }
            if (ProductName.Equals(TranslationService.Instance.GetByKey("account.myDownloads")))
            {
                FindViewById<LinearLayout>(Resource.Id.downloadBtn).Visibility = global::Android.Views.ViewStates.Gone;
            }
            SetTitle(ProductName);
            PdfPageView = FindViewById<PDFView>(Resource.Id.pdf_view);
            try
            {
                Java.IO.File file = new Java.IO.File(PDFUrl);
                if (file.Exists())
                {
                    FindViewById<LinearLayout>(Resource.Id.downloadBtn).Visibility = global::Android.Views.ViewStates.Gone;
                    PdfPageView.FromFile(new Java.IO.File(PDFUrl))
                                .SwipeVertical(true).Load();
                }
            }
            catch (Java.IO.FileNotFoundException e)
            {
                e.PrintStackTrace();
            }
            // Both handlers are attached whether or not the buttons are visible.
            FindViewById<LinearLayout>(Resource.Id.downloadBtn).Click += OnDownloadButonClick;
            FindViewById<LinearLayout>(Resource.Id.EmailBtn).Click += OnEmailButonClick;

            FindViewById<TextView>(Resource.Id.downloadText).Text = TranslationService.Instance.GetByKey("labels.download");
            FindViewById<TextView>(Resource.Id.emailText).Text = TranslationService.Instance.GetByKey("labels.email");


        }

        /// <summary>
        /// Called through IClickCallback for the home icon registered with SetRightIconEnabled;
        /// ClearTop finishes any activities above an existing HomeActivity in the task.
        /// </summary>
        public void OnClick()
        {
            Intent intent = new Intent(this, typeof(HomeActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
        }

        /// <summary>
        /// Only shows an alert that the document is already downloaded; nothing is fetched.
        /// </summary>
        private void OnDownloadButonClick(object obj, EventArgs args)
        {
            ShowAlertDailog(TranslationService.Instance.GetByKey("alert.documentAlreadyDownloaded"));
        }

        private void RemoveProgressBar()
        {
            HideProgress();
        }

        private void OnEmailButonClick(object obj, EventArgs args)
        {
            // Existence is checked again at click time; a missing file shows the download-first
            // alert instead of sending mail.
            if (File.Exists(PDFUrl))
            {

                Bundle bundle = new Bundle();
                bundle.PutString("file_online_path", PDFOnlinePath);
                bundle.PutString("file_name", pdfName);
                bundle.PutString("product_name", ProductName);
                // The id is logged as text, e.g. 42 becomes "42".
                bundle.PutString("product_id", ProductID.ToString());
                FirebaseAnalytics.GetInstance(this).LogEvent("pdf_mail", bundle);
                // The subject joins the product and file names, e.g. "Gel : label.pdf".
                AppUtils.SendMail(this, new Java.IO.File(PDFUrl), ProductName + " : " + pdfName);
            }
            else
            {
                ShowAlertDailog(TranslationService.Instance.GetByKey("alert.downloadAttachmentBeforeEmail"));
            }
        }
    }
}
