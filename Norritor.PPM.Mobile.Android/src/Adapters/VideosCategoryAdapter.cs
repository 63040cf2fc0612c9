/*
 * Lists video categories by name in a RecyclerView and raises ItemClick with the tapped position.
 * VideosCategoryViewHolder reports taps back through the OnClick callback passed to it. The caller
 * assigns VideosCategory directly; a null list shows no rows.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Java.IO;
using Java.Util;
using Square.Picasso;
using Norritor.PPM.Mobile.Shared.Models;

namespace Norritor.PPM.Mobile.Android.Adapters
{

    public class VideosCategoryAdapter : RecyclerView.Adapter
    {
        public event EventHandler<CategoryClickEventArgs> ItemClick;
        /// <summary>
        /// A public field with no change notification; the caller must refresh the adapter after
        /// changing it.
        /// </summary>
        public List<Shared.Models.Filter> VideosCategory;
        /// <summary>
        /// Starts at -1, which matches no list index; this class never reads it.
        /// </summary>
        public int mSelectedPosition = -1;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.videos_category_item, parent, false);
            VideosCategoryViewHolder viewHolder = new VideosCategoryViewHolder(itemView, OnClick);
            return viewHolder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            VideosCategoryViewHolder itemViewHolder = viewHolder as VideosCategoryViewHolder;
            // Only the name is bound, so the row shows Filter.Name for that position.
            itemViewHolder.VideosCategoryTextView.Text = VideosCategory[position].Name;
        }

        public override int ItemCount => VideosCategory == null ? 0 : VideosCategory.Count;
        void OnClick(CategoryClickEventArgs args) => ItemClick?.Invoke(this, args);
    }

    public class CategoryClickEventArgs : EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
    }
}
