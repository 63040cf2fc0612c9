/*
 * Lets the user pick a country from a two-column grid, filter it by name prefix, and then go on to
 * either language selection or the main screen. OnCreate wires up the views and the adapter, then
 * loads countries on a background task that hands its results back to the UI thread. The fields
 * mGetCountries, SearchedCountryList and IsSearchedFilter together decide which list the adapter
 * shows and which list a tapped position indexes, so they must change together. mCountryId holds
 * the chosen country, with -1 meaning none, and NavigateToNext uses it to choose the next screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using AndroidX.RecyclerView.Widget;

using Norritor.PPM.Mobile.Android.Account;
using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;

using Firebase.Analytics;

namespace Norritor.PPM.Mobile.Android.Activities
{
    /// <summary>
    /// SingleTask launch mode keeps a single instance of this screen in its task, so launching it
    /// again reuses the existing instance instead of stacking a new one.
    /// </summary>
    [Activity(Label = "SelectCountryActivity",
      Theme = "@style/SecondaryTheme",
     ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait,
     LaunchMode = global::Android.Content.PM.LaunchMode.SingleTask
 )]
    public class SelectCountryActivity : BaseActivity
    {
        TranslationService service = TranslationService.Instance;
        EditText searchEditText;
        ImageView cancelIcon;
        /// <summary>
        /// Holds the full country list from CountryService. It starts empty, so any lookup or
        /// search made before loading finishes sees no items.
        /// </summary>
        private List<Country> mGetCountries = new List<Country>();
        /// <summary>
        /// Holds the subset matching the current search text; while IsSearchedFilter is true,
        /// tapped positions index this list.
        /// </summary>
        private List<Country> SearchedCountryList = new List<Country>();
        /// <summary>
        /// Holds the Id of the chosen country, or -1 while none is chosen; NavigateToNext and
        /// OnBackPressed both read it.
        /// </summary>
        private int mCountryId = -1;
        private TextView mNotFoundTextViewView;
        private RecyclerView mCountryRecyclerView;
        private SelectCountryAdapter mCountryListAdapter;
        private int mPosition = -1;
        private int mSearchedPosition = -1;
        /// <summary>
        /// True while the adapter shows SearchedCountryList rather than mGetCountries.
        /// </summary>
        private bool IsSearchedFilter = false;
        private string ScreenName = "Selecy Country Screen";
        /// <summary>
        /// Views and the adapter are set up before loading starts, because GetCountryList writes
        /// into the adapter when it completes.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_select_country);
            InitToolbar();
            SetTitle(TranslationService.Instance.GetByKey("country.selectcountry.chooseyourcountry.text"));
            InitViews();
            SetRecyclerView();
            SetScreenNameAnalytics(this, ScreenName);
            // When a network is available, shows the spinner and loads countries off the UI
            // thread; the Task is created and then started explicitly.
            if (IsNetworkAvailable(this))
            {
                RunOnUiThread(() => ShowProgress());
                Task t = new Task(GetCountryList);
                t.Start();
            }
            else
            {
                // Without a network nothing is loaded, so the grid stays empty; the toast appears
                // only when the application-level check also reports no internet.
                if (!NorritorApplication.IsInternetAvaialble())
                {
                    Toast.MakeText(this, service.GetByKey("account.login.nointernetconnection"), ToastLength.Short).Show();
                }
            }
        }
        public void InitViews()
        {
            var next = FindViewById<ImageView>(Resource.Id.textViewNext);
            next.Click += OnNextClick;
            var chooseCountryTextViewView = FindViewById<TextView>(Resource.Id.chooseCountryTextView);
            var translatedTitle = TranslationService.Instance.GetByKey("country.selectcountry.chooseyourcountry.text");
            // This comparison treats a key returned unchanged by GetByKey as having no
            // translation, and shows an English default in that case.
            if (translatedTitle.Equals("country.selectcountry.chooseyourcountry.text"))
                chooseCountryTextViewView.Text = "Choose Your Country";
            else
                chooseCountryTextViewView.Text = translatedTitle;
            mNotFoundTextViewView = FindViewById<TextView>(Resource.Id.notFoundTextView);
            searchEditText = FindViewById<EditText>(Resource.Id.searchEditText);
            var back = TranslationService.Instance.GetByKey("country.selectcountry.country.text");
            if (back.Equals("country.selectcountry.country.text"))
                searchEditText.Hint = "Country";
            else
                searchEditText.Hint = back;
            cancelIcon = FindViewById<ImageView>(Resource.Id.cancelIcon);
            cancelIcon.Click += CancelIconClick;
            // Every text change reruns the filter, including clearing the field, which puts the
            // full list back.
            searchEditText.AfterTextChanged += delegate
            {
                searchProducts(searchEditText.Text);
            }; ;
        }

        /// <summary>
        /// Clears the search, hides the keyboard and restores the full list. Setting Text to empty
        /// also fires AfterTextChanged, so searchProducts runs with an empty string and resets
        /// IsSearchedFilter.
        /// </summary>
        private void CancelIconClick(object objext, EventArgs eventArgs)
        {
            searchEditText.Text = "";
            InputMethodManager inputMethodManager = (InputMethodManager)searchEditText.Context.GetSystemService(Context.InputMethodService);
            inputMethodManager.HideSoftInputFromWindow(searchEditText.WindowToken, 0);
            cancelIcon.Visibility = ViewStates.Gone;
            mNotFoundTextViewView.Visibility = ViewStates.Gone;
            mCountryListAdapter.CountriesList = mGetCountries;
            mCountryListAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Sets up a two-column grid and routes item taps to OnListItemClick.
        /// </summary>
        public void SetRecyclerView()
        {
            //init recyclerview and add click event
            mCountryListAdapter = new SelectCountryAdapter();
            mCountryRecyclerView = FindViewById<RecyclerView>(Resource.Id.countryrecyclerview);
            mCountryRecyclerView.SetLayoutManager(new GridLayoutManager(this, 2));
            mCountryListAdapter.ItemClick += OnListItemClick;
            mCountryRecyclerView.SetAdapter(mCountryListAdapter);
        }
        /// <summary>
        /// Runs on a background thread. It reads the preselected CountryId extra (default -1) and
        /// marks it in the adapter, fetches the list synchronously, then switches to the UI thread
        /// for all view changes.
        /// </summary>
        private void GetCountryList()
        {
            if (Intent != null)
            {
                mCountryId = Intent.GetIntExtra("CountryId", -1);
                SetSelectedCountry();
            }
            mGetCountries = CountryService.Instance.GetCountriesList();
            RunOnUiThread(() =>
            {
                HideProgress();
                // An empty result hides the grid and shows the translated not-found message in its
                // place.
                if (mGetCountries.Count == 0)
                {
                    mCountryRecyclerView.Visibility = ViewStates.Gone;
                    mNotFoundTextViewView.Visibility = ViewStates.Visible;
                    mNotFoundTextViewView.Text = TranslationService.Instance.GetByKey("country.selectcountry.nocountryfound");
                }
                else
                {
                    mNotFoundTextViewView.Visibility = ViewStates.Gone;
                    mCountryRecyclerView.Visibility = ViewStates.Visible;
                    mCountryListAdapter.CountriesList = mGetCountries;
                    mCountryListAdapter.NotifyDataSetChanged();
                }
            });
        }
        /// <summary>
        /// Stores the position in mGetCountries of the country whose Id equals mCountryId, or -1
        /// from FindIndex when none matches, together with that Id, so the adapter can mark it.
        /// </summary>
        private void SetSelectedCountry()
        {
            var index = mGetCountries.FindIndex(x => x.Id == mCountryId);
            mCountryListAdapter.mSelectedPosition = index;
            mCountryListAdapter.mSelectedCountryId = mCountryId;
        }
        /// <summary>
        /// The tapped position refers to whichever list the adapter currently shows, so
        /// IsSearchedFilter decides which list is indexed. For example, after typing a prefix,
        /// position 0 is the first match, not the first country overall.
        /// </summary>
        private void OnListItemClick(object obj, CountryClickEventArgs eventArgs)
        {
            if (IsSearchedFilter)
            {
                mPosition = eventArgs.Position;
                mCountryId = SearchedCountryList[eventArgs.Position].Id;
                mCountryListAdapter.mSelectedPosition = eventArgs.Position;
                mCountryListAdapter.mSelectedCountryId = mCountryId;
                mCountryListAdapter.NotifyDataSetChanged();
                var bundle = new Bundle();
                bundle.PutString("country_id", mCountryId.ToString());
                bundle.PutString("country_name", SearchedCountryList[eventArgs.Position].Name);
                // Logs a pick made from a filtered list as a product_search analytics event that
                // carries the country id and name.
                FirebaseAnalytics.GetInstance(this).LogEvent("product_search", bundle);
            }
            else
            {
                mPosition = eventArgs.Position;
                mCountryId = mGetCountries[eventArgs.Position].Id;
                mCountryListAdapter.mSelectedPosition = eventArgs.Position;
                mCountryListAdapter.mSelectedCountryId = mCountryId;
                mCountryListAdapter.NotifyDataSetChanged();
            }
        }
        private void OnNextClick(object obj, System.EventArgs eventArgs)
        {
           
            NavigateToNext();
           
        }
        /// <summary>
        /// Checks connectivity first, then whether a country is selected, then chooses the next
        /// screen from that country's IsLanguageShow flag.
        /// </summary>
        private void NavigateToNext()
        {
            try
            {
                if (!NorritorApplication.IsInternetAvaialble())
                {
                    Toast.MakeText(this, service.GetByKey("account.login.nointernetconnection"), ToastLength.Short).Show();
                    return;
                }
                // With no selection, the prompt is shown both in the not-found text view and as a
                // toast.
                if (mCountryId == -1)
                {
                    var selectcountry = TranslationService.Instance.GetByKey("country.selectcountry.pleaseselectcountry");
                    if (selectcountry.Equals("country.selectcountry.pleaseselectcountry"))
                    {
                        mNotFoundTextViewView.Text = "Please select country";
                        Toast.MakeText(this, "Please select country", ToastLength.Short).Show();
                    }
                    else
                    {
                        mNotFoundTextViewView.Text = selectcountry;
                        Toast.MakeText(this, selectcountry, ToastLength.Short).Show();
                    }
                }
                else
                {
                    // Looks the country up in the full list, so a pick made while filtering still
                    // resolves.
                    var country = mGetCountries.Where(x => x.Id == mCountryId).Select(x => x).FirstOrDefault();
                    // Countries flagged IsLanguageShow go to language selection along with their
                    // Id; all others skip that step.
                    if (country != null && country.IsLanguageShow)
                    {
                        HideProgress();
                        var intent = new Intent(this, typeof(SelectLanguageActivity));
                        intent.PutExtra("CountryId", mCountryId);
                        StartActivityForResult(intent, 0);
                    }
                    else
                    {
                        // Otherwise the selection is saved on a background task before
                        // MainActivity opens; see GetSelectLanguageActivity.
                        RunOnUiThread(() => ShowProgress());
                        Task t = new Task(() => GetSelectLanguageActivity());
                        t.Start();
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Saves the selected country through CountryService off the UI thread. It then starts
        /// MainActivity on the UI thread with request code 0, so OnActivityResult hides the spinner
        /// when the user returns.
        /// </summary>
        private void GetSelectLanguageActivity()
        {
            CountryService.Instance.UpdateSelectedCountry(mCountryId);
            RunOnUiThread(() =>
            {
                var intent = new Intent(this, typeof(MainActivity));
                StartActivityForResult(intent, 0);
            });
        }
        /// <summary>
        /// Filters by a case-insensitive name prefix, lowering both sides and comparing ordinally,
        /// so "ge" matches "Germany" but not "Algeria". Empty text restores the full list and
        /// leaves filter mode.
        /// </summary>
        public void searchProducts(string searchText)
        {
            if (string.IsNullOrEmpty(searchText))
            {
                mCountryListAdapter.CountriesList = mGetCountries;
                mCountryListAdapter.NotifyDataSetChanged();
                cancelIcon.Visibility = ViewStates.Gone;
                mCountryRecyclerView.Visibility = ViewStates.Visible;
                mNotFoundTextViewView.Visibility = ViewStates.Gone;
                IsSearchedFilter = false;
            }
            else
            {
                cancelIcon.Visibility = ViewStates.Visible;
                mNotFoundTextViewView.Visibility = ViewStates.Gone;
                mCountryRecyclerView.Visibility = ViewStates.Gone;
                // The grid is hidden and cleared before filtering, and shown again only if there
                // are matches.
                mCountryListAdapter.CountriesList = null;
                mCountryListAdapter.NotifyDataSetChanged();
                SearchedCountryList = mGetCountries.Where(country => country.Name.ToLower().StartsWith(searchText.ToLower(), StringComparison.Ordinal)).ToList();
                if (SearchedCountryList != null && SearchedCountryList.Count > 0)
                {
                    mCountryRecyclerView.Visibility = ViewStates.Visible;
                    mCountryListAdapter.CountriesList = SearchedCountryList;
                    // Passes the chosen country Id to the adapter along with the filtered list.
                    mCountryListAdapter.mSelectedCountryId = mCountryId;
                    mCountryListAdapter.NotifyDataSetChanged();
                    IsSearchedFilter = true;
                }
                else
                {
                    // With no matches, shows the translated not-found message, or an English
                    // default when no translation exists.
                    mCountryRecyclerView.Visibility = ViewStates.Gone;
                    mNotFoundTextViewView.Visibility = ViewStates.Visible;
                    var notfound = TranslationService.Instance.GetByKey("country.selectcountry.nocountryfound");
                    if (notfound.Equals("country.selectcountry.nocountryfound"))
                    {
                        mNotFoundTextViewView.Text = "No country found";
                    }
                    else
                    {
                        mNotFoundTextViewView.Text = notfound;
                    }
                }
            }
        }
        /// <summary>
        /// Every screen started from here with StartActivityForResult returns through this method,
        /// which hides the spinner left over from navigation.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            HideProgress();
        }

        /// <summary>
        /// When this screen is the task root, back behaves normally. Otherwise back does not leave
        /// the screen, and if no country is chosen it only shows the select-country prompt.
        /// </summary>
        public override void OnBackPressed()
        {
            if(IsTaskRoot)
            {
                base.OnBackPressed();
            }
            else
            {
                if (mCountryId == -1)
                {
                    string selectcountry = TranslationService.Instance.GetByKey("country.selectcountry.pleaseselectcountry");
                    Toast.MakeText(this, selectcountry, ToastLength.Short).Show();
                    HideProgress();
                }
            }
        }
     
    }
}
