/*
 * A modal progress dialog showing a message and a slider, created through the UI manager and set
 * up with chained setters. The slider starts at 0, and callers move it with SetProgressValue and
 * read it back with GetProgress. Show plays the scale tween forward, while Dismiss plays it
 * backward and destroys the object after 0.8 seconds. OnDestroy then runs the dismiss callback and
 * unregisters the view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BralaNor;

namespace AREyeMao
{
	public class UIProgressAlertView : UIView
	{
		//解散回调
		private System.Action DismissCallback;
		//信息
		private UILabel InfoLabel;
		private UISlider Slider;

		public static UIProgressAlertView Create()
		{
			UIProgressAlertView view = (UIProgressAlertView)UIManager.Instance.CreateView ("UIProgressAlertView");
			view.InitView ();
			return view;
		}

		/// <summary>
		/// 初始化控件绑定事件
		/// </summary>
		private void InitView()
		{
			InfoLabel = this.gameObject.transform.FindChild ("UIContainer/BgSprite/InfoLabel").GetComponent<UILabel>();
			Slider = this.gameObject.transform.FindChild ("UIContainer/BgSprite/Progress").GetComponent<UISlider>();
			// Starts empty whatever value the slider holds in its saved state.
			Slider.value = 0;
		}

		/// <summary>
		/// 设置提示信息
		/// </summary>
		/// <returns>The info.</returns>
		/// <param name="info">Info.</param>
		public UIProgressAlertView SetInfo(string info)
		{
			this.InfoLabel.text = info;
			return this;
		}

		/// <summary>
		/// Sets the progress value.
		/// </summary>
		/// <returns>The progress value.</returns>
		/// <param name="value">Value.</param>
		public UIProgressAlertView SetProgressValue(float value)
		{
			// NGUI slider values run from 0 to 1, so 0.25 fills a quarter of the bar.
			Slider.value = value;
			return this;
		}

		public float GetProgress()
		{
			return Slider.value;
		}

		/// <summary>
		/// 显示弹出框
		/// </summary>
		public UIProgressAlertView Show()
		{
			TweenScale tweenScale = this.gameObject.transform.FindChild ("UIContainer/BgSprite").GetComponent<TweenScale> ();
			tweenScale.ResetToBeginning ();
			tweenScale.enabled = true;
			tweenScale.PlayForward ();
			return this;
		}

		public UIProgressAlertView SetDismissCallback(System.Action callback)
		{
			DismissCallback = callback;
			return this;
		}

		public UIProgressAlertView Dismiss()
		{
			// Reuses the callback stored by SetDismissCallback.
			return this.Dismiss (DismissCallback);
		}

		/// <summary>
		/// 解散
		/// </summary>
		/// <returns>The dismiss.</returns>
		public UIProgressAlertView Dismiss(System.Action callback)
		{
			TweenScale tweenScale = this.gameObject.transform.FindChild ("UIContainer/BgSprite").GetComponent<TweenScale> ();
			tweenScale.PlayReverse ();
			// Replaces the stored callback; it runs from OnDestroy once the object is destroyed.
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
			// Destruction after the reverse tween triggers OnDestroy.
			DestroyImmediate (this.gameObject);
		}

		private void OnDestroy()
		{
			if (DismissCallback != null) {
				// Runs however the object is destroyed, not only after Dismiss.
				DismissCallback ();
			}
			DismissCallback = null;
			InfoLabel = null;
			Slider = null;
			UIManager.Instance.RemoveView (this);
			LogUtil.Log ("OnDestroy : " + this.GetType ().Name);
		}
	}
}
