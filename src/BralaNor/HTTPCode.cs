/*
 * Request outcomes: success, no network, the wrong kind of network, timeouts, abort, or any other
 * error.
 */
namespace BralaNor
{
    // HTTP 请求结果
    public enum HTTPCode
    {
        REQUEST_OK,
        NETWORK_DISCONNECTED,
        NETWORK_ISNOT_WIFI,
        NETWORK_ISNOT_MOBILE,
        CONNECT_TIMEOUT,
        REQUEST_TIMEOUT,
        REQUEST_ABORTED,
        UNKNOW_ERROR,
    }
}
