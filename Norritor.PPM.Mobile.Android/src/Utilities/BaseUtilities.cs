/*
 * Declares a parameterless dialog-click delegate and a one-method parameterless click callback
 * interface.
 */
namespace Norritor.PPM.Mobile.Android.Utilities
{
    public delegate void OnDialogClickListener();
    public interface IClickCallback
    {
        void OnClick();

    }
}
