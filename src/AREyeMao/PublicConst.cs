using UnityEngine;

namespace AREyeMao
{
	/// <summary>
	/// Compile-time constants: C# copies const values into every caller, so code using them must be
	/// rebuilt after a change.
	/// </summary>
	public class PublicConst 
	{
		public const bool OPEN_DEBUG_API = false;
		//友盟后台应用的AppKey
		public const string UMENG_GAME_APPKEY_FOR_ANDROID = "YOUR_UMENG_APPKEY_FOR_ANDROID";//AR云视觉辅(安卓版) Key
		public const string UMENG_GAME_APPKEY_FOR_IOS = "YOUR_UMENG_APPKEY_FOR_IOS";// AR云视觉辅(苹果版) Key
		//QQ(应用应用的ID和Key可以在http://op.open.qq.com/获取)
		public const string QQ_APPID_FOR_ANDROID = "YOUR_QQ_APPID_FOR_ANDROID";//AR云视觉辅(安卓版) 应用ID
		public const string QQ_APPKEY_FOR_ANDROID = "YOUR_QQ_APPKEY_FOR_ANDROID";//AR云视觉辅(安卓版) 应用Secret Key
		public const string QQ_APPID_FOR_IOS = "YOUR_QQ_APPID_FOR_IOS";// AR云视觉辅(苹果版) 应用ID
		public const string QQ_APPKEY_FOR_IOS = "YOUR_QQ_APPKEY_FOR_IOS";// AR云视觉辅(苹果版) 应用Secret Key
		//微信(应用应用的ID和Key可以在http://open.weixin.qq.com/上面注册开Key)
		public const string WECHAT_APPID = "YOUR_WECHAT_APPID";//AR云视觉辅(安卓版) 应用ID(苹果版与安卓版都是用的相同 AppID)
		public const string WECHAT_APPSECRET = "YOUR_WECHAT_APPSECRET";//AR云视觉辅(安卓版) 应用Secret Key(苹果版与安卓版都是用的相同 Secret Key )
		//应用商店的详情界面url
		public const string APPSTORE_DETAIL_URL = "itms-apps://itunes.apple.com/app/idYOUR_APPSTORE_APP_ID";
		/// <summary>
		/// Base address for HTTP calls; it ends with a slash.
		/// </summary>
		public const string HTTP_DEFAULT_API_URL = "http://api.service.example:8100/service/Api/";
	}

	/// <summary>
	/// Each value is a scene name; renaming a scene asset means changing its string here.
	/// </summary>
	public class SceneConst
	{
		public const string MAIN_SCENE_NAME = "Main";
		public const string LOADING_SCENE_NAME = "Loading";
		public const string CAMERA_SCENE_NAME = "Camera";
	}
}
