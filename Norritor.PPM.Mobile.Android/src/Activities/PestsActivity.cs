/*
 * Shows the pest catalogue as a two-column grid, or a not-found message when the master service
 * returns no list. OnCreate sets up the toolbar, title, bottom navigation and analytics screen
 * name, then loads the pests once and gives the same list to the adapter. OnListItemClick later
 * indexes that list by the tapped position to open the details screen for that pest.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.BottomNavigation;
using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Android.Utilities;
using System.Collections.Generic;
using Norritor.PPM.Mobile.Shared.Service;
using Norritor.PPM.Mobile.Shared.Models;

namespace Norritor.PPM.Mobile.Android.Activities
{
    [Activity(Label = "PestsActivity", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class PestsActivity : BaseActivity
    {
        private TextView mNotFoundTextView;
        private RecyclerView mPestsRecyclerView;
        private PestsAdapter mPestsAdapter;
        /// <summary>
        /// The same list that is given to the adapter, kept here so a tapped grid position can be
        /// mapped back to a pest Id.
        /// </summary>
        private List<Pest> pests;
        private BottomNavigationView bottomNavigation;
        private string ScreenName = "Pests Screen";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.PestsLayout);

            //Initialize Toolbar
            InitToolbar();

            // Set Screen Title
            SetTitle(TranslationService.Instance.GetByKey("pests.navigationTitle"));

            // Set Bottom Tab bar list
            bottomNavigation = FindViewById<BottomNavigationView>(Resource.Id.navigation);
            SetBottomNavigation(bottomNavigation, AppConstants.MenuItemEnum.Pests);

            SetScreenNameAnalytics(this, ScreenName);

            mNotFoundTextView = FindViewById<TextView>(Resource.Id.shared_notfound_textview);
            mPestsRecyclerView = FindViewById<RecyclerView>(Resource.Id.rv_pests);
            mPestsRecyclerView.SetLayoutManager(new GridLayoutManager(this, 2));
            // Both views start hidden so that exactly one of them is made visible below, depending
            // on whether a list came back.
            mNotFoundTextView.Visibility = global::Android.Views.ViewStates.Gone;
            mPestsRecyclerView.Visibility = global::Android.Views.ViewStates.Gone;

            bottomNavigation = FindViewById<BottomNavigationView>(Resource.Id.navigation);

            pests = MasterService.Instance.GetPests();
            // Only a null result counts as not found; an empty list still shows the grid, with no
            // cells in it.
            if (pests != null)
            {
                mPestsRecyclerView.Visibility = global::Android.Views.ViewStates.Visible;

                mPestsAdapter = new PestsAdapter();
                mPestsAdapter.ItemClick += OnListItemClick;
                mPestsRecyclerView.SetAdapter(mPestsAdapter);
                // The list is assigned after the adapter is attached, so NotifyDataSetChanged is
                // needed to make the grid draw it.
                mPestsAdapter.PestDetails = pests;
                mPestsAdapter.NotifyDataSetChanged();
            }
            else
            {
                mNotFoundTextView.Visibility = global::Android.Views.ViewStates.Visible;
                mNotFoundTextView.Text = TranslationService.Instance.GetByKey("pests.noPestsFound");
            }
        }

        public void OnListItemClick(object obj, PestsListAdapterClickEventArgs eventArgs)
        {
            // Position is an index into pests, which is the adapter's own list, so it picks the
            // pest whose cell was tapped; for example, position 3 is the fourth pest.
            int position = eventArgs.Position;

            var intent = new Intent(this, typeof(PestDetailsActivity));
            intent.PutExtra("pestId", pests[position].Id);
            // Alongside the pest Id, this flag tells the details screen that it was opened from
            // the pest catalogue.
            intent.PutExtra("isFromPest", true);
            StartActivity(intent);
        }

    }
}
