/*
 * Downloads the product data and then opens the home screen, starting only while a connection is
 * reported. OnCreate registers a NetworkChangeReceiver, built with this activity as its callback,
 * for connectivity broadcasts. OnNetworkChange starts GetAllProductsFromServer on a new task
 * unless a download is already running. Progress arrives through OnDownloadProgressChange. The
 * result is handled on the UI thread: success goes to NavigateToHomeScreen, and failure either
 * restarts the download or shows an alert. The two flags isDownloading and
 * isReconnectedWhileDownloading are the state these methods share to keep downloads from
 * overlapping.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Norritor.PPM.Mobile.Android.Account;
using Norritor.PPM.Mobile.Android.Services;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared;
using Norritor.PPM.Mobile.Shared.Service;
using static Android.Views.View;

namespace Norritor.PPM.Mobile.Android.Activities
{
    /// <summary>
    /// Downloads all product data with a progress bar; a download starts when connectivity is
    /// reported as connected and no download is already running.
    /// </summary>
    [Activity(Label = "DownloadProductsActivity", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class DownloadProductsActivity : BaseActivity, IDownloadProgress, INetworkCallback,IClickCallback
    {
        private TextView downloadPercentage;
        private TextView downloadTextView;
        private ProgressBar downloadProgressBar;
        /// <summary>
        /// Kept in a field so OnDestroy unregisters the same instance that OnCreate registered.
        /// </summary>
        private NetworkChangeReceiver networkChangeReceiver;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.downloadproductsactivity_layout);
            downloadPercentage = FindViewById<TextView>(Resource.Id.downloadPercentage);
            downloadTextView = FindViewById<TextView>(Resource.Id.downloadingProductsTextView);
            downloadProgressBar = FindViewById<ProgressBar>(Resource.Id.downloadingProgressBar);
            networkChangeReceiver = new NetworkChangeReceiver(this);
            // Listens for the platform's connectivity-change broadcast until OnDestroy unregisters
            // it.
            RegisterReceiver(networkChangeReceiver, new IntentFilter("android.net.conn.CONNECTIVITY_CHANGE"));
        }

        /// <summary>
        /// async void, so callers do not wait for it; the display is forced to 100 before leaving,
        /// whatever value was last reported.
        /// </summary>
        private async void NavigateToHomeScreen()
        {
            await System.Threading.Tasks.Task.Delay(50);
            downloadPercentage.Text = "100";
            downloadProgressBar.Progress = 100;
            Intent intent = new Intent(this, typeof(HomeActivity));
            // ClearTask with NewTask removes this screen from the back stack, so Back from the
            // home screen cannot return to the download.
            intent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
            (this).StartActivity(intent);
        }

        /// <summary>
        /// Runs on the task started in OnNetworkChange; the outcome is handled on the UI thread
        /// because it touches views and the shared flags.
        /// </summary>
        private async void GetAllProductsFromServer()
        {
            var isSuccess = await DataService.Instance.DownloadData(this);
            RunOnUiThread(() =>
            {
                if (isSuccess)
                {
                    NavigateToHomeScreen();
                }
                else
                {
                    // Cleared before any restart, so the OnNetworkChange call below gets past its
                    // isDownloading check and starts a new task.
                    isDownloading = false;
                    // The error alert is shown only when online; offline failures wait for the
                    // reconnect to start a new download, and one that came during the download
                    // starts it now.
                    if (isReconnectedWhileDownloading && NorritorApplication.IsInternetAvaialble())
                    {
                        OnNetworkChange(true);
                    }
                    else if (NorritorApplication.IsInternetAvaialble())
                    {
                        ShowAlertDailog(TranslationService.Instance.GetByKey("alert.downloadingDataErrorAlert"), this,false);
                    }
                }
            });
        }

        /// <summary>
        /// May be called off the UI thread, so views are updated through RunOnUiThread. Example:
        /// 42.6 shows "42.6" while Convert.ToInt16 rounds the bar to 43.
        /// </summary>
        public void OnDownloadProgressChange(decimal val)
        {
            RunOnUiThread(() =>
            {
                downloadPercentage.Text = val.ToString();
                downloadProgressBar.Progress = Convert.ToInt16(val);
            });
        }

        public void OnNetworkChange(bool isConnected)
        {
            if (isConnected)
            {
                downloadTextView.Text = TranslationService.Instance.GetByKey("products.downloadingproducts");
                // A reconnect starts a new task only when no download is already running; else
                // it is kept for the running download's failure.
                if (isDownloading)
                {
                    isReconnectedWhileDownloading = true;
                    return;
                }
                isReconnectedWhileDownloading = false;
                isDownloading = true;
                // GetAllProductsFromServer is async void, so this task ends at its first await
                // rather than when the download finishes; isDownloading, not the task, tracks
                // completion.
                startupWork = new System.Threading.Tasks.Task(GetAllProductsFromServer);
                startupWork.Start();
            }
            else
            {
                // A lost connection only changes the label; a running download is left to succeed
                // or fail on its own.
                downloadTextView.Text = TranslationService.Instance.GetByKey("products.downloadingstopped");
            }
        }

        private System.Threading.Tasks.Task startupWork;

        /// <summary>
        /// True from the start of a download until a failure is handled; success leaves it set
        /// while the screen navigates away.
        /// </summary>
        private bool isDownloading;

        /// <summary>
        /// Records a connection that arrived mid-download, so a failed download restarts at once
        /// instead of showing the alert.
        /// </summary>
        private bool isReconnectedWhileDownloading;

        /// <summary>
        /// The receiver goes with the screen, so a later reconnect starts no download from it.
        /// </summary>
        protected override void OnDestroy()
        {
            UnregisterReceiver(networkChangeReceiver);
            base.OnDestroy();
        }

        public void OnClick()
        {
            // Logs out first; ClearTask with NewTask then leaves the login screen as the only
            // activity in the task.
            AccountService.Instance.LogoutUser(new AndroidPlatformSpecific());
            Intent loginIntent = new Intent(this, typeof(LoginActivity));
            loginIntent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
            StartActivity(loginIntent);
        }

        /// <summary>
        /// These progress callbacks leave the screen unchanged.
        /// </summary>
        public void OnStatusChanged(string statusMsg)
        {
            
        }

        public void OnFailure(string errorMsg)
        {
            
        }
    }
}
