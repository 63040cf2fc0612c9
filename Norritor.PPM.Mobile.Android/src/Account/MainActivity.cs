/*
 * Shows the start screen, where the user chooses between login, sign-up and skipping; its labels
 * are in the selected country's language. OnCreate wires the three buttons and initializes
 * Firebase, using the device's Android ID as the Crashlytics user. It then starts a background
 * load of the selected country and language and, on first run, asks for permissions in a chain.
 * The background load fills mSelectedCountryLanguage, which InitView and its click handler read
 * afterwards on the UI thread. Tapping the country row either opens SelectCountryActivity or goes
 * back, depending on whether this activity is the task root.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using Norritor.PPM.Mobile.Android.Activities;
using Norritor.PPM.Mobile.Shared;
using Android.Content;
using System.Threading.Tasks;
using Norritor.PPM.Mobile.Shared.Service;
using Firebase;
using Firebase.Analytics;
using Firebase.Crashlytics;
using Android.Provider;
using Xamarin.Essentials;
using Norritor.PPM.Mobile.Shared.Models;
using Square.Picasso;
using static Android.Provider.Settings;
using Application = Android.App.Application;
using Bumptech.Glide;
using Android.Net;
using Firebase.Messaging;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Norritor.PPM.Mobile.Android.Utilities;

namespace Norritor.PPM.Mobile.Android.Account
{
    [Activity(Label = "MainActivity", Theme = "@style/SecondaryTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : BaseActivity, View.IOnClickListener
    {
        /// <summary>
        /// Preference key that marks the first-run permission prompts as done; it is stored in the
        /// Permission_Prefs file.
        /// </summary>
        const string INITIAL_PERMISSIONS = "Intial_Permissions";
        /// <summary>
        /// Set by the background task in SetSelectedCountryData and null until that task finishes,
        /// so InitView has to run after it.
        /// </summary>
        Shared.Models.UserPreference mSelectedCountryLanguage;
        View mSelectedCountryLanguageView;

        protected override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_main);

            FindViewById<Button>(Resource.Id.loginbtn).SetOnClickListener(this);
            FindViewById<Button>(Resource.Id.registerbtn).SetOnClickListener(this);
            FindViewById<TextView>(Resource.Id.skipLabel).SetOnClickListener(this);

            string deviceId = Settings.Secure.GetString(ApplicationContext.ContentResolver, Settings.Secure.AndroidId);
            Firebase.FirebaseApp.InitializeApp(this);

            // Crash reports are tagged with the Android ID read above, and collection is switched
            // on explicitly.
            Firebase.Crashlytics.FirebaseCrashlytics.Instance.SetUserId(deviceId);
            Firebase.Crashlytics.FirebaseCrashlytics.Instance.SetCrashlyticsCollectionEnabled(true);
            SetSelectedCountryData();
         
            ISharedPreferences pref = Application.Context.GetSharedPreferences("Permission_Prefs", FileCreationMode.Private);
            // Xamarin.Essentials is initialized before DeviceInfo is read inside the permission
            // chain below.
            Platform.Init(this, savedInstanceState);
            // The chain runs on each launch until the flag is written. Each check starts from the
            // previous one's callback, so the prompts come one at a time: call, storage and phone
            // state, then notifications when the OS major version is 13 or above. The flag is
            // written whatever each callback reports, so denied permissions are not asked for
            // again here.
            if (!pref.GetBoolean(INITIAL_PERMISSIONS, false))
                CheckCallPermission(new Action<bool>((isGranted) =>
                {
                    CheckStoragelPermission(new Action<bool>((isStorageGranted) =>
                    {
                        CheckPhoneStatePermission(new Action<bool>((isPhoneStateGranted) =>
                        {
                            if (DeviceInfo.Version.Major >= 13)
                            {
                                CheckNotificationStatePermission(new Action<bool>((isNotificationPermissionGranted) =>
                                {
                                    var editor = pref.Edit();
                                    editor.PutBoolean(INITIAL_PERMISSIONS, true);
                                    editor.Apply();
                                }));
                            }
                            else
                            {
                                var editor = pref.Edit();
                                editor.PutBoolean(INITIAL_PERMISSIONS, true);
                                editor.Apply();
                            }
                        }));



                    }));
                }));
        }

        /// <summary>
        /// Called on the UI thread after the selected language's translations are fetched. The
        /// version label is "V " followed by the installed package's version name.
        /// </summary>
        private void SetDataToViews()
        {

            FindViewById<TextView>(Resource.Id.labelTop).Text = TranslationService.Instance.GetByKey("account.alreadynorritoruser");
            FindViewById<TextView>(Resource.Id.login_label).Text = TranslationService.Instance.GetByKey("account.loginwithexistingaccount");
            FindViewById<TextView>(Resource.Id.or_label).Text = TranslationService.Instance.GetByKey("account.or");
            FindViewById<Button>(Resource.Id.registerbtn).Text = TranslationService.Instance.GetByKey("account.signup");
            FindViewById<Button>(Resource.Id.loginbtn).Text = TranslationService.Instance.GetByKey("account.login");

            var versionName = Application.Context.ApplicationContext.PackageManager.GetPackageInfo(Application.Context.ApplicationContext.PackageName, 0).VersionName;
            FindViewById<TextView>(Resource.Id.appVersion).Text = "V " + versionName;
        }

        /// <summary>
        /// Shows progress, then reads the selected country and language and its translations on a
        /// worker task. The views are filled only after both calls return, back on the UI thread.
        /// </summary>
        private void SetSelectedCountryData()
        {
            RunOnUiThread(() =>
            {
                ShowProgress();
            });
            new Task(() => {
                mSelectedCountryLanguage = CountryService.Instance.GetSelectedCountryLanguage();
                var mlanguagesList = TranslationService.Instance.GetTranslationsByLangCode(mSelectedCountryLanguage.Abbrivation);
                RunOnUiThread(() =>
                {
                    SetDataToViews();
                    InitView();
                    HideProgress();
                    // A chosen country and language take the next launch straight to this screen.
                    SharedPreferenceUtils.WriteBoolean(ApplicationContext, "isLanguageSelected", true);
                });
            }).Start();
        }

        /// <summary>
        /// Requires mSelectedCountryLanguage to be set, and stops early if the country label is not
        /// in the layout. The label is the Name followed by Language1 in brackets: Name "X" with
        /// Language1 "Y" gives "X (Y)". Glide loads the flag from the FlagImage path only when a
        /// path is present.
        /// </summary>
        private void InitView()
        {
            FindViewById<View>(Resource.Id.selecteLanguageView).Visibility = ViewStates.Visible;
            TextView selectCountry = FindViewById<TextView>(Resource.Id.selectCountryLabel);
            if (selectCountry == null)
                return;
            selectCountry.Text = mSelectedCountryLanguage.Name + " (" + mSelectedCountryLanguage.Language1 + ")";
            ImageView flagImage = FindViewById<ImageView>(Resource.Id.flagImage);
            if (mSelectedCountryLanguage.FlagImage != null && !string.IsNullOrEmpty(mSelectedCountryLanguage.FlagImage))
            {
                global::Android.Net.Uri uri = global::Android.Net.Uri.FromFile(new Java.IO.File(mSelectedCountryLanguage.FlagImage));
                Glide.With(this).Load(mSelectedCountryLanguage.FlagImage).FitCenter().Into(flagImage);
            }

            mSelectedCountryLanguageView = FindViewById<View>(Resource.Id.selecteLanguageView);
            // When this activity is the task root there is no earlier screen, so
            // SelectCountryActivity is opened with the current CountryId and ClearTop. Otherwise
            // Back returns to the activity below it in the task.
            mSelectedCountryLanguageView.Click += (sender, args) => {
                if (IsTaskRoot)
                {
                    var intent = new Intent(this, typeof(SelectCountryActivity));
                    intent.AddFlags(ActivityFlags.ClearTop);
                    intent.PutExtra("CountryId", mSelectedCountryLanguage.CountryId);
                    StartActivityForResult(intent, 0);
                }
                else
                {
                    OnBackPressed();
                }
            };
        }

        /// <summary>
        /// Routes by view id; any id other than the three registered in OnCreate is ignored.
        /// </summary>
        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.loginbtn:
                    LoginClick();
                    break;
                case Resource.Id.registerbtn:
                    SignUpClick();
                    break;
                case Resource.Id.skipLabel:
                    SkipLoginClick();
                    break;
            }


        }


        private void LoginClick()
        {
            Intent loginActivity = new Intent(this, typeof(LoginActivity));
            StartActivity(loginActivity);
        }
        /// <summary>
        /// Only sign-up checks connectivity at this point; LoginActivity runs its own check when
        /// the login is sent.
        /// </summary>
        private void SignUpClick()
        {
            if (NorritorApplication.IsInternetAvaialble() == true)
            {
                Intent signupActivity = new Intent(this, typeof(SignUpActivity));
                StartActivity(signupActivity);
            }
            else
            {
                ShowAlertDailog(TranslationService.Instance.GetByKey("account.login.nointernetconnection"));
            }
        }
        /// <summary>
        /// Skipping login clears the task, so Back from DownloadProductsActivity does not return to
        /// this screen.
        /// </summary>
        private void SkipLoginClick()
        {
            Intent intent = new Intent(this, typeof(DownloadProductsActivity));
            intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
            StartActivity(intent);
        }



        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            try
            {

            }
            catch { }
        }
    }
}
