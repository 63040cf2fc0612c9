using System;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    /// <summary>
    /// Keeps the image view of one program image row and forwards its taps to the adapter callback.
    /// AdapterPosition is read at tap time, so recycled rows report their current position.
    /// </summary>
    public class ProgramImageViewHolder : RecyclerView.ViewHolder
    {
        public ImageView ImageItemView { get; set; }

        public ProgramImageViewHolder(View itemView, Action<ProgramImageClickEventArgs> clickListener) : base(itemView)
        {
            ImageItemView = itemView.FindViewById<ImageView>(Resource.Id.ivProgramImageLayout);

            ImageItemView.Click += (sender, e) => clickListener(new ProgramImageClickEventArgs { Position = AdapterPosition });
        }
    }
}
