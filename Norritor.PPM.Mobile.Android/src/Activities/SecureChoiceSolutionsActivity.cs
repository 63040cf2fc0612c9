/*
 * Shows the assurance pests of the current secure-choice record in a two-column grid, sorted by
 * pest name, with the record's description above it. GetSecureChoiceDetails loads both from
 * SecureChoiceService. A tap opens SecureChoiceDetailsActivity with the tapped item's assurance
 * id. mSecureChoices holds the same sorted list the adapter shows, so grid positions index into it
 * directly.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.RecyclerView.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using System.Collections.Generic;
using System.Linq;

namespace Norritor.PPM.Mobile.Android.Activities
{
    [Activity(Label = "SecureChoiceSolutionsActivity", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class SecureChoiceSolutionsActivity : BaseActivity
    {
        private RecyclerView mRecyclerView;
        private TextView mSecureChoiceDesc, mNoSecureCoicesTv;
        private PestsAdapter mSecureChoiceAdapter;
        /// <summary>
        /// The sorted list shared with the adapter. OnListItemClick indexes it by grid position.
        /// </summary>
        private List<SecureChoiceAssurancePest> mSecureChoices;
        private Google.Android.Material.BottomNavigation.BottomNavigationView bottomNavigation;
        private string ScreenName = "Secure Choice Solutions Screen";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_securechoices_solutions);
            this.InitToolbar();
            bottomNavigation = FindViewById<Google.Android.Material.BottomNavigation.BottomNavigationView>(Resource.Id.bottomNavigation);
            SetBottomNavigation(bottomNavigation, AppConstants.MenuItemEnum.SecureChoice);
            SetTitle(Norritor.PPM.Mobile.Shared.Service.TranslationService.Instance.GetByKey("securechoice.navigationTitle"));
            mSecureChoiceDesc = (TextView)this.FindViewById(Resource.Id.securechoices_detail_desc_tv);
            //Recylerview
            mRecyclerView = (RecyclerView)this.FindViewById(Resource.Id.securechoice_detail_recycler_view);
            mNoSecureCoicesTv = FindViewById<TextView>(Resource.Id.noSecureChoicesTextView);
            mNoSecureCoicesTv.Text = Norritor.PPM.Mobile.Shared.Service.TranslationService.Instance.GetByKey("securechoice.noAssurancesFound");
            mSecureChoiceAdapter = new PestsAdapter();
            mSecureChoiceAdapter.ItemClick += OnListItemClick;
            // Two items per row, with nested scrolling turned off for the grid.
            mRecyclerView.SetLayoutManager(new GridLayoutManager(this, 2));
            mRecyclerView.NestedScrollingEnabled = false;
            mRecyclerView.SetAdapter(mSecureChoiceAdapter);
            this.GetSecureChoiceDetails();

            SetScreenNameAnalytics(this, ScreenName);
        }

        private void GetSecureChoiceDetails()
        {
            var secureChoice = SecureChoiceService.Instance.GetSecureChoiceData();
            // With no record, returns early and leaves the grid and the empty message as the
            // layout first set them.
            if(secureChoice == null) return;
            this.mSecureChoices = SecureChoiceService.Instance.GetSecureChoiceAssurancePests(secureChoice.Id);
            if (secureChoice != null)
            {
                // A null description becomes empty text, and surrounding whitespace is trimmed.
                this.mSecureChoiceDesc.Text = secureChoice.Description?.Trim() ?? string.Empty;
            }
            if (mSecureChoices!=null && mSecureChoices.Count > 0)
            {
                mRecyclerView.Visibility = ViewStates.Visible;
                mNoSecureCoicesTv.Visibility = ViewStates.Gone;
                // Sorting happens before the list goes to the adapter, so the stored list and the
                // shown order stay identical. OnListItemClick relies on this.
                mSecureChoices = this.mSecureChoices.OrderBy(a => a.PestName).ToList();
                mSecureChoiceAdapter.SecureChoiceDetails=this.mSecureChoices;
                this.mSecureChoiceAdapter.NotifyDataSetChanged();

            }
            else
            {
                mRecyclerView.Visibility = ViewStates.Gone;
                mNoSecureCoicesTv.Visibility = ViewStates.Visible;
            }

        }

        public void OnListItemClick(object obj, PestsListAdapterClickEventArgs eventArgs)
        {
            var position = eventArgs.Position;
            SecureChoiceAssurancePest assurancePest = mSecureChoices[position];
            Intent intent = new Intent(this, typeof(SecureChoiceDetailsActivity));
            // Passes isFromPest as false together with the tapped item's assurance id.
            intent.PutExtra("isFromPest", false);
            intent.PutExtra("Secure_choice_assurance_id", assurancePest.SecureChoiceAssuranceId);
            this.StartActivity(intent);
        }
    }
}
