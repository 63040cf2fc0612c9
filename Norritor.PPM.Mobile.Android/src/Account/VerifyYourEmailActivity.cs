/*
 * Confirms an account email with a temporary code, using the email address and language id taken
 * from the starting intent's extras; LoginActivity supplies them as email_address and languageid.
 * OnCreate finds the views, reads those extras and attaches the handlers. The login button
 * validates the code, sends it with the email to AccountService on a worker task, and shows the
 * outcome in a dialog or an inline error. The resend link asks for a new code for the same email
 * and language. A confirmed success leads back to LoginActivity.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using Norritor.PPM.Mobile.Shared.Service;
using Norritor.PPM.Mobile.Android.Activities;
using Norritor.PPM.Mobile.Shared;
using System.Threading.Tasks;
using Android.Text;
using Norritor.PPM.Mobile.Android.Utilities;

namespace Norritor.PPM.Mobile.Android.Account
{
    [Activity(Label = "VerifyYourEmailActivity", Theme = "@style/SecondaryTheme")]
    public class VerifyYourEmailActivity : BaseActivity,IDownloadProgress
    {
        string emailAddress = "";
        Button btn_login;
        TextView btn_Resend;
        int languageId = 0;
        EditText temporaryCodeEt;
        TextView temporaryCodeError;
        /// <summary>
        /// Written by GetVisibilityStatus on every call, so it reflects only the last check made in
        /// the login handler.
        /// </summary>
        bool validData = true;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.verify_email);
            FindViewById(Resource.Id.back_btn).Click += delegate
            {
                OnBackPressed();
            };
            InitViews();
            SetDataToView();
            // Only attaches the click handlers; it handles no click itself.
            OnClick();
        }

        void InitViews()
        {
            btn_login = FindViewById<Button>(Resource.Id.loginbtn);
            temporaryCodeEt = FindViewById<EditText>(Resource.Id.input);
            temporaryCodeError = FindViewById<TextView>(Resource.Id.temporaryCode_error);
            btn_Resend = FindViewById<TextView>(Resource.Id.resend_btn);
        }

        void SetDataToView()
        {
            FindViewById<TextView>(Resource.Id.verify_email_title).Text = TranslationService.Instance.GetByKey("account.signup.needToVerifyEmail");
            FindViewById<TextView>(Resource.Id.temporaryCode_Msg).Text = TranslationService.Instance.GetByKey("account.signup.sentYouEmail");
            FindViewById<TextView>(Resource.Id.resend_code_msg).Text = TranslationService.Instance.GetByKey("account.noCodeReceived");
            FindViewById<TextView>(Resource.Id.resend_btn).Text = TranslationService.Instance.GetByKey("account.resendCode");
            FindViewById<TextView>(Resource.Id.receive_code_msg).Text = TranslationService.Instance.GetByKey("account.receiveCode");
            temporaryCodeEt.Hint = TranslationService.Instance.GetByKey("account.enterEmailTemporaryCodeHere");
            if (Intent != null)
            {
                emailAddress = Intent.GetStringExtra("email_address");
                // A missing languageid extra leaves 0, and a missing email extra gives null from
                // GetStringExtra.
                languageId = Intent.GetIntExtra("languageid", 0);
            }
        }
        void OnClick()
        {
            btn_login.Click += (s, e) =>
            {
                // The three checks run in order, and the last failing one sets both the message
                // and validData. For example, "abc" passes the empty check (validData true) but
                // fails the length check, so validData becomes false and the invalid-token text
                // shows. Empty input fails both checks and ends on the enter-code text. The length
                // check counts the untrimmed text, while the empty check trims.
                temporaryCodeError.Visibility = GetVisibilityStatus(TextUtils.IsEmpty(temporaryCodeEt.Text.Trim()));
                if (temporaryCodeEt.Text.Length < 6)
                {
                    temporaryCodeError.Visibility = GetVisibilityStatus(true);
                    temporaryCodeError.Text = TranslationService.Instance.GetByKey("account.passwordInvalidToken");
                }
                if (TextUtils.IsEmpty(temporaryCodeEt.Text.Trim()))
                {
                    temporaryCodeError.Visibility = GetVisibilityStatus(true);
                    temporaryCodeError.Text = TranslationService.Instance.GetByKey("account.pleaseenterTemporaryCode");
                }
                // Only input of at least six characters that is not blank reaches the network
                // call.
                if (validData)
                {
                    HideKeyboard();
                    ShowProgress();
                    new System.Threading.Tasks.Task(() =>
                    {
                        // The code is sent as typed, untrimmed.
                        var checkUserEmail = AccountService.Instance.ValidateTokenForNa(emailAddress, temporaryCodeEt.Text);
                        RunOnUiThread(() =>
                        {
                            HideProgress();
                            // A null result shows the sending-problem text inline. A non-null
                            // failure shows its Message in a dialog, and confirming clears the
                            // field so a new code can be typed.
                            if (checkUserEmail != null)
                            {
                                if (checkUserEmail.IsSuccess)
                                {
                                    // Confirming the success dialog opens LoginActivity and
                                    // finishes this screen.
                                    ShowAlertDailog(TranslationService.Instance.GetByKey("account.verifyemail.success"), new OnDialogClickListener(()=> {
                                        Intent intent = new Intent(this, typeof(LoginActivity));
                                        StartActivity(intent);
                                        Finish();
                                    }));
                                }
                                else
                                {
                                    ShowAlertDailog(checkUserEmail?.Message, new OnDialogClickListener(() => {
                                        temporaryCodeEt.Text = string.Empty;
                                    }));
                                }
                            }
                            else
                            {
                                temporaryCodeError.Visibility = ViewStates.Visible;
                                temporaryCodeError.Text = TranslationService.Instance.GetByKey("alert.problemInSendingEmail");
                            }
                        });
                    }).Start();

                }
            };
            // Resend uses the email and language id read from the intent. On success the code
            // field is cleared, and in either case a short toast reports the outcome.
            btn_Resend.Click += (s, e) =>
            {
                RunOnUiThread(() =>
                {
                    ShowProgress();
                });
                // A null resendCode is treated as a failure and shows the error toast.
                Task.Run(() =>
                {
                    var resendCode = AccountService.Instance.resendActivationCodeForNa(emailAddress, languageId);
                    RunOnUiThread(() =>
                    {
                        if (resendCode != null && resendCode.IsSuccess)
                        {
                            HideProgress();
                            Toast toast = Toast.MakeText(this, TranslationService.Instance.GetByKey("account.resendOTPmsg"), ToastLength.Short);
                            toast.Show();
                            temporaryCodeEt.Text = string.Empty;
                        }
                        else
                        {
                            HideProgress();
                            Toast toast = Toast.MakeText(this, TranslationService.Instance.GetByKey("resendActivationCodeErrorMsg"), ToastLength.Short);
                            toast.Show();
                        }
                    });

                });
            };
        }

        async void DownloadDBFile()
        {
            var isDownload = await DataService.Instance.DownLoadContent(this);
            RunOnUiThread(() =>
            {
                if (isDownload)
                {
                    this.HideProgress();
                    Intent intent = new Intent(this, typeof(HomeActivity));
                    intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                    StartActivity(intent);
                    Finish();
                }
            });
        }
        /// <summary>
        /// Maps true to Visible and false to Gone, and records the opposite in validData: a shown
        /// error marks the input as invalid.
        /// </summary>
        private ViewStates GetVisibilityStatus(bool state)
        {
            if (state == true)
            {
                validData = false;
                return ViewStates.Visible;
            }
            else
            {
                validData = true;
                return ViewStates.Gone;
            }
        }
        /// <summary>
        /// The progress and status callbacks do nothing here; only failures produce an alert.
        /// </summary>
        public void OnDownloadProgressChange(decimal val)
        {
        }

        public void OnStatusChanged(string statusMsg)
        {
        }

        public void OnFailure(string errorMsg)
        {
            ShowAlertDailog(errorMsg);
        }
    }
}
