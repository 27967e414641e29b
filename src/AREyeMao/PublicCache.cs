using System.Collections.Generic;

namespace AREyeMao
{
	/// <summary>
	/// 全局缓存: what the scenes, views and actions share while the app runs.
	/// </summary>
	public class PublicCache
	{
		//当前的AR动作
		public static List<QCARAction> _QCARActions = new List<QCARAction> ();
		//应用配置
		public static APPData _APPData;
		//当前商品
		public static Product _CurrentProduct;
		//当前识别图名
		public static string _TrackName;
		//下一个场景名(由Loading场景读取)
		public static string _CurrentSceneName;
		//NGUI虚拟屏幕
		public static float _NGUI_WIDTH = 720f;
		public static float _NGUI_HEIGHT = 1280f;
		//设备与版本信息
		public static string _DeviceUUID;
		public static string _AppVerName;
		public static string _AppVerBuild;
		public static string _AppVerBundle;
	}
}
