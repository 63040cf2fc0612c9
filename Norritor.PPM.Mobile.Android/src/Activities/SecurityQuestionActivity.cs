/*
 * Asks the signed-in user to answer their security question before a password change. OnCreate
 * shows a progress indicator and fetches the question on a background Task; the result is applied
 * on the UI thread, which reveals the question and the submit button. Submitting sends the answer
 * inside the same response object that carried the question, and on success opens
 * ChangePasswordActivity; otherwise a toast reports the failure.
 */
using Android.App;
using Android.OS;
using Android.Text;
using Android.Widget;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using System;
using System.Threading.Tasks;
using Android.Content.PM;
using Android.Views;

namespace Norritor.PPM.Mobile.Android.Activities
{
    [Activity(Label = "SecurityQuestionsActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SecurityQuestionActivity : BaseActivity
    {
        private Button btnSubmit;
        private TextView answerError;
        private EditText answerEt;
        private EditText securityQuestionEt;
        private View securityQuestionLayout;
        private AppUser appUser;
        /// <summary>
        /// Holds the question returned by ValidateEmail and, after submit, the user's answer; the
        /// whole object is sent back for validation.
        /// </summary>
        private ForgotPasswordResponse mForgotPasswordResponse;
        string ScreenName = "Security Question Screen";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.SecurityQuestion);
            InitToolbar();
            SetTitle(TranslationService.Instance.GetByKey("account.changePassword.text"));
            InitViews();
            SetDataToView();
            ShowProgress();
            new Task(GetQuestion).Start();
            SetScreenNameAnalytics(this, ScreenName);
        }

        void InitViews()
        {
            securityQuestionLayout = FindViewById<LinearLayout>(Resource.Id.securityQuestionLayout);
            securityQuestionEt = FindViewById<EditText>(Resource.Id.securityQuestion);
            answerError = FindViewById<TextView>(Resource.Id.answerError);
            answerEt= FindViewById<EditText>(Resource.Id.answer);
            btnSubmit = FindViewById<Button>(Resource.Id.btn_submit);
            btnSubmit.Click += ValidateAndSubmit;
            // Question and submit button stay hidden until GetQuestion has a response, so the
            // submit handler can only run once that response exists.
            securityQuestionLayout.Visibility = ViewStates.Gone;
            btnSubmit.Visibility = ViewStates.Gone;
        }

        void SetDataToView()
        {
            answerEt.Hint =TranslationService.Instance.GetByKey("account.changepassword.typeyouranswer");
            answerError.Text = TranslationService.Instance.GetByKey("account.changepassword.pleaseenteranswer");
            btnSubmit.Text = TranslationService.Instance.GetByKey("account.forgotpassword.submit");
        }

        /// <summary>
        /// Runs off the UI thread: reads the current user and requests the question for their email
        /// and country code. Views are touched only inside RunOnUiThread, since Android allows view
        /// changes only on the UI thread.
        /// </summary>
        void GetQuestion()
        {
			appUser = AccountService.Instance.GetCurrentUser();
			mForgotPasswordResponse = AccountService.Instance.ValidateEmail(appUser.EmailAddress, appUser.CountryCode);
			RunOnUiThread(() =>
			{
				HideProgress();
				// On a null response the layout stays hidden, so no answer can be sent without a
				// question.
				if (mForgotPasswordResponse != null)
				{
					securityQuestionLayout.Visibility = ViewStates.Visible;
					btnSubmit.Visibility = ViewStates.Visible;
					securityQuestionEt.Text = mForgotPasswordResponse.SecurityQuestion;
				}
			});
        }

        /// <summary>
        /// An empty answer only shows the error text; otherwise the error is hidden and the answer
        /// is checked on a background Task, with the outcome handled back on the UI thread.
        /// </summary>
        void ValidateAndSubmit(object objext, EventArgs eventArgs)
        {
            if (TextUtils.IsEmpty(answerEt.Text))
            {
                answerError.Visibility = ViewStates.Visible;
            }
            else
            {
                this.ShowProgress();
                // The answer is stored on the response object before the Task starts, so the
                // request carries both the question data and the answer.
                mForgotPasswordResponse.Answer = answerEt.Text;
                answerError.Visibility = ViewStates.Gone;
                new Task(() =>
                {
                  
                    APIResponse response = AccountService.Instance.ValidateUserAnswerToChangePassword(mForgotPasswordResponse);
                  
                    RunOnUiThread(() =>
                    {
                        this.HideProgress();
                        if (response.IsSuccess)
                        {
                            var intent = new global::Android.Content.Intent(this, typeof(ChangePasswordActivity));
                            StartActivity(intent);
                        }
                        else
                        {
                            Toast.MakeText(this, TranslationService.Instance.GetByKey("alert.securityAnswerFailure"), ToastLength.Short).Show();
                        }
                    });
                }).Start();
            }
        }

    }
}
