/*
 * Shows one Secure Choice assurance in two tabs: an overview fragment that receives the whole
 * assurance record, and a product list fragment that receives its products. OnCreate reads the
 * assurance id and the isFromPest flag from the intent and loads the record through
 * SecureChoiceService. It wraps the record's name and id in a Pest for the title and the list
 * fragment, then builds the pager in SetAdapter. Tab order follows the order in which the
 * fragments are added, and SetupTabIcons relies on that order when it labels tabs 0 and 1. The
 * toolbar's home icon sends clicks to OnClick, which returns to the home screen.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.Tabs;
using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Android.Fragments;
using Norritor.PPM.Mobile.Android.Model;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;

namespace Norritor.PPM.Mobile.Android.Activities
{
    [Activity(Label = "SecureChoiceDetailsActivity", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class SecureChoiceDetailsActivity : BaseActivity, IClickCallback
    {
        /// <summary>
        /// Name reported to analytics at the end of OnCreate.
        /// </summary>
        string ScreenName = "Secure Choice Details Screen";
        ViewPager mViewPager;
        TabLayout mTabLayout;
        ViewPagerAdapter mViewPagerAdapter;
        Pest pest;
        bool isFromPestScreen;
        List<SecureChoiceAssuranceProduct> productsList;
        List<StringArrayItem> introductionList;
        List<SecureChoiceAssuranceProtocol> outdoorProtocolList;
        Dictionary<string, List<SecureChoiceAssuranceProtocol>> outDoorProtocolDistionary = new Dictionary<string, List<SecureChoiceAssuranceProtocol>>();
        List<string> outdoorProtocolNameList = new List<string>();
        List<ProductAttributes> pestProductsList;
        List<SecureChoiceAssuranceVideo> videos;
        List<SecureChoiceAssuranceDocument> documentDetails;
        PestProductListFragment mPestProductListFragment;
        SecureChoiceProductSolutionFragment mPestProductSolutionFragment;
        SecureChoiceAssurance secureChoiceAssurance;
        BottomNavigationView bottomNavigation;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.pest_products_activity_layout);
            InitToolbar();
            SetRightIconEnabled(Resource.Drawable.home, this);

            isFromPestScreen = Intent.GetBooleanExtra("isFromPest", false);

            // A missing id extra passes 0 to the lookup.
            secureChoiceAssurance = SecureChoiceService.Instance.GetSecureChoiceAssuranceDetails(Intent.GetIntExtra("Secure_choice_assurance_id", 0));
            // The assurance is adapted into a Pest because the product list fragment takes a Pest
            // for its header data.
            pest = new Pest();
            pest.Name = secureChoiceAssurance.Name;
            pest.Id = secureChoiceAssurance.SecureChoiceAssuranceId;
            bottomNavigation = FindViewById<BottomNavigationView>(Resource.Id.bottom_nav);
            SetBottomNavigation(bottomNavigation,AppConstants.MenuItemEnum.SecureChoice);
            SetTitle(pest.Name);

           
            // The views and fragment instances must exist before SetAdapter assigns data to them.
            InitViews();
            pestProductsList = new List<ProductAttributes>();

            documentDetails = secureChoiceAssurance.Documents;
            videos = secureChoiceAssurance.Videos;
            productsList = secureChoiceAssurance.Products;
            introductionList = secureChoiceAssurance.IntroductionItems;
            outdoorProtocolList = secureChoiceAssurance.Protocols;
            // Must follow the assignments above, because productsList and secureChoiceAssurance
            // are handed to the fragments inside it.
            SetAdapter();
            SetScreenNameAnalytics(this, ScreenName);
        }

        private void InitViews()
        {
            mViewPager = FindViewById<ViewPager>(Resource.Id.viewpager);
            mTabLayout = FindViewById<TabLayout>(Resource.Id.tabLayout);
            mPestProductListFragment = new PestProductListFragment();
            mPestProductSolutionFragment = new SecureChoiceProductSolutionFragment();
        }

        private void SetAdapter()
        {
            mViewPagerAdapter = new ViewPagerAdapter(SupportFragmentManager);
            // Properties are set on the fragment instances before they are placed in the pager.
            mPestProductListFragment.Pest = pest;
            mPestProductListFragment.PestProductsList = productsList;
            mPestProductListFragment.IsFromPestScreen = isFromPestScreen;

            mPestProductSolutionFragment.AssuranceData = secureChoiceAssurance;

            // Add order fixes the tab order: the solution fragment is tab 0 (the overview) and the
            // product list is tab 1, which matches the labels set in SetupTabIcons.
            mViewPagerAdapter.AddFragment(mPestProductSolutionFragment, "PestProductSolutionFragment");
            mViewPagerAdapter.AddFragment(mPestProductListFragment, "PestProductListFragment");

            mViewPager.Adapter = mViewPagerAdapter;
            // SetupWithViewPager creates one tab per adapter page, so GetTabAt(0) and GetTabAt(1)
            // only return tabs after this call.
            mTabLayout.SetupWithViewPager(mViewPager);
            SetupTabIcons();

        }

        /// <summary>
        /// The translated titles replace the adapter's page titles; the font is applied last, after
        /// the text is in place.
        /// </summary>
        private void SetupTabIcons()
        {
            TabLayout.Tab tabOne = mTabLayout.GetTabAt(0);
            tabOne.SetText(TranslationService.Instance.GetByKey("products.overview"));
            TabLayout.Tab tabTwo = mTabLayout.GetTabAt(1);
            tabTwo.SetText(TranslationService.Instance.GetByKey("securechoice.productsIncluded"));
            SetCustomFont();
        }

        /// <summary>
        /// Treats the TabLayout's first child as the container of tab views and sets the bundled
        /// bold font on every TextView directly inside each tab. The font is loaded from assets
        /// again for each TextView.
        /// </summary>
        private void SetCustomFont()
        {
            ViewGroup vg = (ViewGroup)this.mTabLayout.GetChildAt(0);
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

        public void OnClick()
        {
            Intent intent = new Intent(this, typeof(HomeActivity));
            // ClearTop brings back an existing home screen in the task and closes the activities
            // above it.
            intent.AddFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
        }
    }
}
