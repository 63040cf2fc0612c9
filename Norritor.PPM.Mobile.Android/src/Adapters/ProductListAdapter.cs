/*
 * Shows product tiles from one of three lists, chosen by ItemType: products, the secure choice
 * assurance products of a pest, or bookmarked products. ItemCount, GetImage and GetProductName
 * each switch on the same ItemType, so the count and the per-position lookups always read the same
 * list. A tile shows its image from a local file when one is given; otherwise it shows the product
 * name over a fixed basket drawable. Clicks and long clicks are forwarded to ItemClick and
 * ItemLongClick.
 */
namespace Norritor.PPM.Mobile.Android.Adapters
{
    using global::Android.Graphics;
    using global::Android.Views;
    using global::Android.Widget;
    using AndroidX.RecyclerView.Widget;
    using Norritor.PPM.Mobile.Shared;
    using Norritor.PPM.Mobile.Shared.Models;
    using System;
    using System.Collections.Generic;

    class ProductListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Holds TypeProduct, TypePest or TypeBookMarks; any other value gives a count of 0.
        /// </summary>
        int itemType;
        List<Product> productDetails;
        List<SecureChoiceAssuranceProduct> pestList;
        List<Product> productBookmarkList;

        public event EventHandler<ProductListAdapterClickEventArgs> ItemClick;
        public event EventHandler<ProductListAdapterClickEventArgs> ItemLongClick;

        public const int TypeProduct = 0;
        public const int TypePest = 1;
        public const int TypeBookMarks = 2;

        public List<Product> ProductDetails { get => productDetails; set => productDetails = value; }
        public List<SecureChoiceAssuranceProduct> PestList { get => pestList; set => pestList = value; }
        public int ItemType { get => itemType; set => itemType = value; }
        public List<Product> ProductBookmarkList { get => productBookmarkList; set => productBookmarkList = value; }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).
                        Inflate(Resource.Layout.products_list_item, parent, false);

            ProductListAdapterViewHolder productListAdapterViewHolder
                = new ProductListAdapterViewHolder(itemView, OnClick, OnLongClick);

            return productListAdapterViewHolder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            ProductListAdapterViewHolder productListAdapterViewHolder = viewHolder as ProductListAdapterViewHolder;
            var context = productListAdapterViewHolder.ProductImageView.Context;
            try
            {
                string image = GetImage(position);

                // The name text's visibility is set in both branches, so a recycled tile does not
                // carry it over from the item it showed before.
                if (string.IsNullOrEmpty(image))
                {
                    productListAdapterViewHolder.ProductTextView.Visibility = ViewStates.Visible;
                    productListAdapterViewHolder.ProductTextView.Text = GetProductName(position);
                    productListAdapterViewHolder.ProductImageView.SetImageResource(Resource.Drawable.basket);
                }
                else
                {
                    productListAdapterViewHolder.ProductTextView.Visibility = ViewStates.Gone;
                    // The image string is treated as a file path and wrapped as a file Uri for
                    // Glide.
                    global::Android.Net.Uri uri = global::Android.Net.Uri.FromFile(new Java.IO.File(image));

                    Bumptech.Glide.Glide.With(context)
                    .Load(uri)
                    .FitCenter()
                    .Into(productListAdapterViewHolder.ProductImageView);
                }
            }
            catch (Exception)
            {
                // Any exception thrown while looking up the image or starting its load hides the
                // image view.
                productListAdapterViewHolder.ProductImageView.Visibility = ViewStates.Gone;
            }



        }

        /// <summary>
        /// A null list counts as 0 items rather than throwing. With ItemType TypePest and a
        /// PestList of 4, the count is 4.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                switch (itemType)
                {
                    case TypeProduct:
                        return ProductDetails == null ? 0 : ProductDetails.Count;
                    case TypePest:
                        return PestList == null ? 0 : PestList.Count;
                    case TypeBookMarks:
                        return ProductBookmarkList == null ? 0 : ProductBookmarkList.Count;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// Returns the image path of the item at the position in the list chosen by ItemType, or
        /// null for an unknown type, which OnBindViewHolder treats as no image.
        /// </summary>
        string GetImage(int position)
        {
            switch (itemType)
            {
                case TypeProduct:
                    return ProductDetails[position].Image;
                case TypePest:
                    return PestList[position].ProductImage;
                case TypeBookMarks:
                    return ProductBookmarkList[position].Image;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns the name shown as the tile's text when the tile has no image; the pest list
        /// reads ProductName and the other two lists read Name.
        /// </summary>
        string GetProductName(int position)
        {
            switch (itemType)
            {
                case TypeProduct:
                    return ProductDetails[position].Name;
                case TypePest:
                    return PestList[position].ProductName;
                case TypeBookMarks:
                    return ProductBookmarkList[position].Name;
                default:
                    return null;
            }
        }

        void OnClick(ProductListAdapterClickEventArgs args) => ItemClick?.Invoke(this, args);

        void OnLongClick(ProductListAdapterClickEventArgs args) => ItemLongClick?.Invoke(this, args);
    }

    public class ProductListAdapterViewHolder : RecyclerView.ViewHolder
    {
        public ImageView ProductImageView { get; set; }
        public TextView ProductTextView { get; set; }
        
        /// <summary>
        /// Both listeners receive the AdapterPosition read when the event fires, which is an index
        /// into the list that ItemType selects.
        /// </summary>
        public ProductListAdapterViewHolder(View itemView, Action<ProductListAdapterClickEventArgs> clickListener, Action<ProductListAdapterClickEventArgs> longClickListener) : base(itemView)
        {
            ProductImageView = itemView.FindViewById<ImageView>(Resource.Id.product_image_small);
            ProductTextView = itemView.FindViewById<TextView>(Resource.Id.product_text_small);
            itemView.Click += (sender, e) => clickListener(new ProductListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
            itemView.LongClick += (sender, e) => longClickListener(new ProductListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
        }
    }

    /// <summary>
    /// Sent with ItemClick and ItemLongClick; View is the tile's item view.
    /// </summary>
    public class ProductListAdapterClickEventArgs : EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
    }
}
