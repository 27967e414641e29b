/*
 * Network kinds allowed: any, Wi-Fi only, or mobile data only.
 */
namespace BralaNor
{
    // 允许访问的网络类型
    public enum AllowNetWorkType
    {
        ALL,
        ONLY_WIFI,
        ONLY_MOBILE,
    }
}
