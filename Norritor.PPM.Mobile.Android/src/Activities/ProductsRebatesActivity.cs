/*
 * Shows the pest partner program: its description, a spinner of rebate names and a button that
 * opens PestPartnersListActivity for the chosen rebate. GetPestPartnerDetails fetches the data
 * synchronously from PestPartnerService and fills rebats. OnRebateSelected stores the spinner
 * position in selectedRebateIndex, and OnDoneButtonClick reads it to build the Intent. With no
 * rebates the spinner holds a disabled placeholder. With no rebates or no program data, the button
 * shows an alert instead.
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
using Norritor.PPM.Mobile.Shared.Models;

namespace Norritor.PPM.Mobile.Android.Activities
{
    [Activity(Label = "PestPartnersActivity", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class ProductsRebatesActivity : BaseActivity, IClickCallback
    {
        /// <summary>
        /// Starts as an empty list, so if the service returns no program the button still finds
        /// zero rebates; it becomes null when the program's Rebates is null.
        /// </summary>
        List<Shared.Models.PestPartnerRebet> rebats = new List<Shared.Models.PestPartnerRebet>();
        private int rebateId = -1;
        private int rebateCategoryId = -1;
        private string rebateCategoryName = "";
        private string ScreenName = "Products & Rebates Screen";
        /// <summary>
        /// Index into rebats, shared by the spinner handler and the button; it stays 0 until the
        /// spinner reports another position.
        /// </summary>
        int selectedRebateIndex=0;
        List<Shared.Models.PestPartnerRebetCategory> pestPartnerRebatCategories = new List<Shared.Models.PestPartnerRebetCategory>();
        private BottomNavigationView bottomNavigation;
        private int currentRebateId;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.SetContentView(Resource.Layout.activity_pestpartners);
            InitToolbar();
            SetRightIconEnabled(Resource.Drawable.ic_home, this);
            SetTitle(TranslationService.Instance.GetByKey("pestpartner.navigationTitle"));
            bottomNavigation = FindViewById<BottomNavigationView>(Resource.Id.navigation);
            SetBottomNavigation(bottomNavigation, AppConstants.MenuItemEnum.PestPartners);
            // Fills the data views before InitViews sets the button text and click handler.
            GetPestPartnerDetails();
            InitViews();

            SetScreenNameAnalytics(this, ScreenName);
        }


        private void InitViews()
        {
            // The button label and header come from translation keys, so their text follows the
            // loaded language.
            Button doneButton = FindViewById<Button>(Resource.Id.viewRebates);
            doneButton.Text = TranslationService.Instance.GetByKey("pestpartner.viewRebates");
            doneButton.Click += OnDoneButtonClick;
            TextView headerText = FindViewById<TextView>(Resource.Id.header);
            headerText.Text = TranslationService.Instance.GetByKey("pestpartner.header");
        }

        private void SetPestPartnerList()
        {
            currentRebateId = rebats[selectedRebateIndex].Id;
            pestPartnerRebatCategories = PestPartnerService.Instance.GetPestPartnerRebetCategoriesByRebetId(currentRebateId);
            List<string> partnerList = new List<string>();
            foreach(PestPartnerRebetCategory pestPartnerRebetCategory in pestPartnerRebatCategories)
            {
                partnerList.Add(pestPartnerRebetCategory.CategoryName);
            }
            ListView listView = FindViewById<ListView>(Resource.Id.listView);
            var listViewAdapter = new ArrayAdapter<string>(this, Resource.Layout.pestpartner_list_customcell, Resource.Id.pestPartnerListItemName, partnerList);
            listView.Divider = null;
            listView.ItemClick += OnPartnerSelected;
            listView.Adapter = listViewAdapter;
            TextView banerText = FindViewById<TextView>(Resource.Id.rebateText);
            banerText.Text = rebats[selectedRebateIndex].Description;
        }

        private void GetPestPartnerDetails()
        {
            // On null nothing is filled: the description and spinner keep their layout state, and
            // rebats stays the empty list.
            Shared.Models.PestPartner pestPartnerDetail = PestPartnerService.Instance.Get();
            if (pestPartnerDetail != null)
            {
                
                rebats = pestPartnerDetail.Rebates;
                TextView descriptionText = FindViewById<TextView>(Resource.Id.description);
                descriptionText.Text = pestPartnerDetail.Description;
                Spinner spinner = FindViewById<Spinner>(Resource.Id.rebatesSpinner);
                List<string> items = new List<string>();
                // The placeholder keeps the spinner from being empty, and disabling the spinner
                // stops the user from choosing it.
                if (rebats != null && rebats.Count > 0)
                {
                    foreach (Shared.Models.PestPartnerRebet rebate in rebats)
                    {
                        items.Add(rebate.Name);
                    }
                    spinner.Enabled = true;
                }
                else
                {
                    items.Add(TranslationService.Instance.GetByKey("pestpartner.noRebetsFound"));
                    spinner.Enabled = false;
                }
               
                var rebatesAdapter = new ArrayAdapter<string>(this, Resource.Layout.AllCompositionsCustomCell, Resource.Id.soilTypeNames, items);
                // Setting the adapter fires ItemSelected for position 0, which keeps
                // selectedRebateIndex at the first rebate.
                spinner.ItemSelected += OnRebateSelected;
                spinner.Adapter = rebatesAdapter;
                // The same cell layout is used for the dropdown rows as for the closed spinner.
                rebatesAdapter.SetDropDownViewResource(Resource.Layout.AllCompositionsCustomCell);

            }
        }

        private void OnRebateSelected(object obj, ItemSelectedEventArgs eventArgs)
        {
            // The guard leaves the index unchanged when only the placeholder is shown.
            if (rebats != null && rebats.Count > 0)
            {
                selectedRebateIndex = eventArgs.Position;
            }
        }

        private void OnDoneButtonClick(object obj, EventArgs args)
        {
            // Same check as the spinner guard, so the index is read only when rebats has entries.
            if (rebats != null && rebats.Count > 0)
            {
                Intent intent = new Intent(this, typeof(PestPartnersListActivity));
                // E.g. with rebates A and B and B selected, index 1 sends B's id. It also sends
                // B's description under the category-name key, which the list screen shows as its
                // banner.
                intent.PutExtra("Rebate_id", rebats[selectedRebateIndex].Id);
                intent.PutExtra("Rebate_category_name", rebats[selectedRebateIndex].Description);
                StartActivity(intent);
            }
            else
            {
                ShowAlertDailog(TranslationService.Instance.GetByKey("pestpartner.noRebetsFound"));
            }
        }

        private void DoYouHaveOneClick(object obj, EventArgs args)
        {
            Intent intent = new Intent(this, typeof(PestPartnersVideoActivity));
            StartActivity(intent);
        }

        private void OnPartnerSelected(object obj, ItemClickEventArgs eventArgs)
        {
            String itemSelected = eventArgs.Parent.GetItemAtPosition(eventArgs.Position).ToString();
            Intent intent = new Intent(this, typeof(PestPartnerProductActivity));
            intent.PutExtra("Rebate_id", currentRebateId);
            intent.PutExtra("Rebate_category_name", pestPartnerRebatCategories[eventArgs.Position].CategoryName);
            intent.PutExtra("Rebate_category_id", pestPartnerRebatCategories[eventArgs.Position].PestPartnerCategoryId);
            StartActivity(intent);
        }

        /// <summary>
        /// Home icon callback; ClearTop finishes any activities above an existing HomeActivity in
        /// the task.
        /// </summary>
        public void OnClick()
        {
            Intent intent = new Intent(this, typeof(HomeActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
        }
    }
}
