/*
 * Lists the current pest partner's key program dates in an expandable list and lets the user send
 * one date to the device's calendar app. OnCreate sets up the toolbar, the bottom navigation and
 * the texts in InitView, then calls SetEventData. SetEventData loads the dates, binds
 * KeyProgramDateAdapter and wires two handlers. Expanding a group collapses the previously
 * expanded one and resizes the list through setListViewHeight. The adapter's ItemClick leads to
 * AddEventToCalendar, which builds a calendar intent from the date at the clicked position.
 * KeyProgramDateList and previousGroup are the state these handlers share.
 */
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.BottomNavigation;
using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using System;
using System.Collections.Generic;
using static Norritor.PPM.Mobile.Android.Utilities.AppConstants;


namespace Norritor.PPM.Mobile.Android.Activities
{
    [global::Android.App.Activity(Label = "KeyProgramDateActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class KeyProgramDateActivity : BaseActivity
    {
        ExpandableListView eventExpandableList;
        KeyProgramDateAdapter keyProgramDateAdapter;
        TextView addToCalendarTv;
        /// <summary>
        /// Replaced in SetEventData and indexed by the adapter's click position in
        /// AddEventToCalendar, so that position must follow this list's order.
        /// </summary>
        private List<PestPartnerKeyProgramDate> KeyProgramDateList = new List<PestPartnerKeyProgramDate>();
        private BottomNavigationView bottomNavigation;
        /// <summary>
        /// -1 means no group has been expanded yet; the expand handler stores the last expanded
        /// group here.
        /// </summary>
        int previousGroup = -1;
        private string ScreenName = "Key Program Date Screen";
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.key_program_date_layout);
            InitToolbar();
            SetRightIconEnabled(Resource.Drawable.ic_close, this);
            SetTitle(TranslationService.Instance.GetByKey("pestpartner.keyprogramdates"));
            bottomNavigation = FindViewById<BottomNavigationView>(Resource.Id.bottomNavigationView);
            SetBottomNavigation(bottomNavigation, MenuItemEnum.PestPartners);
            InitView();
            SetScreenNameAnalytics(this, ScreenName);
            // Must come after InitView, because it uses eventExpandableList, which is looked up
            // there.
            SetEventData();
        }

        private void InitView()
        {
            var pestPartner = PestPartnerService.Instance.Get();

            //ADD TO CALENDAR BUTTON TEXT
            addToCalendarTv = FindViewById<TextView>(Resource.Id.addToCalendarTv);
            addToCalendarTv.Text = TranslationService.Instance.GetByKey("pestpartner.addkeyprogramdatestocalendar");

            //EVENT DATA LIST
            eventExpandableList = FindViewById<ExpandableListView>(Resource.Id.eventExpandableList);

            //DESCRIPTION TEXT
            TextView descriptionTv = FindViewById<TextView>(Resource.Id.descriptionTv);
            descriptionTv.Text = TranslationService.Instance.GetByKey("pestpartner.keyprogramdate.description");
        }

        private void SetEventData()
        {
            eventExpandableList.GroupExpand += (s, e) =>
            {
                // Keeps only one group open at a time: expanding group 3 while group 1 is open
                // collapses group 1.
                if (e.GroupPosition != previousGroup)
                    eventExpandableList.CollapseGroup(previousGroup);
                previousGroup = e.GroupPosition;
                // The expanding group is passed in so its children are counted whether or not
                // IsGroupExpanded already reports it open.
                setListViewHeight(eventExpandableList, e.GroupPosition);
            };
            var pestPartner = PestPartnerService.Instance.Get();
            if (pestPartner != null)
            {
                var pestPartnerId = pestPartner.Id;
                this.KeyProgramDateList = PestPartnerService.Instance.GetPestPartnerKeyProgramDates(pestPartnerId);

                LinearLayoutManager layoutManager = new LinearLayoutManager(this);
                eventExpandableList.NestedScrollingEnabled = false;

                //SET ADAPTER TO LIST VIEW
                keyProgramDateAdapter = new KeyProgramDateAdapter(this, KeyProgramDateList);
                keyProgramDateAdapter.ItemClick += OnAddToCalendarClick;
                // The adapter gets an empty list if the service returned null, but the activity's
                // field keeps the null.
                keyProgramDateAdapter.KeyProgramDateList = (this.KeyProgramDateList == null) ? new List<PestPartnerKeyProgramDate>() : this.KeyProgramDateList;
                eventExpandableList.SetGroupIndicator(null);
                eventExpandableList.SetChildIndicator(null);
                eventExpandableList.SetChildDivider(GetDrawable(Resource.Drawable.magicpurple));

                (eventExpandableList as ListView).Divider = GetDrawable(Resource.Drawable.magicpurple);
                (eventExpandableList as ListView).DividerHeight = 2;
            
                eventExpandableList.SetAdapter(keyProgramDateAdapter);
                keyProgramDateAdapter.NotifyDataSetChanged();
            }
        }

        private void OnAddToCalendarClick(object sender, KeyProgramDateAdapter.DateClickEventArgs e)
        {
            // Any exception from building or starting the calendar intent is swallowed, so a
            // failed add leaves the screen as it was and shows no message.
            try
            {
                AddEventToCalendar(e.Position);
            }
            catch (Exception)
            {

            }

        }

        private void AddEventToCalendar(int position)
        {
            Intent intent;

            // From IceCreamSandwich on, the code sends an insert on the events URI; older versions
            // get an edit intent with the event item MIME type. Both branches set the same extras.
            if (global::Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.IceCreamSandwich)
            {
                intent = new Intent(Intent.ActionInsert).SetData(CalendarContract.Events.ContentUri);

                // The DateTimeOffset constructor applies the local offset to Local or Unspecified
                // DateTime values and zero to UTC ones before the value is turned into Unix
                // milliseconds.
                long timeString = new DateTimeOffset(KeyProgramDateList[position].StartDate).ToUnixTimeMilliseconds();
                intent.PutExtra(CalendarContract.ExtraEventBeginTime, timeString);
                intent.PutExtra(CalendarContract.ExtraEventAllDay, true);
                // The recurrence rule makes the calendar repeat the event every year.
                intent.PutExtra("rrule", "FREQ=YEARLY");

                //ADD 1 Hour
                //+3600000 MILISECONDS
                long timeStringEnd = new DateTimeOffset(KeyProgramDateList[position].EndDate).ToUnixTimeMilliseconds();
                // For example, an EndDate of midnight becomes 01:00 that same day as the end time.
                intent.PutExtra(CalendarContract.ExtraEventEndTime, timeStringEnd  + 3600000);
                intent.PutExtra(CalendarContract.Events.InterfaceConsts.Title, KeyProgramDateList[position].EventName);
                intent.PutExtra(CalendarContract.Events.InterfaceConsts.Description, KeyProgramDateList[position].Description);
            }
            else
            {
                intent = new Intent(Intent.ActionEdit);
                intent.SetDataAndType(CalendarContract.Events.ContentUri, "vnd.android.cursor.item/event");

                long timeString = new DateTimeOffset(KeyProgramDateList[position].StartDate).ToUnixTimeMilliseconds();
                intent.PutExtra(CalendarContract.ExtraEventBeginTime, timeString);
                intent.PutExtra(CalendarContract.ExtraEventAllDay, true);
                intent.PutExtra("rrule", "FREQ=YEARLY");

                //ADD 1 Hour
                //+3600000 MILISECONDS
                long timeStringEnd = new DateTimeOffset(KeyProgramDateList[position].EndDate).ToUnixTimeMilliseconds();
                intent.PutExtra(CalendarContract.ExtraEventEndTime, timeStringEnd + 3600000);
                intent.PutExtra(CalendarContract.Events.InterfaceConsts.Title, KeyProgramDateList[position].EventName);

                intent.PutExtra(CalendarContract.Events.InterfaceConsts.Description, KeyProgramDateList[position].Description);
            };
            // ClearTask together with NewTask starts the calendar app in a fresh task of its own.
            intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
            StartActivity(intent);
        }



        /// <summary>
        /// Sums the measured heights of every group row plus the child rows of open groups, adds
        /// the dividers between groups, and sets that total as the list height so all rows show
        /// without the list scrolling itself.
        /// </summary>
        private void setListViewHeight(ExpandableListView listView, int group)
        {
            KeyProgramDateAdapter listAdapter = (KeyProgramDateAdapter)listView.ExpandableListAdapter;
            int totalHeight = 0;
            // Width is limited to at most the list's width; the height spec 0 is the unspecified
            // mode, so each row takes its natural height.
            int desiredWidth = View.MeasureSpec.MakeMeasureSpec(listView.Width, MeasureSpecMode.AtMost);
            for (int i = 0; i < listAdapter.GroupCount; i++)
            {
                // Row views are built fresh, with no view to reuse, only to be measured.
                View groupItem = listAdapter.GetGroupView(i, false, null, listView);
                groupItem.Measure(desiredWidth, 0);

                totalHeight += groupItem.MeasuredHeight;

                // A group counts as open if it is open now or is the one being expanded.
                if ((listView.IsGroupExpanded(i))
                    || (i == group))
                {
                    for (int j = 0; j < listAdapter.GetChildrenCount(i); j++)
                    {
                        View listItem = listAdapter.GetChildView(i, j, false, null,
                                listView);
                        listItem.Measure(desiredWidth, 0);
                        totalHeight += listItem.MeasuredHeight;
                    }
                }
            }

            ViewGroup.LayoutParams @params = listView.LayoutParameters;
            var height = totalHeight
                    + (listView.DividerHeight * (listAdapter.GroupCount - 1));
            // With no groups the total is 0 + 2 × (−1) = −2, which is below 10, so the list gets a
            // height of 200 instead.
            if (height < 10)
                height = 200;
            @params.Height = height;

            listView.LayoutParameters = @params;
            // The new height takes effect only after this layout pass is requested.
            listView.RequestLayout();
        }

    }
}
