/*
 * A share dialog that passes a title, content, image and target URL to the Umeng.Social API for
 * several social platforms. Chained setters fill the share fields, and Show hands them to the SDK
 * for each platform before playing the scale tween forward. Each platform button then shares
 * directly with ShareCallback and dismisses the dialog at once, without waiting for the result.
 * Dismiss plays the tween backward, destroys the object after 0.6 seconds, and OnDestroy runs the
 * dismiss callback and unregisters the view. When Cancelable is set, a released Escape key also
 * dismisses it while it is the top view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AREyeMao;
using BralaNor;

namespace AREyeMao
{
	public class UIShareAlertView : UIView
	{
		//解散回调
		private System.Action DismissCallback;
		//平台数组
		private Umeng.Platform[] _Platforms = {Umeng.Platform.WEIXIN_CIRCLE,Umeng.Platform.WEIXIN,Umeng.Platform.QZONE,Umeng.Platform.QQ};
		private Umeng.Social.ShareDelegate ShareCallback;
		//分享标题
		private string ShareTitle;
		//分享内容
		private string ShareContent;
		//分享图片
		private string ShareImage;
		//分享链接
		private string ShareTargetURL;
		//是否可取消
		private bool Cancelable = false;

		public static UIShareAlertView Create()
		{
			UIShareAlertView view = (UIShareAlertView)UIManager.Instance.CreateView ("UIShareAlertView");
			view.InitView ();
			return view;
		}

		/// <summary>
		/// 初始化控件绑定事件
		/// </summary>
		private void InitView()
		{

		}

		private void Start()
		{
			// SDK keys and ShareCallback are set in Start, which Unity runs before this
			// component's first frame, not during Create.
			Umeng.Social.SetAppKey("YOUR_UMENG_APP_KEY");
			Umeng.Social.SetQQAppIdAndAppKey("YOUR_QQ_APP_ID","YOUR_QQ_APP_KEY");
			Umeng.Social.SetWechatAppIdAndSecret("YOUR_WECHAT_APP_ID","YOUR_WECHAT_APP_SECRET");

			ShareCallback = (platform, stCode, errorMsg)=>{
				// A status code of 200 is logged as success, and any other code is logged with the
				// error message.
				if(stCode == 200){
					LogUtil.Log("分享成功");
				}else{
					LogUtil.Log("分享失败" + errorMsg);
				}
			};
		}

		/// <summary>
		/// 显示弹出框
		/// </summary>
		public UIShareAlertView Show()
		{
			//微信朋友圈
			Umeng.Social.SetPlatformShareContent(Umeng.Platform.WEIXIN_CIRCLE, this.ShareContent, this.ShareImage, this.ShareTitle, this.ShareTargetURL);
			//微信好友
			Umeng.Social.SetPlatformShareContent(Umeng.Platform.WEIXIN, this.ShareContent, this.ShareImage, this.ShareTitle, this.ShareTargetURL);
			//新浪微博
			Umeng.Social.SetPlatformShareContent(Umeng.Platform.SINA, this.ShareContent, this.ShareImage, this.ShareTitle, this.ShareTargetURL);
			//QQ好友
			Umeng.Social.SetPlatformShareContent(Umeng.Platform.QQ, this.ShareContent, this.ShareImage, this.ShareTitle, this.ShareTargetURL);
			TweenScale tweenScale = this.gameObject.transform.FindChild ("UIContainer/BgSprite").GetComponent<TweenScale> ();
			tweenScale.ResetToBeginning ();
			tweenScale.enabled = true;
			tweenScale.PlayForward ();
			return this;
		}

		public UIShareAlertView SetShareContent(string content)
		{
			ShareContent = content;
			return this;
		}

		public UIShareAlertView SetShareTitle(string title)
		{
			ShareTitle = title;
			return this;
		}

		public UIShareAlertView SetShareImage(string image)
		{
			ShareImage = image;
			return this;
		}

		public UIShareAlertView SetShareTargetURL(string targetURL)
		{
			ShareTargetURL = targetURL;
			return this;
		}

		public UIShareAlertView SetDismissCallback(System.Action callback)
		{
			DismissCallback = callback;
			return this;
		}

		public UIShareAlertView Dismiss()
		{
			// Keeps the callback stored by SetDismissCallback.
			return this.Dismiss (DismissCallback);
		}

		/// <summary>
		/// 解散
		/// </summary>
		/// <returns>The dismiss.</returns>
		public UIShareAlertView Dismiss(System.Action callback)
		{
			TweenScale tweenScale = this.gameObject.transform.FindChild ("UIContainer/BgSprite").GetComponent<TweenScale> ();
			tweenScale.PlayReverse ();
			// Replaces the stored callback, and null suppresses it; it runs from OnDestroy.
			DismissCallback = callback;
			StartCoroutine (RemoveView ());
			return this;
		}

		/// <summary>
		/// 移除
		/// </summary>
		private IEnumerator RemoveView()
		{
			// Waits 0.6 s here, shorter than the other alert views, before destroying the object.
			yield return new WaitForSeconds (0.6f);
			DestroyImmediate (this.gameObject);
		}

		public void OnClickWXPYQButton()
		{
			// Only the content and image go to the direct share, together with ShareCallback, and
			// the dialog is dismissed right after the call.
			Umeng.Social.DirectShare(Umeng.Platform.WEIXIN_CIRCLE,this.ShareContent,this.ShareImage,this.ShareCallback);
			this.Dismiss ();
		}

		public void OnClickWXHYButton()
		{
			Umeng.Social.DirectShare(Umeng.Platform.WEIXIN,this.ShareContent,this.ShareImage,this.ShareCallback);
			this.Dismiss ();
		}

		public void OnClickSinaButton()
		{
			Umeng.Social.DirectShare(Umeng.Platform.SINA,this.ShareContent,this.ShareImage,this.ShareCallback);
			this.Dismiss ();
		}

		public void OnClickQQHYButton()
		{
			Umeng.Social.DirectShare(Umeng.Platform.QQ,this.ShareContent,this.ShareImage,this.ShareCallback);
			this.Dismiss ();
		}

		/// <summary>
		/// Closes the dialog without sharing.
		/// </summary>
		public void OnClickCancelButton()
		{
			this.Dismiss ();
		}

		private void OnDestroy()
		{
			// Runs on any destruction of the object, including scene teardown.
			if (DismissCallback != null) {
				DismissCallback ();
			}
			DismissCallback = null;
			ShareCallback = null;
			_Platforms = null;
			UIManager.Instance.RemoveView (this);
			LogUtil.Log ("OnDestroy : " + this.GetType ().Name);
		}

		/// <summary>
		/// Sets the cancelable.
		/// </summary>
		/// <returns>The cancelable.</returns>
		/// <param name="cancelable">If set to <c>true</c> cancelable.</param>
		public UIShareAlertView SetCancelable(bool cancelable)
		{
			Cancelable = cancelable;
			return this;
		}

		void OnGUI ()
		{
			// OnGUI can fire several times per frame, so the gap of at least 250 in TimeStamp13
			// since the last accepted press keeps one release from triggering twice.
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
