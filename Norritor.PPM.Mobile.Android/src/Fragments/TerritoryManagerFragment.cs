/*
 * Lets the user look up territory managers and call or e-mail them from a result list. When a
 * feature check passes, the search inputs are hidden and every manager returned for an empty zip
 * code and state id 0 is listed at once. That list sits under the territory's introduction and any
 * additional information. Otherwise a spinner of state names, headed by a translated prompt, and a
 * five-digit numeric zip field both feed OnSearchResult. It picks a query from which inputs are
 * set, refreshes mResultList and the shared SearchResultsAdapter, and switches between the results
 * and a not-found message.
 */
using System;
using System.Collections.Generic;
using AndroidX.RecyclerView.Widget;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Norritor.PPM.Mobile.Android.Activities;
using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared.Helpers;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;

namespace Norritor.PPM.Mobile.Android.Fragments
{
    public class TerritoryManagerFragment : BaseFragment, View.IOnTouchListener, AdapterView.IOnItemSelectedListener, TextView.IOnEditorActionListener, ITextWatcher
    {
        /// <summary>
        /// Spinner items: the prompt at index 0, followed by the state names in the order of
        /// states, so spinner position n maps to states[n - 1].
        /// </summary>
        private List<string> mPlacesList = new List<string>();
        private EditText mPinCodeEditText;
        private Spinner mPlaceSpinner;
        private TextView mSeachByResultTextView;
        private RecyclerView mSearchResultsRecyclerView;
        private SearchResultsAdapter mSearchResultsAdapter;
        /// <summary>
        /// Text of the current spinner item; it is compared with the translated prompt to tell
        /// whether a state is chosen.
        /// </summary>
        private string spinnerText = string.Empty;
        private ArrayAdapter<string> mPlaceArrayAdapter;
        /// <summary>
        /// Id of the last chosen state; choosing the prompt again does not reset it, but the search
        /// paths for the prompt pass 0 instead.
        /// </summary>
        private int selectedStateId = 0;
        /// <summary>
        /// Shared with the adapter; OnLinkClick indexes it by the tapped position, so it has to be
        /// the list the adapter currently shows.
        /// </summary>
        private List<TerritoryManager> mResultList;
        private List<State> states;
        private TextView mResultsNotFound;


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_support_territory_manager_detail, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            InitViews(view);
            // The fragment's OnTouch handles touches on the root view, hiding the keyboard when
            // the user taps outside the fields.
            view.SetOnTouchListener(this);
        }

        private void InitViews(View view)
        {
            mPinCodeEditText = view.FindViewById<EditText>(Resource.Id.pincode_edit_text);
            mPlaceSpinner = view.FindViewById<Spinner>(Resource.Id.places_spinner);
            mSeachByResultTextView = view.FindViewById<TextView>(Resource.Id.search_by_result_text_view);
            mSearchResultsRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.search_results_rv);
            mResultsNotFound = view.FindViewById<TextView>(Resource.Id.results_not_found);

            view.FindViewById<TextView>(Resource.Id.territory_header_text_view).Text = TranslationService.Instance.GetByKey("support.teritoryManagerHeader");
            mPinCodeEditText.Hint = TranslationService.Instance.GetByKey("support.searchByZipCode");
            view.FindViewById<TextView>(Resource.Id.or_text_view).Text = TranslationService.Instance.GetByKey("account.or");

            // Starts empty so the adapter has a list before any search runs.
            mResultList = new List<TerritoryManager>();
            mSearchResultsAdapter = new SearchResultsAdapter();
            mSearchResultsAdapter.MTerritoryManagerList = mResultList;
            // Removing before adding keeps OnLinkClick subscribed to the adapter only once.
            mSearchResultsAdapter.ItemClick -= OnLinkClick;
            mSearchResultsAdapter.ItemClick += OnLinkClick;

