/*
 * Carries the clicked item's position and its info button layout to a click handler.
 */
using System;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    public class LabelInfoRecyclerAdapterClickEventArgs : EventArgs
    {
        public int Position { get; set; }
        public global::Android.Widget.LinearLayout InfoButton { get; set; }
    }
}
