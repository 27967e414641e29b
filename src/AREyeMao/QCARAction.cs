using UnityEngine;

namespace AREyeMao
{
	/// <summary>
	/// AR动作: what plays on a recognised picture until it is lost.
	/// </summary>
	public abstract class QCARAction : MonoBehaviour
	{
		/// 通知识别图丢失; true when the action belonged to that marker and has ended
		public abstract bool TrackLost (string markerName);

		/// 识别图丢失
		public abstract void TrackLost ();
	}
}
