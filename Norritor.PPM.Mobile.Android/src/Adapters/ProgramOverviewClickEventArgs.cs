/*
 * Event data for a tapped overview row, carrying its adapter position.
 */
using System;
using Android.Views;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    public class ProgramOverviewClickEventArgs : EventArgs
    {
        public View View { get; set; }

        public int Position { get; set; }
    }
}
