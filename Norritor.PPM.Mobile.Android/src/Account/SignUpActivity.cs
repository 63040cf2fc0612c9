/*
 * Runs a sign-up screen. On start it reads the stored country and language, then loads countries,
 * and then businesses and security questions, on background tasks, and posts each result back to
 * the UI thread. Security questions are loaded only outside the NA country code. For the NA code
 * the user first submits an email on a separate check layout, and the sign-up fields are enabled
 * only once the server reports no existing account. Submitting validates every field and, if both
 * validity flags stay true, opens a terms dialog. Agreeing sends UserRegister to the server, and
 * success leads to email verification, a content download or a product download.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Firebase.Analytics;
using Newtonsoft.Json;
using Norritor.PPM.Mobile.Android.Activities;
using Norritor.PPM.Mobile.Shared;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using Task = System.Threading.Tasks.Task;

namespace Norritor.PPM.Mobile.Android.Account
{
    /// <summary>
    /// SingleTask launch mode keeps at most one instance of this activity in its task, and the
    /// screen is locked to portrait.
    /// </summary>
    [Activity(Label = "SignUpActivity", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask, Theme = "@style/SecondaryTheme")]
    public class SignUpActivity : BaseActivity, IDownloadProgress
    {
        /// <summary>
        /// Starts as an empty list rather than null. For the NA code it is never filled, so
        /// SecurityQuestionClick then shows the no-data alert instead of the select-country prompt.
        /// </summary>
        List<SecurityQuestion> securityQuestions = new List<SecurityQuestion>();
        /// <summary>
        /// Stays -1 until SetSelectedCountryData copies the stored country id. GetDataFromServer
        /// then uses it to find mCountry.
        /// </summary>
        private int mCountryId = -1;

        /// <summary>
        /// Filled step by step across callbacks: country and language in CountrySelected, business
        /// in BusinessTypeClicked, and the remaining fields just before sending in
        /// SendSignUpdetailsToServer.
        /// </summary>
        private UserRegister UserRegister = new UserRegister();
        /// <summary>
        /// Holds at most one entry, because SecurityChoiceQuestionClicked clears it before adding.
        /// Its Answer is filled only when the form is sent.
        /// </summary>
        List<SecurityAnswer> SecurityAnswers = new List<SecurityAnswer>();
        /// <summary>
        /// Markets toggled on for the chosen business. It is cleared whenever the business changes
        /// or the lists are reset.
        /// </summary>
        List<Market> Markets = new List<Market>();

        /// <summary>
        /// Null until GetBusinessAndSecurityQuestions finishes. BusinessTypeClick treats null as
        /// "no country loaded yet".
        /// </summary>
        List<Business> businesses;
        List<Country> countries;
        Country mCountry;

        private int mLanguageId;
        /// <summary>
        /// Minimum postcode length for the selected country, set in CountrySelected and checked in
        /// ValidateFieldsAndSignUp. The value 0 lets any length pass.
        /// </summary>
        private int zipCodeMinLength = 0;
        EditText checkUserEmailEt;
        TextView checkUserEmailError, checkUserEmailBtn, detailsAreAvailableTv;
        private View checkForUserLayout, signupFeildsLayout;
        TextView securityQuestion, businessType, selectCountry;
        EditText securityQuestionEt, firstNameEt, lastNameEt, emailEt, zipcodeEt, passwordEt, confirmPasswordEt;
        const int DIALOG_TYPE_BUSINEES_TYPE = 1, DIALOG_TYPE_SECURITY_QUESTION = 2, DIALOG_TYPE_COUNTRY = 3;
        TextView firstNameError, lastNameError, emailError, zipCodeError, selectCountryError, businessTypeError, passwordError, confirmPasswordError, securityQuestionError, securityAnswerError;

        UserPreference mSelectedCountryLanguage;

        /// <summary>
        /// True only while the chosen business has at least one market. Only then does validation
        /// require a market selection.
        /// </summary>
        private bool isMarketsAvailable = false;

        private Button btn_terms, btn_policy, btn_agree, btn_disagree;

        private TextView tv_AcceptTitle, tv_AcceptTerms;
        private AlertDialog.Builder alertDialogBuilder;
        private AlertDialog alertTerms;
        private AlertDialog.Builder alertDialogBuilder2;
        private AlertDialog alertDisagree;
        /// <summary>
        /// Set only when the email check reports an account in the external network. When non-null,
        /// the password checks are skipped and an empty password is sent.
        /// </summary>
        private AppUser ExistingUser;
        /// <summary>
        /// Latest text of emailEt, kept by EmailEt_TextChanged.
        /// </summary>
        string email = "";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The order below matters. InitViews must bind the views before SetSelectedCountryData
            // writes selectCountry. SetSelectedCountryData must set mSelectedCountryLanguage
            // before SetDataToViews reads its country code.
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_sign_up);
            // The settings icon acts as a back button on this screen.
            FindViewById(Resource.Id.SettingIcon).Click += (sender, e) => OnBackPressed();
            InitViews();
            SetSelectedCountryData();
            SetDataToViews();

            // The progress indicator stays up across two chained background stages.
            // GetDataFromServer posts CountrySelected, which starts
            // GetBusinessAndSecurityQuestions, and only that last step hides the progress.
            ShowProgress();
            new Task(GetDataFromServer).Start();
            // Hooked after SetDataToViews, so setting the hints does not go through the length
            // check.
            emailEt.TextChanged += EmailEt_TextChanged;
        }

        private void EmailEt_TextChanged(object sender, TextChangedEventArgs e)
        {
            // e.Text is the whole current content of the field, not just the inserted characters.
            email = e.Text.ToString();

            // Fires once the text reaches 50 characters, for example when the 50th character is
            // typed. It then caps input at 50 and warns the user. The filter replaces any filters
            // set on emailEt before.
            if (email.Length > 49)
            {
                emailEt.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(50) });
                ShowAlertDailog("The email address that you entered exceeds the maximum length of 50 characters. Please try a different email address.");
            }
        }

        private void InitViews()
        {
            checkUserEmailEt = FindViewById<EditText>(Resource.Id.checkUserEmailEt);
            checkUserEmailError = FindViewById<TextView>(Resource.Id.checkUserEmailError);
            checkUserEmailBtn = FindViewById<TextView>(Resource.Id.checkUserEmailBtn);
            checkUserEmailBtn.Click += CheckUserMail;
            detailsAreAvailableTv = FindViewById<TextView>(Resource.Id.detailsAreAvailableTv);
            checkForUserLayout = FindViewById<View>(Resource.Id.checkForUserLayout);
            signupFeildsLayout = FindViewById<View>(Resource.Id.signupFeildsLayout);
            businessType = FindViewById<TextView>(Resource.Id.businessTypeTv);
            securityQuestion = FindViewById<TextView>(Resource.Id.securityQuestionTv);
            selectCountry = FindViewById<TextView>(Resource.Id.selectCountryTv);
            securityQuestionEt = FindViewById<EditText>(Resource.Id.securityQuestionEt);
            firstNameEt = FindViewById<EditText>(Resource.Id.firstNameEt);
            lastNameEt = FindViewById<EditText>(Resource.Id.lastNameEt);
            emailEt = FindViewById<EditText>(Resource.Id.emailEt);
            zipcodeEt = FindViewById<EditText>(Resource.Id.zipcodeEt);
            passwordEt = FindViewById<EditText>(Resource.Id.passwordEt);
            confirmPasswordEt = FindViewById<EditText>(Resource.Id.confirmPasswordEt);
            businessType.Click += BusinessTypeClick;
            securityQuestion.Click += SecurityQuestionClick;
            Button signUpBtn = FindViewById<Button>(Resource.Id.signupBtn);
            signUpBtn.Click += SignUpButtonClick;
            firstNameError = FindViewById<TextView>(Resource.Id.firstNameError);
            lastNameError = FindViewById<TextView>(Resource.Id.lastNameError);
            emailError = FindViewById<TextView>(Resource.Id.emailError);
            zipCodeError = FindViewById<TextView>(Resource.Id.zipCodeError);
            businessTypeError = FindViewById<TextView>(Resource.Id.businessTypeError);
            passwordError = FindViewById<TextView>(Resource.Id.passwordError);
            confirmPasswordError = FindViewById<TextView>(Resource.Id.confirmPasswordError);
            securityQuestionError = FindViewById<TextView>(Resource.Id.securityQuestionError);
            securityAnswerError = FindViewById<TextView>(Resource.Id.securityAnswerError);
        }

        private void SetDataToViews()
        {
            checkUserEmailEt.Hint = TranslationService.Instance.GetByKey("account.signup.emailaddress");
            FindViewById<TextView>(Resource.Id.registerAsNewUserTv).Text = TranslationService.Instance.GetByKey("account.signup.registerasnewuser");
            firstNameEt.Hint = TranslationService.Instance.GetByKey("account.signup.firstname");
            lastNameEt.Hint = TranslationService.Instance.GetByKey("account.signup.lastname");
            emailEt.Hint = TranslationService.Instance.GetByKey("account.signup.emailaddress");
            zipcodeEt.Hint = TranslationService.Instance.GetByKey("account.signup.zipcode");
            businessType.Text = TranslationService.Instance.GetByKey("account.signup.businesstype");
            passwordEt.Hint = TranslationService.Instance.GetByKey("account.signup.password");
            confirmPasswordEt.Hint = TranslationService.Instance.GetByKey("account.signup.confirmpassword");
            securityQuestion.Text = TranslationService.Instance.GetByKey("account.signup.selectsecurityquestion");
            securityQuestionEt.Hint = TranslationService.Instance.GetByKey("account.signup.securityquestionanswer");
            FindViewById<Button>(Resource.Id.signupBtn).Text = TranslationService.Instance.GetByKey("account.forgotpassword.submit");
            firstNameError.Text = TranslationService.Instance.GetByKey("account.signup.pleaseenterfirstname");
            lastNameError.Text = TranslationService.Instance.GetByKey("account.signup.pleaseenterlastname");
            emailError.Text = TranslationService.Instance.GetByKey("account.signup.pleaseenteremail");
            zipCodeError.Text = TranslationService.Instance.GetByKey("account.signup.pleaseenterzip");
            businessTypeError.Text = TranslationService.Instance.GetByKey("account.signup.pleaseselectbusinesstype");
            passwordError.Text = TranslationService.Instance.GetByKey("account.signup.pleaseenterpassword");
            confirmPasswordError.Text = TranslationService.Instance.GetByKey("account.signup.pleaseenterconfirmpassword");
            securityQuestionError.Text = TranslationService.Instance.GetByKey("account.signup.pleaseselectsecurityquestion");
            securityAnswerError.Text = TranslationService.Instance.GetByKey("account.signup.pleaseentersecurityquestionanswer");
            FindViewById<TextView>(Resource.Id.bussinesTypeMarketsTitleTv).Text = TranslationService.Instance.GetByKey("account.signup.selectmarkets");

            checkUserEmailBtn.Text = TranslationService.Instance.GetByKey("account.forgotpassword.submit");

            // For the NA country code the email-check layout is shown and the security question
            // and second email field are hidden. The sign-up fields stay disabled until
            // CheckUserMail succeeds.
            if (mSelectedCountryLanguage.CountryCode == "NA")
            {
                checkForUserLayout.Visibility = ViewStates.Visible;
                FindViewById<View>(Resource.Id.securityQuestionLayout).Visibility = ViewStates.Gone;
                securityQuestionEt.Visibility = ViewStates.Gone;
                emailEt.Visibility = ViewStates.Gone;
                emailError.Visibility = ViewStates.Gone;
                EnableLayoutViews(signupFeildsLayout, false);
                // Gives the button the background used in its disabled state. CheckUserMail swaps
                // in signUpBtnDrawable once the fields are enabled.
                FindViewById<Button>(Resource.Id.signupBtn).SetBackgroundResource(Resource.Drawable.buttonShape);
            }
            else
            {
                FindViewById<View>(Resource.Id.securityQuestionLayout).Visibility = ViewStates.Visible;
                securityQuestionEt.Visibility = ViewStates.Visible;
            }
        }

        private void CheckUserMail(object sender, EventArgs eventArgs)
        {
            HideKeyboard();
            // An empty or whitespace-only email stops here with the please-enter message.
            // GetVisibilityStatus(true) also clears validData, but ValidateFieldsAndSignUp resets
            // that flag before it uses it.
            if (TextUtils.IsEmpty(checkUserEmailEt.Text.Trim()))
            {
                checkUserEmailError.Visibility = GetVisibilityStatus(TextUtils.IsEmpty(checkUserEmailEt.Text.Trim()));
                checkUserEmailError.Text = TranslationService.Instance.GetByKey("account.signup.pleaseenteremail");
                return;
            }
            else if (!TextUtils.IsEmpty(checkUserEmailEt.Text) && !IsValidEmail(checkUserEmailEt.Text))
            {
                checkUserEmailError.Visibility = ViewStates.Visible;
                checkUserEmailError.Text = TranslationService.Instance.GetByKey("account.signup.pleaseentervalidemail");
                return;
            }
            checkUserEmailError.Visibility = GetVisibilityStatus(false);
            ShowProgress();
            // The account lookup runs off the UI thread. Every view change afterwards is posted
            // back with RunOnUiThread.
            new Task(() =>
            {
                Tuple<UserCustomResponseModel, AppUser> result = AccountService.Instance.GetBasicUserDetailsOnline(checkUserEmailEt.Text);
                RunOnUiThread(() =>
                {
                    HideProgress();
                    // An email that already has an account stops the flow with an alert, and the
                    // check layout stays enabled.
                    if (result.Item1.IsUserAlreayExist)
                        ShowAlertDailog(TranslationService.Instance.GetByKey("account.signup.useralreadyexists"));
                    else
                    {
                        // Existing details are kept only when the email is known to the external
                        // network. Otherwise ExistingUser keeps its earlier value, which starts as
                        // null.
                        if (result.Item1.IsUserExistInOktaNetwork)
                            ExistingUser = result.Item2;
                        // Disabling the check layout also disables the sign-up button, because
                        // every EnableLayoutViews call sets it. The next call, on
                        // signupFeildsLayout, turns the button back on. Reversing these two calls
                        // would leave the button disabled.
                        EnableLayoutViews(checkForUserLayout, false);
                        FindViewById<Button>(Resource.Id.signupBtn).SetBackgroundResource(Resource.Drawable.signUpBtnDrawable);
                        EnableLayoutViews(signupFeildsLayout, true);
                        // With known details the form is prefilled and a notice is shown.
                        // Otherwise focus moves to the first name field for manual entry.
                        if (ExistingUser != null)
                        {
                            SetUserDataToUI_NA(ExistingUser);
                            detailsAreAvailableTv.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            firstNameEt.RequestFocus();
                            detailsAreAvailableTv.Visibility = ViewStates.Gone;
                        }
                    }
                });
            }).Start();
        }

        /// <summary>
        /// Sets Enabled and Clickable on the view and all its descendants, and restyles the text
        /// views among them. The view must be a ViewGroup, or the cast fails. The isEditable
        /// parameter is not read here.
        /// </summary>
        private void EnableLayoutViews(View view, bool enabled, bool isEditable = false)
        {
            view.Enabled = enabled;
            ViewGroup viewGroup = (ViewGroup)view;
            for (int i = 0; i < viewGroup.ChildCount; i++)
            {
                View childView = viewGroup.GetChildAt(i);
                childView.Enabled = enabled;
                childView.Clickable = enabled;
                String viewType = childView.GetType().Name;
                // Matches exact runtime class names, so a TextView subclass outside this list
                // keeps its style while still being enabled or disabled.
                if (viewType == "TextView" || viewType == "EditText" || viewType == "CustomEditText" || viewType == "NunitoCustomTextView")
                {
                    TextView textView = (TextView)childView;
                    // Children tagged "error" keep their own style, so error labels do not switch
                    // to the normal-text appearance.
                    bool isError = childView.Tag != null && childView.Tag.ToString() == "error";
                    if (isError) continue;
                    if (enabled)
                        textView.SetTextAppearance(Resource.Style.EnabledEditTextWithNormalText);
                    else textView.SetTextAppearance(Resource.Style.DisableEditTextWithNormalText);
                }
                // Recursion happens only when the child's direct base class is named ViewGroup,
                // such as a LinearLayout. A layout that derives from another layout class is
                // toggled itself, but its children are not visited.
                if (childView.GetType().BaseType.Name == "ViewGroup")
                {
                    EnableLayoutViews(childView, enabled);
                }
            }
            FindViewById<Button>(Resource.Id.signupBtn).Enabled = enabled;
        }

        /// <summary>
        /// Copies the account details into the form and locks the email field. Both password fields
        /// get the same placeholder and are disabled. Because they are non-empty and equal, the
        /// empty and mismatch password checks in ValidateFieldsAndSignUp pass.
        /// SendSignUpdetailsToServer then sends an empty password for this user.
        /// </summary>
        private void SetUserDataToUI_NA(AppUser appUser)
        {
            firstNameEt.Text = appUser.FirstName;
            lastNameEt.Text = appUser.LastName;
            emailEt.Text = appUser.EmailAddress;
            emailEt.Enabled = false;
            selectCountry.SetTextAppearance(Resource.Style.DisableEditTextWithNormalText);
            emailEt.SetTextAppearance(Resource.Style.DisableEditTextWithNormalText);
            zipcodeEt.Text = appUser.Zip;
            detailsAreAvailableTv.Text = TranslationService.Instance.GetByKey("account.signup.detailsAvailable");
            passwordEt.Text = "********";
            confirmPasswordEt.Text = "********";
            passwordEt.Enabled = false;
            confirmPasswordEt.Enabled = false;
            passwordEt.SetTextAppearance(Resource.Style.DisableEditTextWithNormalText);
            confirmPasswordEt.SetTextAppearance(Resource.Style.DisableEditTextWithNormalText);
        }


        void SetSelectedCountryData()
        {
            // The stored country and language decide the whole flow. Its CountryCode is compared
            // with "NA" in several places, and its ids feed the server lookups.
            mSelectedCountryLanguage = CountryService.Instance.GetSelectedCountryLanguage();
            selectCountry.Text = mSelectedCountryLanguage.Name + " (" + mSelectedCountryLanguage.Language1 + ")";
            mCountryId = mSelectedCountryLanguage.CountryId;
            mLanguageId = mSelectedCountryLanguage.LanguageId;
        }

        /// <summary>
        /// Runs on a background task started in OnCreate. It finds the stored country by mCountryId
        /// in the server list and posts CountrySelected to the UI thread.
        /// </summary>
        private void GetDataFromServer()
        {
            countries = MasterService.Instance.GetCountries();
            mCountry = countries.Find(x => x.Id == mCountryId);
            RunOnUiThread(CountrySelected);
        }

        private void GetBusinessAndSecurityQuestions()
        {
            // Businesses and security questions are fetched for the same country and language ids.
            // For the NA code no questions are fetched, and securityQuestions keeps its empty
            // list.
            businesses = MasterService.Instance.GetBusinesses(mCountryId, mLanguageId);
            if (mSelectedCountryLanguage.CountryCode != "NA") securityQuestions = MasterService.Instance.GetSecurityQuestions(mCountryId, mLanguageId);
            // Hides the progress shown in CountrySelected, then clears any business, market or
            // question choices so nothing refers to data from before this load.
            RunOnUiThread(() =>
            {
                HideProgress();
                ResetBusinessAndSecurityQuestions();
            });
        }

        /// <summary>
        /// Resets the business and security question views to their prompts and empties Markets and
        /// SecurityAnswers. It does not reset UserRegister.BusinessId or isMarketsAvailable.
        /// </summary>
        private void ResetBusinessAndSecurityQuestions()
        {
            businessType.Text = TranslationService.Instance.GetByKey("account.signup.businesstype");
            FindViewById<LinearLayout>(Resource.Id.businessMarketsLayout).Visibility = ViewStates.Gone;
            Markets.Clear();
            securityQuestion.Text = TranslationService.Instance.GetByKey("account.signup.selectsecurityquestion");
            securityQuestionEt.Text = "";
            SecurityAnswers.Clear();
        }

        private void BusinessTypeClick(object sender, EventArgs e)
        {
            // A null list means the server data has not arrived yet, so the user is prompted to
            // pick a country instead of seeing an empty dialog.
            if (businesses == null)
            {
                ShowAlertDailog(TranslationService.Instance.GetByKey("account.signup.pleaseselectcountry"));
                return;
            }
            // The names are added in list order, so a dialog position maps straight back to
            // businesses[position] in BusinessTypeClicked.
            List<string> strings = new List<string>();
            foreach (Business b in businesses)
            {
                strings.Add(b.Name);
            }
            if (strings.Count > 0)
            {
                ShowDialogWithStrings(strings, BusinessTypeClicked);
            }
            else
            {
                ShowAlertDailog(TranslationService.Instance.GetByKey("pestpartner.noDataFound"));
            }
        }

        private void SecurityQuestionClick(object sender, EventArgs e)
        {
            if (securityQuestions == null)
            {
                ShowAlertDailog(TranslationService.Instance.GetByKey("account.signup.pleaseselectcountry"));
                return;
            }
            // Questions are trimmed for display in the same order as securityQuestions, so
            // SecurityChoiceQuestionClicked can index by position.
            List<string> strings = new List<string>();
            foreach (SecurityQuestion question in securityQuestions)
            {
                strings.Add(question.QuestionDescription.Trim());
            }
            if (strings.Count > 0)
            {
                ShowDialogWithStrings(strings, SecurityChoiceQuestionClicked);
            }
            else
            {
                ShowAlertDailog(TranslationService.Instance.GetByKey("pestpartner.noDataFound"));
            }
        }

        private void SignUpButtonClick(object sender, EventArgs e)
        {
            ValidateFieldsAndSignUp();
        }


        private void BusinessTypeClicked(object obj, AdapterView.ItemClickEventArgs eventArgs)
        {
            dialog.Dismiss();
            // Position indexes businesses directly, matching the order in which BusinessTypeClick
            // built the dialog strings.
            Business b = businesses[eventArgs.Position];
            businessType.Text = b.Name;
            UserRegister.BusinessId = b.Id;
            // The language id is written again along with the business, so UserRegister always
            // carries the current mLanguageId.
            UserRegister.LanguageId = mLanguageId;
            // For a business without markets, isMarketsAvailable is reset, and earlier Markets
            // entries are cleared here.
            if (b.Markets.Count == 0)
            {
                isMarketsAvailable = false;
                Markets.Clear();
                FindViewById<LinearLayout>(Resource.Id.businessMarketsLayout).Visibility = ViewStates.Gone;
                return;
            }
            // Market rows from any earlier business are removed and Markets is emptied, so
            // selections cannot carry over between businesses.
            FindViewById<LinearLayout>(Resource.Id.businessMarketsLayout).Visibility = ViewStates.Visible;
            LinearLayout addBusinessMarketsLayout = FindViewById<LinearLayout>(Resource.Id.addBusinessMarketsLayout);
            isMarketsAvailable = true;
            addBusinessMarketsLayout.RemoveAllViews();
            Markets.Clear();
            foreach (Market m in b.Markets)
            {
                var marketView = LayoutInflater.Inflate(Resource.Layout.view_item_businessmarkets, null);
                var marketTv = marketView.FindViewById<TextView>(Resource.Id.businessMarketTv);
                // The market id is stored as the tag and cast back to int in
                // BusinessTypeMarketsCheckBoxClick. That cast relies on every row being tagged
                // here with an int id.
                marketTv.Tag = m.Id;
                marketTv.Text = m.Name;
                marketTv.Click += BusinessTypeMarketsCheckBoxClick;
                addBusinessMarketsLayout.AddView(marketView);
            }
        }

        /// <summary>
        /// The selected state of each market row acts as its checkbox. For example, selecting
        /// markets 3 and 7 and then deselecting 3 leaves Markets holding only id 7.
        /// </summary>
        private void BusinessTypeMarketsCheckBoxClick(object sender, EventArgs e)
        {
            TextView marketTv = (TextView)sender;
            marketTv.Selected = !marketTv.Selected;
            if (marketTv.Selected)
            {
                // Only the Id is set. That is all that goes into UserRegister.Markets for a
                // market.
                Market m = new Market() { Id = (int)marketTv.Tag };
                Markets.Add(m);
            }
            else
            {
                // Rebuilds the list without the tagged id, which removes every entry with that id
                // rather than just the first.
                Markets = Markets.Where(x => x.Id != (int)marketTv.Tag).ToList();
            }
        }

        private void SecurityChoiceQuestionClicked(object obj, AdapterView.ItemClickEventArgs eventArgs)
        {
            dialog.Dismiss();
            SecurityQuestion question = securityQuestions[eventArgs.Position];
            // Choosing a question enables the answer field and clears any earlier answer text.
            securityQuestionEt.Enabled = true;
            securityQuestionEt.Text = "";
            SecurityAnswer securityAnswer = new SecurityAnswer();
            securityAnswer.SecurityQuestionId = question.Id;
            // Only one question can be answered. Any earlier choice is dropped, and the answer
            // text is attached later in SendSignUpdetailsToServer.
            SecurityAnswers.Clear();
            SecurityAnswers.Add(securityAnswer);
            securityQuestion.Text = question.QuestionDescription.Trim();
        }

        /// <summary>
        /// This is posted to the UI thread by GetDataFromServer and sets the postcode input
        /// type, the maximum length and the minimum length for the chosen country. With no internet
        /// the screen closes.
        /// </summary>
        private void CountrySelected()
        {
            // Takes the id from the matched country object, which the lookup in GetDataFromServer
            // gave the same id as mCountryId.
            mCountryId = mCountry.Id;
            UserRegister.CountryId = mCountry.Id;
            UserRegister.LanguageId = mLanguageId;
            // ZipCodeType 1 gives a numeric keyboard. Any other value uses the visible-password
            // text variation, which allows letters.
            zipcodeEt.InputType = mCountry.ZipCodeType == 1 ? InputTypes.ClassNumber : InputTypes.NumberVariationNormal | InputTypes.TextVariationVisiblePassword;
            // The filter stops input at the country's maximum. For example, a maximum of 5 blocks
            // a sixth character.
            zipcodeEt.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(mCountry.ZipCodeMaxLength) });
            this.zipCodeMinLength = mCountry.ZipCodeMinLength;
            if (NorritorApplication.IsInternetAvaialble())
            {
                ShowProgress();
                new Task(GetBusinessAndSecurityQuestions).Start();
            }
            else
            {
                Toast.MakeText(this, TranslationService.Instance.GetByKey("account.login.nointernetconnection"), ToastLength.Short).Show();
                Finish();
            }
            zipCodeError.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Two validity flags are kept apart. validData is cleared by GetVisibilityStatus and by a
        /// few explicit failures. validDateName is cleared by the name-and-password check and by
        /// GetVisibility. Sign-up proceeds only when both stay true.
        /// </summary>
        bool validData = true;
        bool validDateName = true;
        private void ValidateFieldsAndSignUp()
        {
            // Both flags are reset on each submit, so errors from an earlier attempt do not block
            // a corrected form.
            validData = true;
            validDateName = true;

            if (TextUtils.IsEmpty(firstNameEt.Text.Trim()))
            {
                firstNameError.Visibility = GetVisibilityStatus(true);
                firstNameError.Text = TranslationService.Instance.GetByKey("account.signup.pleaseenterfirstname");
            }
            if (TextUtils.IsEmpty(lastNameEt.Text.Trim()))
            {
                lastNameError.Visibility = GetVisibilityStatus(true);
                lastNameError.Text = TranslationService.Instance.GetByKey("account.signup.pleaseenterlastname");
            }

            // These GetVisibilityStatus calls both show or hide each error and clear validData for
            // any empty required field. Whitespace-only text counts as empty.
            firstNameError.Visibility = GetVisibilityStatus(TextUtils.IsEmpty(firstNameEt.Text.Trim()));
            lastNameError.Visibility = GetVisibilityStatus(TextUtils.IsEmpty(lastNameEt.Text.Trim()));
            passwordError.Visibility = GetVisibilityStatus(TextUtils.IsEmpty(passwordEt.Text.Trim()));
            confirmPasswordError.Visibility = GetVisibilityStatus(TextUtils.IsEmpty(confirmPasswordEt.Text.Trim()));

            if (mSelectedCountryLanguage.CountryCode == "NA")
            {
                // The name-and-password check runs only for a new NA account. For prefilled users
                // the password fields hold placeholders.
                if (ExistingUser == null)
                {
                    // Passes the email from the check field, because the second email field is
                    // hidden for the NA code.
                    validDateName = CheckCommonNamePassword(passwordError, passwordEt.Text, firstNameEt.Text, lastNameEt.Text, checkUserEmailEt.Text, false);
                }

                // NA names must have at least two characters. A one-letter name such as "A" shows
                // the valid-name message and clears validDateName through GetVisibility.
                if (!string.IsNullOrWhiteSpace(firstNameEt.Text) && firstNameEt.Text.Length < 2)
                {
                    firstNameError.Visibility = GetVisibility(true);
                    firstNameError.Text = TranslationService.Instance.GetByKey("account.pleaseEnterValidFirstName");
                }
                if (!string.IsNullOrWhiteSpace(lastNameEt.Text) && lastNameEt.Text.Length < 2)
                {
                    lastNameError.Visibility = GetVisibility(true);
                    lastNameError.Text = TranslationService.Instance.GetByKey("account.pleaseEnterValidLastName");
                }
            }

            // A BusinessId of 0 means no business has been chosen.
            businessTypeError.Visibility = GetVisibilityStatus(UserRegister.BusinessId == 0);
            if (UserRegister.BusinessId != 0 && isMarketsAvailable)
            {
                // For a business with markets, the error depends only on whether any market is
                // selected, and its text switches to the select-markets prompt.
                businessTypeError.Visibility = GetVisibilityStatus(Markets.Count == 0);
                businessTypeError.Text = TranslationService.Instance.GetByKey("account.signup.pleaseselectmarkets");
            }
            // The second email field is shown and checked only outside the NA code. An empty value
            // or one IsValidEmail rejects sets the error and clears validData.
            if (mSelectedCountryLanguage.CountryCode != "NA")
            {
                emailError.Visibility = GetVisibilityStatus(TextUtils.IsEmpty(emailEt.Text));
                if (!TextUtils.IsEmpty(emailEt.Text) && !IsValidEmail(emailEt.Text))
                {
                    emailError.Visibility = GetVisibilityStatus(true);
                    emailError.Text = TranslationService.Instance.GetByKey("account.signup.pleaseentervalidemail");
                }
            }
            // For country codes "NO", "SE" and "DK" only a non-empty postcode is required. The
            // minimum-length rule below applies to every other country.
            if (mCountry.Code == "NO"
                    || mCountry.Code
                            == "SE" || mCountry.Code == "DK")
            {
                if (zipcodeEt.Text.Length == 0)
                {
                    zipCodeError.Visibility = ViewStates.Visible;
                    zipCodeError.Text = TranslationService.Instance.GetByKey("account.signup.nordiczipvalidation");
                }
                else
                {
                    zipCodeError.Visibility = ViewStates.Gone;
                }
            }
            else if (zipcodeEt.Text.Length < zipCodeMinLength)
            {
                validData = false;
                zipCodeError.Visibility = ViewStates.Visible;
                string pleaseentervalidzip = TranslationService.Instance.GetByKey("account.signup.pleaseentervalidzip");
                // If the translation contains the #zipminlength placeholder, the minimum is
                // inserted. With a minimum of 4 the placeholder becomes "4". Otherwise the text is
                // used unchanged.
                zipCodeError.Text = pleaseentervalidzip.Contains("#zipminlength") ? pleaseentervalidzip.Replace("#zipminlength", zipCodeMinLength.ToString()) : pleaseentervalidzip;
            }
            else
            {
                zipCodeError.Visibility = ViewStates.Gone;
            }
            // For the "UK" code, a true result from ValidateZipCode marks the postcode invalid and
            // shows the UK postcode message.
            if (mCountry.Code == "UK" && ValidateZipCode(zipcodeEt.Text))
            {
                validData = false;
                zipCodeError.Visibility = ViewStates.Visible;
                zipCodeError.Text = TranslationService.Instance.GetByKey("account.signup.ukzipvalidation");
            }

            // A new NA account must pass both ValidatePassword and ValidateNonNAPassword. Other
            // countries must answer a security question instead.
            if (mSelectedCountryLanguage.CountryCode == "NA")
            {
                if ((!ValidatePassword(passwordEt.Text) || !ValidateNonNAPassword(passwordEt.Text)) && ExistingUser == null)
                {
                    passwordError.Text = TranslationService.Instance.GetByKey("account.passwordCharacterError");
                    passwordError.Visibility = GetVisibilityStatus(true);
                }
            }
            else
            {
                // A missing question choice and an empty answer are checked separately, so each
                // shows its own error.
                securityQuestionError.Visibility = GetVisibilityStatus(SecurityAnswers.Count == 0);
                securityAnswerError.Visibility = GetVisibilityStatus(TextUtils.IsEmpty(securityQuestionEt.Text));
            }
            // An empty password overrides the rule-based message above with the please-enter text.
            if (TextUtils.IsEmpty(passwordEt.Text.Trim()))
            {
                passwordError.Visibility = GetVisibilityStatus(TextUtils.IsEmpty(passwordEt.Text.Trim()));
                passwordError.Text = TranslationService.Instance.GetByKey("account.signup.pleaseenterpassword");
            }
            // Outside the NA code, a password that fails ValidateNonNAPassword shows the non-NA
            // rule message and clears validData.
            if (mSelectedCountryLanguage.CountryCode != "NA" && !ValidateNonNAPassword(passwordEt.Text))
            {
                passwordError.Visibility = GetVisibilityStatus(!ValidateNonNAPassword(passwordEt.Text));
                passwordError.Text = TranslationService.Instance.GetByKey("account.passwordNonNACharacterError");
            }

            // Password and confirmation must match exactly, with no trimming. For a prefilled NA
            // user both hold the same placeholder, so this passes.
            if (!passwordEt.Text.Equals(confirmPasswordEt.Text))
            {
                validData = false;
                confirmPasswordError.Visibility = ViewStates.Visible;
                confirmPasswordError.Text = TranslationService.Instance.GetByKey("account.signup.passworddoesnotmatch");
            }
            // The terms dialog appears only after every check passes and the device is online.
            // Offline, a toast is shown and the form stays as it is.
            if (validData && validDateName)
            {
                if (NorritorApplication.IsInternetAvaialble())
                {
                    TermsAndConditionDialog();
                }
                else
                {
                    Toast.MakeText(this, TranslationService.Instance.GetByKey("account.login.nointernetconnection"), ToastLength.Short).Show();
                }
            }
        }

        private void TermsAndConditionDialog()
        {
            // The task only posts the dialog to the UI thread. Wait returns once that post has
            // been queued, not after the user answers.
            Task tnc = new Task(() =>
            {
                RunOnUiThread(() =>
                {
                    HideKeyboard();
                    TermsAndConditions();
                });
            });
            tnc.Start();
            tnc.Wait();
        }

        /// <summary>
        /// One handler serves all four buttons and tells them apart by id. The dialog cannot be
        /// cancelled, so the user must press one of them.
        /// </summary>
        public void TermsAndConditions()
        {
            var view = LayoutInflater.Inflate(Resource.Layout.terms_alert_dialog, null);
            btn_terms = view.FindViewById<Button>(Resource.Id.btnTerms);
            btn_policy = view.FindViewById<Button>(Resource.Id.btnPolicy);
            btn_agree = view.FindViewById<Button>(Resource.Id.btnAgree);
            btn_disagree = view.FindViewById<Button>(Resource.Id.btnDisAgree);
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
        private void Btn_Terms_Acceptance(object sender, EventArgs e)
        {
            Button btnPressed = (Button)sender;

            switch (btnPressed.Id)
            {
                // Agree sends the registration only when online. Otherwise the terms dialog stays
                // open and a toast is shown.
                case Resource.Id.btnAgree:
                    if (NorritorApplication.IsInternetAvaialble())
                    {
                        alertTerms.Dismiss();
                        ShowProgress();
                        new Task(SendSignUpdetailsToServer).Start();
                    }
                    else
                    {
                        Toast.MakeText(this, TranslationService.Instance.GetByKey("account.login.nointernetconnection"), ToastLength.Short).Show();
                    }
                    break;
                // Disagree closes the terms dialog and shows an explanation with a single OK
                // button. The user must press Submit again to see the terms.
                case Resource.Id.btnDisAgree:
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
                    HideProgress();
                    break;
                // Terms and Policy both open TermsAndPrivacyActivity with request code 999, and a
                // flag extra picks which page to show. The terms dialog is dismissed, so Submit
                // must be pressed again afterwards.
                case Resource.Id.btnTerms:
                    alertTerms.Dismiss();
                    Intent termsIntent = new Intent(this, typeof(TermsAndPrivacyActivity));
                    termsIntent.PutExtra("isTermsOnDemand", true);
                    StartActivityForResult(termsIntent, 999);
                    break;
                case Resource.Id.btnPolicy:
                    alertTerms.Dismiss();
                    Intent privacy = new Intent(this, typeof(TermsAndPrivacyActivity));
                    privacy.PutExtra("isPrivacyOnDemand", true);
                    StartActivityForResult(privacy, 999);
                    break;
            }
        }

        /// <summary>
        /// Any returning activity just hides the progress indicator. The request and result codes
        /// are not checked.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            HideProgress();
        }

        /// <summary>
        /// Returns the visibility for an error label. A true state also clears validData, so any
        /// error shown through this method blocks sign-up.
        /// </summary>
        private ViewStates GetVisibilityStatus(bool state)
        {
            if (state)
            {
                validData = false;
                return ViewStates.Visible;
            }
            return ViewStates.Gone;
        }

        /// <summary>
        /// Works like GetVisibilityStatus but clears validDateName instead of validData.
        /// </summary>
        private ViewStates GetVisibility(bool state)
        {
            if (state)
            {
                validDateName = false;
                return ViewStates.Visible;
            }
            return ViewStates.Gone;
        }

        /// <summary>
        /// Runs on a background task after the user agrees. It copies the form values into
        /// UserRegister, sends the request, and handles the response on the UI thread.
        /// </summary>
        private void SendSignUpdetailsToServer()
        {
            AppSession.Instance.Initialize(new AndroidPlatformSpecific());
            UserRegister.FirstName = firstNameEt.Text;
            UserRegister.LastName = lastNameEt.Text;
            UserRegister.Zip = zipcodeEt.Text;
            UserRegister.Markets = Markets;
            // Outside NA, the single security answer gets the typed text. Validation has already
            // required a chosen question, so SecurityAnswers[0] exists.
            if (mSelectedCountryLanguage.CountryCode != "NA")
            {
                SecurityAnswers[0].Answer = securityQuestionEt.Text;
                UserRegister.SecurityAnswers = SecurityAnswers;
                UserRegister.EmailAddress = emailEt.Text;
                UserRegister.Password = passwordEt.Text;
            }
            else
            {
                // NA accounts register with the email from the check step. A prefilled existing
                // user sends an empty password, because their password fields hold placeholders.
                UserRegister.EmailAddress = checkUserEmailEt.Text;
                if (ExistingUser == null)
                {
                    UserRegister.Password = passwordEt.Text;
                }
                else
                {
                    UserRegister.Password = "";
                }
            }
            string userRegister = JsonConvert.SerializeObject(UserRegister);
            UserLoginResponse userLoginResponse = AccountService.Instance.Register(UserRegister);
            RunOnUiThread(() =>
            {
                if (userLoginResponse.IsSuccess)
                {
                    Bundle bundle = new Bundle();
                    bundle.PutString("email_address", UserRegister.EmailAddress);
                    bundle.PutString("registered_country_name", mCountry.Name);

                    // Logs a registration event with the email and country name to Firebase
                    // Analytics before any navigation.
                    FirebaseAnalytics.GetInstance(this).LogEvent("add_register_info", bundle);

                    // NA accounts and emails on one particular domain go to email verification.
                    // The email and language id are passed along, and this screen finishes.
                    if (mSelectedCountryLanguage.CountryCode == "NA" || UserRegister.EmailAddress.Contains("@norritor.com"))
                    {
                        Intent newIntent = new Intent(this, typeof(VerifyYourEmailActivity));
                        newIntent.PutExtra("email_address", UserRegister.EmailAddress);
                        newIntent.PutExtra("languageid", UserRegister.LanguageId);
                        StartActivity(newIntent);
                        Finish();
                    }
                    else
                    {
                        // Other successful sign-ups register the device with the entered email.
                        // The response then decides between downloading a content package and
                        // opening the product download screen.
                        RegisterDevice(emailEt.Text);
                        if (userLoginResponse.DownLoadDataAsZipContent)
                            DownloadDBFile();
                        else
                        {
                            // This code already runs on the UI thread, so RunOnUiThread runs the
                            // lambda at once instead of queuing it.
                            RunOnUiThread(() =>
                            {
                                HideProgress();
                            });
                            SharedUtils sharedUtils = new SharedUtils(this);
                            // Stores the User_ID flag as true before product download starts. The
                            // new activity clears the task, so this screen is removed from the
                            // back stack.
                            sharedUtils.Put("User_ID", true);
                            Intent newIntent = new Intent(this, typeof(DownloadProductsActivity));
                            newIntent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                            StartActivity(newIntent);
                        }
                    }
                }
                else
                {
                    RunOnUiThread(() =>
                    {
                        HideProgress();
                    });
                    // On failure the progress is hidden and the server's ErrorCode is shown as the
                    // alert text.
                    ShowAlertDailog(userLoginResponse.ErrorCode);
                }


            });
        }

        /// <summary>
        /// Passes this activity to DownLoadContent and awaits the result. Only a true result hides
        /// the progress and opens HomeActivity in a fresh task.
        /// </summary>
        private async void DownloadDBFile()
        {
            var result = await DataService.Instance.DownLoadContent(this);
            RunOnUiThread(() =>
            {
                if (result)
                {
                    HideProgress();
                    Intent newIntent = new Intent(this, typeof(HomeActivity));
                    newIntent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                    StartActivity(newIntent);
                    Finish();
                }
            });
        }

        /// <summary>
        /// Progress updates are ignored on this screen.
        /// </summary>
        public void OnDownloadProgressChange(decimal val)
        {
        }

        /// <summary>
        /// Status messages are ignored, so only failures reach the user.
        /// </summary>
        public void OnStatusChanged(string statusMsg)
        {
        }

        public void OnFailure(string errorMsg)
        {
            // Shows the failure message from the download in an alert.
            ShowAlertDailog(errorMsg);
        }
    }
}
