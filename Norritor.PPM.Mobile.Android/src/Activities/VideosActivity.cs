/*
 * Shows videos in two tabs, labelled by the videos.norritorVideos and videos.myVideos keys, and
 * starts or stops the MyVideosFragment timer as pages change. OnCreate sets up the toolbar, bottom
 * navigation and pager. SetAdapter also registers this activity as the page-change listener, so
 * OnPageSelected can toggle the timer. OnResume refreshes the toolbar's filter icon from
 * FilterService. Because OnClick opens the filter screen, coming back from it shows whether
 * filters now apply.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.Tabs;
using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Android.Fragments;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared.Service;
using static AndroidX.ViewPager.Widget.ViewPager;

namespace Norritor.PPM.Mobile.Android.Activities
{
    [Activity(Label = "VideosActivity", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class VideosActivity : BaseActivity, IOnPageChangeListener, IClickCallback
    {
        string ScreenName = "Videos Screen";
        ViewPager mViewPager;
        TabLayout mTabLayout;
        /// <summary>
        /// Readable within the assembly but set only here, once, in SetAdapter.
        /// </summary>
        internal ViewPagerAdapter mViewPagerAdapter { get; private set; }
        MyVideosFragment mMyVideosFragment;
        VideosCategoryFragment mVideosCategoryFragment;
        BottomNavigationView bottomNavigation;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.videosactivity_layout);
            InitToolbar();
            SetTitle(TranslationService.Instance.GetByKey("videos.navigationTitle"));
            bottomNavigation = FindViewById<BottomNavigationView>(Resource.Id.bottom_nav);
            SetBottomNavigation(bottomNavigation, AppConstants.MenuItemEnum.Videos);
            InitViews();
            SetAdapter();
            SetScreenNameAnalytics(this, ScreenName);
        }

        private void InitViews()
        {
            mViewPager = FindViewById<ViewPager>(Resource.Id.viewpager);
            mTabLayout = FindViewById<TabLayout>(Resource.Id.tabLayout);
            mVideosCategoryFragment = new VideosCategoryFragment();
            mMyVideosFragment = new MyVideosFragment();
        }

        private void SetAdapter()
        {
            mViewPagerAdapter = new ViewPagerAdapter(SupportFragmentManager);
            // Add order makes the category fragment tab 0 and MyVideosFragment tab 1; both the tab
            // labels and the timer toggling depend on this order.
            mViewPagerAdapter.AddFragment(mVideosCategoryFragment, "VideosCategoryFragment");
            mViewPagerAdapter.AddFragment(mMyVideosFragment, "MyVideosFragment");
            mViewPager.Adapter = mViewPagerAdapter;
            mTabLayout.Visibility = ViewStates.Visible;
            mTabLayout.SetupWithViewPager(mViewPager);
            SetupTabIcons();
            // Added after setup, so OnPageSelected fires only on later page changes, not for the
            // initial page 0.
            mViewPager.AddOnPageChangeListener(this);

        }


        /// <summary>
        /// Runs on first show and again after returning from VideoFiltersActivity, so the icon
        /// reflects any filters changed there.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            SetFilterIcon();
        }

        private void SetupTabIcons()
        {
            TabLayout.Tab tabOne = mTabLayout.GetTabAt(0);
            tabOne.SetText(TranslationService.Instance.GetByKey("videos.norritorVideos"));
            TabLayout.Tab tabTwo = mTabLayout.GetTabAt(1);
            tabTwo.SetText(TranslationService.Instance.GetByKey("videos.myVideos"));
            SetCustomFont();
        }

        /// <summary>
        /// Walks each tab view under the TabLayout's first child and applies the bundled bold font
        /// to every TextView, loading the font again for each one.
        /// </summary>
        private void SetCustomFont()
        {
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

        public void OnPageScrollStateChanged(int state)
        {
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
        }

        /// <summary>
        /// Only the selected position matters here; the other page callbacks do nothing.
        /// </summary>
        public void OnPageSelected(int position)
        {
            RefreshUploadVideoPercentageeStatus(position);
        }



        /// <summary>
        /// Stops the timer on tab 0 and starts it on any other position; with two tabs it runs only
        /// while MyVideosFragment is showing. Example: swiping to position 1 calls StartTimer.
        /// </summary>
        void RefreshUploadVideoPercentageeStatus(int pos)
        {
            if (pos == 0)
            {
                mMyVideosFragment.StopTimer();
            }
            else
            {
                mMyVideosFragment.StartTimer();
            }
        }


        /// <summary>
        /// On tab 0 the timer stops if GetVideos(false) returns any video; otherwise, and on every
        /// other tab, the right icon is set with id 0 and the timer starts.
        /// </summary>
        void CheckFilterStatus(int pos)
        {
            if (pos == 0)
            {
                if (VideosService.Instance.GetVideos(false).Count > 0)
                {
                    mMyVideosFragment.StopTimer();
                }
                else
                {
                    SetRightIconEnabled(0, this);
                    mMyVideosFragment.StartTimer();
                }
            }
            else
            {
                SetRightIconEnabled(0, this);
                mMyVideosFragment.StartTimer();
            }
        }

        void SetFilterIcon()
        {

            // The icon is chosen only by whether FilterService reports video filters as applied.
            if (FilterService.Instance.CheckVideoFiltersISApplied())
            {
                SetRightIconEnabled(Resource.Drawable.filterapply_icon,this);
            }
            else
            {
                SetRightIconEnabled(Resource.Drawable.filter_icon,this);
            }
        }

        public void OnClick()
        {
            Intent intent = new Intent(this, typeof(VideoFiltersActivity));
            // 1111 is the request code; OnActivityResult only forwards to base, and the filter
            // state is re-read in OnResume.
            StartActivityForResult(intent, 1111);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
        }

    }
}
