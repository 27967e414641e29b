namespace AREyeMao
{
	/// <summary>
	/// 应用配置
	/// </summary>
	public class APPData
	{
		//审核中: the camera screen then offers the marker pictures
		public bool iosReview;
		//识别图地址
		public string markerURL;
		//分享
		public string shareURL;
		public string shareTitle;
		public string shareContent;
	}
}
