/*
 * Turns connectivity-change broadcasts into a simple online/offline callback. OnReceive classifies
 * the active network with GetConnectivityStatus. Only for the CONNECTIVITY_CHANGE action does it
 * report to the INetworkCallback: true for Wi-Fi or mobile data, false otherwise.
 */
using System;
using Android.Net;
using Android.Content;

namespace Norritor.PPM.Mobile.Android.Services
{
    public class NetworkChangeReceiver:BroadcastReceiver
    {

        INetworkCallback mNetworkCallback;
        /// <summary>
        /// Status codes returned by GetConnectivityStatus. Only 0 is treated as offline.
        /// </summary>
        int NETWORK_STATUS_NOT_CONNECTED = 0, NETWORK_STAUS_WIFI = 1, NETWORK_STATUS_MOBILE = 2;

        public NetworkChangeReceiver(INetworkCallback networkCallback)
        {
            mNetworkCallback = networkCallback;
        }

        public override void OnReceive(Context context, Intent intent)
        {
            int status = GetConnectivityStatus(context);

            if ("android.net.conn.CONNECTIVITY_CHANGE".Equals(intent.Action))
            {
                if (status == NETWORK_STATUS_NOT_CONNECTED)
                {
                    mNetworkCallback.OnNetworkChange(false);
                }
                else
                {
                    mNetworkCallback.OnNetworkChange(true);
                }
            }
        }

        public int GetConnectivityStatus(Context context)
        {
            ConnectivityManager cm = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
            NetworkInfo activeNetwork = cm.ActiveNetworkInfo;

            // No active network, or any network type other than Wi-Fi and mobile, yields the
            // not-connected code, so OnReceive reports false for it.
            if (activeNetwork != null)
            {
                if (activeNetwork.Type == ConnectivityType.Wifi)
                    return NETWORK_STAUS_WIFI;

                if (activeNetwork.Type == ConnectivityType.Mobile)
                    return NETWORK_STATUS_MOBILE;
            }
            return NETWORK_STATUS_NOT_CONNECTED;
        }
    }
}
