using UnityEngine;

namespace AREyeMao
{
	/// <summary>
	/// 界面基类
	/// </summary>
	public class UIView : MonoBehaviour
	{
		//上次按返回键的时间(毫秒), shared so that one press closes one view
		public static long _LastPressBackKeyTime = 0L;
	}
}
