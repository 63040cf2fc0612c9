/*
 * Shows the user's bookmarked products in a vertical list and opens a product's detail screen when
 * one is tapped. The views and the adapter are built once in OnCreateView. OnResume reloads the
 * favourites from ProductService each time the fragment returns to the foreground, so bookmarks
 * changed elsewhere appear. The click handler indexes mBookmarkedProductList by adapter position,
 * so it relies on that list being the one last handed to the adapter.
 */
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Norritor.PPM.Mobile.Android.Activities;
using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Android.Model;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using AndroidX.RecyclerView.Widget;
using Android.Content;
using Android.Widget;

namespace Norritor.PPM.Mobile.Android.Fragments
{
    public class BookmarksFragment : BaseFragment
    {
        RecyclerView mBookmarkRecyclerView;
        List<ProductBookmarks> mProductBookmarkList;
        ProductListAdapter mProductListAdapter;
        /// <summary>
        /// Holds the favourites last loaded by LoadData and is replaced with a new list on every
        /// load.
        /// </summary>
        List<Product> mBookmarkedProductList;
        private TextView mNoBookmarksFoundTv;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.PPM_Bookmarks_fragment, container, false);
            InitViews(view);
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // In the fragment lifecycle this runs after OnCreateView, so the adapter and
            // empty-state label created in InitViews already exist here.
            LoadData();
            mProductListAdapter.NotifyDataSetChanged();
        }

        private void InitViews(View view)
        {
            mBookmarkedProductList = new List<Product>();
            mBookmarkRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.bookmarks_recycler_view);
            mProductListAdapter = new ProductListAdapter();
            // Tells the adapter to render its rows in bookmark form.
            mProductListAdapter.ItemType = ProductListAdapter.TypeBookMarks;
            mBookmarkRecyclerView.SetLayoutManager(new LinearLayoutManager(this.Activity));
            mProductListAdapter.ItemClick += OnBookMarkProductClick;
            mBookmarkRecyclerView.SetAdapter(mProductListAdapter);
            mNoBookmarksFoundTv = view.FindViewById<TextView>(Resource.Id.no_bookmarks_found);
        }
    


        void OnBookMarkProductClick(object obj, ProductListAdapterClickEventArgs args)
        {
            int position = args.Position;
            // The adapter position indexes the same list that LoadData gave the adapter.
            Product prod = mBookmarkedProductList[position];
            Intent productIntent = new Intent(this.Activity, typeof(ProductDescriptionActivity));
            productIntent.PutExtra("ProductId", prod.Id);
            // Passes the product id and a flag telling the detail screen it was opened from
            // bookmarks.
            productIntent.PutExtra("isFromBookmark", true);

            // ReorderToFront brings an existing ProductDescriptionActivity in the task to the
            // front instead of starting another instance.
            productIntent.AddFlags(ActivityFlags.ReorderToFront);
            StartActivity(productIntent); 
        }

        public void LoadData()
        {
            mBookmarkedProductList.Clear();
            mBookmarkedProductList = ProductService.Instance.GetFavourites();
            // With at least one favourite, the list goes to the adapter and the empty message is
            // hidden. With none, the translated no-bookmarks text is shown instead.
            if (mBookmarkedProductList.Count > 0)
            {
                mProductListAdapter.ProductBookmarkList = mBookmarkedProductList;
                mProductListAdapter.NotifyDataSetChanged();
                mNoBookmarksFoundTv.Visibility = ViewStates.Gone;
            }
            else
            {
                mNoBookmarksFoundTv.Visibility = ViewStates.Visible;
                mNoBookmarksFoundTv.Text = TranslationService.Instance.GetByKey("labels.nobookmarks");
            }
        }
    }
}
