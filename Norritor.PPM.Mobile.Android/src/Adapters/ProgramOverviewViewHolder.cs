/*
 * Holds the section name view of one overview row. Only taps on that text view are forwarded to
 * the adapter's callback, with AdapterPosition read at tap time.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    public class ProgramOverviewViewHolder : RecyclerView.ViewHolder
    {
        public TextView SectionNameItemView { get; set; }


        public ProgramOverviewViewHolder(View itemView, Action<ProgramOverviewClickEventArgs> clickListener) : base(itemView)
        {
            SectionNameItemView = itemView.FindViewById<TextView>(Resource.Id.tvOverviewSectionName);

            SectionNameItemView.Click += (sender, e) => clickListener(new ProgramOverviewClickEventArgs { Position = AdapterPosition });
        }
    }
}
