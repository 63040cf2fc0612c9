/*
 * Builds the account screen for the signed-in user. OnCreate loads the current AppUser once, then
 * wires each menu row to a translated label and a click that opens another activity. Rows the
 * user's country code or email does not qualify for are hidden. The notification switch, account
 * deletion and logout run their service calls on background tasks and post every view change back
 * with RunOnUiThread. The switch's UI handler and its background update share IsAllowNotif and
 * isRevertingSwitch, so the server's answer can reset the toggle without firing the handler again.
 * Deletion and logout end the same way: server-side cleanup runs in the background while local
 * preferences are cleared and MainActivity starts as a fresh task.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using Firebase.Iid;
using Newtonsoft.Json;
using Norritor.PPM.Mobile.Android.Account;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared;
using AppSession = Norritor.PPM.Mobile.Shared.AppSession;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using Android.Runtime;

namespace Norritor.PPM.Mobile.Android.Activities
{
    /// <summary>
    /// Implements IClickCallback so LogoutClick can hand this activity to ShowLogoutAlertDailog;
    /// its OnClick carries out the logout.
    /// </summary>
    [Activity(Label = "AccountActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AccountActivity : BaseActivity, IClickCallback
    {
        /// <summary>
        /// Copied from appUser in OnCreate. The value "NA" opens ChangePasswordActivity and hides
        /// treatment reports and support requests. Any other value, null included, shows those rows
        /// and routes password changes through SecurityQuestionActivity.
        /// </summary>
        private string CountryCode;
        private Switch notificationSwitch;

        /// <summary>
        /// Assigned only in OnCreate and read by every handler and background task in this class,
        /// so changes made elsewhere are not picked up while the activity lives.
        /// </summary>
        private AppUser appUser;
        private UserPreference appUserPreference;
        private global::Android.Views.View accountLayoutView;

        /// <summary>
        /// Name reported to analytics through SetScreenNameAnalytics at the end of OnCreate.
        /// </summary>
        private string ScreenName = "My Profile Screen";
        private AlertDialog.Builder alertDialogBuilder;
        private AlertDialog alertTerms;

        /// <summary>
        /// The order matters here. appUser and CountryCode must be set before SetData reads them,
        /// and accountLayoutView must be found and hidden before SetUserProfileData reveals it.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.account_layout_new);
            InitToolbar();
            SetTitle(TranslationService.Instance.GetByKey("account.navigationTitle"));

            appUser = AccountService.Instance.GetCurrentUser();
            CountryCode = appUser.CountryCode;
            accountLayoutView = FindViewById<global::Android.Views.View>(Resource.Id.account_content_layout);
            // Content stays hidden behind the progress indicator until SetUserProfileData fills in
            // the name and email.
            accountLayoutView.Visibility = ViewStates.Gone;

            SetData();
            SetScreenNameAnalytics(this, ScreenName);
        }

        /// <summary>
        /// Last state the user chose on the switch. The CheckedChange handler writes it on the UI
        /// thread, and UpdateNotificationStatus reads it later on a background task.
        /// </summary>
        private bool IsAllowNotif = false;
        /// <summary>
        /// True only while SetSwitchWithoutEvent changes the switch, so the CheckedChange handler
        /// ignores that programmatic change instead of sending another update.
        /// </summary>
        private bool isRevertingSwitch = false;

        private void SetData()
        {
            // Only the exact value "NA" gives false; the flag decides whether treatment reports
            // and support requests are shown.
            bool isGDPR = CountryCode == "NA" ? false : true;
            notificationSwitch = FindViewById<Switch>(Resource.Id.NotificationSwitch);

            SetUserProfileData();
            SetPersonalInfo();
            SetChangePassword();
            SetupDownloads();
            SetDeleteAccount();
            SetupTreatmentReports(isGDPR);
            SetSupportRequest(isGDPR);
            // Terms and privacy policy rows are always shown here, and the separate GDPR row is
            // always hidden.
            SetupTerms(isShowView: true);
            SetupPolicy(isShowView: true);
            SetupGDPR(isShowView: false);
            SetupLogout();
            SetNotifications();
            SetupVersion();
        }

        private void SetNotifications()
        {

            FindViewById<TextView>(Resource.Id.NotificationSwitchText).Text = TranslationService.Instance
                                                                       .GetByKey("account.notifcations.text");
            // The initial state is set before the handler is attached, so loading it sends no
            // update. A null IsNotificationAllow shows as off.
            notificationSwitch.Checked = appUser?.IsNotificationAllow == null ? false : (bool)appUser?.IsNotificationAllow;
            notificationSwitch.CheckedChange += (s, e) =>
            {
                if (isRevertingSwitch)
                {
                    return;
                }
                // Example: the user turns the switch on, so IsAllowNotif becomes true. The device
                // is registered for the user's email and the status update is sent, as two
                // independently started tasks with no ordering between them.
                IsAllowNotif = e.IsChecked;
                if (e.IsChecked)
                {
                    new Task(RegisterDeviceNotif).Start();

                }
                new Task(UpdateNotificationStatus).Start();
            };
        }

        private void RegisterDeviceNotif()
        {
            RegisterDevice(appUser.EmailAddress);
        }

        /// <summary>
        /// Sends the chosen state for appUser.Id and reconciles the switch with the result. On
        /// success, a non-null IsNotificationAllow in the response keeps the user's choice, while
        /// null flips the switch back. On failure the switch is flipped back and a toast is shown.
        /// Example: the user turns it off, the call fails, so the switch returns to on.
        /// </summary>
        private void UpdateNotificationStatus()
        {
            NotificationAllow notificationAllow = new NotificationAllow();
            notificationAllow.AppUserId = appUser.Id;
            notificationAllow.IsAllow = IsAllowNotif;
            var userLoginResponse = AccountService.Instance.UpdateIsNotificationAllow(notificationAllow);
            if (userLoginResponse.IsSuccess)
            {
                bool isChecked = userLoginResponse.IsNotificationAllow == null ? !IsAllowNotif : IsAllowNotif;
                // The switch is a view, so the change is posted to the UI thread, and
                // SetSwitchWithoutEvent keeps it from re-entering the CheckedChange handler.
                RunOnUiThread(() => SetSwitchWithoutEvent(isChecked));
            }
            else
            {
                bool isChecked = !IsAllowNotif;
                RunOnUiThread(() => SetSwitchWithoutEvent(isChecked));
                RunOnUiThread(() => Toast.MakeText(this, TranslationService.Instance.GetByKey("account.isnotificationallw.isnotificationAllow"), ToastLength.Long).Show());
            }
        }

        /// <summary>
        /// Setting Checked raises CheckedChange synchronously, so the flag is raised before the
        /// change and cleared after it. Without it, each correction would start another update and
        /// the two could keep triggering each other.
        /// </summary>
        private void SetSwitchWithoutEvent(bool isChecked)
        {
            isRevertingSwitch = true;
            notificationSwitch.Checked = isChecked;
            isRevertingSwitch = false;
        }

        private void SetUserProfileData()
        {
            // The task does no work of its own and only posts back to the UI thread. The name and
            // email therefore appear on a later pass of the message loop, not inside OnCreate.
            RunOnUiThread(ShowProgress);
            new Task(() =>
            {
                RunOnUiThread(() =>
                {
                    HideProgress();
                    accountLayoutView.Visibility = ViewStates.Visible;
                    // Null names concatenate as empty text, so a user with only a first name shows
                    // that name followed by a space.
                    FindViewById<TextView>(Resource.Id.user_acount_name).Text = appUser.FirstName + " " + appUser.LastName;
                    FindViewById<TextView>(Resource.Id.user_acount_email).Text = appUser.EmailAddress;
                });
            }).Start();
        }

        private void SetPersonalInfo()
        {
            FindViewById<global::Android.Views.View>(Resource.Id.myPersonalInformationlayout).Click += PersonalInfoClick;
            TextView myPersonalInformationText = FindViewById<TextView>(Resource.Id.myPersonalinforationText);
            myPersonalInformationText.Text = TranslationService.Instance.GetByKey("account.personalInformation.text");
        }

        private void PersonalInfoClick(object objext, EventArgs eventArgs)
        {
            Intent intent = new Intent(this, typeof(PersonalInfoActivity));
            // The email travels as the "email_address" extra; PersonalInfoActivity receives
            // nothing else from here.
            intent.PutExtra("email_address", appUser.EmailAddress);
            StartActivity(intent);
        }

        private void SetChangePassword()
        {
            FindViewById<global::Android.Views.View>(Resource.Id.change_password_layout).Click += SetChangePasswordClick;
            TextView changePasswordsText = FindViewById<TextView>(Resource.Id.change_password_text);
            changePasswordsText.Text = TranslationService.Instance.GetByKey("account.changePassword.text");
        }

        private void SetChangePasswordClick(object objext, EventArgs eventArgs)
        {
            // Same "NA" test as SetData: that value opens ChangePasswordActivity directly, and any
            // other value goes to SecurityQuestionActivity first.
            if (CountryCode == "NA")
            {
                Intent intent = new Intent(this, typeof(ChangePasswordActivity));
                StartActivity(intent);
            }
            else
            {
                Intent accountLogoutIntent = new Intent(this, typeof(SecurityQuestionActivity));
                StartActivity(accountLogoutIntent);
            }
        }

        private void SetDeleteAccount()
        {
            FindViewById<global::Android.Views.View>(Resource.Id.delete_account_section).Click += SetDeleteAccountClick;
            var Label_Account_delete = FindViewById<TextView>(Resource.Id.DeleteAccountText);
            var deleteAccountLayout = FindViewById<CardView>(Resource.Id.delete_account_section);
            // Emails containing this substring get no delete row. The click handler is still
            // attached, but a view with Gone visibility receives no taps.
            if (appUser.EmailAddress.Contains("@company.example"))
            {
                deleteAccountLayout.Visibility = ViewStates.Gone;
            }
            Label_Account_delete.Text = TranslationService.Instance.GetByKey("account.deleteAccount");
        }
        /// <summary>
        /// Confirms, then deletes the account on a background task. On success, a second dialog
        /// reports it, and its OK button performs the same cleanup and restart as OnClick. On
        /// failure, the message returned by the service is shown. The Cancel button only closes the
        /// dialog.
        /// </summary>
        private void SetDeleteAccountClick(object sender, EventArgs e)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            AlertDialog alertDaliog = builder.Create();
            alertDaliog.SetMessage(TranslationService.Instance.GetByKey("pestmanagers.message.delete"));
            alertDaliog.SetButton(TranslationService.Instance.GetByKey("alert.ok"), (c, ev) =>
            {
                new Task(() =>
                {
                    // DeleteAppUser blocks, so it runs off the UI thread. The progress indicator
                    // is hidden once the call returns.
                    RunOnUiThread(ShowProgress);
                    var response = AccountService.Instance.DeleteAppUser(appUser.EmailAddress);
                    if (response.IsSuccess)
                    {
                        RunOnUiThread(() =>
                        {
                            HideProgress();
                            AlertDialog.Builder secondBuilder = new AlertDialog.Builder(this);
                            AlertDialog secondDaliog = secondBuilder.Create();
                            secondDaliog.SetMessage(TranslationService.Instance.GetByKey("pestmanagers.delete_success"));
                            secondDaliog.SetButton(TranslationService.Instance.GetByKey("alert.ok"), (p, s) =>
                            {
                                // Device removal, logout and session reset run in the background,
                                // while the UI thread clears preferences and restarts without
                                // waiting for them.
                                var asTask = new Task(() =>
                                {
                                    AccountService.Instance.DeleteRegisteredDevice(appUser.EmailAddress);
                                    AccountService.Instance.LogoutUser(new AndroidPlatformSpecific());
                                    AppSession.Instance.Initialize(new AndroidPlatformSpecific());
                                });
                                asTask.Start();
                                var shareUtils = new SharedUtils(this);
                                shareUtils.ClearPreferences();
                                Intent OpenMainActivity = new Intent(this, typeof(Norritor.PPM.Mobile.Android.Account.MainActivity));
                                // ClearTask with NewTask drops this activity and the rest of the
                                // back stack, so Back cannot return to screens of the deleted
                                // account.
                                OpenMainActivity.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                                StartActivity(OpenMainActivity);
                            });
                            secondDaliog.Show();
                        });
                    }
                    else
                    {
                        RunOnUiThread(() =>
                        {
                            HideProgress();
                            ShowAlertDailog(response.Message);
                        });
                    }

                }).Start();

            });
            alertDaliog.SetButton2(TranslationService.Instance.GetByKey("alert.cancel"), (c, ev) =>
            {
            });
            alertDaliog.Show();
        }
        private void SetupDownloads()
        {
            FindViewById<global::Android.Views.View>(Resource.Id.myDownloadsLayout).Click += MyDownloadsClick;
            TextView downloadText = FindViewById<TextView>(Resource.Id.myDownloadsText);
            downloadText.Text = TranslationService.Instance.GetByKey("account.mydownloads.text");
        }

        private void MyDownloadsClick(object objext, EventArgs eventArgs)
        {
            Intent intent = new Intent(this, typeof(UserDownloadsActivity));
            StartActivity(intent);
        }

        /// <summary>
        /// Same pattern as SetSupportRequest, SetupGDPR, SetupTerms and SetupPolicy. A shown row
        /// gets its click handler and translated label; a hidden row is set to Gone and never gets
        /// a handler.
        /// </summary>
        private void SetupTreatmentReports(bool isShowView)
        {
            var layoutTreatmentReports = FindViewById<global::Android.Views.View>(Resource.Id.treatmentReports_layout);
            if (isShowView)
            {
                layoutTreatmentReports.Click += ReportsClick;
                TextView treatmentReportsText = FindViewById<TextView>(Resource.Id.treatmentReports_text);
                treatmentReportsText.Text = TranslationService.Instance.GetByKey("account.treatmentreports.text");
            }
            else
            {
                layoutTreatmentReports.Visibility = ViewStates.Gone;
            }
        }

        private void ReportsClick(object objext, EventArgs eventArgs)
        {
            Intent intent = new Intent(this, typeof(TreatmentReportsListActivity));
            StartActivity(intent);
        }

        private void SetSupportRequest(bool isShowView)
        {
            var layoutSuppotRequest = FindViewById<global::Android.Views.View>(Resource.Id.SupportResponsesLayout);
            if (isShowView)
            {
                layoutSuppotRequest.Click += SetSupportResponsesClick;
                TextView supportText = FindViewById<TextView>(Resource.Id.SupportResponsesText);
                supportText.Text = TranslationService.Instance.GetByKey("account.supportRequest.text");
            }
            else
            {
                layoutSuppotRequest.Visibility = ViewStates.Gone;
            }
        }

        private void SetSupportResponsesClick(object objext, EventArgs eventArgs)
        {
            Intent intent = new Intent(this, typeof(SupportRequestActivity));
            // The result of SyncDeleteSupportRequest is stored but not awaited or used here, so
            // SupportRequestActivity starts as soon as the call returns.
            var asTask = SupportService.Instance.SyncDeleteSupportRequest();
            StartActivity(intent);
        }
        private void SetupGDPR(bool isShowView = false)
        {

            var gdprSection = FindViewById<global::Android.Views.View>(Resource.Id.SectionGPDR);
            if (isShowView)
            {
                gdprSection.Click += GdprClick;
                TextView gdprText = FindViewById<TextView>(Resource.Id.GPDR_Text);
                gdprText.Text = TranslationService.Instance.GetByKey("gdpr.privacypolicy.menu");
            }
            else
            {
                gdprSection.Visibility = ViewStates.Gone;
            }
        }
        private void GdprClick(object sender, EventArgs e)
        {
            Intent termsAndPrivacyIntent = new Intent(this, typeof(TermsAndPrivacyActivity));
            // TermsAndPrivacyActivity is shared by the GDPR, terms and policy rows. The boolean
            // extra key (fromAccount, isTermsOnDemand or isPrivacyOnDemand) is all that tells it
            // which entry point was used.
            termsAndPrivacyIntent.PutExtra("fromAccount", true);
            StartActivity(termsAndPrivacyIntent);
        }

        private void SetupTerms(bool isShowView)
        {
            var termsLayout = FindViewById<global::Android.Views.View>(Resource.Id.TermsOfUseSection);


            if (isShowView)
            {
                termsLayout.Click += TermsClick;
                TextView Text = FindViewById<TextView>(Resource.Id.TermsOfUse_Text);
                Text.Text = TranslationService.Instance.GetByKey("account.termsofuse.text");
            }
            else
            {
                termsLayout.Visibility = ViewStates.Gone;
            }
        }



        private void TermsClick(object sender, EventArgs e)
        {
            Intent termsAndPrivacyIntent = new Intent(this, typeof(TermsAndPrivacyActivity));
            termsAndPrivacyIntent.PutExtra("isTermsOnDemand", true);
            StartActivity(termsAndPrivacyIntent);
        }

        private void SetupPolicy(bool isShowView)
        {
            var policyLayout = FindViewById<global::Android.Views.View>(Resource.Id.PrivacyPolicySection);
            if (isShowView)
            {
                policyLayout.Click += PolicyClick;
                TextView Text = FindViewById<TextView>(Resource.Id.PrivacyPolicy_Text);
                Text.Text = TranslationService.Instance.GetByKey("account.privacypolicy.text");
            }
            else
            {
                policyLayout.Visibility = ViewStates.Gone;
            }
        }

        private void PolicyClick(object sender, EventArgs e)
        {
            Intent termsAndPrivacyIntent = new Intent(this, typeof(TermsAndPrivacyActivity));
            termsAndPrivacyIntent.PutExtra("isPrivacyOnDemand", true);
            StartActivity(termsAndPrivacyIntent);
        }

        private void SetupLogout()
        {
            TextView logoutText = FindViewById<TextView>(Resource.Id.logoutText);
            logoutText.Text = TranslationService.Instance.GetByKey("account.logout.text");
            // The click is attached to the label itself rather than to a surrounding layout,
            // unlike the other rows.
            logoutText.Click += LogoutClick;

        }

        /// <summary>
        /// The logout dialog is offered only once IsOfflineDataSynced reports true; otherwise the
        /// user gets an alert asking to sync offline data first.
        /// </summary>
        private void LogoutClick(object objext, EventArgs eventArgs)
        {
            if (AccountService.Instance.IsOfflineDataSynced())
            {
                ShowLogoutAlertDailog(TranslationService.Instance.GetByKey("alert.logoutAlert"), this);
            }
            else
            {
                ShowAlertDailog(TranslationService.Instance.GetByKey("alert.syncOfflineData"));
            }
        }

        /// <summary>
        /// Logs the user out. It cancels this app's notifications and deletes the Firebase instance
        /// ID on a background task, because that call blocks. It then runs the same device
        /// deletion, logout and session reset as the delete-account path in the background, while
        /// preferences are cleared and MainActivity is started as a new task.
        /// </summary>
        public void OnClick()
        {
            NotificationManager notificationManager = NotificationManager.FromContext(this);
            notificationManager.CancelAll();

            try
            {
                new Task(() =>
                {
                    FirebaseInstanceId.Instance.DeleteInstanceId();
                }).Start();
            }
            catch (Exception ex)
            {
                global::Android.Util.Log.Debug("FirebaseDeleteInstanceId", "Firebase DeleteInstanceId e: " + ex);
            }

            var backgroundTask = new Task(() =>
            {
                AccountService.Instance.DeleteRegisteredDevice(appUser.EmailAddress);
                AccountService.Instance.LogoutUser(new AndroidPlatformSpecific());
                AppSession.Instance.Initialize(new AndroidPlatformSpecific());
            });
            backgroundTask.Start();
            var shareUtils = new SharedUtils(this);
            shareUtils.ClearPreferences();
            Intent OpenMainActivity = new Intent(this, typeof(Norritor.PPM.Mobile.Android.Account.MainActivity));
            OpenMainActivity.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
            StartActivity(OpenMainActivity);
        }

        private void SetupVersion()
        {
            // GetPackageInfo with flags 0 returns the basic package information, which includes
            // VersionName; the label shows it prefixed with "V ".
            string versionName = global::Android.App.Application.Context.ApplicationContext.PackageManager.GetPackageInfo(global::Android.App.Application.Context.ApplicationContext.PackageName, 0).VersionName;
            FindViewById<TextView>(Resource.Id.app_version).Text = "V " + versionName;
        }

    }
}
