/*
 * Modal yes/no dialog built through UIManager and configured by chained setters that each return
 * the same instance. Create must run InitView before any setter, because the setters write to
 * labels that InitView looks up. Show replays a scale tween. A button click starts a delayed
 * coroutine for that button's callback and calls Dismiss, which reverses the tween and destroys
 * the object 0.8 seconds later. OnDestroy fires the dismiss callback, clears references and
 * unregisters the view. Escape closes the dialog only when it is cancelable, topmost, and outside
 * a back-key window that all views share.
 */
using UnityEngine;
using System.Collections;
using System;
using BralaNor;

namespace AREyeMao{
	/// <summary>
	/// 带选项的UIAskAlertView
	/// </summary>
	public class UIAskAlertView : UIView
	{

		//UIAskAlertView关闭后才会执行
		private Action DismissCallback;
		//执行确定按钮事件
		private Action OKButtonCallback;
		//执行取消按钮事件
		private Action CancelButtonCallback;
		//提示信息
		private UILabel InfoLabel;
		//确定的按钮文本
		private UILabel OKButtonLabel;
        //取消的按钮文本
		private UILabel CancelButtonLabel;
		//是否允许Esc键取消
		private bool Cancelable;

		public UIAskAlertView ()
		{

		}

		/// <summary>
		/// 创建UIAskAlertView
		/// </summary>
		public static UIAskAlertView Create ()
		{
			
			UIAskAlertView alert = (UIAskAlertView)UIManager.Instance.CreateView ("UIAskAlertView");
			alert.InitView();
			
			return alert;
		}

		/// <summary>
		/// 初始化界面
		/// </summary>
		private void InitView()
		{
			//设置组件
			InfoLabel = gameObject.transform.FindChild ("UIContainer/BgSprite/InfoLabel").GetComponent<UILabel> ();
			// The UILabel and the click listener live on the same button object, so the label's
			// gameObject is the click target.
			OKButtonLabel = gameObject.transform.FindChild ("UIContainer/BgSprite/OKButton").GetComponent<UILabel>();
			CancelButtonLabel  = gameObject.transform.FindChild ("UIContainer/BgSprite/CancelButton").GetComponent<UILabel>();
			UIEventListener.Get( OKButtonLabel.gameObject ).onClick = OnClickOKButton;
			UIEventListener.Get( CancelButtonLabel.gameObject ).onClick = OnClickCancelButton;
		}

		/// <summary>
		/// OK按钮事件处理
		/// </summary>
		/// <param name="go">Go.</param>
		private void OnClickOKButton(GameObject go)
		{
			// The callback waits 0.5 s, inside the 0.8 s before RemoveView destroys the object, so
			// the coroutine still runs on a live component.
			StartCoroutine (OnClickOKButtonCallBack());
			this.Dismiss ();
		}
		private IEnumerator OnClickOKButtonCallBack() {
			yield return new WaitForSeconds(0.5f);
			if (this.OKButtonCallback != null) {
				this.OKButtonCallback();
				// Clearing after the call means a given callback runs at most once from this
				// coroutine.
				this.OKButtonCallback=null;
			}
		}
		//cancel
		private void OnClickCancelButton(GameObject go)
		{
			StartCoroutine (OnClickCancelButtonCallBack());
			this.Dismiss ();
		}
		private IEnumerator OnClickCancelButtonCallBack() {
			yield return new WaitForSeconds(0.5f);
			if (this.CancelButtonCallback != null) {
				this.CancelButtonCallback();
				this.CancelButtonCallback=null;
			}
		}

