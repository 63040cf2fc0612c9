/*
 * Renders one of four video lists in a RecyclerView, chosen by ItemType: catalogue videos, the
 * user's own uploads, partner videos and mixing videos. All four types share one row layout and
 * holder. OnBindViewHolder fills in the title, picks a thumbnail source and toggles the category
 * text, more icon and upload progress bar, then loads the thumbnail with Glide. For YouTube-hosted
 * types the thumbnail address is built from the last path segment of the video URL. Row taps and
 * more-icon taps travel through the holder to two separate adapter events, each carrying the
 * adapter position at tap time.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using Java.Net;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using System;
using System.Collections.Generic;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    public class VideosAdapter : RecyclerView.Adapter
    {
        public const int TypeVideo = 0;
        public const int TypeMyVideo = 1;
        public const int TypePestPartnerVideo = 2;
        public const int TypeMixingVideo = 3;

        private List<Video> mVideosList;
        private List<Video> mMixingVideosList;
        private List<PPMVideo> mMyVideosList;
        private List<PestPartnerVideo> mPestPartnerVideosList;
        private bool isFromNorritorVideos;
        private bool isFromPestVideos;

        /// <summary>
        /// Selects which of the four lists is bound and counted. The caller must set it together
        /// with the matching list before the RecyclerView asks for ItemCount, because
        /// GetVideosCount dereferences that list without a null check.
        /// </summary>
        private int itemType;

        public event EventHandler<VideosListAdapterClickEventArgs> ItemClick;
        public event EventHandler<VideosListAdapterClickEventArgs> MoreIconClick;

        public int ItemType { get => itemType; set => itemType = value; }

        public VideosAdapter(bool isFromNorritorVideos)
        {
            this.isFromNorritorVideos = isFromNorritorVideos;
        }

        public void IsFromPestVideos(bool isFromPestVideos)
        {
            this.isFromPestVideos = isFromPestVideos;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.video_list_row, parent, false);
            VideosViewHolder vh = new VideosViewHolder(itemView, OnClick,OnMoreIconClick);
            return vh;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            string thumbnailURL = null;

            VideosViewHolder vh = holder as VideosViewHolder;
            var context = vh.VideoImageView.Context;
            string URL;
            string description = string.Empty;
            // These defaults are reset on every bind because holders are reused across types and
            // across upload states. The cases below only override what differs.
            vh.VideoCategoryTextView.Visibility = ViewStates.Visible;
            vh.MoreImageView.Visibility = ViewStates.Gone;

            switch (itemType)
            {
                case TypeVideo:
                    var item = mVideosList[position];
                    description = item.Title;
                    // The id is the last path segment of the URL. For example, "x/y/abc" gives
                    // "abc", which becomes the path segment in the thumbnail address.
                    URL = ExtractYoutubeId(item.URL);
                    thumbnailURL = "http://img.youtube.com/vi/" + URL + "/0.jpg";
                    vh.VideoCategoryTextView.Text = TranslationService.Instance.GetByKey("videos.categoryText") + ": " + item.CategoryName;
                    break;

                case TypeMyVideo:

                    PPMVideo myVideosItem = mMyVideosList[position];
                    description = myVideosItem.Title;

                    // A local thumbnail path takes priority over the remote one and is turned into
                    // a file URI for Glide.
                    if (!string.IsNullOrEmpty(myVideosItem.LocalThumbnailPath))
                        thumbnailURL = "file://" + myVideosItem.LocalThumbnailPath;
                    else
                        thumbnailURL = myVideosItem.ThumbnailURL;

                    // Uploads for which the service allows more options show the more icon. The
                    // others instead show the service's upload-percentage text and a progress bar.
                    if (VideosService.Instance.IsDisplayMoreOptions(myVideosItem.UniqueVideoId))
                    {
                        vh.MoreImageView.Visibility = ViewStates.Visible;
                        vh.VideoCategoryTextView.Visibility = ViewStates.Gone;
                        vh.VideoUploadProgressBar.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        vh.MoreImageView.Visibility = ViewStates.Gone;
                        vh.VideoCategoryTextView.Visibility = ViewStates.Visible;
                        vh.VideoCategoryTextView.Text = VideosService.Instance.GetUploadedSizePercentage(myVideosItem.UniqueVideoId);
                        vh.VideoUploadProgressBar.Visibility = ViewStates.Visible;
                    }

                    break;

                case TypePestPartnerVideo:
                    var pestItem = mPestPartnerVideosList[position];
                    description = pestItem.Title;
                    URL = ExtractYoutubeId(pestItem.URL);
                    thumbnailURL = "http://img.youtube.com/vi/" + URL + "/0.jpg";
                    vh.VideoCategoryTextView.Visibility = ViewStates.Gone;
                    break;

                case TypeMixingVideo:
                    var mixingItem = mMixingVideosList[position];
                    description = mixingItem.Title;
                    URL = ExtractYoutubeId(mixingItem.URL);
                    thumbnailURL = "http://img.youtube.com/vi/" + URL + "/0.jpg";
                    vh.VideoCategoryTextView.Visibility = ViewStates.Gone;
                    break;
            }

            vh.VideoDescTextView.Text = description;

            // For a null or empty thumbnail address the image view is not touched by this method.
            if (!string.IsNullOrEmpty(thumbnailURL))
            {
                // Only MalformedURLException is caught and printed. Any other exception from the
                // Glide call propagates to the caller.
                try
                {
                    Bumptech.Glide.Glide.With(context).Load(thumbnailURL).FitCenter().Into(vh.VideoImageView);
                }
                catch (MalformedURLException exception)
                {
                    exception.PrintStackTrace();
                }
            }
        }

        public override int ItemCount
        {
            get
            {
                return GetVideosCount();
            }
        }

        /// <summary>
        /// An unknown itemType gives zero rows, while a known type throws if its list is still
        /// null.
        /// </summary>
        private int GetVideosCount()
        {
            switch (itemType)
            {
                case TypeVideo:
                    return mVideosList.Count;

                case TypeMyVideo:
                    return mMyVideosList.Count;

                case TypePestPartnerVideo:
                    return mPestPartnerVideosList.Count;

                case TypeMixingVideo:
                    return mMixingVideosList.Count;

                default:
                    return 0;
            }
        }

        public List<Video> VideosList { get => mVideosList; set => mVideosList = value; }
        public List<PPMVideo> MyVideosList { get => mMyVideosList; set => mMyVideosList = value; }
        public List<PestPartnerVideo> PestPartnerVideosList { get => mPestPartnerVideosList; set => mPestPartnerVideosList = value; }
        public List<Video> MixingVideosList { get => mMixingVideosList; set => mMixingVideosList = value; }

        void OnClick(VideosListAdapterClickEventArgs args) => ItemClick?.Invoke(this, args);

        void OnMoreIconClick(VideosListAdapterClickEventArgs args) => MoreIconClick?.Invoke(this, args);

        /// <summary>
        /// Returns the text after the last '/'. A URL without '/' comes back whole, one ending in
        /// '/' gives an empty id, and a null url throws.
        /// </summary>
        private string ExtractYoutubeId(string url)
        {
            string[] words = url.Split('/');
            return words[words.Length - 1];
        }
    }

    public class VideosViewHolder : RecyclerView.ViewHolder
    {
        public ImageView VideoImageView { get; set; }
        public ImageView MoreImageView { get; set; }
        public TextView VideoDescTextView { get; set; }
        public TextView VideoCategoryTextView { get; set; }
        public TextView VideoViewsTextView { get; set; }
        public ProgressBar VideoUploadProgressBar { get; set; }

        /// <summary>
        /// Whole-row taps go to clickListener and taps on the more icon go to
        /// moreIconClickListener. Both read AdapterPosition at tap time.
        /// </summary>
        public VideosViewHolder(View itemView, Action<VideosListAdapterClickEventArgs> clickListener, Action<VideosListAdapterClickEventArgs> moreIconClickListener) : base(itemView)
        {
            VideoImageView = itemView.FindViewById<ImageView>(Resource.Id.videoImageView);
            MoreImageView = itemView.FindViewById<ImageView>(Resource.Id.moreImageView);
            VideoDescTextView = itemView.FindViewById<TextView>(Resource.Id.videoDescTextView);
            VideoCategoryTextView = itemView.FindViewById<TextView>(Resource.Id.videoCategoryTextView);
            VideoViewsTextView = itemView.FindViewById<TextView>(Resource.Id.videoViewsTextView);
            VideoUploadProgressBar = itemView.FindViewById<ProgressBar>(Resource.Id.videoUploadProgressbar);
            itemView.Click += (sender, e) => clickListener(new VideosListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
            MoreImageView.Click += (sender, e) => moreIconClickListener(new VideosListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
        }
    }

    public class VideosListAdapterClickEventArgs : EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
    }
}
