/*
 * Forwards the broadcast that MyFirebaseMessagingService sends for each data message to the
 * INotificationCallback given at construction, always passing true. Broadcasts with any other
 * action are ignored.
 */
using Android.Content;

namespace Norritor.PPM.Mobile.Android.Services
{
    public class NotificationReceiver : BroadcastReceiver
    {
        private INotificationCallback mNotificationCallback;

        public NotificationReceiver(INotificationCallback notificationCallback)
        {
            this.mNotificationCallback = notificationCallback;
        }
        public override void OnReceive(Context context, Intent intent)
        {
            if (intent.Action == "com.norritor.ppm_na.fcm.OnMessageReceived")
            {
                mNotificationCallback.OnNotificationReceived(true);
            }
        }
    }
}
