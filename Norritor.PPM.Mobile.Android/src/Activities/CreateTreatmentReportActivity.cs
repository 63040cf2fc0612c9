/*
 * Runs the screen for creating a treatment report, or editing one when the launching intent
 * carries "unique_id". OnCreate wires the views and fills in translated labels. In edit mode it
 * also loads the stored report into the fields. The infestation, pest and method dropdowns write
 * their ids into the shared treatmentReport, and choosing a pest rebuilds the product rows, whose
 * clicks keep treatmentProducts up to date. Both save buttons set isSaveAndSend before running one
 * validation routine; on success the report is saved, a background sync is started and an alert
 * appears, and its callback OnClick closes the screen and may open the web view.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Text;
using Android.Views;
using Android.Widget;
using System.Linq;
using AndroidX.Core.Widget;
using Google.Android.Material.BottomNavigation;
using Norritor.PPM.Mobile.Android.Fragments;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using System.Threading.Tasks;

namespace Norritor.PPM.Mobile.Android.Activities
{
    /// <summary>
    /// Locked to portrait. Implements IClickCallback so that it can be passed to the post-save
    /// alert, which leads to OnClick.
    /// </summary>
    [Activity(Label = "CreateTreatmentReportActivity",ScreenOrientation=ScreenOrientation.Portrait)]
    public class CreateTreatmentReportActivity : BaseActivity , IClickCallback
    {
        /// <summary>
        /// ShowDialogWithStrings uses these ids to decide which ItemClick handler to attach to the
        /// dropdown list.
        /// </summary>
        private const int DIALOG_TYPE_INFESTATION = 1;
        private const int DIALOG_TYPE_PEST = 2;
        private const int DIALOG_TYPE_APPLICATION_METHOD = 3;

        /// <summary>
        /// InitViews loads these master lists once. The dropdown names are built in the same order,
        /// so a clicked position indexes straight back into the matching list.
        /// </summary>
        private List<InfestationLevel> infestationLevels;
        private List<Pest> pests;
        private List<ApplicationMetdhod> applicationMetdhods;
        private TextView selectInfestation;
        private TextView selectPest;
        private TextView selectMethod;
        private LinearLayout pestProductsLL;
        private LinearLayout productOptionsLL;
        private NestedScrollView productsNestedScrollView;
        private TextView selectDate;
        private Button saveButton;
        private Button saveAndSendButton;
        private EditText nameEt;
        private EditText addressEt;
        private EditText propertyEt;
        private EditText labourHrEt;
        private TextView nameError;
        private TextView addressError;
        private TextView dateError;
        private TextView infestationError;
        private TextView pestError;
        private TextView methodError;
        /// <summary>
        /// Products of the currently selected pest. A product's index here equals its row index in
        /// productOptionsLL and the Tag on its name view.
        /// </summary>
        private List<Product> pestProducts;
        private BottomNavigationView bottomNavigation;
        /// <summary>
        /// The dropdown dialog most recently shown; each selection handler dismisses it before
        /// reading the clicked item.
        /// </summary>
        private Dialog dialog;
        /// <summary>
        /// Set to true at the start of each validation and cleared by GetVisibilityStatus or the
        /// quantity check when any rule fails.
        /// </summary>
        private bool validData;

        /// <summary>
        /// Becomes true when the picker returns a date or an existing report is loaded; validation
        /// flags the date otherwise.
        /// </summary>
        private bool dateSelected = false;
        /// <summary>
        /// True only while the chosen pest has products, which switches on the product and quantity
        /// checks in validation.
        /// </summary>
        private bool isProductsAvailable = false;
        /// <summary>
        /// Chosen products with their quantities; assigned to the report on save.
        /// </summary>
        private List<TreatmentProduct> treatmentProducts = new List<TreatmentProduct>();
        /// <summary>
        /// The report being built. In edit mode it is replaced by the stored report, so the
        /// selection handlers write into that object.
        /// </summary>
        private TreatmentReport treatmentReport = new TreatmentReport();
        /// <summary>
        /// Zero means no pest has been chosen, and validation treats it as a missing pest.
        /// </summary>
        private int selectedPestId = 0;
        /// <summary>
        /// InitViews must run before SetDataToViews because the latter writes to the view fields
        /// that InitViews looks up.
        /// </summary>
        protected override void OnCreate(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_createtreatmentreport);

            InitToolbar();

            SetTitle(TranslationService.Instance.GetByKey("treatmentReport.navigationTitle"));

            List<Product> productList = ProductService.Instance.GetAll(true);

            InitViews();
            SetDataToViews();

            // Marks the TreatmentReports entry in the shared bottom navigation as the current one.
            bottomNavigation = FindViewById<BottomNavigationView>(Resource.Id.bottom_navigation);
            SetBottomNavigation(bottomNavigation, AppConstants.MenuItemEnum.TreatmentReports);
        }

        private void InitViews()
        {
            // Master data is fetched here, before any dropdown can open, so the lists are ready
            // for the click handlers.
            infestationLevels = MasterService.Instance.GetInfestationLevels();
            pests = MasterService.Instance.GetPests();
            applicationMetdhods = MasterService.Instance.GetApplicationMethods();

            selectInfestation = FindViewById<TextView>(Resource.Id.selectInfestation);
            selectPest = FindViewById<TextView>(Resource.Id.selectPestType);
            selectMethod = FindViewById<TextView>(Resource.Id.selectMethod);
            pestProductsLL = FindViewById<LinearLayout>(Resource.Id.pestProductsLL);
            productOptionsLL = FindViewById<LinearLayout>(Resource.Id.productOptionsLL);
            productsNestedScrollView = FindViewById<NestedScrollView>(Resource.Id.productsNestedScrollView);
            selectDate = FindViewById<TextView>(Resource.Id.selectDate);
            saveButton = FindViewById<Button>(Resource.Id.saveBtn);
            saveAndSendButton = FindViewById<Button>(Resource.Id.saveAndSendBtn);
            nameEt = FindViewById<EditText>(Resource.Id.nameET);
            addressEt = FindViewById<EditText>(Resource.Id.addEt);
            propertyEt = FindViewById<EditText>(Resource.Id.propertyET);
            labourHrEt = FindViewById<EditText>(Resource.Id.labourHrET);
            nameError = FindViewById<TextView>(Resource.Id.nameTV);
            dateError = FindViewById<TextView>(Resource.Id.dateErrorTv);
            addressError = FindViewById<TextView>(Resource.Id.addTV);
            infestationError = FindViewById<TextView>(Resource.Id.error_infestation_line);
            pestError = FindViewById<TextView>(Resource.Id.pestErrorTV);
            methodError = FindViewById<TextView>(Resource.Id.methodErrorTV);

            // Every selector and button gets its handler here. Nothing is wired in the layout, so
            // a view missing from the layout would make these lines throw.
            selectInfestation.Click += InfestationSelectionClick;
            selectPest.Click += PestSelectionClick;
            selectMethod.Click += MethodSelectionClick;
            selectDate.Click += DateSelectionClick;
            saveButton.Click += SaveButtonClick;
            saveAndSendButton.Click += SaveAndSendButtonClick;
        }

        private void SetDataToViews()
        {
            // All visible labels, hints and error messages come from TranslationService keys
            // rather than from layout text.
            FindViewById<TextView>(Resource.Id.savedDataTxt).Text = TranslationService.Instance.GetByKey("treatmentReport.savedDataIsSecure");
            FindViewById<TextView>(Resource.Id.customerDetailsTitle).Text = TranslationService.Instance.GetByKey("treatmentReport.customerDetails");
            FindViewById<TextView>(Resource.Id.applicationDetailsTitle).Text = TranslationService.Instance.GetByKey("treatmentReport.applicationReport");
            FindViewById<TextView>(Resource.Id.pestProductsTitle).Text = TranslationService.Instance.GetByKey("treatmentReport.selectAllProducts");

            nameEt.Hint = TranslationService.Instance.GetByKey("treatmentReport.customerName");
            nameError.Text = TranslationService.Instance.GetByKey("treatmentReport.enterCustomerNameErrorMsg");
            addressEt.Hint = TranslationService.Instance.GetByKey("treatmentReport.address");
            addressError.Text = TranslationService.Instance.GetByKey("treatmentReport.enterAddress");
            propertyEt.Hint = TranslationService.Instance.GetByKey("treatmentReport.propertyType");
            selectDate.Text = TranslationService.Instance.GetByKey("treatmentReport.date");
            dateError.Text = TranslationService.Instance.GetByKey("treatmentReport.selectDate");
            selectInfestation.Text = TranslationService.Instance.GetByKey("treatmentReport.infestationLevel");
            infestationError.Text = TranslationService.Instance.GetByKey("treatmentReport.selectInfestationLevel");
            labourHrEt.Hint = TranslationService.Instance.GetByKey("treatmentReport.labourInHour");
            selectPest.Text = TranslationService.Instance.GetByKey("treatmentReport.targerPest");
            pestError.Text = TranslationService.Instance.GetByKey("treatmentReport.selectTargetPest");
            selectMethod.Text = TranslationService.Instance.GetByKey("treatmentReport.method");
            methodError.Text = TranslationService.Instance.GetByKey("treatmentReport.selectMethod");

            saveButton.Text = TranslationService.Instance.GetByKey("treatmentReport.save");
            saveAndSendButton.Text = TranslationService.Instance.GetByKey("treatmentReport.saveSend");

            // The "unique_id" extra marks edit mode: the stored report replaces the empty one and
            // its values are pushed into the views.
            if (Intent.HasExtra("unique_id"))
            {
                treatmentReport = TreatmentService.Instance.GetTreatmentById(Intent.GetStringExtra("unique_id"));
                SetTreatmentReportData();
            }
        }

        /// <summary>
        /// Copies the loaded report into the fields. A date is always present, so dateSelected is
        /// set to true directly.
        /// </summary>
        private void SetTreatmentReportData()
        {
            nameEt.Text = treatmentReport.CustomerName;
            addressEt.Text = treatmentReport.Address;
            propertyEt.Text = treatmentReport.Property;
            dateSelected = true;
            selectDate.Text = treatmentReport.Date.ToLongDateString();
            // A null id keeps the placeholder label. For example, a null InfestationLevelId gives
            // an empty name, so the "infestationLevel" prompt stays; a level whose Name is empty
            // falls back the same way.
            string infestationLevelName = (treatmentReport.InfestationLevelId != null) ? MasterService.Instance.GetInfestationLevelById((int)treatmentReport.InfestationLevelId).Name : string.Empty;
            selectInfestation.Text = (string.IsNullOrEmpty(infestationLevelName)) ? TranslationService.Instance.GetByKey("treatmentReport.infestationLevel") : infestationLevelName;
            string applicationMethodName = (treatmentReport.ApplicationMethodId != null) ? MasterService.Instance.GetApplicationMethodById((int)treatmentReport.ApplicationMethodId).Name : string.Empty;
            selectMethod.Text = (string.IsNullOrEmpty(applicationMethodName)) ? TranslationService.Instance.GetByKey("treatmentReport.method") : applicationMethodName;
            labourHrEt.Text = treatmentReport.LabourHours;
            // If no pest is found, selectedPestId stays 0 and the pest label keeps its prompt, so
            // saving will report a missing pest.
            var pest = MasterService.Instance.GetPestById(treatmentReport.TargetPestId, null, null);
            if (pest != null)
            {
                selectedPestId = pest.Id;
                selectPest.Text = pest.Name;
                pestProducts = pest.Products;
                // Reuses the report's own product list, so SetPestProducts can pre-select the
                // saved products and the quantity handlers update those saved entries.
                treatmentProducts = treatmentReport.TreatmentProducts;
                if (pestProducts.Count > 0)
                {
                    SetPestProducts();
                }
            }
        }
        /// <summary>
        /// Hides the keyboard, then shows the picker. Its callback updates the label, the
        /// dateSelected flag and the report's date together.
        /// </summary>
        private void DateSelectionClick(object sender, EventArgs e)
        {
            HideKeyboard();
            DatePickerFragment datePickerFragment = DatePickerFragment.NewInstance((time) =>
            {
                selectDate.Text = time.ToLongDateString();
                dateSelected = true;
                treatmentReport.Date = time;
            });
            datePickerFragment.Show(this.FragmentManager, DatePickerFragment.TAG);
        }

        /// <summary>
        /// Names are collected in list order so that the clicked position in InfestationSeleceted
        /// matches infestationLevels.
        /// </summary>
        private void InfestationSelectionClick(object sender, EventArgs e)
        {
            List<string> infestationLevelNames = new List<string>();
            foreach (var model in infestationLevels)
            {
                infestationLevelNames.Add(model.Name);
            }
            ShowDialogWithStrings(DIALOG_TYPE_INFESTATION, infestationLevelNames);
        }

        /// <summary>
        /// Same pattern for pests; PestSelected indexes pests by the clicked position.
        /// </summary>
        private void PestSelectionClick(object sender, EventArgs e)
        {
            List<string> pestNames = new List<string>();
            foreach (var model in pests)
            {
                pestNames.Add(model.Name);
            }
            ShowDialogWithStrings(DIALOG_TYPE_PEST, pestNames);
        }

        /// <summary>
        /// Same pattern for application methods, consumed by ApplicationMethodSelected.
        /// </summary>
        private void MethodSelectionClick(object sender, EventArgs e)
        {
            List<string> applicationMethodsNames = new List<string>();
            foreach (var model in applicationMetdhods)
            {
                applicationMethodsNames.Add(model.Name);
            }
            ShowDialogWithStrings(DIALOG_TYPE_APPLICATION_METHOD, applicationMethodsNames);
        }

        /// <summary>
        /// Shows a dropdown anchored to the bottom of the screen for the given type. A null or
        /// empty list shows a "no data" alert instead, so no empty dialog appears.
        /// </summary>
        private void ShowDialogWithStrings(int dialogType, List<string> stringsList)
        {
            HideKeyboard();
            if (stringsList != null && stringsList.Count > 0)
            {
                global::Android.App.AlertDialog.Builder builder = new global::Android.App.AlertDialog.Builder(this);
                var view = LayoutInflater.Inflate(Resource.Layout.dropdown, null);
                ListView lvAssetsUpload = (ListView)view.FindViewById(Resource.Id.lvDropDown);
                // Each item is inflated from listview_dropdownitem, with the text placed in
                // dropdown_itemText.
                ArrayAdapter<string> arrayAdapter = new ArrayAdapter<string>(this, Resource.Layout.listview_dropdownitem, Resource.Id.dropdown_itemText, stringsList);
                lvAssetsUpload.Adapter = arrayAdapter;

                builder.SetView(view);

                dialog = builder.Create();

                dialog.SetCanceledOnTouchOutside(true);

                // set dialog backgroud transparent
                Window window = dialog.Window;
                // The title bar is removed and the window parameters are set before Show, so the
                // dialog first appears in its final form.
                window.RequestFeature(WindowFeatures.NoTitle);
                WindowManagerLayoutParams wlp = window.Attributes;

                // With bottom gravity, Y moves the dialog 100 units up from the bottom edge. The
                // transparent background lets the dropdown layout set its own look.
                wlp.Gravity = GravityFlags.Bottom;
                wlp.Y = 100;
                window.SetBackgroundDrawable(new global::Android.Graphics.Drawables.ColorDrawable(global::Android.Graphics.Color.Transparent));
                window.Attributes = wlp;

                dialog.Show();

                // Each call inflates a new ListView, so exactly one ItemClick handler is attached
                // per dialog.
                switch (dialogType)
                {
                    case DIALOG_TYPE_INFESTATION:
                        lvAssetsUpload.ItemClick += InfestationSeleceted;
                        break;
                    case DIALOG_TYPE_PEST:
                        lvAssetsUpload.ItemClick += PestSelected;
                        break;
                    case DIALOG_TYPE_APPLICATION_METHOD:
                        lvAssetsUpload.ItemClick += ApplicationMethodSelected;
                        break;
                }
            }
            else
            {
                ShowAlertDailog(TranslationService.Instance.GetByKey("pestpartner.noDataFound"));
            }
        }

        /// <summary>
        /// Dismisses first, then maps the clicked position to its level and stores the level's id
        /// on the report.
        /// </summary>
        private void InfestationSeleceted(object obj, AdapterView.ItemClickEventArgs eventArgs)
        {
            dialog.Dismiss();
            InfestationLevel level = infestationLevels[eventArgs.Position];
            selectInfestation.Text = level.Name;
            treatmentReport.InfestationLevelId = level.Id;
        }

        /// <summary>
        /// Same mapping for methods: the position indexes applicationMetdhods and the id goes into
        /// ApplicationMethodId.
        /// </summary>
        private void ApplicationMethodSelected(object obj, AdapterView.ItemClickEventArgs eventArgs)
        {
            dialog.Dismiss();
            ApplicationMetdhod applicationMetdhod = applicationMetdhods[eventArgs.Position];
            selectMethod.Text = applicationMetdhod.Name;
            treatmentReport.ApplicationMethodId = applicationMetdhod.Id;
        }

        // dialogtype 2
        private void PestSelected(object obj, AdapterView.ItemClickEventArgs eventArgs)
        {
            // Stores the pest id, then fetches the pest again by id to get its product list.
            dialog.Dismiss();
            Pest pestModel = pests[eventArgs.Position];
            selectPest.Text = pestModel.Name;
            selectedPestId = pestModel.Id;
            pestProducts = MasterService.Instance.GetPestById(pestModel.Id, null, null).Products;
            // A pest without products hides the product section and turns off the product checks
            // in validation.
            if (pestProducts.Count == 0)
            {
                pestProductsLL.Visibility = ViewStates.Gone;
                isProductsAvailable = false;
                treatmentProducts.Clear();
            }
            else
            {
                // A new pest replaces the product options, so earlier choices are dropped. When
                // the new pest has no products the list is cleared as well.
                treatmentProducts.Clear();
                SetPestProducts();
            }
        }

        /// <summary>
        /// Rebuilds the product rows from pestProducts. Each row is tagged with its index, and any
        /// product already in treatmentProducts is shown as selected with its saved quantity.
        /// </summary>
        private void SetPestProducts()
        {
            isProductsAvailable = true;
            pestProductsLL.Visibility = ViewStates.Visible;
            // Clearing the old rows keeps child indexes equal to product indexes, which the
            // GetChildAt lookups below and in ProductCheckBoxClick rely on.
            productOptionsLL.RemoveAllViews();
            // With more than 4 products, the scroll area is capped at a height of 500 (pixels, as
            // LayoutParams heights are). For example, 6 products scroll inside that height, while
            // 3 keep the current parameters.
            if (pestProducts.Count > 4)
            {
                LinearLayout.LayoutParams param = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent)
                {
                    Height = 500
                };
                productsNestedScrollView.LayoutParameters = param;
            }

            productOptionsLL = FindViewById<LinearLayout>(Resource.Id.productOptionsLL);
            for (int productIndex = 0; productIndex < pestProducts.Count; productIndex++)
            {
                var product = pestProducts[productIndex];
                var productView = LayoutInflater.Inflate(Resource.Layout.layout_product, null);
                var productOption = productView.FindViewById<TextView>(Resource.Id.productTV);
                productOption.Tag = productIndex;
                productOption.Text = product.Name;
                productOption.Click += ProductCheckBoxClick;
                productOptionsLL.AddView(productView);

                // Matches on ProductId to find a saved entry for this product, if there is one.
                var result = treatmentProducts.Where(x => x.ProductId == product.Id).ToList().FirstOrDefault();
                EditText quantityEt = productOptionsLL.GetChildAt(productIndex).FindViewById<EditText>(Resource.Id.quantityET);
                quantityEt.Hint = TranslationService.Instance.GetByKey("treatmentReport.quantity");
                // Only saved products get a quantity handler here. It writes non-empty text back
                // to the saved entry, so clearing the field leaves the last non-empty quantity in
                // place.
                if (result != null)
                {
                    productOption.Selected = true;
                    productOption.Enabled = true;
                    quantityEt.Enabled = true;
                    quantityEt.Text = result.Quantity;
                    quantityEt.AfterTextChanged += (sender1, e1) =>
                    {
                        if (!string.IsNullOrEmpty(quantityEt.Text))
                        {
                            result.Quantity = quantityEt.Text;
                        }
                    };
                }
            }
        }

        /// <summary>
        /// Toggles the row's selected state; the Tag set in SetPestProducts gives the index into
        /// pestProducts and the row position.
        /// </summary>
        private void ProductCheckBoxClick(object sender, EventArgs e)
        {
            TextView productOption = (TextView)sender;
            productOption.Selected = !productOption.Selected;
            int position = (int)productOption.Tag;
            var product = pestProducts[position];
            EditText quantityEt = productOptionsLL.GetChildAt(position).FindViewById<EditText>(Resource.Id.quantityET);

            if (productOption.Selected)
            {
                // The new entry starts without a quantity, so validation rejects it until the
                // field gets text.
                TreatmentProduct treatmentProduct = new TreatmentProduct();
                treatmentProduct.ProductId = product.Id;
                quantityEt.Enabled = true;
                quantityEt.SetHintTextColor(Resources.GetColor(Resource.Color.black));
                // Only non-empty text is stored; the handler captures this particular entry.
                quantityEt.AfterTextChanged += (sender1, e1) =>
                {
                    if (!string.IsNullOrEmpty(quantityEt.Text))
                    {
                        treatmentProduct.Quantity = quantityEt.Text;
                    }
                };
                treatmentProducts.Add(treatmentProduct);
            }
            else
            {
                // Deselecting clears and disables the quantity field and drops every entry with
                // this ProductId, which builds a new list.
                quantityEt.Text = "";
                quantityEt.Enabled = false;
                quantityEt.SetHintTextColor(Resources.GetColor(Resource.Color.gray_4));
                treatmentProducts = treatmentProducts.Where(x => x.ProductId != product.Id).ToList();
            }
        }

        /// <summary>
        /// Records which button was used before validating, because OnClick reads the flag after
        /// the alert.
        /// </summary>
        private void SaveButtonClick(object sender, EventArgs e)
        {
            isSaveAndSend = false;
            ValidateFieldsAndSignUp();
        }

        /// <summary>
        /// Each required field shows or hides its error label through GetVisibilityStatus, which
        /// also clears validData on failure, so all errors appear at once rather than stopping at
        /// the first one.
        /// </summary>
        private void ValidateFieldsAndSignUp()
        {
            validData = true;
            nameError.Visibility = GetVisibilityStatus(TextUtils.IsEmpty(nameEt.Text));
            addressError.Visibility = GetVisibilityStatus(TextUtils.IsEmpty(addressEt.Text));
            dateError.Visibility = GetVisibilityStatus(!dateSelected);
            // Infestation and method are required only when their master lists have entries. The
            // ?? 0 makes a null id and a zero id both count as unselected.
            if (infestationLevels != null && infestationLevels.Count > 0)
            {
                infestationError.Visibility = GetVisibilityStatus((treatmentReport.InfestationLevelId ?? 0) == 0);
            }
            pestError.Visibility = GetVisibilityStatus(selectedPestId == 0);
            if (applicationMetdhods != null && applicationMetdhods.Count > 0)
            {
                methodError.Visibility = GetVisibilityStatus((treatmentReport.ApplicationMethodId ?? 0) == 0);
            }

            // When the pest has products, the pest error label is reused for product errors. For
            // example, two selected products where one quantity is empty set validData to false
            // and show "enterQuantityForProduct". No selection at all shows "selectProducts".
            if (selectedPestId != 0 && isProductsAvailable)
            {
                pestError.Visibility = GetVisibilityStatus(treatmentProducts.Count == 0);
                pestError.Text = TranslationService.Instance.GetByKey("treatmentReport.selectProducts");
                if (treatmentProducts.Count > 0)
                {
                    foreach (var item in treatmentProducts)
                    {
                        if (TextUtils.IsEmpty(item.Quantity))
                        {
                            validData = false;
                            pestError.Visibility = ViewStates.Visible;
                            pestError.Text = TranslationService.Instance.GetByKey("treatmentReport.enterQuantityForProduct");
                            break;
                        }
                    }
                }
            }

            // Field values are copied into the report only after every check passes. SaveTreatment
            // returns the unique id, which OnClick later passes to the web view.
            if(validData)
            {
                treatmentReport.CustomerName = nameEt.Text;
                treatmentReport.Address = addressEt.Text;
                treatmentReport.Property = propertyEt.Text;
                treatmentReport.TreatmentProducts = treatmentProducts;
                treatmentReport.LabourHours = labourHrEt.Text;
                treatmentReport.TargetPestId = selectedPestId;
                treatmentReport.IsSaved = true;
                treatmentReport.UniqueId = TreatmentService.Instance.SaveTreatment(treatmentReport, false);
				// The sync runs on a background task while the alert is shown at once. Passing
				// this activity as the IClickCallback leads to OnClick.
				Task task = new Task(() => SyncDataToServer());
                task.Start();
                ShowAlertDailog(TranslationService.Instance.GetByKey("alert.findYourReports"), this);
            }
        }

        /// <summary>
        /// Starts TreatmentService.SyncTreatments and keeps its task in a local variable without
        /// waiting for the result.
        /// </summary>
        async private void SyncDataToServer()
        {
            Task<bool> task = TreatmentService.Instance.SyncTreatments();
        }

        /// <summary>
        /// Same validation as Save, but the flag makes OnClick open the web view afterwards.
        /// </summary>
        private void SaveAndSendButtonClick(object sender, EventArgs e)
        {
            isSaveAndSend = true;
            ValidateFieldsAndSignUp();
        }

        /// <summary>
        /// Read only by OnClick to decide whether the report web view opens after saving.
        /// </summary>
        private bool isSaveAndSend = false;

        /// <summary>
        /// Maps a failed check to a visible error label. As a side effect, any true input also sets
        /// validData to false; for example, an empty name gives Visible and marks the data as
        /// invalid.
        /// </summary>
        private ViewStates GetVisibilityStatus(bool state)
        {
            if (state)
            {
                validData = false;
                return ViewStates.Visible;
            }
            return ViewStates.Gone;
        }

        /// <summary>
        /// Runs after the post-save alert. In edit mode it reports Result.Ok to the caller; for
        /// save and send it opens TreatmentReportWebViewActivity with the saved id; in all cases it
        /// finishes this screen.
        /// </summary>
        public void OnClick()
        {
            if (Intent.HasExtra("unique_id"))
            {
                SetResult(Result.Ok);
            }
            if (isSaveAndSend)
            {
                global::Android.Content.Intent intent = new global::Android.Content.Intent(this, typeof(TreatmentReportWebViewActivity));
                intent.PutExtra("unique_id", treatmentReport.UniqueId);
                StartActivity(intent);
            }
            
            Finish();
        }
    }
}