            if (FeatureService.Instance.IsTerritoryManagerForNonNA())
            {
                var parentLayout = view.FindViewById<LinearLayout>(Resource.Id.parent_layout);
                // Stops child views from taking focus in this mode, where no input field is shown.
                parentLayout.DescendantFocusability = DescendantFocusability.BlockDescendants;

                // When a territory is available, its introduction replaces the translated header
                // set above; the additional-information heading and text appear only if that text
                // is not blank.
                if (MasterService.Instance.GetTerritory() != null)
                {
                    view.FindViewById<TextView>(Resource.Id.territory_header_text_view).Text = MasterService.Instance.GetTerritory().Introduction;

                    if (! string.IsNullOrWhiteSpace(MasterService.Instance.GetTerritory().AdditionalInformation))
                    {
                        view.FindViewById<TextView>(Resource.Id.additional_info_heading_text_view).Visibility = ViewStates.Visible;
                        view.FindViewById<TextView>(Resource.Id.additional_info_text_view).Visibility = ViewStates.Visible;
                        view.FindViewById<TextView>(Resource.Id.additional_info_heading_text_view).Text = TranslationService.Instance.GetByKey("support.additionalInformation");
                        view.FindViewById<TextView>(Resource.Id.additional_info_text_view).Text = MasterService.Instance.GetTerritory().AdditionalInformation;
                    }
                }

                mPinCodeEditText.Visibility = ViewStates.Gone;
                view.FindViewById<TextView>(Resource.Id.or_text_view).Visibility = ViewStates.Gone;
                view.FindViewById<FrameLayout>(Resource.Id.spinner_holder).Visibility = ViewStates.Gone;
                // An empty zip and state id 0 ask for managers without a filter; the adapter gets
                // the list only when it has rows, and otherwise the not-found text is shown.
                mResultList = MasterService.Instance.GetTerritoryManagers(string.Empty, 0);
                if (mResultList.Count == 0)
                {
                    mResultsNotFound.Visibility = ViewStates.Visible;
                    mResultsNotFound.Text = TranslationService.Instance.GetByKey("support.teritoryManagerNotFound");
                    mSeachByResultTextView.Visibility = ViewStates.Gone;
                    mSearchResultsRecyclerView.Visibility = ViewStates.Gone;
                }
                else
                {
                    mSearchResultsAdapter.MTerritoryManagerList = mResultList;
                    mSearchResultsAdapter.NotifyDataSetChanged();
                    mSeachByResultTextView.Visibility = ViewStates.Gone;
                    mResultsNotFound.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                states = MasterService.Instance.GetStates();
                mPlacesList = new List<string>();
                // The prompt takes position 0, so choosing it means no state filter.
                mPlacesList.Add(TranslationService.Instance.GetByKey("support.searchByState"));
                foreach (var value in states)
                {
                    mPlacesList.Add(value.Name);
                }

                mPlaceArrayAdapter = new ArrayAdapter<string>(Activity, Resource.Layout.spinner_item_layout, mPlacesList);
                mPlaceArrayAdapter.SetDropDownViewResource(Resource.Layout.spinner_item_layout);
                mPlaceSpinner.Adapter = mPlaceArrayAdapter;
                mPlaceSpinner.OnItemSelectedListener = this;
                mPinCodeEditText.SetOnEditorActionListener(this);
                // The watcher searches after every edit, so results update while typing; pressing
                // Done on the keyboard also searches.
                mPinCodeEditText.AddTextChangedListener(this);
                mPinCodeEditText.InputType = global::Android.Text.InputTypes.ClassNumber;
                // Caps the zip at five characters, while ClassNumber asks for a numeric keyboard.
                mPinCodeEditText.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(5) });
            }

            mSearchResultsRecyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
            mSearchResultsRecyclerView.NestedScrollingEnabled = false;
            mSearchResultsRecyclerView.SetAdapter(mSearchResultsAdapter);
        }

        public void OnItemSelected(AdapterView parent, View view, int position, long id)
        {
            spinnerText = parent.GetItemAtPosition(position).ToString();
            // Position 0 is the prompt and keeps the earlier state id; for example, position 3
            // picks states[2].
            if (position > 0)
            {
                var state = states[position - 1];
                selectedStateId = state.Id;
            }
            OnSearchResult();
        }

        public bool OnEditorAction(TextView v, [GeneratedEnum] global::Android.Views.InputMethods.ImeAction actionId, KeyEvent e)
        {
            // Returning false for other actions lets the default key handling go on.
            if (actionId != global::Android.Views.InputMethods.ImeAction.Done)
                return false;

            ((BaseActivity)Activity).HideKeyboard();
            OnSearchResult();
            return true;
        }

        public void OnNothingSelected(AdapterView parent)
        {
        }

        public void AfterTextChanged(IEditable s)
        {
            OnSearchResult();
        }

        void OnLinkClick(object obj, SearchResultsAdapterClickEventArgs args)
        {
            var pos = args.Position;
            var mTerritoryManager = mResultList[pos];
            switch (args.Link)
            {
                // A telephone tap dials the manager's phone and an e-mail tap opens mail to the
                // manager's address; other link types do nothing.
                case UITextViewLinkType.TELEPHONE:
                    string phoneNumber = mTerritoryManager.Phone;
                    AppUtils.MakePhoneCall((BaseActivity)Activity, phoneNumber);
                    break;
                case UITextViewLinkType.EMAIL:
                    AppUtils.SendMail((BaseActivity)Activity, mTerritoryManager.EmailAddress);
                    break;
            }
        }

        private void OnSearchResult()
        {
            string searchParam = mPinCodeEditText.Text;
            string resultHeader = TranslationService.Instance.GetByKey("support.resultsBy") + " ";
            // Four cases come from whether a zip is typed and whether the spinner shows the
            // prompt, and together they cover every combination. Zip only searches by zip with
            // state 0, a state only searches by state id, and both search by both. Neither hides
            // the header and list and returns without a query.
            if (!TextUtils.IsEmpty(searchParam) && spinnerText.Equals(TranslationService.Instance.GetByKey("support.searchByState")))
            {
                resultHeader += searchParam;
                mResultList = MasterService.Instance.GetTerritoryManagers(searchParam, 0);
            }
            else if (TextUtils.IsEmpty(searchParam) && !spinnerText.Equals(TranslationService.Instance.GetByKey("support.searchByState")))
            {
                resultHeader += spinnerText;
                mResultList = MasterService.Instance.GetTerritoryManagers(string.Empty, selectedStateId);
            }
            else if (!TextUtils.IsEmpty(searchParam) && !spinnerText.Equals(TranslationService.Instance.GetByKey("support.searchByState")))
            {
                // For example, state "A" with zip "12345" gives the translated prefix, a space,
                // then "A, 12345".
                resultHeader += spinnerText + ", " + searchParam;
                mResultList = MasterService.Instance.GetTerritoryManagers(searchParam, selectedStateId);
            }
            else if (TextUtils.IsEmpty(searchParam) && spinnerText.Equals(TranslationService.Instance.GetByKey("support.searchByState")))
            {
                mSeachByResultTextView.Visibility = ViewStates.Gone;
                mSearchResultsRecyclerView.Visibility = ViewStates.Gone;
                return;
            }

            if (mResultList.Count == 0)
            {
                mResultsNotFound.Visibility = ViewStates.Visible;
                mResultsNotFound.Text = TranslationService.Instance.GetByKey("support.teritoryManagerNotFound");
                mSeachByResultTextView.Visibility = ViewStates.Gone;
                mSearchResultsRecyclerView.Visibility = ViewStates.Gone;
            }
            else
            {
                mResultsNotFound.Visibility = ViewStates.Gone;
                mSeachByResultTextView.Visibility = ViewStates.Visible;
                mSearchResultsRecyclerView.Visibility = ViewStates.Visible;
                // Newlines are removed so the header stays on one line even if a state name or the
                // typed text contains one.
                mSeachByResultTextView.Text = resultHeader.Replace("\n", string.Empty);
                // Handing over the new list and notifying redraws the adapter from the same list
                // that OnLinkClick reads.
                mSearchResultsAdapter.MTerritoryManagerList = mResultList;
                mSearchResultsAdapter.NotifyDataSetChanged();
            }
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            ((BaseActivity)Activity).HideKeyboard();
            // Returning true consumes the touch so it is not passed on.
            return true;
        }

        /// <summary>
        /// Required by ITextWatcher; only AfterTextChanged does any work.
        /// </summary>
        public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {
        }

        public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
        }
    }

}
