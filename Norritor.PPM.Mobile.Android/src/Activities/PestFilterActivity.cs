/*
 * Lets the user pick account-type and venue filters for one pest on two tabs of a view pager, and
 * saves the changes when Apply is pressed. OnCreate reads the pest id, wires the buttons, then
 * loads both filter lists from FilterService into two FiltersFragment pages. Selection state lives
 * on the Filter objects: Reset turns selected filters into deselected ones, and Apply saves every
 * selected or deselected filter for each tab. After loading and after Reset, a selection check
 * recolours Reset and attaches or detaches its click handler.
 */
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

using AndroidX.ViewPager.Widget;

using Google.Android.Material.Tabs;

using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Android.Fragments;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;

namespace Norritor.PPM.Mobile.Android.Activities
{
    [Activity(Label = "ProductsFilterActivity", Theme = "@style/SecondaryTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class PestFilterActivity : BaseActivity, IClickCallback
    {
        private ViewPager mViewPager;
        private TabLayout mTabLayout;
        /// <summary>
        /// Both pages use the same fragment type and differ only in the Filter list they get; the
        /// account page is index 0 and the venue page index 1.
        /// </summary>
        private FiltersFragment mFiltersAccountFragement, mFiltersVenueFragement;
        private NunitoCustomTextView ResetButton;
        private Button ApplyButton;
        private int pestId;
        /// <summary>
        /// Lists loaded from FilterService for the current pest; later steps read the fragments'
        /// Filters rather than these fields.
        /// </summary>
        private System.Collections.Generic.List<Filter> accountFilters, venueFilters;
        private string ScreenName = "Pest Filter Screen";
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.FilterActivity);

            InitToolbar();
            SetTitle(TranslationService.Instance.GetByKey("products.filterby"));
            // Read before SetViewPagerAdapter, which loads the filters for this id; a missing
            // extra gives 0.
            pestId = Intent.GetIntExtra("pestId", 0);
            ChangeLeftIconToCancel();
            // InitViews must run before SetViewPagerAdapter, because the selection check at the
            // end of that method recolours ResetButton and changes the button handlers.
            InitViews();
            SetScreenNameAnalytics(this, ScreenName);
            SetViewPagerAdapter();
        }

        private void InitViews()
        {
            mViewPager = FindViewById<ViewPager>(Resource.Id.in_product_view_pager);
            mTabLayout = FindViewById<TabLayout>(Resource.Id.tab_layout);

            ResetButton = FindViewById<NunitoCustomTextView>(Resource.Id.resetButton);
            ApplyButton = FindViewById<Button>(Resource.Id.applyButton);

            ApplyButton.Text = TranslationService.Instance.GetByKey("products.apply");
            // Both handlers are attached once here; CheckAnyFiltersIsSeleted later removes and
            // re-adds them.
            ApplyButton.Click += ApplyFiltersButtonClick;

            ResetButton.Text = TranslationService.Instance.GetByKey("products.reset");
            ResetButton.SetAllCaps(false);
            ResetButton.TextSize = 14;
            ResetButton.Visibility = ViewStates.Visible;
            ResetButton.Click += ResetButtonClick;
        }
        private void SetViewPagerAdapter()
        {
            accountFilters = FilterService.Instance.GetPestAccountTypeFilters(pestId);
            venueFilters = FilterService.Instance.GetPestVenueFilters(pestId);

            mFiltersAccountFragement = new FiltersFragment();
            mFiltersAccountFragement.Filters = accountFilters;

            mFiltersVenueFragement = new FiltersFragment();
            mFiltersVenueFragement.Filters = venueFilters;

            // Pages are added in tab order, so tab 0 shows account filters and tab 1 venue
            // filters; SetupTabIcons relies on that order.
            ViewPagerAdapter adapter = new ViewPagerAdapter(SupportFragmentManager);
            adapter.AddFragment(mFiltersAccountFragement, "Account Type");
            adapter.AddFragment(mFiltersVenueFragement, "Venue");
            mViewPager.Adapter = adapter;
            mTabLayout.SetupWithViewPager(mViewPager);
            // Must follow SetupWithViewPager, which creates the tabs that SetupTabIcons then
            // relabels.
            SetupTabIcons();

            // Sets Reset's colour and handler from the loaded selections; for example it is gray
            // and detached when the pest has no selected filters.
            CheckAnyFiltersIsSeleted();
        }

        private void SetupTabIcons()
        {
            // The fixed English page titles given to the adapter are replaced here with translated
            // text.
            mTabLayout.GetTabAt(0).SetText(TranslationService.Instance.GetByKey("products.accountType"));
            mTabLayout.GetTabAt(1).SetText(TranslationService.Instance.GetByKey("products.venue"));
            SetCustomFont();
        }

        private void SetCustomFont()
        {
            // Child 0 of the TabLayout is the strip that holds one view per tab; each tab view is
            // searched for TextView children to restyle.
            ViewGroup viewGroup = (ViewGroup)mTabLayout.GetChildAt(0);
            int tabsCount = viewGroup.ChildCount;
            for (int j = 0; j < tabsCount; j++)
            {
                ViewGroup viewGroupChildren = (ViewGroup)viewGroup.GetChildAt(j);
                int tabChildsCount = viewGroupChildren.ChildCount;

                for (int i = 0; i < tabChildsCount; i++)
                {
                    View tabViewChild = viewGroupChildren.GetChildAt(i);
                    if (tabViewChild is TextView)
                    {
                        ((TextView)tabViewChild).SetTypeface(Typeface.CreateFromAsset(this.Assets, "Fonts/NunitoSansBold.ttf"), TypefaceStyle.Normal);
                    }
                }
            }
        }

        private void ResetButtonClick(object objext, System.EventArgs eventArgs)
        {
            ResetAllFilters();
            // Reset leaves nothing selected, so this check detaches the Reset handler until the
            // user selects a filter again.
            CheckAnyFiltersIsSeleted();
        }

        private void ApplyFiltersButtonClick(object objext, System.EventArgs eventArgs)
        {
            // Only filters the user touched are sent: IsSelected marks a chosen filter,
            // IsDeSelected one that was cleared, for example by Reset. A tab with neither saves
            // nothing.
            var selectedAndDeselected = mFiltersAccountFragement.Filters.Where(x => x.IsSelected || x.IsDeSelected).ToList();
            if (selectedAndDeselected.Any())
            {
                FilterService.Instance.SavePestAccountTypeFilters(pestId, selectedAndDeselected);
            }

            var selectedAndDeselectedVenue = mFiltersVenueFragement.Filters.Where(x => x.IsSelected || x.IsDeSelected).ToList();
            if (selectedAndDeselectedVenue.Any())
            {
                FilterService.Instance.SavePestVenueFilters(pestId, selectedAndDeselectedVenue);
            }

            // The caller gets Ok and the screen closes whether or not anything was saved.
            SetResult(Result.Ok);
            Finish();
        }

        /// <summary>
        /// Only IsSelected counts here, not IsDeSelected. With one selected venue filter and no
        /// account filters, Reset turns red and both handlers are re-added once each.
        /// </summary>
        public void CheckAnyFiltersIsSeleted()
        {
            bool anyFilterSelected = false;

            var selectedAccountTypes = mFiltersAccountFragement.Filters.Where(x => x.IsSelected).ToList();
            if (selectedAccountTypes.Any())
            {
                anyFilterSelected = true;
            }
            var selectedVenues = mFiltersVenueFragement.Filters.Where(x => x.IsSelected).ToList();
            if (selectedVenues.Any())
            {
                anyFilterSelected = true;
            }


            if (anyFilterSelected)
            {
                ResetButton.SetTextColor(Resources.GetColor(Resource.Color.red));
                // Removing before adding keeps each handler subscribed once even when this runs
                // many times, since removing a handler that is not attached does nothing.
                ResetButton.Click -= ResetButtonClick;
                ApplyButton.Click -= ApplyFiltersButtonClick;
                ResetButton.Click += ResetButtonClick;
                ApplyButton.Click += ApplyFiltersButtonClick;
            }
            else
            {
                // With nothing selected Reset is detached until a selection exists; Apply stays, so
                // a cleared selection can be saved.
                ResetButton.SetTextColor(Resources.GetColor(Resource.Color.buttongray));
                ResetButton.Click -= ResetButtonClick;
            }
        }

        /// <summary>
        /// Goes to HomeActivity; ClearTop closes the activities above an existing HomeActivity in
        /// the task instead of stacking a new copy on top.
        /// </summary>
        public void OnClick()
        {
            var intent = new Intent(this, typeof(HomeActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
        }

        public override void OnBackPressed()
        {
            // Back also reports Ok, the same result Apply sets, but saves nothing.
            SetResult(Result.Ok);
            base.OnBackPressed();
        }

        #region Common Methods
        public void ResetAllFilters()
        {
            // NotifyDataSetChanged after each list makes that page redraw with the cleared
            // selections.
            mFiltersAccountFragement.Filters = RemoveAllSelected(mFiltersAccountFragement.Filters);
            mFiltersAccountFragement.NotifyDataSetChanged();
            mFiltersVenueFragement.Filters = RemoveAllSelected(mFiltersVenueFragement.Filters);
            mFiltersVenueFragement.NotifyDataSetChanged();
        }

        /// <summary>
        /// Changes the items in place and returns the same list. A selected filter becomes
        /// IsSelected false and IsDeSelected true, so Apply still sends it and the cleared choice
        /// is saved. Filters that were not selected stay as they are.
        /// </summary>
        private System.Collections.Generic.List<Filter> RemoveAllSelected(System.Collections.Generic.List<Filter> FiltersList)
        {
            foreach (Filter filter in FiltersList)
            {
                if (filter.IsSelected)
                {
                    filter.IsSelected = false;
                    filter.IsDeSelected = true;
                }
            }
            return FiltersList;
        }
        #endregion
    }
}
