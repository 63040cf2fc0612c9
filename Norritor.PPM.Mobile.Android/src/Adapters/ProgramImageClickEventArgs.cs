/*
 * Event data for a tapped program image, carrying its row position.
 */
using System;
using Android.Views;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    public class ProgramImageClickEventArgs : EventArgs
    {
        public View View { get; set; }

        public int Position { get; set; }
    }
}
