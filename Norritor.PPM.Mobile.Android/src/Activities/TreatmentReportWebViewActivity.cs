/*
 * Displays a stored treatment report as HTML in a WebView and lets the user email it as a PDF.
 * LoadPdf looks up the report from the "unique_id" intent extra, then RenderPdfDocumnet reads the
 * reports.html asset, replaces "@@" label tokens with translations and "#...#" tokens with
 * HTML-encoded report values, and builds repeated product and photo blocks from the
 * Single_product.html and Image.html assets. CustomWebView reports page start, finish and errors
 * back to ToggleProgress to drive the progress indicator. The email button prints the WebView
 * through PrintUtil into the personal folder, sends the PDF with AppUtils.SendMail and logs an
 * analytics event.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using Android.Widget;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared;
using AppSession = Norritor.PPM.Mobile.Shared.AppSession;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;

namespace Norritor.PPM.Mobile.Android.Activities
{
    /// <summary>
    /// Activity is locked to portrait.
    /// </summary>
    [Activity(Label = "TreatmentReportWebViewActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class TreatmentReportWebViewActivity : BaseActivity, IClickCallback
    {
        /// <summary>
        /// Holds the rendered report; OnEmailButonClick prints from this same view, so it must have
        /// content loaded before printing.
        /// </summary>
        WebView mWebView;

        /// <summary>
        /// Stays null when the intent has no "unique_id" or no report matches; RenderPdfDocumnet
        /// then returns the template with no tokens replaced.
        /// </summary>
        TreatmentReport treatmentReport = null;
        /// <summary>
        /// Reassigned on every email tap to the PDF path that is attached and logged.
        /// </summary>
        private Java.IO.File downloadableFile;

        /// <summary>
        /// The WebView must be found before LoadPdf, which configures it and loads the HTML into
        /// it.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.treatment_report_webview_screen);
            InitToolbar();
            // Passing this as the callback routes taps on the home icon to OnClick().
            SetRightIconEnabled(Resource.Drawable.icon_white_home, this);

            mWebView = FindViewById<WebView>(Resource.Id.web_view);
            FindViewById<LinearLayout>(Resource.Id.email_button).Click += OnEmailButonClick;
            FindViewById<TextView>(Resource.Id.email_nav_text).Text = TranslationService.Instance.GetByKey("labels.email");

            LoadPdf();
            SetScreenNameAnalytics(this, ScreenName);
        }

        /// <summary>
        /// Returns to HomeActivity; ClearTop removes the activities above an existing HomeActivity
        /// instead of adding another.
        /// </summary>
        public void OnClick()
        {
            Intent intent = new Intent(this, typeof(HomeActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
        }

        /// <summary>
        /// Starting a load shows the progress indicator and also schedules HideLoading, so the
        /// indicator goes away after three seconds even when no finish or error callback arrives;
        /// finish and error callbacks hide it at once.
        /// </summary>
        private void ToggleProgress(bool isLoading)
        {
            if (isLoading)
            {
                ShowProgress();
                HideLoading();
            }
            else
            {
                HideProgress();
            }
        }
        /// <summary>
        /// Fire-and-forget delay: any later call to HideProgress runs after 3000 ms, even if the
        /// page already finished and hid the progress.
        /// </summary>
        private async void HideLoading()
        {
            await System.Threading.Tasks.Task.Delay(3000);
            HideProgress();
        }

        string ScreenName = "Treatment Report WebView Screen";

        void LoadPdf()
        {
            if (Intent != null && Intent.HasExtra("unique_id"))
            {
                // Without a match the toolbar title stays as set by the base activity.
                treatmentReport = TreatmentService.Instance.GetTreatmentById(this.Intent.GetStringExtra("unique_id"));
                if(treatmentReport != null)
                    SetTitle(treatmentReport.CustomerName);
            }

            var client = new CustomWebView(ToggleProgress);

            // Every setting is applied before SetWebViewClient and the load call, so the first
            // page load uses them and reports through the client.
            mWebView.Settings.DefaultTextEncodingName = "utf-8";
            mWebView.Settings.JavaScriptEnabled = true;
            mWebView.Settings.LoadsImagesAutomatically = true;
            mWebView.Settings.DomStorageEnabled = true;
            mWebView.Settings.AllowFileAccess = true;
            mWebView.Settings.AllowContentAccess = true;
            mWebView.Settings.AllowFileAccessFromFileURLs = true;
            mWebView.Settings.MixedContentMode = MixedContentHandling.AlwaysAllow;
            mWebView.SetWebViewClient(client);
            mWebView.LoadDataWithBaseURL(null, RenderPdfDocumnet(), "text/html", "UTF-8", null);
        }

        /// <summary>
        /// Turns WebView page events into the bool callback given to it: true when a page starts,
        /// false when it finishes or any error callback fires.
        /// </summary>
        public class CustomWebView : WebViewClient
        {
            /// <summary>
            /// Null-checked on each use, so a client built with a null action simply reports
            /// nothing.
            /// </summary>
            public System.Action<bool> isLoading;
            public CustomWebView(System.Action<bool> actionLoading)
            {
                isLoading = actionLoading;
            }
            public override void OnPageStarted(WebView view, string url, global::Android.Graphics.Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);
                isLoading?.Invoke(true);
            }
            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);
                isLoading?.Invoke(false);
            }
            /// <summary>
            /// Only defers to the base class and does not touch the loading state.
            /// </summary>
            public override void OnLoadResource(WebView view, string url)
            {
                base.OnLoadResource(view, url);
            }
            public override void OnReceivedError(WebView view, [GeneratedEnum] ClientError errorCode, string description, string failingUrl)
            {
                base.OnReceivedError(view, errorCode, description, failingUrl);
                // Every error override reports false, so a failed load clears the progress
                // indicator instead of leaving it showing.
                isLoading?.Invoke(false);
            }
            public override void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse)
            {
                base.OnReceivedHttpError(view, request, errorResponse);
                isLoading?.Invoke(false);
            }
            public override void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
            {
                base.OnReceivedError(view, request, error);
                isLoading?.Invoke(false);
            }
            
        }

        /// <summary>
        /// Any exception while reading assets or filling the template is written to the console and
        /// yields an empty string, which loads a blank page.
        /// </summary>
        private string RenderPdfDocumnet()
        {
            string text;

            try
            {
                using (var reader = new StreamReader(Assets.Open("reports.html")))
                {
                    text = reader.ReadToEnd();
                }
                if (treatmentReport != null)
                {
                    // Copies each application method's display name onto the matching entry of the
                    // report's TreatmentMethods; methods with no match in the master list keep the
                    // name they already had.
                    var applicationMethodList = MasterService.Instance.GetApplicationMethods();
                    for (int i = 0; i < applicationMethodList.Count; i++)
                    {
                        var treatmentMethod = treatmentReport.TreatmentMethods.Where(x => x.ApplicationMethodId == applicationMethodList[i].Id).FirstOrDefault();
                        if (treatmentMethod != null)
                        {
                            treatmentMethod.Name = applicationMethodList[i].Name;
                        }
                    }

                    if (!string.IsNullOrEmpty(treatmentReport.TreatmentAbout.Logo) && !treatmentReport.TreatmentAbout.Logo.Contains("http"))
                    {
                        treatmentReport.TreatmentAbout.Logo = "file://" + treatmentReport.TreatmentAbout.Logo;
                    }
                    
                    // Static labels in the template are replaced by translated text; each token is
                    // a plain substring, so the template must contain them exactly as written
                    // here.
                    text = text.Replace("@@Treatment Report", TranslationService.Instance.GetByKey("treatmentReport.pdf.title"));
                    text = text.Replace("@@Pest Control Operator", TranslationService.Instance.GetByKey("treatmentReport.serviceNmae"));
                    text = text.Replace("@@Phone", TranslationService.Instance.GetByKey("treatmentReport.phoneNo"));
                    text = text.Replace("@@Customer Details", TranslationService.Instance.GetByKey("treatmentReport.pdf.customerDetails"));
                    text = text.Replace("@@Name", TranslationService.Instance.GetByKey("treatmentReport.pdf.name"));
                    text = text.Replace("@@Address", TranslationService.Instance.GetByKey("treatmentReport.pdf.address"));
                    text = text.Replace("@@Location", TranslationService.Instance.GetByKey("treatmentReport.pdf.location"));
                    text = text.Replace("@@Application Report", TranslationService.Instance.GetByKey("treatmentReport.pdf.applicationReport"));
                    text = text.Replace("@@Report No", TranslationService.Instance.GetByKey("treatmentReport.reportNo"));
                    text = text.Replace("@@Date", TranslationService.Instance.GetByKey("treatmentReport.pdf.date"));
                    text = text.Replace("@@Infestation Level", TranslationService.Instance.GetByKey("treatmentReport.pdf.infestationLevel"));
                    text = text.Replace("@@Labour in Hour", TranslationService.Instance.GetByKey("treatmentReport.pdf.labourInHour"));
                    text = text.Replace("@@Target Pest", TranslationService.Instance.GetByKey("treatmentReport.pdf.targetPest"));
                    text = text.Replace("@@Selected Products", TranslationService.Instance.GetByKey("treatmentReport.pdf.selectedProducts"));
                    text = text.Replace("@@User Products", TranslationService.Instance.GetByKey("treatmentReport.pdf.userProducts"));
                    text = text.Replace("@@Application Method", TranslationService.Instance.GetByKey("treatmentReport.pdf.applicationMethod"));
                    text = text.Replace("@@Quantity", TranslationService.Instance.GetByKey("treatmentReport.pdf.quantity"));
                    text = text.Replace("@@Product Name", TranslationService.Instance.GetByKey("treatmentReport.pdf.productName"));
                    text = text.Replace("@@Inspection Findings", TranslationService.Instance.GetByKey("treatmentReport.inspectionFindings"));
                    text = text.Replace("@@Action taken/treatment details", TranslationService.Instance.GetByKey("treatmentReport.actionTakenOrTreatmentDetails"));
                    text = text.Replace("@@Recommendations", TranslationService.Instance.GetByKey("treatmentReport.recommendations"));

                    // Joins the method names with ", ", so ["Spray", "Bait"] gives "Spray, Bait";
                    // while the joined text is still empty the next name starts it, so a leading
                    // empty name leaves no stray comma.
                    var applicationMethodName = "";
                    var methodNames = treatmentReport.TreatmentMethods.Select(x => x.Name).ToList();
                    methodNames.ForEach(name =>
                    {
                        if (string.IsNullOrEmpty(applicationMethodName))
                            applicationMethodName = name;
                        else
                            applicationMethodName = applicationMethodName + ", " + name;
                    });

                    // Empty when the report has no level id; a level id the master data no longer
                    // has gives null, which HtmlEncode passes through and leaves the token empty.
                    var infestationLevel = !treatmentReport.InfestationLevelId.HasValue ? string.Empty : MasterService.Instance.GetInfestationLevelById(treatmentReport.InfestationLevelId.Value)?.Name;
                    // Empty free-text sections show "--" instead of a blank cell.
                    var inspectionFindings = string.IsNullOrEmpty(treatmentReport.InspectionDescription) ? "--" : treatmentReport.InspectionDescription;
                    var actionTaken = string.IsNullOrEmpty(treatmentReport.TreatmentDetails) ? "--" : treatmentReport.TreatmentDetails;
                    var recommendations = string.IsNullOrEmpty(treatmentReport.Recommendations) ? "--" : treatmentReport.Recommendations;

                    if (string.IsNullOrEmpty(treatmentReport.TreatmentAbout.Logo))
                    {
                        // Only markup that matches this text exactly is removed; any other
                        // spelling of the tag in reports.html is left in place.
                        string strPattern = "<img class=\"customer-img\" src=\"#OPERATORIMAGE#\" height=\"100\" width=\"100\" alt=\"Logo\">";
                        // Runs before #OPERATORIMAGE# is replaced below, so the logo img tag matches and goes.
                        text = text.Replace(strPattern, string.Empty);
                    }

                    // Single values are HTML-encoded so characters in user text such as "&" or "<"
                    // display as text, for example "A & B" becomes "A &amp; B"; the #ITEMS#,
                    // #USERITEMS# and #IMAGES# blocks are inserted as built markup whose inner
                    // values were encoded separately.
                    text = text.Replace("#OPERATORIMAGE#", WebUtility.HtmlEncode(treatmentReport.TreatmentAbout.Logo));
                    text = text.Replace("#OPERATORNAME#", WebUtility.HtmlEncode(treatmentReport.TreatmentAbout.Name));
                    text = text.Replace("#OPERATORPHONE#", WebUtility.HtmlEncode(treatmentReport.TreatmentAbout.Phone));
                    text = text.Replace("#CUSTOMERNAME#", WebUtility.HtmlEncode(treatmentReport.CustomerName));
                    text = text.Replace("#CUSTOMERADDRESS#", WebUtility.HtmlEncode(treatmentReport.Address));
                    text = text.Replace("#CUSTOMERLOCATION#", WebUtility.HtmlEncode(treatmentReport.Property));
                    text = text.Replace("#REPORTNO#", WebUtility.HtmlEncode(treatmentReport.ReportNumber));
                    // Uses the current culture's long date pattern.
                    text = text.Replace("#DATE#", WebUtility.HtmlEncode(treatmentReport.Date.ToLongDateString()));
                    text = text.Replace("#INFESTATIONLEVEL#", WebUtility.HtmlEncode(infestationLevel));
                    text = text.Replace("#LABOURHR#", WebUtility.HtmlEncode(treatmentReport.LabourHours));
                    // A pest, product or infestation level no longer stored leaves its name empty
                    // instead of emptying the whole page.
                    text = text.Replace("#PESTNAME#", WebUtility.HtmlEncode(MasterService.Instance.GetPestById(treatmentReport.TargetPestId, null, null)?.Name));
                    text = text.Replace("#METHODNAME#", WebUtility.HtmlEncode(applicationMethodName));
                    text = text.Replace("#INSPECTIONFINDINGS#", WebUtility.HtmlEncode(inspectionFindings));
                    text = text.Replace("#ACTIONTAKEN#", WebUtility.HtmlEncode(actionTaken));
                    text = text.Replace("#RECOMMENDATIONS#", WebUtility.HtmlEncode(recommendations));

                    if (treatmentReport.TreatmentProducts != null && treatmentReport.TreatmentProducts.Count > 0)
                    {
                        var productNames = string.Empty;

                        foreach (var treatmentProduct in treatmentReport.TreatmentProducts)
                        {

                            string singleProduct;
                            // The fragment template is read fresh for each product, so every
                            // product starts from unreplaced #ProductName# and #Quantity# tokens.
                            using (var productReader = new StreamReader(Assets.Open("Single_product.html")))
                            {
                                singleProduct = productReader.ReadToEnd();
                            }
                            // A product id missing from ProductService gives a null name and an
                            // empty product name cell.
                            singleProduct = singleProduct.Replace("#ProductName#", WebUtility.HtmlEncode(ProductService.Instance.GetById(treatmentProduct.ProductId)?.Name));
                            singleProduct = singleProduct.Replace("#Quantity#", WebUtility.HtmlEncode(treatmentProduct.Quantity));
                            productNames += singleProduct;
                        }
                        text = text.Replace("#ITEMS#", productNames);
                    }
                    else
                        text = text.Replace("\"selected_products", "\"no_items");

                    // User products without a name are dropped; when none remain, the user
                    // products section is renamed to "no_items" the same way.
                    var userProducts = treatmentReport.TreatmentUserProducts.FindAll(x => !string.IsNullOrEmpty(x.ProductName));
                    if (userProducts != null && userProducts.Count > 0)
                    {
                        var userProductNames = string.Empty;

                        foreach (var userProduct in userProducts)
                        {
                            string singleUserProduct;
                            using (var userProductReader = new StreamReader(Assets.Open("Single_product.html")))
                            {
                                singleUserProduct = userProductReader.ReadToEnd();
                            }
                            singleUserProduct = singleUserProduct.Replace("#ProductName#", WebUtility.HtmlEncode(userProduct.ProductName));
                            singleUserProduct = singleUserProduct.Replace("#Quantity#", WebUtility.HtmlEncode(userProduct.Quantity));
                            userProductNames += singleUserProduct;
                        }
                        text = text.Replace("#USERITEMS#", userProductNames);
                    }
                    else
                        text = text.Replace("\"user_products", "\"no_items");

                    // Photos are added only when the report has at least one; otherwise the image
                    // upload section is renamed to "no_items".
                    if (treatmentReport.TreatmentImages.Count > 0)
                    {
                        text = text.Replace("#IMAGES#", LoadImages());
                    }
                    else
                        text = text.Replace("\"Customer_img-upload", "\"no_items");
                }
            }
            catch (System.Exception e)
            {
                Console.WriteLine(e.Message);
                return string.Empty;
            }

            return text;
        }

        /// <summary>
        /// Builds one Image.html fragment per non-null photo and concatenates them in list order;
        /// null entries are skipped.
        /// </summary>
        string LoadImages()
        {
            var text = "";
            var images = string.Empty;
            foreach (var treatmentImage in treatmentReport.TreatmentImages)
            {
                if (treatmentImage != null)
                {
                    if (!treatmentImage.Image.Contains("http"))
                    {
                        treatmentImage.Image = "file://" + treatmentImage.Image;
                    }
                    using (var reader = new StreamReader(Assets.Open("Image.html")))
                    {
                        text = reader.ReadToEnd();
                    }
                    text = text.Replace("#IMGSRC#", WebUtility.HtmlEncode(treatmentImage.Image));
                    images += text;
                }
            }
            return images;
        }

        /// <summary>
        /// Prints the currently displayed page to a PDF in the personal folder, attaches it to an
        /// email whose subject and body come from translations, and logs the file path and name.
        /// </summary>
        private void OnEmailButonClick(object obj, EventArgs args)
        {
            // The attached file is the personal folder plus the fixed name with the .pdf
            // extension.
            downloadableFile = new Java.IO.File(AppSession.Instance.Platform.PersonalFolder, "Norritor_PPM_Treatment_Report.pdf");
            // The print job receives the same folder and the base name without the extension.
            Com.Printpdf.PrintUtil.CreateWebPrintJob(mWebView.CreatePrintDocumentAdapter("PrintDocument"), new Java.IO.File(AppSession.Instance.Platform.PersonalFolder), "Norritor_PPM_Treatment_Report");

            AppUtils.SendMail(this, downloadableFile, TranslationService.Instance.GetByKey("treatmentReport.navigationTitle"), TranslationService.Instance.GetByKey("support.hi") + TranslationService.Instance.GetByKey("labels.findAttachmentMsg"));
            var bundle = new Bundle();
            // The analytics bundle records the full local path and just the file name, obtained
            // with Path.GetFileName.
            bundle.PutString("file_online_path", downloadableFile.Path);
            bundle.PutString("file_name", Path.GetFileName(downloadableFile.Path));
            Firebase.Analytics.FirebaseAnalytics.GetInstance(this).LogEvent("treatmentreport_mail", bundle);
        }


    }
}
