/*
 * Lists treatment reports in a RecyclerView, one row per report, showing the customer name and the
 * ModifiedOn value. Each row holder wires its edit, delete and view icons to a single callback,
 * which the adapter raises as ItemClick. Subscribers tell the three actions apart by the View in
 * the event arguments and find the report through Position. Reports is assigned by the caller and
 * may be null, in which case no rows are shown.
 */
using System;
using System.Collections.Generic;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using Norritor.PPM.Mobile.Shared.Models;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    /// <summary
    /// TreatmentReport Adapter class.
    /// </summary>
    public class TreatmentReportsListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Exposed both as a public field and through Reports, and both refer to the same list.
        /// </summary>
        public List<TreatmentReport> reports;
        public List<TreatmentReport> Reports { get => reports; set => reports = value; }

        /// <summary>
        /// Listener,This event is for item click on grid
        /// </summary>
        public event EventHandler<TreatmentReportClickEventArgs> ItemClick;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.treatmentRecordTextItem, parent, false);
            var vh = new TreatmentReportsViewHolder(itemView, OnClick);
            return vh;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var viewHolder_ = viewHolder as TreatmentReportsViewHolder;
            viewHolder_.CustomerNameTextView.Text = Reports[position].CustomerName;
            // Any exception while formatting ModifiedOn is swallowed, and the date text is left as
            // it was.
            try
            {
                viewHolder_.DateTextView.Text = Reports[position].ModifiedOn.ToString();
            }
            catch (Exception)
            { 
            }
        }

        public override int ItemCount
        {
            get { return Reports == null ? 0 : Reports.Count; }
        }

        /// <summary>
        /// Raised only when ItemClick has subscribers; otherwise icon clicks have no effect.
        /// </summary>
        void OnClick(TreatmentReportClickEventArgs args) => ItemClick?.Invoke(this, args);
    }

    /// <summary>
    /// TreatmentReport Click Event Args class.
    /// </summary>
    public class TreatmentReportClickEventArgs:EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
    }

    /// <summary>
    /// Custom view holder for TreatmentReport Adapter
    /// </summary>
    public class TreatmentReportsViewHolder : RecyclerView.ViewHolder
    {
        public TextView CustomerNameTextView { get; set; }
        public TextView DateTextView { get; set; }
        public ImageView EditIcon { get; set; }
        public ImageView DeleteIcon { get; set; }
        public ImageView ViewIcon { get; set; }

        public TreatmentReportsViewHolder(View itemView, Action<TreatmentReportClickEventArgs> clickListener)
            : base(itemView)
        {
            // The customer name goes into the view with id treatment_product_name_textview in the
            // treatmentRecordTextItem layout.
            CustomerNameTextView = itemView.FindViewById<TextView>(Resource.Id.treatment_product_name_textview);
            DateTextView = itemView.FindViewById<TextView>(Resource.Id.date_textview);
            EditIcon = itemView.FindViewById<ImageView>(Resource.Id.edit_iconview);
            DeleteIcon = itemView.FindViewById<ImageView>(Resource.Id.delete_iconview);
            ViewIcon = itemView.FindViewById<ImageView>(Resource.Id.view_iconview);

            // Position is the holder's AdapterPosition at click time, so it follows the row if
            // items move.
            EditIcon.Click += (sender, e) => clickListener(new TreatmentReportClickEventArgs { View = EditIcon, Position = AdapterPosition});
            DeleteIcon.Click += (sender, e) => clickListener(new TreatmentReportClickEventArgs { View = DeleteIcon, Position = AdapterPosition});
            ViewIcon.Click += (sender, e) => clickListener(new TreatmentReportClickEventArgs { View = ViewIcon, Position = AdapterPosition });
        }

    }
}
