/*
 * Shows one product as a tabbed pager: an overview tab, plus a label-information tab when the
 * product is stored locally. OnCreate sets up the toolbar, bottom navigation and views. SetData
 * then reads the launching intent (notification type, product Id, and the sync, notification-list
 * and deeplink flags) into fields, and SetViewPagerAdapter uses those fields to build the
 * fragments. Locally stored products are loaded directly through SetLabelInfoFragment; other
 * products are fetched on demand off the UI thread and get only the overview. OnNewIntent rebuilds
 * the pager for a new intent, and OnBackPressed uses the same flags to decide where to go.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using Firebase.Analytics;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.Tabs;
using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Android.Fragments;
using Norritor.PPM.Mobile.Android.Model;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Norritor.PPM.Mobile.Android.Activities
{
    [Activity(Label = "ProductDescriptionActivity", Theme = "@style/SecondaryTheme", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class ProductDescriptionActivity : BaseActivity, IClickCallback
    {
        private ViewPager mViewPager;
        private TabLayout mTabLayout;

        /// <summary>
        /// Read from the intent only for product notifications; when it is true, SetData forces
        /// IsProductSynced to false, so the product is fetched on demand.
        /// </summary>
        bool IsFromDeeplink = false;
        /// <summary>
        /// True when opened from the notification list. In that case the product Id comes from the
        /// parsed Id extra rather than the ProductId extra, and pressing back also finishes the
        /// screen.
        /// </summary>
        bool IsFromNotifList = false;
        public Product Product;
        /// <summary>
        /// Filled only when the intent is a product notification: it is parsed from the string
        /// extra named Id, or it is -1 when that key is absent.
        /// </summary>
        private int mProductId;
        /// <summary>
        /// Defaults to true, which means the product is looked up locally and the label-information
        /// tab is shown; false switches to the on-demand path with the overview tab only.
        /// </summary>
        bool IsProductSynced = true;
        private ViewPagerAdapter mViewPagerAdapter;
        OverViewFragment mOverViewFragment;
        LabelInfoRecyclerFragment mLabelInfoFragment;
        BottomNavigationView bottomNavigation;

        /// <summary>
        /// These attribute lists start empty and are reached only through the public properties
        /// below. The key benefit and key feature lists are read by GetKeyBenifitsList and
        /// GetKeyFeaturesList.
        /// </summary>
        private List<ProductAttributes> productAttributes = new List<ProductAttributes>();
        private List<ProductAttributes> labelDescription = new List<ProductAttributes>();
        private List<ProductAttributes> labelApprovedStates = new List<ProductAttributes>();
        private List<ProductAttributes> labelApprovedMarkets = new List<ProductAttributes>();
        private List<ProductAttributes> labelActiveIngredients = new List<ProductAttributes>();
        private List<ProductAttributes> labelHRAC = new List<ProductAttributes>();
        private List<ProductAttributes> labelEPA = new List<ProductAttributes>();
        private List<ProductAttributes> labelSection3Labels = new List<ProductAttributes>();
        private List<ProductAttributes> labelSection2eeLabels = new List<ProductAttributes>();
        private List<ProductAttributes> labelLabeledPests = new List<ProductAttributes>();
        private List<ProductAttributes> labelWorkSafety = new List<ProductAttributes>();
        private List<ProductAttributes> labelCurrentLabel = new List<ProductAttributes>();
        private List<ProductAttributes> labelSDS = new List<ProductAttributes>();
        private List<ProductAttributes> labelPreviousLabel = new List<ProductAttributes>();
        private List<ProductAttributes> productKeyFeatures = new List<ProductAttributes>();
        private List<ProductAttributes> productKeyBenefits = new List<ProductAttributes>();
        private string ScreenName = "Product Description Screen";
        /// <summary>
        /// Log tag used when each intent extra is written to the log in SetData.
        /// </summary>
        private static readonly string TAG = "ProductDescriptionActivity";

        /// <summary>
        /// Order matters: InitViews must find the pager and tab views, and SetData must fill the
        /// product Id and flags, before SetViewPagerAdapter reads them.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ProductDescriptionActivity);
            //Initialize Toolbar
            InitToolbar();

            // This activity is passed in as the IClickCallback, whose OnClick below opens the home
            // screen.
            SetRightIconEnabled(Resource.Drawable.filter_icon_blue, this);
            // Set Bottom Tab bar list
            bottomNavigation = FindViewById<BottomNavigationView>(Resource.Id.navigation);
            SetBottomNavigation(bottomNavigation, AppConstants.MenuItemEnum.Products);

            SetScreenNameAnalytics(this, ScreenName);
            //Setup Views
            InitViews();

            //Find bundle data and set data
            SetData();

            //Seting up viewpager Adapter to render views to respective position
            SetViewPagerAdapter();
        }
        /// <summary>
        /// Setting intent data to global variables and bunlde data
        /// </summary>
        private void SetData()
        {
            if (this.Intent != null)
            {
                // -1 marks an intent that carries no notification type, so none of the
                // notification extras below are read.
                var notifId = this.Intent.GetIntExtra("NotificationTypeId", -1);
                Log.Debug("NotificationType", "Value: " + notifId);



                // Only product notifications have their Id and flags read. For any other intent
                // the fields keep their defaults: synced, not from the list and not from a
                // deeplink.
                if (notifId == (int)AppConstants.NotificationTypeId.Product)
                {
                    var listId = "-1";
                    // Every extra is logged, and the one named Id is read as a string; for
                    // example, Id "42" gives mProductId 42. The parse repeats on each pass, so
                    // after the loop mProductId holds the Id value if that key was seen, or -1 if
                    // it was not.
                    foreach (var key in this.Intent.Extras.KeySet())
                    {
                        if (key != null)
                        {
                            if (key == "Id")
                            {
                                listId = this.Intent.Extras.GetString(key);
                            }
                            var value = this.Intent.Extras.GetString(key);
                            Log.Debug(TAG, "Key: {0} Value: {1}", key, value);
                        }
                        mProductId = int.Parse(listId);
                    }
                    // Missing extras default to synced, not from the notification list and not
                    // from a deeplink.
                    IsProductSynced = this.Intent.GetBooleanExtra("is_product_synced", true);
                    IsFromNotifList = this.Intent.GetBooleanExtra("is_notification_list",false);
                    IsFromDeeplink = this.Intent.GetBooleanExtra("is_from_deeplink", false);
                }
            }

            // A deeplinked product is always treated as not stored locally, so SetViewPagerAdapter
            // takes the on-demand fetch path.
            if (IsFromDeeplink == true)
            {
                IsProductSynced = false;
            }
            // The preference flag makes the banner-notification analytics event fire once. It is
            // logged here and then cleared, so later openings do not log it again until the flag
            // is set back to true.
            var isBannerNotification = SharedPreferenceUtils.ReadBoolean(ApplicationContext, "isBannerNotification");
            if (this.Intent != null && isBannerNotification == true)
            {
                var parameters = new Bundle();
                parameters.PutString("screen_name", ScreenName);

                FirebaseAnalytics mFirebaseAnalytics = FirebaseAnalytics.GetInstance(this);
                mFirebaseAnalytics.LogEvent("UserBannerNotification_Android",parameters);
                SharedPreferenceUtils.WriteBoolean(ApplicationContext, "isBannerNotification", false);
            }
        }

        private void InitViews()
        {
            mViewPager = FindViewById<ViewPager>(Resource.Id.ViewPager);
            mTabLayout = FindViewById<TabLayout>(Resource.Id.TabLayout);
        }

        /// <summary>
        /// function call from onclick of local notification
        /// </summary>
        /// <param name="intent"></param>
        protected override void OnNewIntent(Intent intent)
        {
            // Replacing Intent means that later reads in SetLabelInfoFragment and in the bookmark
            // check see the new extras rather than the launching ones.
            base.OnNewIntent(intent);
            Intent = intent;

            // A missing ProductId extra falls back to 0, and the title is updated only when a
            // product is found.
            Product = ProductService.Instance.GetById(intent.GetIntExtra("ProductId", 0));
            if (Product != null)
            {
                SetTitle(Product.Name);
            }
            // Rebuilds the pager with the flags that SetData set earlier, because the flags are
            // not read again from the new intent.
            SetViewPagerAdapter();
        }

        /// <summary>
        /// setting up ui tab names
        /// </summary>
        private async void SetViewPagerAdapter()
        {
            // A new overview fragment is made on every call, including calls from OnNewIntent.
            // Because the method is async void, the caller continues at the first await, and the
            // tabs appear only once the on-demand fetch completes.
            mOverViewFragment = new OverViewFragment();
            Product OverViewProduct = new Product();

            // Products that are not stored locally are fetched on demand, off the UI thread, and get
            // only the overview tab; this needs a network connection.
            if (IsProductSynced == false || IsFromDeeplink == true)
            {
                RunOnUiThread(() => ShowProgress());
                // Without a network the progress indicator is hidden, OnNoInternet runs, and the
                // screen stops here with no tabs.
                if (!IsNetworkAvailable(this))
                {
                    HideProgress();
                    this.OnNoInternet();
                    return;
                }

                // The lookup runs on a worker thread; after the await, the fragment fields are set
                // and the progress is hidden. A null result leaves the screen without tabs,
                // because the block below is skipped.
                OverViewProduct = await Task.Run(() => ProductService.Instance.GetOnDemandProduct(mProductId));
                mOverViewFragment.Product = OverViewProduct;
                mOverViewFragment.IsProductSynced = IsProductSynced;
                RunOnUiThread(() => HideProgress());
            }
            else
            {
                 // On the local path, this step also builds the label-information fragment, which
                 // the adapter adds below because IsProductSynced is true here.
                 OverViewProduct = SetLabelInfoFragment(OverViewProduct);
            }

            // Nothing is built when no product was found, whether locally or on demand.
            if (OverViewProduct != null)
            {
                SetTitle(OverViewProduct.Name);
                // Any exception while building the pager is only logged, which leaves the screen
                // without tabs instead of closing it.
                try
                {
                    mOverViewFragment.KeyBenefitsList = OverViewProduct.KeyBenefitsItems;
                    mOverViewFragment.KeyFeaturesList = OverViewProduct.KeyFeatureItems;

                    mViewPagerAdapter = new ViewPagerAdapter(SupportFragmentManager);

                    mViewPagerAdapter.AddFragment(mOverViewFragment, "OverView");

                    // The label tab is added only for locally stored products; on the on-demand
                    // path, mLabelInfoFragment is never created.
                    if (IsProductSynced == true)
                    {
                        mViewPagerAdapter.AddFragment(mLabelInfoFragment, "LabelInfoFragment");
                    }

                    mViewPager.Adapter = mViewPagerAdapter;

                    // Opening from a bookmark selects the second tab (index 1) and sets an Ok
                    // result for the caller.
                    if (this.Intent.HasExtra("isFromBookmark"))
                    {
                        mViewPager.SetCurrentItem(1, true);
                        SetResult(Result.Ok);
                    }
                    // The tabs are generated from the adapter here, so SetupTabIcons must run
                    // afterwards to find them at indexes 0 and 1.
                    mTabLayout.SetupWithViewPager(mViewPager);
                    SetupTabIcons();
                }
                catch (Exception ex)
                {
                    Log.Debug("ProductDescriptionException", "Product Exception: " + ex);
                }

            }
        }

        /// <summary>
        /// Loads the product by Id into both the overview product and Product, using two separate
        /// lookups. The Id is the parsed notification Id when the screen was opened from the
        /// notification list, and otherwise the ProductId extra (0 if it is missing). When the
        /// product and its label exist, the label's data are copied into the label fragment, and
        /// the active ingredient also goes into the overview fragment. Returns the overview
        /// product, which can be null.
        /// </summary>
        private Product SetLabelInfoFragment(Product OverViewProduct)
        {
            mLabelInfoFragment = new LabelInfoRecyclerFragment();
            mLabelInfoFragment.FromFindLabelScreen = false;
            if (IsFromNotifList) {
                OverViewProduct = ProductService.Instance.GetById(mProductId);
                Product = ProductService.Instance.GetById(mProductId);
            }
            else
            {
                OverViewProduct = ProductService.Instance.GetById(this.Intent.GetIntExtra("ProductId", 0));
                Product = ProductService.Instance.GetById(this.Intent.GetIntExtra("ProductId", 0));
            }

            mOverViewFragment.Product = OverViewProduct;
            if (Product != null)
            {
                mLabelInfoFragment.Product = Product;
                // With no label, the fragment holds only the product, and its label fields stay
                // unset.
                var label = ProductService.Instance.GetPoductLabelByProductId(Product.Id);
                if (label != null)
                {
                    List<ProductSpecialLabel> productSpecialLabels = ProductService.Instance.GetProductSpecialLabelsByProductID(Product.Id);
                    mLabelInfoFragment.ProductSpecialLabelsList = productSpecialLabels;
                    mLabelInfoFragment.ProductLabel = label;
                    mLabelInfoFragment.LabelDescription = label.Description;
                    // The approved states are looked up by label Id, while every other field here
                    // is read straight from the label.
                    mLabelInfoFragment.ApprovedStatesList = ProductService.Instance.GetApprovedStateNames(label.Id);
                    mLabelInfoFragment.ApprovedMarketsList = label.ApprovedMarkets;
                    mLabelInfoFragment.LabelPestsList = label.Pests;
                    mLabelInfoFragment.AdditionalDocuments = label.AdditionalDocuments;
                    // The current EPA PDF name and EPA1 both take label.EPA, while the safety and
                    // previous PDF names are set to empty strings.
                    mLabelInfoFragment.CurrentEpaPdfName = label.EPA;
                    mLabelInfoFragment.SafetyLabelPdfName = "";
                    mLabelInfoFragment.PreviousEpsPdfName = "";
                    mLabelInfoFragment.EPA1 = label.EPA;
                    mLabelInfoFragment.ActiveIntegrents = label.ActiveIngredient;
                    mLabelInfoFragment.HRAC_FRAC_IRAC_Classification1 = label.Classification;

                    mOverViewFragment.ActiveIngredient = label.ActiveIngredient;
                }
            }

            return OverViewProduct;
        }


        private void SetupTabIcons()
        {
            // Tab 0 exists whenever the pager was built. Tab 1 gets its text under the same
            // condition that added the label tab, because a deeplink already forces
            // IsProductSynced to false.
            mTabLayout.GetTabAt(0).SetText(TranslationService.Instance.GetByKey("products.overview"));
            if (IsProductSynced == true && IsFromDeeplink == false)
            {
                mTabLayout.GetTabAt(1).SetText(TranslationService.Instance.GetByKey("products.labelinformation"));
            }
            SetCustomFont();
        }

        /// <summary>
        /// Setting up custom font for text of tabs on ui
        /// </summary>
        private void SetCustomFont()
        {
            // The TabLayout's first child is the strip that holds one view per tab. Each tab's
            // TextView children get the bold font, so this must run after the tabs exist.
            ViewGroup vg = (ViewGroup)mTabLayout.GetChildAt(0);
            int tabsCount = vg.ChildCount;
            for (int j = 0; j < tabsCount; j++)
            {
                ViewGroup vgTab = (ViewGroup)vg.GetChildAt(j);
                int tabChildsCount = vgTab.ChildCount;
                for (int i = 0; i < tabChildsCount; i++)
                {
                    View tabViewChild = vgTab.GetChildAt(i);
                    if (tabViewChild is TextView)
                    {
                        ((TextView)tabViewChild).SetTypeface(Typeface.CreateFromAsset(Assets, "Fonts/NunitoSansBold.ttf"), TypefaceStyle.Normal);
                    }
                }
            }
        }

        /// <summary>
        /// These properties only read and replace the backing lists without copying them, so
        /// callers share the same list instance.
        /// </summary>
        public List<ProductAttributes> ProductAttributes
        {
            get => productAttributes;
            set => productAttributes = value;
        }

        public List<ProductAttributes> LabelDescription
        {
            get => labelDescription;
            set => labelDescription = value;
        }
        public List<ProductAttributes> LabelApprovedStates
        {
            get => labelApprovedStates;
            set => labelApprovedStates = value;
        }
        public List<ProductAttributes> LabelApprovedMarkets
        {
            get => labelApprovedMarkets;
            set => labelApprovedMarkets = value;
        }
        public List<ProductAttributes> LabelActiveIngredients
        {
            get => labelActiveIngredients;
            set => labelActiveIngredients = value;
        }
        public List<ProductAttributes> LabelHRAC
        {
            get => labelHRAC;
            set => labelHRAC = value;
        }
        public List<ProductAttributes> LabelEPA
        {
            get => labelEPA;
            set => labelEPA = value;
        }
        public List<ProductAttributes> LabelSection3Labels
        {
            get => labelSection3Labels;
            set => labelSection3Labels = value;
        }
        public List<ProductAttributes> LabelSection2eeLabels
        {
            get => labelSection2eeLabels;
            set => labelSection2eeLabels = value;
        }
        public List<ProductAttributes> LabelLabeledPests
        {
            get => labelLabeledPests;
            set => labelLabeledPests = value;
        }
        public List<ProductAttributes> LabelWorkSafety
        {
            get => labelWorkSafety;
            set => labelWorkSafety = value;
        }
        public List<ProductAttributes> LabelCurrentLabel
        {
            get => labelCurrentLabel;
            set => labelCurrentLabel = value;
        }
        public List<ProductAttributes> LabelSDS
        {
            get => labelSDS;
            set => labelSDS = value;
        }
        public List<ProductAttributes> LabelPreviousLabel
        {
            get => labelPreviousLabel;
            set => labelPreviousLabel = value;
        }



        public List<ProductAttributes> ProductKeyFeatures
        {
            get => productKeyFeatures;
            set => productKeyFeatures = value;
        }
        public List<ProductAttributes> ProductKeyBenefits
        {
            get => productKeyBenefits;
            set => productKeyBenefits = value;
        }



        /// <summary>
        /// Copies each key benefit's Value into a new list in the same order, so an empty list
        /// gives an empty result. A null list assigned through the setter makes the foreach throw.
        /// </summary>
        private List<string> GetKeyBenifitsList()
        {
            List<string> benifitsList = new List<string>();
            foreach (var item in ProductKeyBenefits)
            {
                benifitsList.Add(item.Value);
            }
            return benifitsList;
        }
        /// <summary>
        /// Does the same for key features: each Value in ProductKeyFeatures is copied in order into
        /// a new list.
        /// </summary>
        private List<string> GetKeyFeaturesList()
        {
            List<string> featuresList = new List<string>();
            foreach (var item in ProductKeyFeatures)
            {
                featuresList.Add(item.Value);
            }
            return featuresList;
        }

        /// <summary>
        /// IClickCallback handler: opens HomeActivity with ClearTop, so an existing HomeActivity in
        /// the task is brought forward and the activities above it are finished.
        /// </summary>
        public void OnClick()
        {
            var intent = new Intent(this, typeof(HomeActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
        }
        /// <summary>
        /// The default back handling runs first. A launch from the notification list then also
        /// calls Finish, and a deeplink launch opens HomeActivity so the user lands on the home
        /// screen. The Ok result is set in every case.
        /// </summary>
        public override void OnBackPressed()
        {
            base.OnBackPressed();
            if (IsFromNotifList)
            {
                Finish();
            }else if (IsFromDeeplink == true)
            {
                var intent = new Intent(this, typeof(HomeActivity));
                StartActivity(intent);
            }
            SetResult(Result.Ok);
        }
    }
}
