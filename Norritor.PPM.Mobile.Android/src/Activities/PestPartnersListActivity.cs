/*
 * Lists the category names of one rebate, taking the rebate id from the "Rebate_id" extra and the
 * banner text from the "Rebate_category_name" extra. Categories are fetched from
 * PestPartnerService and their names fill a plain string adapter. Tapping a row opens
 * PestPartnerProductActivity for the category at that position, and the toolbar home icon returns
 * to HomeActivity.
 */
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Widget;
using Android.OS;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared.Service;
using Org.Json;
using System.Collections.Generic;
using System;
using Google.Android.Material.BottomNavigation;
using static Android.Widget.AdapterView;

namespace Norritor.PPM.Mobile.Android.Activities
{
    [Activity(Label = "PestPartnersListActivity", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class PestPartnersListActivity : BaseActivity, IClickCallback
    {
        List<Shared.Models.PestPartnerRebetCategory> pestPartnerRebatCategories = new List<Shared.Models.PestPartnerRebetCategory>();
        private BottomNavigationView bottomNavigation;
        private string ScreenName = "Pest Partners List Screen";
        /// <summary>
        /// Rebate id from the Intent, defaulting to 0; it is passed unchanged to the product
        /// screen.
        /// </summary>
        private int currentRebateId;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.SetContentView(Resource.Layout.activity_pest_partner_list);
            InitToolbar();
            SetTitle(TranslationService.Instance.GetByKey("pestpartner.navigationTitle"));
            SetRightIconEnabled(Resource.Drawable.ic_home, this);
            currentRebateId = Intent.GetIntExtra("Rebate_id", 0);
            bottomNavigation = FindViewById<BottomNavigationView>(Resource.Id.navigation);
            SetBottomNavigation(bottomNavigation, AppConstants.MenuItemEnum.PestPartners);
            SetScreenNameAnalytics(this, ScreenName);

            pestPartnerRebatCategories = PestPartnerService.Instance.GetPestPartnerRebetCategoriesByRebetId(currentRebateId);
            List<string> partnerList = new List<string>();
            // Names are added in list order, so a row position indexes the same entry in
            // pestPartnerRebatCategories.
            foreach (Shared.Models.PestPartnerRebetCategory pestPartnerRebetCategory in pestPartnerRebatCategories)
            {
                partnerList.Add(pestPartnerRebetCategory.CategoryName);
            }
            ListView listView = FindViewById<ListView>(Resource.Id.listView);
            var listViewAdapter = new ArrayAdapter<string>(this, Resource.Layout.pestpartner_list_customcell, Resource.Id.pestPartnerListItemName, partnerList);
            // A null divider removes the separator lines between rows.
            listView.Divider = null;
            listView.ItemClick += OnPartnerSelected;
            listView.Adapter = listViewAdapter;
            TextView banerText = FindViewById<TextView>(Resource.Id.rebateText);
            // ProductsRebatesActivity fills this extra with the rebate's description, not a
            // category name.
            banerText.Text = Intent.GetStringExtra("Rebate_category_name"); 
        }

        private void OnPartnerSelected(object obj, ItemClickEventArgs eventArgs)
        {
            String itemSelected = eventArgs.Parent.GetItemAtPosition(eventArgs.Position).ToString();
            Intent intent = new Intent(this, typeof(PestPartnerProductActivity));
            intent.PutExtra("Rebate_id", currentRebateId);
            // The tapped position picks the category, e.g. row 2 sends the name and id of
            // pestPartnerRebatCategories[2] along with the same rebate id.
            intent.PutExtra("Rebate_category_name", pestPartnerRebatCategories[eventArgs.Position].CategoryName);
            intent.PutExtra("Rebate_category_id", pestPartnerRebatCategories[eventArgs.Position].PestPartnerCategoryId);
            StartActivity(intent);
        }

        public void OnClick()
        {
            // ClearTop finishes any activities above an existing HomeActivity in the task.
            Intent intent = new Intent(this, typeof(HomeActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
        }
    }
}
