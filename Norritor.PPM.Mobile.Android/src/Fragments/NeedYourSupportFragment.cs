/*
 * Runs a support request form: it fills the name and email from the current user and lets the user
 * pick a product, pest and business type from string dialogs. A business type with markets gets
 * tappable market rows, and the Markets list mirrors which rows are ticked. When the "supportobj"
 * argument names a stored request, the form is prefilled from it. Send validates every field, logs
 * an analytics event, saves the form through SupportService, starts a background sync and resets
 * the selections. The fragment also lets the request text scroll inside the ScrollView and keeps
 * the phone field to an optional leading '+' followed by digits.
 */
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Firebase.Analytics;
using Newtonsoft.Json;
using Norritor.PPM.Mobile.Android.Activities;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Norritor.PPM.Mobile.Android.Fragments
{
    public class NeedYourSupportFragment : BaseFragment, View.IOnTouchListener,ITextWatcher
    {
        private const int DIALOG_TYPE_PRODUCT = 1;
        private const int DIALOG_TYPE_PEST = 2;
        private const int DIALOG_TYPE_BUSINESS_MARKET = 3;
        /// <summary>
        /// Markets ticked for the current business type, one entry per ticked market, each tagged
        /// with selectedBusinessId; this list is what gets assigned to SupportRequestForm.Markets
        /// on send.
        /// </summary>
        private List<SupportRequestMarket> Markets = new List<SupportRequestMarket>();
        TextView selectProduct, selectPest, selectBusinessMarket;
        List<Product> products;
        List<Pest> pests;
        List<Business> businesses = new List<Business>();
        LinearLayout businessTypeMarketsLL, marketOptionsLL;
        TextView firstNameError, lastNameError, emailError, phoneNumberError, productError, pestError, businessTypeError, requestError;
        EditText firstNameEt, lastNameEt, emailEt, phoneNumberEt, requestEt;
        SupportRequestForm SupportRequestForm;
        /// <summary>
        /// -1 means nothing picked; validation treats -1 as a missing selection and ResetAllFields
        /// puts all three back to -1.
        /// </summary>
        private int selectedProductId = -1;
        private int selectedPestId = -1;
        private int selectedBusinessId = -1;
        /// <summary>
        /// Set to true whenever a business with markets is shown; nothing in this class sets it
        /// back to false.
        /// </summary>
        bool isMarketsAvailable = false;
        ScrollView parentScrollView;
        SupportRequestForm editedSupportRequest;
        string uniqueid;
        bool isEditSupport = false;
        /// <summary>
        /// Market count of the business last picked from the dialog; it is written only in
        /// BusinessTypeSelected, so a prefilled edit leaves it at 0 until the user picks again.
        /// </summary>
        int marketCount = 0;
        /// <summary>
        /// Shared by ValidateFieldsAndSend and GetVisibilityStatus: the first sets it true, and any
        /// failing check, including each GetVisibilityStatus call with a true state, sets it false.
        /// </summary>
        bool validData;
        private EditText editText;
        /// <summary>
        /// Phone text as it was before the latest edit, captured in BeforeTextChanged so
        /// OnTextChanged can restore it.
        /// </summary>
        private string oldPhoneNumber;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.need_support, container, false);
            // Arguments must be present; GetString gives null when the key is absent, and the form
            // then starts as a new request.
            uniqueid = this.Arguments.GetString("supportobj");
            // InItViews must run before SetDataToViews, which writes into the views it looks up,
            // and SetDataToViews must run before SetCustomExpandViews, which searches the product,
            // pest and business lists it loads.
            InItViews(view);
            SetDataToViews(view);
            if (uniqueid != null)
            {
                editedSupportRequest = SupportService.Instance.GetSupportRequestFormByUniqueId(uniqueid);
                // An unknown id gives no request, and the form then opens empty.
                if (editedSupportRequest != null)
                {
                    SetCustomExpandViews();
                    isEditSupport = true;
                }
            }
            return view;
        }

        private void SetCustomExpandViews()
        {
            // A request with an empty UniqueId is not prefilled.
            if (editedSupportRequest.UniqueId != "")
            {
                phoneNumberEt.Text = editedSupportRequest.Phone;
                requestEt.Text = editedSupportRequest.Request;
                // An id that matches no loaded product leaves the placeholder label and
                // selectedProductId at -1; pests and businesses below behave the same way.
                Product product = products.Where(x => x.Id == editedSupportRequest.ProductId).ToList().FirstOrDefault();
                if (product != null)
                {
                    selectProduct.Text = product.Name;
                    selectedProductId = product.Id;
                }
                Pest pest = pests.Where(x => x.Id == editedSupportRequest.PestId).ToList().FirstOrDefault();
                if (pest != null)
                {
                    selectPest.Text = pest.Name;
                    selectedPestId = pest.Id;
                }
                Business business = businesses.Where(x => x.Id == editedSupportRequest.BusinessId).ToList().FirstOrDefault();
                if (business != null)
                {
                    selectBusinessMarket.Text = business.Name;
                    selectedBusinessId = business.Id;
                    if (business.Markets.Count == 0)
                    {
                        businessTypeMarketsLL.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        businessTypeMarketsLL.Visibility = ViewStates.Visible;
                        isMarketsAvailable = true;
                        // Drops rows and ticks left by any earlier business before building the
                        // rows for this one.
                        marketOptionsLL.RemoveAllViews();
                        Markets.Clear();
                        foreach (Market market in business.Markets)
                        {
                            View marketView = LayoutInflater.Inflate(Resource.Layout.support_market_checkbox_layout, null);
                            TextView marketTv = (TextView)marketView.FindViewById(Resource.Id.support_market_name_tv);
                            marketTv.Tag = market.Id;
                            marketTv.Text = market.Name;
                            // A market row starts ticked only if the stored request already has an
                            // entry with this market id.
                            bool isMarketSelected = editedSupportRequest.Markets.Where(x => x.MarketId == market.Id).FirstOrDefault() != null;
                            // Markets now points at the stored request's own list, so later ticks
                            // and unticks add to or remove from that list.
                            Markets = editedSupportRequest.Markets;
                            if (isMarketSelected)
                            {
                                // Selected is the tick state; BusinessTypeMarketsCheckBoxClick
                                // flips it from here on.
                                marketTv.Selected = true;
                                marketTv.Enabled = true;
                            }
                            marketTv.Click += BusinessTypeMarketsCheckBoxClick;
                            marketOptionsLL.AddView(marketView);
                        }
                    }
                }
            }
        }

        private void InItViews(View view)
        {
            selectProduct = view.FindViewById<TextView>(Resource.Id.select_product_tv);
            selectPest = view.FindViewById<TextView>(Resource.Id.select_pest_tv);
            selectBusinessMarket = view.FindViewById<TextView>(Resource.Id.select_business_type_market_tv);
            businessTypeMarketsLL = view.FindViewById<LinearLayout>(Resource.Id.markets_checkboxes_ll);
            marketOptionsLL = view.FindViewById<LinearLayout>(Resource.Id.support_market_options_ll);
            selectProduct.Click += ProductSelectionClick;
            selectPest.Click += PestSelectionClick;
            selectBusinessMarket.Click += BusinessTypeSelectionClick;
            firstNameEt = view.FindViewById<EditText>(Resource.Id.firstname_et);
            lastNameEt = view.FindViewById<EditText>(Resource.Id.lastname_et);
            emailEt = view.FindViewById<EditText>(Resource.Id.email_et);
            phoneNumberEt = view.FindViewById<EditText>(Resource.Id.phone_number_et);
            requestEt = view.FindViewById<EditText>(Resource.Id.request_et);
            firstNameError = view.FindViewById<TextView>(Resource.Id.firstname_error_tv);
            lastNameError = view.FindViewById<TextView>(Resource.Id.lastname_error_tv);
            emailError = view.FindViewById<TextView>(Resource.Id.email_error_tv);
            phoneNumberError = view.FindViewById<TextView>(Resource.Id.phone_number_error_tv);
            productError = view.FindViewById<TextView>(Resource.Id.product_error_tv);
            pestError = view.FindViewById<TextView>(Resource.Id.pest_error_tv);
            businessTypeError = view.FindViewById<TextView>(Resource.Id.business_type_error_tv);
            requestError = view.FindViewById<TextView>(Resource.Id.request_error_tv);
            parentScrollView = view.FindViewById<ScrollView>(Resource.Id.support_form_sv);
            Button signUpBtn = view.FindViewById<Button>(Resource.Id.send_btn);
            signUpBtn.Click += SignUpButtonClick;
            // The fragment acts as the touch listener for the request field (see OnTouch) and as
            // the text watcher for the phone field (see BeforeTextChanged and OnTextChanged).
            requestEt.SetOnTouchListener(this);
            phoneNumberEt.AddTextChangedListener(this);
        }
        
        private void SetDataToViews(View view)
        {
            // Every label, hint and error message comes from a TranslationService key.
            view.FindViewById<TextView>(Resource.Id.tv_support_request_form_title).Text = TranslationService.Instance.GetByKey("support.supportRequestForm");
            firstNameEt.Hint = TranslationService.Instance.GetByKey("account.signup.firstname");
            lastNameEt.Hint = TranslationService.Instance.GetByKey("account.signup.lastname");
            emailEt.Hint = TranslationService.Instance.GetByKey("account.signup.emailaddress");
            phoneNumberEt.Hint = TranslationService.Instance.GetByKey("support.phonenumber");
            selectBusinessMarket.Text = TranslationService.Instance.GetByKey("support.buisnessmarket");
            selectProduct.Text = TranslationService.Instance.GetByKey("support.product");
            selectPest.Text = TranslationService.Instance.GetByKey("support.pest");
            Button sendBtn = view.FindViewById<Button>(Resource.Id.send_btn);
            sendBtn.Text = TranslationService.Instance.GetByKey("support.send");
            view.FindViewById<TextView>(Resource.Id.request_tv).Text = TranslationService.Instance.GetByKey("support.requestdescription");
            view.FindViewById<TextView>(Resource.Id.markets_tv).Text = TranslationService.Instance.GetByKey("account.signup.selectmarkets");
            firstNameError.Text = TranslationService.Instance.GetByKey("account.signup.pleaseenterfirstname");
            lastNameError.Text = TranslationService.Instance.GetByKey("account.signup.pleaseenterlastname");
            emailError.Text = TranslationService.Instance.GetByKey("account.signup.pleaseenteremail");
            phoneNumberError.Text = TranslationService.Instance.GetByKey("support.enterPhoneNumber");
            productError.Text = TranslationService.Instance.GetByKey("support.selectProduct");
            pestError.Text = TranslationService.Instance.GetByKey("support.selectPest");
            businessTypeError.Text = TranslationService.Instance.GetByKey("account.signup.pleaseselectbusinesstype");
            requestError.Text = TranslationService.Instance.GetByKey("support.enterRequestDesc");


            // The current user is used without a null check, so a signed-in user is expected here.
            AppUser currentUser = AccountService.Instance.GetCurrentUser();
            UserPreference preference = CountryService.Instance.GetUserPreference();
            firstNameEt.Text = currentUser.FirstName;
            lastNameEt.Text = currentUser.LastName;
            emailEt.Text = currentUser.EmailAddress;
            // The selection dialogs list names in the order of these lists, and the selection
            // handlers index them by dialog position, so that order must not change in between.
            products = ProductService.Instance.GetAll(false);
            pests = MasterService.Instance.GetPests();
            // Businesses load only when the user has a LanguageId, but they are filtered by the
            // country and language of the stored preference; without a LanguageId the list stays
            // empty and the dialog shows no entries.
            if (currentUser.LanguageId != null)
            {
                businesses = MasterService.Instance.GetBusiness(preference.CountryId, preference.LanguageId);
            }
        }

        private void ProductSelectionClick(object sender, EventArgs e)
        {
            // Names are added in product order so that a dialog position maps back to
            // products[position] in ProductSelected.
            List<string> productNames = new List<string>();
            foreach (Product product in products)
            {
                productNames.Add(product.Name);
            }
            ((BaseActivity)Activity).ShowDialogWithStrings(productNames, ProductSelected);
        }

        private void PestSelectionClick(object sender, EventArgs e)
        {
            List<string> pestNames = new List<string>();
            foreach (Pest pest in pests)
            {
                pestNames.Add(pest.Name);
            }
            ((BaseActivity)Activity).ShowDialogWithStrings(pestNames, PestSelected);
        }

        private void BusinessTypeSelectionClick(object sender, EventArgs e)
        {
            List<string> businessTypes = new List<string>();
            // A null list shows no dialog at all.
            if (businesses == null) return;
            foreach (Business business in businesses)
            {
                businessTypes.Add(business.Name);
            }
            ((BaseActivity)Activity).ShowDialogWithStrings(businessTypes, BusinessTypeSelected);
        }

        private void ProductSelected(object obj, AdapterView.ItemClickEventArgs eventArgs)
        {
            ((BaseActivity)Activity).dialog.Dismiss();
            // Position is the row tapped in the dialog built by ProductSelectionClick, taken from
            // the same list order.
            Product product = products[eventArgs.Position];
            selectProduct.Text = product.Name;
            selectedProductId = product.Id;
        }

        private void PestSelected(object obj, AdapterView.ItemClickEventArgs eventArgs)
        {
            ((BaseActivity)Activity).dialog.Dismiss();
            Pest pest = pests[eventArgs.Position];
            selectPest.Text = pest.Name;
            selectedPestId = pest.Id;
        }

        private void BusinessTypeSelected(object obj, AdapterView.ItemClickEventArgs eventArgs)
        {
            ((BaseActivity)Activity).dialog.Dismiss();
            if (businesses == null) return;
            Business business = businesses[eventArgs.Position];
            selectBusinessMarket.Text = business.Name;
            selectedBusinessId = business.Id;
            // Stored for ValidateFieldsAndSend, which then requires at least one ticked market
            // when this is positive.
            marketCount =business.Markets.Count;
            if (business.Markets.Count == 0)
            {
                businessTypeMarketsLL.Visibility = ViewStates.Gone;
                // Clearing here keeps ticks from a previously chosen business out of the request.
                Markets.Clear();
            }
            else
            {
                businessTypeMarketsLL.Visibility = ViewStates.Visible;
                isMarketsAvailable = true;
                marketOptionsLL.RemoveAllViews();
                Markets.Clear();
                foreach (Market market in business.Markets)
                {
                    // Each freshly built row starts unticked, and its Tag holds the market id that
                    // the click handler reads back.
                    View marketView = LayoutInflater.Inflate(Resource.Layout.support_market_checkbox_layout, null);
                    TextView marketTv = (TextView)marketView.FindViewById(Resource.Id.support_market_name_tv);
                    marketTv.Tag = market.Id;
                    marketTv.Text = market.Name;
                    marketTv.Click += BusinessTypeMarketsCheckBoxClick;
                    marketOptionsLL.AddView(marketView);
                }
            }
        }

        private void BusinessTypeMarketsCheckBoxClick(object sender, EventArgs e)
        {
            TextView marketTv = (TextView)sender;
            // Toggles the tick and keeps Markets in step: tapping the row for market 7 once adds
            // {MarketId 7, BusinessId selectedBusinessId}, and tapping it again removes the first
            // entry whose MarketId is 7.
            marketTv.Selected = !marketTv.Selected;
            if (marketTv.Selected)
            {
                SupportRequestMarket supportRequestMarket = new SupportRequestMarket();
                supportRequestMarket.MarketId = (int)marketTv.Tag;
                supportRequestMarket.BusinessId = selectedBusinessId;
                Markets.Add(supportRequestMarket);
            }
            else
            {
                SupportRequestMarket supportRequestMarket = Markets.Where(x => x.MarketId == (int)marketTv.Tag).FirstOrDefault();
                if (supportRequestMarket != null)
                {
                    Markets.Remove(supportRequestMarket);
                }
            }
        }
        private void SignUpButtonClick(object sender, EventArgs e)
        {
            ValidateFieldsAndSend();
        }

        private void ShowKeyBoard(EditText editText)
        {
            // Opens the soft keyboard for the field that just took focus.
            InputMethodManager inputMethodManager = (InputMethodManager)Context?.GetSystemService(global::Android.Content.Context.InputMethodService);
            inputMethodManager.ShowSoftInput(editText, ShowFlags.Implicit);
        }

        private void ValidateFieldsAndSend()
        {
            ((BaseActivity)Activity).HideKeyboard();
            // Every check below can clear validData, either directly or through
            // GetVisibilityStatus, so the form is sent only if none of them fails.
            validData = true;
            // When markets have been shown for a chosen business, the business error text switches
            // to the pick-markets message; its visibility is settled again further down.
            if (selectedBusinessId != -1 && isMarketsAvailable)
            {
                businessTypeError.Visibility = GetVisibilityStatus((Markets.Count == 0 && marketCount>0));
                businessTypeError.Text = TranslationService.Instance.GetByKey("account.signup.pleaseselectmarkets");
            }

            // An empty email takes focus, opens the keyboard and shows the enter-valid-email text.
            if (TextUtils.IsEmpty(emailEt.Text))
            {
                validData = false;
                emailEt.Focusable = true;
                emailEt.RequestFocus();
                emailEt.SetCursorVisible(true);
                ShowKeyBoard(emailEt);
                emailError.Visibility = ViewStates.Visible;
                emailError.Text = TranslationService.Instance.GetByKey("account.signup.pleaseentervalidemail"); ;
            }
            // A phone that is entered but too short shows the ten-digit message; an empty phone
            // keeps whatever error text was set earlier.
            if (!TextUtils.IsEmpty(phoneNumberEt.Text.ToString()) && !IsValidPhoneNumber(phoneNumberEt.Text))
            {
                firstNameEt.SetCursorVisible(false);
                validData = false;
                phoneNumberError.Visibility = ViewStates.Visible;
                phoneNumberError.Text = TranslationService.Instance.GetByKey("support.enterTenDigitPhone");
                phoneNumberEt.Focusable = true;
                phoneNumberEt.SetCursorVisible(true);
                phoneNumberEt.RequestFocus();
                ShowKeyBoard(phoneNumberEt);
            }
            // Fields are checked from bottom to top, and each failing field requests focus, so the
            // topmost failing field ends up holding focus.
            requestError.Visibility = GetVisibilityStatus(TextUtils.IsEmpty(requestEt.Text), requestEt);
            // The phone is required: "12345" (5 characters) fails, "123456" passes, "+12345" fails
            // and "+123456" passes, as IsValidPhoneNumber counts the '+'.
            phoneNumberError.Visibility = GetVisibilityStatus(TextUtils.IsEmpty(phoneNumberEt.Text) || !IsValidPhoneNumber(phoneNumberEt.Text), phoneNumberEt);
            emailError.Visibility = GetVisibilityStatus(TextUtils.IsEmpty(emailEt.Text), emailEt);
            lastNameError.Visibility = GetVisibilityStatus(TextUtils.IsEmpty(lastNameEt.Text), lastNameEt);
            firstNameError.Visibility = GetVisibilityStatus(TextUtils.IsEmpty(firstNameEt.Text), firstNameEt);
            // Product and pest are plain selections with no field to focus, so only their error
            // labels change.
            productError.Visibility = GetVisibilityStatus(selectedProductId == -1);
            pestError.Visibility = GetVisibilityStatus(selectedPestId == -1);
            // marketCount holds the market count of the business type last picked from the dialog. When
            // that count is positive, at least one market must be ticked; otherwise only a chosen
            // business type is required.
            if (marketCount > 0) { 
            businessTypeError.Visibility = GetVisibilityStatus(Markets.Count == 0);
            }
            else
            {
                businessTypeError.Visibility = GetVisibilityStatus(selectedBusinessId == -1);
            }
           

            if (validData)
            {
                // The analytics bundle carries the email and the three ids as strings, and an id
                // is -1 when nothing was picked.
                Bundle bundle = new Bundle();
                bundle.PutString("email_address", emailEt.Text);
                bundle.PutString("product_id", selectedProductId.ToString());
                bundle.PutString("pest_id", selectedPestId.ToString());
                bundle.PutString("business_id", selectedBusinessId.ToString());
                var firebaseAnalytics = FirebaseAnalytics.GetInstance(this.Activity);
                firebaseAnalytics.LogEvent("support_request", bundle);

                SupportRequestForm = new SupportRequestForm();
                SupportRequestForm.FirstName = firstNameEt.Text;
                SupportRequestForm.LastName = lastNameEt.Text;
                SupportRequestForm.Email = emailEt.Text;
                SupportRequestForm.Phone = phoneNumberEt.Text;
                SupportRequestForm.ProductId = selectedProductId;
                SupportRequestForm.PestId = selectedPestId;
                SupportRequestForm.BusinessId = selectedBusinessId;
                SupportRequestForm.Request = requestEt.Text;
                SupportRequestForm.Markets = Markets;
                // The form is stored marked as saved and synced, with a UTC modification time.
                SupportRequestForm.IsSaved = true;
                SupportRequestForm.IsSynced = true;
                SupportRequestForm.ModifiedOn = DateTime.UtcNow;
                if (editedSupportRequest != null)
                {
                    // An edit carries the stored request's UniqueId into the new form; clearing
                    // editedSupportRequest means a later send from this fragment carries no id
                    // from it.
                    SupportRequestForm.UniqueId = editedSupportRequest.UniqueId;
                    editedSupportRequest = null;
                }
                var suppoData = JsonConvert.SerializeObject(SupportRequestForm);

                // The request is saved locally first, then a task is started for the server sync
                // without waiting for it, so the form resets and the alert shows at once.
                SupportService.Instance.SaveSupportRequest(SupportRequestForm);
                var callbackTask = new Task(SyncDataToServer);
                callbackTask.Start();
                ResetAllFields();
                ((BaseActivity)Activity).ShowAlertDailog(TranslationService.Instance.GetByKey("alert.requestSubmitted"));

            }
        }

        /// <summary>
        /// Runs on the task started after a save and asks SupportService to sync the stored
        /// requests.
        /// </summary>
        private async void SyncDataToServer()
        {
            var results = SupportService.Instance.SyncSupportRequests();
        }
        /// <summary>
        /// Only the request-specific fields are cleared; the name and email fields keep what they
        /// hold, ready for another request.
        /// </summary>
        private void ResetAllFields()
        {
            

            phoneNumberEt.Text = "";
            selectProduct.Text = TranslationService.Instance.GetByKey("support.product");
            selectPest.Text = TranslationService.Instance.GetByKey("support.pest");
            selectBusinessMarket.Text = TranslationService.Instance.GetByKey("support.buisnessmarket");
            requestEt.Text = "";
            businessTypeMarketsLL.Visibility = ViewStates.Gone;
            Markets.Clear();
            selectedProductId = -1;
            selectedPestId = -1;
            selectedBusinessId = -1;
            // Returns the form to the top so the next request starts at the first field.
            parentScrollView.ScrollTo(0, 0);
        }

        /// <summary>
        /// Maps a true error state to Visible and false to Gone, with side effects: an error also
        /// clears validData and, if a field is given, makes it focusable and moves focus to it.
        /// </summary>
        private ViewStates GetVisibilityStatus(bool state, EditText editText=null)
        {
            if (state)
            {
                validData = false;
                if (editText != null)
                {
                    editText.Focusable = true;
                    editText.FocusableInTouchMode = true;
                    editText.RequestFocus();
                }
                return ViewStates.Visible;
            }
            else
                return ViewStates.Gone;
        }

        /// <summary>
        /// While the request field has focus, this asks the parent chain, up to the ScrollView, not
        /// to intercept touches, so drags scroll the multi-line text instead of the form.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            // Ok, we want to be able to scroll textview
            // soo disable touch events in the parent (ScrollView)
            if (requestEt.HasFocus)
            {
                v.Parent.RequestDisallowInterceptTouchEvent(true);
                switch (e.Action & MotionEventActions.Mask)
                {
                    case MotionEventActions.Scroll:
                        // if we need stop consuming
                        v.Parent.RequestDisallowInterceptTouchEvent(false);
                        return true;
                }
            }

            // Returning false leaves the touch for the EditText's own handling, such as placing
            // the cursor.
            return false;
        }

        /// <summary>
        /// The length rule counts every character, '+' included: with a '+' at least 7 characters
        /// are needed, otherwise at least 6.
        /// </summary>
        public bool IsValidPhoneNumber(string phoneNumber)
        {
            if (phoneNumber.Contains('+'))
            {
                return phoneNumber.Length > 6;
            }
            return phoneNumber.Length > 5;
        }

        public void AfterTextChanged(IEditable s)
        {
        }

        public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {
            Console.WriteLine("before text " + s?.ToString());
            // Taken before each change so that OnTextChanged can revert an edit it rejects.
            oldPhoneNumber = s.ToString();
        }

        /// <summary>
        /// Accepts text whose first character is a digit or '+' and whose other characters are all
        /// digits: "+12" stays, "a12" reverts to the old text, and "12a" reverts with the cursor
        /// moved to the end. A single character passes the rest check because the remaining string
        /// is empty, so a lone '+' or digit is kept. Setting Text here fires the watcher again,
        /// this time with the restored text.
        /// </summary>
        public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
            string string_value = s.ToString();
            if (string_value.Length > 0)
            {
                string subString = string_value.Remove(0, 1);
                if (TextUtils.IsDigitsOnly(subString))
                {
                    if (!TextUtils.IsDigitsOnly(string_value.ElementAt(0).ToString()) && !string_value.ElementAt(0).Equals('+'))
                    {
                        phoneNumberEt.Text = oldPhoneNumber;
                    }
                }
                else
                {
                    phoneNumberEt.Text = oldPhoneNumber;
                    phoneNumberEt.SetSelection(phoneNumberEt.Text.Length);
                }
            }

        }
    }
}
