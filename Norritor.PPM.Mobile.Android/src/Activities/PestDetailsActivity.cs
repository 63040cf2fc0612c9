/*
 * Shows one pest's details in a tabbed pager: a product list tab, plus an assurance program tab
 * when the pest has assurance data. OnCreate first creates the views and fragments. SetData then
 * loads the pest through MasterService using the selected account type and venue filters, picks
 * the toolbar's right icon and sets the title. It hands the pest to SetAdapter, which builds the
 * pager. OnClick is the IClickCallback this activity passes to SetRightIconEnabled; it opens the
 * pest filter screen or returns home, and any Ok result that comes back runs SetData again.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Google.Android.Material.Tabs;
using Google.Android.Material.BottomNavigation;
using AndroidX.ViewPager.Widget;
using Android.Views;
using Android.Widget;
using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Android.Fragments;
using Norritor.PPM.Mobile.Android.Model;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;

namespace Norritor.PPM.Mobile.Android.Activities
{
    [Activity(Label = "PestDetailsActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class PestDetailsActivity : BaseActivity, IClickCallback
    {
        private ViewPager mViewPager;
        private TabLayout mTabLayout;
        private ViewPagerAdapter mViewPagerAdapter;
        private SQLite.SQLiteConnection database;
        private Dictionary<string, List<SecureChoiceAssuranceProtocol>> outDoorProtocolDistionary = new Dictionary<string, List<SecureChoiceAssuranceProtocol>>();
        private List<string> outdoorProtocolNameList = new List<string>();
        /// <summary>
        /// The pest loaded with the current filters; its Products feed the list tab, and OnClick
        /// replaces it with an unfiltered load.
        /// </summary>
        private Pest pest;
        /// <summary>
        /// Read once from the isFromPest extra, false when absent, and passed on to the product
        /// list fragment.
        /// </summary>
        private bool isFromPestScreen;
        private List<SecureChoiceAssuranceProduct> productsList;
        private List<StringArrayItem> introductionList;
        private List<SecureChoiceDetails> otherInformationList;
        private List<SecureChoiceAssuranceProtocol> outdoorProtocolList;
        private List<SecureChoiceAssuranceVideo> videos;
        private List<SecureChoiceDetails> secureChoices;
        private List<SecureChoiceAssuranceDocument> documentDetails;
        /// <summary>
        /// Both fragments are created once in InitViews and reused by every SetAdapter call, which
        /// only sets their data and builds a new adapter around them.
        /// </summary>
        PestProductListFragment mPestProductListFragment;
        SecureChoiceProductSolutionFragment mPestProductSolutionFragment;
        /// <summary>
        /// Null when the pest has no assurance program; SetData and SetAdapter branch on it to
        /// choose between a one-tab and a two-tab layout.
        /// </summary>
        private SecureChoiceAssurance secureChoiceAssurance;
        private BottomNavigationView bottomNavigation;
        private string ScreenName = "Pest Details Screen";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_pest_details);
            InitToolbar();
            // InitViews has to run before SetData, because SetAdapter writes into the pager, tabs
            // and fragments it creates.
            InitViews();
            // The info icon is the default; SetData may swap it for a filter icon when the
            // decision tree feature is on.
            SetRightIconEnabled(Resource.Drawable.icon_info, this);
                        
            isFromPestScreen = Intent.GetBooleanExtra("isFromPest", false);

            bottomNavigation = FindViewById<BottomNavigationView>(Resource.Id.bottom_navigation);
            SetBottomNavigation(bottomNavigation, AppConstants.MenuItemEnum.Pests);
            SetScreenNameAnalytics(this, ScreenName);
            SetData();

        }

        private void SetData()
        {
            // A missing pestId extra reads as 0.
            int pestId = Intent.GetIntExtra("pestId", 0);
            // The pest is loaded twice, with the selected filters and with none. The instance loaded
            // with none is the one whose Products decide whether filtering is offered.
            var accountTypes = FilterService.Instance.GetPestAccountTypeFilters(pestId).Where(i => i.IsSelected).ToList();
            var venues = FilterService.Instance.GetPestVenueFilters(pestId).Where(i => i.IsSelected).ToList();
            // An empty selection is passed as null rather than as an empty list, so no filtering
            // is asked for on that axis.
            pest = MasterService.Instance.GetPestById(pestId, accountTypes.Any() ? accountTypes : null, venues.Any() ? venues : null);

            secureChoiceAssurance = pest.SecureChoiceAssurance;
            Pest pestWithProduct = MasterService.Instance.GetPestById(pestId, null, null);
            // With the feature on and at least one unfiltered product, the icon is orange when
            // pest filters are applied and white otherwise; with the feature on but no products,
            // whatever icon was set before is left unchanged.
            if (FeatureService.Instance.IsDecisionTreeForPestProductsEnabled())
            {
                if (pestWithProduct.Products.Count > 0)
                {
                    if (FilterService.Instance.CheckPestFiltersIsApplied(pestId))
                    {
                        SetRightIconEnabled(Resource.Drawable.icon_filter_orange, this);
                    }
                    else
                    {
                        SetRightIconEnabled(Resource.Drawable.icon_filter_white, this);
                    }

                }
            }
            else
            {
                SetRightIconEnabled(Resource.Drawable.icon_info, this);
            }

            // With assurance data the title is the pest name; without it the title is the
            // translated product list label, and the list fields stay as they were.
            if (secureChoiceAssurance != null)
            {
                SetTitle(pest.Name);
                documentDetails = secureChoiceAssurance.Documents;
                videos = secureChoiceAssurance.Videos;
                productsList = secureChoiceAssurance.Products;
                introductionList = secureChoiceAssurance.IntroductionItems;
                outdoorProtocolList = secureChoiceAssurance.Protocols;
            }
            else
            {
                SetTitle(TranslationService.Instance.GetByKey("pests.productsList"));
            }
            SetAdapter();
        }

        private void InitViews()
        {
            mViewPager = FindViewById<ViewPager>(Resource.Id.viewpager);
            mTabLayout = FindViewById<TabLayout>(Resource.Id.tabs);
            mPestProductListFragment = new PestProductListFragment();
            mPestProductSolutionFragment = new SecureChoiceProductSolutionFragment();
        }

        void SetAdapter()
        {
            mViewPagerAdapter = new ViewPagerAdapter(SupportFragmentManager);
            // The list tab gets the filtered pest's Products, so applied filters narrow this tab
            // while the icon check above uses the unfiltered count.
            mPestProductListFragment.Pest = pest;
            mPestProductListFragment.IsFromPestScreen = isFromPestScreen;
            mPestProductListFragment.ProductsDetailsList = pest.Products;

            if (secureChoiceAssurance != null)
            {
                mPestProductSolutionFragment.AssuranceData = secureChoiceAssurance;
                mViewPagerAdapter.AddFragment(mPestProductListFragment, nameof(PestProductListFragment));
                mViewPagerAdapter.AddFragment(mPestProductSolutionFragment, "PestProductSolutionFragment");
                mViewPager.Adapter = mViewPagerAdapter;

                mTabLayout.Visibility = ViewStates.Visible;
                // SetupWithViewPager creates the tab entries, so SetupTabIcons must come after it;
                // it relies on exactly the two fragments added above.
                mTabLayout.SetupWithViewPager(mViewPager);
                SetupTabIcons();
            }
            else
            {
                mViewPagerAdapter.AddFragment(mPestProductListFragment, nameof(PestProductListFragment));
                mViewPager.Adapter = mViewPagerAdapter;
                // With only the product list there is nothing to switch between, so the tab strip
                // is hidden.
                mTabLayout.Visibility = ViewStates.Gone;
            }
        }

        private void SetupTabIcons()
        {
            mTabLayout.GetTabAt(0).SetText(TranslationService.Instance.GetByKey("pests.productsList"));
            mTabLayout.GetTabAt(1).SetText(TranslationService.Instance.GetByKey("pests.assuranceProgram"));
            SetCustomFont();
        }

        private void SetCustomFont()
        {
            // The TabLayout's first child holds one ViewGroup per tab, and each TextView directly
            // inside a tab gets the bold asset font; two tabs with one TextView each give two
            // SetTypeface calls.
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
                        ((TextView)tabViewChild).SetTypeface(global::Android.Graphics.Typeface.CreateFromAsset(Assets, "Fonts/NunitoSansBold.ttf"), global::Android.Graphics.TypefaceStyle.Normal);
                    }
                }
            }
        }

        public void OnClick()
        {
            int pestId = Intent.GetIntExtra("pestId", 0);
            // Both loads pass no filters, so the check below sees the pest's full product list.
            pest = MasterService.Instance.GetPestById(pestId, null, null);
            Pest pestWithProduct = MasterService.Instance.GetPestById(pestId, null, null);
            if (FeatureService.Instance.IsDecisionTreeForPestProductsEnabled() &&  pestWithProduct.Products.Count > 0)
            {
                var intent = new Intent(this, typeof(PestFilterActivity));
                intent.PutExtra("pestId", pest.Id);
                // OnActivityResult does not check request code 1111; any Ok result triggers a
                // reload.
                StartActivityForResult(intent, 1111);
            }
            else
            {
                var i = new Intent(this, typeof(HomeActivity));
                i.AddFlags(ActivityFlags.ClearTop);
                StartActivity(i);
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // SetData rereads the saved filters, rebuilds the pager and refreshes the right icon.
            if (resultCode == Result.Ok)
            {
                SetData();
            }
        }

    }
}
