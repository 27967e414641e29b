/*
 * Shows one product's explain entries. Create stores the product, and Show slides Container in
 * from just past the right edge (NGUI width + 10) over 0.6 s, then starts DelayInit. DelayInit
 * sizes the grid to the screen and gives LoopScrollView one item per explain, and OnItemChange
 * fills each row when the list asks for it. Back calls Dismiss, which runs the callback, reverses
 * the slide over 0.8 s and destroys the view 1.2 s later. The camera button stores the product in
 * PublicCache and loads the loading scene, with the camera scene as the target.
 */
using UnityEngine;
using System;
using System.Collections;
using BralaNor;

namespace AREyeMao
{
	public class UIDetailView : UIView
	{
		private TweenPosition TP;
		private Product _Product;
		
		public LoopScrollView ListView;
		public GameObject Container;
		public UIGrid Grid;
		public UIScrollView ScrollView;
		public GameObject BuyButton;
		
		
		private bool Cancelable = false;

		
		public UIDetailView ()
		{
		}
		
		public static UIDetailView Create (Product product)
		{
			UIDetailView UI = (UIDetailView)UIManager.Instance.CreateView ("UIDetailView");
			UI._Product = product;
			UI.InitView ();
			return UI;
		}
		
		private void InitView ()
		{
			
		}
		
		public UIDetailView Show ()
		{
			TP = Container.AddComponent<TweenPosition> ();
			TP.method = UITweener.Method.EaseInOut;
			TP.from = new Vector3 (PublicCache._NGUI_WIDTH + 10, 0, 0);
			TP.to = Vector3.zero;
			TP.duration = 0.6f;
			TP.delay = 0f;
			TP.ResetToBeginning ();
			TP.PlayForward ();
			
			StartCoroutine (DelayInit ());
			return this;
		}
		
		private void Start ()
		{			
		}
		
		private IEnumerator DelayInit ()
		{
			// Cells are screen-wide and width/0.9 tall. For width 720 and height 1280, cells are
			// 800 high and the grid y is (1280-800)/2-192 = 48.
			Grid.cellWidth = PublicCache._NGUI_WIDTH;
			Grid.cellHeight = PublicCache._NGUI_WIDTH / 0.9f;
			
			Grid.gameObject.transform.localPosition = new Vector3 (0f, (PublicCache._NGUI_HEIGHT - PublicCache._NGUI_WIDTH / 0.9f) / 2f - 192f, 0f);
			Grid.repositionNow = true;
			ScrollView.UpdatePosition ();

			ListView.Init (true);
			// A null product or an empty or missing explains array gives an empty list.
			if (_Product != null && _Product.explains != null && _Product.explains.Length > 0)
			{
				ListView.UpdateListItem (_Product.explains.Length);
			}
			else
			{
				ListView.UpdateListItem (0);
			}
			
			ListView.SetDelegate (OnItemChange, OnClickItem);
			
			// Escape is ignored for 1.2 s, which covers the 0.6 s slide-in.
			yield return new WaitForSeconds (1.2f);
			Cancelable = true;
		}
		
		private Action DismissCallback;
		public UIDetailView SetDismissCallback (Action callback)
		{
			DismissCallback = callback;
			return this;
		}
		
		public UIDetailView Dismiss ()
		{
			return Dismiss (DismissCallback);
		}

		/// <summary>
		/// The callback runs at once and is not kept, so OnDestroy does not run it again.
		/// Dismissing before Show leaves TP null.
		/// </summary>
		public UIDetailView Dismiss (Action callback)
		{
			DismissCallback = callback;
			if (DismissCallback != null)
			{
				DismissCallback ();
			}
			DismissCallback = null;
			
			// The slide plays in reverse over 0.8 s, and RemoveView waits 1.2 s, so the tween ends
			// before the object is destroyed.
			TP.duration = 0.8f;
			TP.PlayReverse();
			StartCoroutine(RemoveView());
			return this;
		}
		
		private IEnumerator RemoveView ()
		{
			yield return new WaitForSeconds (1.2f);
			DestroyImmediate (this.gameObject);
		}
		
		private void OnClickItem (GameObject go, int position)
		{
			LogUtil.Log ("OnClickItem:" + go.name + "," + position);
		}
		
		private void OnItemChange (GameObject go, int position)
		{
			UpdateItemViewData (go, position);
			LogUtil.Log ("OnItemChange:" + go.name + "," + position);
		}
		
		private void UpdateItemViewData (GameObject go, int position)
		{
			UILabel TitleLabel = go.transform.FindChild ("Content/TitleLabel").GetComponent<UILabel> ();
			TitleLabel.text = _Product.explains [position].title;
			
			UILabel DescLabel = go.transform.FindChild ("Content/DescLabel").GetComponent<UILabel> ();
			DescLabel.text = _Product.explains [position].desc;
			
			UITexture ExplainTexture = go.transform.FindChild ("Content/PicTexture").GetComponent<UITexture> ();
			// Cleared before the async load, so the row does not show an earlier picture while the
			// new one loads.
			ExplainTexture.mainTexture = null;
			
			// isLocal picks the in-app image loader; otherwise the picture is downloaded.
			if (_Product.explains [position].isLocal)
			{
				AsyncImageDownload.CreateSingleton ().SetAsyncInAppImage (_Product.explains [position].picture, ExplainTexture, null);
			}
			else
			{
				AsyncImageDownload.CreateSingleton ().SetAsyncImage (_Product.explains [position].picture, ExplainTexture, null);
			}
		}
		
		
		public void OnClickBackButton ()
		{
			OnBackPressed ();
		}
		
		public void OnClickBuyButton ()
		{
			LogUtil.Log ("点击了购买按钮");
			SDKCommand SDKCMD = GameObject.Find ("GameScripts").GetComponent<SDKCommand> ();
			SDKCMD.OpenTaobaoDetailPage (_Product.tbid);
			SDKCMD = null;
		}
		
		public void OnClickCameraButton ()
		{
			PublicCache._CurrentProduct = _Product;
			PublicCache._CurrentSceneName = SceneConst.CAMERA_SCENE_NAME;
			Application.LoadLevel (SceneConst.LOADING_SCENE_NAME);
		}
		
		public UIDetailView SetCancelable (bool cancelable)
		{
			Cancelable = cancelable;
			return this;
		}
		
		void OnGUI ()
		{
			if (Cancelable
				&& Input.GetKeyUp (KeyCode.Escape) 
				&& UIManager.Instance.IsTopView (this)
			    && DateUtil.TimeStamp13 () - UIView._LastPressBackKeyTime >= 250)
			{
				UIView._LastPressBackKeyTime = DateUtil.TimeStamp13 ();
				OnBackPressed ();
			}
		}
		
		void OnBackPressed ()
		{
			Dismiss ();
		}

		private void OnDestroy ()
		{
			// Runs a callback from SetDismissCallback when the view is destroyed without going
			// through Dismiss.
			if (DismissCallback != null)
			{
				DismissCallback ();
			}
			
			DismissCallback = null;
			TP = null;
			
			_Product = null;
			
			ListView = null;
			Container = null;
			Grid = null;
			ScrollView = null;
			BuyButton = null;
			
			// Unregisters from UIManager so that IsTopView checks no longer see this view.
			UIManager.Instance.RemoveView (this);
			LogUtil.Log ("OnDestroy : " + this.GetType ().Name);
		}
	}
}
