/*
 * Carries a tapped row's position and whether the tap landed on the cancel badge rather than on
 * the picture.
 */
using System;
using Android.Views;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    public class AddImageClickEventArgs : EventArgs
    {
        public View View { get; set; }

        public int Position { get; set; }

        public bool CancelButton { get; set; }
    }
}
