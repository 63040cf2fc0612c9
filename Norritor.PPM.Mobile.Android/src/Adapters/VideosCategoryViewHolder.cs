/*
 * Row holder for the video category list: it keeps the category label and reports taps on it as a
 * position.
 */
using System;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Provider;
using Java.Security;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    public class VideosCategoryViewHolder : RecyclerView.ViewHolder
    {
        public TextView VideosCategoryTextView { get; set; }
        public VideosCategoryViewHolder(View itemView, Action<CategoryClickEventArgs> clickListener) : base(itemView)
        {
            VideosCategoryTextView = itemView.FindViewById<TextView>(Resource.Id.video_category_tv);
            // AdapterPosition is read at tap time, so the position stays correct after the list
            // changes.
            VideosCategoryTextView.Click += (sender, e) => clickListener(new CategoryClickEventArgs { Position = AdapterPosition });
        }
    }
}
