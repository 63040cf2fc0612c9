/*
 * Declares one callback that receives a boolean flag when a notification arrives.
 */
namespace Norritor.PPM.Mobile.Android.Services
{
    public interface INotificationCallback
    {
        void OnNotificationReceived(bool isRecevied);
    }
}
