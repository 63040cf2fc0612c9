/*
 * Shows the product list from ProductService in a RecyclerView. A text box narrows the list by
 * name prefix, and a toolbar icon opens a filter screen. GetProductsFromServer reloads the full
 * list into ProductDetails and empties SearchedProductDetails. searchProducts builds
 * SearchedProductDetails from ProductDetails and gives it to the adapter instead. Tapping an item
 * maps the adapter position into whichever of the two lists was last given to the adapter, so both
 * lists must match what the adapter shows. A filter screen that returns Ok clears the search and
 * reloads the list.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Firebase.Analytics;
using Google.Android.Material.BottomNavigation;
using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using static Android.Provider.Settings;
using static Android.Views.View;
using static Android.Widget.AdapterView;

namespace Norritor.PPM.Mobile.Android.Activities
{
    [Activity(Label = "ProductListActivity", Theme = "@style/SecondaryTheme", ScreenOrientation = ScreenOrientation.Portrait,WindowSoftInputMode = SoftInput.AdjustPan)]
    public class ProductListActivity : BaseActivity, IClickCallback
    {
        private RecyclerView mProductRecyclerView;
        private ProductListAdapter mProductListAdapter;

        /// <summary>
        /// Full list from the last GetProductsFromServer call. searchProducts filters this list,
        /// and taps index it when no search has matches.
        /// </summary>
        private List<Product> ProductDetails = new List<Product>();
        /// <summary>
        /// Non-empty only while a search has matches. OnListItemClick uses that to decide which
        /// list the tapped position refers to.
        /// </summary>
        private List<Product> SearchedProductDetails = new List<Product>();
        private EditText searchEditText;
        private ImageView cancelIcon;
        private TextView mNotFoundTextViewView;
        private BottomNavigationView bottomNavigation;
        /// <summary>
        /// Screen name sent to SetScreenNameAnalytics.
        /// </summary>
        private string ScreenName = "Product List Screen";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_product_list);
            this.InitViews();
            this.InitToolbar();
            // A search icon is set first. GetProductsFromServer then replaces it with a filter
            // icon or removes it. Because this activity is passed as the callback, taps on the
            // icon reach OnClick.
            SetRightIconEnabled(Resource.Drawable.Search, this);
            SetTitle(Norritor.PPM.Mobile.Shared.Service.TranslationService.Instance.GetByKey("products.navigationTitle"));
            bottomNavigation = FindViewById<BottomNavigationView>(Resource.Id.bottomNavigation);
            SetBottomNavigation(bottomNavigation, AppConstants.MenuItemEnum.Products);
            SetScreenNameAnalytics(this, ScreenName);
            this.mProductListAdapter = new ProductListAdapter();
            this.mProductListAdapter.ItemType = ProductListAdapter.TypeProduct;
            var layoutManager = new LinearLayoutManager(this);
            this.mProductRecyclerView.SetLayoutManager(layoutManager);
            this.mProductListAdapter.ItemClick += this.OnListItemClick;
            this.mProductRecyclerView.SetAdapter(this.mProductListAdapter);
            searchEditText = FindViewById<EditText>(Resource.Id.searchEditTextView);
            searchEditText.Hint = Norritor.PPM.Mobile.Shared.Service.TranslationService.Instance.GetByKey("products.search");
            cancelIcon = FindViewById<ImageView>(Resource.Id.searchIconView);
            cancelIcon.Click += this.CancelIconClick;
            // Every text change reruns the search, including text cleared in code. Empty text
            // reloads the full list and hides the cancel icon.
            this.searchEditText.AfterTextChanged += delegate (object sender, global::Android.Text.AfterTextChangedEventArgs e)
            {
                searchProducts(searchEditText.Text);
            };
            // Initial load, done after the adapter and the search box are wired so the first
            // result is shown.
            GetProductsFromServer();
        }

        private void GetProductsFromServer()
        {
            // Hides both the list and the empty message, and detaches the adapter's data before
            // reloading. This stops stale rows or a stale message from staying visible.
            mNotFoundTextViewView.Visibility = ViewStates.Gone;
            mProductRecyclerView.Visibility = ViewStates.Gone;
            mProductListAdapter.ProductDetails = null;
            mProductListAdapter.NotifyDataSetChanged();
            ProductDetails = ProductService.Instance.GetAll(true);
            List<string> selectedProductIds = ProductService.Instance.GetAll(true).Select(i => i.Name).ToList();
            // With no search results, OnListItemClick reads positions from ProductDetails again.
            SearchedProductDetails.Clear();
            if (ProductDetails != null && ProductDetails.Count > 0)
            {
                mProductRecyclerView.Visibility = ViewStates.Visible;
                mProductListAdapter.ProductDetails = ProductDetails;
                mProductListAdapter.NotifyDataSetChanged();
            }
            else
            {
                mNotFoundTextViewView.Visibility = ViewStates.Visible;
                mNotFoundTextViewView.Text = Norritor.PPM.Mobile.Shared.Service.TranslationService.Instance.GetByKey("products.noproductsfound");
                // Removes the right icon for now. The check below can set a filter icon again when
                // GetAll(false) returns items.
                SetRightIconEnabled(0, this);
            }

            // The icon depends on GetAll(false), not on the list just shown. It is a filled filter
            // when a filter is applied and a plain filter otherwise. When GetAll(false) is empty,
            // the icon and the search box are both hidden.
            if (ProductService.Instance.GetAll(false).Count > 0)
            {
                if (FilterService.Instance.CheckFiltersIsApplied())
                {
                    SetRightIconEnabled(Resource.Drawable.Filter_Filled, this);
                }
                else
                {
                    SetRightIconEnabled(Resource.Drawable.Filter, this);
                }
            }
            else
            {
                SetRightIconEnabled(0, this);
                searchEditText.Visibility = ViewStates.Gone;
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] global::Android.App.Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Only an Ok result resets the search and reloads, such as the one from the filter
            // screen that OnClick starts with request code 1111. The request code is not checked.
            if (resultCode == Result.Ok)
            {
                this.searchEditText.Text = "";
                this.GetProductsFromServer();
            }
        }

        private void InitViews()
        {
            this.mProductRecyclerView = FindViewById<RecyclerView>(Resource.Id.product_list_recyclerView);
            mNotFoundTextViewView = FindViewById<TextView>(Resource.Id.productsTextView);
        }

        private void CancelIconClick(object objext, EventArgs eventArgs)
        {
            this.searchEditText.Text = "";
            // Hides the soft keyboard opened by the search box.
            global::Android.Views.InputMethods.InputMethodManager imm = (global::Android.Views.InputMethods.InputMethodManager)searchEditText.Context.GetSystemService(global::Android.Content.Context.InputMethodService);
            imm.HideSoftInputFromWindow(searchEditText.WindowToken, 0);
            cancelIcon.Visibility = ViewStates.Gone;
            this.GetProductsFromServer();
        }

        public void OnListItemClick(object obj, Adapters.ProductListAdapterClickEventArgs eventArgs)
        {
            var position = eventArgs.Position;
            // Without an active search, the position indexes ProductDetails. Otherwise it indexes
            // SearchedProductDetails, which is the list searchProducts gave the adapter.
            Product product = ProductDetails[position];
            if (SearchedProductDetails.Count > 0)
            {
                product = SearchedProductDetails[position];
                Bundle bundle = new Bundle();
                bundle.PutString("product_id", product.Id.ToString());
                bundle.PutString("product_name", product.Name);
                // The search analytics event is logged only for taps on search results, with the
                // product's id and name.
                FirebaseAnalytics.GetInstance(this).LogEvent("product_search", bundle);
            }
            var intent = new Intent(this, typeof(ProductDescriptionActivity));
            intent.PutExtra("ProductId", product.Id);
            // ReorderToFront brings an existing ProductDescriptionActivity forward instead of
            // stacking a new one.
            intent.AddFlags(ActivityFlags.ReorderToFront);
            this.StartActivity(intent);
        }

        public void OnClick()
        {
            Intent filter = new Intent(this, typeof(ProductsFilterActivity));
            // The request code returns through OnActivityResult, which reloads on an Ok result.
            StartActivityForResult(filter, 1111);
        }

        public void searchProducts(string searchText)
        {
            if (string.IsNullOrEmpty(searchText))
            {
                GetProductsFromServer();
                cancelIcon.Visibility = ViewStates.Gone;
            }
            else
            {
                cancelIcon.Visibility = ViewStates.Visible;
                mNotFoundTextViewView.Visibility = ViewStates.Gone;
                mProductRecyclerView.Visibility = ViewStates.Gone;
                mProductListAdapter.ProductDetails = null;
                mProductListAdapter.NotifyDataSetChanged();
                // Case-insensitive prefix match on the name. For example, "ab" matches "Abc" but
                // not "Cab". Both strings are lower-cased first, then compared ordinally. The
                // search runs over ProductDetails, the last loaded list.
                SearchedProductDetails = ProductDetails.Where(product => product.Name.ToLower().StartsWith(searchText.ToLower(), StringComparison.Ordinal)).ToList();
                if (SearchedProductDetails != null && SearchedProductDetails.Count > 0)
                {
                    mProductRecyclerView.Visibility = ViewStates.Visible;
                    mProductListAdapter.ProductDetails = SearchedProductDetails;
                    mProductListAdapter.NotifyDataSetChanged();
                }
                else
                {
                    // Matches were searched for but none found, so a no-match message is shown
                    // instead of the empty-list message.
                    mNotFoundTextViewView.Visibility = ViewStates.Visible;
                    mNotFoundTextViewView.Text = Norritor.PPM.Mobile.Shared.Service.TranslationService.Instance.GetByKey("products.noProductsMatchCriteria");
                }
            }
        }
    }
}
