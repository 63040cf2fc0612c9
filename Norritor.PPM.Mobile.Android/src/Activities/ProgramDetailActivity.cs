/*
 * Shows one program overview section, chosen by the id passed from the overview list, with its
 * description and a two-column grid of images. OnCreate builds the grid and its adapter before
 * SetDataToView, because SetDataToView hands the image list to that adapter. Tapping an image
 * opens the full-screen image viewer at that position, passing extras that let the viewer find the
 * same list again.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Norritor.PPM.Mobile.Android.Adapters;
using System;
using System.Collections.Generic;
using System.Linq;
using static Google.Android.Material.Tabs.TabLayout;
using AndroidX.RecyclerView.Widget;
using static Norritor.PPM.Mobile.Android.Adapters.ProgramImageAdapter;
using Android.Graphics;
using Google.Android.Material.FloatingActionButton;
using Google.Android.Material.BottomNavigation;
using Norritor.PPM.Mobile.Shared.Models;
using Android.Content.PM;
using Norritor.PPM.Mobile.Shared.Service;
using Android.Content;
using Norritor.PPM.Mobile.Android.Utilities;

namespace Norritor.PPM.Mobile.Android.Activities
{
    [Activity(Label = "ProgramDetailActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ProgramDetailActivity : BaseActivity
    {
        private RecyclerView SectionRV;
        private ProgramImageAdapter SectionImageAdapter;
        BottomNavigationView bottomNavigation;
        string ScreenName = "Program Detail Screen";

        /// <summary>
        /// Images of the selected section; set only when a matching overview is found.
        /// </summary>
        List<PestPartnerSectionImage> SectionImagesList;

        /// <summary>
        /// The overview matched by id; stays null when there is no match, and the image click
        /// handler reads its Id.
        /// </summary>
        PestPartnerProgramOverview ProgramOverview;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ProgramDetailSection);
           
            InitToolbar();
            SetRightIconEnabled(Resource.Drawable.HelpIcon, this);
            SetTitle(TranslationService.Instance.GetByKey("pestpartner.programoverview"));
            bottomNavigation = FindViewById<BottomNavigationView>(Resource.Id.navigation_view);
            SetBottomNavigation(bottomNavigation, AppConstants.MenuItemEnum.PestPartners);
            SetImageRecyclerView();
            SetDataToView();
            SetScreenNameAnalytics(this, ScreenName);
        }

        /// <summary>
        /// Creates the adapter with no list; SetDataToView fills it later and refreshes it with
        /// NotifyDataSetChanged.
        /// </summary>
        void SetImageRecyclerView()
        {
            SectionImageAdapter = new ProgramImageAdapter();

            SectionRV = FindViewById<RecyclerView>(Resource.Id.section_image_rv);
            SectionRV.SetLayoutManager(new GridLayoutManager(this, 2));
            SectionRV.NestedScrollingEnabled = false;

            SectionImageAdapter.ItemClick += OnSectionImageClick;

            SectionRV.SetAdapter(SectionImageAdapter);
        }

        void SetDataToView()
        {
            // If the Intent lacks "program_overview_id", programId stays -1 and FirstOrDefault
            // returns null unless an overview has Id -1, so the method returns early and the
            // screen keeps empty text and no images.
            int programId = -1;
            if (Intent != null)
            {
                programId = Intent.GetIntExtra("program_overview_id", -1);
            }

            int pestPartnerId = PestPartnerService.Instance.Get().Id;
            List<PestPartnerProgramOverview> PPProgramDetailsList = PestPartnerService.Instance.GetPestPartnerProgramOverviews(pestPartnerId);
            ProgramOverview = PPProgramDetailsList.Where(x => x.Id == programId).FirstOrDefault();

            if (ProgramOverview == null) return;

            FindViewById<TextView>(Resource.Id.tv_pestpartners).Text = ProgramOverview.Description?.TrimEnd() ?? string.Empty;

            SectionImagesList = ProgramOverview.SectionImages;
            SectionImageAdapter.SectionImageList = SectionImagesList;
            SectionImageAdapter.NotifyDataSetChanged();
        }

        private void OnSectionImageClick(object sender, ProgramImageClickEventArgs eventArgs)
        {
            var intent = new Intent(this, typeof(ImageViewActivity));
            // The list type and overview id let the image viewer rebuild the same image list;
            // image_position opens it at the tapped image, e.g. 2 for the third image.
            intent.PutExtra("image_list_type", (int)AppConstants.ImageListType.ProgramOverview);
            intent.PutExtra("program_overview_id", ProgramOverview.Id);
            intent.PutExtra("image_position", eventArgs.Position);            
            StartActivity(intent);

        }

    }
}
