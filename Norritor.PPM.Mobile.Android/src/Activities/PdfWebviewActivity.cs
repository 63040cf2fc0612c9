/*
 * Shows a PDF from a remote URL inside a WebView by loading it through the Google Docs viewer, and
 * lets the user download it to a local path or email the downloaded copy. OnCreate wires the views
 * and then calls LoadPdf, which reads the intent extras into fields and into a UserDownload record
 * that the download and email handlers reuse, so those handlers depend on LoadPdf having run
 * first. A progress indicator shown when loading starts is hidden by the nested chrome client once
 * the page reports enough progress. Viewing, downloading and emailing each log a Firebase
 * Analytics event with the same four parameters.
 */
using System;
using System.IO;
using Firebase.Analytics;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Java.IO;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using File = System.IO.File;

namespace Norritor.PPM.Mobile.Android.Activities
{
    [Activity(Label = "PdfWebViewActivity", ScreenOrientation = ScreenOrientation.Portrait)] 
    public class PdfWebViewActivity : BaseActivity, IClickCallback
    {
        WebView mWebView;
        /// <summary>
        /// Filled in by LoadPdf from the intent extras and handed to DocumentService when
        /// downloading, so it always describes the document currently shown.
        /// </summary>
        UserDownload userDownload = new UserDownload();
        private string ScreenName = "PDF View Screen (Online)";
        private string PDFUrl;
        private string pdfName;
        private string ProductName;
        private string PDFOfflinePath;
        private int ProductID;
        private string DocumentType;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.PdfWebview);
            InitToolbar();
            SetRightIconEnabled(Resource.Drawable.home, this);

            SetScreenNameAnalytics(this, ScreenName);
         
