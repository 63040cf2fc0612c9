/*
 * Runs a mixing calculator screen. The user picks a tank size, an application rate and a perimeter
 * area, and also a product when the screen is opened from home. The screen then shows the mix
 * result from MixingApplicationService with its unit. OnCreate reads the launch extras and labels
 * the views, then SetSpinners loads the tank sizes and product list and calls
 * LoadProductFromDataBase. That method fetches videos, rates and square-feet options for
 * currentProductId and binds the three value spinners. Each selection handler writes into the
 * shared fields (tankValue, applicationRateValue, squareFeetValue, currentProductId) and
 * recomputes; tank and rate changes also rebuild the perimeter list, because its options depend on
 * both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Google.Android.Material.BottomNavigation;
using Xamarin.Essentials;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using TankSize = Norritor.PPM.Mobile.Shared.Models.TankSize;

namespace Norritor.PPM.Mobile.Android.Activities
{
    /// <summary>
    /// Portrait only; AdjustPan pans the window instead of resizing it when the soft keyboard
    /// opens.
    /// </summary>
    [Activity(Label = "ActivityMixingCalculator", WindowSoftInputMode = SoftInput.AdjustPan, ScreenOrientation = ScreenOrientation.Portrait)]
    public class ActivityMixingCalculator : BaseActivity, IClickCallback
    {
        /// <summary>
        /// Holds the product picker, which is shown only when IsFromHome is true.
        /// </summary>
        private LinearLayout mSelectProductsLayout;
        private Spinner mProductSpinner;
        private ArrayAdapter<string> mProductAdapter;

        private Spinner mTankValueSpinner;
        private ArrayAdapter<string> mTankValueAdapter;

        private Spinner mApplicationRatesSpinner;
        private ArrayAdapter<string> mApplicationRatesAdapter;

        private Spinner mPerimeterValuesSpinner;
        private ArrayAdapter<string> mPerimeterValuesAdapter;

        private TextView mMixingValueTextView;
        private Button mMixingVideosButton;

        private List<string> applicationRates;
        private List<string> squareFeet;
        /// <summary>
        /// Tank size keys in the order GetTankSizes returns them; tank spinner positions index
        /// straight into this list, since the labels are built from it in the same order.
        /// </summary>
        private List<decimal> tankSizes = new List<decimal>();
        private List<string> productsStringList = new List<string>();
        private List<Product> mixingProductsList;
        /// <summary>
        /// Full tank size records, searched by key to get the size passed to the service calls.
        /// </summary>
        private List<TankSize> TankSizes;
        /// <summary>
        /// Starts empty so the video button's count check has a list before the first load.
        /// </summary>
        private List<Video> mixingVideos = new List<Video>();

        /// <summary>
        /// -1 is the default of the ProductId extra and means no product was passed, so SetSpinners
        /// picks the first mixing product.
        /// </summary>
        int currentProductId;
        /// <summary>
        /// Starts at 1, so the first rate and square-feet lookups use a tank size of 1 until the
        /// tank spinner reports a selection.
        /// </summary>
        decimal tankValue = decimal.One;
        string squareFeetValue = string.Empty;
        string applicationRateValue = string.Empty;
        string mixingRate = string.Empty;
        bool IsFromHome;
        BottomNavigationView bottomNavigation;
        string ScreenName = "Mixing Calculator Screen (NA)";
        /// <summary>
        /// InintViews has to run before SetSpinners, because LoadProductFromDataBase sets the video
        /// button's visibility through mMixingVideosButton.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_mixing_layout);
            InitToolbar();
            SetTitle(TranslationService.Instance.GetByKey("mixingCalculator.navigationTitle"));
            bottomNavigation = FindViewById<BottomNavigationView>(Resource.Id.navigation);
            SetBottomNavigation(bottomNavigation, AppConstants.MenuItemEnum.Calculator);
            mSelectProductsLayout = (LinearLayout)FindViewById(Resource.Id.mixingCalculationProductsLayout);
            InintViews();
            // The extras decide whether the product picker appears and which product loads;
            // without an Intent both keep their field defaults.
            if (Intent != null)
            {
                IsFromHome = Intent.GetBooleanExtra("isFromHome", false);
                currentProductId = Intent.GetIntExtra("ProductId", -1);
            }

            mSelectProductsLayout.Visibility = IsFromHome ? ViewStates.Visible : ViewStates.Gone;
            SetSpinners();
            mMixingVideosButton.Click += MixingVideosClick;
            SetScreenNameAnalytics(this, ScreenName);
        }

        /// <summary>
        /// IClickCallback handler that opens HomeActivity with ClearTop, so an existing home
        /// instance in the back stack comes forward and the activities above it are finished.
        /// </summary>
        public void OnClick()
        {
            Intent intent = new Intent(this, typeof(HomeActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
        }

        /// <summary>
        /// Fills the static labels from TranslationService; the result title and rate description
        /// set here are later overwritten with a unit prefix by CalculateAndUpdateMixingRate.
        /// </summary>
        private void InintViews()
        {
            mMixingVideosButton = (Button)FindViewById(Resource.Id.mixingCalculationVideosButton);
            mMixingVideosButton.Text = TranslationService.Instance.GetByKey("mixingCalculator.WatchVideos");
            mMixingValueTextView = FindViewById<TextView>(Resource.Id.tvMixingValue);
            FindViewById<TextView>(Resource.Id.tvMixingSelectProduct).Text = TranslationService.Instance.GetByKey("mixingCalculator.selectProduct");
            FindViewById<TextView>(Resource.Id.tvMixingTankValue).Text = TranslationService.Instance.GetByKey("mixingCalculator.tankSize");
            FindViewById<TextView>(Resource.Id.tvMixingTankValueDescriptor).Text = TranslationService.Instance.GetByKey("mixingCalculator.tankSizeDescription");
            FindViewById<TextView>(Resource.Id.tvMixingVolumes).Text = TranslationService.Instance.GetByKey("mixingCalculator.applicationRate");
            FindViewById<TextView>(Resource.Id.tvMixingVolumesDescription).Text = TranslationService.Instance.GetByKey("mixingCalculator.ApplicationRateDescription");
            FindViewById<TextView>(Resource.Id.tvMixingArea).Text = TranslationService.Instance.GetByKey("mixingCalculator.PerimeterApplicationVolume");
            FindViewById<TextView>(Resource.Id.tvMixingAreaDescriptor).Text = TranslationService.Instance.GetByKey("mixingCalculator.PerimeterApplicationVolumeDescription");
            FindViewById<TextView>(Resource.Id.tvMixingResultTitle).Text = TranslationService.Instance.GetByKey("mixingCalculator.ResultTitle");

        }

        /// <summary>
        /// Opens the video list for the current product, flagged as coming from the calculator, or
        /// shows an alert when the last load found no videos.
        /// </summary>
        private void MixingVideosClick(object obj, EventArgs args)
        {
            if (mixingVideos.Count != 0)
            {
                Intent intent = new Intent(this, typeof(PestPartnersVideoActivity));
                intent.PutExtra("isFromMixingCalculation", true);
                intent.PutExtra("ProductId", currentProductId);
                StartActivity(intent);
            }
            else
            {
                ShowAlertDailog(TranslationService.Instance.GetByKey("videos.noVideosFound"));
            }
        }

        /// <summary>
        /// Runs once from OnCreate, after the extras have set IsFromHome and currentProductId.
        /// </summary>
        private void SetSpinners()
        {
            TankSizes = MasterService.Instance.GetTankSizes();
            foreach (var item in TankSizes)
            {
                tankSizes.Add(item.Key);
            }

            // The product list is loaded only when no product was passed, and its first product
            // becomes the default.
            if (currentProductId == -1)
            {
                var products = MixingApplicationService.Instance.GetMixingApplicationProducts();

                mixingProductsList = products.ToList();

                foreach (var item in mixingProductsList)
                {
                    productsStringList.Add(item.Name);
                }
                currentProductId = mixingProductsList[0].Id;
            }
            // The picker is bound to productsStringList, whose positions match mixingProductsList;
            // OnProductSelected relies on that match.
            if (IsFromHome)
            {
                mProductSpinner = FindViewById<Spinner>(Resource.Id.mixingCalculationHomeProductsSpinner);
                mProductAdapter = new ArrayAdapter<string>(this, Resource.Layout.item_spinner, productsStringList);
                mProductAdapter.SetDropDownViewResource(Resource.Layout.item_spinner);
                mProductSpinner.Adapter = mProductAdapter;
                mProductSpinner.ItemSelected += OnProductSelected;
            }

            // Any exception during the first load leaves the screen through OnBackPressed.
            try
            {
                LoadProductFromDataBase();
            }
            catch (Exception ex)
            {
                OnBackPressed();
            }

        }

        /// <summary>
        /// Reloads everything that depends on currentProductId and rebinds all three value
        /// spinners; it runs at start and again on each product change.
        /// </summary>
        private void LoadProductFromDataBase()
        {
            var tankSizesString = new List<string>();

            mixingVideos = VideosService.Instance.GetVideosByProductId(currentProductId);

            if (mixingVideos.Count != 0)
            {
                mMixingVideosButton.Visibility = ViewStates.Visible;
            }
            else
            {
                mMixingVideosButton.Visibility = ViewStates.Gone;
            }
            // Labels are rebuilt from tankSizes on each call, so a key of 5 shows as "5 Gallon".
            foreach (var item in tankSizes)
            {
                tankSizesString.Add(item + " Gallon");
            }
            // When a listed size has the key tankValue, the lookup passes tankValue itself. The
            // first rate becomes the default and feeds the square-feet query, since the area
            // options depend on product, rate and tank.
            applicationRates = MixingApplicationService.Instance.GetApplicationRatesByProductId(currentProductId, TankSizes.FirstOrDefault(i => i.Key == tankValue).Key);
            applicationRateValue = applicationRates.First();
            squareFeet = MixingApplicationService.Instance.GetSquareFeetsByProductIdAndRate(currentProductId, applicationRates.First(), TankSizes.FirstOrDefault(i => i.Key == tankValue).Key);
            squareFeetValue = squareFeet.First();


            // New adapters replace the old ones, so each spinner starts again at position 0; for
            // rates and areas this matches the defaults just taken from the first list entries.
            mTankValueSpinner = FindViewById<Spinner>(Resource.Id.mixingCalculationTankValueSpinner);
            mTankValueAdapter = new ArrayAdapter<string>(this, Resource.Layout.item_spinner, tankSizesString);
            mTankValueAdapter.SetDropDownViewResource(Resource.Layout.item_spinner);
            mTankValueSpinner.Adapter = mTankValueAdapter;
            mTankValueSpinner.ItemSelected += OnTankValueSelected;

            mApplicationRatesSpinner = FindViewById<Spinner>(Resource.Id.mixingCalculationApplicationRatesSpinner);
            mApplicationRatesAdapter = new ArrayAdapter<string>(this, Resource.Layout.item_spinner, applicationRates);
            mApplicationRatesAdapter.SetDropDownViewResource(Resource.Layout.item_spinner);
            mApplicationRatesSpinner.Adapter = mApplicationRatesAdapter;
            mApplicationRatesSpinner.ItemSelected += OnApplicationRateSelected;

            mPerimeterValuesSpinner = FindViewById<Spinner>(Resource.Id.mixingCalculationPerimeterValuesSpinner);
            mPerimeterValuesAdapter = new ArrayAdapter<string>(this, Resource.Layout.item_spinner, squareFeet);
            mPerimeterValuesAdapter.SetDropDownViewResource(Resource.Layout.item_spinner);
            mPerimeterValuesSpinner.Adapter = mPerimeterValuesAdapter;
            mPerimeterValuesSpinner.ItemSelected += OnSquareFeetSelected;
        }

        /// <summary>
        /// The position indexes mixingProductsList directly, which works because the adapter was
        /// built from that list's names in the same order.
        /// </summary>
        private void OnProductSelected(object obj, AdapterView.ItemSelectedEventArgs eventArgs)
        {
            var selectedProductName = eventArgs.Parent.GetItemAtPosition(eventArgs.Position).ToString();
            currentProductId = mixingProductsList[eventArgs.Position].Id;
            LoadProductFromDataBase();
        }

        /// <summary>
        /// Calculates with the current square-feet value first, then rebuilds the perimeter list
        /// for the new tank size.
        /// </summary>
        private void OnTankValueSelected(object obj, AdapterView.ItemSelectedEventArgs eventArgs)
        {
            var selectedTankValue = eventArgs.Parent.GetItemAtPosition(eventArgs.Position).ToString();
            tankValue = tankSizes[eventArgs.Position];
            CalculateAndUpdateMixingRate();
            SetPerimeterOnTankSelected();
        }

        /// <summary>
        /// Reads from squareFeet, which SetPerimeterOnTankSelected replaces together with the
        /// adapter, so positions stay aligned with the shown items.
        /// </summary>
        private void OnSquareFeetSelected(object obj, AdapterView.ItemSelectedEventArgs eventArgs)
        {
            var selectedSquareFeet = eventArgs.Parent.GetItemAtPosition(eventArgs.Position).ToString();
            squareFeetValue = squareFeet[eventArgs.Position];
            CalculateAndUpdateMixingRate();
        }

        /// <summary>
        /// A new rate changes which square-feet options apply, so the perimeter list is rebuilt
        /// after the result is updated.
        /// </summary>
        private void OnApplicationRateSelected(object obj, AdapterView.ItemSelectedEventArgs eventArgs)
        {
            var selectedApplicationRate = eventArgs.Parent.GetItemAtPosition(eventArgs.Position).ToString();
            applicationRateValue = applicationRates[eventArgs.Position];
            CalculateAndUpdateMixingRate();
            SetPerimeterOnTankSelected();
        }
        /// <summary>
        /// Asks the service for the result string from the four shared selections and shows it as
        /// returned. Both labels are rebuilt from their translation keys on each call, so the unit
        /// prefix replaces the previous one rather than stacking.
        /// </summary>
        private void CalculateAndUpdateMixingRate()
        {
            this.mixingRate = MixingApplicationService.Instance.GetResultByTankSizeWithRateAndSquareFeet(tankValue, applicationRateValue, squareFeetValue, currentProductId);
            var unitsText = MixingApplicationService.Instance.GetUnitForProduct(currentProductId);
            FindViewById<TextView>(Resource.Id.tvMixingResultTitle).Text = unitsText +TranslationService.Instance.GetByKey("mixingCalculator.ResultTitle");
            FindViewById<TextView>(Resource.Id.tvMixingVolumesDescription).Text = unitsText + TranslationService.Instance.GetByKey("mixingCalculator.ApplicationRateDescription");
            this.mMixingValueTextView.Text = this.mixingRate;
        }

        private void SetPerimeterOnTankSelected()
        {
            // The perimeter list is requested with the chosen application rate,
            // applicationRateValue. The list is rebuilt and the adapter replaced, so the spinner
            // falls back to position 0 and raises its own selection event, which resets
            // squareFeetValue.
            squareFeet = MixingApplicationService.Instance.GetSquareFeetsByProductIdAndRate(currentProductId, applicationRateValue, TankSizes.FirstOrDefault(i => i.Key == tankValue).Key);
            // Only the adapter is replaced; the ItemSelected handler attached in
            // LoadProductFromDataBase stays on the spinner.
            mPerimeterValuesAdapter = new ArrayAdapter<string>(this, Resource.Layout.item_spinner, squareFeet);
            mPerimeterValuesSpinner.Adapter = mPerimeterValuesAdapter;
        }
    }
}
