using System;
using System.Collections.Generic;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Android.Model;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    /// <summary
    /// TreatmentReport Adapter class.
    /// </summary>
    public class ReportProductsAdapter : RecyclerView.Adapter
    {
        public List<Shared.Models.Product> products;
        public List<Shared.Models.Product> Products { get => products; set => products = value; }



        /// <summary>
        /// Listener,This event is for item click on grid
        /// </summary>
        public event EventHandler<ProductClickEventArgs> ItemClick;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.treatmentRecordTextItem, parent, false);
            var vh = new ProductsViewHolder(itemView, OnClick);
            return vh;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var viewHolder_ = viewHolder as ProductsViewHolder;
            viewHolder_.FilterTextView.Text = Products[position].Name;
        }

        public override int ItemCount
        {
            // A null product list counts as empty.
            get { return Products == null ? 0 : Products.Count; }
        }

        /// <summary>
        /// CheckStatus carries the edit icon's pressed state at the time of the click. Every row is
        /// rebound after listeners have run.
        /// </summary>
        void OnClick(ProductClickEventArgs args) 
        {
            ItemClick?.Invoke(this, args);
            NotifyDataSetChanged();
        }
    }

    /// <summary>
    /// Product Click Event Args class.
    /// </summary>
    public class ProductClickEventArgs:EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
        public bool CheckStatus { get; set; }
    }

    /// <summary>
    /// Custom view holder for TreatmentReport Adapter
    /// </summary>
    public class ProductsViewHolder : RecyclerView.ViewHolder
    {
        public TextView FilterTextView { get; set; }
        public ImageView EditIcon { get; set; }

        public ProductsViewHolder(View itemView, Action<ProductClickEventArgs> clickListener)
            : base(itemView)
        {
            FilterTextView = itemView.FindViewById<TextView>(Resource.Id.treatment_product_name_textview);
            EditIcon = itemView.FindViewById<ImageView>(Resource.Id.edit_iconview);

            // Clicks come only from the edit icon, not the whole row, and the event carries the
            // name TextView as its View.
            EditIcon.Click += (sender, e) => clickListener(new ProductClickEventArgs { View = FilterTextView, Position = AdapterPosition, CheckStatus = EditIcon.Pressed});
            
        }

    }
}
