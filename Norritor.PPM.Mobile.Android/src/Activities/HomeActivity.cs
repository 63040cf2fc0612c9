/*
 * Drives the home menu: it lays out feature tiles, opens the matching screens, and runs start-up
 * work such as the distributor address refresh, data sync, analytics and crash-reporting
 * identifiers, the Play Services check and the notification channel. Each resume registers a
 * broadcast receiver for the incoming-message action and, when online, checks on a background task
 * whether the signed-in user still exists. A missing user leads to DeleteAccount; an existing one
 * leads to TermsCheck, which shows a non-cancelable terms dialog until the user agrees. Service
 * calls run on Task threads and every view change is marshalled back through RunOnUiThread. The
 * receiver registered in OnResume must be unregistered in OnPause.
 */
using System;
using Android.OS;
using Android.App;
using Android.Widget;
using Android.Views;
using Android.Content;
using AndroidX.RecyclerView.Widget;
using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Android.Utilities;
using AndroidX.Fragment.App;
using Norritor.PPM.Mobile.Shared.Service;
using Norritor.PPM.Mobile.Shared.Models;
using System.Threading.Tasks;
using Norritor.PPM.Mobile.Shared;
using AppSession = Norritor.PPM.Mobile.Shared.AppSession;
using Norritor.PPM.Mobile.Android.Fragments;
using Android.Gms.Common;
using Android.Util;
using Firebase.Analytics;
using Android.Graphics;
using static Norritor.PPM.Mobile.Android.Utilities.AppConstants;
using Xamarin.Essentials;
using Firebase.Crashlytics;
using Firebase.Messaging;
using static Norritor.PPM.Mobile.Android.NorritorApplication;
using Norritor.PPM.Mobile.Android.Services;
using Xamarin.Azure.NotificationHubs.Android;
using Android.Views.InputMethods;
using Android.Content.Res;
using Android.Icu.Util;
using AndroidX.ConstraintLayout.Widget;

