/*
 * Runs a password-recovery screen with two flows, chosen by the selected country's code. When that
 * code is "NA", the user submits an e-mail and the screen swaps to a temporary-code layout; a
 * second submit sends the code and a new password, then closes the screen. For any other code, the
 * submitted e-mail returns a security question, the same input box then collects the answer, and a
 * successful answer closes the screen. Every service call runs in a background task and comes back
 * to the UI thread through RunOnUiThread to hide progress and update views. The active step is
 * tracked by layout visibility in the "NA" flow and by isEmaiSubmitted in the other flow.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Norritor.PPM.Mobile.Android.Activities;
using Norritor.PPM.Mobile.Android.Account;
using Norritor.PPM.Mobile.Android.Fragments;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;

namespace Norritor.PPM.Mobile.Android.Account
{
    /// <summary>
    /// Locked to portrait orientation.
    /// </summary>
    [Activity(Label = "ForgotPasswordActivity",ScreenOrientation = ScreenOrientation.Portrait)]
    public class ForgotPasswordActivity : BaseActivity, IClickCallback
    {
        private TextView mSecurityQuestionTextView;
        private TextView mUserIdTextView;
        private TextView mEmailIdTextView;
        private TextView mEnterEmail;
        private Button submitButton;
        private EditText mForgotPwdEmail;
        /// <summary>
        /// Step flag for countries other than "NA": false while the e-mail is being asked for, true
        /// once a security question is shown. Only SendUserEmail sets it.
        /// </summary>
        private bool isEmaiSubmitted = false;
        /// <summary>
        /// Inputs of the "NA" temporary-code step; OnBackPressed clears all three when leaving that
        /// step.
        /// </summary>
        private EditText temporaryCodeEt, newPasswordEt, confirmPasswordEt;
        /// <summary>
        /// Error labels for the three inputs above; GetVisibilityStatus sets their visibility
        /// during ValidateTemporaryCode.
        /// </summary>
        private TextView temporaryCodeError, newPasswordError, confirmPasswordError;

        private Shared.Service.TranslationService service = Shared.Service.TranslationService.Instance;
        /// <summary>
        /// Overwritten by every GetVisibilityStatus call, so it holds only the outcome of the most
        /// recent call. ValidateTemporaryCode reads it before sending.
        /// </summary>
        private bool validData = true;
        /// <summary>
        /// E-mail sent as the user name in the password update: the typed text in the "NA" flow, or
        /// the address returned by the service otherwise.
        /// </summary>
        private string userEmailID;
        /// <summary>
        /// In the "NA" flow one of these is shown at a time: the e-mail step or the temporary-code
        /// step. The submit handler and OnBackPressed switch between them.
        /// </summary>
        View EmailAddressLayout, TemporaryCodeLayout;
        /// <summary>
        /// Assigned in SetDataToViews and read on every submit and in SetSpannableString, so it
        /// must be set before any of those run.
        /// </summary>
        private UserPreference mSelectedCountryLanguage;
        /// <summary>
        /// Filled by SendUserEmail and reused by SendSecurityQuestionAnswer, which writes the
        /// answer into it and sends it back.
        /// </summary>
        private ForgotPasswordResponse forgotPasswordResponse;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_forgot_password);

            // Views must be looked up before SetDataToViews writes translated texts into them.
            InItViews();
            SetDataToViews();
        }



        private void InItViews()
        {
            mSecurityQuestionTextView = FindViewById<TextView>(Resource.Id.securityQuestionTextView);
            mUserIdTextView = FindViewById<TextView>(Resource.Id.userIdTextView);
            mEmailIdTextView = FindViewById<TextView>(Resource.Id.emailIdTextView);
            mEnterEmail = FindViewById<TextView>(Resource.Id.enterEmail);
            submitButton = FindViewById<Button>(Resource.Id.submitBtn);
            mForgotPwdEmail = FindViewById<EditText>(Resource.Id.forgotPwdEmail);
            temporaryCodeEt = FindViewById<EditText>(Resource.Id.temporaryCodeET);
            newPasswordEt = FindViewById<EditText>(Resource.Id.newPasswordET);
            confirmPasswordEt = FindViewById<EditText>(Resource.Id.confirmPasswordET);

            EmailAddressLayout = FindViewById<LinearLayout>(Resource.Id.EmailAdressLayout);
            TemporaryCodeLayout = FindViewById<LinearLayout>(Resource.Id.TemporaryCodeLayout);


            temporaryCodeError = FindViewById<TextView>(Resource.Id.temporaryCodeError);
            newPasswordError = FindViewById<TextView>(Resource.Id.newPasswordError);
            confirmPasswordError = FindViewById<TextView>(Resource.Id.confirmPasswordError);

            // A single submit handler serves every step; the state fields decide which step runs.
            submitButton.Click += SubmitButtonClick;
            // The back arrow goes through OnBackPressed, so it also steps back from the code
            // layout instead of always closing.
            FindViewById(Resource.Id.backBtn).Click += delegate
               {
                   OnBackPressed();
               };

        }

        private void SetDataToViews()
        {
            // Default texts come first. The "NA" block below overwrites some of them, so it must
            // stay after these lines.
            FindViewById<TextView>(Resource.Id.forgotPassword).Text = service.GetByKey("account.login.forgotpassword");
            FindViewById<TextView>(Resource.Id.descriptionLabel).Text = service.GetByKey("account.forgotpassword.ifyoudonotreceivepassword");
            mEnterEmail.Text = service.GetByKey("account.forgotpassword.enteremail");
            submitButton.Text = service.GetByKey("account.forgotpassword.submit");
            mForgotPwdEmail.Hint = service.GetByKey("account.forgotpassword.emailaddress");

            temporaryCodeEt.Hint = Shared.Service.TranslationService.Instance.GetByKey("account.enterEmailTemporaryCodeHere");
            newPasswordEt.Hint = Shared.Service.TranslationService.Instance.GetByKey("account.changepassword.newpassword.hint");
            confirmPasswordEt.Hint = Shared.Service.TranslationService.Instance.GetByKey("account.changepassword.confirmpassword.hint");

            temporaryCodeError.Text = Shared.Service.TranslationService.Instance.GetByKey("account.pleaseenterTemporaryCode");
            newPasswordError.Text = Shared.Service.TranslationService.Instance.GetByKey("account.changepassword.pleaseenterpassword");
            confirmPasswordError.Text = Shared.Service.TranslationService.Instance.GetByKey("account.changepassword.pleaseenterconfirmpassword");
            mSelectedCountryLanguage = Shared.Service.CountryService.Instance.GetSelectedCountryLanguage();
            if (mSelectedCountryLanguage.CountryCode == "NA")
            {
                mEnterEmail.Text = Shared.Service.TranslationService.Instance.GetByKey("account.forgotpassword.na.enteremail");
                FindViewById<TextView>(Resource.Id.descriptionLabel).Text = Shared.Service.TranslationService.Instance.GetByKey("account.forgotpassword.na.ifyoudonotreceivepassword");
                submitButton.Text = Shared.Service.TranslationService.Instance.GetByKey("videos.nextButton");
            }


        }
        private void SubmitButtonClick(object sender, EventArgs e)
        {
            // The e-mail checks run before the layout test, so they apply in the code step too.
            // They still pass there, because the hidden e-mail box keeps its text.
            if (mSelectedCountryLanguage.CountryCode == "NA")
            {
                if (TextUtils.IsEmpty(mForgotPwdEmail.Text.Trim()))
                {
                    Toast.MakeText(this, service.GetByKey("account.signup.pleaseenteremail"), ToastLength.Short).Show();
                    return;
                }
                else if (!IsValidEmail(mForgotPwdEmail.Text.Trim()))
                {
                    Toast.MakeText(this, service.GetByKey("account.signup.pleaseentervalidemail"), ToastLength.Short).Show();
                    return;
                }
                // E-mail step: the request runs in a background task, and on success the screen
                // moves to the code step.
                if (EmailAddressLayout.Visibility == ViewStates.Visible)
                {
                    HideKeyboard();
                    ShowProgress();

                    Task.Factory.StartNew(() =>
                    {

                        APIResponse status;
                        try
                        {
                            status = AccountService.Instance.ForgotPasswordForNA(mForgotPwdEmail.Text);
                        }
                        catch (Exception)
                        {
                            // Any exception ends the task with a problem alert; the return skips
                            // the result handling below.
                            RunOnUiThread(() =>
                            {
                                HideProgress();
                                ShowAlertDailog(Shared.Service.TranslationService.Instance.GetByKey("alert.problemInSendingEmail"));
                            });
                            return;
                        }
                        RunOnUiThread(() =>
                        {
                            HideProgress();
                            // A null response, or one with IsSuccess false, keeps the e-mail step
                            // and shows the response's message.
                            if (status != null && status.IsSuccess)
                            {
                                // Keeps the typed e-mail for the later password update.
                                // SetSpannableString gets an empty question in this flow.
                                userEmailID = mForgotPwdEmail.Text;
                                submitButton.Text = service.GetByKey("account.changepassword.updatepassword.text");
                                EmailAddressLayout.Visibility = ViewStates.Gone;
                                TemporaryCodeLayout.Visibility = ViewStates.Visible;
                                SetSpannableString(mForgotPwdEmail.Text, "");
                            }
                            else
                            {
                                ShowAlertDailog(status?.Message, delegate
                                {

                                });
                            }
                        });

                    });
                }
                else
                {
                    // Code step: the layout is already switched, so this submit validates and
                    // sends the new password.
                    ValidateTemporaryCode();


                }
            }
            else
            {
                // Other countries: the first submit looks up the e-mail, later submits send the
                // security answer.
                if (isEmaiSubmitted)
                    ValidateSecureChoiceAnswer();
                else
                    ValidateEmail();
            }

        }


        private void ValidateEmail()
        {
            // An empty or malformed e-mail stops with a toast before the connectivity check.
            if (TextUtils.IsEmpty(mForgotPwdEmail.Text.Trim()))
            {
                Toast.MakeText(this, service.GetByKey("account.signup.pleaseenteremail"), ToastLength.Short).Show();
                return;
            }
            else if (!IsValidEmail(mForgotPwdEmail.Text.Trim()))
            {
                Toast.MakeText(this, service.GetByKey("account.signup.pleaseentervalidemail"), ToastLength.Short).Show();
                return;
            }

            if (!NorritorApplication.IsInternetAvaialble())
            {
                Toast.MakeText(this, service.GetByKey("account.login.nointernetconnection"), ToastLength.Short).Show();
            }
            else
            {
                ShowProgress();
                HideKeyboard();
                // The lookup runs off the UI thread; SendUserEmail hides progress when it
                // finishes.
                Task.Factory.StartNew(SendUserEmail);
            }


        }

        private void ValidateTemporaryCode()
        {


            // Each of these three calls shows or hides an error and also overwrites validData.
            temporaryCodeError.Visibility = GetVisibilityStatus(TextUtils.IsEmpty(temporaryCodeEt.Text));
            newPasswordError.Visibility = GetVisibilityStatus(TextUtils.IsEmpty(newPasswordEt.Text));
            confirmPasswordError.Visibility = GetVisibilityStatus(TextUtils.IsEmpty(confirmPasswordEt.Text));
            // The result of CheckCommonNamePassword is kept apart from validData and combined with
            // it before sending.
            bool validPassword = CheckCommonNamePassword(newPasswordError, newPasswordEt.Text, "", "", userEmailID, validData);

            // A code shorter than 6 characters gets the invalid-token text. The empty check below
            // runs later, so for an empty code its text wins: "123" shows invalid-token, "" shows
            // please-enter.
            if (temporaryCodeEt.Text.Length < 6)
            {
                temporaryCodeError.Visibility = GetVisibilityStatus(true);
                temporaryCodeError.Text = Shared.Service.TranslationService.Instance.GetByKey("account.passwordInvalidToken");

            }
            if (TextUtils.IsEmpty(temporaryCodeEt.Text.Trim()))
            {
                temporaryCodeError.Visibility = GetVisibilityStatus(TextUtils.IsEmpty(temporaryCodeEt.Text.Trim()));
                temporaryCodeError.Text = Shared.Service.TranslationService.Instance.GetByKey("account.pleaseenterTemporaryCode");
            }
            // A failed ValidatePassword shows the character-rule text. The empty-password check
            // below comes later and replaces it when the field is blank.
            if (!ValidatePassword(newPasswordEt.Text))
            {
                newPasswordError.Text = Shared.Service.TranslationService.Instance.GetByKey("account.passwordCharacterError");
                newPasswordError.Visibility = GetVisibilityStatus(true);

            }
            if (TextUtils.IsEmpty(newPasswordEt.Text.Trim()))
            {
                newPasswordError.Visibility = GetVisibilityStatus(TextUtils.IsEmpty(newPasswordEt.Text.Trim()));
                newPasswordError.Text = Shared.Service.TranslationService.Instance.GetByKey("account.changepassword.passwordempty");

            }
            // Exact ordinal comparison; a mismatch shows the mismatch text and sets validData
            // false.
            if (!newPasswordEt.Text.Equals(confirmPasswordEt.Text))
            {
                confirmPasswordError.Visibility = GetVisibilityStatus(true);
                confirmPasswordError.Text = Shared.Service.TranslationService.Instance.GetByKey("account.signup.passworddoesnotmatch");
            }

            // Uses a non-short-circuit &; validData here is whatever the latest
            // GetVisibilityStatus call above left it.
            if (validData & validPassword)
            {
                // The request carries the code as Token, the new password, and the remembered
                // e-mail as Username.
                UpdatePassword updatePassword = new UpdatePassword();
                updatePassword.Token = temporaryCodeEt.Text;
                updatePassword.NewPassword = newPasswordEt.Text;
                updatePassword.Username = userEmailID;
                if (!NorritorApplication.IsInternetAvaialble())
                {
                    Toast.MakeText(this, service.GetByKey("account.login.nointernetconnection"), ToastLength.Short).Show();
                }
                else
                {
                    HideKeyboard();
                    ShowProgress();
                    Task.Factory.StartNew(() =>
                    {


                        // On success, the confirmation alert's callback finishes the activity.
                        // Otherwise the response message is shown and the user stays on the code
                        // step.
                        APIResponse response = AccountService.Instance.ChangePasswordForNA(updatePassword);
                        RunOnUiThread(() =>
                        {
                            HideProgress();
                            if (response != null && response.IsSuccess)
                            {
                                ShowAlertDailog(Shared.Service.TranslationService.Instance.GetByKey("account.forgotpassword.na.passwordchanged"), delegate
                                   {
                                       Finish();
                                   });
                            }
                            else
                            {
                                ShowAlertDailog(response?.Message, delegate
                                                                {

                                                                });
                            }

                        });

                    });
                }
            }



        }
        private void SendUserEmail()
        {
            try
            {
                // Looks up the account by the typed e-mail and the country code. Any exception
                // shows the problem alert and ends the task.
                forgotPasswordResponse = AccountService.Instance.ValidateEmail(mForgotPwdEmail.Text, mSelectedCountryLanguage.CountryCode);
            }
            catch (Exception)
            {
                RunOnUiThread(() =>
                {
                    HideProgress();
                    ShowAlertDailog(Shared.Service.TranslationService.Instance.GetByKey("alert.problemInSendingEmail"));
                });
                return;
            }

            RunOnUiThread(() =>
            {
                HideProgress();
                // A null question or response means the e-mail was not found, and the screen stays on e-mail
                // entry.
                if (forgotPasswordResponse?.SecurityQuestion != null)
                {
                    // Reuses the single input box for the answer: it hides the e-mail prompt,
                    // clears the text, swaps the hint and sets the step flag.
                    mEnterEmail.Visibility = ViewStates.Gone;
                    mUserIdTextView.Visibility = ViewStates.Visible;
                    mSecurityQuestionTextView.Visibility = ViewStates.Visible;
                    mForgotPwdEmail.Text = "";
                    mForgotPwdEmail.Hint = service.GetByKey("account.signup.securityquestionanswer");
                    isEmaiSubmitted = true;
                    // Stores the address returned by the service, not the typed text.
                    userEmailID = forgotPasswordResponse.EmailAddress;
                    SetSpannableString(forgotPasswordResponse.EmailAddress, forgotPasswordResponse.SecurityQuestion);

                }
                else
                {
                    Toast.MakeText(this, Shared.Service.TranslationService.Instance.GetByKey("alert.emailDoesNotExist"), ToastLength.Short).Show();
                }
            });
        }

        private ViewStates GetVisibilityStatus(bool state)
        {
            // true means the field is in error: returns Visible and clears validData. false
            // returns Gone and sets validData to true.
            if (state)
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

        public override void OnBackPressed()
        {
            // In the "NA" code step, back returns to the e-mail step and clears the three
            // code-step inputs while keeping the e-mail. In every other case the activity handles
            // back normally.
            if (TemporaryCodeLayout.Visibility == ViewStates.Visible)
            {
                TemporaryCodeLayout.Visibility = ViewStates.Gone;
                EmailAddressLayout.Visibility = ViewStates.Visible;
                temporaryCodeEt.Text = "";
                newPasswordEt.Text = "";
                confirmPasswordEt.Text = "";
            }
            else
                base.OnBackPressed();
        }

        private void ValidateSecureChoiceAnswer()
        {
            // The answer is read from the same box that held the e-mail.
            if (TextUtils.IsEmpty(mForgotPwdEmail.Text.Trim()))
            {
                Toast.MakeText(this, service.GetByKey("account.signup.pleaseentersecurityquestionanswer"), ToastLength.Short).Show();
                return;
            }

            ShowProgress();
            HideKeyboard();
            Task.Factory.StartNew(SendSecurityQuestionAnswer);
        }

        private void SendSecurityQuestionAnswer()
        {
            // forgotPasswordResponse is non-null here, because isEmaiSubmitted, which routes
            // submits to this method, is only set after it carried a security question.
            forgotPasswordResponse.Answer = mForgotPwdEmail.Text;
            try
            {
                APIResponse response = AccountService.Instance.ValidateUserAnswer(forgotPasswordResponse);
                RunOnUiThread(() =>
                {
                    HideProgress();
                    // Success shows a toast and closes the screen; failure shows a toast and
                    // leaves the answer box for another try.
                    if (response.IsSuccess)
                    {
                        Toast.MakeText(this, Shared.Service.TranslationService.Instance.GetByKey("alert.passwordSent"), ToastLength.Short).Show();
                        Finish();
                    }
                    else
                    {
                        Toast.MakeText(this, Shared.Service.TranslationService.Instance.GetByKey("alert.securityAnswerFailure"), ToastLength.Short).Show();
                    }
                });
            }
            catch (Exception)
            {
                RunOnUiThread(() =>
                {
                    HideProgress();
                    ShowAlertDailog(Shared.Service.TranslationService.Instance.GetByKey("alert.problemInSendingEmail"));
                });
            }

        }

        private void SetSpannableString(string email, string securityQuestion)
        {
            // The label and the question are joined by a space, and only the first 12 characters
            // get the bold font.
            SpannableString s1 = new SpannableString(service.GetByKey("account.forgotpassword.securityQuestion") + " " + securityQuestion);
            s1.SetSpan(new CustomTypefaceSpan(Typeface.CreateFromAsset(Assets, "Fonts/NunitoSansBold.ttf")), 0, 12, SpanTypes.ExclusiveExclusive);
            mSecurityQuestionTextView.TextFormatted = s1;
            // For "NA" the user-id line goes to mEmailIdTextView with its first 8 characters bold;
            // otherwise it goes to mUserIdTextView with the first 7 bold.
            if (mSelectedCountryLanguage.CountryCode == "NA")
            {
                SpannableString email1 = new SpannableString(Shared.Service.TranslationService.Instance.GetByKey("account.forgotpassword.userid") + " " + email);
                email1.SetSpan(new CustomTypefaceSpan(Typeface.CreateFromAsset(Assets, "Fonts/NunitoSansBold.ttf")),
                0, 8, SpanTypes.ExclusiveExclusive);
                mEmailIdTextView.TextFormatted = email1;
            }
            else
            {
                SpannableString email1 = new SpannableString(service.GetByKey("account.forgotpassword.userid") + " " + email);
                email1.SetSpan(new CustomTypefaceSpan(Typeface.CreateFromAsset(Assets, "Fonts/NunitoSansBold.ttf")),
                0, 7, SpanTypes.ExclusiveExclusive);
                mUserIdTextView.TextFormatted = email1;
            }

        }
    }
}
