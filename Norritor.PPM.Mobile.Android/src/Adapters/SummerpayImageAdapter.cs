/*
 * Shows a grid of locally stored images with RecyclerView and raises ItemClick with the tapped
 * position. The caller fills SummerPayImageList directly. OnCreateViewHolder inflates each cell
 * and gives its SummerPayImageViewHolder the adapter's OnClick. OnBindViewHolder sizes the cell
 * and loads the image file into it with Picasso.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Net;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Java.IO;
using Square.Picasso;
using Norritor.PPM.Mobile.Shared.Models;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    class SummerpayImageAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// A public field with no change notification; after assigning or editing it, the caller
        /// must call NotifyDataSetChanged to refresh the grid.
        /// </summary>
        public List<PestPartnerSummerPayImage> SummerPayImageList;
        public event EventHandler<SummerPayImageClickEventArgs> ItemClick;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.SummerPayImageItem, parent, false);
            SummerPayImageViewHolder viewHolder = new SummerPayImageViewHolder(itemView, OnClick);
            return viewHolder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            SummerPayImageViewHolder itemViewHolder = viewHolder as SummerPayImageViewHolder;
            var context = itemViewHolder.ImageItemView.Context;
            // Copies the declared width into the height. For a fixed width such as 300 px the cell
            // becomes 300×300. If the width is MATCH_PARENT (-1) or WRAP_CONTENT (-2), the height
            // takes that same mode instead of a pixel size.
            itemViewHolder.ItemLayout.LayoutParameters.Height = itemViewHolder.ItemLayout.LayoutParameters.Width;
            // Image holds a file-system path, so the Uri is built from a File rather than parsed
            // as a URL.
            global::Android.Net.Uri uri = global::Android.Net.Uri.FromFile(new File(SummerPayImageList[position]?.Image));
            // Picasso loads and decodes the file off the main thread, then sets the result on the
            // ImageView.
            Picasso.With(context).Load(uri).Into(itemViewHolder.ImageItemView);

            itemViewHolder.ImageNameItemView.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// A null list counts as empty, so binding is never asked for a row that does not exist.
        /// </summary>
        public override int ItemCount => SummerPayImageList == null ? 0 : SummerPayImageList.Count;

        void OnClick(SummerPayImageClickEventArgs args) => ItemClick?.Invoke(this, args);
    }

    public class SummerPayImageClickEventArgs : EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
    }

    public class SummerPayImageViewHolder : RecyclerView.ViewHolder
    {
        public ImageView ImageItemView { get; set; }
        public TextView ImageNameItemView { set; get; }
        public View ItemLayout { get; set; }
        public SummerPayImageViewHolder(View itemView, Action<SummerPayImageClickEventArgs> clickListener) : base(itemView)
        {
            ItemLayout = itemView.FindViewById<View>(Resource.Id.summerpay_layout);
            ImageItemView = itemView.FindViewById<ImageView>(Resource.Id.summerpay_image);
            // Only the image is clickable; the name label raises no event. The position is read
            // when the tap happens.
            ImageItemView.Click += (sender, e) => clickListener(new SummerPayImageClickEventArgs { Position = AdapterPosition });
            ImageNameItemView = itemView.FindViewById<TextView>(Resource.Id.summerpay_imagename_tv);
        }
    }
}
