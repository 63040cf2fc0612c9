/*
 * Shows a mixing calculator as a list of dependent calculation fields held by one
 * ApplicationRateCalculator model, whose options per field index are cached in a shared dictionary
 * that the CalculatorAdapter renders. Picking a value from a dialog (OnListItemClick then
 * ValueSelected) or submitting typed text (OnEtSubmit) stores it on the model and calls
 * GenerateDictionary from that index onward, which keeps the chosen value and resets every later
 * field to its first option or null. When the changed field is the Product field, the product id
 * is parsed from its key and a background lookup decides whether a videos button appears. The file
 * also declares an empty CustomTermsDialog fragment.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Norritor.PPM.Mobile.Android;
using Norritor.PPM.Mobile.Android.Activities;
using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using System.Collections.Generic;
using System.Linq;
using Google.Android.Material.BottomNavigation;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace Norritor.PPM.Mobile.Android.Activities
{
    /// <summary>
    /// Locked to portrait; AdjustPan pans the window when the keyboard opens so the focused
    /// calculator text field stays visible.
    /// </summary>
    [Activity(Label = "MixingCalculatorActivity", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan)]
    public class MixingCalculatorActivity : BaseActivity, IClickCallback, View.IOnClickListener
    {
        /// <summary>
        /// Ordered calculation fields with their current values; the adapter, GenerateDictionary
        /// and every handler read and write this single instance.
        /// </summary>
        private ApplicationRateCalculator applicationCalculationRateModel;
        private CalculatorAdapter calculatorAdapter;
        private bool IsFromHome = false;
        private BottomNavigationView bottomNavigation;
        /// <summary>
        /// -1 means no product is selected; it comes from the launching intent and is updated
        /// whenever the Product field is regenerated, and it gates the videos lookup.
        /// </summary>
        private int currentProductId = -1;
        /// <summary>
        /// Replaced by the background lookup in SetupVideosButton and read by OnClick(View) to
        /// decide between opening videos and showing an alert.
        /// </summary>
        private List<Video> mixingVideos = new List<Video>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.mixing_calculator_screen);
            InitToolbar();
            SetTitle(TranslationService.Instance.GetByKey("mixingCalculator.navigationTitle"));

            bottomNavigation = FindViewById<BottomNavigationView>(Resource.Id.navigation);
            SetBottomNavigation(bottomNavigation, AppConstants.MenuItemEnum.Calculator);
            SetScreenNameAnalytics(this, ScreenName);

            RecyclerView recyclerView = FindViewById<RecyclerView>(Resource.Id.calculator_recycler_view);
            LinearLayoutManager recyclerLayoutManager = new LinearLayoutManager(this);
            recyclerView.SetLayoutManager(recyclerLayoutManager);

            calculatorAdapter = new CalculatorAdapter();
            calculatorAdapter.ItemClick += OnListItemClick;
            calculatorAdapter.TextFieldSubmit += OnEtSubmit;
            applicationCalculationRateModel = ApplicationCalculationRateService.Instance.GetCalculationFields();

            if (Intent != null)
            {
                // A missing "ProductId" extra yields -1, which skips the preselection below.
                currentProductId = Intent.GetIntExtra("ProductId", -1);
                // A product from the intent is applied only when the first field is the Product
                // field, since that field's index is what SetProductFieldValue is expected to
                // fill.
                if (currentProductId != -1 && applicationCalculationRateModel.CalculationFields[0].CalculationFieldId == (int)Shared.Constants.CalculationField.Product)
                {
                    applicationCalculationRateModel.SetProductFieldValue(currentProductId);
                }
            }
            calculatorAdapter.ApplicationCalculation = applicationCalculationRateModel;
            // Regenerating from index 0 with the first field's current value keeps that value,
            // including a product preselected above, and assigns defaults to every later field.
            calculatorAdapter.ValuePairsDictionary = GenerateDictionary(0, applicationCalculationRateModel?.CalculationFields?.First()?.CurrentValue);
            recyclerView.SetAdapter(calculatorAdapter);
            recyclerView.NestedScrollingEnabled = false;
        }
        /// <summary>
        /// The button is hidden first so that choosing a product without videos, or one whose key
        /// did not parse, leaves it hidden; the lookup runs on a worker task and the visibility and
        /// click listener are only changed back on the UI thread.
        /// </summary>
        private void SetupVideosButton()
        {
            var mMixingVideosButton = (Button)FindViewById(Resource.Id.mixing_videos_button);
            mMixingVideosButton.Visibility = ViewStates.Gone;
            if (currentProductId != -1)
            {
                mMixingVideosButton.Text = TranslationService.Instance.GetByKey("mixingCalculator.WatchVideos");
                var task = new System.Threading.Tasks.Task(() =>
                {
                    mixingVideos = VideosService.Instance.GetVideosByProductId(currentProductId);
                    RunOnUiThread(() =>
                    {
                        if (mixingVideos.Count != 0)
                        {
                            mMixingVideosButton.Visibility = ViewStates.Visible;
                            mMixingVideosButton.SetOnClickListener(this);
                        }
                    });
                });
                task.Start();
            }
        }
        /// <summary>
        /// Opens the videos screen for the current product when the last lookup found videos,
        /// passing a flag that marks the mixing calculator as the caller; otherwise shows a
        /// no-videos alert.
        /// </summary>
        public void OnClick(View v)
        {
            if (mixingVideos.Count != 0)
            {
                Intent mixingVideosIntent = new Intent(this, typeof(PestPartnersVideoActivity));
                mixingVideosIntent.PutExtra("isFromMixingCalculation", true);
                mixingVideosIntent.PutExtra("ProductId", currentProductId);
                StartActivity(mixingVideosIntent);
            }
            else
            {
                ShowAlertDailog(TranslationService.Instance.GetByKey("videos.noVideosFound"));
            }
        }
        /// <summary>
        /// IClickCallback handler: returns to HomeActivity, and ClearTop removes the activities
        /// stacked above an existing HomeActivity instead of adding another.
        /// </summary>
        public void OnClick()
        {
            Intent intent = new Intent(this, typeof(HomeActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
        }

        private string ScreenName = "Mixing Calculator Screen (Non-NA)";

        /// <summary>
        /// Field index to the selectable items for that field; GenerateDictionary overwrites
        /// entries in place and returns this same instance, so the adapter and the click handlers
        /// share it.
        /// </summary>
        private Dictionary<int, List<CalculationFieldItem>> dictionary = new Dictionary<int, List<CalculationFieldItem>>();

        /// <summary>
        /// Example with four fields and fieldIndex 1: entry 0 is left as it is, entries 1 to 3 are
        /// recomputed, field 1 takes selectedValue (or its first option when selectedValue is
        /// null), and fields 2 and 3 take their first option, or null when they have none.
        /// </summary>
        private Dictionary<int, List<CalculationFieldItem>> GenerateDictionary(int fieldIndex, CalculationFieldItem selectedValue)
        {
            for (int i = fieldIndex; i < applicationCalculationRateModel.CalculationFields.Count; i++)
            {
                // Each field's values are fetched after every earlier field has been set in this
                // loop, so the order of fetch then set must stay as it is for later options to see
                // the new choices.
                var values = applicationCalculationRateModel.GetFieldValues(i);
                if (dictionary.ContainsKey(i))
                {
                    dictionary.Remove(i);
                }
                dictionary.Add(i, values);

                if (i == fieldIndex)
                {
                    if (selectedValue != null)
                    {
                        applicationCalculationRateModel?.SetFieldValue(i, selectedValue);
                    }
                    else
                    {
                        if (values.Any())
                        {
                            applicationCalculationRateModel?.SetFieldValue(i, values[0]);
                        }
                        else
                        {
                            applicationCalculationRateModel?.SetFieldValue(i, null);
                        }
                    }
                }
                else
                {
                    if (values.Any())
                    {
                        applicationCalculationRateModel?.SetFieldValue(i, values[0]);
                    }
                    else
                    {
                        applicationCalculationRateModel?.SetFieldValue(i, null);
                    }
                }
            }
            // Only the field that was changed is checked, so editing a field after the Product
            // field does not repeat the videos lookup.
            if (applicationCalculationRateModel.CalculationFields[fieldIndex].CalculationFieldId == (int)Shared.Constants.CalculationField.Product)
            {
                CalculationFieldItem selectedField = applicationCalculationRateModel.CalculationFields[fieldIndex].CurrentValue;
                try
                {
                    // A null or non-numeric key lands in the catch and becomes -1, which keeps the
                    // videos button hidden.
                    currentProductId = int.Parse(selectedField.Key);
                }
                catch
                {
                    currentProductId = -1;
                }
                SetupVideosButton();
            }
            return dictionary;
        }

        /// <summary>
        /// Carries the tapped field index from OnListItemClick to ValueSelected, which runs later
        /// when the dialog reports a choice.
        /// </summary>
        int selectedIndex = 0;
        /// <summary>
        /// Lists the tapped field's DisplayText values in dictionary order; a field with no options
        /// opens no dialog.
        /// </summary>
        public void OnListItemClick(object obj, CalculatorRecyclerAdapterClickEventArgs eventArgs)
        {
            selectedIndex = eventArgs.Position;
            var fieldVales = dictionary[selectedIndex];

            List<string> valueStrings = new List<string>();

            foreach (var value in fieldVales)
            {
                valueStrings.Add(value.DisplayText);
            }

            if (valueStrings.Count > 0)
            {
                ShowDialogWithStrings(valueStrings, ValueSelected);
            }
        }

        /// <summary>
        /// Handles typed input: the field's first item is used as a holder, its Value is
        /// overwritten with the text, and the fields after it are regenerated; a field with no
        /// items ignores the input.
        /// </summary>
        public void OnEtSubmit(object obj, CalculatorRecyclerAdapterETEventArgs eventArgs)
        {
            var fieldVales = dictionary[eventArgs.Position];
            if (fieldVales.Count > 0)
            {
                CalculationFieldItem selectedItemConditionField = fieldVales[0];
                // This changes the item object stored in the dictionary list itself, so the same
                // instance carries the typed value.
                selectedItemConditionField.Value = eventArgs.Value;
                applicationCalculationRateModel.SetFieldValue(eventArgs.Position, selectedItemConditionField);
                calculatorAdapter.ValuePairsDictionary = GenerateDictionary(eventArgs.Position, selectedItemConditionField);
                calculatorAdapter.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// The dialog position indexes the same list that built the dialog strings in
        /// OnListItemClick, so position 2 picks the third item of dictionary[selectedIndex].
        /// </summary>
        private void ValueSelected(object obj, AdapterView.ItemClickEventArgs eventArgs)
        {
            dialog.Dismiss();
            var fieldVales = dictionary[selectedIndex];
            applicationCalculationRateModel.SetFieldValue(selectedIndex, fieldVales[eventArgs.Position]);
            calculatorAdapter.ValuePairsDictionary = GenerateDictionary(selectedIndex, fieldVales[eventArgs.Position]);
            calculatorAdapter.NotifyDataSetChanged();
        }
    }
}


namespace Norritor.PPM.Mobile.Android.Activities
{
   
    /// <summary>
    /// Adds nothing to DialogFragment; the public parameterless constructor is the form Android
    /// uses when it recreates a fragment.
    /// </summary>
    [Activity(Label = "CustomTermsDialog")]
    public class CustomTermsDialog : AndroidX.Fragment.App.DialogFragment
    {
        public CustomTermsDialog()
        { }
    }
}