namespace Norritor.PPM.Mobile.Android.Activities
{
    [Activity(Label = "HomeActivity", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class HomeActivity : BaseActivity, INotificationCallback
    {
        /// <summary>
        /// Header icons made visible in InitViews and given click handlers in InitListeners.
        /// </summary>
        ImageView mUserAccountIcon;
        ImageView mNotificationBellIcon;
        ImageView mBookmarkIcon;

        /// <summary>
        /// Sent to analytics as the screen name and also as the screen_name parameter of the banner
        /// notification event.
        /// </summary>
        private string ScreenName = "Home Screen";
        Button btn_terms, btn_policy, btn_agree, btn_disagree;
        private TextView tv_AcceptTitle, tv_AcceptTerms;
        /// <summary>
        /// Builders and dialogs are kept as fields so the shared button handler and OnPause can
        /// dismiss the dialog that is currently showing.
        /// </summary>
        AlertDialog.Builder alertDialogBuilder;
        AlertDialog alertTerms;
        AlertDialog.Builder alertDialogBuilder2;
        AlertDialog alertDisagree;

        /// <summary>
        /// Created once in OnCreate, then registered in OnResume and unregistered in OnPause;
        /// Android throws when unregistering a receiver that is not registered, so the two calls
        /// must stay paired.
        /// </summary>
        BroadcastReceiver notificationReceiver;

        private static readonly string TAG = "HomeActivity";
        /// <summary>
        /// Filled in TermsCheck from the integer launchStatus preference.
        /// </summary>
        AppConstants.PreferenceEnum launchEnum;
        /// <summary>
        /// Read once in OnCreate; the resume checks, the delete-account flow and the terms update
        /// all use its Id, LanguageId or EmailAddress.
        /// </summary>
        AppUser appUser;

        /// <summary>
        /// Menu tiles; InitViews hides some of them according to feature flags, and InitListeners
        /// attaches their click handlers.
        /// </summary>
        TextView pestPartners;
        TextView secureChoices;
        TextView support;
        TextView videos;
        TextView labels;
        TextView mixing;
        TextView reports;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_home);

            // InitViews must run before InitListeners because the listeners attach to fields that
            // InitViews assigns.
            InitViews();
            InitListeners();

            ((NorritorApplication)Application).RegisterNetworkChangeListener();

            if (NorritorApplication.IsInternetAvaialble())
            {
                // The distributor address refresh runs on a thread-pool task so OnCreate does not
                // wait for it, and only when the device is online.
                Task task = new Task(() =>
                {
                    int flag = 0;
                    if (flag == 0)
                    {
                        DataService.Instance.UpdateDistributorsAddress();
                        flag++;
                    }
                });
                task.Start();
            }

            // The sync is started whether or not the device is online.
            DataService.Instance.StartDataSyncTask();

            appUser = AccountService.Instance.GetCurrentUser();

            notificationReceiver = new NotificationReceiver(this);
            // The email is stored only when a signed-in user exists.
            if (appUser != null)
                SharedPreferenceUtils.WriteString(ApplicationContext, "email_address", appUser.EmailAddress);
            SharedPreferenceUtils.WriteBoolean(ApplicationContext, "forcelogout", true);
            SetScreenNameAnalytics(this, ScreenName);
            // Analytics and crash-reporting setup is wrapped so that a failure is only logged and
            // the rest of OnCreate still runs.
            try
            {
                // The Android ID serves as the device identifier for both the analytics user
                // property and the crash-reporting user id.
                string identifier = global::Android.Provider.Settings.Secure.GetString(ApplicationContext.ContentResolver, global::Android.Provider.Settings.Secure.AndroidId);
                FirebaseAnalytics.GetInstance(this).SetUserProperty("DeviceId", identifier);
                Firebase.FirebaseApp.InitializeApp(this);
                FirebaseCrashlytics.Instance.SetUserId(identifier);
                FirebaseCrashlytics.Instance.SetCrashlyticsCollectionEnabled(true);

            }
            catch (Exception e)
            {
                Log.Error(TAG, "error:-> " + e);
            }
            // The return value is not used here; the call matters only for the toast it may show.
            IsPlayServicesAvailable();
            CreateNotificationChannel();

            BannerNotification();
        }

        /// <summary>
        /// Logs a banner-notification analytics event once and then clears the flag, so later
        /// creations log nothing until the flag is set to true again.
        /// </summary>
        private void BannerNotification()
        {
            bool isbannerNotification = SharedPreferenceUtils.ReadBoolean(ApplicationContext, "isBannerNotification");
            if(Intent != null && isbannerNotification) {

                Bundle bundle = new Bundle();
                bundle.PutString("screen_name", ScreenName);
                FirebaseAnalytics.GetInstance(this).LogEvent("UserBannerNotification_Android", bundle);
                SharedPreferenceUtils.WriteBoolean(ApplicationContext, "isBannerNotification", false);
            }
        }

        protected override void OnPause()
        {
            base.OnPause();

            // Pairs with RegisterReceiver in OnResume, so broadcasts are received only while this
            // screen is in the foreground.
            UnregisterReceiver(notificationReceiver);
            // OnResume runs TermsCheck again and rebuilds the dialog if the terms are still not
            // accepted, so dismissing it here keeps two copies from stacking.
            if (alertTerms != null)
            {
                alertTerms.Dismiss();
            }
            
        }

        protected override void OnResume()
        {
            base.OnResume();

            IntentFilter notificationFilter = new IntentFilter();
            // Only broadcasts carrying this exact action string reach the receiver.
            notificationFilter.AddAction("com.norritor.ppm_na.fcm.OnMessageReceived");
            RegisterReceiver(notificationReceiver, notificationFilter);

            #region TermsAndPrivacy
            if (NorritorApplication.IsInternetAvaialble())
            {
                // The user lookup is a service call, so it runs off the UI thread. Both outcomes
                // switch back to the UI thread before showing anything: a failed lookup goes to
                // DeleteAccount, a successful one to TermsCheck.
                Task task = new Task(() =>
                {
                    var userExist = AccountService.Instance.CheckIfUserExist(appUser.Id, appUser.LanguageId);
                    if (!userExist.IsSuccess)
                    {
                        DeleteAccount();
                    }
                    else
                    {
                        TermsCheck();
                    }
                });
                task.Start();
                
            }

            else
            {
                // When offline, the user check and the terms check are both skipped and only this
                // alert is shown.
                ShowAlertDailog(TranslationService.Instance.GetByKey("account.login.nointernetconnection"));
            }
           #endregion
         
            // The dynamic menu preference is cleared only when this activity is the root of its
            // task.
            if (IsTaskRoot)
            {
                ClearDynamicMenuPreference();
            }

            // The notification count is fetched on a background task; SetNotificationBellIcon
            // updates the icon on the UI thread itself.
            Task notifCountTask = new Task(SetNotificationBellIcon);
            notifCountTask.Start();
        }

        /// <summary>
        /// Shows a non-cancelable alert whose OK button logs the user out. The device
        /// deregistration, logout and session reset run on a task that is not awaited, while the UI
        /// thread clears the preferences and starts MainActivity with NewTask and ClearTask. Those
        /// flags remove this activity and the rest of the back stack.
        /// </summary>
        private void DeleteAccount()
        {
            RunOnUiThread(() =>
            {
                AlertDialog.Builder alertbuilder = new AlertDialog.Builder(this);
                AlertDialog alert = alertbuilder.Create();
                alert.SetMessage(TranslationService.Instance.GetByKey("pestmanagers.message.alert"));
                alert.SetCancelable(false);


                alert.SetButton(TranslationService.Instance.GetByKey("alert.ok"), (c, ev) =>
                {
                    Task logoutTask = new Task(() =>
                    {
                        AccountService.Instance.DeleteRegisteredDevice(appUser.EmailAddress);
                        AccountService.Instance.LogoutUser(new AndroidPlatformSpecific());
                        AppSession.Instance.Initialize(new AndroidPlatformSpecific());
                    });
                    logoutTask.Start();
                    SharedUtils shared = new SharedUtils(this);
                    shared.ClearPreferences();
                    Intent intent = new Intent(this, typeof(Account.MainActivity));
                    intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                    StartActivity(intent);
                });
                // The alert is skipped when the activity is already finishing, because it cannot
                // be shown on a closing window.
                if (!IsFinishing)
                    alert.Show();
            });
        }

        /// <summary>
        /// Runs on the background task started in OnResume. It records the launch status and then
        /// checks acceptance on a further task. Only an unaccepted state shows the dialog, on the
        /// UI thread, and any exception thrown while building it is swallowed.
        /// </summary>
        private void TermsCheck()
        {
            launchEnum = (AppConstants.PreferenceEnum)SharedPreferenceUtils.ReadInt(ApplicationContext, "launchStatus");
            Task tcTask = new Task(() =>
            {
                bool status = TermsPolicyService.Instance.IsTermsAndPolicyAccepted(appUser.Id);
                if (!status)
                {

                    RunOnUiThread(() =>
                    {
                        try
                        {

                            TermsAndConditions();

                        }
                        catch (Exception)
                        {
                        }
                    });
                }
            });
            tcTask.Start();
        }

        /// <summary>
        /// Builds the terms dialog from the alert_terms layout with translated texts. All four
        /// buttons share Btn_Terms_Acceptance, which tells them apart by view id. The dialog is
        /// non-cancelable, so it closes only through one of those buttons.
        /// </summary>
        private void TermsAndConditions()
        {
            View view = LayoutInflater.Inflate(Resource.Layout.alert_terms, null);
            btn_terms = view.FindViewById<Button>(Resource.Id.btn_terms);
            btn_policy = view.FindViewById<Button>(Resource.Id.btn_policy);
            btn_agree = view.FindViewById<Button>(Resource.Id.btn_agree);
            btn_disagree = view.FindViewById<Button>(Resource.Id.btn_disagree);
            tv_AcceptTitle = view.FindViewById<TextView>(Resource.Id.tv_AcceptTitle);
            tv_AcceptTerms = view.FindViewById<TextView>(Resource.Id.tv_AcceptTerms);

            btn_terms.Text = TranslationService.Instance.GetByKey("account.termsofuse");
            btn_policy.Text = TranslationService.Instance.GetByKey("account.privacypolicy");
            btn_agree.Text = TranslationService.Instance.GetByKey("alert.agree");
            btn_disagree.Text = TranslationService.Instance.GetByKey("alert.disagree");
            tv_AcceptTitle.Text = TranslationService.Instance.GetByKey("alert.acceptTermsTitle");
            tv_AcceptTerms.Text = TranslationService.Instance.GetByKey("alert.acceptTermsMessage");

            btn_terms.Click += Btn_Terms_Acceptance;
            btn_policy.Click += Btn_Terms_Acceptance;
            btn_agree.Click += Btn_Terms_Acceptance;
            btn_disagree.Click += Btn_Terms_Acceptance;

            alertDialogBuilder = new AlertDialog.Builder(this);
            alertDialogBuilder.SetView(view);
            alertDialogBuilder.SetCancelable(false);

            alertTerms = alertDialogBuilder.Create();
            alertTerms.Show();
        }

        /// <summary>
        /// Handles the four terms buttons. Agree needs a connection: it starts the server update
        /// without waiting, stores a UTC timestamp and the Created launch status, and dismisses the
        /// dialog. Offline, it shows a toast and leaves the dialog open. Disagree replaces the
        /// dialog with an information alert. Terms and Policy open TermsAndPrivacyActivity with an
        /// on-demand extra. After Disagree, Terms or Policy the terms stay unaccepted, so the next
        /// OnResume shows the dialog again.
        /// </summary>
        private void Btn_Terms_Acceptance(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            switch (btn.Id)
            {
                case Resource.Id.btn_agree:
                    if (NorritorApplication.IsInternetAvaialble())
                    {
                        Task task = new Task(() => TermsPolicyService.Instance.UpdateUserTCAndPolicy(appUser.Id));
                        task.Start();
                        // The timestamp uses a two-digit day and month, a 12-hour clock and an
                        // AM/PM designator, in UTC.
                        SharedPreferenceUtils.WriteString(ApplicationContext, "1/1/0001 12:00:00 AM", DateTime.UtcNow.ToString("dd/MM/yyyy hh:mm:ss tt"));
                        SharedPreferenceUtils.WriteInt(ApplicationContext, "launchStatus", (int)PreferenceEnum.Created);
                        alertTerms.Dismiss();
                    }
                    else
                    {

                        Toast.MakeText(this, TranslationService.Instance.GetByKey("account.login.nointernetconnection"), ToastLength.Short).Show();
                    }
                    break;
                case Resource.Id.btn_disagree:
                    alertTerms.Dismiss();
                    alertDialogBuilder2 = new AlertDialog.Builder(this);
                    alertDialogBuilder2.SetTitle(TranslationService.Instance.GetByKey("termsandcondition.title"));
                    alertDialogBuilder2.SetMessage(TranslationService.Instance.GetByKey("alert.disagreeMessage"));
                    alertDialogBuilder2.SetNegativeButton(TranslationService.Instance.GetByKey("alert.ok"), (c, ev) =>
                    {
                        alertDisagree.Dismiss();
                    });
                    alertDisagree = alertDialogBuilder2.Create();
                    alertDisagree.SetCancelable(false);
                    alertDisagree.Show();
                    break;
                case Resource.Id.btn_terms:
                    alertTerms.Dismiss();
                    Intent termsActivity = new Intent(this, typeof(Account.TermsAndPrivacyActivity));
                    termsActivity.PutExtra("isTermsOnDemand", true);
                    StartActivity(termsActivity);
                    break;
                case Resource.Id.btn_policy:
                    alertTerms.Dismiss();
                    Intent privacyActivity = new Intent(this, typeof(Account.TermsAndPrivacyActivity));
                    privacyActivity.PutExtra("isPrivacyOnDemand", true);
                    StartActivity(privacyActivity);
                    break;

            }
        }

        private void InitViews()
        {
            mUserAccountIcon = FindViewById<ImageView>(Resource.Id.ic_user_account_icon);
            mUserAccountIcon.Visibility = ViewStates.Visible;

            mBookmarkIcon = FindViewById<ImageView>(Resource.Id.bookmark_icon);
            mBookmarkIcon.Visibility = ViewStates.Visible;

            mNotificationBellIcon = FindViewById<ImageView>(Resource.Id.ic_notifs_bell_icon);
            mNotificationBellIcon.Visibility = ViewStates.Visible;

            // The ConstraintSet is cloned from the inflated layout so that only the edits below
            // change it; ApplyTo writes it back at the end.
            ConstraintLayout layout = FindViewById<ConstraintLayout>(Resource.Id.home_screen_view);
            ConstraintSet set = new ConstraintSet();

            pestPartners = FindViewById<TextView>(Resource.Id.pp_navigation);

            secureChoices = FindViewById<TextView>(Resource.Id.secure_choice_navigation);
            support = FindViewById<TextView>(Resource.Id.support_navigation);
            videos = FindViewById<TextView>(Resource.Id.videos_navigation);

            mixing = FindViewById<TextView>(Resource.Id.mixing_and_app_navigation);
            labels = FindViewById<TextView>(Resource.Id.labels_navigation);

            reports = FindViewById<TextView>(Resource.Id.reports_navigation);

            set.Clone(layout);

            // When both SecureChoice and PestPartner are disabled, those two tiles are hidden,
            // their constraints are cleared, and support and reports are placed between the top of
            // row 3 and the top of row 4 with a margin of 5. In every other case, including when
            // only one of the two is enabled, both tiles stay visible, reports is hidden, and
            // support's end is attached to the parent end (id 0).
            if (!FeatureService.Instance.IsSecureChoiceEnabled() && !FeatureService.Instance.IsPestParnterEnabled())
            {
                pestPartners.Visibility = ViewStates.Gone;
                secureChoices.Visibility = ViewStates.Gone;

                set.Connect(Resource.Id.support_navigation, (int)ConstraintSet.Top, Resource.Id.constraintLayout_row3, (int)ConstraintSet.Top, 5);
                set.Connect(Resource.Id.support_navigation, (int)ConstraintSet.Bottom, Resource.Id.constraintLayout_row4, (int)ConstraintSet.Top, 5);

                set.Connect(Resource.Id.reports_navigation, (int)ConstraintSet.Top, Resource.Id.constraintLayout_row3, (int)ConstraintSet.Top, 5);
                set.Connect(Resource.Id.reports_navigation, (int)ConstraintSet.Bottom, Resource.Id.constraintLayout_row4, (int)ConstraintSet.Top, 5);

                set.Clear(Resource.Id.secure_choice_navigation);
                set.Clear(Resource.Id.pp_navigation);
            } 
            else
            {
                set.Connect(Resource.Id.support_navigation, (int)ConstraintSet.End, 0, (int)ConstraintSet.End, 5);
                reports.Visibility = ViewStates.Gone;
                set.Clear(Resource.Id.reports_navigation);
            }
            set.ApplyTo(layout);
            // Texts are set after the layout change, including on tiles that were just hidden.
            SetDataToViews();
        }
        /// <summary>
        /// Must run off the UI thread because it calls the count service directly. Any count above
        /// zero shows the unread bell; zero or a negative count shows the plain bell.
        /// </summary>
        private void SetNotificationBellIcon()
        {
            int notificationCount = NotificationService.Instance.UserNotificationCount(appUser.Id);
            RunOnUiThread(() =>
            {
                if (notificationCount > 0)
                {
                    mNotificationBellIcon.SetImageResource(Resource.Drawable.ic_notificationbell_unread);
                }
                else
                {
                    mNotificationBellIcon.SetImageResource(Resource.Drawable.ic_notifs_bell);
                }
            });
        }
        /// <summary>
        /// Fills the tile captions from TranslationService. A labels caption longer than 40
        /// characters resets the line spacing of both the labels and videos tiles to an extra of 1
        /// and a multiplier of 1; for example, a 45-character caption affects both tiles, while a
        /// 40-character one leaves them unchanged.
        /// </summary>
        private void SetDataToViews()
        {
            mixing.Text = TranslationService.Instance.GetByKey("mixingCalculator.navigationTitle");

            string labelText = TranslationService.Instance.GetByKey("labels.navigationTitle");

            if(labelText.Length > 40)
            {
                labels.SetLineSpacing(1f, 1f);
                videos.SetLineSpacing(1f, 1f);
            }
            labels.Text = labelText;
            
            videos.Text = TranslationService.Instance.GetByKey("videos.navigationTitle");

            pestPartners.Text = TranslationService.Instance.GetByKey("pestpartner.navigationTitle");

            secureChoices.Text = TranslationService.Instance.GetByKey("securechoice.navigationTitle");
            support.Text = TranslationService.Instance.GetByKey("support.navigationTitle");

            FindViewById<TextView>(Resource.Id.products_navigation).Text = TranslationService.Instance.GetByKey("products.navigationTitle");
            FindViewById<TextView>(Resource.Id.pests_navigation).Text = TranslationService.Instance.GetByKey("pests.navigationTitle");
            FindViewById<TextView>(Resource.Id.reports_navigation).Text = TranslationService.Instance.GetByKey("treatmentReport.navigationTitle");
        }

        private void InitListeners()
        {
            mUserAccountIcon.Click += OnUserIconClick;
            mBookmarkIcon.Click += OnBookmarkIconClick;
            mNotificationBellIcon.Click += OnNotifIconClick;

            FindViewById<LinearLayout>(Resource.Id.products_layout).Click += OnProductClick;
            FindViewById<LinearLayout>(Resource.Id.pests_layout).Click += OnPestClick;
            mixing.Click += OnMixingAndApplicationClick;
            labels.Click += OnLabelsClick;
            videos.Click += OnVideosClick;
            pestPartners.Click += OnPestPartnersClick;
            secureChoices.Click += OnSecureChoiceClick;
            support.Click += OnSupportClick;
            reports.Click += OnReportsClick;
        }
        public void OnProductClick(object objext, EventArgs eventArgs)
        {
            Intent intent = new Intent(this, typeof(ProductListActivity));
            intent.PutExtra("is_default_menu_item", true);
            StartActivity(intent);
        }
        public void OnPestClick(object objext, EventArgs eventArgs)
        {
            Intent intent = new Intent(this, typeof(PestsActivity));
            StartActivity(intent);
        }
        /// <summary>
        /// When IsMixingCalculatorForNA is true, ActivityMixingCalculator opens only if at least
        /// one mixing product exists; otherwise a no-products alert is shown. When it is false,
        /// MixingCalculatorActivity opens without checking products. The product list is fetched in
        /// both cases.
        /// </summary>
        public void OnMixingAndApplicationClick(object objext, EventArgs eventArgs)
        {
            var mixingProducts = MixingApplicationService.Instance.GetMixingApplicationProducts();

            if (Shared.Service.FeatureService.Instance.IsMixingCalculatorForNA())
            {
                
                if (mixingProducts.Count != 0)
                {
                    Intent intent = new Intent(this, typeof(ActivityMixingCalculator));
                    intent.PutExtra("is_default_menu_item", true);
                    intent.PutExtra("isFromHome", true);
                    StartActivity(intent);
                }
                else
                {
                    ShowAlertDailog(TranslationService.Instance.GetByKey("products.noproductsfound"));
                }
            }
            else
            {
                Intent intent = new Intent(this, typeof(MixingCalculatorActivity));
                intent.PutExtra("is_default_menu_item", true);
                intent.PutExtra("isFromHome", true);
                StartActivity(intent);
            }
        }
        /// <summary>
        /// Opens labels only when ProductService.GetAll(false) returns at least one product.
        /// ReorderToFront brings an existing LabelActivity instance forward instead of stacking a
        /// new one.
        /// </summary>
        public void OnLabelsClick(object objext, EventArgs eventArgs)
        {
            if (ProductService.Instance.GetAll(false).Count > 0)
            {
                Intent intent = new Intent(this, typeof(LabelActivity));
                intent.AddFlags(ActivityFlags.ReorderToFront);
                StartActivity(intent);
            }
            else
            {
                ShowAlertDailog(TranslationService.Instance.GetByKey("products.noproductsfound"));
            }
        }
        public void OnVideosClick(object objext, EventArgs eventArgs)
        {
            Intent intent = new Intent(this, typeof(VideosActivity));
            StartActivity(intent);
        }
        private void OnUserIconClick(object objext, EventArgs eventArgs)
        {
            Intent intent = new Intent(this, typeof(AccountActivity));
            StartActivity(intent);
        }
        private void OnBookmarkIconClick(object objext, EventArgs eventArgs)
        {
            Intent intent = new Intent(this, typeof(BookmarksActivity));
            StartActivity(intent);
        }

        private void OnNotifIconClick(object objext, EventArgs eventArgs)
        {
            Intent intent = new Intent(this, typeof(NotificationActivity));
            StartActivity(intent);
        }

        private void OnPestPartnersClick(object objext, EventArgs eventArgs)
        {
            Intent intent = new Intent(this, typeof(PestPartners365Activity));
            StartActivity(intent);
        }

        private void OnSecureChoiceClick(object objext, EventArgs eventArgs)
        {
            Intent intent = new Intent(this, typeof(SecureChoiceSolutionsActivity));
            StartActivity(intent);
        }

        private void OnSupportClick(object objext, EventArgs eventArgs)
        {
            Intent intent = new Intent(this, typeof(SupportActivity));
            intent.PutExtra("is_default_menu_item", true);
            StartActivity(intent);
        }

        public void OnReportsClick(object objext, EventArgs eventArgs)
        {
            Intent intent = new Intent(this, typeof(TreatmentReportActivity));
            StartActivity(intent);
        }

        /// <summary>
        /// Switches to the unread bell whatever value isRecevied has.
        /// </summary>
        public void OnNotificationReceived(bool isRecevied)
        {
            mNotificationBellIcon.SetImageResource(Resource.Drawable.ic_notificationbell_unread);
        }

        /// <summary>
        /// Notification channels exist only from API 26 (Android O), so older devices skip this
        /// step. Creating a channel again with the same id does not add a second channel.
        /// </summary>
        void CreateNotificationChannel()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var channel = new NotificationChannel(
                    AppConstants.Notifications.CHANNEL_ID,
                    "PPM Notifications",
                    NotificationImportance.High)
                { Description = "Firebase Cloud Messages appear in this channel..." };

                var notificationManager = (NotificationManager)GetSystemService(Service.NotificationService);
                notificationManager.CreateNotificationChannel(channel);
            }
        }
        /// <summary>
        /// Returns true only when Play Services reports Success. Otherwise it shows the platform's
        /// error text for errors the user can resolve, or a fixed message for errors they cannot,
        /// and returns false.
        /// </summary>
        public bool IsPlayServicesAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                    Toast.MakeText(this, GoogleApiAvailability.Instance.GetErrorString(resultCode), ToastLength.Long).Show();
                else
                {
                    Toast.MakeText(this, "This device is not supported Play Services", ToastLength.Long).Show();
                }
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