		/// <summary>
		/// 设置显示消息
		/// </summary>
		/// <returns>The info.</returns>
		/// <param name="info">Info.</param>
		public UIAskAlertView SetInfo(string info)
		{
			this.InfoLabel.text = info;
			return this;
		}
		/// <summary>
		/// 设置ok按钮文本
		/// </summary>
		/// <returns>The o kbutton text.</returns>
		/// <param name="text">Text.</param>
		public UIAskAlertView SetOKButtonText(string text)
		{
			this.OKButtonLabel.text = text;
			return this;
		}
		/// <summary>
		/// 设置取消按钮文本
		/// </summary>
		/// <returns>The cancel button text.</returns>
		/// <param name="text">Text.</param>
		public UIAskAlertView SetCancelButtonText(string text)
		{
			this.CancelButtonLabel.text = text;
			return this;
		}

		/// <summary>
		///展示
		/// </summary>
		public UIAskAlertView Show ()
		{
			TweenScale tweenScale = gameObject.transform.FindChild( "UIContainer/BgSprite" ).GetComponent<TweenScale>();
			// Resetting first makes a repeated Show start the scale-in from its beginning state,
			// not from wherever the tween last stopped.
			tweenScale.ResetToBeginning();
			tweenScale.enabled = true;
			tweenScale.PlayForward();
			tweenScale = null;
			return this;
		}

		public UIAskAlertView SetOKButtonCallback(Action callback)
		{
			this.OKButtonCallback = callback;
			return this;
		}
		public UIAskAlertView SetCancelButtonCallback(Action callback)
		{
			this.CancelButtonCallback = callback;
			return this;
		}

		public UIAskAlertView SetDismissCallback(Action callback)
		{
			DismissCallback = callback;
			return this;
		}

		/// <summary>
		/// 关闭
		/// </summary>
		public UIAskAlertView Dismiss ()
		{
			return this.Dismiss (this.DismissCallback);
		}
		
		/// <summary>
		/// The passed callback replaces any one stored earlier, so Dismiss() with no argument just
		/// reuses the callback set by SetDismissCallback.
		/// </summary>
		public UIAskAlertView Dismiss (Action callback)
		{
			TweenScale tweenScale = gameObject.transform.FindChild( "UIContainer/BgSprite" ).GetComponent<TweenScale>();
			tweenScale.PlayReverse();
			tweenScale = null;
			DismissCallback = callback;
			StartCoroutine(RemoveView());
			return this;
		}
		IEnumerator RemoveView() {
			// The 0.8 s delay gives the reversed scale tween time to play before the object is
			// destroyed.
			yield return new WaitForSeconds(0.8f);
			GameObject.DestroyImmediate( gameObject );
		}

		void OnDestroy(){
			// The dismiss callback runs on every destruction path, whether from a button, Escape
			// or a direct Dismiss call.
			if (DismissCallback != null) {
				DismissCallback();
			}
			DismissCallback = null;
			OKButtonCallback = null;
			CancelButtonCallback = null;
			InfoLabel = null;
			OKButtonLabel = null;
			CancelButtonLabel = null;
			// Unregistering here keeps UIManager's view stack in step, so IsTopView stops
			// reporting this dialog once it is gone.
			UIManager.Instance.RemoveView(this);
			LogUtil.Log ("OnDestroy : " + this.GetType ().Name);  
		}

		/// <summary>
		/// 设置可ESC关闭
		/// </summary>
		public UIAskAlertView SetCancelable (bool cancelable)
		{
			this.Cancelable = cancelable;
			return this;
		}

		void OnGUI(){
			// The timestamp check throttles back presses across all views to one per 250 ms: after
			// a press stamped 1000, the next one is accepted only at 1250 or later, which also
			// absorbs repeated OnGUI calls within one frame.
			if (this.Cancelable && Input.GetKeyUp (KeyCode.Escape) 
				&& UIManager.Instance.IsTopView (this) 
				&& (DateUtil.TimeStamp13 () - UIView._LastPressBackKeyTime >= 250L)) {
				UIView._LastPressBackKeyTime = DateUtil.TimeStamp13 ();
				this.OnBackPressed ();
			}
		}

		void OnBackPressed(){
			Dismiss();
		}
	}

}
