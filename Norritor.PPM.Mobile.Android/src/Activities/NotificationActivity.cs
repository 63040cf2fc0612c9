/*
 * Lists the user's notifications in two sections, today and earlier, each a RecyclerView with its
 * own adapter. OnCreate wires the views, then LoadNotifications fetches a NotificationGroup off
 * the UI thread. ShowNotifications stores that group in mNotificationGroup, fills both adapters
 * and hides empty sections. Item clicks index into the stored group by position, so the adapters
 * and the group must stay in step. A click marks the notification read in the background and opens
 * the matching screen.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using Notification = Norritor.PPM.Mobile.Shared.Models.Notification;

namespace Norritor.PPM.Mobile.Android.Activities
{
    /// <summary>
    /// The user's notifications, today's above the earlier ones. Opened from Home's bell and from
    /// a push of type 3. Tapping a notification marks it read and opens the screen of its type,
    /// as the push deep links do.
    /// </summary>
    [Activity(Label = "NotificationActivity", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class NotificationActivity : BaseActivity, IClickCallback
    {
        private string ScreenName = "Notification Screen";
        private TextView mTodayTitleTv;
        private TextView mPreviousTitleTv;
        private TextView mNoNotificationsTv;
        private RecyclerView mTodayRecyclerView;
        private RecyclerView mPreviousRecyclerView;
        private NotificationListAdapter mTodayAdapter;
        private NotificationListAdapter mPreviousAdapter;
        /// <summary>
        /// Holds the last group passed to ShowNotifications. The click handlers read its lists, so
        /// each adapter's positions refer to them.
        /// </summary>
        private NotificationGroup mNotificationGroup;

        public void OnClick()
        {
            Intent intent = new Intent(this, typeof(HomeActivity));
            // ClearTop returns to an existing Home and closes the screens above it rather than
            // stacking a new one.
            intent.AddFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.SetContentView(Resource.Layout.activity_notification);
            InitToolbar();
            SetRightIconEnabled(Resource.Drawable.ic_home, this);
            SetTitle(TranslationService.Instance.GetByKey("notifications.navigationTitle"));
            SetScreenNameAnalytics(this, ScreenName);
            InitViews();
            // InitViews must run first, because LoadNotifications may call ShowNotifications at
            // once, and that uses the adapters and views InitViews sets.
            LoadNotifications();
        }

        private void InitViews()
        {
            mTodayTitleTv = FindViewById<TextView>(Resource.Id.todayNotificationsTitle);
            mPreviousTitleTv = FindViewById<TextView>(Resource.Id.previousNotificationsTitle);
            mNoNotificationsTv = FindViewById<TextView>(Resource.Id.noNotificationsFound);
            mTodayRecyclerView = FindViewById<RecyclerView>(Resource.Id.todayNotificationsRecyclerView);
            mPreviousRecyclerView = FindViewById<RecyclerView>(Resource.Id.previousNotificationsRecyclerView);
            mTodayTitleTv.Text = TranslationService.Instance.GetByKey("notifications.today");
            mPreviousTitleTv.Text = TranslationService.Instance.GetByKey("notifications.previous");

            mTodayAdapter = new NotificationListAdapter(true);
            // The lambda reads mNotificationGroup at click time, so it picks from the group shown
            // now, not the one present when the handler was attached.
            mTodayAdapter.ItemClick += (s, e) => OnNotificationClick(mNotificationGroup.TodayNotifications[e.Position]);
            mTodayRecyclerView.SetLayoutManager(new LinearLayoutManager(this));
            mTodayRecyclerView.SetAdapter(mTodayAdapter);

            mPreviousAdapter = new NotificationListAdapter(false);
            mPreviousAdapter.ItemClick += (s, e) => OnNotificationClick(mNotificationGroup.PreviousNotifications[e.Position]);
            mPreviousRecyclerView.SetLayoutManager(new LinearLayoutManager(this));
            mPreviousRecyclerView.SetAdapter(mPreviousAdapter);
        }

        /// <summary>
        /// The notifications come from the server, so they are fetched on a worker task and shown
        /// on the UI thread. A section without notifications is hidden.
        /// </summary>
        private void LoadNotifications()
        {
            if (!IsNetworkAvailable(this))
            {
                // Offline, an empty group still goes through ShowNotifications, so both sections
                // hide and the not-found text appears; then the shared no-internet handling runs.
                ShowNotifications(new NotificationGroup());
                OnNoInternet();
                return;
            }

            ShowProgress();
            // The request runs on a worker task. Views may only be touched on the UI thread, hence
            // RunOnUiThread for the results and for hiding the progress.
            Task task = new Task(() =>
            {
                // A null reply becomes an empty group, which ShowNotifications shows as no
                // notifications.
                NotificationGroup notificationGroup = NotificationService.Instance.GetNotifications() ?? new NotificationGroup();
                RunOnUiThread(() =>
                {
                    ShowNotifications(notificationGroup);
                    HideProgress();
                });
            });
            task.Start();
        }

        private void ShowNotifications(NotificationGroup notificationGroup)
        {
            mNotificationGroup = notificationGroup;
            // A list counts as present only when it is non-null and has at least one item. For
            // example, a null today list and three earlier items show only the earlier section.
            bool hasToday = notificationGroup.TodayNotifications != null && notificationGroup.TodayNotifications.Count > 0;
            bool hasPrevious = notificationGroup.PreviousNotifications != null && notificationGroup.PreviousNotifications.Count > 0;

            mTodayAdapter.SetData(notificationGroup.TodayNotifications);
            mPreviousAdapter.SetData(notificationGroup.PreviousNotifications);
            mTodayTitleTv.Visibility = hasToday ? ViewStates.Visible : ViewStates.Gone;
            mTodayRecyclerView.Visibility = hasToday ? ViewStates.Visible : ViewStates.Gone;
            mPreviousTitleTv.Visibility = hasPrevious ? ViewStates.Visible : ViewStates.Gone;
            mPreviousRecyclerView.Visibility = hasPrevious ? ViewStates.Visible : ViewStates.Gone;

            if (hasToday || hasPrevious)
            {
                mNoNotificationsTv.Visibility = ViewStates.Gone;
            }
            else
            {
                mNoNotificationsTv.Visibility = ViewStates.Visible;
                mNoNotificationsTv.Text = TranslationService.Instance.GetByKey("notifications.notfound");
            }
        }

        /// <summary>
        /// Opens the screen of the notification's type with the extras the push deep link gives
        /// it, marked as coming from this list. Text and PPM video notifications have no screen
        /// of their own.
        /// </summary>
        private void OnNotificationClick(Notification notification)
        {
            // The read status is sent before the type is checked, so notifications that open no
            // screen are marked read too.
            MarkAsRead(notification);

            Intent intent = null;
            string id = null;
            // The stored int is cast to the enum. A value matching none of the cases leaves intent
            // null, and nothing opens.
            switch ((AppConstants.NotificationTypeId)notification.NotificationTypeId)
            {
                case AppConstants.NotificationTypeId.NorritorVideoAdded:
                    intent = new Intent(this, typeof(YouTubeVideosActivity));
                    id = notification.ObjectId.ToString();
                    break;
                case AppConstants.NotificationTypeId.SupportResponse:
                    intent = new Intent(this, typeof(SupportRequestActivity));
                    id = notification.SupportResponseId.ToString();
                    break;
                case AppConstants.NotificationTypeId.Product:
                    intent = new Intent(this, typeof(ProductDescriptionActivity));
                    id = notification.ProductId.ToString();
                    intent.PutExtra("is_product_synced", notification.IsProductSynced);
                    break;
            }

            if (intent != null)
            {
                // Every id is passed as a string under the same key, whatever field it came from.
                intent.PutExtra("Id", id);
                intent.PutExtra("NotificationTypeId", notification.NotificationTypeId);
                intent.PutExtra("is_notification_list", true);
                StartActivity(intent);
            }
        }

        private void MarkAsRead(Notification notification)
        {
            AppUser appUser = AccountService.Instance.GetCurrentUser();
            // Without a signed-in user there is no AppUserId to send, so nothing is recorded.
            if (appUser == null)
            {
                return;
            }

            UserPreference userPreference = CountryService.Instance.GetUserPreference();
            // The status is built on the UI thread before the task starts. Language 1 is used when
            // there is no saved preference.
            NotificationReadStatus readStatus = new NotificationReadStatus
            {
                AppUserId = appUser.Id,
                NotificationId = notification.Id,
                IsRead = true,
                LanguageId = userPreference == null ? 1 : userPreference.LanguageId
            };
            // The request runs on a worker task, so the click opens the next screen without
            // waiting for the server.
            Task task = new Task(() =>
            {
                try
                {
                    NotificationService.Instance.UserNotificationReadStatus(readStatus);
                }
                catch (Exception)
                {
                    // The read flag is only a convenience; a failed request leaves it unread.
                }
            });
            task.Start();
        }
    }
}
