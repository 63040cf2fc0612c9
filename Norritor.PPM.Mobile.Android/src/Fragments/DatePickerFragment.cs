/*
 * Shows a date picker dialog that opens on today's date. The chosen date is passed as a DateTime
 * at midnight to the callback given to NewInstance.
 */
using System;

using Android.App;
using Android.OS;
using Android.Util;
using Android.Widget;

namespace Norritor.PPM.Mobile.Android.Fragments
{
    public class DatePickerFragment : DialogFragment, DatePickerDialog.IOnDateSetListener
    {
        public static readonly string TAG = "X:" + typeof(DatePickerFragment).Name.ToUpper();
        /// <summary>
        /// The empty delegate default means OnDateSet can invoke the handler without a null check
        /// when the fragment is created without NewInstance.
        /// </summary>
        private Action<DateTime> _dateSelectedHandler = delegate { };

        public static DatePickerFragment NewInstance(Action<DateTime> onDateSelected)
        {
            DatePickerFragment frag = new DatePickerFragment();
            frag._dateSelectedHandler = onDateSelected;
            return frag;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            DateTime currently = DateTime.Now;
            // The Android picker counts months from 0, so in March (Month 3) the picker opens at
            // month index 2.
            return new DatePickerDialog(Activity, this, currently.Year, currently.Month - 1, currently.Day);
        }

        public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            // Adding 1 undoes the 0-based month: a picked index of 11 becomes December, month 12.
            DateTime selectedDate = new DateTime(year, monthOfYear + 1, dayOfMonth);
            Log.Debug(TAG, selectedDate.ToLongDateString());
            _dateSelectedHandler(selectedDate);
        }
    }
}
