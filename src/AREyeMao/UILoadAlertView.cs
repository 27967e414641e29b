/*
 * Shows a loading alert. Create calls InitView to find InfoLabel, so SetInfo works only on views
 * built by Create. Show plays the scale-in tween and starts the spinner's rotation. Dismiss
 * reverses the scale, keeps the callback and destroys the view after 0.8 s. The callback then runs
 * from OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections;
using BralaNor;

namespace AREyeMao
{
	public class UILoadAlertView : UIView
	{
		private UILabel InfoLabel;
		
		public UILoadAlertView ()
		{
		}
		
		public static UILoadAlertView Create ()
		{
			UILoadAlertView UI = (UILoadAlertView)UIManager.Instance.CreateView ("UILoadAlertView");
			UI.InitView ();
			return UI;
		}
		
		private void InitView ()
		{
			InfoLabel = this.gameObject.transform.FindChild ("UIContainer/BgSprite/InfoLabel").GetComponent<UILabel>();
		}
		
		public UILoadAlertView SetInfo (string info)
		{
			InfoLabel.text = info;
			return this;
		}
		
		public UILoadAlertView Show ()
		{
			TweenScale TS = this.gameObject.transform.FindChild ("UIContainer/BgSprite").GetComponent<TweenScale> ();
			TS.ResetToBeginning();
			TS.enabled = true;
			TS.PlayForward();
						
			TweenRotation TR = this.gameObject.transform.FindChild ("UIContainer/BgSprite/LoadSprite").GetComponent<TweenRotation> ();
			TR.ResetToBeginning();
			TR.enabled = true;
			TR.PlayForward();
			
			return this;
		}

		private Action DismissCallback;
		public UILoadAlertView SetDismissCallback (Action callback)
		{
			DismissCallback = callback;
			return this;
		}
		
		public UILoadAlertView Dismiss ()
		{
			// Reuses the callback stored by SetDismissCallback. Calling Dismiss(null) drops it.
			return Dismiss (DismissCallback);
		}
		
		public UILoadAlertView Dismiss (Action callback)
		{
			TweenScale TS = this.gameObject.transform.FindChild ("UIContainer/BgSprite").GetComponent<TweenScale> ();
			TS.PlayReverse();
			
			// Unlike UIDetailView, the callback is not run here. It runs in OnDestroy, about 0.8 s
			// later.
			DismissCallback = callback;
			
			StartCoroutine (RemoveView ());
			return this;
		}
		
		private IEnumerator RemoveView ()
		{
			yield return new WaitForSeconds (0.8f);
			DestroyImmediate (this.gameObject);
		}
		
		private void OnDestroy ()
		{
			if (DismissCallback != null)
			{
				DismissCallback ();
			}
			
			DismissCallback = null;
			InfoLabel = null;
			
			UIManager.Instance.RemoveView (this);
			LogUtil.Log ("OnDestroy : " + this.GetType ().Name);
		}
	}
}
