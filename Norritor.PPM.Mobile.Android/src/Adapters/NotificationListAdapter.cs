/*
 * Shows a list of notifications in a RecyclerView and raises ItemClick when a row is tapped.
 * SetData swaps in a new list and redraws every row. OnCreateViewHolder inflates each row and
 * gives its NotifViewHolder the adapter's OnClick callback. OnBindViewHolder fills the row's text
 * and colours from the notification at that position. The IsTodayNotif flag is fixed at
 * construction and decides how the divider view is styled.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Norritor.PPM.Mobile.Shared.Models;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    public class NotificationListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Holds null until SetData is called; ItemCount reports 0 in that case, so
        /// OnBindViewHolder never indexes a missing list.
        /// </summary>
        private List<Notification> notifications;
        private readonly Action<int> selectAction;
        private object v;
        public event EventHandler<NotificationAdapterClickEventArgs> ItemClick;
        /// <summary>
        /// Set only through the bool constructor; the object constructor leaves it false, so those
        /// rows take the else branch when bound.
        /// </summary>
        private Boolean IsTodayNotif = false;

        public NotificationListAdapter(Boolean IsTodayNotif)
        {
            this.IsTodayNotif = IsTodayNotif;
            this.selectAction = selectAction;
        }

        public NotificationListAdapter(object v)
        {
            this.v = v;
        }

        /// <summary>
        /// Keeps the caller's list by reference and redraws every row; changing that list later
        /// without calling this again leaves the rows stale.
        /// </summary>
        public void SetData(List<Notification> notifications)
        {
            this.notifications = notifications;
            this.NotifyDataSetChanged();
        }

        public override int ItemCount => notifications == null ? 0 : notifications.Count;

        /// <summary>
        /// Every field is written on each bind, because a recycled holder still shows the previous
        /// row's values.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var notifHolder = holder as NotifViewHolder;
            var notification = notifications[position];
            notifHolder.notifTv.Text = notification.Description;
            notifHolder.notifDateTv.Text = notification.Date;
            // LinkMovementMethod makes links in the description text clickable.
            notifHolder.notifTv.MovementMethod = LinkMovementMethod.Instance;
            // Both branches colour the description and date with dark_2. The today branch also
            // makes horizontalView visible; the other branch paints horizontalView's background
            // dark_2 and leaves its visibility as it is.
            if (IsTodayNotif)
            {
                notifHolder.notifTv.SetTextColor(new Color(ContextCompat.GetColor(notifHolder.notifTv.Context, Resource.Color.dark_2)));
                notifHolder.horizontalView.Visibility = ViewStates.Visible;
                notifHolder.notifDateTv.SetTextColor(new Color(ContextCompat.GetColor(notifHolder.notifTv.Context, Resource.Color.dark_2)));
            }
            else
            {
                notifHolder.notifTv.SetTextColor(new Color(ContextCompat.GetColor(notifHolder.notifTv.Context, Resource.Color.dark_2)));
                notifHolder.notifDateTv.SetTextColor(new Color(ContextCompat.GetColor(notifHolder.notifTv.Context, Resource.Color.dark_2)));
                notifHolder.horizontalView.SetBackgroundColor(new Color(ContextCompat.GetColor(notifHolder.notifTv.Context, Resource.Color.dark_2)));
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.notification_item, parent, false);
            // The click callback is passed in once per holder, so rebinding a recycled holder adds
            // no further handlers.
            NotifViewHolder viewHolder = new NotifViewHolder(itemView, OnClick);
            return viewHolder;
        }

        void OnClick(NotificationAdapterClickEventArgs args) => ItemClick?.Invoke(this, args);

        /// <summary>
        /// Looks up the row's views once and wires the click handlers for both the row container
        /// and the description text.
        /// </summary>
        private class NotifViewHolder : RecyclerView.ViewHolder
        {
            public TextView notifTv;
            public TextView notifDateTv;
            public View horizontalView;
            public View notificationView;
            public NotifViewHolder(View itemView, Action<NotificationAdapterClickEventArgs> clickListener) : base(itemView)
            {
                notifTv = itemView.FindViewById<TextView>(Resource.Id.notif_tv);
                notifDateTv = itemView.FindViewById<TextView>(Resource.Id.notif_date_tv);
                horizontalView = itemView.FindViewById<View>(Resource.Id.maparrow);
                notificationView = itemView.FindViewById<ConstraintLayout>(Resource.Id.notification_relative_layout);
                // AdapterPosition is read when the tap happens, not at bind time, so the reported
                // position stays correct after items move.
                notificationView.Click += (s, e) => clickListener(new NotificationAdapterClickEventArgs { View = base.ItemView, Position = AdapterPosition });
                notifTv.Click += (s, e) => clickListener(new NotificationAdapterClickEventArgs { View = base.ItemView, Position = AdapterPosition });
            }
        }

        public class NotificationAdapterClickEventArgs : EventArgs
        {
            public View View { get; set; }
            public int Position { get; set; }
        }
    }
}
