/*
 * Shows the fields of an ApplicationRateCalculator as a RecyclerView list, one row per entry in
 * CalculationFields. Each field's CalculationFieldTypeId chooses the row. Both dropdown types get
 * a tappable row that raises ItemClick. The text type gets an editable field whose Done key raises
 * TextFieldSubmit with the typed text. Any other id gets a read-only result row.
 * ApplicationCalculation and ValuePairsDictionary must be set before the list is laid out, since
 * counting and binding read them directly. Events carry the adapter position, so the handler can
 * find the field it concerns.
 */
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Java.Interop;
using System;
using System.Collections.Generic;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared.Models;
using static Norritor.PPM.Mobile.Shared.TranslationKeys;
using Norritor.PPM.Mobile.Shared.Service;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    public class CalculatorAdapter : RecyclerView.Adapter
    {
        private ApplicationRateCalculator applicationCalculation;
        /// <summary>
        /// Keyed by row position. Binding a dropdown or text row looks up its position here, so
        /// every such position needs an entry or the indexer throws KeyNotFoundException.
        /// </summary>
        private Dictionary<int, List<CalculationFieldItem>> valuePairsDictionary;

        /// <summary>
        /// Raised when a dropdown row is tapped, with that row's adapter position.
        /// </summary>
        public event EventHandler<CalculatorRecyclerAdapterClickEventArgs> ItemClick;
        public event EventHandler<CalculatorRecyclerAdapterETEventArgs> TextFieldSubmit;
        public event EventHandler<CalculatorRecyclerAdapterClickEventArgs> ItemLongClick;
        public event EventHandler<SpecialLabelDocumentClickEventArgs> SpecialDocumentItemClick;

        /// <summary>
        /// viewType is the CalculationFieldTypeId returned by GetItemViewType, so the two methods
        /// must stay in step. Both dropdown types share one layout and holder class, and any
        /// unknown id falls through to the result layout. Each holder receives a private forwarding
        /// method, so its taps reach the public events.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = null;
            RecyclerView.ViewHolder viewHolder = null;
            switch (viewType)
            {
                case (int)Shared.Constants.CalculationFieldType.Dropdown:
                case (int)Shared.Constants.CalculationFieldType.DropdownWithMasterData:
                    itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.CalculatorDropDownLayout, parent, false);
                    viewHolder = new DropDownRecyclerAdapterViewHolder(itemView, OnClick);
                    break;
                case (int)Shared.Constants.CalculationFieldType.Text:
                    itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.CalculatorTextFieldLayout, parent, false);
                    viewHolder = new TextFieldRecyclerAdapterViewHolder(itemView, OnTextFieldSubmit);
                    break;
                default:
                    itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.CalculatorResultRowLayout, parent, false);
                    viewHolder = new ResultRecyclerAdapterViewHolder(itemView);
                    break;
            }

            return viewHolder;
        }

        /// <summary>
        /// Using the type id as the view type means RecyclerView recycles a holder only between
        /// fields of the same type. The holder handed to OnBindViewHolder is therefore the class
        /// its cast expects.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            CalculationField calculationField = ApplicationCalculation.CalculationFields[position];
            return calculationField.CalculationFieldTypeId;
        }

        /// <summary>
        /// Mirrors the switch in OnCreateViewHolder; an "as" cast yields null if the holder class
        /// and type id ever disagree.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            CalculationField calculatorField = ApplicationCalculation.CalculationFields[position];

            switch (calculatorField.CalculationFieldTypeId)
            {
                case (int)Shared.Constants.CalculationFieldType.Dropdown:
                case (int)Shared.Constants.CalculationFieldType.DropdownWithMasterData:
                    InitDropDownWithData(holder as DropDownRecyclerAdapterViewHolder, position);
                    break;
                case (int)Shared.Constants.CalculationFieldType.Text:
                    InitInputWithData(holder as TextFieldRecyclerAdapterViewHolder, position);
                    break;
                default:
                    InitResultWithData(holder as ResultRecyclerAdapterViewHolder, position);
                    break;
            }
        }

        /// <summary>
        /// The title comes from GetHeader on the field's Code. The value is the current selection's
        /// DisplayText, or the translated "labels.na" text when nothing is selected.
        /// </summary>
        private void InitDropDownWithData(DropDownRecyclerAdapterViewHolder viewHolder, int fieldIndex)
        {
            List<CalculationFieldItem> lstValuePairs = ValuePairsDictionary[fieldIndex];
            viewHolder.SelectDropDownTitle.Text = ApplicationRateCalculation.GetHeader(ApplicationCalculation.CalculationFields[fieldIndex].Code);
            if (ApplicationCalculation.CalculationFields[fieldIndex].CurrentValue != null)
            {
                viewHolder.SelectDropDownValue.Text = ApplicationCalculation.CalculationFields[fieldIndex].CurrentValue.DisplayText;
            }
            else
            {
                viewHolder.SelectDropDownValue.Text = TranslationService.Instance.GetByKey("labels.na");
            }
        }

        /// <summary>
        /// A field with a CurrentValue is enabled and shows its Value, with SetSelection(Length)
        /// putting the cursor at the end; for "12.5" the cursor lands at index 4. DisplayText
        /// serves as the units label and is hidden when blank. A field without a value shows
        /// "labels.na" and is disabled.
        /// </summary>
        private void InitInputWithData(TextFieldRecyclerAdapterViewHolder viewHolder, int fieldIndex)
        {
            List<CalculationFieldItem> lstValuePairs = ValuePairsDictionary[fieldIndex];
            viewHolder.TitleTextView.Text = ApplicationRateCalculation.GetHeader(ApplicationCalculation.CalculationFields[fieldIndex].Code);
            if (ApplicationCalculation.CalculationFields[fieldIndex].CurrentValue != null)
            {
                viewHolder.EnterValueEt.Text = ApplicationCalculation.CalculationFields[fieldIndex].CurrentValue.Value;
                viewHolder.EnterValueEt.SetSelection(ApplicationCalculation.CalculationFields[fieldIndex].CurrentValue.Value.Length);
                string units = ApplicationCalculation.CalculationFields[fieldIndex].CurrentValue.DisplayText;
                if (string.IsNullOrWhiteSpace(units))
                {
                    viewHolder.UnitsTextView.Visibility = ViewStates.Gone;
                }
                else
                {
                    viewHolder.UnitsTextView.Visibility = ViewStates.Visible;
                    viewHolder.UnitsTextView.Text = units;
                }
                viewHolder.EnterValueEt.Enabled = true;
            }
            else
            {
                viewHolder.EnterValueEt.Text = TranslationService.Instance.GetByKey("labels.na");
                viewHolder.EnterValueEt.Enabled = false;
            }
            // Recycled holders are bound many times. Removing before adding keeps exactly one
            // subscription per handler, so a tap does not fire once per past bind.
            viewHolder.EnterValueEt.Click -= EnterValueEt_Click;
            viewHolder.EnterValueEt.Click += EnterValueEt_Click;
            viewHolder.EnterValueEt.FocusChange -= EnterValueEt_FocusChange;
            viewHolder.EnterValueEt.FocusChange += EnterValueEt_FocusChange;
        }

        /// <summary>
        /// Makes the field focusable in touch mode only on tap. Focus and keyboard are requested
        /// inside Post, so they run after the current click has finished. EnterValueEt_FocusChange
        /// undoes the focusable flag when focus leaves.
        /// </summary>
        private void EnterValueEt_Click(object sender, System.EventArgs e)
        {
            EditText editText = sender as EditText;
            editText.FocusableInTouchMode = true;
            editText.Post(() =>
            {
                editText.RequestFocus();
                AppUtils.ShowKeyBoard(editText);
            });
        }

        /// <summary>
        /// Turning focusable-in-touch-mode off again means the next tap goes through
        /// EnterValueEt_Click once more, and the keyboard is hidden when the user moves away.
        /// </summary>
        private void EnterValueEt_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (!e.HasFocus)
            {
                EditText editText = sender as EditText;
                editText.FocusableInTouchMode = false;
                AppUtils.HideKeyboard(editText);
            }
        }

        /// <summary>
        /// Result rows are read-only: the current DisplayText, or "labels.na" when there is no
        /// value.
        /// </summary>
        private void InitResultWithData(ResultRecyclerAdapterViewHolder viewHolder, int fieldIndex)
        {
            viewHolder.ResultTitleTextView.Text = ApplicationRateCalculation.GetHeader(ApplicationCalculation.CalculationFields[fieldIndex].Code);
            if (ApplicationCalculation.CalculationFields[fieldIndex].CurrentValue != null)
            {
                viewHolder.ResultValueTextView.Text = ApplicationCalculation.CalculationFields[fieldIndex].CurrentValue.DisplayText;
            }
            else
            {
                viewHolder.ResultValueTextView.Text = TranslationService.Instance.GetByKey("labels.na");
            }
        }

        /// <summary>
        /// Reads CalculationFields directly, so changes to that list appear only after the adapter
        /// is notified.
        /// </summary>
        public override int ItemCount => ApplicationCalculation.CalculationFields.Count;
        public ApplicationRateCalculator ApplicationCalculation { get => applicationCalculation; set => applicationCalculation = value; }
        public Dictionary<int, List<CalculationFieldItem>> ValuePairsDictionary { get => valuePairsDictionary; set => valuePairsDictionary = value; }

        /// <summary>
        /// The holders call these private forwarders instead of the events; an event with no
        /// subscribers is skipped.
        /// </summary>
        void OnClick(CalculatorRecyclerAdapterClickEventArgs args)
        {
            if (ItemClick != null)
                ItemClick(this, args);
        }

        void OnTextFieldSubmit(CalculatorRecyclerAdapterETEventArgs args)
        {
            if (TextFieldSubmit != null)
                TextFieldSubmit(this, args);
        }

        void OnLongClick(CalculatorRecyclerAdapterClickEventArgs args)
        {
            if (ItemLongClick != null)
                ItemLongClick(this, args);
        }
    }

    /// <summary>
    /// The whole dropDownLayout is the tap target. AdapterPosition is read at tap time, not at
    /// construction, so a recycled holder reports the row it currently shows.
    /// </summary>
    public class DropDownRecyclerAdapterViewHolder : RecyclerView.ViewHolder
    {
        private TextView selectDropDownTitle;
        private TextView selectDropDownValue;

        public TextView SelectDropDownTitle { get => selectDropDownTitle; set => selectDropDownTitle = value; }
        public TextView SelectDropDownValue { get => selectDropDownValue; set => selectDropDownValue = value; }

        public DropDownRecyclerAdapterViewHolder(View itemView, Action<CalculatorRecyclerAdapterClickEventArgs> clickListener) : base(itemView)
        {
            selectDropDownTitle = itemView.FindViewById<TextView>(Resource.Id.selectDropDownTitle);
            selectDropDownValue = itemView.FindViewById<TextView>(Resource.Id.selectDropDownValue);
            RelativeLayout dropDownRelativeLayout = itemView.FindViewById<RelativeLayout>(Resource.Id.dropDownLayout);
            dropDownRelativeLayout.Click += (sender, e) => clickListener(new CalculatorRecyclerAdapterClickEventArgs { Position = AdapterPosition });
        }
    }

    public class ResultRecyclerAdapterViewHolder : RecyclerView.ViewHolder
    {
        private TextView resultTitleTextView;
        private TextView resultValueTextView;

        public TextView ResultTitleTextView { get => resultTitleTextView; set => resultTitleTextView = value; }
        public TextView ResultValueTextView { get => resultValueTextView; set => resultValueTextView = value; }

        public ResultRecyclerAdapterViewHolder(View view) : base(view)
        {
            resultTitleTextView = view.FindViewById<TextView>(Resource.Id.resultTitleTextView);
            resultValueTextView = view.FindViewById<TextView>(Resource.Id.resultValueTextView);
        }
    }

    /// <summary>
    /// Handles its own EditText's editor actions. The value is reported only on the Done action,
    /// not on each keystroke or when focus leaves.
    /// </summary>
    public class TextFieldRecyclerAdapterViewHolder : RecyclerView.ViewHolder, TextView.IOnEditorActionListener
    {
        private TextView titleTextView;
        private EditText enterValueEt;
        private TextView unitsTextView;
        private Action<CalculatorRecyclerAdapterETEventArgs> iClickListener;

        public TextView TitleTextView { get => titleTextView; set => titleTextView = value; }
        public TextView UnitsTextView { get => unitsTextView; set => unitsTextView = value; }
        public EditText EnterValueEt { get => enterValueEt; set => enterValueEt = value; }

        public TextFieldRecyclerAdapterViewHolder(View view, Action<CalculatorRecyclerAdapterETEventArgs> clickListener) : base(view)
        {
            titleTextView = view.FindViewById<TextView>(Resource.Id.selectMenuTextView);
            enterValueEt = view.FindViewById<EditText>(Resource.Id.enterValueEt);
            unitsTextView = view.FindViewById<TextView>(Resource.Id.unitsTextView);
            iClickListener = clickListener;
            enterValueEt.SetOnEditorActionListener(this);
        }

        /// <summary>
        /// On Done, it hides the soft keyboard and then reports the current AdapterPosition with
        /// the raw text. Returning true marks the action consumed, while any other action returns
        /// false and keeps the default handling.
        /// </summary>
        public bool OnEditorAction(TextView v, [GeneratedEnum] global::Android.Views.InputMethods.ImeAction actionId, KeyEvent e)
        {
            if (actionId == global::Android.Views.InputMethods.ImeAction.Done)
            {
                global::Android.Views.InputMethods.InputMethodManager imm = (global::Android.Views.InputMethods.InputMethodManager)v.Context.GetSystemService(global::Android.Content.Context.InputMethodService);
                imm.HideSoftInputFromWindow(v.WindowToken, 0);
                iClickListener(new CalculatorRecyclerAdapterETEventArgs { Position = AdapterPosition, Value = enterValueEt.Text });
                return true;
            }
            return false;
        }
    }

    public class CalculatorRecyclerAdapterClickEventArgs : EventArgs
    {
        public int Position { get; set; }
        public int KeyIndex { get; set; }
    }

    /// <summary>
    /// Value is the EditText's text as typed when Done was pressed, with no parsing.
    /// </summary>
    public class CalculatorRecyclerAdapterETEventArgs : EventArgs
    {
        public int Position { get; set; }
        public string Value { get; set; }
    }
}
