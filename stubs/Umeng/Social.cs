// Stand-in for Umeng's share service, which is not rebuilt: it keeps what it is given and answers
// a share through the delegate, 200 when the service's key and the platform's app are set and there
// is something to share.
using System.Collections.Generic;

namespace Umeng
{
    public enum Platform
    {
        SINA,
        QQ,
        QZONE,
        WEIXIN,
        WEIXIN_CIRCLE,
    }

    public static class Social
    {
        public delegate void ShareDelegate(Platform platform, int stCode, string errorMsg);

        private static string mAppKey;
        private static string mQQAppId;
        private static string mWechatAppId;

        /// <summary>
        /// Per platform: text, image, title, target URL.
        /// </summary>
        public static readonly Dictionary<Platform, string[]> PlatformShareContent = new Dictionary<Platform, string[]>();

        /// <summary>
        /// Each share: platform, text, image.
        /// </summary>
        public static readonly List<string[]> Shared = new List<string[]>();

        public static void SetAppKey(string appKey)
        {
            mAppKey = appKey;
        }

        public static void SetQQAppIdAndAppKey(string appId, string appKey)
        {
            mQQAppId = appId;
        }

        public static void SetWechatAppIdAndSecret(string appId, string secret)
        {
            mWechatAppId = appId;
        }

        public static void SetPlatformShareContent(Platform platform, string text, string imagePath, string title, string targetUrl)
        {
            PlatformShareContent[platform] = new[] { text, imagePath, title, targetUrl };
        }

        public static void DirectShare(Platform platform, string text, string imagePath, ShareDelegate callback)
        {
            string appId = platform == Platform.QQ || platform == Platform.QZONE ? mQQAppId
                : platform == Platform.SINA ? mAppKey : mWechatAppId;
            string error = mAppKey == null || appId == null ? "app not registered"
                : string.IsNullOrEmpty(text) && string.IsNullOrEmpty(imagePath) ? "nothing to share" : null;
            if (error == null)
            {
                Shared.Add(new[] { platform.ToString(), text, imagePath });
            }
            if (callback != null)
            {
                callback(platform, error == null ? 200 : 40000, error);
            }
        }
    }
}
