/*
 * Declares one callback that receives a connected flag on network changes.
 */
namespace Norritor.PPM.Mobile.Android
{
    public interface INetworkCallback
    {
        void OnNetworkChange(bool isConnected);
    }
}
