/*
 * A modal alert with a message label and a single OK button, built through the UI manager and set
 * up with chained setters that each return the view. Create loads the view and binds the click
 * handler, and Show plays the background scale tween forward. Dismiss plays that tween backward
 * and destroys the object 0.8 seconds later, and OnDestroy then runs the dismiss callback and
 * unregisters the view. Pressing OK dismisses at once and runs the OK callback 0.5 seconds later.
 * When Cancelable is set, a released Escape key dismisses the view while it is the top view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BralaNor;

namespace AREyeMao
{
	public class UIOKAlertView : UIView
	{
		//解散回调
		private System.Action DismissCallback;
		//确认回调
		private System.Action OKButtonCallback;
		//信息
		private UILabel InfoLabel;
		//确认按钮
		private UILabel OKButtonLabel;
		//是否可取消
		private bool Cancelable = false;

		/// <summary>
		/// The cast throws if the manager returns a view of another type; controls are bound before
		/// returning so the setters can be used straight away.
		/// </summary>
		public static UIOKAlertView Create()
		{
			UIOKAlertView view = (UIOKAlertView)UIManager.Instance.CreateView ("UIOKAlertView");
			view.InitView ();
			return view;
		}

		/// <summary>
		/// 初始化控件绑定事件
		/// </summary>
		private void InitView()
		{
			// These paths must match the view's hierarchy, or FindChild returns null and
			// GetComponent throws.
			InfoLabel = this.gameObject.transform.FindChild ("UIContainer/BgSprite/InfoLabel").GetComponent<UILabel>();
			OKButtonLabel = this.gameObject.transform.FindChild ("UIContainer/BgSprite/OKButton").GetComponent<UILabel> ();
			// Assigning onClick replaces any handler already bound to the button.
			UIEventListener.Get (OKButtonLabel.gameObject).onClick = OnClickOKButton;
		}

		/// <summary>
		/// 点击确认按键事件
		/// </summary>
		private void OnClickOKButton(GameObject go)
		{
			// The callback waits 0.5 s while removal waits 0.8 s, so it still runs before the
			// object and its coroutines are destroyed.
			StartCoroutine (OnClickOKButtonCallBack ());
			this.Dismiss ();
		}

		/// <summary>
		/// 点击确认按键后执行回调事件
		/// </summary>
		private IEnumerator OnClickOKButtonCallBack()
		{
			yield return new WaitForSeconds (0.5f);
			if (OKButtonCallback != null) {
				OKButtonCallback ();
				// Cleared after the call so this instance runs it only once.
				OKButtonCallback = null;
			}
		}

		/// <summary>
		/// 设置提示信息
		/// </summary>
		/// <returns>The info.</returns>
		/// <param name="info">Info.</param>
		public UIOKAlertView SetInfo(string info)
		{
			this.InfoLabel.text = info;
			return this;
		}

		/// <summary>
		/// 设置确认按键文本
		/// </summary>
		/// <returns>The OK button text.</returns>
		/// <param name="text">Text.</param>
		public UIOKAlertView SetOKButtonText(string text)
		{
			this.OKButtonLabel.text = text;
			return this;
		}

		/// <summary>
		/// 显示弹出框
		/// </summary>
		public UIOKAlertView Show()
		{
			TweenScale tweenScale = this.gameObject.transform.FindChild ("UIContainer/BgSprite").GetComponent<TweenScale> ();
			tweenScale.ResetToBeginning ();
			tweenScale.enabled = true;
			tweenScale.PlayForward ();
			return this;
		}

		public UIOKAlertView SetOKButtonCallback(System.Action callback)
		{
			OKButtonCallback = callback;
			return this;
		}

		public UIOKAlertView SetDismissCallback(System.Action callback)
		{
			DismissCallback = callback;
			return this;
		}

		/// <summary>
		/// Passes the stored callback on, so the one set by SetDismissCallback is kept.
		/// </summary>
		public UIOKAlertView Dismiss()
		{
			return this.Dismiss (DismissCallback);
		}

		/// <summary>
		/// 解散
		/// </summary>
		/// <returns>The dismiss.</returns>
		public UIOKAlertView Dismiss(System.Action callback)
		{
			TweenScale tweenScale = this.gameObject.transform.FindChild ("UIContainer/BgSprite").GetComponent<TweenScale> ();
			tweenScale.PlayReverse ();
			// Replaces the stored callback, and null suppresses it; it actually runs later, in
			// OnDestroy.
			DismissCallback = callback;
			StartCoroutine (RemoveView ());
			return this;
		}

		/// <summary>
		/// 移除
		/// </summary>
		private IEnumerator RemoveView()
		{
			yield return new WaitForSeconds (0.8f);
			// Destroying the object triggers OnDestroy, which runs the dismiss callback.
			DestroyImmediate (this.gameObject);
		}

		private void OnDestroy()
		{
			if (DismissCallback != null) {
				DismissCallback ();
			}
			DismissCallback = null;
			OKButtonCallback = null;
			InfoLabel = null;
			OKButtonLabel = null;
			UIManager.Instance.RemoveView (this);
			LogUtil.Log ("OnDestroy : " + this.GetType ().Name);
		}

		/// <summary>
		/// Sets the cancelable.
		/// </summary>
		/// <returns>The cancelable.</returns>
		/// <param name="cancelable">If set to <c>true</c> cancelable.</param>
		public UIOKAlertView SetCancelable(bool cancelable)
		{
			Cancelable = cancelable;
			return this;
		}

		void OnGUI ()
		{
			// OnGUI can run several times per frame, so the gap of at least 250 in TimeStamp13
			// since the last accepted press stops one key release from dismissing twice.
			if (Cancelable && Input.GetKeyUp (KeyCode.Escape) && UIManager.Instance.IsTopView (this) && BralaNor.DateUtil.TimeStamp13 () - _LastPressBackKeyTime >= 250L) {
				_LastPressBackKeyTime = BralaNor.DateUtil.TimeStamp13 ();
				OnBackPressed ();
			}
		}

		/// <summary>
		/// 点击了返回按键
		/// </summary>
		private void OnBackPressed()
		{
			this.Dismiss ();
		}
	}
}
