/*
 * Lets the user pick product filters in three tabs, product type, pest and state or country, each
 * a FiltersFragment over a list from FilterService. Each Filter carries an IsSelected and an
 * IsDeSelected flag. Reset clears selections in memory by marking them deselected, and
 * checkAnyFiltersIsSeleted recolours the reset text when any filter is active. Apply saves every
 * flagged filter per group back to FilterService, returns Ok and closes. Pressing back returns Ok
 * without saving.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Google.Android.Material.Tabs;
using AndroidX.ViewPager.Widget;
using Android.Views;
using Android.Widget;
using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Android.Fragments;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
namespace Norritor.PPM.Mobile.Android.Activities
{
    [Activity(Label = "ProductsFilterActivity", Theme = "@style/SecondaryTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ProductsFilterActivity : BaseActivity, IClickCallback
    {
        private ViewPager mViewPager;
        private TabLayout mTabLayout;
        /// <summary>
        /// Apply and reset read and change these fragments' Filters lists directly, so a fragment's
        /// list and what gets saved are the same objects.
        /// </summary>
        private FiltersFragment mFiltersProductsFragement;
        private FiltersFragment mFiltersPestsFragement;
        private FiltersFragment mFiltersStateFragement;
        private NunitoCustomTextView ResetButton;
        private Button ApplyButton;
        private string ScreenName = "Products Filter Screen";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_filter_products);
            InitToolbar();
            SetTitle(TranslationService.Instance.GetByKey("products.filterby"));
            ChangeLeftIconToCancel();
            // InitViews must run before SetViewPagerAdapter, whose final call uses ResetButton and
            // ApplyButton.
            InitViews();
            SetViewPagerAdapter();
            SetScreenNameAnalytics(this, ScreenName);
        }

        private void InitViews()
        {
            mViewPager = FindViewById<ViewPager>(Resource.Id.viewpager);
            mTabLayout = FindViewById<TabLayout>(Resource.Id.tabs);
            ResetButton = FindViewById<NunitoCustomTextView>(Resource.Id.filter_reset_txt);
            ApplyButton = FindViewById<Button>(Resource.Id.filter_apply);
            ApplyButton.Text = TranslationService.Instance.GetByKey("products.apply");
            // Each button gets its handler once here; checkAnyFiltersIsSeleted may later detach
            // and reattach it.
            ApplyButton.Click += ApplyFiltersButtonClick;
            ResetButton.Text = TranslationService.Instance.GetByKey("products.reset");
            ResetButton.SetAllCaps(false);
            ResetButton.TextSize = 14;
            ResetButton.Visibility = ViewStates.Visible;
            ResetButton.Click += ResetButtonClick;
        }

        private void SetViewPagerAdapter()
        {
            mFiltersProductsFragement = new FiltersFragment();
            // The filter lists start out with whatever FilterService holds, so previously saved
            // selections show up when the screen opens.
            mFiltersProductsFragement.Filters = FilterService.Instance.GetProductTypeFilters();

            mFiltersPestsFragement = new FiltersFragment();
            mFiltersPestsFragement.Filters = FilterService.Instance.GetProductPestFilters();

            mFiltersStateFragement = new FiltersFragment();
            mFiltersStateFragement.Filters = FilterService.Instance.GetProductStateFilters();

            ViewPagerAdapter adapter = new ViewPagerAdapter(SupportFragmentManager);
            // Tab order here must match the indexes 0 to 2 used in SetupTabIcons.
            adapter.AddFragment(mFiltersProductsFragement, TranslationService.Instance.GetByKey("products.filter.producttype"));
            adapter.AddFragment(mFiltersPestsFragement, TranslationService.Instance.GetByKey("products.filter.pests"));
            adapter.AddFragment(mFiltersStateFragement, TranslationService.Instance.GetByKey("products.filter.stateOrCountry"));
            mViewPager.Adapter = adapter;
            mTabLayout.SetupWithViewPager(mViewPager);
            SetupTabIcons();

            // Colours the reset text once the lists are loaded, before the user has changed
            // anything.
            checkAnyFiltersIsSeleted();
        }

        private void SetupTabIcons()
        {
            mTabLayout.GetTabAt(0).SetText(TranslationService.Instance.GetByKey("products.filter.producttype"));
            mTabLayout.GetTabAt(1).SetText(TranslationService.Instance.GetByKey("products.filter.pests"));
            mTabLayout.GetTabAt(2).SetText(TranslationService.Instance.GetByKey("products.filter.stateOrCountry"));
            SetCustomFont();
        }

        private void SetCustomFont()
        {
            // Same walk as in the pest details screen: every TextView directly inside each tab
            // view gets the bold asset font.
            ViewGroup vg = (ViewGroup)mTabLayout.GetChildAt(0);
            int tabsCount = vg.ChildCount;
            for (int j = 0; j < tabsCount; j++)
            {
                ViewGroup vgTab = (ViewGroup)vg.GetChildAt(j);
                int tabChildsCount = vgTab.ChildCount;
                for (int i = 0; i < tabChildsCount; i++)
                {
                    View tabViewChild = vgTab.GetChildAt(i);
                    if (tabViewChild is TextView)
                    {
                        ((TextView)tabViewChild).SetTypeface(global::Android.Graphics.Typeface.CreateFromAsset(Assets, "Fonts/NunitoSansBold.ttf"), global::Android.Graphics.TypefaceStyle.Normal);
                    }
                }
            }
        }

        void ResetButtonClick(object objext, EventArgs eventArgs)
        {
            ResetAllFilters();
            // After a reset no filter is active, so this turns the reset text grey.
            checkAnyFiltersIsSeleted();
        }

                void ApplyFiltersButtonClick(object objext, EventArgs eventArgs)
        {
            // Both flags are included so that cleared filters are saved as well as chosen ones.
            // For example, if product type A was selected and then reset, A has IsSelected false
            // and IsDeSelected true, so [A] is saved while untouched filters are not passed.
            List<Filter> productTypeList = mFiltersProductsFragement.Filters.Where(x => x.IsSelected || x.IsDeSelected).ToList();
            if (productTypeList.Any())
            {
                FilterService.Instance.SaveProductTypeFilters(productTypeList);
            }

            List<Filter> productPestList = mFiltersPestsFragement.Filters.Where(x => x.IsSelected || x.IsDeSelected).ToList();
            if (productPestList.Any())
            {
                FilterService.Instance.SaveProductPestFilters(productPestList);
            }

            List<Filter> productStateList = mFiltersStateFragement.Filters.Where(x => x.IsSelected || x.IsDeSelected).ToList();
            if (productStateList.Any())
            {
                FilterService.Instance.SaveProductStateFilters(productStateList);
            }

            // Ok tells the caller to reload with the saved filters.
            SetResult(Result.Ok);
            Finish();
        }

        public void checkAnyFiltersIsSeleted()
        {
            bool anyFilterSelected = false;
            // A filter counts as active only when it is selected and not also marked deselected.
            List<Filter> productTypeList = mFiltersProductsFragement.Filters.Where(x => x.IsSelected && x.IsDeSelected==false).ToList();
            if (productTypeList.Any())
            {
                anyFilterSelected = true;
            }

            List<Filter> productPestList = mFiltersPestsFragement.Filters.Where(x => x.IsSelected && x.IsDeSelected == false).ToList();
            if (productPestList.Any())
            {
                anyFilterSelected = true;
            }

            List<Filter> productStateList = mFiltersStateFragement.Filters.Where(x => x.IsSelected && x.IsDeSelected == false).ToList();
            if (productStateList.Any())
            {
                anyFilterSelected = true;
            }

            if (anyFilterSelected)
            {
                ResetButton.SetTextColor(this.Resources.GetColor(Resource.Color.White));
                // Removing each handler before adding it keeps one subscription per button instead
                // of stacking another on every call.
                ResetButton.Click -= ResetButtonClick;
                ApplyButton.Click -= ApplyFiltersButtonClick;
                ResetButton.Click += ResetButtonClick;
                ApplyButton.Click += ApplyFiltersButtonClick;
            }
            else
            {
                // Grey reset text shows that no filter is active.
                ResetButton.SetTextColor(this.Resources.GetColor(Resource.Color.GreyText));
                ResetButton.Click += null;
                ApplyButton.Click += null;
            }
        }

        public void OnClick()
        {
            // ClearTop returns to an existing HomeActivity in the back stack instead of stacking a
            // new one above it.
            var i = new global::Android.Content.Intent(this, typeof(HomeActivity));
            i.AddFlags(global::Android.Content.ActivityFlags.ClearTop);
            StartActivity(i);
        }

        public override void OnBackPressed()
        {
            // Back also reports Ok although nothing was saved, so a caller that reloads on Ok
            // reloads here too.
            SetResult(Result.Ok);
            base.OnBackPressed();
        }

        public void ResetAllFilters()
        {
            // Each fragment is told its list changed so its view can redraw the cleared
            // selections.
            mFiltersProductsFragement.Filters = RemoveAllSelected(mFiltersProductsFragement.Filters);
            mFiltersProductsFragement.NotifyDataSetChanged();

            mFiltersPestsFragement.Filters = RemoveAllSelected(mFiltersPestsFragement.Filters);
            mFiltersPestsFragement.NotifyDataSetChanged();

            mFiltersStateFragement.Filters = RemoveAllSelected(mFiltersStateFragement.Filters);
            mFiltersStateFragement.NotifyDataSetChanged();
        }

        private List<Filter> RemoveAllSelected(List<Filter> FiltersList)
        {
            // Only selected items change: they become unselected and are marked deselected, so
            // Apply will save them as cleared; the same list instance is returned.
            foreach (var item in FiltersList)
            {
                if (item.IsSelected)
                {
                    item.IsSelected = false;
                    item.IsDeSelected = true;
                }
            }

            return FiltersList;
        }
    }
}
