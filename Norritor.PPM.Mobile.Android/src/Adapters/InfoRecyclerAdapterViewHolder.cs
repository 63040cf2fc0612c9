/*
 * Caches the image and text views of a product information item so an adapter can fill them on
 * bind without searching the view tree again. The constructor finds each view once by its resource
 * ID, and the properties hand out those references. Each value view has a matching title view, so
 * a caller can set or hide a heading together with its value.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.App;
using AndroidX.RecyclerView.Widget;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    public class InfoRecyclerAdapterViewHolder : RecyclerView.ViewHolder
    {

        ImageView productNameImageView;
        TextView productNameTextView;
        TextView productDescriptionTextView;

        TextView activeIntegtentsTextView;
        TextView activeIntegtentsTitleTextView;
        TextView classificationTextView;
        TextView classificationTitleTextView;
        TextView epaTextView;
        TextView epaTitleTextView;

        /// <summary>
        /// FindViewById returns null when the inflated layout has no view with that ID, so the
        /// matching property is null if the holder is built on a layout that lacks one of these
        /// nine IDs.
        /// </summary>
        public InfoRecyclerAdapterViewHolder(View view) : base(view)
        {
            productNameImageView = view.FindViewById<ImageView>(Resource.Id.info_product_image);
            productNameTextView = view.FindViewById<TextView>(Resource.Id.product_name_tv);
            productDescriptionTextView = view.FindViewById<TextView>(Resource.Id.product_desc_tv);

            activeIntegtentsTextView = view.FindViewById<TextView>(Resource.Id.active_integredients_tv);
            activeIntegtentsTitleTextView = view.FindViewById<TextView>(Resource.Id.active_integredients_title_tv);

            classificationTextView = view.FindViewById<TextView>(Resource.Id.class_tv);
            classificationTitleTextView = view.FindViewById<TextView>(Resource.Id.class_title_tv);

            epaTextView = view.FindViewById<TextView>(Resource.Id.epa_reg_tv);
            epaTitleTextView = view.FindViewById<TextView>(Resource.Id.epa_reg_title_tv);
        }

        public ImageView ProductNameImageView { get => productNameImageView; set => productNameImageView = value; }
        public TextView ProductNameTextView { get => productNameTextView; set => productNameTextView = value; }
        public TextView ProductDescriptionTextView { get => productDescriptionTextView; set => productDescriptionTextView = value; }
        /// <summary>
        /// The setters replace only the cached reference; the view inside the item layout is not
        /// changed or swapped.
        /// </summary>
        public TextView ActiveIntegtentsTextView { get => activeIntegtentsTextView; set => activeIntegtentsTextView = value; }
        public TextView ClassificationTextView { get => classificationTextView; set => classificationTextView = value; }
        public TextView EpaTextView { get => epaTextView; set => epaTextView = value; }
        public TextView ActiveIntegtentsTitleTextView { get => activeIntegtentsTitleTextView; set => activeIntegtentsTitleTextView = value; }
        /// <summary>
        /// ClassificationTitletTextView returns the view found under the class_title_tv ID.
        /// </summary>
        public TextView ClassificationTitletTextView { get => classificationTitleTextView; set => classificationTitleTextView = value; }
        public TextView EpaTitleTextView { get => epaTitleTextView; set => epaTitleTextView = value; }
    }
}
