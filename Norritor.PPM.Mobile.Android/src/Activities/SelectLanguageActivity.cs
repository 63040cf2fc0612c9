/*
 * Shows the languages available for the country passed in the CountryId extra and saves the user's
 * choice before opening the main screen. OnCreate reads the country Id, shows a spinner and loads
 * the list on a background task, which then fills the adapter on the UI thread. Taps store the
 * chosen language Id, with -1 meaning none. Next saves that Id through CountryService on another
 * background task and then starts MainActivity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using AndroidX.RecyclerView.Widget;

using Google.Android.Material.TextField;

using Norritor.PPM.Mobile.Android.Account;
using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Norritor.PPM.Mobile.Android.Activities
{
    [Activity(Label = "SelectLanguageActivity",
         Theme = "@style/SecondaryTheme",
        ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class SelectLanguageActivity : BaseActivity, Utilities.IClickCallback
    {
        /// <summary>
        /// Holds the languages for mCountryId; tapped adapter positions index this list.
        /// </summary>
        private List<Language> mGetLanguages = new List<Language>();
        private int mCountryId = -1;
        /// <summary>
        /// Stays -1 until a language is tapped, and Next refuses to continue while it is -1.
        /// </summary>
        private int mLanguageId = -1;
        private SelectLanguageAdapter mLanguageListAdapter;

        private RecyclerView mLanguageRecyclerView;
        string ScreenName = "Select Language Screen";

        /// <summary>
        /// The adapter must exist before GetLanguageList starts, since that task writes into the
        /// adapter when it completes.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_select_language);
            InitToolbar();
            InitViews();
            SetRecyclerView();
            // Read before the load task starts, since GetLanguageList uses it; it is -1 when the
            // extra is absent.
            mCountryId = Intent.GetIntExtra("CountryId", -1);
            RunOnUiThread(() => ShowProgress());
            Task t = new Task(GetLanguageList);
            t.Start();
            SetScreenNameAnalytics(this, ScreenName);
        }
        /// <summary>
        /// Clears any spinner still showing when the user comes back to this screen, for example
        /// from MainActivity.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            HideProgress();
        }
        public void InitViews()
        {
            // The toolbar back control runs the same path as the system back button.
            FindViewById(Resource.Id.back_to_before).Click += delegate
            {
                OnBackPressed();
            };
            var next = FindViewById<ImageView>(Resource.Id.textViewNext);
            next.Click += OnNextClick;
            var selecctLanguageTextViewView = FindViewById<TextView>(Resource.Id.selectLanguageTextView);
            var translatedTitle = TranslationService.Instance.GetByKey("country.selectlanguage.text");
            // A key returned unchanged by GetByKey means no translation, so the English default is
            // shown.
            if (translatedTitle.Equals("country.selectlanguage.text"))
                selecctLanguageTextViewView.Text = "Select Your Language";
            else
                selecctLanguageTextViewView.Text = translatedTitle;
        }
        /// <summary>
        /// Runs off the UI thread: it fetches the list synchronously, then hands the view updates
        /// to the UI thread.
        /// </summary>
        private void GetLanguageList()
        {
            mGetLanguages = CountryService.Instance.GetLanguageByCountry(mCountryId);
            global::Android.Util.Log.Debug("GetLanguages", "LanguageList: " + mGetLanguages.GetEnumerator().ToString());
            RunOnUiThread(() =>
            {
                HideProgress();

                // An empty list shows a toast and leaves the adapter as it was.
                if (mGetLanguages?.Count == 0)
                {
                    Toast.MakeText(this, TranslationService.Instance.GetByKey("country.selectlanguage.nolanugagefound"), ToastLength.Short).Show();
                }
                else
                {
                    mLanguageListAdapter.Languages = mGetLanguages;
                    mLanguageListAdapter.NotifyDataSetChanged();
                }
            });

        }
        public void SetRecyclerView()
        {
            //init recyclerview and add click event
            mLanguageListAdapter = new SelectLanguageAdapter();
            LinearLayoutManager layoutManager = new LinearLayoutManager(this);
            mLanguageRecyclerView = FindViewById<RecyclerView>(Resource.Id.languagerecyclerview);
            mLanguageRecyclerView.SetLayoutManager(layoutManager);
            mLanguageListAdapter.ItemClick += OnListItemClick;
            mLanguageRecyclerView.SetAdapter(mLanguageListAdapter);
            mLanguageListAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Marks the tapped row in the adapter and records its language Id.
        /// </summary>
        private void OnListItemClick(object obj, LanguageClickEventArgs eventArgs)
        {
            mLanguageListAdapter.mSelectedPosition = eventArgs.Position;
            mLanguageId = mGetLanguages[eventArgs.Position].Id;
            mLanguageListAdapter.NotifyDataSetChanged();
        }
        /// <summary>
        /// Saves the language and opens MainActivity with the country Id. With no selection, it
        /// shows the select-language text as a toast instead.
        /// </summary>
        private void OnNextClick(object obj, System.EventArgs eventArgs)
        {
            if (!(mLanguageId == -1))
            {
                RunOnUiThread(() => ShowProgress());
                Task t = new Task(() =>
                {
                    CountryService.Instance.UpdateSelectedLanguage(mLanguageId);
                    RunOnUiThread(() =>
                    {
                        var intent = new Intent(this, typeof(MainActivity));
                        intent.PutExtra("CountryId", mCountryId);
                        StartActivityForResult(intent, 0);
                    });
                });
                t.Start();
            }
            else
            {
                Toast.MakeText(this, TranslationService.Instance.GetByKey("country.selectlanguage.text"), ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Hides the spinner when MainActivity, started with request code 0, returns.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            HideProgress();
        }
    }
}
