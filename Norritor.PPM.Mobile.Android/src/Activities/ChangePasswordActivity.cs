/*
 * Lets the signed-in user set a new password, with the flow chosen by the user's country code. For
 * code "NA", the screen hides the current-password field, shows a temporary-code field, and asks
 * AccountService in the background to email that code. Other users type their current password
 * instead. UpdatePasswordClick shows inline error labels, then sends an UpdatePassword request on
 * a background task and handles the response on the UI thread. After success, a user flagged
 * "userPasswordNotValid" in shared preferences is re-registered and re-downloads content before
 * HomeActivity opens; any other user returns to AccountActivity.
 */
using System;
using System.Threading.Tasks;

using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;

namespace Norritor.PPM.Mobile.Android.Activities
{
    /// <summary>
    /// Also serves as the IDownloadProgress passed to DataService.Instance.DownLoadContent, so
    /// download status and failures arrive through the callbacks at the end of this class.
    /// </summary>
    [Activity(Label = "ChangePasswordActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ChangePasswordActivity : BaseActivity, IDownloadProgress
	{

        private String ScreenName = "Change Password Screen";

		private EditText currentPasswordEt;
		private EditText temporaryCodeEt;
		private EditText newPasswordEt;
		private EditText confirmPasswordEt;

		private TextView currentPasswordError;
		private TextView temporaryCodeError;
		private TextView newPasswordError;
		private TextView confirmPasswordError;

		private Button updatePasswordBtn;

		/// <summary>
		/// Loaded in OnCreate and re-read on every update click; its CountryCode decides which flow
		/// runs.
		/// </summary>
		private AppUser appUser;

		/// <summary>
		/// appUser must be loaded before InitViews and SetDataToView, because SetDataToView
		/// branches on its CountryCode.
		/// </summary>
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.ChangePasswordLayout);

			InitToolbar();
			SetTitle(TranslationService.Instance.GetByKey("account.changePassword.text"));

			appUser = AccountService.Instance.GetCurrentUser();

			InitViews();
			SetDataToView();


			if (appUser.CountryCode == "NA")
			{
				ShowProgress();
				// The service call runs on an explicitly started Task to keep it off the UI
				// thread. HideProgress is posted back with RunOnUiThread because views may only be
				// touched there.
				Task backgroundTask = new Task(() =>
				{
					AccountService.Instance.ForgotPasswordForNA(appUser.EmailAddress);

					RunOnUiThread(() =>
					{
						HideProgress();
					});
				});

				backgroundTask.Start();
			}
		}

		private void InitViews()
		{
			currentPasswordError = FindViewById<TextView>(Resource.Id.changePasswordCurrentPasswordError);
			temporaryCodeError = FindViewById<TextView>(Resource.Id.temporaryCodeError);
			newPasswordError = FindViewById<TextView>(Resource.Id.changePasswordNewPasswordError);
			confirmPasswordError = FindViewById<TextView>(Resource.Id.changepasswordconfirmpasswordcurrentpasswordError);

			currentPasswordEt = FindViewById<EditText>(Resource.Id.changePasswordCurrentPasswordEt);
			temporaryCodeEt = FindViewById<EditText>(Resource.Id.temporaryCodeEt);
			newPasswordEt = FindViewById<EditText>(Resource.Id.changePasswordNewPasswordEt);
			confirmPasswordEt = FindViewById<EditText>(Resource.Id.changepasswordconfirmpasswordcurrentpasswordEt);

			updatePasswordBtn = FindViewById<Button>(Resource.Id.updatepasswordBtn);
			updatePasswordBtn.Click += UpdatePasswordClick;
		}

		/// <summary>
		/// Sets the default error texts; validation in UpdatePasswordClick may overwrite them with
		/// more specific messages and toggles their visibility.
		/// </summary>
		private void SetDataToView()
		{
			currentPasswordEt.Hint = TranslationService.Instance.GetByKey("account.changepassword.currentpassword.hint");
			temporaryCodeEt.Hint = TranslationService.Instance.GetByKey("account.enterEmailTemporaryCodeHere");
			newPasswordEt.Hint = TranslationService.Instance.GetByKey("account.changepassword.newpassword.hint");
			confirmPasswordEt.Hint = TranslationService.Instance.GetByKey("account.changepassword.confirmpassword.hint");
			updatePasswordBtn.Text = TranslationService.Instance.GetByKey("account.changepassword.updatepassword.text");

			currentPasswordError.Text = TranslationService.Instance.GetByKey("account.changepassword.pleaseenterpassword");
			temporaryCodeError.Text = TranslationService.Instance.GetByKey("account.pleaseenterTemporaryCode");
			newPasswordError.Text = TranslationService.Instance.GetByKey("account.changepassword.pleaseenterpassword");
			confirmPasswordError.Text = TranslationService.Instance.GetByKey("account.changepassword.pleaseenterconfirmpassword");

			// For "NA", the temporary-code layout takes the place of the current-password field,
			// and the label says a code was emailed. Other users keep the current-password field,
			// and both descriptive labels are hidden.
			if (appUser.CountryCode == "NA")
			{
				currentPasswordEt.Visibility = ViewStates.Gone;
				FindViewById<Google.Android.Material.TextField.TextInputLayout>(Resource.Id.temporaryCodeLayout).Visibility = ViewStates.Visible;
				FindViewById<TextView>(Resource.Id.tokensenttolabel).Text = TranslationService.Instance.GetByKey("account.sentTemporaryCodeToEmailString");
			}
			else
			{
				FindViewById<TextView>(Resource.Id.changePasswordCurrentPasswordDescLabel).Visibility = ViewStates.Gone;
				FindViewById<TextView>(Resource.Id.tokensenttolabel).Visibility = ViewStates.Gone;
			}
		}

		/// <summary>
		/// Each label goes through GetVisibilityStatus, which also overwrites validData, so
		/// validData ends as whatever the last such call or the LanguageId check left.
		/// isValidPassword separately carries the CheckCommonNamePassword result for "NA". Example:
		/// a non-"NA" user with a LanguageId, a filled current password, and matching new passwords
		/// that pass ValidateNonNAPassword: the last call is at the current-password check with
		/// false, validData is true, and the request is sent.
		/// </summary>
		private void UpdatePasswordClick(object objext, EventArgs eventArgs)
		{
			appUser = AccountService.Instance.GetCurrentUser();

			newPasswordError.Visibility = GetVisibilityStatus(TextUtils.IsEmpty(newPasswordEt.Text.Trim()));
			confirmPasswordError.Visibility = GetVisibilityStatus(TextUtils.IsEmpty(confirmPasswordEt.Text.Trim()));
			bool isValidPassword = true;
			if (appUser.CountryCode == "NA")
			{
				isValidPassword = CheckCommonNamePassword(newPasswordError, newPasswordEt.Text, appUser.FirstName, appUser.LastName, appUser.EmailAddress, isValidPassword);
				temporaryCodeError.Visibility = GetVisibilityStatus(TextUtils.IsEmpty(temporaryCodeEt.Text.Trim()));
				// The empty check runs after the length check, so an empty field ends with the
				// "please enter" text. A non-empty value such as "123" keeps the invalid-token
				// text.
				if (temporaryCodeEt.Text.Length < 6)
				{
					temporaryCodeError.Visibility = GetVisibilityStatus(true);
					temporaryCodeError.Text = TranslationService.Instance.GetByKey("account.passwordInvalidToken");
				}
				if (TextUtils.IsEmpty(temporaryCodeEt.Text.Trim()))
				{
					temporaryCodeError.Visibility = GetVisibilityStatus(TextUtils.IsEmpty(temporaryCodeEt.Text.Trim()));
					temporaryCodeError.Text = TranslationService.Instance.GetByKey("account.pleaseenterTemporaryCode");
				}

				if (!ValidatePassword(newPasswordEt.Text) || !ValidateNonNAPassword(newPasswordEt.Text))
				{
					newPasswordError.Text = TranslationService.Instance.GetByKey("account.passwordCharacterError");
					newPasswordError.Visibility = GetVisibilityStatus(true);
				}
			}
			else
			{
				currentPasswordError.Visibility = GetVisibilityStatus(TextUtils.IsEmpty(currentPasswordEt.Text.Trim()));
			}

			UpdatePassword updatePassword = new UpdatePassword();
			// Clearing validData stops the request. The checks below call GetVisibilityStatus only
			// inside their error branches, so they can only leave it false again.
			if (appUser.LanguageId != null)
			{
				updatePassword.LanguageId = appUser.LanguageId.Value;
			}
			else
			{
				validData = false;
			}


			if (TextUtils.IsEmpty(newPasswordEt.Text.Trim()))
			{
				newPasswordError.Visibility = GetVisibilityStatus(TextUtils.IsEmpty(newPasswordEt.Text.Trim()));
				newPasswordError.Text = TranslationService.Instance.GetByKey("account.changepassword.passwordempty");
			}

			// Non-"NA" passwords get their own rule and message here; for "NA" this rule was
			// already applied together with ValidatePassword above.
			if (appUser.CountryCode != "NA" && !ValidateNonNAPassword(newPasswordEt.Text))
			{
				newPasswordError.Visibility = GetVisibilityStatus(!ValidateNonNAPassword(newPasswordEt.Text));
				newPasswordError.Text = TranslationService.Instance.GetByKey("account.passwordNonNACharacterError");
			}

			if (!newPasswordEt.Text.Equals(confirmPasswordEt.Text))
			{
				confirmPasswordError.Visibility = GetVisibilityStatus(true);
				confirmPasswordError.Text = TranslationService.Instance.GetByKey("account.signup.passworddoesnotmatch");
			}

			// CurrentPassword is copied even in the "NA" flow, where its field is hidden; Token is
			// set only for "NA".
			if (validData && isValidPassword)
			{
				ShowProgress();
				updatePassword.CurrentPassword = currentPasswordEt.Text;
				updatePassword.NewPassword = newPasswordEt.Text;
				updatePassword.Username = appUser.EmailAddress;
				if (appUser.CountryCode == "NA")
				{
					updatePassword.Token = temporaryCodeEt.Text;
				}
				Task backgroundTask = new Task(() =>
				{
					var response = AccountService.Instance.UpdatePassword(updatePassword);
					RunOnUiThread(() =>
					{
						HideProgress();
						// A null response matches neither branch, so only the progress is hidden.
						if (response != null && response.IsSuccess)
						{
							string accountSuccessMsg = appUser.CountryCode == "NA" ? TranslationService.Instance.GetByKey("account.forgotpassword.na.passwordchanged") : TranslationService.Instance.GetByKey("account.changepassword.passwordchangedsuccessfully");
                            ShowAlertDailog(accountSuccessMsg, new OnDialogClickListener(() =>
                            {
                                //Check if it is InActive user before
                                bool isInActiveUser = SharedPreferenceUtils.ReadBoolean(ApplicationContext, "userPasswordNotValid");
                                if (isInActiveUser)
                                {
                                    //Need to reset the convention back
                                    SharedPreferenceUtils.WriteBoolean(ApplicationContext, "userPasswordNotValid", false);
                                    //Need to reregister notification
                                    RegisterDevice(appUser.EmailAddress);

                                    //Need to download the zip file
                                    ShowProgress();
                                    // DownloadDBFile hides the progress shown just above once the
                                    // download finishes.
                                    DownloadDBFile();
                                }
                                else
                                {
                                    //Navigate to AccountActivity
                                    var updateSuccessIntent = new Intent(this, typeof(AccountActivity));
                                    // ClearTop reuses an AccountActivity already in the back stack
                                    // and closes the screens above it, this one included.
                                    updateSuccessIntent.AddFlags(ActivityFlags.ClearTop);
                                    StartActivity(updateSuccessIntent);
                                }
                            }));
						}

						if (response != null && !response.IsSuccess)
						{
                            ShowAlertDailog(response.ErrorCode, new OnDialogClickListener(() =>
                            {

                            }));
						}
					});
				});

				backgroundTask.Start();
			}
		}

        /// <summary>
        /// Passes this activity as the progress sink, so status text and failures are reported
        /// through OnStatusChanged and OnFailure while the download runs. On success, it sets
        /// isLanguageSelected and opens HomeActivity in a fresh task (ClearTask | NewTask),
        /// dropping all earlier screens. On failure, the user stays here and sees an alert.
        /// </summary>
        private async void DownloadDBFile()
        {
            bool isSuccess = await DataService.Instance.DownLoadContent(this);
            this.RunOnUiThread(() =>
            {
                this.HideProgress();

                if (isSuccess == true)//If Success
                {
                    //Need to set isLanguageSelected As TRUE
                    SharedPreferenceUtils.WriteBoolean(this.ApplicationContext, "isLanguageSelected", true);

                    Intent homeIntent = new Intent(this, typeof(HomeActivity));
                    homeIntent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                    StartActivity(homeIntent);
                    Finish();
                }
                else//If Fail
                {
                    this.ShowAlertDailog(TranslationService.Instance.GetByKey("alert.downloadingDataErrorAlert"));
                }
            });
        }

        /// <summary>
        /// Maps true to Visible and false to Gone and sets validData to the opposite, as a side
        /// effect. Example: a call with true and then one with false leaves validData true, so call
        /// order matters.
        /// </summary>
        private ViewStates GetVisibilityStatus(bool state)
		{
			if (state)
			{
				validData = false;
				return ViewStates.Visible;
			}
			validData = true;
			return ViewStates.Gone;
		}

		private bool validData = true;

		public void OnDownloadProgressChange(decimal val)
		{

		}

		/// <summary>
		/// Download callbacks can come from a background thread, so the text update is posted to
		/// the UI thread.
		/// </summary>
		public void OnStatusChanged(string statusMsg)
		{
			this.RunOnUiThread(() =>
			{
				UpdateProgressBarText(statusMsg);
			});

		}

		public void OnFailure(string errorMsg)
		{
			this.RunOnUiThread(() =>
			{
				ShowAlertDailog(errorMsg);
			});
		}
	}
}
