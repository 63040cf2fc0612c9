/*
 * Turns incoming Firebase data messages into an in-app broadcast and a system notification.
 * OnMessageReceived first broadcasts the "message" value under the action NotificationReceiver
 * listens for, then calls SendNotification with the whole data map. SendNotification asks
 * CreateDeeplink for the activity matching the notification type, copies the data into that intent
 * and posts a notification whose tap launches it. Any exception along this path reaches the catch
 * in OnMessageReceived, which logs it, and the notification is not shown.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Util;
using AndroidX.Core.App;
using Firebase.Messaging;
using Norritor.PPM.Mobile.Android.Activities;
using Norritor.PPM.Mobile.Android.Utilities;
using System;
using System.Collections.Generic;
using Exception = System.Exception;

namespace Norritor.PPM.Mobile.Android.Services
{
    [Service(Exported = true), IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        const string TAG = "MyFirebaseMsgService";
        public override void OnMessageReceived(RemoteMessage message)
        {
            try
            {
                // Pull messages
                Log.Debug(TAG, "From: " + message.From);
                if (message.Data != null)
                {
                    Log.Debug(TAG, "Data -> Id: " + message.Data["Id"] + "NotificationTypeId: " + message.Data["NotificationTypeId"]
                        + "message: " + message.Data["message"]);

                    string notificationMessage = message.Data["message"];
                    Intent intent1 = new Intent();
                    intent1.PutExtra("intent_fcm_notification", message.Data["message"]);
                    intent1.SetAction("com.norritor.ppm_na.fcm.OnMessageReceived");
                    // The broadcast goes out before the notification is built, so a
                    // NotificationTypeId that int.Parse rejects still reaches listeners but
                    // produces no notification.
                    SendBroadcast(intent1);
                    SendNotification(notificationMessage, message.Data, int.Parse(message.Data["NotificationTypeId"]));

                }
            }
            catch (Exception ex)
            {
                Log.Debug(TAG, "Notification Message Data Exception: " + ex);
            }
        }

        void SendNotification(string messageBody, IDictionary<string, string> data, int notificationTypeId)
        {
            Intent intent = CreateDeeplink(notificationTypeId);
            foreach (var key in data.Keys)
            {
                // Each data entry becomes a string extra on the intent that the notification
                // opens.
                intent.PutExtra(key, data[key]);
            }
            // This replaces the string NotificationTypeId extra copied above with an int, so the
            // opened activity reads the type as an integer.
            intent.PutExtra("NotificationTypeId", notificationTypeId);
            intent.PutExtra("is_from_deeplink", true);
            // ClearTop brings an existing instance of the target activity forward by closing the
            // activities above it.
            intent.AddFlags(ActivityFlags.ClearTop);

            // This is the millisecond within the current second, from 0 to 999. It serves as both
            // the PendingIntent request code and the notification id, so a later notification
            // landing on the same value replaces the earlier one.
            var requestCode = DateTime.Now.Millisecond;
            var pendingIntent = PendingIntent.GetActivity(this, requestCode, intent, PendingIntentFlags.Immutable);
            var defaultSoundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
            var notificationBuilder = new NotificationCompat.Builder(this, AppConstants.Notifications.CHANNEL_ID)
                .SetSmallIcon(Resource.Drawable.notification_template_icon_bg)
                .SetStyle(new NotificationCompat.BigTextStyle().BigText(""))
                .SetLargeIcon(BitmapFactory.DecodeResource(this.Resources, Resource.Mipmap.ic_launcher))
                .SetContentTitle("PPM Notification")
                .SetContentText(messageBody)
                .SetShowWhen(true)
                .SetAutoCancel(true)
                .SetSound(defaultSoundUri)
                .SetPriority((int)NotificationImportance.High)
                .SetContentIntent(pendingIntent);

            // Waits 500 ms, then vibrates for 100 ms.
            long[] vibrationPattern = { 500, 100 };
            notificationBuilder.SetVibrate(vibrationPattern);

            var notificationManager = NotificationManager.FromContext(this);
            notificationManager.Notify(requestCode, notificationBuilder.Build());
        }

        Intent CreateDeeplink(int notificationTypeId)
        {
            // This flag is written for every notification type, including the default case, before
            // the target activity is chosen.
            SharedPreferenceUtils.WriteBoolean(ApplicationContext, "isBannerNotification", true);
            switch (notificationTypeId)
            {
                case (int)AppConstants.NotificationTypeId.NorritorVideoAdded:
                    return new Intent(this, typeof(YouTubeVideosActivity));
                case (int)AppConstants.NotificationTypeId.PPMVideoAdded:
                    return new Intent(this, typeof(HomeActivity));
                case (int)AppConstants.NotificationTypeId.Text:
                    return new Intent(this, typeof(NotificationActivity));
                case (int)AppConstants.NotificationTypeId.SupportResponse:
                    return new Intent(this, typeof(SupportRequestActivity));
                case (int)AppConstants.NotificationTypeId.Product:
                    return new Intent(this, typeof(ProductDescriptionActivity));
                // PPMVideoAdded and any unrecognised type both open HomeActivity.
                default:
                    return new Intent(this, typeof(HomeActivity));
            }
        }
    }
}
