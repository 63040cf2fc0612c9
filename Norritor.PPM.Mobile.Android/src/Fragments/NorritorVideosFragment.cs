/*
 * Lists videos in a RecyclerView and opens a tapped one in YouTubeVideosActivity. The host picks
 * the source before the view is created. FromPestPartnerVideo loads the pest partner's videos,
 * FromMixingVideo loads videos for MixinVideosProductId, and otherwise the general list or the
 * list for VideoCategoryId is loaded. OnCreateView finds the views, builds the adapter and then
 * loads, so the adapter exists before GetVideosFromServer feeds it. The loaded list is kept in a
 * public property, and the click handler matches the tap position against whichever stored list is
 * non-empty.
 */
using Android.OS;
using AndroidX.RecyclerView.Widget;
using System.Collections.Generic;
using Norritor.PPM.Mobile.Android.Activities;
using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using Android.Content;
using Android.Views;
using Android.Widget;
using Norritor.PPM.Mobile.Android.Fragments;

namespace Norritor.PPM.Mobile.Android.Fragments
{
	public class NorritorVideosFragment : BaseFragment
	{
		RecyclerView mVideosRecyclerView;
		VideosAdapter mVideosAdapter;
		/// <summary>
		/// GetVideosFromServer fills only one of these three lists per call, chosen by the flags.
		/// The others keep whatever an earlier call left in them.
		/// </summary>
		public List<Video> videoDetails { get; private set; }
        public List<Video> mMixingVideos { get; private set; }
		public List<PestPartnerVideo> pestPartnervideoDetails { get; private set; }
        public LinearLayout mUploadButtonView { get; private set; }
        public TextView mNoVideosFoundView { get; private set; }

		bool fromPestPartnerVideo;
        bool fromMixingVideo;
        int mMixingVideosProductId;

		public bool FromPestPartnerVideo
		{
			get { return fromPestPartnerVideo; }
			set { fromPestPartnerVideo = value; }
		}

        public bool FromMixingVideo
        {
            get { return fromMixingVideo; }
            set { fromMixingVideo = value; }
        }

        /// <summary>
        /// Set to show the videos of one category instead of the general list.
        /// </summary>
        public int? VideoCategoryId { get; set; }

        public int MixinVideosProductId
        {
            get { return mMixingVideosProductId; }
            set { mMixingVideosProductId = value; }
        }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.norritor_videos_layout, container, false);

			InitViews(view);
			// SetAdapter must run before GetVideosFromServer, which writes straight into
			// mVideosAdapter.
			SetAdapter();

			GetVideosFromServer();

			return view;
		}

		void InitViews(View view)
		{
			mVideosRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.norritorVideosRecylerview);
			mVideosRecyclerView.Visibility = ViewStates.Visible;

			mNoVideosFoundView = view.FindViewById<TextView>(Resource.Id.noDataVideosTv);
			mNoVideosFoundView.Visibility = ViewStates.Gone;

			mUploadButtonView = view.FindViewById<LinearLayout>(Resource.Id.menuLayout);
			mUploadButtonView.Visibility = ViewStates.Gone;
		}

		void SetAdapter()
		{
			LinearLayoutManager layoutManager = new LinearLayoutManager(Activity);
			mVideosRecyclerView.SetLayoutManager(layoutManager);
            mVideosAdapter = new VideosAdapter(true);
            mVideosAdapter.ItemClick += OnListItemClick;

			mVideosRecyclerView.SetAdapter(mVideosAdapter);
		}

		public void GetVideosFromServer()
		{
			// The flags are checked in order, so FromPestPartnerVideo wins if both flags are set.
			if (fromPestPartnerVideo)
			{
				pestPartnervideoDetails = PestPartnerService.Instance.Get().PestPartnerVideos;

                mVideosAdapter.IsFromPestVideos(true);
				mVideosAdapter.PestPartnerVideosList = pestPartnervideoDetails;
				mVideosAdapter.ItemType = VideosAdapter.TypePestPartnerVideo;
			}
            else if (fromMixingVideo)
            {
                mMixingVideos = VideosService.Instance.GetVideosByProductId(MixinVideosProductId);
                mVideosAdapter.MixingVideosList = mMixingVideos;
                mVideosAdapter.ItemType = VideosAdapter.TypeMixingVideo;
            }
			else
			{
				// A category id, when present, takes precedence over the full video list.
				videoDetails = VideoCategoryId.HasValue ? VideosService.Instance.GetVideosByCatogaryId(VideoCategoryId.Value) : VideosService.Instance.GetVideos(true);
				// Only this branch shows the empty message, and a null result skips it and reaches
				// the adapter as is. Returning early leaves the adapter unnotified because the
				// list is hidden anyway.
				if (videoDetails != null && videoDetails.Count == 0)
				{
					mNoVideosFoundView.Visibility = ViewStates.Visible;
					mNoVideosFoundView.Text = TranslationService.Instance.GetByKey("videos.noVideosFound");
					mVideosRecyclerView.Visibility = ViewStates.Gone;
					return;
				}
				mVideosRecyclerView.Visibility = ViewStates.Visible;

				mVideosAdapter.VideosList = videoDetails;
				mVideosAdapter.ItemType = VideosAdapter.TypeVideo;
				mNoVideosFoundView.Visibility = ViewStates.Gone;
			}

			// Reached by every branch except the empty general list.
			mVideosAdapter.NotifyDataSetChanged();
		}

		public void OnListItemClick(object obj, VideosListAdapterClickEventArgs eventArgs)
		{
			int pos = eventArgs.Position;

			Intent intent = new Intent(Activity, typeof(YouTubeVideosActivity));

			string videoDesciption = null;
			string url = null;
			string title = string.Empty;

			// The lists are tried in a fixed order: general, then pest partner, then mixing. The
			// tap position indexes the first non-empty one. With none filled, the intent carries a
			// null description and URL and an empty title.
			if (videoDetails != null && videoDetails.Count > 0)
			{
				videoDesciption = videoDetails[pos].Description;
				url = videoDetails[pos].URL;
				title = videoDetails[pos].Title;
			}
			else if (pestPartnervideoDetails != null && pestPartnervideoDetails.Count > 0)
			{
				videoDesciption = pestPartnervideoDetails[pos].Description;
				url = pestPartnervideoDetails[pos].URL;
				title = pestPartnervideoDetails[pos].Title;
			}
            else if (mMixingVideos != null && mMixingVideos.Count > 0)
            {
                videoDesciption = mMixingVideos[pos].Description;
                url = mMixingVideos[pos].URL;
                title = mMixingVideos[pos].Title;
            }

			// The video title is passed under the productName key.
			intent.PutExtra("videoDesc", videoDesciption);
			intent.PutExtra("videoUrl", url);
			intent.PutExtra("productName", title);
			StartActivity(intent);
		}
	}
}
