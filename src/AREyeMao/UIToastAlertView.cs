/*
 * A short-lived toast message, with at most one on screen at a time, tracked in a static field.
 * Create destroys any current toast immediately, then builds a new one with a 1.5 second display
 * time. Show fades the container in and starts AutoDismiss. After ShowTime, Dismiss fades it out
 * and destroys it 0.8 seconds later, so a default toast lasts about 2.3 seconds in all.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace AREyeMao
{
	public class UIToastAlertView : UIView
	{
		//默认弹出停留的时间
		private const float DEFAULT_SHOW_TIME = 1.5f;

		//对话框实例
		private static UIToastAlertView _ToastAlertView;

		//弹出停留的时间
		private float ShowTime = 0f;
		//信息
		private UILabel InfoLabel;

		public static UIToastAlertView Create()
		{
			//防止重复提示
			if (_ToastAlertView != null) {
				// DestroyImmediate runs the old toast's OnDestroy synchronously, which nulls the
				// static field before the new view is stored below.
				_ToastAlertView.QuickRelease ();
			}
			UIToastAlertView view = (UIToastAlertView)UIManager.Instance.CreateView ("UIToastAlertView");
			view.InitView ();
			view.ShowTime = DEFAULT_SHOW_TIME;
			_ToastAlertView = view;
			return view;
		}

		/// <summary>
		/// 初始化控件绑定事件
		/// </summary>
		private void InitView()
		{
			InfoLabel = this.gameObject.transform.FindChild ("UIContainer/BgSprite/InfoLabel").GetComponent<UILabel>();
		}

		/// <summary>
		/// 设置提示信息
		/// </summary>
		/// <returns>The info.</returns>
		/// <param name="info">Info.</param>
		public UIToastAlertView SetInfo(string info)
		{
			this.InfoLabel.text = info;
			return this;
		}

		/// <summary>
		/// 设置弹出停留时间
		/// </summary>
		/// <returns>The show time.</returns>
		/// <param name="showTime">Show time.</param>
		public UIToastAlertView SetShowTime(float showTime)
		{
			ShowTime = showTime;
			return this;
		}

		/// <summary>
		/// 显示弹出框
		/// </summary>
		public UIToastAlertView Show()
		{
			TweenAlpha tweenAlpha = this.gameObject.transform.FindChild ("UIContainer").GetComponent<TweenAlpha> ();
			tweenAlpha.ResetToBeginning ();
			tweenAlpha.enabled = true;
			tweenAlpha.PlayForward ();
			// The coroutine reads ShowTime as it starts, so SetShowTime must be called before Show
			// to take effect.
			StartCoroutine (AutoDismiss ());
			return this;
		}

		/// <summary>
		/// 自动解散
		/// </summary>
		private IEnumerator AutoDismiss()
		{
			yield return new WaitForSeconds (ShowTime);
			this.Dismiss ();
		}

		/// <summary>
		/// 解散
		/// </summary>
		/// <returns>The dismiss.</returns>
		public UIToastAlertView Dismiss()
		{
			TweenAlpha tweenAlpha = this.gameObject.transform.FindChild ("UIContainer").GetComponent<TweenAlpha> ();
			tweenAlpha.PlayReverse ();
			StartCoroutine (RemoveView ());
			return this;
		}

		/// <summary>
		/// 移除
		/// </summary>
		private IEnumerator RemoveView()
		{
			yield return new WaitForSeconds (0.8f);
			// Triggers OnDestroy, which clears the static instance so the next Create skips
			// QuickRelease.
			DestroyImmediate (this.gameObject);
		}

		/// <summary>
		/// 快速释放
		/// </summary>
		private void QuickRelease()
		{
			DestroyImmediate (this.gameObject);
		}

		private void OnDestroy()
		{
			UIManager.Instance.RemoveView (this);
			InfoLabel = null;
			// Any destroyed toast nulls the shared field, including one destroyed by QuickRelease.
			_ToastAlertView = null;
			BralaNor.LogUtil.Log ("OnDestroy : " + this.GetType ().Name);
		}
	}
}
