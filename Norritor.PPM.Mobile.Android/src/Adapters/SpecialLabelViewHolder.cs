/*
 * Holds a special-label or additional-document row. It looks up the label text views, translates
 * the three button captions once, and wires the download, email and view buttons to a callback
 * from the adapter. Each tap sends the pressed button and the row's current position.
 */
using System;
using Android.Widget;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Norritor.PPM.Mobile.Shared.Service;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    public class SpecialLabelViewHolder : RecyclerView.ViewHolder
    {
        public TextView titleTextView;
        public TextView effectiveTextView;
        public TextView expiresTextView;
        public TextView renewelTextView;
        public TextView descriptionTextView;
        public TextView forUseAgainstTextView;
        public TextView documentTitleTextView;

        /// <summary>
        /// Kept as fields so that each click lambda can pass its own button as InfoButton.
        /// </summary>
        private LinearLayout downloadButton;
        private LinearLayout mailButton;
        private LinearLayout viewButton;

        public SpecialLabelViewHolder(View itemView, Action<SpecialLabelDocumentClickEventArgs> clickListener) : base(itemView)
        {
            titleTextView = itemView.FindViewById(Resource.Id.titleTextView) as TextView;
            effectiveTextView = itemView.FindViewById(Resource.Id.effectiveTextView) as TextView;
            expiresTextView = itemView.FindViewById(Resource.Id.expiresTextView) as TextView;
            renewelTextView = itemView.FindViewById(Resource.Id.renewelTextView) as TextView;
            descriptionTextView = itemView.FindViewById(Resource.Id.descriptionTextView) as TextView;
            forUseAgainstTextView = itemView.FindViewById(Resource.Id.forUseAgainstTextView) as TextView;
            documentTitleTextView = itemView.FindViewById(Resource.Id.documentTitleTextView) as TextView;

            downloadButton = itemView.FindViewById<LinearLayout>(Resource.Id.downloadButton);
            mailButton = itemView.FindViewById<LinearLayout>(Resource.Id.mailButton);
            viewButton = itemView.FindViewById<LinearLayout>(Resource.Id.viewButton);

            // AdapterPosition is read when the tap happens, not at construction, so a recycled
            // holder reports the row it is currently bound to.
            downloadButton.Click += (sender, e) => clickListener(
                new SpecialLabelDocumentClickEventArgs { InfoButton = downloadButton, Position = AdapterPosition });
            mailButton.Click += (sender, e) => clickListener(
                new SpecialLabelDocumentClickEventArgs { InfoButton = mailButton, Position = AdapterPosition });
            viewButton.Click += (sender, e) => clickListener(
                new SpecialLabelDocumentClickEventArgs { InfoButton = viewButton, Position = AdapterPosition });

            // Button captions do not depend on the row, so they are set once here rather than on
            // each bind.
            itemView.FindViewById<TextView>(Resource.Id.downloadButtonTextView).Text = TranslationService.Instance.GetByKey("labels.download");
            itemView.FindViewById<TextView>(Resource.Id.mailButtonTextView).Text = TranslationService.Instance.GetByKey("labels.email");
            itemView.FindViewById<TextView>(Resource.Id.viewButtonTextView).Text = TranslationService.Instance.GetByKey("labels.view");
        }
    }
    /// <summary>
    /// Carries the pressed button, which lets the handler tell download, email and view apart, and
    /// the tapped row's adapter position.
    /// </summary>
    public class SpecialLabelDocumentClickEventArgs : EventArgs
    {
        public LinearLayout InfoButton { get; set; }
        public int Position { get; set; }
    }
}
