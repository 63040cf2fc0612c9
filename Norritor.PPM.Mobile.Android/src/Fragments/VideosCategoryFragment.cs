/*
 * Shows video categories from FilterService in a two-column grid and opens the videos screen for a
 * tapped category. OnCreateView runs InitViews, SetAdapter and GetVideosCategory in that order,
 * because each step uses what the one before created: first the recycler view, then the adapter.
 * mVideoFilters serves both as the adapter's data and as the list the click handler indexes.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Android.Widget;
using Norritor.PPM.Mobile.Android.Activities;
using Norritor.PPM.Mobile.Android.Adapters;
using System.Collections.Generic;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;

namespace Norritor.PPM.Mobile.Android.Fragments
{
    public class VideosCategoryFragment : BaseFragment
    {

        RecyclerView mVideosCategoryRV;

        VideosCategoryAdapter mVideosCategoryAdapter;

        public TextView mNoCategoryFoundView { get; private set; }

        /// <summary>
        /// Starts as an empty list so it is never null before loading. GetVideosCategory replaces
        /// it.
        /// </summary>
        List<Filter> mVideoFilters = new List<Filter>();

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.videos_category_list, container, false);
            InitViews(view);
            SetAdapter();
            GetVideosCategory();
            return view;
        }

        private void InitViews(View view)
        {
            mVideosCategoryRV = view.FindViewById<RecyclerView>(Resource.Id.videos_category_rv);
            this.mVideosCategoryRV.Visibility = ViewStates.Visible;

            mNoCategoryFoundView = view.FindViewById<TextView>(Resource.Id.noCategoryFound);
            mNoCategoryFoundView.Visibility = ViewStates.Gone;
        }

        private void SetAdapter()
        {
            // Lays the categories out in two columns per row.
            RecyclerView.LayoutManager gridLayout = new GridLayoutManager(this.Activity, 2);
            mVideosCategoryRV.SetLayoutManager(gridLayout);


            this.mVideosCategoryAdapter = new VideosCategoryAdapter();
            this.mVideosCategoryAdapter.ItemClick += OnListItemClick;
            this.mVideosCategoryRV.SetAdapter(mVideosCategoryAdapter);
            this.mVideosCategoryAdapter.NotifyDataSetChanged();
        }

        public void GetVideosCategory()
        {
            mVideoFilters = FilterService.Instance.GetVideoCategories();
            // An empty category list hides the grid and shows the translated no-videos text.
            // Otherwise the grid is shown and the message hidden. The adapter receives the list in
            // both cases.
            if (mVideoFilters.Count == 0)
            {
                mVideosCategoryRV.Visibility = ViewStates.Gone;
                mNoCategoryFoundView.Visibility = ViewStates.Visible;
                mNoCategoryFoundView.Text = TranslationService.Instance.GetByKey("videos.noVideosFound");

            }
            else
            {
                mVideosCategoryRV.Visibility = ViewStates.Visible;
                mNoCategoryFoundView.Visibility = ViewStates.Gone;
            }
            this.mVideosCategoryAdapter.VideosCategory = mVideoFilters;
            this.mVideosCategoryAdapter.NotifyDataSetChanged();
        }

        public void OnListItemClick(object obj,CategoryClickEventArgs eventArgs)
        {
            Intent categoryVideosIntent = new Intent(this.Activity, typeof(NorritorVideosActivity));
            // Sends the ParentId of the filter at the tapped position under the video_category_id
            // extra.
            categoryVideosIntent.PutExtra("video_category_id", mVideoFilters[eventArgs.Position].ParentId);
            StartActivity(categoryVideosIntent);
        }
    }
}