            mWebView = FindViewById<WebView>(Resource.Id.webview);
            // The chrome client keeps a reference to this activity so it can hide the progress
            // indicator that LoadPdf shows.
            mWebView.SetWebChromeClient(new WebViewClient(this));
            LoadPdf();
            FindViewById<LinearLayout>(Resource.Id.download).Click += OnDownloadButonClick;
            FindViewById<LinearLayout>(Resource.Id.emailtohome_view).Click += OnEmailButonClick;
            FindViewById<TextView>(Resource.Id.submittext).Text =
                TranslationService.Instance.GetByKey("labels.download");
            FindViewById<TextView>(Resource.Id.submittext1).Text =
                TranslationService.Instance.GetByKey("labels.email");
        }

        /// <summary>
        /// Watches load progress. Past 80 percent, an empty page title is taken as a viewer page
        /// that did not render and triggers a reload, while any other title ends the wait by hiding
        /// the progress indicator. The check repeats on every progress callback above 80, so the
        /// indicator stays up until a titled page arrives.
        /// </summary>
        class WebViewClient : WebChromeClient
        {
            PdfWebViewActivity terms;
            public WebViewClient(PdfWebViewActivity outerClass)
            {
                terms = outerClass;
            }
            public override void OnProgressChanged(WebView view, int newProgress)
            {
                base.OnProgressChanged(view,newProgress);
                if (newProgress > 80)
                {
                    if (view.Title.Equals(""))
                    {
                        view.Reload();
                    }
                    else
                    {
                        terms.HideProgress();
                    }
                }
            }

        }

        /// <summary>
        /// Home icon callback registered through SetRightIconEnabled. ClearTop brings an existing
        /// HomeActivity forward and finishes the screens above it instead of stacking another copy.
        /// </summary>
        public void OnClick()
        {
            Intent intent = new Intent(this, typeof(HomeActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            
            StartActivity(intent);
        }

        private void LoadPdf()
        {
            mWebView.Settings.JavaScriptEnabled = true;
            mWebView.Settings.BuiltInZoomControls = true;
            mWebView.Settings.SetPluginState(WebSettings.PluginState.On);
            mWebView.Settings.DomStorageEnabled = true;
            mWebView.Settings.AllowFileAccess = true;
            mWebView.Settings.AllowContentAccess = true;
            // The fields are read only when "PDFUrl" is present. Without it they stay null,
            // ProductID stays 0, and the viewer URL below ends with nothing after "url=".
            if (Intent != null && Intent.HasExtra("PDFUrl"))
            {
                PDFUrl = Intent.GetStringExtra("PDFUrl");
                ProductName = Intent.GetStringExtra("productName");
                PDFOfflinePath = Intent.GetStringExtra("product_path");
                ProductID=Intent.GetIntExtra("ProductId",0);
                DocumentType = Intent.GetStringExtra("document_type");
                pdfName = Intent.GetStringExtra("PDFName");
            }
            // FileName is the last segment of the offline path, so ".../docs/guide.pdf" gives
            // "guide.pdf"; a null path gives a null name.
            userDownload.FileName = System.IO.Path.GetFileName(PDFOfflinePath);
            userDownload.Id = ProductID;
            userDownload.Type = DocumentType;
            userDownload.FilePath = PDFOfflinePath;
            userDownload.FileOnlinePath = PDFUrl;
            SetTitle(ProductName);
            // The remote URL is appended as is after "url=", so the Google viewer fetches and
            // renders the PDF rather than the WebView itself.
            mWebView.LoadUrl("https://docs.google.com/viewer?embedded=true&url=" + PDFUrl);
            ShowProgress();
            Bundle eventSelectContent = new Bundle();
            eventSelectContent.PutString("file_online_path", userDownload.FileOnlinePath);
            eventSelectContent.PutString("file_name", userDownload.FileName);
            eventSelectContent.PutString("product_name", ProductName);
            eventSelectContent.PutString("product_id", userDownload.Id.ToString());
            FirebaseAnalytics.GetInstance(this).LogEvent("view_pdf", eventSelectContent);
        }

        private void OnDownloadButonClick(object obj, EventArgs args)
        {
            // A file that already exists at the offline path blocks a second download; the user
            // only sees an alert.
            if (DocumentService.Instance.IsFileExists(PDFOfflinePath))
            {
                ShowAlertDailog(TranslationService.Instance.GetByKey("alert.documentAlreadyDownloaded"));
                return;
            }
            if (NorritorApplication.IsInternetAvaialble())
            {
                Bundle eventSelectContent = new Bundle();
                eventSelectContent.PutString("file_online_path", userDownload.FileOnlinePath);
                eventSelectContent.PutString("file_name", userDownload.FileName);
                eventSelectContent.PutString("product_name", ProductName);
                eventSelectContent.PutString("product_id", userDownload.Id.ToString());
                FirebaseAnalytics.GetInstance(this).LogEvent("download_pdf", eventSelectContent);
                ShowProgress();
                // RemoveProgressBar is the completion callback. It always hides the progress
                // indicator, but shows the success alert only when the download reports success,
                // so a failed download ends without any message.
                DocumentService.Instance.DownLoadFile(PDFUrl, PDFOfflinePath, userDownload, RemoveProgressBar);
            }
            else
            {
                HideProgress();
                ShowAlertDailog(TranslationService.Instance.GetByKey("account.login.nointernetconnection"));
            }
        }

        private void RemoveProgressBar(bool isSuccess)
        {
            HideProgress();
            if (isSuccess) ShowAlertDailog(TranslationService.Instance.GetByKey("alert.documentDownloadSuccessAlert"));
        }

        private void OnEmailButonClick(object obj, EventArgs args)
        {
            // Emailing needs the local copy, so when no file exists at the offline path the user
            // is told to download it first.
            if (File.Exists(PDFOfflinePath))
            {
                Bundle eventSelectContent = new Bundle();
                eventSelectContent.PutString("file_online_path", userDownload.FileOnlinePath);
                eventSelectContent.PutString("file_name", userDownload.FileName);
                eventSelectContent.PutString("product_name", ProductName);
                eventSelectContent.PutString("product_id", userDownload.Id.ToString());
                FirebaseAnalytics.GetInstance(this).LogEvent("pdf_mail", eventSelectContent);
                // The subject joins the product name and the PDF name, for example "Guide :
                // Section 2".
                AppUtils.SendMail(this, new Java.IO.File(PDFOfflinePath), ProductName+" : "+pdfName);
            }
            else
            {
                ShowAlertDailog(TranslationService.Instance.GetByKey("alert.downloadAttachmentBeforeEmail"));
            }
        }
    }
}
