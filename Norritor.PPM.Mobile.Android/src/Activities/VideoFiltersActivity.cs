/*
 * Shows the video category filters from FilterService as a checklist and saves the user's changes
 * back to it. Each tap marks a filter as selected or deselected. Reset clears all filters in the
 * service and reloads the list. Apply saves every filter that carries either mark and then closes
 * the screen. Back and Apply both finish with Result.Ok, so the result code alone does not tell
 * the caller whether Apply was pressed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Firebase.Analytics;
using Microsoft.AppCenter.Analytics;
using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using Filter = Norritor.PPM.Mobile.Shared.Models.Filter;

namespace Norritor.PPM.Mobile.Android.Activities
{
    [Activity(Label = "VideoFiltersActivity", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/SecondaryTheme")]
    public class VideoFiltersActivity : BaseActivity
    {
        private List<Filter> videoFilters = new List<Filter>();
        string ScreenName="Video Filter Screen";
        /// <summary>
        /// The toolbar's done view, reused here as the Reset button.
        /// </summary>
        private NunitoCustomTextView ResetButton;
        private Button ApplyButton;

        private RecyclerView mProductFiltersRecyclerView;
        private FiltersListAdapter mFiltersAdapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Filters);
            InitToolbar();
            SetTitle(TranslationService.Instance.GetByKey("products.filterby"));
            ChangeLeftIconToCancel();
            InitViews();
           
        }

        private void InitViews()
        {
            ResetButton = FindViewById<NunitoCustomTextView>(Resource.Id.done_tv);
            ApplyButton = FindViewById<Button>(Resource.Id.applyFilters_button);
            ApplyButton.Text = TranslationService.Instance.GetByKey("products.apply");
            ApplyButton.Click += ApplyFiltersButtonClick;

            ResetButton.Text = TranslationService.Instance.GetByKey("products.reset"); 
            ResetButton.SetAllCaps(false);
            ResetButton.TextSize = 14;
            ResetButton.Visibility = ViewStates.Visible;
            ResetButton.Click += ResetButtonClick;

            mProductFiltersRecyclerView = FindViewById<RecyclerView>(Resource.Id.filtersTypeList);

            videoFilters = FilterService.Instance.GetVideoCategories();
            // Runs before the adapter exists, so the Reset color reflects the filters as loaded
            // from the service.
            CheckAnyFiltersIsSeleted();

            // With no filters the Apply button is hidden, and the screen can only be left by going
            // back, which still returns Ok.
            if (videoFilters.Count == 0)
            {
                FindViewById<TextView>(Resource.Id.noFiltersTextView).Text =
                    TranslationService.Instance.GetByKey("products.noFiltersAvailable");
                FindViewById<TextView>(Resource.Id.noFiltersTextView).Visibility = ViewStates.Visible;
                FindViewById<RecyclerView>(Resource.Id.filtersTypeList).Visibility = ViewStates.Gone;

                ApplyButton.Visibility = ViewStates.Gone;
            }
            else
            {

                FindViewById<TextView>(Resource.Id.noFiltersTextView).Visibility = ViewStates.Gone;

                mFiltersAdapter = new FiltersListAdapter();
                mFiltersAdapter.Filters = videoFilters;
                mFiltersAdapter.ItemClick += OnListItemClick;


                mProductFiltersRecyclerView.SetLayoutManager(new LinearLayoutManager(this));
                mProductFiltersRecyclerView.SetAdapter(mFiltersAdapter);

            }

        }

        /// <summary>
        /// The new state is the inverse of CheckStatus, which is the state before the tap. A
        /// checked filter becomes IsSelected false and IsDeSelected true, and an unchecked one the
        /// reverse. Either way the filter ends up with exactly one flag set, which is what Apply
        /// looks for.
        /// </summary>
        public void OnListItemClick(object obj, FiltersListAdapterClickEventArgs eventArgs)
        {
            videoFilters[eventArgs.Position].IsSelected = !eventArgs.CheckStatus;
            videoFilters[eventArgs.Position].IsDeSelected = eventArgs.CheckStatus;
            CheckAnyFiltersIsSeleted();
        }

        /// <summary>
        /// Reloading from the service after the reset replaces the local list. The adapter's list
        /// is swapped as well, so it stops showing the old objects.
        /// </summary>
        private void ResetButtonClick(object objext, EventArgs eventArgs)
        {
            FilterService.Instance.ResetAllVideoFilters();
            videoFilters =
                FilterService.Instance.GetVideoCategories();
            if (mFiltersAdapter != null)
            {
                mFiltersAdapter.Filters = videoFilters;
                mFiltersAdapter.NotifyDataSetChanged();
            }
            CheckAnyFiltersIsSeleted();
        }

        private void ApplyFiltersButtonClick(object objext, EventArgs eventArgs)
        {
            // A filter with either flag set is saved, so a deselection is kept as well as a
            // selection. With none, nothing is written, but the screen still closes with Ok.
            List<Filter> selectedFilters=videoFilters.Where(x => x.IsSelected||x.IsDeSelected).ToList();
            if (selectedFilters.Any())
            {
                FilterService.Instance.SaveVideoTypeFilters(selectedFilters);
            }

            SetResult(Result.Ok);
            Finish();
        }

        public override void OnBackPressed()
        {
            SetResult(Result.Ok);
            base.OnBackPressed();
        }

        /// <summary>
        /// Only IsSelected counts here: with at least one selected filter Reset turns teal,
        /// otherwise light gray. Removing each handler before adding it again keeps exactly one
        /// subscription per button, however often this runs.
        /// </summary>
        private void CheckAnyFiltersIsSeleted()
        {

            bool isSelected = false;
            List<Filter> selectedFilters = videoFilters.Where(x => x.IsSelected).ToList();
            if (selectedFilters.Any())
            {
                isSelected = true;
            } 

            if (isSelected)
            {
                ResetButton.SetTextColor(Resources.GetColor(Resource.Color.Teal000));
                ResetButton.Click -= ResetButtonClick;
                ApplyButton.Click -= ApplyFiltersButtonClick;
                ResetButton.Click += ResetButtonClick;
                ApplyButton.Click += ApplyFiltersButtonClick;
            }
            else
            {
                ResetButton.SetTextColor(Resources.GetColor(Resource.Color.LightGray));
                ResetButton.Click -= (sender, args) => { };
                ApplyButton.Click -= (sender, args) => { };
            }

        }
    }
}
