/*
 * Shows the current pest partner's Summerpay description, link and image grid, with PestPartners
 * set as the bottom-navigation item. OnCreate builds the views and binds an empty image list to
 * the adapter, then SetDataToView loads data synchronously from PestPartnerService and replaces
 * that list. Tapping an image opens ImageViewActivity at the tapped position.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text.Method;
using Android.Views;
using Android.Widget;

using Google.Android.Material.BottomNavigation;

using AndroidX.RecyclerView.Widget;

using Square.Picasso;

using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using Norritor.PPM.Mobile.Android.Utilities;

using static Norritor.PPM.Mobile.Android.Utilities.AppConstants;

namespace Norritor.PPM.Mobile.Android.Activities
{
    [Activity(Label = "SummerpayActivity", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class SummerpayActivity : BaseActivity
    {
        RecyclerView SummerpayRV;
        SummerpayImageAdapter SummerpayAdapter;
        /// <summary>
        /// Starts as an empty list so the adapter has data before loading, and is replaced by the
        /// loaded images.
        /// </summary>
        List<PestPartnerSummerPayImage> SummerPayImagesList;
        TextView URL, Description;
        BottomNavigationView bottomNavigation;
        string ScreenName = "Summerpay Screen";
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.summerpay);

            InitToolbar();
            SetRightIconEnabled(Resource.Drawable.cloud_blue, this);
            SetTitle(TranslationService.Instance.GetByKey("pestpartner.summerpay"));
            InitView();
            bottomNavigation = FindViewById<BottomNavigationView>(Resource.Id.bottom_navigation);

            // Passes PestPartners as this screen's menu item.
            SetBottomNavigation(bottomNavigation, MenuItemEnum.PestPartners);
            SetImageRecyclerView();
            SetDataToView();
            SetScreenNameAnalytics(this, ScreenName);

        }
        private void InitView()
        {
            URL = FindViewById<TextView>(Resource.Id.SummerpayURL);
            Description = FindViewById<TextView>(Resource.Id.SummerpayDescription);
        }
        /// <summary>
        /// Binds an empty list first so the grid can attach before SetDataToView runs.
        /// </summary>
        private void SetImageRecyclerView()
        {
            SummerpayAdapter = new SummerpayImageAdapter();
            SummerPayImagesList = new List<PestPartnerSummerPayImage>();
            SummerpayRV = FindViewById<RecyclerView>(Resource.Id.Recycler_View_Summerpay);
            GridLayoutManager gridLayoutManager = new GridLayoutManager(this, 2);
            SummerpayRV.SetLayoutManager(gridLayoutManager);
            // Turns off the grid's own nested scrolling so it scrolls together with its parent
            // layout.
            SummerpayRV.NestedScrollingEnabled = false;
            SummerpayAdapter.SummerPayImageList = SummerPayImagesList;
            SummerpayAdapter.ItemClick += OnSummpayImageClick;
            SummerpayRV.SetAdapter(SummerpayAdapter);
        }
        /// <summary>
        /// Runs on the UI thread during OnCreate. Without a pest partner or Summerpay data it
        /// returns early, leaving the description, link and images empty.
        /// </summary>
        private void SetDataToView()
        {
            TextView SummerpayNoData = FindViewById<TextView>(Resource.Id.SummerpayNoData);
            // The no-data label text is set before any early return, so it holds its translation
            // even when no data loads.
            SummerpayNoData.Text = TranslationService.Instance.GetByKey("pestpartner.summerpayproducts");
            var pestPartner = PestPartnerService.Instance.Get();
            if (pestPartner == null) return;
            int pestPartnerId = pestPartner.Id;
            var summerPay = PestPartnerService.Instance.GetPestPartnerSummerPays(pestPartnerId);
            if (summerPay == null) return;
            // The summerPay null checks in this and later lines never trigger, because a null
            // summerPay has already returned.
            Description.Text = summerPay == null ? string.Empty : (summerPay.Description?.TrimEnd() ?? string.Empty);
            // A null image list keeps the empty list bound earlier.
            SummerPayImagesList = summerPay.SummerPayImages;
            if (SummerPayImagesList != null)
            {
                SummerpayAdapter.SummerPayImageList = SummerPayImagesList;
                SummerpayAdapter.NotifyDataSetChanged();
            }
            URL.Text = summerPay == null ? string.Empty : summerPay.Url;
            // LinkMovementMethod makes links in the URL text respond to taps.
            URL.MovementMethod = LinkMovementMethod.Instance;
            // An empty URL hides the link view entirely.
            if (string.IsNullOrEmpty(summerPay.Url)) URL.Visibility = ViewStates.Gone;
            // Hides the description label when the trimmed description is empty.
            if (string.IsNullOrEmpty(Description.Text))
            {
                TextView LabelSummerpayDescription = FindViewById<TextView>(Resource.Id.LabelSummerpayDescription);
                LabelSummerpayDescription.Visibility = ViewStates.Gone;
            }
            if(SummerPayImagesList == null || SummerPayImagesList.Count == 0)
            {
                SummerpayNoData.Visibility = ViewStates.Gone;
            }
        }
        /// <summary>
        /// Sends only the Summerpay list type and the tapped position, not the images themselves.
        /// </summary>
        private void OnSummpayImageClick(object sender, SummerPayImageClickEventArgs eventArgs)
        {
            var data = new Intent(this, typeof(ImageViewActivity));
            data.PutExtra("image_list_type", (int)ImageListType.Summerpay);
            data.PutExtra("image_position", eventArgs.Position);
            StartActivity(data);
        }

    }
}
