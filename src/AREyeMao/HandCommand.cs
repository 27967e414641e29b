/*
 * Relays hand button clicks to one caller-supplied Action; each SetClickCallBack replaces the
 * previous one.
 */
using UnityEngine;
using BralaNor;
namespace AREyeMao
{
	public class HandCommand : MonoBehaviour 
	{
		private System.Action ClickCallBack;
		public HandCommand ()
		{
		}

		void Start () 
		{
		}

		void Update () 
		{
		}

		public void SetClickCallBack(System.Action callBack)
		{
			this.ClickCallBack = callBack;
		}

		public void OnClickHandButton()
		{
			// Clicks before any callback is set, or after OnDestroy clears it, do nothing.
			if (this.ClickCallBack != null) 
			{
				this.ClickCallBack ();
			}
		}

		void OnDestroy()
		{	
			this.ClickCallBack = null;
			LogUtil.Log ("OnDestroy : " + this.GetType ().Name);
		}
	}
}
