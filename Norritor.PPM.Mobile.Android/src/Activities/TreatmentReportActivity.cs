/*
 * Runs a form screen that creates a pest treatment report, or edits one when the launching intent
 * carries a "unique_id" extra. OnCreate binds the views and starts loading the master lists
 * (infestation levels, pests, application methods, call types) on a background task. It then fills
 * in translated texts, loads the stored report in edit mode and wires five collapsible sections.
 * Dialog picks, product rows, the logo and gallery images are written into shared fields as the
 * user acts, so saving mostly reads those fields rather than the views. ValidateFieldsAndSend
 * checks the required fields, stores the operator details and the report through TreatmentService,
 * may start a server sync, and shows an alert whose OnClick callback closes the screen or opens
 * the report web view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.App.Usage;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.BottomNavigation;
using Square.Picasso;
using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Android.Fragments;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using Xamarin.Essentials;
using Uri = Android.Net.Uri;

namespace Norritor.PPM.Mobile.Android.Activities
{
    /// <summary>
    /// Portrait only, and AdjustPan so the soft keyboard pans the window instead of resizing it.
    /// The activity implements IClickCallback and passes itself to ShowAlertDailog after a
    /// successful save, so OnClick is where the screen leaves.
    /// </summary>
    [Activity(Label = "TreatmentReportActivity", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan)]
    public class TreatmentReportActivity : BaseActivity, IClickCallback
    {
        private LinearLayout pestProductsLL;
        private LinearLayout productOptionsLL;
        private LinearLayout myProductOptionsLL;
        private NestedScrollView productsNestedScrollView;
        private Button myProductsBtn;
        private BottomNavigationView bottomNavigation;
        private ExpandableListView treatmentExpandableList;
        private TreatmentReport mTreatmentReport;
        private TreatmentReportAdapter mTreatmentReportAdapter;
        private Button addImagesButton;
        private Button typeOfCallButton;
        private Button saveButton;
        private Button saveAndSendButton;
        private ImageView LogoImageView;
        private List<string> CreateGroupList;
        private RecyclerView AddImageRV;
        /// <summary>
        /// Entries shown in the image grid. Whenever it holds images, the "add_image_button" marker
        /// is its last entry. Real images sit at the same indexes as in mTreatmentAddImageList,
        /// which lets a removal use one position for both lists.
        /// </summary>
        public List<string> AddImagePathList;
        private AddImageAdapter AddImageAdapter;
        /// <summary>
        /// TreatmentImage objects that are saved with the report; kept index-aligned with
        /// AddImagePathList, which holds one extra trailing marker.
        /// </summary>
        private List<TreatmentImage> mTreatmentAddImageList;
        private List<InfestationLevel> infestationLevels;
        private List<Pest> pests;
        private List<ApplicationMetdhod> applicationMethods;
        private List<IndicationType> indicationTypes;
        private bool isTypeOfCallSelected = false;
        /// <summary>
        /// The report being built. In edit mode SetCustomExpandViews replaces it with the stored
        /// report, which may be null if the id is not found. Date, infestation, call type and
        /// method picks are written straight into it.
        /// </summary>
        private TreatmentReport treatmentReport = new TreatmentReport();
        /// <summary>
        /// Operator details (name, phone, logo path). The logo path is set when a logo image is
        /// picked, and ValidateFieldsAndSend replaces the whole object with what
        /// TreatmentService.AddTreatmentAbout returns.
        /// </summary>
        private TreatmentAbout treatmentAbout = new TreatmentAbout();
        private EditText treatmentAboutNameEt, phoneNoEt, nameEt, addressEt, propertyEt, reportNoEt,
                         labourHrEt, inspectionFindingsEt, treatmentDetailsEt, recommendationsEt;
        private TextView treatmentAboutNameError, nameError, addressError, selectDate, dateError, selectPest, pestError,
                         selectInfestation, selectMethod;

        /// <summary>
        /// Dialog kinds passed to ShowDialogWithStrings, which uses them to choose the dialog and
        /// the item click handler.
        /// </summary>
        private const int DIALOG_TYPE_INFESTATION = 1;
        private const int DIALOG_TYPE_PEST = 2;
        private const int DIALOG_TYPE_APPLICATION_METHOD = 3;
        private const int DIALOG_TYPE_TYPE_OF_CALL = 4;
        /// <summary>
        /// Required for a valid save. It becomes true after the date picker returns, or at once
        /// when an existing report is loaded.
        /// </summary>
        private bool dateSelected = false;
        /// <summary>
        /// True once SetPestProducts has built product rows and false when the chosen pest has no
        /// products. Product selection and quantity checks in ValidateFieldsAndSend run only while
        /// it is true.
        /// </summary>
        private bool isProductsAvailable = false;

        /// <summary>
        /// Catalogue products ticked for the current pest, each with its quantity text kept up to
        /// date by a text watcher.
        /// </summary>
        private List<TreatmentProduct> treatmentProducts = new List<TreatmentProduct>();
        /// <summary>
        /// Products the user typed in. GetMyProductsData rebuilds this list from the row views, so
        /// between those calls it can differ from what is on screen.
        /// </summary>
        private List<TreatmentUserProduct> treatmentUserProducts = new List<TreatmentUserProduct>();
        /// <summary>
        /// Zero means no pest is chosen, and validation then fails with the pest error.
        /// </summary>
        private int selectedPestId = 0;
        /// <summary>
        /// Section indexes for the accordion: 0 customer, 1 application, 2 inspection, 3 treatment,
        /// 4 recommendations. Minus one means no header has been clicked yet.
        /// </summary>
        int previousGroup = -1;
        int currentGroup = -1;
        /// <summary>
        /// Both the newer media-images permission and the older external-storage permission are
        /// requested. The result handler proceeds when either of them is granted.
        /// </summary>
        private static readonly string[] READ_EXTERNAL_STORAGE_PERMISSIONS = { Manifest.Permission.ReadMediaImages, Manifest.Permission.ReadExternalStorage };
        /// <summary>
        /// The two permission request codes tell a logo pick apart from a gallery pick. PICK_IMAGE
        /// tags the picker result.
        /// </summary>
        int READ_LOGO_REQUEST_CODE = 96;
        int READ_EXTERNAL_STORAGE_REQUEST_CODE = 97;
        int PICK_IMAGE = 99;
        /// <summary>
        /// Set when the intent carries "unique_id". It switches product loading to LoadUserProducts
        /// and allows local-file logo loading.
        /// </summary>
        bool isEditTreatment = false;
        /// <summary>
        /// Starts true so LoadUserProducts attaches its click handlers on the first load only.
        /// PestSelected sets it to false before products are rebuilt.
        /// </summary>
        bool isMyProduct = true;
        /// <summary>
        /// Counts pest changes made in the dialog. SetMyProducts attaches its handlers only when
        /// this is exactly 1.
        /// </summary>
        int pestChangeCount = 0;

        TextView customerHeaderTv, applicationHeaderTv, inspectionHeaderTv, treatmentHeaderTv, recommendationsHeaderTv;
        ImageView customerHeaderIv, applicationHeaderIv, inspectionHeaderIv, treatmentHeaderIv, recommendationsHeaderIv;
        View customerHeaderView, applicationHeaderView, inspectionHeaderView, treatmentHeaderView, recommendationsHeaderView,
            customerChildView, applicationChildView, inspectionChildView, treatmentChildView, recommendationsChildView;

        private List<Product> pestProducts;
        private ImageView editIconIv, saveCheckIconIv;
        private Dialog dialog;
        private ListView listView;
        /// <summary>
        /// Reset to true at the start of each validation run. GetVisibilityStatus and the quantity
        /// checks set it to false.
        /// </summary>
        private bool validData;
        private string ScreenName = "Treatment Report Screen";
        /// <summary>
        /// Accordion state that gives the next visibility when the same header is clicked again.
        /// VisibleChildLayout also flips it.
        /// </summary>
        private bool isToggle = true;
        /// <summary>
        /// Routes the next picker result: true stores it as the logo, false adds it to the gallery
        /// images.
        /// </summary>
        private bool isLogo = false;
        /// <summary>
        /// Set only by the Save and Send button. OnClick reads it to decide whether to open the
        /// report web view before finishing.
        /// </summary>
        private bool isSaveAndSend = false;

        /// <summary>
        /// The order of calls matters. InitViews must bind the views before SetDataToView writes
        /// placeholder texts into them. SetCustomExpandViews runs last because in edit mode it
        /// overwrites those placeholders with the stored values.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.treatmentReportLayout);
            InitToolbar();
            SetTitle(TranslationService.Instance.GetByKey("treatmentReport.navigationTitle"));
            bottomNavigation = FindViewById<BottomNavigationView>(Resource.Id.bottom_navigation_view);

            // A new report shows the app's bottom navigation. An existing report opened by id
            // hides it and edits in place.
            if (!Intent.HasExtra("unique_id"))
            {
                SetBottomNavigation(bottomNavigation, AppConstants.MenuItemEnum.TreatmentReports);
            }
            else
            {
                isEditTreatment = true;
                bottomNavigation.Visibility = ViewStates.Gone;
            }

            InitViews();
            SetDataToView();
            SetCustomExpandViews();
            SetScreenNameAnalytics(this, ScreenName);
        }
        /// <summary>
        /// Rebuilds the method list from master data as TreatmentMethod items, all unselected at
        /// first. In edit mode it then marks what the stored report chose. For example, stored
        /// methods with ids 2 and 5 mark those two. If the report has no method list but
        /// ApplicationMethodId is 3, only method 3 is marked. The list then replaces
        /// treatmentReport.TreatmentMethods and the label is refreshed. After a save it is called
        /// again; for a new report every mark is cleared then.
        /// </summary>
        private void LoadApplicationMethods()
        {
            var applicationMethods = MasterService.Instance.GetApplicationMethods()
                .Select(x => new TreatmentMethod()
                {
                    ApplicationMethodId = x.Id,
                    Name = x.Name
                })
                .ToList();

            if (isEditTreatment)
            {
                // These ids come from the report loaded in SetCustomExpandViews, which must
                // already have replaced treatmentReport.
                var selectedIds = this.treatmentReport.TreatmentMethods.Select(x => x.ApplicationMethodId);
                if (selectedIds != null && selectedIds.Any())
                {
                    applicationMethods.ForEach(x => x.IsSelected = selectedIds.Contains(x.ApplicationMethodId));
                }
                else if (this.treatmentReport.ApplicationMethodId.HasValue)
                {
                    var treatment = applicationMethods.Find(x => x.ApplicationMethodId == this.treatmentReport.ApplicationMethodId);
                    if (treatment != null)
                        treatment.IsSelected = true;
                }
            }

            this.treatmentReport.TreatmentMethods = applicationMethods;
            SetSelectedMethodText();
        }

        #region Init Views
        /// <summary>
        /// Starts a background fetch of the four master lists, then binds every view and attaches
        /// the click handlers on the UI thread. The selection dialogs read those lists, so a dialog
        /// opened before the fetch finishes shows the no-data alert.
        /// </summary>
        void InitViews()
        {
            // The progress indicator is hidden again in the UI-thread callback once the master
            // lists are loaded.
            RunOnUiThread(ShowProgress);
            new Task(() =>
            {
                infestationLevels = MasterService.Instance.GetInfestationLevels();
                pests = MasterService.Instance.GetPests();
                applicationMethods = MasterService.Instance.GetApplicationMethods();
                indicationTypes = MasterService.Instance.GetIndicationTypes();
                // The method list is built on the UI thread, after SetCustomExpandViews has
                // replaced treatmentReport, because it reads the report and sets selectMethod.Text.
                RunOnUiThread(() =>
                {
                    HideProgress();
                    // treatmentReport is null only when edit mode looked up an id that
                    // TreatmentService did not return.
                    if (treatmentReport != null)
                        LoadApplicationMethods();
                });
            }).Start();

            // The edit and check icons switch the operator name, phone and logo between locked and
            // editable.
            editIconIv = FindViewById<ImageView>(Resource.Id.EditIcon);
            saveCheckIconIv = FindViewById<ImageView>(Resource.Id.SaveCheckdIcon);
            editIconIv.Click += EditIconClick;
            saveCheckIconIv.Click += SaveCheckIconClick;
            treatmentAboutNameEt = FindViewById<EditText>(Resource.Id.TreatmentAboutNameEditText);
            treatmentAboutNameError = FindViewById<TextView>(Resource.Id.TreatmentAboutNameErrorText);
            phoneNoEt = FindViewById<EditText>(Resource.Id.phone_no_et);
            nameEt = FindViewById<EditText>(Resource.Id.name_et);
            nameError = FindViewById<TextView>(Resource.Id.customer_name_error);
            addressEt = FindViewById<EditText>(Resource.Id.address_et);
            addressError = FindViewById<TextView>(Resource.Id.address_error);
            propertyEt = FindViewById<EditText>(Resource.Id.property__et);
            reportNoEt = FindViewById<EditText>(Resource.Id.report_no_et);
            selectDate = FindViewById<TextView>(Resource.Id.date__et);
            dateError = FindViewById<TextView>(Resource.Id.date_error);
            selectPest = FindViewById<TextView>(Resource.Id.select_pest__et);
            pestError = FindViewById<TextView>(Resource.Id.pest_error);
            selectInfestation = FindViewById<TextView>(Resource.Id.infestation_level__et);
            labourHrEt = FindViewById<EditText>(Resource.Id.labour_et);
            selectMethod = FindViewById<TextView>(Resource.Id.method__et);
            inspectionFindingsEt = FindViewById<EditText>(Resource.Id.inspection__et);
            treatmentDetailsEt = FindViewById<EditText>(Resource.Id.treatment__et);
            recommendationsEt = FindViewById<EditText>(Resource.Id.recommendations__et);
            pestProductsLL = FindViewById<LinearLayout>(Resource.Id.pest_products_ll);
            productOptionsLL = FindViewById<LinearLayout>(Resource.Id.product_options_ll);
            myProductOptionsLL = FindViewById<LinearLayout>(Resource.Id.my_product_options_ll);
            productsNestedScrollView = FindViewById<NestedScrollView>(Resource.Id.products_nestedScrollView);
            myProductsBtn = FindViewById<Button>(Resource.Id.my_products_btn);
            LogoImageView = FindViewById<ImageView>(Resource.Id.LogoImageView);
            addImagesButton = FindViewById<Button>(Resource.Id.add_images_btn);
            addImagesButton.Click += OnAddImagesBtnClick;

            //For Custom Expand View
            //--Header images
            customerHeaderIv = FindViewById<ImageView>(Resource.Id.customer_header_iv);
            applicationHeaderIv = FindViewById<ImageView>(Resource.Id.application_header_iv);
            inspectionHeaderIv = FindViewById<ImageView>(Resource.Id.inspection_header_iv);
            treatmentHeaderIv = FindViewById<ImageView>(Resource.Id.treatment_header_iv);
            recommendationsHeaderIv = FindViewById<ImageView>(Resource.Id.recommendations_header_iv);
            //--Header TextViews
            customerHeaderTv = FindViewById<TextView>(Resource.Id.customer_header_tv);
            applicationHeaderTv = FindViewById<TextView>(Resource.Id.application_header_tv);
            inspectionHeaderTv = FindViewById<TextView>(Resource.Id.inspection_header_tv);
            treatmentHeaderTv = FindViewById<TextView>(Resource.Id.treatment_header_tv);
            recommendationsHeaderTv = FindViewById<TextView>(Resource.Id.recommendations_header_tv);
            //--Header ViewGroups
            customerHeaderView = FindViewById<View>(Resource.Id.customer_header_view);
            applicationHeaderView = FindViewById<View>(Resource.Id.application_header_view);
            inspectionHeaderView = FindViewById<View>(Resource.Id.inspection_header_view);
            treatmentHeaderView = FindViewById<View>(Resource.Id.treatment_header_view);
            recommendationsHeaderView = FindViewById<View>(Resource.Id.recommendations_header_view);
            //--Child View
            customerChildView = FindViewById<View>(Resource.Id.customer_child_view);
            applicationChildView = FindViewById<View>(Resource.Id.application_child_view);
            inspectionChildView = FindViewById<View>(Resource.Id.inspection_child_view);
            treatmentChildView = FindViewById<View>(Resource.Id.treatment_child_view);
            recommendationsChildView = FindViewById<View>(Resource.Id.recommendations_child_view);

            // Each selector opens a list dialog. Date opens a picker fragment instead, and the
            // type-of-call button uses the same list dialog path.
            selectInfestation.Click += InfestationSelectionClick;
            selectPest.Click += PestSelectionClick;
            selectMethod.Click += MethodSelectionClick;
            selectDate.Click += DateSelectionClick;
            typeOfCallButton = FindViewById<Button>(Resource.Id.type_of_call_btn);
            typeOfCallButton.Click += TypeOfCallSelectionClick;
            saveButton = FindViewById<Button>(Resource.Id.save_btn);
            saveAndSendButton = FindViewById<Button>(Resource.Id.save_and_send_btn);
            saveButton.Click += SaveButtonClick;
            saveAndSendButton.Click += SaveAndSendButtonClick;
            // A logo tap only asks for permission. The picker opens from
            // OnRequestPermissionsResult with isLogo set.
            LogoImageView.Click += SetLogoImage;

            FindViewById<TextView>(Resource.Id.select_all_products_tv).Text = TranslationService.Instance.GetByKey("treatmentReport.selectAllProducts");
        }
        #endregion

        #region SetDataToView
        /// <summary>
        /// Writes translated hints, placeholder labels and error messages. The selector TextViews
        /// use their text as a placeholder until a value is picked, and later code shows the chosen
        /// name in place of that text.
        /// </summary>
        void SetDataToView()
        {
            FindViewById<TextView>(Resource.Id.AboutServiceTxt).Text = TranslationService.Instance.GetByKey("treatmentReport.serviceNmae");
            treatmentAboutNameEt.Hint = TranslationService.Instance.GetByKey("treatmentReport.operatorName");
            phoneNoEt.Hint = TranslationService.Instance.GetByKey("treatmentReport.phoneNo");
            FindViewById<TextView>(Resource.Id.add_logo_tv).Text = TranslationService.Instance.GetByKey("treatmentReport.addLogo");
            addImagesButton.Text = TranslationService.Instance.GetByKey("treatmentReport.addImages");
            treatmentDetailsEt.Hint = TranslationService.Instance.GetByKey("treatmentReport.addYourTreatmentDetails");
            recommendationsEt.Hint = TranslationService.Instance.GetByKey("treatmentReport.addYourRecommendations");
            inspectionFindingsEt.Hint = TranslationService.Instance.GetByKey("treatmentReport.addYourFindings");

            FindViewById<EditText>(Resource.Id.report_no_et).Hint = TranslationService.Instance.GetByKey("treatmentReport.reportNo");
            FindViewById<TextView>(Resource.Id.date__et).Text = TranslationService.Instance.GetByKey("treatmentReport.date");
            FindViewById<TextView>(Resource.Id.select_pest__et).Text = TranslationService.Instance.GetByKey("treatmentReport.targerPest");
            FindViewById<TextView>(Resource.Id.infestation_level__et).Text = TranslationService.Instance.GetByKey("treatmentReport.infestationLevel");
            FindViewById<EditText>(Resource.Id.labour_et).Hint = TranslationService.Instance.GetByKey("treatmentReport.labourInHour");
            FindViewById<TextView>(Resource.Id.method__et).Text = TranslationService.Instance.GetByKey("treatmentReport.method");

            nameEt.Hint = TranslationService.Instance.GetByKey("treatmentReport.customerName");
            nameError.Text = TranslationService.Instance.GetByKey("treatmentReport.enterCustomerNameErrorMsg");
            addressEt.Hint = TranslationService.Instance.GetByKey("treatmentReport.address");
            addressError.Text = TranslationService.Instance.GetByKey("treatmentReport.enterAddress");
            propertyEt.Hint = TranslationService.Instance.GetByKey("treatmentReport.propertyType");
            treatmentAboutNameError.Text = TranslationService.Instance.GetByKey("treatmentReport.enterOperatornameErrorMsg");
            selectDate.Text = TranslationService.Instance.GetByKey("treatmentReport.date");
            dateError.Text = TranslationService.Instance.GetByKey("treatmentReport.selectDate");
            selectPest.Text = TranslationService.Instance.GetByKey("treatmentReport.targerPest");
            pestError.Text = TranslationService.Instance.GetByKey("treatmentReport.selectTargetPest");
            selectMethod.Text = TranslationService.Instance.GetByKey("treatmentReport.method");

            saveButton.Text = TranslationService.Instance.GetByKey("treatmentReport.save");
            saveAndSendButton.Text = TranslationService.Instance.GetByKey("treatmentReport.saveSend");

            typeOfCallButton.Text = TranslationService.Instance.GetByKey("treatmentReport.typeOfCall");
            recommendationsEt.Hint = TranslationService.Instance.GetByKey("treatmentReport.addYourRecommendations");
        }
        #endregion

        /// <summary>
        /// Unlocks the operator name, phone and logo for editing and shows the check icon. The
        /// typed values are read only when ValidateFieldsAndSend runs, not when the check icon is
        /// tapped.
        /// </summary>
        void EditIconClick(object sender, EventArgs e)
        {
            treatmentAboutNameEt.RequestFocus();
            ShowKeyBoard(treatmentAboutNameEt);
            editIconIv.Visibility = ViewStates.Gone;
            saveCheckIconIv.Visibility = ViewStates.Visible;
            LogoImageView.Clickable = true;
            treatmentAboutNameEt.Enabled = true;
            phoneNoEt.Enabled = true;
        }
        /// <summary>
        /// Reverses EditIconClick: hides the keyboard, locks the fields again and brings back the
        /// edit icon.
        /// </summary>
        void SaveCheckIconClick(object sender, EventArgs e)
        {
            HideKeyboard();
            editIconIv.Visibility = ViewStates.Visible;
            saveCheckIconIv.Visibility = ViewStates.Gone;
            LogoImageView.Clickable = false;
            treatmentAboutNameEt.Enabled = false;
            phoneNoEt.Enabled = false;
        }

        /// <summary>
        /// Sets the five section titles. In edit mode it loads the stored report and fills the
        /// form. It then attaches one handler per header, which records that header's index in
        /// currentGroup before calling ToggleChildViews.
        /// </summary>
        void SetCustomExpandViews()
        {
            //--Set Title
            customerHeaderTv.Text = TranslationService.Instance.GetByKey("treatmentReport.customerDetails");
            applicationHeaderTv.Text = TranslationService.Instance.GetByKey("treatmentReport.applicationReport");
            inspectionHeaderTv.Text = TranslationService.Instance.GetByKey("treatmentReport.inspectionFindings");
            treatmentHeaderTv.Text = TranslationService.Instance.GetByKey("treatmentReport.actionTakenOrTreatmentDetails");
            recommendationsHeaderTv.Text = TranslationService.Instance.GetByKey("treatmentReport.recommendations");

            if (Intent.HasExtra("unique_id"))
            {
                isEditTreatment = true;
                string reportId = Intent.GetStringExtra("unique_id");
                // Replaces the blank report created with the field. A null result leaves the form
                // empty and skips filling it.
                treatmentReport = TreatmentService.Instance.GetTreatmentById(reportId);
                if (treatmentReport != null)
                {
                    // Any exception while filling the form is caught and ignored, so fields filled
                    // before the failure keep their values and the screen still opens.
                    try
                    {
                        SetTreatmentReportData();
                    }
                    catch
                    {
                    }
                }
            }

            customerHeaderView.Click += (sender, e) =>
            {
                currentGroup = 0;
                ToggleChildViews(customerChildView, customerHeaderIv, isToggle);
            };

            applicationHeaderView.Click += (sender, e) =>
            {
                currentGroup = 1;
                ToggleChildViews(applicationChildView, applicationHeaderIv, isToggle);
            };

            inspectionHeaderView.Click += (sender, e) =>
            {
                currentGroup = 2;
                ToggleChildViews(inspectionChildView, inspectionHeaderIv, isToggle);
            };

            treatmentHeaderView.Click += (sender, e) =>
            {
                currentGroup = 3;
                ToggleChildViews(treatmentChildView, treatmentHeaderIv, isToggle);
            };

            recommendationsHeaderView.Click += (sender, e) =>
            {
                currentGroup = 4;
                ToggleChildViews(recommendationsChildView, recommendationsHeaderIv, isToggle);
            };
        }
        /// <summary>
        /// Accordion logic: all five sections collapse first, then the clicked one is decided. A
        /// different header from last time expands and sets isToggle to false. The same header uses
        /// isToggle and then flips it. Trace: customer (prev -1) expands; customer again collapses;
        /// customer again expands; application next expands.
        /// </summary>
        private void ToggleChildViews(View view, ImageView imageView, bool isExpand)
        {
            SetVisibility(customerChildView, customerHeaderIv, false);
            SetVisibility(applicationChildView, applicationHeaderIv, false);
            SetVisibility(inspectionChildView, inspectionHeaderIv, false);
            SetVisibility(treatmentChildView, treatmentHeaderIv, false);
            SetVisibility(recommendationsChildView, recommendationsHeaderIv, false);

            SetVisibility(view, imageView, isExpand);

            if (previousGroup != currentGroup)
            {
                SetVisibility(view, imageView, true);
                isToggle = false;
            }
            else if (previousGroup == currentGroup)
            {
                SetVisibility(view, imageView, isToggle);
                isToggle = !isToggle;
            }
            previousGroup = currentGroup;
        }
        /// <summary>
        /// Shows or hides a section body and rotates its header arrow to match.
        /// </summary>
        private void SetVisibility(View view, ImageView imageView, bool isVisible)
        {
            ToggleImageView(imageView, isVisible);

            if (isVisible)
            {
                view.Visibility = ViewStates.Visible;
            }
            else
            {
                view.Visibility = ViewStates.Gone;
            }
        }
        private void ToggleImageView(ImageView imageView, bool isExpanded)
        {
            // 180 degrees points the arrow for an open section; 0 is the closed position.
            imageView.Rotation = isExpanded ? 180 : 0;
        }

        /// <summary>
        /// Only asks for the media permissions with the logo request code; choosing the image
        /// happens after the permission result.
        /// </summary>
        void SetLogoImage(object sender, EventArgs e)
        {
            ActivityCompat.RequestPermissions(this, READ_EXTERNAL_STORAGE_PERMISSIONS, READ_LOGO_REQUEST_CODE);
        }

        /// <summary>
        /// Fills the form from the stored report. The image grid and adapter are created first
        /// because the image code below uses them. Images are copied into the path list with the
        /// marker moved to the end. For example, two images a and b give [a, b,
        /// "add_image_button"], the grid is shown and the add button is hidden.
        /// </summary>
        void SetTreatmentReportData()
        {
            AddImageRecylerview();
            mTreatmentAddImageList = new List<TreatmentImage>();
            AddImagePathList = new List<string>();
            if (treatmentReport == null)
                return;
            // This is the same list object as the report's TreatmentImages, so later additions and
            // removals change the report's list directly.
            mTreatmentAddImageList = treatmentReport.TreatmentImages;
            treatmentAbout = treatmentReport.TreatmentAbout;
            foreach (TreatmentImage addImage in mTreatmentAddImageList)
            {
                AddImagePathList.Add(addImage.Image);
            }
            if (AddImagePathList.Count > 0)
            {
                AddImagesButtonVisible(false);
                // Removes any existing marker (nothing happens when there is none), then appends
                // one, so the marker appears exactly once and last.
                AddImagePathList.Remove(AddImagePathList.Find(x => x == "add_image_button"));
                AddImagePathList.Add("add_image_button");
                AddImageAdapter.SetData(AddImagePathList);
            }
            else
            {
                AddImagesButtonVisible(true);
            }
            if (treatmentAbout != null)
            {
                SetLogoImage(treatmentAbout.Logo);
                treatmentAboutNameEt.Text = treatmentAbout.Name;
                phoneNoEt.Text = treatmentAbout.Phone;
            }
            else
            {
                treatmentAbout = new TreatmentAbout();
            }

            nameEt.Text = treatmentReport.CustomerName;
            addressEt.Text = treatmentReport.Address;
            propertyEt.Text = treatmentReport.Property;
            reportNoEt.Text = treatmentReport.ReportNumber;
            // A stored report counts as having a date, so the date check passes without opening
            // the picker.
            dateSelected = true;
            selectDate.Text = treatmentReport.Date.ToLongDateString();

            var infestation = "";
            // A missing level id, or an id master data does not know, leaves the translated
            // placeholder on the label.
            if(treatmentReport.InfestationLevelId != null)
                 infestation = MasterService.Instance.GetInfestationLevelById(treatmentReport.InfestationLevelId.Value)?.Name ?? string.Empty;
            selectInfestation.Text = string.IsNullOrEmpty(infestation) ? TranslationService.Instance.GetByKey("treatmentReport.infestationLevel") : infestation;

            labourHrEt.Text = treatmentReport.LabourHours;
            inspectionFindingsEt.Text = treatmentReport.InspectionDescription;
            treatmentDetailsEt.Text = treatmentReport.TreatmentDetails;
            recommendationsEt.Text = treatmentReport.Recommendations;
            // indicationTypes is filled by the background task in InitViews and may still be null
            // here. In that case the button keeps its translated default text.
            var indicationTypeId = treatmentReport?.IndicationTypeId;
            if (indicationTypes != null && indicationTypeId != null)
            {
                var callVisitType = indicationTypes?.Where(x => x.Id == indicationTypeId)?.FirstOrDefault();
                typeOfCallButton.Text = callVisitType?.Name ?? string.Empty;
            }

            // The pest is looked up again to get its product list. Stored catalogue and user
            // product picks are restored only when the pest is found. Product rows are built only
            // if that pest has products; otherwise isProductsAvailable stays false.
            var pestObj = MasterService.Instance.GetPestById(treatmentReport.TargetPestId, null, null);
            if (pestObj != null)
            {
                selectedPestId = pestObj.Id;
                selectPest.Text = pestObj.Name;
                pestProducts = pestObj.Products;
                // Kept so that SetPestProducts can pre-tick rows whose ProductId matches and
                // LoadUserProducts can rebuild the typed rows.
                this.treatmentProducts = treatmentReport.TreatmentProducts;
                this.treatmentUserProducts = treatmentReport.TreatmentUserProducts;

                if (pestProducts.Count != 0)
                {
                    SetPestProducts();
                }
            }
        }

        /// <summary>
        /// An empty value leaves the "add logo" caption and the image as they are. In edit mode a
        /// path containing "storage" is loaded as a local file. Any other value goes to Picasso as
        /// given, after its cache entry is cleared so a changed image at the same address is
        /// fetched again.
        /// </summary>
        void SetLogoImage(string imageURL)
        {
            if (!string.IsNullOrEmpty(imageURL))
            {
                FindViewById<TextView>(Resource.Id.add_logo_tv).Visibility = ViewStates.Gone;
                if (isEditTreatment && imageURL.Contains("storage"))
                {
                    var imageUri = Uri.FromFile(new Java.IO.File(imageURL));
                    LogoImageView.SetImageURI(imageUri);
                    Picasso.With(this).Load(imageUri).Into(LogoImageView);
                }
                else
                {
                    Picasso.With(this).Invalidate(imageURL);
                    Picasso.With(this).Load(imageURL).Into(LogoImageView);
                }
            }
        }

        #region Select dates, infestation and pest
        /// <summary>
        /// The picker callback writes the long date text to the label, marks the date as chosen and
        /// stores the DateTime on the report.
        /// </summary>
        void DateSelectionClick(object sender, EventArgs e)
        {
            HideKeyboard();
            var fragment = DatePickerFragment.NewInstance(delegate (DateTime time)
            {
                selectDate.Text = time.ToLongDateString();
                dateSelected = true;
                treatmentReport.Date = time;
            });
            fragment.Show(FragmentManager, DatePickerFragment.TAG);
        }
        /// <summary>
        /// Names are added in master-data order, so the position clicked in the dialog indexes
        /// infestationLevels directly in InfestationSeleceted. The pest, method and call-type
        /// builders below follow the same rule.
        /// </summary>
        void InfestationSelectionClick(object sender, EventArgs e)
        {
            var items = new List<string>();
            if (infestationLevels != null)
            {
                foreach (var infestation in infestationLevels)
                {
                    items.Add(infestation.Name);
                }
            }
            ShowDialogWithStrings(DIALOG_TYPE_INFESTATION, items);
        }

        void PestSelectionClick(object sender, EventArgs e)
        {
            var items = new List<string>();
            if (pests != null)
            {
                foreach (var pest in pests)
                {
                    items.Add(pest.Name);
                }
            }
            ShowDialogWithStrings(DIALOG_TYPE_PEST, items);
        }

        /// <summary>
        /// This name list only decides whether the dialog opens at all. The dialog itself shows
        /// treatmentReport.TreatmentMethods through ApplicationMethodDialog.
        /// </summary>
        void MethodSelectionClick(object sender, EventArgs e)
        {
            var items = new List<string>();
            if (applicationMethods != null)
            {
                foreach (var method in applicationMethods)
                {
                    items.Add(method.Name);
                }
            }
            ShowDialogWithStrings(DIALOG_TYPE_APPLICATION_METHOD, items);
        }

        void TypeOfCallSelectionClick(object sender, EventArgs e)
        {
            var items = new List<string>();
            if (indicationTypes != null)
            {
                foreach (var type in indicationTypes)
                {
                    items.Add(type.Name);
                }
            }
            ShowDialogWithStrings(DIALOG_TYPE_TYPE_OF_CALL, items);
        }

        /// <summary>
        /// Multi-select dialog over treatmentReport.TreatmentMethods. The adapter's callback
        /// replaces that list with the methods it reports. OK dismisses the dialog and refreshes
        /// the label; Cancel, tapping outside or back only dismiss it. The dialog is docked at the
        /// bottom without a title.
        /// </summary>
        private void ApplicationMethodDialog()
        {
            var alert = new AlertDialog.Builder(this);
            var dialogView = LayoutInflater.Inflate(Resource.Layout.dialog_item_list_view, null);
            var dialogListView = (ListView)dialogView.FindViewById(Resource.Id.dialog_list_view);

            var adapter = new MultiSelectionListAdapter(treatmentReport.TreatmentMethods, this, (List<TreatmentMethod> selectedMethods) =>
            {
                treatmentReport.TreatmentMethods = selectedMethods;
            });
            dialogListView.Adapter = adapter;
            dialogListView.ItemClick += ApplicationMethodSelected;

            alert.SetPositiveButton(TranslationService.Instance.GetByKey("alert.ok"), (senderAlert, args) =>
            {
                dialog.Dismiss();
                SetSelectedMethodText();
            });
            alert.SetNegativeButton(TranslationService.Instance.GetByKey("alert.cancel"), (c, ev) =>
            {
                dialog.Dismiss();
            });

            alert.SetView(dialogView);
            dialog = alert.Create();
            dialog.SetCanceledOnTouchOutside(true);
            dialog.SetCancelable(true);
            dialog.CancelEvent += (s, e) =>
            {
                dialog.Dismiss();
            };
            dialog.DismissEvent += (s, e) =>
            {
                dialog.Dismiss();
            };
            var window = dialog.Window;
            window.RequestFeature(WindowFeatures.NoTitle);
            var wlp = window.Attributes;
            wlp.Gravity = GravityFlags.Bottom;
            wlp.Y = 100; // bottom margin
            window.Attributes = wlp;
            dialog.Show();
        }

        /// <summary>
        /// Builds the method label from the IsSelected flags, using the first selected method's
        /// name. Three selected with the first named Gel gives "Gel + 2", one gives its name alone,
        /// and none gives the translated placeholder. An exception, for example when
        /// TreatmentMethods is null, is caught and leaves the label as it was.
        /// </summary>
        void SetSelectedMethodText()
        {
            try
            {
                var selecteItemsCount = this.treatmentReport.TreatmentMethods.Where(x => x.IsSelected).ToList().Count;
                var selectedMethod = this.treatmentReport.TreatmentMethods.Find(x => x.IsSelected);
                selectMethod.Text = TranslationService.Instance.GetByKey("treatmentReport.method");
                if (selectedMethod != null)
                {
                    if (selecteItemsCount > 1)
                    {
                        selectMethod.Text = $"{selectedMethod?.Name}" + " + " + (selecteItemsCount - 1).ToString();
                    }
                    else if (selecteItemsCount == 1)
                    {
                        selectMethod.Text = selectedMethod?.Name;
                    }
                    else
                    {
                        selectMethod.Text = TranslationService.Instance.GetByKey("treatmentReport.method");
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// A null or empty list shows the no-data alert instead of a dialog. Method picks go to
        /// ApplicationMethodDialog. Every other kind gets a single-choice list docked at the bottom
        /// on a transparent background. A new ListView is inflated on every call, so the click
        /// handler attached below never builds up on a reused view.
        /// </summary>
        void ShowDialogWithStrings(int dialogType, List<string> stringsList)
        {
            HideKeyboard();
            if (stringsList != null && stringsList.Count > 0)
            {
                var alert = new AlertDialog.Builder(this);
                View view = LayoutInflater.Inflate(Resource.Layout.dialog_item_list_view, null);
                var listView = (ListView)view.FindViewById(Resource.Id.dialog_list_view);

                if (dialogType == TreatmentReportActivity.DIALOG_TYPE_APPLICATION_METHOD)
                {
                    ApplicationMethodDialog();
                }
                else
                {
                    ArrayAdapter<string> adapter = new ArrayAdapter<string>(this,
                       Resource.Layout.simple_list_item, Resource.Id.item, stringsList);
                    listView.Adapter = adapter;
                    // The shared dialog field points to the newest dialog, and the selection
                    // handlers dismiss through it.
                    this.listView = listView;
                    alert.SetView(view);
                    dialog = alert.Create();
                    dialog.SetCanceledOnTouchOutside(true);
                    dialog.SetCancelable(true);
                    var window = dialog.Window;
                    window.RequestFeature(WindowFeatures.NoTitle);
                    var wlp = window.Attributes;
                    wlp.Gravity = GravityFlags.Bottom;
                    wlp.Y = 100; // bottom margin
                    if (dialogType != DIALOG_TYPE_APPLICATION_METHOD)
                        window.SetBackgroundDrawable(new ColorDrawable(global::Android.Graphics.Color.Transparent));
                    window.Attributes = wlp;
                    dialog.Show();
                }

                // For the method kind no case matches, because ApplicationMethodDialog attached
                // its own handler to its own list.
                switch (dialogType)
                {
                    case TreatmentReportActivity.DIALOG_TYPE_INFESTATION:
                        listView.ItemClick += InfestationSeleceted;
                        break;
                    case TreatmentReportActivity.DIALOG_TYPE_PEST:
                        listView.ItemClick += PestSelected;
                        break;
                    case TreatmentReportActivity.DIALOG_TYPE_TYPE_OF_CALL:
                        listView.ItemClick += TypeOfCallSeleceted;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                ShowAlertDailog(TranslationService.Instance.GetByKey("pestpartner.noDataFound"));
            }
        }

        /// <summary>
        /// The position maps straight to infestationLevels because the dialog items were built in
        /// that order. The name goes to the label and the id goes to the report.
        /// </summary>
        void InfestationSeleceted(object obj, AdapterView.ItemClickEventArgs eventArgs)
        {
            dialog.Dismiss();
            var selectedInfestation = infestationLevels[eventArgs.Position];
            selectInfestation.Text = selectedInfestation.Name;
            treatmentReport.InfestationLevelId = selectedInfestation.Id;
        }

        /// <summary>
        /// Stores the chosen call type's id on the report and shows its name on the button.
        /// </summary>
        void TypeOfCallSeleceted(object obj, AdapterView.ItemClickEventArgs eventArgs)
        {
            dialog.Dismiss();
            var selectedType = indicationTypes[eventArgs.Position];
            typeOfCallButton.Text = selectedType.Name;
            treatmentReport.IndicationTypeId = selectedType.Id;
            isTypeOfCallSelected = true;
        }

        /// <summary>
        /// Flips only the row view's Selected state for display; it does not change
        /// TreatmentMethods.
        /// </summary>
        void ApplicationMethodSelected(object sender, AdapterView.ItemClickEventArgs eventArgs)
        {
            var listView = (ListView)sender;
            var item = eventArgs.View.FindViewById<TextView>(Resource.Id.item);
            item.Selected = !item.Selected;
        }

        /// <summary>
        /// Changing the pest clears all chosen catalogue and user products, because they belong to
        /// the previous pest. pestChangeCount counts pest changes so that SetMyProducts attaches its
        /// click handlers only on the first change.
        /// </summary>
        void PestSelected(object obj, AdapterView.ItemClickEventArgs eventArgs)
        {

            dialog.Dismiss();
            var selectedPest = pests[eventArgs.Position];
            selectPest.Text = selectedPest.Name;
            this.selectedPestId = selectedPest.Id;
            // The pest is fetched again by id to get its current product list, which drives both
            // branches below.
            this.pestProducts = MasterService.Instance.GetPestById(selectedPest.Id, null, null).Products;
            // When the pest has no products, the product section is hidden and product validation
            // is turned off. The earlier product selections are cleared as well.
            if (pestProducts.Count == 0)
            {
                treatmentProducts.Clear();
                treatmentUserProducts.Clear();
                myProductOptionsLL.RemoveAllViews();
                pestProductsLL.Visibility = ViewStates.Gone;
                isProductsAvailable = false;
            }
            else
            {
                treatmentProducts.Clear();
                treatmentUserProducts.Clear();
                myProductOptionsLL.RemoveAllViews();
                // isMyProduct is cleared so that, in edit mode, LoadUserProducts does not attach
                // its handlers a second time.
                myProductOptionsLL.RemoveAllViewsInLayout();
                isMyProduct = false;
                pestChangeCount += 1;
                SetPestProducts();
            }
        }

        /// <summary>
        /// Sets the list's height to the sum of each item's measured height plus the dividers
        /// between items, so every item shows without inner scrolling. For example, three items of
        /// 50 px with a 2 px divider give 150 + 2 × 2 = 154.
        /// </summary>
        static public void setDynamicHeightExp(ExpandableListView mListview)
        {
            var listAdapter = mListview.Adapter;
            if (mListview == null) return;

            int totHeight = 0;
            int desiredWidth = View.MeasureSpec.MakeMeasureSpec(mListview.Width, MeasureSpecMode.Unspecified);
            for (int i = 0; i < mListview.Count; i++)
            {
                View listItem = listAdapter.GetView(i, null, mListview);
                listItem.Measure(desiredWidth, 0);
                totHeight += listItem.MeasuredHeight;
            }

            ViewGroup.LayoutParams par = mListview.LayoutParameters;
            par.Height = totHeight + (mListview.DividerHeight * (listAdapter.Count - 1));
            mListview.LayoutParameters = par;
            mListview.RequestLayout();
        }
        #endregion

        #region Images
        /// <summary>
        /// Creates a new adapter and a three-column grid, then resets both image lists to empty
        /// through SetAddImages. Any images listed before this call are dropped.
        /// </summary>
        void AddImageRecylerview()
        {
            AddImageAdapter = new AddImageAdapter();
            AddImageRV = FindViewById<RecyclerView>(Resource.Id.add_image_rv);
            AddImageRV.SetLayoutManager(new GridLayoutManager(this, 3));
            AddImageAdapter.ItemClick += OnAddImageItemClick;
            // Nested scrolling is off so the grid scrolls together with the outer page instead of
            // on its own.
            AddImageRV.NestedScrollingEnabled = false;
            AddImageRV.SetAdapter(AddImageAdapter);
            AddImageRV.Visibility = ViewStates.Visible;
            SetAddImages();
        }
        void SetAddImages()
        {
            AddImagePathList = new List<string>();
            mTreatmentAddImageList = new List<TreatmentImage>();
            AddImageAdapter.SetData(AddImagePathList);
        }

        /// <summary>
        /// Exactly one of the two is shown: the large add button when there are no images, or the
        /// grid with its trailing add tile otherwise.
        /// </summary>
        void AddImagesButtonVisible(bool isVisible)
        {
            if (isVisible)
            {
                addImagesButton.Visibility = ViewStates.Visible;
                AddImageRV.Visibility = ViewStates.Gone;
            }
            else
            {
                addImagesButton.Visibility = ViewStates.Gone;
                AddImageRV.Visibility = ViewStates.Visible;
            }
        }
        /// <summary>
        /// Positions index AddImagePathList. The marker tile asks for permission, which then opens
        /// the picker. A cancel tap removes the same index from both lists, which holds only
        /// because the marker stays last. Removing b from [a, b, marker] removes index 1 in both
        /// lists.
        /// </summary>
        void OnAddImageItemClick(object obj, AddImageClickEventArgs eventArgs)
        {
            if (AddImagePathList[eventArgs.Position] == "add_image_button")
            {
                ActivityCompat.RequestPermissions(this, READ_EXTERNAL_STORAGE_PERMISSIONS, READ_EXTERNAL_STORAGE_REQUEST_CODE);
            }
            if (eventArgs.CancelButton)
            {
                mTreatmentAddImageList.RemoveAt(eventArgs.Position);
                AddImagePathList.RemoveAt(eventArgs.Position);
                AddImageAdapter.SetData(AddImagePathList);
            }
        }

        /// <summary>
        /// Each request code sets isLogo before opening the picker, so OnActivityResult knows where
        /// the image goes. If neither permission is granted, nothing happens.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            if (requestCode == READ_EXTERNAL_STORAGE_REQUEST_CODE)
            {
                if (grantResults[0] == Permission.Granted || grantResults[1] == Permission.Granted)
                {
                    isLogo = false;
                    PickImageFromGallery();
                }
            }
            if (requestCode == READ_LOGO_REQUEST_CODE)
            {
                if (grantResults[0] == Permission.Granted || grantResults[1] == Permission.Granted)
                {
                    isLogo = true;
                    PickImageFromGallery();
                }
            }
        }

        /// <summary>
        /// SetType clears the data URI given to the constructor, and the action is changed to
        /// GetContent, so this is a plain request for any image. The result comes back to
        /// OnActivityResult under PICK_IMAGE.
        /// </summary>
        void PickImageFromGallery()
        {
            Intent photoPicker = new Intent(Intent.ActionPick, MediaStore.Images.Media.ExternalContentUri);
            photoPicker.SetType("image/*");
            photoPicker.SetAction(Intent.ActionGetContent);
            StartActivityForResult(photoPicker, PICK_IMAGE);
        }
        void OnAddImagesBtnClick(object sender, EventArgs e)
        {
            AddImageRecylerview();
            ActivityCompat.RequestPermissions(this, READ_EXTERNAL_STORAGE_PERMISSIONS, READ_EXTERNAL_STORAGE_REQUEST_CODE);
        }

        /// <summary>
        /// A null path from ImageUtils.GetPath ends the handler with nothing changed. A logo pick
        /// sets the image view and treatmentAbout.Logo, then returns before the gallery lists are
        /// touched. A gallery pick stores the file path on a TreatmentImage while the grid gets the
        /// content URI string. Any exception while resolving the image ends the handler without
        /// adding anything.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == PICK_IMAGE && resultCode == Result.Ok)
            {
                var mTreaMentAddImage = new TreatmentImage();
                Uri selectedImage = data.Data;
                try
                {
                    if (selectedImage != null)
                    {
                        string path = ImageUtils.GetPath(this, data.Data);
                        if (path == null) return;
                        if (isLogo)
                        {
                            LogoImageView.SetImageURI(selectedImage);
                            treatmentAbout.Logo = path;
                            FindViewById<TextView>(Resource.Id.add_logo_tv).Visibility = ViewStates.Gone;
                            return;
                        }
                        else
                        {
                            mTreaMentAddImage.Image = path;
                        }
                        AddImagesButtonVisible(false);
                    }
                }
                catch (Exception)
                {
                    return;
                }
                this.mTreatmentAddImageList.Add(mTreaMentAddImage);
                AddImagePathList.Add(selectedImage.ToString());

                // The marker is moved back to the end so index alignment with
                // mTreatmentAddImageList holds for the next removal.
                AddImagePathList.Remove(AddImagePathList.Find(x => x == "add_image_button"));
                AddImagePathList.Add("add_image_button");
                AddImageAdapter.SetData(AddImagePathList);
            }
        }
        #endregion

        /// <summary>
        /// Starts the sync and checks the returned task once without awaiting it. HideProgress runs
        /// only if the sync had already completed at that moment.
        /// </summary>
        private async void SyncDataToServer()
        {
            var syncTask = TreatmentService.Instance.SyncTreatments();
            if (syncTask.IsCompleted)
            {
                HideProgress();
            }
        }

        /// <summary>
        /// Plain save. isSaveAndSend is left unchanged, so OnClick finishes without opening the web
        /// view unless Save and Send was pressed earlier.
        /// </summary>
        void SaveButtonClick(object sender, EventArgs e)
        {
            ValidateFieldsAndSend();
        }

        void SaveAndSendButtonClick(object sender, EventArgs e)
        {
            isSaveAndSend = true;
            ValidateFieldsAndSend();
        }

        /// <summary>
        /// Operator details are saved through AddTreatmentAbout on every attempt, whether or not
        /// the form passes, and the returned object replaces treatmentAbout. Each required check
        /// shows its error and clears validData through GetVisibilityStatus. They run in order
        /// date, pest, address, customer name, operator name, so focus and keyboard end on the last
        /// field that failed.
        /// </summary>
        void ValidateFieldsAndSend()
        {
            validData = true;

            treatmentAbout.Name = treatmentAboutNameEt.Text;
            treatmentAbout.Phone = phoneNoEt.Text;
            treatmentAbout = TreatmentService.Instance.AddTreatmentAbout(treatmentAbout);
            dateError.Visibility = GetVisibilityStatus(!dateSelected, nameEt, applicationChildView);
            pestError.Visibility = GetVisibilityStatus(selectedPestId == 0, nameEt, applicationChildView);
            addressError.Visibility = GetVisibilityStatus(string.IsNullOrEmpty(addressEt.Text), addressEt, customerChildView);
            nameError.Visibility = GetVisibilityStatus(string.IsNullOrEmpty(nameEt.Text), nameEt, customerChildView);
            treatmentAboutNameError.Visibility = GetVisibilityStatus(string.IsNullOrEmpty(treatmentAboutNameEt.Text), treatmentAboutNameEt, null, true);
            // Only when a pest with products is chosen: at least one catalogue or typed product is
            // required, and each chosen product needs a quantity. For example, a ticked catalogue
            // product with an empty quantity shows the enter-quantity message and blocks the save.
            if (selectedPestId != 0 && isProductsAvailable)
            {
                // Rebuilds treatmentUserProducts from the row views before the counts below are
                // read.
                GetMyProductsData();
                pestError.Visibility = GetVisibilityStatus(treatmentProducts.Count == 0 && treatmentUserProducts.Count == 0, nameEt);
                pestError.Text = TranslationService.Instance.GetByKey("treatmentReport.selectProducts");

                if (treatmentProducts.Count > 0)
                {
                    foreach (var treatmentProduct in treatmentProducts)
                    {
                        if (string.IsNullOrEmpty(treatmentProduct.Quantity))
                        {
                            validData = false;
                            pestError.Visibility = ViewStates.Visible;
                            pestError.Text = TranslationService.Instance.GetByKey("treatmentReport.enterQuantityForProduct");
                            break;
                        }
                    }
                }
                if (treatmentUserProducts.Count > 0)
                {
                    foreach (var userTreatmentProduct in treatmentUserProducts)
                    {
                        if (string.IsNullOrEmpty(userTreatmentProduct.Quantity))
                        {
                            validData = false;
                            pestError.Visibility = ViewStates.Visible;
                            pestError.Text = TranslationService.Instance.GetByKey("treatmentReport.enterQuantityForProduct");
                            break;
                        }
                    }
                }
            }

            // On success the report takes the field values. Methods are narrowed to the selected
            // ones, typed products are re-read from the rows, and the report is marked saved.
            // SaveTreatment returns the id that is stored back on the report.
            if (validData)
            {
                treatmentReport.CustomerName = nameEt.Text;
                treatmentReport.Address = addressEt.Text;
                treatmentReport.Property = propertyEt.Text;
                treatmentReport.TreatmentProducts = treatmentProducts;
                treatmentReport.LabourHours = labourHrEt.Text;
                treatmentReport.TargetPestId = selectedPestId;
                treatmentReport.ReportNumber = reportNoEt.Text;
                treatmentReport.Recommendations = recommendationsEt.Text;
                treatmentReport.InspectionDescription = inspectionFindingsEt.Text;
                treatmentReport.TreatmentDetails = treatmentDetailsEt.Text;
                treatmentReport.TreatmentMethods = this.treatmentReport.TreatmentMethods.Where(x => x.IsSelected).ToList();
                treatmentReport.TreatmentAbout = treatmentAbout;
                treatmentReport.TreatmentImages = mTreatmentAddImageList;
                treatmentReport.IsSaved = true;
                treatmentReport.TreatmentUserProducts = GetMyProductsData();
                this.treatmentReport.UniqueId = TreatmentService.Instance.SaveTreatment(treatmentReport);

                //Send data to server
                if (!string.IsNullOrEmpty(treatmentAbout.UniqueId) && !string.IsNullOrEmpty(treatmentReport.UniqueId))
                {
                    Task syncTask = new Task(SyncDataToServer);
                    syncTask.Start();
                }

                // The alert takes this activity as its callback, so its OnClick decides between
                // finishing and opening the web view. Methods are then reloaded from master data.
                ShowAlertDailog(TranslationService.Instance.GetByKey("alert.findYourReports"), this);
                LoadApplicationMethods();
            }
        }

        /// <summary>
        /// When state is true it focuses the field, opens the keyboard, clears validData and
        /// returns Visible. For fields other than the operator name it also opens the field's
        /// section. When state is false it returns Gone and leaves validData as it is.
        /// </summary>
        ViewStates GetVisibilityStatus(bool state, EditText editText, View childView = null, bool isTreatmentAbout = false)
        {
            if (isTreatmentAbout)
            {
                if (state)
                {
                    editText.FocusableInTouchMode = true;
                    editText.RequestFocus();
                    ShowKeyBoard(editText);
                    validData = false;
                    return ViewStates.Visible;
                }
            }
            else
            {
                if (state)
                {
                    VisibleChildLayout(editText, childView);
                    editText.FocusableInTouchMode = true;
                    editText.RequestFocus();
                    ShowKeyBoard(editText);
                    validData = false;
                    return ViewStates.Visible;
                }
            }
            return ViewStates.Gone;
        }
        void ShowKeyBoard(EditText editText)
        {
            // Implicit asks for the keyboard without forcing it open when the user has not
            // requested input.
            var imm = (InputMethodManager)GetSystemService(InputMethodService);
            imm.ShowSoftInput(editText, ShowFlags.Implicit);
        }

        /// <summary>
        /// Edit mode sends RESULT_OK back to the caller. Save and Send opens the report web view
        /// with the saved id before this screen finishes. The screen finishes in every case.
        /// </summary>
        public void OnClick()
        {
            if (Intent.HasExtra("unique_id"))
            {
                SetResult(Result.Ok);
            }
            if (isSaveAndSend)
            {
                var intentData = new Intent(this, typeof(TreatmentReportWebViewActivity));
                intentData.PutExtra("unique_id", treatmentReport.UniqueId);
                StartActivity(intentData);
            }
            Finish();
        }

        /// <summary>
        /// Opens the given section without collapsing the others and flips isToggle, which changes
        /// what the next click on the same header does because previousGroup is not updated here.
        /// </summary>
        void VisibleChildLayout(EditText editText, View childView)
        {
            if (childView != null)
            {
                childView.Visibility = ViewStates.Visible;
                isToggle = !isToggle;
            }
        }

        /// <summary>
        /// Reads each user product row. Rows with an empty name are skipped even if a quantity was
        /// typed, and rows with a name are kept even with an empty quantity, which validation then
        /// rejects. Rows ("Bait", "2") and ("", "5") give one product. The new list replaces the
        /// field and is also returned.
        /// </summary>
        List<TreatmentUserProduct> GetMyProductsData()
        {
            treatmentUserProducts = new List<TreatmentUserProduct>();
            for (int i = 0; i < myProductOptionsLL.ChildCount; i++)
            {
                var productNameEt = myProductOptionsLL.GetChildAt(i).FindViewById<EditText>(Resource.Id.product_name_et);
                var quantityEt = myProductOptionsLL.GetChildAt(i).FindViewById<EditText>(Resource.Id.quantity_et);
                var userTreatmentProduct = new TreatmentUserProduct();
                if (!string.IsNullOrEmpty(productNameEt.Text))
                {
                    userTreatmentProduct.ProductName = productNameEt.Text;
                    userTreatmentProduct.Quantity = quantityEt.Text;
                    treatmentUserProducts.Add(userTreatmentProduct);
                }
            }
            return treatmentUserProducts;
        }
        /// <summary>
        /// Builds one row per catalogue product. The row index goes in the name view's Tag so
        /// ProductCheckBoxClick can find both the product and its quantity field. The scroll area
        /// is 600 px tall for more than four products and 400 px otherwise. Rows whose ProductId is
        /// already in treatmentProducts are pre-ticked. Typed products then load through
        /// LoadUserProducts in edit mode or SetMyProducts for a new report.
        /// </summary>
        void SetPestProducts()
        {
            myProductOptionsLL.RemoveAllViews();
            var myProductsTv = FindViewById<TextView>(Resource.Id.my_products_tv);
            myProductsTv.Tag = 99;
            myProductsTv.Selected = false;
            myProductsBtn.Visibility = ViewStates.Gone;

            isProductsAvailable = true;
            pestProductsLL.Visibility = ViewStates.Visible;
            productOptionsLL.RemoveAllViews();

            if (pestProducts.Count > 4)
            {
                var par = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent) { Height = 600 };
                productsNestedScrollView.LayoutParameters = par;
            }
            else
            {
                var par = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent) { Height = 400 };
                productsNestedScrollView.LayoutParameters = par;
            }

            productOptionsLL = FindViewById<LinearLayout>(Resource.Id.product_options_ll);

            for (int i = 0; i < pestProducts.Count; i++)
            {
                var product = pestProducts[i];
                View view = LayoutInflater.Inflate(Resource.Layout.product_options_layout, null);

                var checkbox = view.FindViewById<TextView>(Resource.Id.checkbox);
                checkbox.Tag = i;

                checkbox.Text = product.Name;
                checkbox.Click += ProductCheckBoxClick;

                productOptionsLL.AddView(view);

                var result = this.treatmentProducts.Where(x => x.ProductId == product.Id).ToList().FirstOrDefault();
                // The layout was emptied before the loop, so child i is the row just added for
                // product i.
                var quantityEt = productOptionsLL.GetChildAt(i).FindViewById<EditText>(Resource.Id.quantity_et);
                quantityEt.Hint = TranslationService.Instance.GetByKey("treatmentReport.quantity");

                //Load selected treatmentProducts 
                if (result != null)
                {
                    checkbox.Selected = true;
                    checkbox.Enabled = true;
                    quantityEt.Enabled = true;
                    quantityEt.Text = result.Quantity;
                    // Writes quantity edits back into the existing TreatmentProduct entry, storing
                    // an empty string when the field is cleared.
                    quantityEt.AfterTextChanged += ((sender1, e1) =>
                    {
                        if (!TextUtils.IsEmpty(quantityEt.Text))
                        {
                            result.Quantity = quantityEt.Text;
                        }
                        else
                            result.Quantity = "";
                    });
                }
            }

            if (isEditTreatment)
            {
                LoadUserProducts();
            }
            else
            {
                //Set My Product
                SetMyProducts();
            }
        }

        /// <summary>
        /// Edit mode: rebuilds one row per stored typed product, filled with its name and quantity,
        /// and shows the list and add button when there is at least one. The header and add-button
        /// handlers are attached only while isMyProduct is true, which holds on the first load and
        /// is cleared by any later pest change.
        /// </summary>
        void LoadUserProducts()
        {
            myProductOptionsLL.RemoveAllViews();
            var myProductsTv = FindViewById<TextView>(Resource.Id.my_products_tv);
            myProductsTv.Tag = 99;
            myProductsTv.Text = TranslationService.Instance.GetByKey("treatmentReport.myProducts");
            if (isMyProduct)
            {
                myProductsTv.Click += MyProductCheckBoxClick;
            }
            myProductsBtn.Text = "+" + TranslationService.Instance.GetByKey("treatmentReport.myProducts");

            if (treatmentUserProducts != null && treatmentUserProducts.Count > 0)
            {
                myProductOptionsLL.Visibility = ViewStates.Visible;
                myProductsBtn.Visibility = ViewStates.Visible;
                myProductsTv.Selected = true;
                for (int i = 0; i < treatmentUserProducts.Count; i++)
                {
                    View myProductChildView = LayoutInflater.Inflate(Resource.Layout.my_product_layout, null);
                    var productNameEt = myProductChildView.FindViewById<EditText>(Resource.Id.product_name_et);
                    productNameEt.Text = treatmentUserProducts[i].ProductName;

                    var quantityEt = myProductChildView.FindViewById<EditText>(Resource.Id.quantity_et);
                    quantityEt.Text = treatmentUserProducts[i].Quantity;
                    quantityEt.Enabled = true;
                    myProductOptionsLL.AddView(myProductChildView);
                }
            }

            if (isMyProduct)
            {
                // Each tap adds an empty name and quantity row. The scroll to the bottom is posted
                // so it runs after the new row has been laid out.
                myProductsBtn.Click += (sender, e) =>
                {
                    myProductOptionsLL.Visibility = ViewStates.Visible;
                    View myProductChildView = LayoutInflater.Inflate(Resource.Layout.my_product_layout, null);
                    var productNameEt = myProductChildView.FindViewById<EditText>(Resource.Id.product_name_et);
                    productNameEt.Hint = TranslationService.Instance.GetByKey("treatmentReport.productName");

                    var quantityEt = myProductChildView.FindViewById<EditText>(Resource.Id.quantity_et);
                    quantityEt.Hint = TranslationService.Instance.GetByKey("treatmentReport.quantity");
                    quantityEt.Enabled = true;
                    myProductOptionsLL.AddView(myProductChildView);

                    productsNestedScrollView.Post(new Action(() => productsNestedScrollView.FullScroll(FocusSearchDirection.Down)));
                };
            }
        }

        /// <summary>
        /// New-report mode: empties the typed rows and leaves the list hidden until the My products
        /// header is ticked. Handlers are attached only on the first pest change.
        /// </summary>
        void SetMyProducts()
        {
            myProductOptionsLL.RemoveAllViews();
            myProductOptionsLL.Visibility = ViewStates.Visible;
            var myProductsTv = FindViewById<TextView>(Resource.Id.my_products_tv);
            myProductsTv.Tag = 99;
            myProductsTv.Text = TranslationService.Instance.GetByKey("treatmentReport.myProducts");
            // Handlers are attached only when pestChangeCount is exactly 1, the first pest change,
            // because later calls would stack duplicate handlers on the same views.
            if (pestChangeCount == 1)
            {
                myProductsTv.Click += MyProductCheckBoxClick;
            }
            myProductsTv.Enabled = true;
            myProductOptionsLL.Visibility = ViewStates.Gone;
            myProductsBtn.Text = "+" + TranslationService.Instance.GetByKey("treatmentReport.myProducts");
            if (pestChangeCount == 1)
            {
                // Adds a blank name and quantity row after clearing focus from the previous last
                // row. The scroll to the bottom is posted so it runs once the new row is laid out.
                myProductsBtn.Click += (sender, e) =>
                {
                    myProductOptionsLL.Visibility = ViewStates.Visible;
                    if (myProductOptionsLL.ChildCount > 0)
                    {
                        var prevChildView = myProductOptionsLL.GetChildAt(myProductOptionsLL.ChildCount - 1);
                        var product_name = prevChildView.FindViewById<EditText>(Resource.Id.product_name_et);
                        var quantity = prevChildView.FindViewById<EditText>(Resource.Id.quantity_et);
                        product_name.ClearFocus();
                        quantity.ClearFocus();
                    }
                    View myProductChildView = LayoutInflater.Inflate(Resource.Layout.my_product_layout, null);
                    var productNameEt = myProductChildView.FindViewById<EditText>(Resource.Id.product_name_et);
                    productNameEt.Hint = TranslationService.Instance.GetByKey("treatmentReport.productName");

                    var quantityEt = myProductChildView.FindViewById<EditText>(Resource.Id.quantity_et);
                    quantityEt.Hint = TranslationService.Instance.GetByKey("treatmentReport.quantity");
                    quantityEt.Enabled = true;
                    productNameEt.Focusable = true;
                    myProductOptionsLL.AddView(myProductChildView);

                    productsNestedScrollView.Post(new Action(() => productsNestedScrollView.FullScroll(FocusSearchDirection.Down)));
                };
            }
        }

        /// <summary>
        /// Toggles one catalogue product, using the row index kept in the Tag. Ticking creates a
        /// TreatmentProduct, enables its quantity field and attaches a watcher that keeps its
        /// quantity in step with the field. Unticking clears and disables the field and replaces
        /// treatmentProducts with a new list that leaves out that ProductId.
        /// </summary>
        void ProductCheckBoxClick(object sender, EventArgs e)
        {
            var checkbox = (TextView)sender;
            checkbox.Selected = !checkbox.Selected;
            var position = (int)checkbox.Tag;
            var product = pestProducts[position];
            var quantityEt = productOptionsLL.GetChildAt(position).FindViewById<EditText>(Resource.Id.quantity_et);
            if (checkbox.Selected)
            {
                var treatmentProduct = new TreatmentProduct();
                treatmentProduct.ProductId = product.Id;
                quantityEt.Enabled = true;
                quantityEt.AfterTextChanged += ((sender1, e1) =>
                {
                    if (!TextUtils.IsEmpty(quantityEt.Text))
                    {
                        treatmentProduct.Quantity = quantityEt.Text;
                    }
                    else
                       treatmentProduct.Quantity = "";
                });
                this.treatmentProducts.Add(treatmentProduct);
            }
            else
            {
                quantityEt.Text = "";
                quantityEt.Enabled = false;
                this.treatmentProducts = treatmentProducts.Where(x => x.ProductId != product.Id).ToList();
            }
        }

        /// <summary>
        /// Toggles the typed-products section and sets the scroll height to 600. Ticking shows the
        /// list and add button with no rows, so rows are added through the button. Unticking
        /// discards every typed product and row and hides both the list and the button.
        /// </summary>
        void MyProductCheckBoxClick(object sender, EventArgs e)
        {
            productsNestedScrollView.LayoutParameters.Height = 600;
            var checkbox = (TextView)sender;
            checkbox.Selected = !checkbox.Selected;
            myProductsBtn.Visibility = ViewStates.Visible;
            if (checkbox.Selected)
            {
                myProductOptionsLL.Visibility = ViewStates.Visible;
                myProductsBtn.Visibility = ViewStates.Visible;
                myProductOptionsLL.RemoveAllViews();
                myProductOptionsLL.RemoveAllViewsInLayout();
            }
            else
            {
                treatmentUserProducts.Clear();
                myProductOptionsLL.RemoveAllViews();
                myProductOptionsLL.RemoveAllViewsInLayout();
                treatmentUserProducts.RemoveAll(x => String.IsNullOrEmpty(x.ProductName));
                myProductOptionsLL.Visibility = ViewStates.Gone;
                myProductsBtn.Visibility = ViewStates.Gone;
            }
        }
    }
}
