using Android.App;
using Android.Content.PM;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Firebase.Iid;
using Norritor.PPM.Mobile.Android.Utilities;
using System;
using System.Threading.Tasks;
using Norritor.PPM.Mobile.Shared;
using AppSession = Norritor.PPM.Mobile.Shared.AppSession;
using Norritor.PPM.Mobile.Shared.Service;
using Android.Widget;
using Xamarin.Essentials;
using Norritor.PPM.Mobile.Android.Account;
using AndroidX.Core.Content;
using Norritor.PPM.Mobile.Shared.Models;
using static Android.Provider.Settings;

namespace Norritor.PPM.Mobile.Android.Activities
{
    [Activity(MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait, Icon = "@mipmap/icon")]
    public class SplashActivity : global::Android.App.Activity
    {
        private ImageView norritorImage;
        /// <summary>
        /// Tag for log messages from the launch.
        /// </summary>
        private string TAG = "SplashActivity";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.splash);
            norritorImage = FindViewById<ImageView>(Resource.Id.norritor_image);
            norritorImage.SetImageResource(Resource.Drawable.norritor_logo_png);
            FindViewById<TextView>(Resource.Id.devices_text).Text = GetString(Resource.String.copyright);
            FindViewById<TextView>(Resource.Id.letsexplore_text).Text = GetString(Resource.String.all_rights);
            // Exceptions from migration or task start are logged, and the splash is closed when
            // navigation has not started, so the user is not left on it.
            bool isNavigationStarted = false;
            try
            {
                MigrationOfApp();
                // The navigation runs on a pool thread, so the two-second delay inside it does not
                // block the screen.
                var task = new Task(() =>
                {
                    NavigateToNextScreen();
                });
                task.Start();
                // Set only after Start returns. A failure in migration or in starting the task
                // closes the splash. A failure in CheckForTokenRefresh leaves closing to the
                // navigation.
                isNavigationStarted = true;
                CheckForTokenRefresh();
            } catch(Exception e)
            {
                Log.Error(TAG, "Launch failed: " + e);
                if (!isNavigationStarted)
                    Finish();
            }
        }

        private void CheckForTokenRefresh()
        {
            // Acts only when no token is stored yet. It stores the current FirebaseInstanceId
            // token and registers the device if a signed-in user has an email.
            string prevToken = SharedPreferenceUtils.ReadString(this, "fcm_token");
            if (string.IsNullOrEmpty(prevToken))
            {
                var refreshedToken = FirebaseInstanceId.Instance.Token;
                // With no token, nothing is stored, so a later launch tries again.
                if (refreshedToken == null) return;
                SharedPreferenceUtils.WriteString(this.ApplicationContext, "fcm_token", refreshedToken);
                var user = AccountService.Instance.GetCurrentUser();
                if(user != null && !string.IsNullOrEmpty(user.EmailAddress))
                {
                    RegisterDevice(user.EmailAddress);
                }
            }
        }

        /// <summary>
        /// Routing works as follows. A signed-in user whose password is not flagged goes to Home
        /// once all data is downloaded, and to DownloadProducts otherwise. Anyone else goes to
        /// SelectCountry when no language is chosen yet, and to Main otherwise.
        /// </summary>
        private async void NavigateToNextScreen()
        {
            await Task.Delay(2000);
            bool isLangSelected = SharedPreferenceUtils.ReadBoolean(this.ApplicationContext, "isLanguageSelected");
            // The userPasswordNotValid flag sends a signed-in user down the signed-out path.
            bool passwordInvalid = SharedPreferenceUtils.ReadBoolean(this.ApplicationContext, "userPasswordNotValid");
            if (AccountService.Instance.IsUserLoggedIn() && !passwordInvalid)
            {

                if (DataService.Instance.GetDownloadStatus().IsAllDataDownloaded)
                {
                    Intent intent = new Intent(this, typeof(HomeActivity));
                    this.StartActivity(intent);
                }
                else
                {
                    Intent intent = new Intent(this, typeof(DownloadProductsActivity));
                    this.StartActivity(intent);
                }
            }
            else
            {
                if (!isLangSelected)
                {
                    Intent intent = new Intent(this, typeof(SelectCountryActivity));
                    this.StartActivity(intent);
                }
                else
                {
                    Intent intent = new Intent(this, typeof(MainActivity));
                    this.StartActivity(intent);
                }
            }

            // Closing the splash means back cannot return to it from the next screen.
            Finish();
        }

        private void MigrationOfApp()
        {
            AndroidPlatformSpecific androidPlatformSpecific = new AndroidPlatformSpecific();
            // The database file sits in the personal folder under a fixed name.
            string folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            string sqliteFilename = "Norritor.PPM.db";
            var databasePath = System.IO.Path.Combine(folderPath, sqliteFilename);
            int version = SharedPreferenceUtils.ReadInt(this.ApplicationContext, "db_version");
            // If there is no database file and version is 0, the install counts as fresh. Version
            // 3 is stored so that the migration task below is skipped.
            if (!androidPlatformSpecific.FileExists(databasePath))
            {
                // Fresh download
                if (version == 0)
                {
                    version = 3;
                    SharedPreferenceUtils.WriteInt(this.ApplicationContext, "db_version", 3);
                }
            }
            // Initialises the session with the platform helper before any service call below.
            AppSession.Instance.Initialize(androidPlatformSpecific);
            //1 -> Upgrade, 0 -> Fresh download, 3 -> New, download master data alone
            if (version == 0 || version != 3)
            {
                // Runs for any stored version other than 3, because the condition reduces to
                // version != 3. That includes 1 from an upgrade, or 0 when a database file already
                // exists. It sets the default country and re-registers the device on a background
                // task.
                Task task = new Task(() =>
                {
                    CountryService.Instance.DefaultUserCountrySelecton();
                    AppUser appUser = AccountService.Instance.GetCurrentUser();
                    if (appUser != null)
                    {
                        RegisterDevice(appUser?.EmailAddress);
                    }
                });
                task.Start();
                // Version 3 is stored as soon as the task starts, not when it finishes, so this
                // block runs once per version change.
                SharedPreferenceUtils.WriteInt(this.ApplicationContext, "db_version", 3);
            }
        }

        public void RegisterDevice(string emailId)
        {
            try
            {
                // Without an email, nothing is registered.
                if (string.IsNullOrEmpty(emailId)) return;
                string fcmToken = SharedPreferenceUtils.ReadString(this, "fcm_token");
                // With no stored token, the current Firebase token is read and stored for later
                // calls.
                if (string.IsNullOrEmpty(fcmToken))
                {
                    fcmToken = FirebaseInstanceId.Instance.Token;
                    SharedPreferenceUtils.WriteString(this.ApplicationContext, "fcm_token", fcmToken);
                }
                // The email is the registration id. The record also holds the token, OS release,
                // app version name, device model and Android ID.
                DeviceModel deviceModel = new DeviceModel();
                deviceModel.RegistrationId = emailId;
                deviceModel.RegistrationType = "Android";
                deviceModel.Token = fcmToken;
                deviceModel.OS = Build.VERSION.Release;
                deviceModel.Version = this.PackageManager.GetPackageInfo(this.PackageName, 0).VersionName;
                deviceModel.Model = Build.Model;
                deviceModel.UUID = Secure.GetString(this.ContentResolver, Secure.AndroidId);
                UserPreference userPreference = CountryService.Instance.GetUserPreference();
                // The language is set only when a user preference exists.
                if (userPreference != null)
                {
                    deviceModel.LanguageId = userPreference.LanguageId;
                }

                // The server call runs on a background task, so the catch below covers only
                // building the model.
                var task = new Task(() =>
                {
                    AccountService.Instance.RegisterDevice(deviceModel);
                });
                task.Start();
            }
            catch (Exception e)
            {
                global::Android.Util.Log.Debug("RegisterDeviceFailed", "RegisterDevice Failure: " + e);
            }
        }

        /// <summary>
        /// Empty override, so back does nothing while the splash is shown.
        /// </summary>
        public override void OnBackPressed()
        {

        }
    }
}
