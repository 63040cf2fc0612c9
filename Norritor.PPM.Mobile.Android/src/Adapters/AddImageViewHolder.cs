/*
 * Finds the picture and cancel views in an inflated row and turns taps on each into
 * AddImageClickEventArgs for the adapter's callback.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    public class AddImageViewHolder : RecyclerView.ViewHolder
    {
        public ImageView ImageItemView { get; set; }
        public ImageView CancelImageItem { get; set; }

        public AddImageViewHolder(View itemView, Action<AddImageClickEventArgs> clickListener) : base(itemView)
        {
            ImageItemView = itemView.FindViewById<ImageView>(Resource.Id.ivImage);

            // AdapterPosition is read when the tap happens, not at construction, so a recycled
            // holder reports the row it shows now.
            ImageItemView.Click += (sender, e) => clickListener(new AddImageClickEventArgs { Position = AdapterPosition });



            CancelImageItem = itemView.FindViewById<ImageView>(Resource.Id.ivCancel);

            // Setting CancelButton to true lets the handler tell a removal tap apart from a tap on
            // the picture.
            CancelImageItem.Click += (sender, e) => clickListener(new AddImageClickEventArgs { Position = AdapterPosition, CancelButton = true });

        }
    }
}
