/*
 * Shows a user's profile (name, email, country, zip code, language, business type and its markets)
 * and, in edit mode, lets the user change and save it. OnCreate reads the "edit_personal_info"
 * extra to pick read-only or edit mode, binds the views, then loads the profile on a background
 * task that hands back to the UI thread to fill the form and market rows. In edit mode the
 * language and business pickers and the market rows change the IsSelected flags inside the shared
 * mLanguages and mBusinesses lists. ValidateFieldsAndSave checks the form using the validData
 * flag, which GetVisibilityStatus clears. UpdateUserInfo then sends the changed profile on a
 * background task and returns to HomeActivity on success. In read-only mode, the edit icon starts
 * a second instance of this activity in edit mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Norritor.PPM.Mobile.Shared.Models;
using Android.Content.Res;
using Exception = System.Exception;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared.Service;
using AlertDialog = Android.App.AlertDialog;
using Console = System.Console;
using Object = Java.Lang.Object;

namespace Norritor.PPM.Mobile.Android.Activities
{
    /// <summary>
    /// One class serves both modes; the edit-mode instance is started on top of the read-only one,
    /// which stays open underneath it.
    /// </summary>
    [Activity(Label = "PersonalInfoActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class PersonalInfoActivity : BaseActivity
    {
        /// <summary>
        /// Null until the background fetch returns; EditPersonalInfoClick and ValidateFieldsAndSave
        /// check it first. UpdateUserInfo copies the form into this object and sends it.
        /// </summary>
        private AppUser userProfileDetails;
        /// <summary>
        /// Markets tapped on in this session: BusinessTypeMarketsCheckBoxClick adds and removes
        /// entries, and LoadMarketsData and BusinessTypeClicked empty it when they rebuild the
        /// rows.
        /// </summary>
        private List<Shared.Models.Market> Markets = new List<Shared.Models.Market>();
        /// <summary>
        /// Selection is held as IsSelected flags on the items rather than as an index; readers take
        /// the first selected item. Both lists are sent back unchanged in structure by
        /// UpdateUserInfo.
        /// </summary>
        private List<Language> mLanguages;
        /// <summary>
        /// Replaced wholesale by ResetBusinessType after a language change.
        /// </summary>
        private List<Business> mBusinesses;
        private List<Business> businesses;
        private List<AppUserMarkets> mAppUserMarkets;
        private EditText firstNameEt;
        private EditText lastNameEt;
        private TextView emailAddressTv;
        private TextView countryTv;
        private EditText zipCodeEt;
        private TextView languageTv;
        private TextView businessTypeTv;
        private TextView firstNameError;
        private TextView lastNameError;
        private TextView businessTypeError;
        private TextView zipCodeError;
        private ImageView editIv;
        private Button btnSave;
        private LinearLayout personalInfoLayout;
        /// <summary>
        /// Set true at the start of each validation pass; any GetVisibilityStatus(true) call sets
        /// it false.
        /// </summary>
        private bool validData;
        private bool isMarketsAvailable = false;
        private int mLanguageId = -1;
        /// <summary>
        /// Index into mBusinesses of the business picked in the dialog this session; -1 means none
        /// was picked, and validation then falls back to the profile's selected business.
        /// </summary>
        private int mBusinessPosition = -1;
        /// <summary>
        /// Stays 0 until the country loads, so until then every zip length passes the
        /// minimum-length check.
        /// </summary>
        private int zipCodeMinLength = 0;
        /// <summary>
        /// Written only by BusinessTypeMarketsCheckBoxClick and read only in the catch block of
        /// ValidateFieldsAndSave.
        /// </summary>
        private int mMarketCount = 0;
        private bool isEditProfile = false;

        private string Abbrivation = string.Empty;

        /// <summary>
        /// Analytics screen names, one per mode, sent from SetEditInfo.
        /// </summary>
        private string ScreenName = "Personal Information Screen";
        private string ScreenNameEdit = "Personal Information Screen (Edit)";
        /// <summary>
        /// True while the business list has been refetched for a new language and no business has
        /// been picked since.
        /// </summary>
        private bool mIsReset = false;

        /// <summary>
        /// The order matters: SetEditInfo sets isEditProfile, which InitViews reads to wire
        /// handlers. SetDataToView needs the views InitViews found. The profile fetch starts last,
        /// so its UI callbacks find every view bound.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_personal_info);

            InitToolbar();
            SetTitle(TranslationService.Instance.GetByKey("personalinformation.navigationTitle"));

            SetEditInfo();

            InitViews();
            SetDataToView();

            // The progress shown here is hidden from GetUserProfileDetails once the fetch ends, on
            // either the error path or the success path.
            ShowProgress();
            // A started Task runs on the thread pool, so the network call stays off the UI thread.
            Task t = new Task(GetUserProfileDetails);
            t.Start();
        }

        /// <summary>
        /// Mode comes from the "edit_personal_info" extra and defaults to false (read-only) when it
        /// is absent. Only the read-only mode shows the edit icon and wires it.
        /// </summary>
        private void SetEditInfo()
        {
            if (Intent != null)
            {
                isEditProfile = Intent.GetBooleanExtra("edit_personal_info", false);
            }

            if (isEditProfile)
            {
                SetScreenNameAnalytics(this, ScreenNameEdit);
            }
            else
            {
                editIv = FindViewById<ImageView>(Resource.Id.editIcon);
                editIv.Visibility = ViewStates.Visible;
                editIv.Click += EditPersonalInfoClick;
                SetScreenNameAnalytics(this, ScreenName);
            }
        }

        /// <summary>
        /// Edit mode restyles the fields and wires the save button and both pickers. Read-only mode
        /// disables the three edit texts and leaves the language and business views without click
        /// handlers.
        /// </summary>
        private void InitViews()
        {
            personalInfoLayout = FindViewById<LinearLayout>(Resource.Id.personalInfoLayout);
            firstNameEt = FindViewById<EditText>(Resource.Id.firstNameTv);
            lastNameEt = FindViewById<EditText>(Resource.Id.lastNameTv);
            emailAddressTv = FindViewById<TextView>(Resource.Id.emailAddressTv);
            countryTv = FindViewById<TextView>(Resource.Id.countryTv);
            zipCodeEt = FindViewById<EditText>(Resource.Id.zipCodeTv);
            languageTv = FindViewById<TextView>(Resource.Id.languageTv);
            businessTypeTv = FindViewById<TextView>(Resource.Id.businessTypeTv);
            firstNameError = FindViewById<TextView>(Resource.Id.firstNameError);
            lastNameError = FindViewById<TextView>(Resource.Id.lastNameError);
            zipCodeError = FindViewById<TextView>(Resource.Id.zipCodeError);
            businessTypeError = FindViewById<TextView>(Resource.Id.businessTypeError);
            btnSave = FindViewById<Button>(Resource.Id.btnSave);
            var marketsLabel = FindViewById<TextView>(Resource.Id.marketsLabel);
            marketsLabel.Text = TranslationService.Instance.GetByKey("personalinformation.selectmarkets");

            if (isEditProfile)
            {
                EnableEditTextStyle();
                btnSave.Visibility = ViewStates.Visible;
                btnSave.Click += ValidateFieldsAndSave;
                languageTv.Click += LanguageSelectionClick;
                businessTypeTv.Click += BusinessTypeClick;
            }
            else
            {
                firstNameEt.Enabled = false;
                lastNameEt.Enabled = false;
                zipCodeEt.Enabled = false;
            }
        }

        /// <summary>
        /// Fills every label with a translated string. The zip error text set here is a default;
        /// ValidateFieldsAndSave overwrites it with Nordic, minimum-length or UK messages.
        /// </summary>
        private void SetDataToView()
        {
            var firstNameTitle = FindViewById<TextView>(Resource.Id.firstNameTitle);
            firstNameTitle.Text = TranslationService.Instance.GetByKey("personalinformation.firstname");

            var lastNameTitle = FindViewById<TextView>(Resource.Id.lastNameTitle);
            lastNameTitle.Text = TranslationService.Instance.GetByKey("personalinformation.lastname");

            var emailnameTitle = FindViewById<TextView>(Resource.Id.emailAddressTitle);
            emailnameTitle.Text = TranslationService.Instance.GetByKey("personalinformation.emailaddress");

            var countryTitle = FindViewById<TextView>(Resource.Id.countryTitle);
            countryTitle.Text = TranslationService.Instance.GetByKey("personalinformation.country");

            var zipCodeTitle = FindViewById<TextView>(Resource.Id.zipCodeTitle);
            zipCodeTitle.Text = TranslationService.Instance.GetByKey("personalinformation.zipcode");

            var languageTitle = FindViewById<TextView>(Resource.Id.languageTitle);
            languageTitle.Text = TranslationService.Instance.GetByKey("personalinformation.language");

            var businessTypeTitle = FindViewById<TextView>(Resource.Id.businesstypeTitle);
            businessTypeTitle.Text = TranslationService.Instance.GetByKey("personalinformation.businesstype");

            firstNameError.Text = TranslationService.Instance.GetByKey("account.personalinformation.pleaseenterfirstname");
            lastNameError.Text = TranslationService.Instance.GetByKey("account.personalinformation.pleaseenterlastname");
            businessTypeError.Text = TranslationService.Instance.GetByKey("account.signup.pleaseselectbusinesstype");
            zipCodeError.Text = TranslationService.Instance.GetByKey("account.signup.pleaseenterzip");
            btnSave.Text = TranslationService.Instance.GetByKey("personalinformation.save");
        }


        /// <summary>
        /// Runs on a background thread, so every view change goes through RunOnUiThread. The email
        /// comes from the "email_address" extra, which EditPersonalInfoClick sets when it opens
        /// edit mode.
        /// </summary>
        private void GetUserProfileDetails()
        {
            var emailAddress = "";
            if (Intent != null)
            {
                emailAddress = Intent.GetStringExtra("email_address");
            }

            userProfileDetails = AccountService.Instance.UserProfileDetails(emailAddress);
            // An incomplete profile only triggers a toast; loading continues unless the profile is
            // null.
            if (userProfileDetails == null ||
                string.IsNullOrEmpty(userProfileDetails.FirstName) ||
                string.IsNullOrEmpty(userProfileDetails.EmailAddress) ||
                string.IsNullOrEmpty(userProfileDetails.CountryCode) ||
                userProfileDetails.CountryId == 0)
            {
                RunOnUiThread(() =>
                {
                    HideProgress();
                    Toast.MakeText(this,
                        TranslationService.Instance.GetByKey("personalinformation.response.error"),
                        ToastLength.Long).Show();
                });
            }

            if (userProfileDetails == null)
                return;

            mLanguages = userProfileDetails.Languages;

            mBusinesses = userProfileDetails.Businesses;

            List<Country> Countries = MasterService.Instance.GetCountries();

            // The country is matched by CountryId; no match leaves userCountry null, which skips
            // the zip input setup and leaves zipCodeMinLength at 0.
            var userCountry = Countries.Find(x => x.Id == userProfileDetails.CountryId);

            // The stored code is what ValidateFieldsAndSave reads to choose its zip rules; it is
            // null when no country matched.
            SharedPreferenceUtils.WriteString(this, "CountryCodeZip", userCountry?.Code);

            if (userCountry != null)
            {
                RunOnUiThread(() =>
                {
                    // ZipCodeType 1 gives a numeric keyboard; any other value allows free text,
                    // with the visible-password variation, which shows the characters as typed.
                    zipCodeEt.InputType = userCountry.ZipCodeType == 1 ? InputTypes.ClassNumber : InputTypes.TextVariationVisiblePassword;
                    // Caps input at the country's maximum zip length; the minimum is enforced only
                    // at save time.
                    zipCodeEt.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(userCountry.ZipCodeMaxLength) });
                });
                // Assigned on the background thread and read later on the UI thread during
                // validation.
                zipCodeMinLength = userCountry.ZipCodeMinLength;
            }

            RunOnUiThread(() =>
            {
                HideProgress();
                LoadUserData();
                LoadMarketsData();
            });
        }

        /// <summary>
        /// Must run on the UI thread after userProfileDetails, mLanguages and mBusinesses are set.
        /// The language view shows the first selected language, or keeps its layout text when none
        /// is selected. The business view falls back to a translated placeholder.
        /// </summary>
        private void LoadUserData()
        {
            personalInfoLayout.Visibility = ViewStates.Visible;
            firstNameEt.Text = userProfileDetails.FirstName;
            lastNameEt.Text = userProfileDetails.LastName;
            emailAddressTv.Text = userProfileDetails.EmailAddress;
            countryTv.Text = userProfileDetails.CountryName;
            zipCodeEt.Text = userProfileDetails.Zip;

            var currentLanguage = mLanguages.Where(language => language.IsSelected).ToList()?.FirstOrDefault()?.Language1;
            if (!string.IsNullOrEmpty(currentLanguage))
            {
                languageTv.Text = currentLanguage;
            }

            var currentBusiness = mBusinesses.Where(business => business.IsSelected).ToList()
                ?.FirstOrDefault()?.Name;
            if (!string.IsNullOrEmpty(currentBusiness))
            {
                businessTypeTv.Text = currentBusiness;
            }
            else
            {
                businessTypeTv.Text = TranslationService.Instance.GetByKey("account.signup.businesstype");
            }

            // With only one language there is nothing to choose, so the view takes the
            // non-editable style and stops taking taps.
            if (mLanguages.Count == 1)
            {
                languageTv.SetTextAppearance(Resource.Style.PersonalInfoInputTextViewStyle);
                languageTv.Clickable = false;
            }
        }

        private void EnableEditTextStyle()
        {
            firstNameEt.SetTextAppearance(Resource.Style.EditableTextInputTextViewStyle);
            lastNameEt.SetTextAppearance(Resource.Style.EditableTextInputTextViewStyle);
            zipCodeEt.SetTextAppearance(Resource.Style.EditableTextInputTextViewStyle);
            languageTv.SetTextAppearance(Resource.Style.EditableTextInputTextViewStyle);
            businessTypeTv.SetTextAppearance(Resource.Style.EditableTextInputTextViewStyle);

            firstNameEt.Enabled = true;
            lastNameEt.Enabled = true;
            zipCodeEt.Enabled = true;
        }

        /// <summary>
        /// Does nothing until the profile has loaded. Passing the email lets the new edit-mode
        /// instance fetch the same profile again.
        /// </summary>
        private void EditPersonalInfoClick(object objext, EventArgs eventArgs)
        {
            if (userProfileDetails != null)
            {
                var intent = new Intent(this, typeof(PersonalInfoActivity));
                intent.PutExtra("edit_personal_info", true);
                intent.PutExtra("email_address", userProfileDetails.EmailAddress);
                StartActivity(intent);
            }
        }

        /// <summary>
        /// Builds the market section from the first selected business. A null business list, no
        /// selected business, or null markets return early and leave the section as laid out. An
        /// empty market list hides the section.
        /// </summary>
        private void LoadMarketsData()
        {
            if (mBusinesses == null)
                return;

            var selectedBusiness = mBusinesses.Where(business => business.IsSelected).ToList()?.FirstOrDefault();
            if (selectedBusiness == null || selectedBusiness.Markets == null)
                return;
            else if (selectedBusiness.Markets.Count == 0)
            {
                isMarketsAvailable = false;
                FindViewById<LinearLayout>(Resource.Id.marketsLayout).Visibility = ViewStates.Gone;
                return;
            }
            else
            {
                isMarketsAvailable = true;
                try
                {
                    if (selectedBusiness.Markets != null && selectedBusiness.Markets.Count != 0 && isEditProfile)
                    {
                        // Markets is emptied a few lines below, so after this method it holds only
                        // markets tapped on in this session.
                        Markets = selectedBusiness.Markets.ToList();
                        var selectedMarket = selectedBusiness.Markets.Where(x => x.IsSelected).FirstOrDefault();
                        isMarketsAvailable = selectedMarket != null && selectedMarket.IsSelected;
                    }
                }
                catch
                {
                }

                FindViewById<LinearLayout>(Resource.Id.marketsLayout).Visibility = ViewStates.Visible;
                var marketsRootLayout = FindViewById<LinearLayout>(Resource.Id.marketsRootLayout);
                marketsRootLayout.RemoveAllViews();

                Markets.Clear();

                // Each row's text view carries the business Id as its view Id and the market Id as
                // its Tag; BusinessTypeMarketsCheckBoxClick reads both back. For example, business
                // 7 and market 12 give Id 7 and Tag 12.
                foreach (var market in selectedBusiness.Markets)
                {
                    var rootView = this.LayoutInflater.Inflate(Resource.Layout.custom_checkbox_textview, null);
                    var marketInfo = rootView.FindViewById<TextView>(Resource.Id.text);
                    marketInfo.Id = selectedBusiness.Id;
                    marketInfo.Tag = (Java.Lang.Object)market.Id;
                    marketInfo.Text = market.Name;


                    // Read-only mode adds only the selected markets, each marked with the check
                    // drawable, and leaves them untappable.
                    if (!isEditProfile && market.IsSelected)
                    {
                        marketInfo.Selected = true;
                        marketInfo.SetCompoundDrawablesWithIntrinsicBounds(this.Resources.GetDrawable(Resource.Drawable.check),
                            null, null, null);
                        marketsRootLayout.AddView(rootView);
                    }

                    // Edit mode adds every market, shows its saved state through Selected, and
                    // makes each row toggle on tap.
                    if (isEditProfile)
                    {
                        marketInfo.Selected = market.IsSelected;
                        marketInfo.Click += BusinessTypeMarketsCheckBoxClick;
                        marketsRootLayout.AddView(rootView);
                    }
                }
            }
        }

        /// <summary>
        /// Names are added in mBusinesses order, so the dialog position in BusinessTypeClicked is
        /// also the list index.
        /// </summary>
        private void BusinessTypeClick(object sender, EventArgs e)
        {
            List<string> businessList = new List<string>();
            foreach (var business in mBusinesses)
            {
                businessList.Add(business.Name);
            }

            if (businessList.Count > 0)
            {
                ShowDialogWithStrings(businessList, BusinessTypeClicked);
            }
            else
            {
                ShowAlertDailog(TranslationService.Instance.GetByKey("pestpartner.noDataFound"));
            }
        }

        /// <summary>
        /// Records the picked index before anything else, so validation uses this business even if
        /// the flag updates below stop early. Picking the business that is already selected returns
        /// before the view or market rows change.
        /// </summary>
        private void BusinessTypeClicked(object obj, AdapterView.ItemClickEventArgs eventArgs)
        {
            dialog.Dismiss();
            var business = mBusinesses[eventArgs.Position];
            mBusinessPosition = eventArgs.Position;
            try
            {
                if (mBusinesses == null || mBusinesses.Count == 0)
                    return;

                if (business.Id ==
                    (mBusinesses.Where(x => x.IsSelected).FirstOrDefault()
                        ?.Id)) //same business selected again, nothing to update
                    return;

                mBusinesses.Where(x => x.IsSelected).FirstOrDefault().IsSelected = false;

                mBusinesses.Where(x => x.Id == business.Id).FirstOrDefault().IsSelected = true;
            }
            catch (Exception e)
            {
            }

            businessTypeTv.Text = business.Name;
            // Taken from the picked business; both branches below then reset mIsReset, so any pick
            // unblocks saving after a language change.
            Markets = business.Markets.ToList();

            // A business with no markets hides the market section and clears mIsReset.
            if (business.Markets.Count == 0)
            {
                mIsReset = false;
                FindViewById<LinearLayout>(Resource.Id.marketsLayout).Visibility = ViewStates.Gone;
                return;
            }
            else
            {
                mIsReset = false;
                isMarketsAvailable = true;
                FindViewById<LinearLayout>(Resource.Id.marketsLayout).Visibility = ViewStates.Visible;
                var marketsRootLayout = FindViewById<LinearLayout>(Resource.Id.marketsRootLayout);
                marketsRootLayout.RemoveAllViews();

                Markets.Clear();

                // Same row layout and Id/Tag encoding as LoadMarketsData in edit mode. All markets
                // of the newly picked business are shown with their stored selection.
                foreach (var market in business.Markets)
                {
                    var rootView = LayoutInflater.Inflate(Resource.Layout.custom_checkbox_textview, null);
                    var marketInfo = rootView.FindViewById<TextView>(Resource.Id.text);
                    marketInfo.Id = business.Id;
                    marketInfo.Tag = (Java.Lang.Object)market.Id;
                    marketInfo.Text = market.Name;
                    marketInfo.Selected = market.IsSelected;
                    marketInfo.Click += BusinessTypeMarketsCheckBoxClick;
                    marketsRootLayout.AddView(rootView);
                }
            }
        }

        /// <summary>
        /// Toggles the tapped row and writes the new state into the matching market of the business
        /// whose Id the row carries, marking that business selected as well. The selected market is
        /// added to Markets, or every entry with its Id is removed when it is deselected.
        /// </summary>
        private void BusinessTypeMarketsCheckBoxClick(object sender, EventArgs e)
        {
            var marketTv = (TextView)sender;
            int marketCount = 0;
            int marketId = -1;
            int businessId = -1;
            try
            {
                marketTv.Selected = !marketTv.Selected;
                marketId = (int)marketTv.Tag;
                businessId = marketTv.Id;
                mBusinesses.Find(x => x.Id == businessId).IsSelected = true;
                mBusinesses.Find(business => business.Id == businessId).Markets
                    .Where(x => x.Id == marketId).FirstOrDefault().IsSelected = marketTv.Selected;
                var currentBusiness = mBusinesses.Find(x => x.Id == businessId);
                // Counts the selected markets of this business after the toggle. For example, with
                // markets A and B where A is on, tapping B gives 2, and tapping A off gives 0.
                marketCount =
                    currentBusiness.Markets.Where(x => x.IsSelected).Count(); //If market count is 0, validation error
                var marketInfo = currentBusiness.Markets.Find(x => x.Id == marketId);
                marketInfo.IsSelected = marketTv.Selected;
                if (marketTv.Selected)
                {
                    var market = new Shared.Models.Market() { Id = (int)marketTv.Tag, IsSelected = true, Name = marketInfo.Name, BusinessId = marketInfo.BusinessId };
                    Markets.Add(market);
                }
                else
                {
                    Markets = Markets.Where(x => x.Id != (int)marketTv.Tag).ToList();
                }
            }
            catch (Exception ex)
            {

            }
            // Both branches store the same count; if a lookup in the try block threw, marketCount
            // stays 0 and so does mMarketCount.
            if (marketCount == 0)
            {
                mMarketCount = 0;
            }
            else
            {
                mMarketCount = marketCount;
            }
        }

        /// <summary>
        /// Each error check calls GetVisibilityStatus, which shows or hides the message and sets
        /// validData false on failure. The checks run in this order: empty names and zip, then
        /// country-specific zip rules, then business and markets, then the reset flag. A save
        /// starts only if validData is still true at the end.
        /// </summary>
        private void ValidateFieldsAndSave(object objext, EventArgs eventArgs)
        {
            validData = true;

            firstNameError.Visibility = GetVisibilityStatus(TextUtils.IsEmpty(firstNameEt.Text));
            lastNameError.Visibility = GetVisibilityStatus(TextUtils.IsEmpty(lastNameEt.Text));
            zipCodeError.Visibility = GetVisibilityStatus(TextUtils.IsEmpty(zipCodeEt.Text));

            // When the profile has not loaded, the empty-field errors still show, but nothing is
            // saved.
            if (userProfileDetails == null)
                return;

            string CountryCode = SharedPreferenceUtils.ReadString(this, "CountryCodeZip");
            // Nordic countries check only that the zip is not empty; an empty zip has already set
            // validData false above, so this branch only swaps in the Nordic message.
            if (CountryCode == "NO"
                || CountryCode == "SE"
                || CountryCode == "DK")
            {
                if (zipCodeEt.Text.Length == 0)
                {
                    zipCodeError.Visibility = ViewStates.Visible;
                    zipCodeError.Text = TranslationService.Instance.GetByKey("account.signup.nordiczipvalidation");
                }
                else
                {
                    zipCodeError.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                if (zipCodeEt.Text.Length < zipCodeMinLength)
                {
                    validData = false;
                    zipCodeError.Visibility = ViewStates.Visible;
                    var errorMessage = TranslationService.Instance.GetByKey("account.signup.pleaseenterzip");
                    // Fills the "#zipminlength" placeholder when present; for example, with a
                    // minimum of 5, entering "123" shows the message with 5 in it.
                    zipCodeError.Text = errorMessage.Contains("#zipminlength") ? errorMessage.Replace("#zipminlength", zipCodeMinLength.ToString()) : errorMessage;
                }
                else
                {
                    zipCodeError.Visibility = ViewStates.Gone;
                }
            }
            // Runs after the length check, so a UK zip can pass the length rule and still fail
            // when ValidateZipCode returns true for the text.
            if (CountryCode == "UK" && ValidateZipCode(zipCodeEt.Text))
            {
                validData = false;
                zipCodeError.Visibility = ViewStates.Visible;
                zipCodeError.Text = TranslationService.Instance.GetByKey("account.signup.ukzipvalidation");
            }
            // A profile whose BusinessId is 0 fails validation unless a business was picked in
            // this session.
            businessTypeError.Visibility = GetVisibilityStatus(mBusinessPosition == -1 && userProfileDetails.BusinessId == 0);
            // Snapshot taken after the name and zip checks, so the catch below can undo only a
            // failure from the business and market step.
            bool validBeforeMarkets = validData;
            try
            {

                List<Shared.Models.Market> markets = new List<Shared.Models.Market>();
                // A business picked this session wins; otherwise the profile's first selected
                // business is used.
                if (mBusinessPosition != -1)
                {
                    mBusinesses.Where(x => x.Id == mBusinesses[mBusinessPosition].Id).FirstOrDefault().IsSelected =
                        true;
                    markets = mBusinesses[mBusinessPosition].Markets;
                }
                else
                {
                    var selectedBusiness = mBusinesses.Where(business => business.IsSelected).ToList()?.FirstOrDefault();
                    markets = selectedBusiness?.Markets;
                }

                // When markets is null this shows the error, and the Where call two lines down
                // then throws, so the catch block decides the final outcome.
                businessTypeError.Visibility = GetVisibilityStatus(markets == null);
                businessTypeError.Text = TranslationService.Instance.GetByKey("account.signup.pleaseselectbusinesstype");

                var marketCount = markets.Where(x => x.IsSelected).ToList().Count();

                // A business that has markets needs at least one of them selected; a business with
                // no markets passes.
                if (markets.Count != 0 && marketCount == 0)
                {
                    businessTypeError.Visibility = GetVisibilityStatus(true);
                    businessTypeError.Text = TranslationService.Instance.GetByKey("account.personalinformation.selectmarkets");
                }
            }
            catch (Exception e)
            {
                // mMarketCount is the selected-market count from the last checkbox click. A
                // non-zero value restores validData to its value before the market check and hides
                // the business error.
                if (mMarketCount != 0)
                {
                    validData = validBeforeMarkets;
                    businessTypeError.Visibility = GetVisibilityStatus(false);
                }
                else if (mBusinessPosition == -1)
                {
                    businessTypeError.Visibility = GetVisibilityStatus(true);
                    businessTypeError.Text = TranslationService.Instance.GetByKey("account.signup.pleaseselectbusinesstype");
                }
                else
                {
                    businessTypeError.Visibility = GetVisibilityStatus(true);
                    businessTypeError.Text = TranslationService.Instance.GetByKey("account.personalinformation.selectmarkets");
                }
            }

            // After a language change the business list is refetched and nothing is selected. The
            // user must pick a business type again before saving, because only BusinessTypeClicked
            // clears mIsReset.
            if (mIsReset)
            {
                businessTypeError.Visibility = GetVisibilityStatus(true);
                businessTypeError.Text = TranslationService.Instance.GetByKey("account.signup.pleaseselectbusinesstype");
            }

            // Saving also needs a connection; offline, a toast is shown and the form keeps its
            // state.
            if (validData)
            {
                if (NorritorApplication.IsInternetAvaialble())
                {
                    ShowProgress();
                    Task t = new Task(UpdateUserInfo);
                    t.Start();
                }
                else
                {
                    Toast.MakeText(this, TranslationService.Instance.GetByKey("account.login.nointernetconnection"), ToastLength.Short).Show();
                }
            }
        }

        /// <summary>
        /// Runs on a background thread started by ValidateFieldsAndSave. It copies the form into
        /// userProfileDetails, sends it, then returns to the UI thread to report the result.
        /// </summary>
        private void UpdateUserInfo()
        {
            userProfileDetails.FirstName = firstNameEt.Text;
            userProfileDetails.LastName = lastNameEt.Text;
            userProfileDetails.EmailAddress = emailAddressTv.Text;
            userProfileDetails.Zip = zipCodeEt.Text;
            userProfileDetails.Languages = mLanguages;
            userProfileDetails.Businesses = mBusinesses;
            try
            {
                // Takes the first selected language; if none is selected, the exception is
                // swallowed and LanguageId keeps its loaded value.
                var selectedLanguage = mLanguages.Where(language => language.IsSelected).FirstOrDefault().Id;
                userProfileDetails.LanguageId = selectedLanguage;
            }
            catch
            {
            }

            string json = JsonConvert.SerializeObject(userProfileDetails);

            bool status = AccountService.Instance.UpdateUser(userProfileDetails);

            RunOnUiThread(() =>
            {
                ShowProgress();
                if (status)
                {
                    // Translations are reloaded for the abbreviation in the stored user
                    // preference, so the screens opened next use the newly saved language.
                    Abbrivation = CountryService.Instance.GetUserPreference().Abbrivation;
                    TranslationService.Instance.GetTranslationsByLangCode(Abbrivation);

                    Toast.MakeText(this,
                            TranslationService.Instance.GetByKey("personalinformation.update"),
                            ToastLength.Short)
                        .Show();
                    Finish();
                    var intent = new Intent(this, typeof(HomeActivity));
                    // ClearTop means that if a HomeActivity is already in the task, the activities
                    // above it, such as the read-only instance of this screen, are closed as well.
                    intent.AddFlags(ActivityFlags.ClearTop);
                    this.StartActivity(intent);
                    HideProgress();
                }
                else
                {
                    HideProgress();
                    Toast.MakeText(
                            this,
                            TranslationService.Instance.GetByKey("personalinformation.update.error"),
                            ToastLength
                                .Short)
                        .Show();
                }
            });
        }

        /// <summary>
        /// Names are added in mLanguages order, so the dialog position in LanguageSelected is also
        /// the list index.
        /// </summary>
        private void LanguageSelectionClick(object sender, EventArgs e)
        {
            List<string> languagesList = new List<string>();
            foreach (var language in mLanguages)
            {
                languagesList.Add(language.Language1);
            }

            ShowDialogWithStrings(languagesList, LanguageSelected);
        }

        /// <summary>
        /// Picking the current language returns with no change. Otherwise the IsSelected flag moves
        /// to the picked language and the label updates. Unless the country code is "NA", the
        /// business list is then refetched for the new language. Any exception hides the progress
        /// and shows the update-error toast.
        /// </summary>
        private void LanguageSelected(object obj, AdapterView.ItemClickEventArgs eventArgs)
        {
            dialog.Dismiss();
            try
            {
                if (mLanguages[eventArgs.Position].Id == (mLanguages.Where(x => x.IsSelected)?.FirstOrDefault()?.Id))
                    return; // If once language is selected, no need to update


                mLanguages.Where(language => language.IsSelected).FirstOrDefault().IsSelected = false;
                mLanguages.Where(x => x.Id == mLanguages[eventArgs.Position].Id).FirstOrDefault().IsSelected = true;
                var currentLanguage = mLanguages.Where(language => language.IsSelected)?.FirstOrDefault();
                languageTv.Text = currentLanguage?.Language1;
                if (userProfileDetails.CountryCode != "NA")
                {
                   // This handler already runs on the UI thread, so the progress shows at once,
                   // before the refetch below.
                   RunOnUiThread(()=> ShowProgress());
                    ResetBusinessType(mLanguages[eventArgs.Position].Id); // country 'Not Assigned' will not have languages, so not refetch business types
                }
            }
            catch (Exception e)
            {
                HideProgress();
                Toast.MakeText(this, TranslationService.Instance.GetByKey("personalinformation.update.error"), ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Called from LanguageSelected on the UI thread, so the fetch below runs synchronously
        /// there. It uses the country from the stored user preference, not from the loaded profile.
        /// With no preference, nothing changes and mIsReset stays as it was.
        /// </summary>
        private void ResetBusinessType(int languageId)
        {
            var userPreference = CountryService.Instance.GetUserPreference();
            if (userPreference != null)
            {
                // Set before the fetch; only a later pick in BusinessTypeClicked clears it, and
                // until then ValidateFieldsAndSave shows the business error.
                mIsReset = true;
                mBusinesses = MasterService.Instance.GetBusiness(userPreference.CountryId, languageId);
                RunOnUiThread(() =>
                {
                    // Clears the old business's market rows and shows the placeholder text,
                    // because no business in the new list is assumed to be selected.
                    FindViewById<LinearLayout>(Resource.Id.marketsLayout).Visibility = ViewStates.Gone;
                    var marketsRootLayout = FindViewById<LinearLayout>(Resource.Id.marketsRootLayout);
                    marketsRootLayout.RemoveAllViews();
                    businessTypeTv.Text = TranslationService.Instance.GetByKey("account.signup.businesstype");
                    businessTypeError.Visibility = GetVisibilityStatus(false);
                    HideProgress();
                });
            }
        }

        /// <summary>
        /// Maps a failed check to a visible error and clears validData as a side effect. Passing
        /// false only hides the view and never sets validData back to true, so a single failure
        /// holds for the rest of the pass.
        /// </summary>
        private ViewStates GetVisibilityStatus(bool state)
        {
            if (state)
            {
                validData = false;
                return ViewStates.Visible;
            }
            else
            {
                return ViewStates.Gone;
            }
        }
    }
}
