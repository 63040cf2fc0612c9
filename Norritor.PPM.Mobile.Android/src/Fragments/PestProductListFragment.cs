/*
 * Shows a list of either products for one pest or pest-product entries, chosen by
 * IsFromPestScreen, and opens a product description screen when a row is tapped. The caller sets
 * Pest, the two lists and the flag before the view is created, because OnCreateView reads them
 * once. It does this through InitViews and then SetAdapter. InitViews fills or hides the pest
 * header and hides both the list and the not-found text. SetAdapter then shows either the list,
 * backed by one of the two lists, or the translated no-products message.
 */
using System;
using System.Collections.Generic;
using AndroidX.RecyclerView.Widget;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Bumptech.Glide;
using Java.IO;
using Norritor.PPM.Mobile.Android.Activities;
using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared.Helpers;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;

namespace Norritor.PPM.Mobile.Android.Fragments
{
    public class PestProductListFragment : BaseFragment
    {
        private TextView mPestNameTextView;
        private TextView mNotFoundTextView;
        private ImageView mPestImageView;
        private RecyclerView mPestImageRecyclerView;
        private ProductListAdapter mProductListAdapter;

        private Pest pest;

        public Pest Pest
        {
            get { return pest; }
            set { pest = value; }
        }

        /// <summary>
        /// Pest-product entries used when the flag is false; a tap passes on their ProductId.
        /// </summary>
        private List<SecureChoiceAssuranceProduct> pestProductsList = new List<SecureChoiceAssuranceProduct>();

        public List<SecureChoiceAssuranceProduct> PestProductsList
        {
            get { return pestProductsList; }
            set { pestProductsList = value; }
        }

        /// <summary>
        /// Full product records used when the flag is true; a tap passes on their Id.
        /// </summary>
        private List<Product> productsDetailsList = new List<Product>();

        public List<Product> ProductsDetailsList
        {
            get { return productsDetailsList; }
            set { productsDetailsList = value; }
        }

        /// <summary>
        /// Chooses both the header and the list source: true shows the pest name and image with
        /// ProductsDetailsList, false hides them and uses PestProductsList.
        /// </summary>
        private bool isFromPestScreen = false;

        public bool IsFromPestScreen
        {
            get { return isFromPestScreen;}
            set { isFromPestScreen = value; }
        }

        public override global::Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_pest_product, container, false);
            InitViews(view);
            SetAdapter();
            return view;
        }

        private void InitViews(global::Android.Views.View view)
        {
            mPestNameTextView = view.FindViewById<TextView>(Resource.Id.fragment_pest_name);
            mPestImageView = view.FindViewById<ImageView>(Resource.Id.fragment_pest);
            mPestImageRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.fragment_pest_product_image_rv);
            mNotFoundTextView = view.FindViewById<TextView>(Resource.Id.products_text_barcode_not_matching);

            if (isFromPestScreen)
            {
                // Pest must be set in this branch; its Image is treated as a local file path,
                // turned into a file URI and loaded by Glide scaled to fit the view.
                mPestNameTextView.Text = pest.Name;
                global::Android.Net.Uri localImageUri = global::Android.Net.Uri.FromFile(new File(pest.Image));
                Glide.With((global::Android.App.Activity)Activity).Load(localImageUri).FitCenter().Into(mPestImageView);
            }
            else
            {
                mPestNameTextView.Visibility = ViewStates.Gone;
                mPestImageView.Visibility = ViewStates.Gone;

            }

            mNotFoundTextView.Visibility = ViewStates.Gone;

            // Starts hidden so that SetAdapter alone decides whether the list or the not-found
            // message is shown.
            mPestImageRecyclerView.Visibility = ViewStates.Gone;

        }

        private void SetAdapter()
        {
            // When both lists are empty no adapter is created and no click handler is attached, so
            // OnPestProductClick can only run once a list has rows.
            if (productsDetailsList.Count > 0 || pestProductsList.Count > 0)
            {
                mPestImageRecyclerView.Visibility = ViewStates.Visible;
            }
            else
            {
                mPestImageRecyclerView.Visibility = ViewStates.Gone;
                mNotFoundTextView.Text = TranslationService.Instance.GetByKey("products.noproductsfound");
                mNotFoundTextView.Visibility = ViewStates.Visible;
                return;
            }

            mProductListAdapter = new ProductListAdapter();

            if (isFromPestScreen)
            {
                mProductListAdapter.ProductDetails = productsDetailsList;
            }
            else
            {
                mProductListAdapter.PestList = pestProductsList;
            }
            // The item type matches the list handed over above, so the adapter draws product rows
            // for the pest screen and pest rows otherwise.
            mProductListAdapter.ItemType = isFromPestScreen ? ProductListAdapterType.ProductListAdapterTypeProduct : ProductListAdapterType.ProductListAdapterTypePest;
            mPestImageRecyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
            mPestImageRecyclerView.NestedScrollingEnabled = false;
            mPestImageRecyclerView.SetAdapter(mProductListAdapter);
            mProductListAdapter.ItemClick += OnPestProductClick;
        }

        public void OnPestProductClick(object obj, ProductListAdapterClickEventArgs args)
        {
            // productId stays 0 if both lists are null or empty; PestProductsList is checked
            // first, so whenever it has rows the tapped position indexes it.
            int productId = 0;
            var pos = args.Position;
            if (pestProductsList != null && pestProductsList.Count > 0)
            {
                productId = pestProductsList[pos].ProductId;
            }
            else if (productsDetailsList != null && productsDetailsList.Count > 0)
            {
                productId = productsDetailsList[pos].Id;
            }
            Intent intent = new Intent(Activity, typeof(ProductDescriptionActivity));
            intent.PutExtra("ProductId", productId);
            // ReorderToFront brings an already running ProductDescriptionActivity to the front
            // instead of stacking a second one; the id travels in the "ProductId" extra.
            intent.AddFlags(ActivityFlags.ReorderToFront);

            StartActivity(intent);
        }
    }
}
