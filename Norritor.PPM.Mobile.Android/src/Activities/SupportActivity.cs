/*
 * Shows support information in swipeable tabs: support, territory managers and distributors, plus
 * a fourth need-your-support tab when that feature is on. OnCreate loads the distributors and
 * reads the "obj" extra before InitViews builds the fragments and SetUpViewPager registers them.
 * That order lets the fourth fragment receive the extra as its "supportobj" argument. InitViews,
 * SetUpViewPager and SetupTabIcons each repeat the same FeatureService check, and all three must
 * agree for tab indexes and titles to line up. An "is_need_your_support" extra selects the last
 * tab at start, and changing pages hides the keyboard.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using AndroidX.ViewPager.Widget;
using Android.Views;
using Android.Widget;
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

namespace Norritor.PPM.Mobile.Android.Activities
{
    [Activity(Label = "SupportActivity", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateAlwaysHidden)]
    public class SupportActivity : BaseActivity, global::AndroidX.ViewPager.Widget.ViewPager.IOnPageChangeListener
    {
        private ViewPager mViewPager;
        private TabLayout mTabLayout;
        private List<TerritoryManagers> mTerritoryManagerList = new List<TerritoryManagers>();
        /// <summary>
        /// Replaced in OnCreate by the list from MasterService and handed to the distributor
        /// fragment.
        /// </summary>
        private List<Distributor> mDistributorsManagerList = new List<Distributor>();
        private ViewPagerAdapter mViewPagerAdapter;
        private SupportFragment mSupportFragment;
        private TerritoryManagerFragment mTerritoryManagerFragment;
        private DistributorFragment mDistributorFragment;
        private NeedYourSupportFragment mNeedYourSupportFragment;
        /// <summary>
        /// Field initialiser runs at construction, before OnCreate, and reads the current user's
        /// country code; with no current user it is null.
        /// </summary>
        string countryCode = AccountService.Instance.GetCurrentUser()?.CountryCode;
        private Google.Android.Material.BottomNavigation.BottomNavigationView bottomNavigation;
        private string ScreenName = "Support Screen";
        /// <summary>
        /// The "obj" extra, or null when it is missing or cannot be read.
        /// </summary>
        private string support;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_support);
            this.InitToolbar();
            SetTitle(Norritor.PPM.Mobile.Shared.Service.TranslationService.Instance.GetByKey("support.navigationTitle"));
            bottomNavigation = FindViewById<Google.Android.Material.BottomNavigation.BottomNavigationView>(Resource.Id.bottomNavigation);
            SetBottomNavigation(bottomNavigation, AppConstants.MenuItemEnum.Support);
            mDistributorsManagerList = MasterService.Instance.GetDistributors();
            // Any exception while reading the extra leaves support null.
            try
            {
                support = this.Intent.GetStringExtra("obj");
            }
            catch (Exception)
            {
                support = null;
            }

            this.InitViews();
            this.SetUpViewPager();
            SetScreenNameAnalytics(this, ScreenName);
        }

        private void InitViews()
        {
            mViewPager = FindViewById<ViewPager>(Resource.Id.support_screen_view_pager);
            mTabLayout = FindViewById<TabLayout>(Resource.Id.support_screen_tab_layout);
            mSupportFragment = new SupportFragment();
            mTerritoryManagerFragment = new TerritoryManagerFragment();
            mDistributorFragment = new DistributorFragment();
            // The need-your-support fragment is created under the same feature flag that adds its
            // tab; it receives the "obj" extra read in OnCreate.
            if (FeatureService.Instance.IsNeedYourSupportEnabled())
            {
                Bundle pestsBundle = new Bundle();
                pestsBundle.PutString("supportobj", support);
                mNeedYourSupportFragment = new NeedYourSupportFragment();
                mNeedYourSupportFragment.Arguments = pestsBundle;
            }

            bottomNavigation = FindViewById<Google.Android.Material.BottomNavigation.BottomNavigationView>(Resource.Id.bottomNavigation);
        }

        private void SetUpViewPager()
        {
            mViewPagerAdapter = new ViewPagerAdapter(this.SupportFragmentManager);
            // The distributors are set on their fragment before it is added to the pager.
            mDistributorFragment.MDistributorsList = mDistributorsManagerList;
            mViewPagerAdapter.AddFragment(mSupportFragment, "SupportFragment");
            mViewPagerAdapter.AddFragment(mTerritoryManagerFragment, "TerritoryManagerFragment");
            mViewPagerAdapter.AddFragment(mDistributorFragment, "DistributorFragment");
            // The fourth tab, its fragment and its title all follow the same feature flag.
            if (FeatureService.Instance.IsNeedYourSupportEnabled())
            {
                mViewPagerAdapter.AddFragment(mNeedYourSupportFragment, "NeedYourSupportFragment");
            }

            mViewPager.Adapter = mViewPagerAdapter;
            mViewPager.AddOnPageChangeListener(this);
            // Keeps every page except the current one alive. With four tabs the limit is 3, so
            // every fragment stays created while swiping.
            mViewPager.OffscreenPageLimit = (mViewPagerAdapter.Count) - 1;
            mTabLayout.SetupWithViewPager(mViewPager);
            mTabLayout.TabMode = TabLayout.ModeScrollable;
            // Titles are set after SetupWithViewPager, which creates one tab per fragment in
            // AddFragment order.
            SetupTabIcons();
            if (Intent != null)
            {
                if (Intent.GetBooleanExtra("is_need_your_support", false))
                {
                    // The last tab is need-your-support only when the feature is on. Otherwise
                    // this selects the distributors tab.
                    mTabLayout.GetTabAt(mTabLayout.TabCount - 1).Select();
                }
            }
        }

        private void SetupTabIcons()
        {
            // Tab indexes follow the AddFragment order, and index 3 exists only when the fourth
            // fragment was added.
            mTabLayout.GetTabAt(0).SetText(Norritor.PPM.Mobile.Shared.Service.TranslationService.Instance.GetByKey("support.navigationTitle"));
            mTabLayout.GetTabAt(1).SetText(Norritor.PPM.Mobile.Shared.Service.TranslationService.Instance.GetByKey("support.teritoryManager"));
            mTabLayout.GetTabAt(2).SetText(Norritor.PPM.Mobile.Shared.Service.TranslationService.Instance.GetByKey("support.distributorText"));
            if (FeatureService.Instance.IsNeedYourSupportEnabled())
            {
                mTabLayout.GetTabAt(3).SetText(Norritor.PPM.Mobile.Shared.Service.TranslationService.Instance.GetByKey("support.needYourSupport"));
            }
            
            this.SetCustomFont();
        }

        private void SetCustomFont()
        {
            // Walks the TabLayout's first child, whose children are the tab views, and sets the
            // bold asset font on every TextView inside each tab.
            global::Android.Views.ViewGroup vg = (global::Android.Views.ViewGroup)mTabLayout.GetChildAt(0);
            int tabsCount = vg.ChildCount;
            for (int j = 0; j < tabsCount; j++)
            {
                global::Android.Views.ViewGroup vgTab = (global::Android.Views.ViewGroup)vg.GetChildAt(j);
                int tabChildsCount = vgTab.ChildCount;
                for (int i = 0; i < tabChildsCount; i++)
                {
                    global::Android.Views.View tabViewChild = vgTab.GetChildAt(i);
                    if (tabViewChild is TextView)
                    {
                        ((TextView)tabViewChild).SetTypeface(Typeface.CreateFromAsset(this.Assets, "Fonts/NunitoSansBold.ttf"), TypefaceStyle.Normal);
                    }
                }
            }
        }

        /// <summary>
        /// Required by the page-change listener interface and left empty.
        /// </summary>
        public void OnPageScrollStateChanged(int state)
        {
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
        }

        public void OnPageSelected(int position)
        {
            // Hides any open keyboard whenever a different tab becomes the current page.
            HideKeyboard();
        }
    }
}
