/*
 * Validates the entered email and password, then logs in on a background task and routes the user
 * according to the server response. LoginClick runs its checks in order and shows the first
 * failure in the mWrongLogin label; only when all checks pass does it start SendLoginApi.
 * SendLoginApi builds a UserLogin from the fields and the selected country and language, calls
 * AccountService, and hands the result back to the UI thread. There, status values 4 and 5 are
 * handled before IsSuccess. A successful login either downloads data through DownloadDBFile, which
 * receives status and failures through the IDownloadProgress callbacks, or moves on to the product
 * download screen.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Bumptech.Glide;
using Firebase.Analytics;
using ICSharpCode.SharpZipLib.Zip;
using Norritor.PPM.Mobile.Android.Activities;
using Norritor.PPM.Mobile.Shared;
using AppSession = Norritor.PPM.Mobile.Shared.AppSession;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using Norritor.PPM.Mobile.Android.Utilities;
using static Xamarin.Essentials.Permissions;

namespace Norritor.PPM.Mobile.Android.Account
{
    /// <summary>
    /// Portrait only. Implements IDownloadProgress because DownloadDBFile passes this activity into
    /// DataService.Instance.DownLoadContent.
    /// </summary>
    [Activity(Label = "LoginActivity", Theme = "@style/SecondaryTheme", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class LoginActivity : BaseActivity, IDownloadProgress
    {
        private EditText mEmail;
        private EditText mPassword;
        private Button mLogin;
        private TextView mWrongLogin;
        private TextView mForgotPassword;
        private TextView mBack;
        const int RequestLocationId = 0;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_login);
            mEmail = FindViewById<EditText>(Resource.Id.emailEtext);
            mPassword = FindViewById<EditText>(Resource.Id.passwordEtext);
            mWrongLogin = FindViewById<TextView>(Resource.Id.wronglogin);
            mLogin = FindViewById<Button>(Resource.Id.loginbtn);
            mForgotPassword = FindViewById<TextView>(Resource.Id.forgotpasswordLabel);
            mBack = FindViewById<TextView>(Resource.Id.backBtnLabel);
            mLogin.Click += LoginClick;
            mForgotPassword.Click += ForgotPasswordClick;
            mBack.Click += BackClick;
            // All labels and hints are set from TranslationService keys after the views are found.
            SetDataToViews();
        }

        private void SetDataToViews()
        {
            FindViewById<TextView>(Resource.Id.loginlabel).Text = TranslationService.Instance.GetByKey("account.login");
            mEmail.Hint = TranslationService.Instance.GetByKey("account.login.email");
            mPassword.Hint = TranslationService.Instance.GetByKey("account.login.password");
            mLogin.Text = TranslationService.Instance.GetByKey("account.login");
            mForgotPassword.Text = TranslationService.Instance.GetByKey("account.login.forgotpassword");
            mBack.Text = TranslationService.Instance.GetByKey("account.login.back");
        }

        /// <summary>
        /// The checks run in a fixed order and stop at the first failure: empty email, malformed
        /// email, empty password, then no connectivity. Both fields are trimmed first, so an email
        /// made only of spaces counts as empty. Every failure reuses the single mWrongLogin label
        /// and replaces any earlier message.
        /// </summary>
        private void LoginClick(object sender, System.EventArgs e)
        {

            if (TextUtils.IsEmpty(mEmail.Text.Trim()))
            {
                mWrongLogin.Visibility = ViewStates.Visible;
                mWrongLogin.Text = TranslationService.Instance.GetByKey("account.login.pleaseenteremail");
            }
            else if (!IsValidEmail(mEmail.Text.Trim()))
            {
                mWrongLogin.Visibility = ViewStates.Visible;
                mWrongLogin.Text = TranslationService.Instance.GetByKey("account.login.pleaseentervalidemail");
            }
            else if (TextUtils.IsEmpty(mPassword.Text.Trim()))
            {
                mWrongLogin.Visibility = ViewStates.Visible;
                mWrongLogin.Text = TranslationService.Instance.GetByKey("account.login.pleaseenterpassword");
            }
            else if (!NorritorApplication.IsInternetAvaialble())
            {
                mWrongLogin.Visibility = ViewStates.Visible;
                mWrongLogin.Text = TranslationService.Instance.GetByKey("account.login.nointernetconnection");
            }
            else
            {
                // All checks passed, so the error label is hidden and the progress view covers the
                // wait for the network call.
                mWrongLogin.Visibility = ViewStates.Gone;
                HideKeyboard();
                ShowProgress();
                // AccountService.Instance.Login returns its result synchronously, so the whole
                // login runs on this task to keep the UI thread free.
                new System.Threading.Tasks.Task(SendLoginApi).Start();
            }

        }
        /// <summary>
        /// Runs on a worker thread. It logs an analytics event with the email and initializes
        /// AppSession with the Android platform implementation. It then sends the trimmed
        /// credentials with the country and language ids from CountryService. Every view change
        /// after the call is posted back through RunOnUiThread.
        /// </summary>
        void SendLoginApi()
        {

            Bundle loginBundle = new Bundle();
            loginBundle.PutString("email_address", mEmail.Text.Trim());
            FirebaseAnalytics.GetInstance(this).LogEvent("add_login_info", loginBundle);
            AppSession.Instance.Initialize(new AndroidPlatformSpecific());
            UserLogin userLogin = new UserLogin();
            userLogin.Username = mEmail.Text.Trim();
            userLogin.Password = mPassword.Text.Trim();
            var selectedCountryLang = CountryService.Instance.GetSelectedCountryLanguage();
            userLogin.CountryId = selectedCountryLang.CountryId;
            userLogin.LanguageId = selectedCountryLang.LanguageId;
            var response = AccountService.Instance.Login(userLogin);
            RunOnUiThread(() =>
            {
                HideProgress();
                // Status 4 and 5 are tested before IsSuccess, so they decide the outcome whatever
                // IsSuccess holds. Status 4 shows the server's ErrorCode text in a dialog.
                // Confirming it requests a new activation code, and only if that request succeeds
                // does it open VerifyYourEmailActivity with the email and language id as extras.
                if (response.LoginStatus == 4)
                {
                    ShowAlertDailog(response.ErrorCode, new OnDialogClickListener(() => {
                        ShowProgress();
                        Task.Run(() =>
                        {
                            var resendCode = AccountService.Instance.resendActivationCodeForNa(mEmail.Text.Trim(), userLogin.LanguageId);
                            // If the resend fails or gives no result, the progress is hidden and no
                            // navigation follows.
                            if (resendCode != null && resendCode.IsSuccess)
                            {
                                RunOnUiThread(() =>
                                {
                                    HideProgress();
                                    Intent intent = new Intent(this, typeof(VerifyYourEmailActivity));
                                    intent.PutExtra("email_address", mEmail.Text.Trim());
                                    intent.PutExtra("languageid", userLogin.LanguageId);
                                    StartActivity(intent);
                                });
                            }
                            else
                            {
                                RunOnUiThread(HideProgress);
                            }

                        });

                    }));
                }
                else if (response.LoginStatus == 5)
                {
                    // Status 5 stores the userPasswordNotValid flag before the dialog is shown.
                    // Confirming the dialog opens ChangePasswordActivity without finishing this
                    // screen.
                    SharedPreferenceUtils.WriteBoolean(ApplicationContext, "userPasswordNotValid", true);
                    ShowAlertDailog(TranslationService.Instance.GetByKey("account.passwordDoesNotMeetRequirements"), new OnDialogClickListener(() =>
                    {
                        Intent intent1 = new Intent(this, typeof(ChangePasswordActivity));
                        StartActivity(intent1);
                    }));
                }
                else if (response.IsSuccess)
                {
                   
                    // The device is registered with the trimmed email before either branch runs.
                    RegisterDevice(mEmail.Text.Trim()); 
                    // DownLoadDataAsZipContent picks the path. When it is set, the progress view
                    // stays up while DownloadDBFile fetches the data; otherwise a User_ID entry is
                    // stored and DownloadProductsActivity starts.
                    if (response.DownLoadDataAsZipContent)
                    {
                        ShowProgress();
                        DownloadDBFile();
                    }
                    else
                    {
                        SharedUtils sharedUtils = new SharedUtils(this);
                        sharedUtils.Put("User_ID", true);
                        Intent intent = new Intent(this, typeof(DownloadProductsActivity));
                        // NewTask together with ClearTask empties the back stack, so Back from the
                        // next screen does not return to login.
                        intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                        StartActivity(intent);
                    }
                }
                else
                {
                    // Any other unsuccessful response shows its ErrorCode inline rather than in a
                    // dialog.
                    mWrongLogin.Visibility = ViewStates.Visible;
                    mWrongLogin.Text = response.ErrorCode;
                }
            });

            


        }

        /// <summary>
        /// Awaits the download, then works on the UI thread. A true result marks the language as
        /// selected and replaces the task with HomeActivity. A false result leaves the user on this
        /// screen with a download error alert.
        /// </summary>
        async void DownloadDBFile()
        {
            var isDownload = await DataService.Instance.DownLoadContent(this);
            RunOnUiThread(() =>
            {
                HideProgress();
                if (isDownload)
                {
                    SharedPreferenceUtils.WriteBoolean(ApplicationContext, "isLanguageSelected", true);
                    Intent intent = new Intent(this, typeof(HomeActivity));
                    intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                    StartActivity(intent);
                    Finish();
                }
                else
                {
                    ShowAlertDailog(TranslationService.Instance.GetByKey("alert.downloadingDataErrorAlert"));
                }
            });
        }
        private void RemoveProgressBar()
        {
            HideProgress();
            Intent intent = new Intent(this, typeof(HomeActivity));
            StartActivity(intent);
            this.Finish();
        }
        private void ForgotPasswordClick(object sender, System.EventArgs e)
        {
            Intent forgotActivity = new Intent(this, typeof(ForgotPasswordActivity));
            StartActivity(forgotActivity);
        }

        private void BackClick(object sender, System.EventArgs e)
        {
            Finish();
        }

        /// <summary>
        /// Numeric progress is not shown; only status text and failures reach the UI.
        /// </summary>
        public void OnDownloadProgressChange(decimal val)
        {

        }

        /// <summary>
        /// Posts through RunOnUiThread, so it can be called from a background thread while the
        /// download runs.
        /// </summary>
        public void OnStatusChanged(string statusMsg)
        {
            RunOnUiThread(() =>
            {
                UpdateProgressBarText(statusMsg);
            });
        }

        /// <summary>
        /// Shows the failure message in an alert posted to the UI thread.
        /// </summary>
        public void OnFailure(string errorMsg)
        {
            RunOnUiThread(() =>
            {
                ShowAlertDailog(errorMsg);
            });

        }
    }
}
