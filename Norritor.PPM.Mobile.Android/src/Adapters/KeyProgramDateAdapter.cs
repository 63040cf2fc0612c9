/*
 * Feeds an expandable list of key program dates. GetGroupView shows each entry's EventName as a
 * group header, and GetChildView fills one details card per group from the same KeyProgramDateList
 * index. Both methods recycle convertView and keep their holder in its Tag. A tap on a card's
 * add-to-calendar area goes from the ChildViewHolder's listener through OnClick to the ItemClick
 * event, carrying the group position last bound to that holder.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    /// <summary>
    /// Each key date is one group with exactly one child that holds its details and an
    /// add-to-calendar action.
    /// </summary>
    class KeyProgramDateAdapter : BaseExpandableListAdapter
    {
        /// <summary>
        /// Indexed by group position. The constructor stores the caller's list reference, and
        /// GroupCount reads Count with no null check, so it must be non-null once the list is
        /// attached.
        /// </summary>
        public List<PestPartnerKeyProgramDate> KeyProgramDateList;
        public event EventHandler<DateClickEventArgs> ItemClick;

        public KeyProgramDateAdapter(Context context, List<PestPartnerKeyProgramDate> keyProgramDate)
        {
            // The context argument is not kept.
            KeyProgramDateList = keyProgramDate;
        }

        public override int GroupCount
        {
            get { return KeyProgramDateList.Count; }
        }
        public override bool HasStableIds
        {
            // Returning false tells the list that the position-based ids from GetGroupId and
            // GetChildId do not stay with an item when the data changes.
            get { return false; }
        }


        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            // GetChild always returns null; the child views read from KeyProgramDateList instead.
            return null;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            // With exactly one child per group, the id is the same for every group's child.
            return childPosition;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            return 1;
        }

        private void OnClick(DateClickEventArgs args) => ItemClick?.Invoke(this, args);

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            ChildViewHolder holder = null;
            DateClickEventArgs dateClick;
            if (convertView == null)
            {
                convertView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.call_key_program_date_card_item, parent, false);
                // The click listener is wired once here, when a card is first inflated; recycled
                // cards keep it and only get a new Position below.
                holder = new ChildViewHolder(convertView, childPosition, OnClick);
                convertView.Tag = holder;
                dateClick = new DateClickEventArgs { Position = groupPosition };
            }
            else
            {
                holder = convertView.Tag as ChildViewHolder;

                dateClick = new DateClickEventArgs { Position = groupPosition };
            }

            // The holder's one listener reports the group bound now.
            holder.Position = groupPosition;

            // An index past the end of the list throws here, since the list is read directly with
            // no bounds check.
            holder.SetData(KeyProgramDateList[groupPosition]);

            return convertView;
        }



        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            // The group object is the event name string, passed back as a Java object;
            // GetGroupView turns it into the header text.
            return KeyProgramDateList[groupPosition].EventName;
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            ParentHolder holder = null;

            if (convertView == null)
            {
                convertView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.call_doc_list_group_item, parent, false);

                holder = new ParentHolder(convertView);

                convertView.Tag = holder;
            }
            else
            {
                holder = convertView.Tag as ParentHolder;
            }

            // The arrow turns 180 degrees when the group is expanded.
            holder.groupImageView.Rotation = isExpanded ? 180 : 0;

            // GetGroup returns EventName; a null name makes ToString throw here.
            holder.groupTextView.Text = GetGroup(groupPosition).ToString();

            return convertView;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            // Child rows are not selectable; taps on a card are handled only by its
            // add-to-calendar view.
            return false;
        }

        /// <summary>
        /// This adapter fills only Position; View is always left null.
        /// </summary>
        public class DateClickEventArgs : EventArgs
        {
            public View View { get; set; }

            public int Position { get; set; }
        }

        /// <summary>
        /// Caches the header's title and arrow views so recycled group rows skip the FindViewById
        /// lookups.
        /// </summary>
        public class ParentHolder : Java.Lang.Object
        {
            public ImageView groupImageView;


            public TextView groupTextView { get; set; }

            public ParentHolder(View view)
            {
                groupTextView = view.FindViewById(Resource.Id.tvListTitle) as TextView;
                groupImageView = view.FindViewById<ImageView>(Resource.Id.ivGroupImage);
            }
        }

        public class ChildViewHolder : Java.Lang.Object
        {

            public TextView eventNameTv, eventDateTv, eventDescTv, addEventToCalendarTv;
            public View addEventToCalendarView;
            /// <summary>
            /// Written on every GetChildView call before SetData, and read when the add-to-calendar
            /// view is tapped.
            /// </summary>
            public int Position;


            public ChildViewHolder(View view, int adapterPosition, Action<DateClickEventArgs> clickListener)
            {
                eventNameTv = view.FindViewById(Resource.Id.tvEventName) as TextView;
                eventDateTv = view.FindViewById(Resource.Id.tvEventStart) as TextView;
                eventDescTv = view.FindViewById(Resource.Id.tvEventDescription) as TextView;
                addEventToCalendarTv = view.FindViewById(Resource.Id.tvAdd) as TextView;

                addEventToCalendarView = view.FindViewById(Resource.Id.addEventToCalendar);

                // The lambda reads the Position field at tap time rather than capturing a value,
                // so updating the field on rebind is enough. For example, a card bound to group 2
                // and later rebound to group 5 reports 5.
                addEventToCalendarView.Click += (sender, e) => clickListener(new DateClickEventArgs { Position = Position });

            }

            /// <summary>
            /// A null entry leaves the recycled view showing the previous date's text.
            /// </summary>
            public void SetData(PestPartnerKeyProgramDate eventData)
            {
                if (eventData != null)
                {
                    eventNameTv.Text = eventData.EventName;
                    // StartDate uses the default ToString format of the current culture.
                    eventDateTv.Text = eventData.StartDate.ToString();
                    eventDescTv.Text = eventData.Description;
                    // The label is looked up by key on every bind rather than once when the holder
                    // is created.
                    addEventToCalendarTv.Text = TranslationService.Instance.GetByKey("pestpartner.addtocalendar");
                }

            }

        }
    }
}
