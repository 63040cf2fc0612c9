/*
 * Plays one video in a WebView with its title and description. The video comes either from a
 * NorritorVideoAdded notification carrying an id, or from extras that hold the URL and text
 * directly. OnCreate configures the WebView with JavaScript and a chrome client that hides the
 * progress indicator once loading passes 80. It then calls SetData inside a catch-all. For the
 * notification case, SetData checks connectivity, fetches the video on a background task and fills
 * the views on the UI thread; any other intent loads the given URL at once. The flags set there
 * decide in OnBackPressed whether to finish or return home. OnPause and OnResume are passed to the
 * WebView, and OnDestroy stops its loading.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Firebase.Analytics;
using Google.Android.Material.BottomNavigation;
using Square.Picasso;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared.Service;
using System;
using System.Threading.Tasks;
using static Android.Views.View;

namespace Norritor.PPM.Mobile.Android.Activities
{
    [Activity(Label = "YouTubeVideosActivity", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class YouTubeVideosActivity : BaseActivity, IClickCallback
    {
        private static readonly string TAG = "YouTubeVideosActivity";
        global::Android.Webkit.WebView mWebview;        
        TextView mVideoDesc;
        TextView mProductName;
        /// <summary>
        /// Both flags are set in SetData for notification launches and read only by OnBackPressed.
        /// </summary>
        bool IsFromDeeplink = false;
        bool IsFromNotifList = false;
        string ScreenName = "Youtube Videos Screen";

        private BottomNavigationView bottomNavigation;

        public void OnClick()
        {
            Intent intent = new Intent(this, typeof(HomeActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.youtubevideosactivity_layout);
            InitToolbar();
            bottomNavigation = FindViewById<BottomNavigationView>(Resource.Id.bottom_nav);
            SetBottomNavigation(bottomNavigation,AppConstants.MenuItemEnum.Videos);
            // The title depends only on whether the assurance id extra is present; its value is
            // not read here.
            if (Intent.HasExtra("Secure_choice_assurance_id"))
            {
                SetTitle(TranslationService.Instance.GetByKey("securechoice.assuranceVideos"));
            }
            else
            {
                SetTitle(TranslationService.Instance.GetByKey("videos.navigationTitle"));
            }

            SetRightIconEnabled(Resource.Drawable.home, this);
            mProductName = (TextView)FindViewById(Resource.Id.text_product_name);
            mWebview = (global::Android.Webkit.WebView)FindViewById(Resource.Id.video_webview);
            // Despite its name, WebViewClientClass is a WebChromeClient, used here for its
            // load-progress callback.
            mWebview.SetWebChromeClient(new WebViewClientClass(this));
            mWebview.Settings.JavaScriptEnabled = true;
            mWebview.Settings.AllowFileAccess = true;
            mWebview.Settings.AllowContentAccess = true;
            mVideoDesc = (TextView)FindViewById(Resource.Id.text_videodesc);

            // Any exception from SetData is swallowed, so the screen still opens and the analytics
            // call below still runs.
            try
            {
                SetData();
            }
            catch (Exception) { }
            SetScreenNameAnalytics(this, ScreenName);
        }

        private void SetData()
        {
            if (Intent != null)
            {
                // A missing extra reads as -1, cast to the enum before the comparison.
                AppConstants.NotificationTypeId notificationTypeId = (AppConstants.NotificationTypeId)Intent.GetIntExtra("NotificationTypeId", -1);
                global::Android.Util.Log.Debug("NotificationType", "Value: " + notificationTypeId.ToString());
                if (notificationTypeId == AppConstants.NotificationTypeId.NorritorVideoAdded)
                {
                    // Stays "-1" when no "Id" extra exists; the lookup then receives -1. A
                    // non-numeric Id makes int.Parse throw inside the task, where it is caught
                    // and the progress hidden.
                    string videoId = "-1";
                    // Scans every extra: it takes the value of "Id" and logs each key and value,
                    // reading all of them with GetString.
                    foreach (string key in Intent.Extras.KeySet())
                    {
                        if (key != null)
                        {
                            if (key == "Id")
                            {
                                videoId = Intent.Extras.GetString(key);
                            }
                            string value = Intent.Extras.GetString(key);

                            global::Android.Util.Log.Debug(TAG, "Key: {0} Value: {1}", key, value);
                        }
                    }
                    // Set before the connectivity check, so Back behaves the same way even when
                    // the screen shows the no-internet state.
                    IsFromNotifList = Intent.Extras.GetBoolean("is_notification_list", false);
                    IsFromDeeplink = true;

                    if (!BaseActivity.IsNetworkAvailable(this))
                    {
                        HideProgress();
                        OnNoInternet();
                        return;
                    }

                    ShowProgress();

                    // The lookup runs off the UI thread; only the view updates are sent back
                    // through RunOnUiThread.
                    Task deeplinkTask = new Task(() =>

                    {
                        try
                        {
                        Shared.Models.Video videoOnDemand = VideosService.Instance.GetOnDemandVideo(int.Parse(videoId));
                        RunOnUiThread(() =>

                        {
                            // A failed fetch gives an empty video; any exception here is caught
                            // and the progress hidden.
                            try
                            {
                                mWebview.LoadUrl(videoOnDemand.URL);
                                mVideoDesc.Text = videoOnDemand.Description;
                                mProductName.Text = videoOnDemand.Title;
                                mProductName.Visibility = ViewStates.Visible;
                                HideProgress();
                                global::Android.Util.Log.Debug(TAG, "videoOnDemand-> CategoryName: " + videoOnDemand.CategoryName + "Desciption: " + videoOnDemand.Description + "URL: " + videoOnDemand.URL);
                            }
                            catch (Exception)
                            {
                                HideProgress();
                            }
                        });
                        }
                        catch (Exception)
                        {
                            // If the parse or the lookup fails, the progress indicator is hidden
                            // on the UI thread and the views are left unfilled.
                            RunOnUiThread(HideProgress);
                        }
                    });

                    deeplinkTask.Start();
                }
                else
                {
                    // Direct launches supply URL, description and title as extras; the chrome
                    // client hides the progress once the page loads past 80.
                    mWebview.LoadUrl(Intent.GetStringExtra("videoUrl"));
                    ShowProgress();
                    mVideoDesc.Text = Intent.GetStringExtra("videoDesc");
                    mProductName.Text = Intent.GetStringExtra("productName");
                    mProductName.Visibility = ViewStates.Visible;
                }
            }
            // Runs for both branches unless SetData returned early while offline. A set banner
            // flag logs one analytics event with this screen's name and is then cleared, so each
            // banner launch is counted once.
            bool isNotification = SharedPreferenceUtils.ReadBoolean(ApplicationContext, "isBannerNotification");
            if(Intent != null && isNotification)
            {
                var bundle = new global::Android.OS.Bundle();
                bundle.PutString("screen_name", ScreenName);

                var bannerNotification = FirebaseAnalytics.GetInstance(this);
                bannerNotification.LogEvent("UserBannerNotification_Android", bundle);

                SharedPreferenceUtils.WriteBoolean(ApplicationContext, "isBannerNotification", false);
            }
            
        }
        protected override void OnPause()
        {
            // Pauses the WebView's playback and processing along with the activity; OnResume
            // restarts them.
            mWebview.OnPause();
            base.OnPause();
        }

        protected override void OnResume()
        {
            mWebview.OnResume();
            base.OnResume();
        }

        protected override void OnDestroy()
        {
            // Stops any page still loading before the WebView reference is dropped.
            mWebview.StopLoading();
            mWebview = null;
            base.OnDestroy();
        }

        /// <summary>
        /// base.OnBackPressed normally finishes this activity first. After that, a launch from the
        /// notification list finishes explicitly, and a deep link reopens the home screen with
        /// ClearTop.
        /// </summary>
        public override void OnBackPressed()
        {
            base.OnBackPressed();
            if (IsFromNotifList)
            {
                this.Finish();
            }
            else if (IsFromDeeplink)
            {
                Intent intent = new Intent(this, typeof(HomeActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                StartActivity(intent);
            }
        }

        internal class WebViewClientClass : global::Android.Webkit.WebChromeClient
        {
            /// <summary>
            /// Back-reference to the activity, used to reach HideProgress.
            /// </summary>
            private YouTubeVideosActivity videos;

            public WebViewClientClass(YouTubeVideosActivity outerClass)
            {
                videos = outerClass;
            }
            /// <summary>
            /// Example: progress 85 hides the indicator while 80 does not; HideProgress runs again
            /// on every update above 80.
            /// </summary>
            public override void OnProgressChanged(global::Android.Webkit.WebView view, int newProgress)
            {
                base.OnProgressChanged(view, newProgress);
                if (newProgress > 80)
                {
                    videos.HideProgress();
                }
            }
        }
    }
}
