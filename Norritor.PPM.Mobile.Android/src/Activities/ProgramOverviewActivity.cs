/*
 * Lists the program overview sections of the current pest partner and shows its banner images in a
 * pager above them. SetRecyclerView runs first and stores the partner id; SetDataToView returns at
 * once while that id is still -1, so the order of the two calls in OnCreate matters. Tapping a
 * section opens ProgramDetailActivity with that section's id, and tapping the banner opens the
 * image viewer on the banner list. When no partner is stored, neither the list nor the banners are
 * set up.
 */
using Android.App;
using Android.OS;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.BottomNavigation;
using Android.Content.PM;
using Norritor.PPM.Mobile.Android.Adapters;
using System;
using System.Collections.Generic;
using Norritor.PPM.Mobile.Shared.Service;
using Norritor.PPM.Mobile.Shared.Models;
using static Google.Android.Material.Tabs.TabLayout;
using Google.Android.Material.FloatingActionButton;
using Android.Graphics;
using Android.Content;
using Norritor.PPM.Mobile.Android.Utilities;

namespace Norritor.PPM.Mobile.Android.Activities
{
    [Activity(Label = "ProgramOverviewActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ProgramOverviewActivity : BaseActivity
    {
        private RecyclerView SectionRV;
        private ProgramOverviewAdapter ProgramOverviewAdapter;
        List<PestPartnerProgramOverview> ProgramOverviewList;
        BottomNavigationView bottomNavigation;
        string ScreenName = "Program Overview Screen";
        PestPartner pestpartner;

        /// <summary>
        /// -1 means no partner was found; SetDataToView uses it as its guard.
        /// </summary>
        private int pestPartnerId = -1;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ProgramOverview);

            InitToolbar();
            SetRightIconEnabled(Resource.Drawable.HelpIcon, this);
            SetTitle(TranslationService.Instance.GetByKey("pestpartner.programoverview"));
            bottomNavigation = FindViewById<BottomNavigationView>(Resource.Id.navigation_view);
          
            SetBottomNavigation(bottomNavigation, AppConstants.MenuItemEnum.PestPartners);
            SetRecyclerView();
            SetDataToView();
            SetScreenNameAnalytics(this, ScreenName);

        }

        /// <summary>
        /// Loads the partner and its overviews, then binds them to a vertical list. The adapter and
        /// ProgramOverviewList are created only when the overview list is not null; otherwise the
        /// RecyclerView gets no adapter.
        /// </summary>
        void SetRecyclerView()
        {
            pestpartner = PestPartnerService.Instance.Get();
            if (pestpartner == null) return;

            pestPartnerId = pestpartner.Id;

            List<PestPartnerProgramOverview> programOverviews = PestPartnerService.Instance.GetPestPartnerProgramOverviews(pestPartnerId);
            if (programOverviews != null)
            {
                ProgramOverviewAdapter = new ProgramOverviewAdapter();
                ProgramOverviewList = new List<PestPartnerProgramOverview>();

                LinearLayoutManager linearLayoutManager = new LinearLayoutManager(this);

                SectionRV = FindViewById<RecyclerView>(Resource.Id.section_rv);
                SectionRV.SetLayoutManager(linearLayoutManager);
                SectionRV.NestedScrollingEnabled = false;

                // The same list instance goes to the adapter, so click positions reported by the
                // adapter index straight into ProgramOverviewList.
                ProgramOverviewList = programOverviews;

                ProgramOverviewAdapter.ItemClick += OnSectionItemClick;

                ProgramOverviewAdapter.ProgramOverviewList = ProgramOverviewList;

                SectionRV.SetAdapter(ProgramOverviewAdapter);

                ProgramOverviewAdapter.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Fills the banner pager with each banner's Image value, in the order the service returns
        /// them. A null banner list hides the pager; an empty one still leaves it visible.
        /// </summary>
        void SetDataToView()
        {
            if (pestPartnerId == -1) return;

            ViewPager viewPager = FindViewById<ViewPager>(Resource.Id.section_viewpager);
            viewPager.Click += OnBannerClick;

            List<PestPartnerBannerImage> pestPartnerBannerImageList = PestPartnerService.Instance.GetPestPartnerBannerImages(pestPartnerId);
            if (pestPartnerBannerImageList != null)
            {
                viewPager.Visibility = ViewStates.Visible;
                List<string> bannerImageList = new List<string>();
                foreach (PestPartnerBannerImage pestPartnerBannerImage in pestPartnerBannerImageList)
                {
                    bannerImageList.Add(pestPartnerBannerImage.Image);
                }
                SetImageViewPager(bannerImageList, viewPager, 0);
            }
            else
            {
                viewPager.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Position is the adapter row; e.g. tapping the second row reads ProgramOverviewList[1]
        /// and passes its Id as the detail screen's "program_overview_id".
        /// </summary>
        void OnSectionItemClick(object sender, ProgramOverviewClickEventArgs eventArgs)
        {
            var intent = new Intent(this, typeof(ProgramDetailActivity));

            intent.PutExtra("program_overview_id", ProgramOverviewList[eventArgs.Position].Id);

            StartActivity(intent);
        }

        void OnBannerClick(object sender, EventArgs eventArgs)
        {
            var intent = new Intent(this, typeof(ImageViewActivity));
            intent.PutExtra("image_list_type", (int)AppConstants.ImageListType.Banner);
            // The partner id goes under the "program_overview_id" key; with Banner as the
            // list type, the viewer reads it as a partner id.
            intent.PutExtra("program_overview_id", pestPartnerId);
            StartActivity(intent);
        }

    }
}
