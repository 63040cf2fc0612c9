using Android.App;
using Android.Content;
using Android.Net;
using Norritor.PPM.Mobile.Android.Services;
using Norritor.PPM.Mobile.Shared;

namespace Norritor.PPM.Mobile.Android
{
    /// <summary>
    /// The app's Application class. It answers the connectivity check used across the screens and
    /// holds the app-wide network listener that Home registers.
    /// </summary>
    [Application]
    public class NorritorApplication : Application, INetworkCallback
    {
        private NetworkChangeReceiver networkChangeReceiver;

        /// <summary>
        /// True when there is an active network that is connected, checked the same way as
        /// BaseActivity.IsNetworkAvailable, with the application context.
        /// </summary>
        public static bool IsInternetAvaialble()
        {
            ConnectivityManager connectivityManager = (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService);
            NetworkInfo activeNetworkInfo = connectivityManager.ActiveNetworkInfo;

            return activeNetworkInfo != null && activeNetworkInfo.IsConnected;
        }

        /// <summary>
        /// Registers the receiver once for the life of the process, so Home can call this on every
        /// create without stacking receivers.
        /// </summary>
        public void RegisterNetworkChangeListener()
        {
            if (networkChangeReceiver == null)
            {
                networkChangeReceiver = new NetworkChangeReceiver(this);
                RegisterReceiver(networkChangeReceiver, new IntentFilter("android.net.conn.CONNECTIVITY_CHANGE"));
            }
        }

        /// <summary>
        /// A returning connection resumes the uploads of videos left unsynced.
        /// </summary>
        public void OnNetworkChange(bool isConnected)
        {
            if (isConnected)
            {
                System.Threading.Tasks.Task.Run(() => AppSession.Instance.OnDeviceActivated());
            }
        }
    }
}
