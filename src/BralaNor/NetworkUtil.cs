/*
 * Sorts Unity's Application.internetReachability into disconnected, mobile data or local network,
 * which it treats as Wi-Fi, and answers the yes/no checks that HTTP runs before each request. Each
 * check reads reachability again, so the answer follows the device state at call time.
 */
using UnityEngine;
using BralaNor;

namespace BralaNor
{
    public class NetworkUtil
    {

        //网络状态
        public enum UnityNetWorkState
        {
            DISCONNECT,
            CONNECTED_MOBILE,
            CONNECTED_WIFI,
        }

        // 获取网络连接状态 针对ios不支持SystemServices
        public static UnityNetWorkState GetUnityNetWorkState()
        {
            // Each branch reads the property again, and an unrecognized value falls through to
            // DISCONNECT.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                return UnityNetWorkState.DISCONNECT;
            }
            else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
            {
                return UnityNetWorkState.CONNECTED_MOBILE;
            }
            else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                // ReachableViaLocalAreaNetwork covers Wi-Fi and cable alike, and both count as
                // Wi-Fi here.
                return UnityNetWorkState.CONNECTED_WIFI;
            }

            return UnityNetWorkState.DISCONNECT;
        }

        // 是否已连接网络
        public static bool IsConnectedNetwork()
        {
            // Either state counts, so this is the same as the state not being DISCONNECT.
            if (IsConnectedWIFINetwork() || IsConnectedMobileNetwork())
            {
                return true;
            }

            return false;
        }

        // 是否已连接wifi
        public static bool IsConnectedWIFINetwork()
        {
            if (GetUnityNetWorkState() == UnityNetWorkState.CONNECTED_WIFI)
            {
                return true;
            }

            return false;
        }

        // 是否已连接3G/4G/5G/Mobile Network
        public static bool IsConnectedMobileNetwork()
        {
            if (GetUnityNetWorkState() == UnityNetWorkState.CONNECTED_MOBILE)
            {
                return true;
            }

            return false;
        }
    }
}
