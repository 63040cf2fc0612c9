/*
 * Shows the Pest Partners landing screen: a header with the partner description, four tiles that
 * each open their own sub-screen, and a learn-more button that opens a video screen. OnCreate
 * loads the layout, sets the toolbar title and bottom navigation, then calls InitView,
 * SetDataToView and SetOnClickListener in that order. InitView must run before SetOnClickListener,
 * because the click handlers attach to the tile fields it fills. All visible labels come from
 * TranslationService keys rather than fixed text.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Google.Android.Material.BottomNavigation;
using System;
using Norritor.PPM.Mobile.Android.Adapters;
using Android.Content.PM;
using Norritor.PPM.Mobile.Shared.Service;
using AndroidX.ViewPager.Widget;
using Android.Graphics;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Android.Utilities;
using static Google.Android.Material.Tabs.TabLayout;
using Google.Android.Material.FloatingActionButton;

namespace Norritor.PPM.Mobile.Android.Activities
{
    [Activity(Label = "PestPartners365Activity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class PestPartners365Activity : BaseActivity
	{
        /// <summary>
        /// Tile containers looked up in InitView; SetOnClickListener attaches one click handler to
        /// each, and each handler starts a different activity.
        /// </summary>
        private View ProgramOverView;
        private View ProductsRebates;
        private View KeyProgramDates;
        private View Summerpay;
        BottomNavigationView bottomNavigation;
        /// <summary>
        /// Name sent with the screen-view analytics call in OnCreate.
        /// </summary>
        string ScreenName = "Pest Partners 365 Screen";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.PestPartners365);

            InitToolbar();
            SetTitle(TranslationService.Instance.GetByKey("pestpartner.navigationTitle"));

            bottomNavigation = FindViewById<BottomNavigationView>(Resource.Id.navigation_view);

            // Marks the Pest Partners item as the current section in the bottom bar.
            SetBottomNavigation(bottomNavigation, AppConstants.MenuItemEnum.PestPartners);

            InitView();
            SetScreenNameAnalytics(this, ScreenName);
            SetDataToView();
            SetOnClickListener();
        }

        /// <summary>
        /// Looks up the tiles, fills the header from the locally held partner record and wires the
        /// learn-more button. When PestPartnerService returns no partner, the header is left empty
        /// instead of failing.
        /// </summary>
        void InitView()
        {
            ProgramOverView = FindViewById<View>(Resource.Id.ProgramOverView);
            ProductsRebates = FindViewById<View>(Resource.Id.ProductsRebates);
            KeyProgramDates = FindViewById<View>(Resource.Id.KeyProgramDates);
            Summerpay = FindViewById<View>(Resource.Id.Summerpay);
            PestPartner pestPartner = PestPartnerService.Instance.Get();

            TextView headerDesc = FindViewById<TextView>(Resource.Id.headerDesc);
            // TrimEnd drops trailing whitespace or line breaks from the description so the header
            // has no blank tail. A null Description shows empty text.
            headerDesc.Text = pestPartner == null ? string.Empty : (pestPartner.Description?.TrimEnd() ?? string.Empty);
            TextView doYouHaveOneBtn = FindViewById<TextView>(Resource.Id.btn_DoYouHaveOne);
            doYouHaveOneBtn.Text = TranslationService.Instance.GetByKey("pestpartner.learnMore");
            doYouHaveOneBtn.Click += DoYouHaveOneClick;
        }

        /// <summary>
        /// Sets the caption of each of the four tiles from its own translation key.
        /// </summary>
        void SetDataToView()
        {
            FindViewById<TextView>(Resource.Id.tv_programoverview).Text = TranslationService.Instance.GetByKey("pestpartner.programoverview");
            FindViewById<TextView>(Resource.Id.tv_productsrebates).Text = TranslationService.Instance.GetByKey("pestpartner.productsandrebate");
            FindViewById<TextView>(Resource.Id.tv_KeyProgramDates).Text = TranslationService.Instance.GetByKey("pestpartner.keyprogramdates");
            FindViewById<TextView>(Resource.Id.tv_Summerpay).Text = TranslationService.Instance.GetByKey("pestpartner.summerpay");
        }

        /// <summary>
        /// Each tile starts its activity with an Intent that carries no extras.
        /// </summary>
        private void SetOnClickListener()
        {
            ProgramOverView.Click += (a, b) =>
            {
                var intent = new global::Android.Content.Intent(this, typeof(ProgramOverviewActivity));
                StartActivity (intent);
            };

            ProductsRebates.Click += (a, b) =>
            {
                var intent = new global::Android.Content.Intent(this, typeof(ProductsRebatesActivity));
                StartActivity(intent);
            };

            KeyProgramDates.Click += (a, b) =>
            {
                var intent = new global::Android.Content.Intent(this, typeof(KeyProgramDateActivity));
                StartActivity(intent);
            };

            Summerpay.Click += (a, b) =>
            {
                var intent = new global::Android.Content.Intent(this, typeof(SummerpayActivity));
                StartActivity(intent);
            };
        }

        /// <summary>
        /// Handler for the learn-more button; opens the video screen with no extras.
        /// </summary>
        private void DoYouHaveOneClick(object obj, EventArgs args)
        {
            var intent = new global::Android.Content.Intent(this, typeof(PestPartnersVideoActivity));
            StartActivity(intent);
        }
    }
}
