/*
 * Shows a two-tab pager of label screens: tab 0 hosts FindLabelFragment and tab 1
 * BookmarksFragment, with translated tab titles in a bold font loaded from assets. OnCreate first
 * sets up the toolbar, bottom navigation and analytics screen name. It then finds the pager and
 * tab views before wiring them, because the adapter and tab setup write to those fields. A true
 * "isFromBookmark" extra opens the bookmarks tab, and each later selection of that tab asks its
 * fragment to reload.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.Tabs;
using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Android.Fragments;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared.Service;
using static Android.Widget.TextView;

namespace Norritor.PPM.Mobile.Android.Activities
{
    [Activity(Label = "LabelActivity", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class LabelActivity : BaseActivity
    {
        private ViewPager mViewPager;
        private TabLayout mTabLayout;
        private ViewPagerAdapter mViewPagerAdapter;
        private FindLabelFragment mFindLabelFragment;
        private BookmarksFragment mBookmarksFragment;
        private bool isFromBookMarkedScreen;
        private BottomNavigationView bottomNavigation;
        private string ScreenName = "Label Screen";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_label);
            InitToolbar();
            SetTitle(TranslationService.Instance.GetByKey("labels.navigationTitle"));
            bottomNavigation = FindViewById<BottomNavigationView>(Resource.Id.navigation);
            SetBottomNavigation(bottomNavigation, AppConstants.MenuItemEnum.Labels);
            SetScreenNameAnalytics(this, ScreenName);
            InitViews();
            // Read before SetUpViewPager, which uses it to pick the starting tab; a missing extra
            // counts as false.
            isFromBookMarkedScreen = Intent.GetBooleanExtra("isFromBookmark", false);
            SetUpViewPager();

        }

        private void SetUpViewPager()
        {
            mFindLabelFragment = new FindLabelFragment();
            mBookmarksFragment = new BookmarksFragment();
            mViewPagerAdapter = new ViewPagerAdapter(SupportFragmentManager);
            // The add order fixes the positions: index 0 is the find-label page and index 1 is the
            // bookmarks page, which SetCurrentItem and the handler below rely on.
            mViewPagerAdapter.AddFragment(mFindLabelFragment, "FindLabelFragment");
            mViewPagerAdapter.AddFragment(mBookmarksFragment, "BookmarksFragment");
            mViewPager.Adapter = mViewPagerAdapter;
            // Builds the tabs from the adapter, so SetupTabIcons must run after this or GetTabAt
            // would find no tabs.
            mTabLayout.SetupWithViewPager(mViewPager);
            SetupTabIcons();
            if (isFromBookMarkedScreen)
            {
                mViewPager.SetCurrentItem(1, true);
            }
            // Subscribed after the initial jump to tab 1, so that jump does not reach this
            // handler; only later selections of tab 1 call LoadData.
            mViewPager.PageSelected += (sender, e) =>
            {
                if (e.Position == 1)
                {
                    mBookmarksFragment.LoadData();
                }
            };
        }

        private void InitViews()
        {
            mViewPager = FindViewById<ViewPager>(Resource.Id.viewpager);
            mTabLayout = FindViewById<TabLayout>(Resource.Id.tabs);
        }

        private void SetupTabIcons()
        {
            mTabLayout.GetTabAt(0).SetText(TranslationService.Instance.GetByKey("labels.findLabel"));
            mTabLayout.GetTabAt(1).SetText(TranslationService.Instance.GetByKey("labels.bookmarked"));

            SetCustomFont();
        }

        /// <summary>
        /// Walks the TabLayout's first child, cast as the strip holding one view per tab, and gives
        /// every TextView inside each tab view the bold font. The typeface is loaded from assets
        /// once per TextView.
        /// </summary>
        private void SetCustomFont()
        {
            global::Android.Views.ViewGroup viewGroup = (global::Android.Views.ViewGroup)mTabLayout.GetChildAt(0);
            var tabsCount = viewGroup.ChildCount;
            for (int j = 0; j < tabsCount; j++)
            {
                global::Android.Views.ViewGroup viewGroupTab = (global::Android.Views.ViewGroup)viewGroup.GetChildAt(j);
                var tabChildsCount = viewGroupTab.ChildCount;
                for (int i = 0; i < tabChildsCount; i++)
                {
                    global::Android.Views.View tabViewChild = viewGroupTab.GetChildAt(i);
                    if (tabViewChild is global::Android.Widget.TextView)
                    {
                        ((global::Android.Widget.TextView)tabViewChild).SetTypeface(Typeface.CreateFromAsset(Assets, "Fonts/NunitoSansBold.ttf"), global::Android.Graphics.TypefaceStyle.Normal);
                    }
                }
            }
        }

    }
}
