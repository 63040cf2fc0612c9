/*
 * Shows a portrait screen with a toolbar title, a close icon and an expandable list that keeps at
 * most one group open at a time. The adapter is handed an empty list, so the screen has no groups
 * until that list is filled. OnCreate wires the views and subscribes OnGroupExpand, which uses the
 * stored previous position to collapse the group that was open before.
 */
using System;
using Android.OS;
using Android.App;
using Android.Widget;
using Android.Content;

using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Android.Model;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared.Service;
using Norritor.PPM.Mobile.Shared.Models;
using Android.Content.PM;
using static Norritor.PPM.Mobile.Android.NorritorApplication;
using Google.Android.Material.BottomNavigation;
using static Google.Android.Material.BottomNavigation.BottomNavigationView;
using Android.Views;
using static Android.Content.PM.PackageManager;
using System.Reflection.Emit;
using Java.Chrono;

namespace Norritor.PPM.Mobile.Android.Activities
{
    [Activity(Label = "FaqsActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class FaqsActivity : BaseActivity
    {
        /// <summary>
        /// Position of the last expanded group, or -1 before any group has been expanded;
        /// OnGroupExpand reads and overwrites it.
        /// </summary>
        int previosPosition = -1;

        private ExpandableListView mFaqExpandableListView;
        private PestPartnerRebateExpandableListAdapter mFaqExpandableListAdapter;
        private BottomNavigationView bottomNavigation;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Create your application here
            SetContentView(Resource.Layout.activity_faqs);
            InitToolbar();
            SetTitle(GetString(Resource.String.support_faqs_title_text));
            SetRightIconEnabled(Resource.Drawable.ic_close_24dp, this);

            mFaqExpandableListView = FindViewById<ExpandableListView>(Resource.Id.faq_expandable_list_view);
            // The adapter's list is assigned before SetAdapter so the view never binds to a null
            // list.
            mFaqExpandableListAdapter = new PestPartnerRebateExpandableListAdapter();
            // No FAQ entries are delivered to the app; the list starts empty.
            mFaqExpandableListAdapter.PestPartner365List = new System.Collections.Generic.List<PestPartnerRebetCategoryProduct>();
            bottomNavigation = FindViewById<BottomNavigationView>(Resource.Id.bottom_Navigation);

            mFaqExpandableListView.SetAdapter(mFaqExpandableListAdapter);

            // Subscribing after SetAdapter means expansion events only start once the list has its
            // adapter.
            mFaqExpandableListView.GroupExpand += OnGroupExpand;
        }

        /// <summary>
        /// Example: group 2 is open and the user expands group 5, so group 2 is collapsed and 5 is
        /// stored. Expanding the stored group again collapses nothing. A group the user collapses
        /// by hand stays stored, so the next expansion calls CollapseGroup on an already collapsed
        /// group, which has nothing to collapse.
        /// </summary>
        void OnGroupExpand(object obj, ExpandableListView.GroupExpandEventArgs e)
        {

            if (previosPosition != -1 && e.GroupPosition != previosPosition)
            {

                mFaqExpandableListView.CollapseGroup(previosPosition);
            }
            previosPosition = e.GroupPosition;
        }
    }
}
