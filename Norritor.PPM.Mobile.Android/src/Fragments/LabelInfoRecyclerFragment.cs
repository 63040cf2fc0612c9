/*
 * Displays one product's label information in a RecyclerView through LabelInfoRecyclerAdapter,
 * with a bookmark toggle and, for users whose country code is not "NA", a second list of
 * additional documents. Callers fill the public properties before the view is created; InitViews
 * copies them into the adapter once, and ReloadScreen pushes them again when the fragment becomes
 * hidden. Button clicks in either list are routed by button id to download, mail or view helpers.
 * Each helper resolves an online URL and a local path for the chosen document, then starts a
 * DocumentService download, attaches the local file to a mail, opens a local or web PDF viewer, or
 * shows a translated alert. The fields emailSubject, response and client hold state that these
 * helpers share across calls.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Util;
using System.Collections.Generic;
using Firebase.Analytics;
using Norritor.PPM.Mobile.Android.Activities;
using System.Threading.Tasks;

namespace Norritor.PPM.Mobile.Android.Fragments
{
    /// <summary>
    /// Fragment whose data properties are read in InitViews when the view is created, so they must
    /// be set before OnCreateView runs.
    /// </summary>
    public class LabelInfoRecyclerFragment : BaseFragment
    {
        #region Fields

        /// <summary>
        /// Its Selected state shows whether the current product is a favourite, and it is only
        /// visible while the first label row is fully on screen.
        /// </summary>
        private ImageView mBookMarkImageView;
        private RecyclerView infoRecyclerView;
        private LabelInfoRecyclerAdapter mLabelInfoRecyclerAdapter;
        private Shared.Models.Product product;
        private ProductLabel productLabel;
        private string labelDescription;
        private List<string> approvedStatesList;
        private List<ProductLabelMarket> approvedMarketsList;
        private List<ProductLabelPest> labelPestsList;
        private List<ProductSpecialLabel> productSpecialLabels;
        /// <summary>
        /// Result of the last availability request in ViewPDFAsync; it is reset to null before each
        /// request, so a thrown exception leaves it null.
        /// </summary>
        HttpResponseMessage response;
        #endregion

        #region  Properties
        /// <summary>
        /// Product.Id and Product.Name are read directly by OnResume, the bookmark code and the
        /// document helpers, so those paths need a non-null Product.
        /// </summary>
        public Shared.Models.Product Product { get => product; set => product = value; }
        /// <summary>
        /// Supplies the URL and path pairs for label rows 2, 3 and 4. ViewPDFAsync returns early
        /// when it is null, but DownloadPDF and MailPDF read its members directly.
        /// </summary>
        public ProductLabel ProductLabel { get => productLabel; set => productLabel = value; }
        public List<string> ApprovedStatesList { get => approvedStatesList; set => approvedStatesList = value; }
        public List<ProductLabelMarket> ApprovedMarketsList { get => approvedMarketsList; set => approvedMarketsList = value; }
        public List<ProductLabelPest> LabelPestsList { get => labelPestsList; set => labelPestsList = value; }
        public List<ProductSpecialLabel> ProductSpecialLabelsList { get => productSpecialLabels; set => productSpecialLabels = value; }
        /// <summary>
        /// The backing field starts as an empty list, so the null check in SetAdditionalDocumentsRV
        /// fails only if a caller assigns null.
        /// </summary>
        public List<ProductAdditionalDocuments> AdditionalDocuments { get=>additionalDocuments;  set => additionalDocuments = value; }
        public string ActiveIntegrents { get => activeIntegrents; set => activeIntegrents = value; }
        public string HRAC_FRAC_IRAC_Classification1 { get => HRAC_FRAC_IRAC_Classification; set => HRAC_FRAC_IRAC_Classification = value; }
        public string EPA1 { get => EPA; set => EPA = value; }
        public string CurrentEpaPdfName { get => currentEpaPdfName; set => currentEpaPdfName = value; }
        public string SafetyLabelPdfName { get => safetyLabelPdfName; set => safetyLabelPdfName = value; }
        public string PreviousEpsPdfName { get => previousEpsPdfName; set => previousEpsPdfName = value; }
        /// <summary>
        /// Read only by ReloadScreen, which copies it into the bookmark's Selected state.
        /// </summary>
        public bool ShowBookMark { get => showBookMark; set => showBookMark = value; }
        /// <summary>
        /// When true, bookmarking a product still saves it, but skips the analytics event and the
        /// LabelActivity relaunch.
        /// </summary>
        public bool FromFindLabelScreen { get => fromFindLabelScreen; set => fromFindLabelScreen = value; }
        /// <summary>
        /// Not given to the adapter as is; it is combined with ActiveIntegrents through
        /// GetSpannableString first.
        /// </summary>
        public string LabelDescription { get => labelDescription; set => labelDescription = value; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Inflates the layout and hands it to InitViews, which must run before any handler uses
        /// the views or the adapter.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_label_info_recyclerview, container, false);
            InitViews(view);

            return view;
        }
        /// <summary>
        /// Kept as a field so the scroll handler can ask which row is first fully visible. The
        /// additional-documents list builds its own local manager instead.
        /// </summary>
        private LinearLayoutManager linearLayoutManager;

        /// <summary>
        /// Builds the additional-documents list and binds it to the AdditionalDocuments list as it
        /// is at this moment. Its clicks go to OnAdditionalDocClick.
        /// </summary>
        private  void SetAdditionalDocumentsRV(View view)
        {
            if (AdditionalDocuments != null)
            {
                mAdditionalDocumentsAdapter = new AdditionalDocumentsAdapter();
                mAdditionalDocumentsRV = view.FindViewById<RecyclerView>(Resource.Id.rvAdditionalDocs);
                var linearLayoutManager = new LinearLayoutManager(view.Context);
                mAdditionalDocumentsRV.SetLayoutManager(linearLayoutManager);
                // With nested scrolling off, the list does not run its own nested scroll and moves
                // together with the surrounding layout.
                mAdditionalDocumentsRV.NestedScrollingEnabled = false;
                mAdditionalDocumentsAdapter.AdditionalDocuments = AdditionalDocuments;
                mAdditionalDocumentsAdapter.ItemClick += OnAdditionalDocClick;
                mAdditionalDocumentsRV.SetAdapter(mAdditionalDocumentsAdapter);
                // Asks the adapter to redraw all of its rows once the list is attached.
                mAdditionalDocumentsAdapter.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Finds the views, attaches the scroll and click handlers, and creates the label adapter
        /// from the current property values.
        /// </summary>
        private void InitViews(View view)
        {
            var currentUser = AccountService.Instance.GetCurrentUser();
            // The additional-documents list is set up only when the country code differs from
            // "NA". Otherwise mAdditionalDocumentsRV and its adapter stay null.
            if (currentUser.CountryCode != "NA")
            {
                SetAdditionalDocumentsRV(view);
            }
            mBookMarkImageView = view.FindViewById<ImageView>(Resource.Id.ibBookMark);
            infoRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.mInfoRecyclerView);

            linearLayoutManager = new LinearLayoutManager(Context);
            infoRecyclerView.SetLayoutManager(linearLayoutManager);
            infoRecyclerView.NestedScrollingEnabled = false;
            // Removing the handler before adding it means it is attached only once, even if this
            // runs more than once on the same RecyclerView.
            infoRecyclerView.ScrollChange -= InfoRecyclerView_ScrollChange;
            infoRecyclerView.ScrollChange += InfoRecyclerView_ScrollChange;
            // The adapter receives the property values as they are now. Later changes reach it
            // only through ReloadScreen.
            mLabelInfoRecyclerAdapter = new LabelInfoRecyclerAdapter()
            {
                Product = Product,
                LabelDescription = ((BaseActivity)this.Activity).GetSpannableString(ActiveIntegrents, LabelDescription),
                ApprovedMarketsList = ApprovedMarketsList,
                ApprovedStatesList = ApprovedStatesList,
                LabelPestsList = LabelPestsList,
                ActiveIntegrents = ActiveIntegrents,
                HRAC_FRAC_IRAC_Classification1 = HRAC_FRAC_IRAC_Classification1,
                EPA1 = EPA1,
                ProductSpecialLabelsList = ProductSpecialLabelsList,                
                AdditionalDocuments = AdditionalDocuments,
                ProductLabel = ProductLabel
            };

            //Initialize Listener
            mBookMarkImageView.Click += OnButonClick;
            // OnButtonClick handles the label row buttons. OnButonClick, one letter shorter, is
            // the bookmark toggle attached above.
            mLabelInfoRecyclerAdapter.ItemClick += OnButtonClick;
            // Buttons on special-label rows go to a separate handler that indexes
            // ProductSpecialLabelsList.
            mLabelInfoRecyclerAdapter.SpecialDocumentItemClick += OnSpecialLabelButtonClick;
            // Binding Adapter
            infoRecyclerView.SetAdapter(mLabelInfoRecyclerAdapter);
        }

        /// <summary>
        /// Shows the bookmark only while row 0 is fully visible. For example, after scrolling so
        /// that row 0 is partly off screen, the call returns 1 or more, or -1 if no row is fully
        /// visible, and the bookmark is hidden.
        /// </summary>
        private void InfoRecyclerView_ScrollChange(object sender, View.ScrollChangeEventArgs e)
        {
            if (linearLayoutManager.FindFirstCompletelyVisibleItemPosition() == 0)
                mBookMarkImageView.Visibility = ViewStates.Visible;
            else
                mBookMarkImageView.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Updates the bookmark from the saved favourites each time the fragment resumes. The null
        /// check skips this when InitViews has not run yet.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            if (mBookMarkImageView != null)
            {
                var products = ProductService.Instance.GetFavourites();
                // The product counts as bookmarked if any favourite has the same Id.
                var isBookmarked = products.Any(p => p.Id == Product.Id);
                mBookMarkImageView.Selected = isBookmarked;
            }
        }

        /// <summary>
        /// Refreshes the adapter only when the fragment becomes hidden (hidden is true), not when
        /// it is shown again.
        /// </summary>
        public override  void OnHiddenChanged(bool hidden)
        {
            base.OnHiddenChanged(hidden);
            if (hidden)
            {
                ReloadScreen();
            }
        }

        /// <summary>
        /// Copies the current property values into the existing adapter and redraws it. It does
        /// nothing before InitViews has created the adapter, and it does not copy ProductLabel,
        /// which the adapter receives only in InitViews.
        /// </summary>
        public void ReloadScreen()
        {          
            if (mLabelInfoRecyclerAdapter != null)
            {
                mLabelInfoRecyclerAdapter.Product = Product;
                mLabelInfoRecyclerAdapter.LabelDescription = ((BaseActivity)this.Activity).GetSpannableString(ActiveIntegrents, LabelDescription);
                mLabelInfoRecyclerAdapter.ApprovedMarketsList = ApprovedMarketsList;
                mLabelInfoRecyclerAdapter.ApprovedStatesList = ApprovedStatesList;
                mLabelInfoRecyclerAdapter.LabelPestsList = LabelPestsList;
                mLabelInfoRecyclerAdapter.ActiveIntegrents = ActiveIntegrents;
                mLabelInfoRecyclerAdapter.HRAC_FRAC_IRAC_Classification1 = HRAC_FRAC_IRAC_Classification1;
                mLabelInfoRecyclerAdapter.EPA1 = EPA1;
                mLabelInfoRecyclerAdapter.ProductSpecialLabelsList = ProductSpecialLabelsList;
                mLabelInfoRecyclerAdapter.AdditionalDocuments = AdditionalDocuments;
                mLabelInfoRecyclerAdapter.NotifyDataSetChanged();
                // Here the bookmark state comes from ShowBookMark, unlike OnResume, which checks
                // the favourites list.
                mBookMarkImageView.Selected = showBookMark;
            }
        }

        /// <summary>
        /// Sets the bookmark's look first, then adds the product to or removes it from favourites
        /// through ProductService.
        /// </summary>
        public void SetBookMarkEnabled(bool enable)
        {
            mBookMarkImageView.Selected = enable;
            if (enable)
            {
                ProductService.Instance.AddToFavourites(Product.Id);                
                // Apart from saving the favourite, bookmarking from the find-label screen has no
                // other effect.
                if (!fromFindLabelScreen)
                {
                    Bundle bundle = new Bundle();
                    bundle.PutString("product_id", Product.Id.ToString());
                    bundle.PutString("product_name", Product.Name);
                    FirebaseAnalytics.GetInstance(Activity).LogEvent("add_to_bookmark", bundle);
                    Intent intent = new Intent(Activity, typeof(LabelActivity));
                    // ClearTop clears any activities above an existing LabelActivity in the task
                    // and brings that one to the front, with isFromBookmark set on the intent.
                    intent.AddFlags(ActivityFlags.ClearTop);
                    intent.PutExtra("isFromBookmark", true);
                    StartActivity(intent);
                }
            
            }
            else
                ProductService.Instance.RemoveFromFavourites(Product.Id);
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// The sender is the bookmark image, and its Selected state is flipped. For example,
        /// Selected false leads to SetBookMarkEnabled(true), which adds the product to favourites.
        /// </summary>
        private void OnButonClick(object obj, EventArgs args)
        {
            var view = obj as View;
            SetBookMarkEnabled(!view.Selected);
        }

        /// <summary>
        /// Additional-document rows pass their row index as additionalDocPosition with the flag
        /// set, and 0 as the label position.
        /// </summary>
        private void OnAdditionalDocClick(object view, AdditionalDocAdapterClickEventArgs clickEventArgs)
        {
            var position = clickEventArgs.Position;
            var button = clickEventArgs.InfoButton;
            switch (button.Id)
            {
                case Resource.Id.addDocDownload:
                    DownloadPDF(0,true,position);
                    break;
                case Resource.Id.addDocmail:
                    MailPDF(0,true, position);
                    break; 
                case Resource.Id.addDocView:
                    ViewPDFAsync(0, true, position);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The position is the label row index. The helpers pick a document only for rows 2, 3 and
        /// 4; any other row leaves the URL and path empty.
        /// </summary>
        private void OnButtonClick(object view, LabelInfoRecyclerAdapterClickEventArgs clickEventArgs)
        {
            var position = clickEventArgs.Position;
            var button = clickEventArgs.InfoButton;
            switch (button.Id)
            {
                case Resource.Id.downloadButton:
                    DownloadPDF(position);
                    break;
                case Resource.Id.mailButton:
                        MailPDF(position);
                    break;
                case Resource.Id.viewButton:
                    ViewPDFAsync(position);
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Here the position indexes ProductSpecialLabelsList directly, so it must be within that
        /// list's range.
        /// </summary>
        private void OnSpecialLabelButtonClick(object view, SpecialLabelDocumentClickEventArgs clickEventArgs)
        {
            var position = clickEventArgs.Position;
            var button = clickEventArgs.InfoButton;
            switch (button.Id)
            {
                case Resource.Id.downloadButton:
                    DownloadSpecialLabelPDF(position);
                    break;
                case Resource.Id.mailButton:
                    MailSpecialLabelPDF(position);
                    break;
                case Resource.Id.viewButton:
                    ViewSpecialLabelPDF(position);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A special label with no online URL shows the not-available alert even if a local copy
        /// exists. Otherwise a local copy opens in PDFLibraryActivity, and without one the online
        /// URL opens in PdfWebViewActivity, but only when a network is available.
        /// </summary>
        private void ViewSpecialLabelPDF(int position)
        {
            var pdfOnlineLabel = ProductSpecialLabelsList[position].DocumentOnlineUrl;
            var ProductName = Product.Name;
            var pdfOfflinePath = ProductSpecialLabelsList[position].DocumentUrl;
            // Checks the local copy through DocumentService here, while MailSpecialLabelPDF checks
            // with File.Exists.
            var fileExists = DocumentService.Instance.IsFileExists(ProductSpecialLabelsList[position].DocumentUrl);

            if (string.IsNullOrEmpty(pdfOnlineLabel))
            {
                ((BaseActivity)(this.Activity)).ShowAlertDailog(TranslationService.Instance.GetByKey("alert.documentNotAvailbleAlert"));
            }
            else
            {
                if (fileExists)
                {
                    Intent pdfIntent = new Intent(this.Activity, typeof(PDFLibraryActivity));
                    pdfIntent.PutExtra("productName", ProductName);
                    // The local viewer gets the local path as PDFUrl and the online URL as
                    // product_path; the web viewer below gets them the other way round.
                    pdfIntent.PutExtra("PDFUrl", pdfOfflinePath);
                    pdfIntent.PutExtra("PDFName", ProductSpecialLabelsList[position].Header);
                    pdfIntent.PutExtra("product_path", pdfOnlineLabel);
                    StartActivity(pdfIntent);
                }
                else
                {                   
                    if (NorritorApplication.IsInternetAvaialble())
                    {
                        Intent pdfIntent = new Intent(this.Activity, typeof(PdfWebViewActivity));
                        pdfIntent.PutExtra("productName", ProductName);
                        pdfIntent.PutExtra("PDFUrl", pdfOnlineLabel);
                        pdfIntent.PutExtra("PDFName", ProductSpecialLabelsList[position].Header);
                        pdfIntent.PutExtra("product_path", pdfOfflinePath);
                        StartActivity(pdfIntent);

                    }
                    else
                        ((BaseActivity)(this.Activity)).ShowAlertDailog(TranslationService.Instance.GetByKey("account.login.nointernetconnection"));

                }

            }
        }

        /// <summary>
        /// Mails a special label only once it has been downloaded. The subject is built as the
        /// product name, " : ", then the row's Header, for example "Name : Header".
        /// </summary>
        private void MailSpecialLabelPDF(int position)
        {
            var pdfOnlineLabel = ProductSpecialLabelsList[position].DocumentOnlineUrl;
            // emailSubject is a shared field, so this value stays in it until another mail method
            // sets it again.
            emailSubject = Product.Name + " : " + ProductSpecialLabelsList[position].Header;

            if (string.IsNullOrEmpty(pdfOnlineLabel))
            {
                ((BaseActivity)(this.Activity)).ShowAlertDailog(TranslationService.Instance.GetByKey("alert.documentNotAvailbleAlert"));
            }
            else
            {
                var path = ProductSpecialLabelsList[position].DocumentUrl;
                if (File.Exists(path))
                {
                    AppUtils.SendMail(this.Activity as BaseActivity, new Java.IO.File(path), emailSubject);
                }
                else
                {
                    ((BaseActivity)(this.Activity)).ShowAlertDailog(TranslationService.Instance.GetByKey("alert.downloadAttachmentBeforeEmail"));
                }
            }
        }

        /// <summary>
        /// Downloads a special label to its DocumentUrl, unless there is no online URL, the file is
        /// already there, or no network is available.
        /// </summary>
        private void DownloadSpecialLabelPDF(int position)
        {
            var pdfOnlineLabel = ProductSpecialLabelsList[position].DocumentOnlineUrl;
            var offlineUrl = ProductSpecialLabelsList[position].DocumentUrl;
            // Built before the checks. FileName is the last part of the local path, so
            // "/a/b/label.pdf" gives "label.pdf".
            var userDownload = new UserDownload()
            {
                FileName = Path.GetFileName(offlineUrl),
                Id = Product.Id,
                Type = "productimages",
                FilePath = offlineUrl,
                FileOnlinePath = pdfOnlineLabel
            };
            if (string.IsNullOrEmpty(pdfOnlineLabel))
            {
                ((BaseActivity)(this.Activity)).ShowAlertDailog(TranslationService.Instance.GetByKey("alert.documentNotAvailbleAlert"));
            }
            else
            {
                if (DocumentService.Instance.IsFileExists(offlineUrl))
                {
                    ((BaseActivity)(this.Activity)).ShowAlertDailog(TranslationService.Instance.GetByKey("alert.documentAlreadyDownloaded"));
                }
                else
                {
                    if (NorritorApplication.IsInternetAvaialble())
                    {
                        ShowProgress();
                        // The progress indicator shown above is hidden when DocumentService calls
                        // RemoveProgressBar back.
                        DocumentService.Instance.DownLoadFile(pdfOnlineLabel, offlineUrl, userDownload, RemoveProgressBar);
                    }
                    else
                        ((BaseActivity)(this.Activity)).ShowAlertDailog(TranslationService.Instance.GetByKey("account.login.nointernetconnection"));

                }
            }
        }

        /// <summary>
        /// Picks the URL and path for label rows 2, 3 and 4 from ProductLabel, or for an additional
        /// document from AdditionalDocuments[additionalDocPosition], then downloads when there is
        /// an online URL, no local copy yet and a network.
        /// </summary>
        private void DownloadPDF(int position, bool isAdditionalDocType = false,int additionalDocPosition = 0)
        {
            var pdfOnlineLabel = "";
            var pdfOfflinePath = "";
            if(isAdditionalDocType)
            {
                pdfOnlineLabel = AdditionalDocuments[additionalDocPosition].PDFOnlineUrl;
                pdfOfflinePath = AdditionalDocuments[additionalDocPosition].PDF;
            }
            else
            {
                switch (position)
                {
                    case 2:
                        pdfOnlineLabel = ProductLabel.CurrentEPAApprovedOnlineUrl;
                        pdfOfflinePath = ProductLabel.CurrentEPAApproved;
                        break;
                    case 3:
                        pdfOnlineLabel = ProductLabel.SDSOnlineUrl;
                        pdfOfflinePath = ProductLabel.SDS;
                        break;
                    case 4:
                        pdfOnlineLabel = ProductLabel.PreviousEPAApprovedOnlineUrl;
                        pdfOfflinePath = ProductLabel.PreviousEPAApproved;
                        break;
                    // For any other row both strings stay empty, so the code below takes the
                    // missing-document branch.
                    default:
                        break;
                }
            }
          
            var userDownload = new UserDownload()
            {
                FileName = Path.GetFileName(pdfOfflinePath),
                Id = Product.Id,
                Type = "productimages",
                FilePath = pdfOfflinePath,
                FileOnlinePath = pdfOnlineLabel
            };
            // A missing online URL gives the row-specific message from LabelsAlert when a network
            // is available, and the no-connection message when it is not.
            if (string.IsNullOrEmpty(pdfOnlineLabel))
            {
                if (NorritorApplication.IsInternetAvaialble())
                    LabelsAlert(position);
                else
                    ((BaseActivity)(this.Activity)).ShowAlertDailog(TranslationService.Instance.GetByKey("account.login.nointernetconnection"));
            }
            else
            {
                // An existing local copy is never downloaded again; the user gets the
                // already-downloaded alert instead.
                if (DocumentService.Instance.IsFileExists(pdfOfflinePath))
                {
                    ((BaseActivity)(this.Activity)).ShowAlertDailog(TranslationService.Instance.GetByKey("alert.documentAlreadyDownloaded"));
                }
                else
                {
                    if (NorritorApplication.IsInternetAvaialble())
                    {
                        // The download_pdf event is logged just before the download starts, so it
                        // is not logged when the download is skipped.
                        Bundle bundle = new Bundle();
                        bundle.PutString("file_online_path", pdfOnlineLabel);
                        bundle.PutString("file_name", Path.GetFileName(pdfOfflinePath));
                        bundle.PutString("product_id", Product.Id.ToString());
                        FirebaseAnalytics.GetInstance(Activity).LogEvent("download_pdf", bundle);
                        ShowProgress();
                        DocumentService.Instance.DownLoadFile(pdfOnlineLabel, pdfOfflinePath, userDownload, RemoveProgressBar);
                    }
                    else
                        ((BaseActivity)(this.Activity)).ShowAlertDailog(TranslationService.Instance.GetByKey("account.login.nointernetconnection"));

                }
            }
        }

        /// <summary>
        /// Download callback: the progress indicator is always hidden, but an alert appears only on
        /// success; a failed download shows nothing from here.
        /// </summary>
        private void RemoveProgressBar(bool isSuccess)
        {
            HideProgress();
            if(isSuccess)
            ((BaseActivity)(this.Activity)).ShowAlertDailog(TranslationService.Instance.GetByKey("alert.documentDownloadSuccessAlert"));
        }

        /// <summary>
        /// Resolves the document the same way as DownloadPDF, but only attaches a file that is
        /// already saved on the device and never downloads it.
        /// </summary>
        private void MailPDF(int position, bool isAdditionalDocType = false,int additionalDocPosition = 0)
        {
            var pdfOnlineLabel = "";
            var pdfOfflinePath = "";
            if(isAdditionalDocType)
            {
                pdfOnlineLabel = AdditionalDocuments[additionalDocPosition].PDFOnlineUrl;
                pdfOfflinePath = AdditionalDocuments[additionalDocPosition].PDF;
            }
            else
            {
                switch (position)
                {
                    case 2:
                        pdfOnlineLabel = ProductLabel.CurrentEPAApprovedOnlineUrl;
                        pdfOfflinePath = ProductLabel.CurrentEPAApproved;
                        // With the null-conditional, a null Product formats as empty text, for
                        // example " : <translated label name>".
                        emailSubject = string.Format("{0} : {1}", Product?.Name, TranslationService.Instance.GetByKey("labels.currentEPAApprovedLabel"));
                        break;
                    case 3:
                        pdfOnlineLabel = ProductLabel.SDSOnlineUrl;
                        pdfOfflinePath = ProductLabel.SDS;
                        emailSubject = string.Format("{0} : {1}", Product?.Name, TranslationService.Instance.GetByKey("labels.safetyDataSheet"));
                        break;
                    case 4:
                        pdfOnlineLabel = ProductLabel.PreviousEPAApprovedOnlineUrl;
                        pdfOfflinePath = ProductLabel.PreviousEPAApproved;
                        emailSubject = string.Format("{0} : {1}", Product?.Name, TranslationService.Instance.GetByKey("labels.previousEPSApprovedLabel"));
                        break;
                    default:
                        break;
                }   
              }



            // A missing online URL gives the download-before-email message, not the row-specific
            // message DownloadPDF uses.
            if (string.IsNullOrEmpty(pdfOnlineLabel))
            {
                ((BaseActivity)(this.Activity)).ShowAlertDailog(TranslationService.Instance.GetByKey("alert.downloadAttachmentBeforeEmail"));
            }
            else
            {
                // Only a file already on the device can be attached. The pdf_mail event is logged
                // just before the mail is handed to AppUtils.SendMail.
                if (File.Exists(pdfOfflinePath))
                {
                    Bundle bundle = new Bundle();
                    bundle.PutString("file_online_path", pdfOnlineLabel);
                    bundle.PutString("file_name", Path.GetFileName(pdfOfflinePath));
                    bundle.PutString("product_name", Product.Name);
                    bundle.PutString("product_id", Product.Id.ToString());
                    FirebaseAnalytics.GetInstance(Activity).LogEvent("pdf_mail", bundle);
                    AppUtils.SendMail(this.Activity as BaseActivity, new Java.IO.File(pdfOfflinePath), emailSubject);
                }
                else
                {
                    ((BaseActivity)(this.Activity)).ShowAlertDailog(TranslationService.Instance.GetByKey("alert.downloadAttachmentBeforeEmail"));
                }
            }
        }

        /// <summary>
        /// The click handlers start this without awaiting it. A local copy opens at once; otherwise
        /// an HTTP GET to the online URL checks availability before the web viewer is opened.
        /// </summary>
        private async System.Threading.Tasks.Task ViewPDFAsync(int position, bool isAdditionalDocType = false, int additionalDocPosition = 0)
        {
            var pdfLabel = "";
            var  ProductName = Product.Name;
            var pdfOfflinePath = "";
            var fileExists = false;
            var pdfName = string.Empty;

            if(isAdditionalDocType)
            {
                pdfLabel  = AdditionalDocuments[additionalDocPosition].PDFOnlineUrl;
                pdfOfflinePath = AdditionalDocuments[additionalDocPosition].PDF;
                fileExists = DocumentService.Instance.IsFileExists(pdfOfflinePath);
                // For additional documents the name shown in the viewer is the online URL itself,
                // not a translated title.
                pdfName = pdfLabel;
            }
            else
            {
                // With no ProductLabel, a label-row view request does nothing at all, with no
                // alert.
                if (ProductLabel == null) return;
                switch (position)
                {
                    case 2:
                        pdfLabel = ProductLabel.CurrentEPAApprovedOnlineUrl;
                        pdfOfflinePath = ProductLabel.CurrentEPAApproved;
                        fileExists = DocumentService.Instance.IsFileExists(ProductLabel.CurrentEPAApproved);
                        pdfName = TranslationService.Instance.GetByKey("labels.currentEPAApprovedLabel");
                        break;
                    case 3:
                        pdfLabel = ProductLabel.SDSOnlineUrl;
                        pdfOfflinePath = ProductLabel.SDS;
                        fileExists = DocumentService.Instance.IsFileExists(ProductLabel.SDS);
                        pdfName = TranslationService.Instance.GetByKey("labels.safetyDataSheet");
                        break;
                    case 4:
                        pdfLabel = ProductLabel.PreviousEPAApprovedOnlineUrl;
                        pdfOfflinePath = ProductLabel.PreviousEPAApproved;
                        fileExists = DocumentService.Instance.IsFileExists(ProductLabel.PreviousEPAApproved);
                        pdfName = TranslationService.Instance.GetByKey("labels.previousEPSApprovedLabel");
                        break;
                    default:
                        break;
                }
            }
           
            // A local copy opens in PDFLibraryActivity with no network request. ProductId and
            // document_type "productimages" go with it.
            if (fileExists)
            {
                Intent pdfIntent = new Intent(this.Activity, typeof(PDFLibraryActivity));
                pdfIntent.PutExtra("productName", ProductName);
                pdfIntent.PutExtra("PDFUrl", pdfOfflinePath);
                pdfIntent.PutExtra("PDFName", pdfName);
                pdfIntent.PutExtra("product_path", pdfLabel);
                pdfIntent.PutExtra("ProductId", Product.Id);

                pdfIntent.PutExtra("document_type", "productimages");

                StartActivity(pdfIntent);
            }
            else
            {
                if (NorritorApplication.IsInternetAvaialble())
                {
                    // Cleared first so that a request that throws is treated the same as a failed
                    // one in the check below.
                    response = null;
                    try
                    {
                        ShowProgress();
                        // An empty pdfLabel makes the Uri constructor throw; the catch takes that
                        // exception, leaving response null so the alert branch runs.
                        Uri uri = new Uri(string.Format(pdfLabel));
                        // client is a shared field, so this default header stays in place for
                        // later requests made with it.
                        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));//ACCEPT header        
                        response = await client.GetAsync(uri);
                        HideProgress();
                    }
                    catch (System.Exception e)
                    {
                        HideProgress();
                    }
                    // Any failure, such as no URL, no response or a status other than 200, ends in
                    // LabelsAlert for the current position.
                    if (string.IsNullOrEmpty(pdfLabel) || response == null || response.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        HideProgress();
                        LabelsAlert(position);
                    }
                    else
                    {
                        // fileExists was set before the request, so this branch uses the same
                        // local-copy result as the check at the top.
                        if (fileExists)
                        {
                            Intent pdfIntent = new Intent(this.Activity, typeof(PDFLibraryActivity));
                            pdfIntent.PutExtra("productName", ProductName);
                            pdfIntent.PutExtra("PDFUrl", pdfOfflinePath);
                            pdfIntent.PutExtra("PDFName", pdfName);
                            pdfIntent.PutExtra("product_path", pdfLabel);
                            pdfIntent.PutExtra("ProductId", Product.Id);

                            pdfIntent.PutExtra("document_type", "productimages");

                            StartActivity(pdfIntent);
                        }
                        else
                        {
                            // The web viewer gets the online URL as PDFUrl and the local path as
                            // product_path, the reverse of the local viewer's extras.
                            Intent intent = new Intent(this.Activity, typeof(PdfWebViewActivity));
                            intent.PutExtra("productName", ProductName);
                            intent.PutExtra("PDFUrl", pdfLabel);
                            intent.PutExtra("PDFName", pdfName);
                            intent.PutExtra("product_path", pdfOfflinePath);
                            intent.PutExtra("ProductId", Product.Id);
                          
                            intent.PutExtra("document_type", "productimages");

                            StartActivity(intent);
                        }
                    }
                }
                else
                    ((BaseActivity)(this.Activity)).ShowAlertDailog(TranslationService.Instance.GetByKey("account.login.nointernetconnection"));
            }
        }

        /// <summary>
        /// Row 2 gives the current-EPA message and row 3 the safety-data-sheet message. Any other
        /// value, 4 or 0 for example, gives the previous-EPA message.
        /// </summary>
        private void LabelsAlert(int position)
        {
            if (position == 2)
                ((BaseActivity)(this.Activity)).ShowAlertDailog(TranslationService.Instance.GetByKey("alert.noCurrentEPALabelData"));
            else if (position == 3)
                ((BaseActivity)(this.Activity)).ShowAlertDailog(TranslationService.Instance.GetByKey("alert.noSafetyDataSheet"));
            else
                ((BaseActivity)(this.Activity)).ShowAlertDailog(TranslationService.Instance.GetByKey("alert.noPreviousEPALabelData"));
        }
        #endregion
        bool showBookMark = false;
        /// <summary>
        /// Starts as an empty list, so the additional-documents list is still created when callers
        /// never set it.
        /// </summary>
        List<ProductAdditionalDocuments> additionalDocuments = new List<ProductAdditionalDocuments>();
        string activeIntegrents = "";
        string HRAC_FRAC_IRAC_Classification = "";
        string EPA = ""; 
        /// <summary>
        /// One HttpClient serves every ViewPDFAsync call, and its default headers stay in place
        /// between calls.
        /// </summary>
        HttpClient client = new HttpClient();
        /// <summary>
        /// Set by MailSpecialLabelPDF and by MailPDF's label rows, and read when the mail is sent;
        /// it keeps its last value between calls.
        /// </summary>
        private string emailSubject = string.Empty;
        int AdditionalDocType = 5;
        private string currentEpaPdfName;
        private string safetyLabelPdfName;
        private string previousEpsPdfName;
        private bool fromFindLabelScreen;
        /// <summary>
        /// Assigned only by SetAdditionalDocumentsRV, so it stays null when the country code is
        /// "NA".
        /// </summary>
        private RecyclerView mAdditionalDocumentsRV;
        private AdditionalDocumentsAdapter mAdditionalDocumentsAdapter;
    }
}
