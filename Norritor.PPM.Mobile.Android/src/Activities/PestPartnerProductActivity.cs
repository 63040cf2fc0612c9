/*
 * Lists the products of one rebate category in an expandable list. It uses the "Rebate_id" and
 * "Rebate_category_id" extras to fetch them synchronously from PestPartnerService. An empty result
 * hides the list and shows a translated not-found message. The activity also listens for group
 * expansion, so expanding a group collapses the one opened before it.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Norritor.PPM.Mobile.Android.Utilities;
using Android.Views;
using Snackbar = Google.Android.Material.Snackbar.Snackbar;
using Norritor.PPM.Mobile.Shared.Service;
using Android.Widget;
using Adapters = Norritor.PPM.Mobile.Android.Adapters;
using Google.Android.Material.BottomNavigation;
using Android.OS;

namespace Norritor.PPM.Mobile.Android.Activities
{
    [Activity(Label = "PestPartnerProductActivity", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class PestPartnerProductActivity : BaseActivity, IClickCallback, ExpandableListView.IOnGroupExpandListener
    {
        List<Shared.Models.PestPartnerRebetCategoryProduct> pestPartnerRebetCategoryProducts;
        private ExpandableListView mPestExpandableListView;
        private Adapters.PestPartnerRebateExpandableListAdapter mInfoExpandableListAdapter;
        /// <summary>
        /// Position of the most recently expanded group, starting at 0.
        /// </summary>
        private int previosPosition;
        private BottomNavigationView bottomNavigation;
        private string ScreenName = "Pest Partner Product Screen";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.SetContentView(Resource.Layout.activity_pestpartner_product);
            InitToolbar();
            SetRightIconEnabled(Resource.Drawable.ic_home, this);
            SetTitle(Intent.GetStringExtra("Rebate_category_name"));
            SetRightIconEnabled(Resource.Drawable.ic_home, this);
            bottomNavigation = FindViewById<BottomNavigationView>(Resource.Id.navigation);
            SetScreenNameAnalytics(this, ScreenName);
            mPestExpandableListView = FindViewById<ExpandableListView>(Resource.Id.pestExpandableListView);
            mInfoExpandableListAdapter = new Adapters.PestPartnerRebateExpandableListAdapter();
            // The activity is the expand listener, so OnGroupExpand runs for every group the user
            // opens.
            mPestExpandableListView.SetOnGroupExpandListener(this);

            LoadData();
        }

        private void LoadData()
        {
            // Missing extras default to 0 for both ids.
            pestPartnerRebetCategoryProducts = PestPartnerService.Instance.GetPestPartnerRebetCategoryProductByRebetCategoryId(Intent.GetIntExtra("Rebate_id", 0), (Intent.GetIntExtra("Rebate_category_id", 0)));
            // On null the adapter is never set, and the list and message keep their layout
            // visibility.
            if (pestPartnerRebetCategoryProducts == null)
                return;

            mInfoExpandableListAdapter.PestPartner365List = pestPartnerRebetCategoryProducts;
            mPestExpandableListView.SetAdapter(mInfoExpandableListAdapter);
            TextView textView = FindViewById<TextView>(Resource.Id.noProduct);
            textView.Text = TranslationService.Instance.GetByKey("account.data.notfound");
            // Here the list is known to be non-null, so only a count of 0 takes the empty branch.
            if (pestPartnerRebetCategoryProducts?.Count == 0)
            {
                mPestExpandableListView.Visibility = ViewStates.Gone;
                textView.Visibility = ViewStates.Visible;
            }
            else
            {
                mPestExpandableListView.Visibility = ViewStates.Visible;
                textView.Visibility = ViewStates.Gone;
            }

        }

        public void OnClick()
        {
            Intent intent = new Intent(this, typeof(HomeActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
        }

        /// <summary>
        /// Keeps one group open: expanding 2 and then 5 collapses 2 and records 5, while
        /// re-expanding the recorded group collapses nothing.
        /// </summary>
        public void OnGroupExpand(int groupPosition)
        {
            if (previosPosition != -1 && groupPosition != previosPosition)
            {
                mPestExpandableListView.CollapseGroup(previosPosition);
            }

            previosPosition = groupPosition;
        }
    }
}
