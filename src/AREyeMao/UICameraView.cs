/*
 * Runs the AR camera screen. It subscribes to string messages on Awake, builds the AR camera
 * prefab 1.2 s after Start, and passes screen taps and button clicks to that camera's QCARCommand.
 * When "QCAR_INIT_FINISHED" arrives, it stops listening, removes the blur, fades out the loading
 * background and then allows the Escape key. A capture hides the UI for one frame, writes the
 * screen to a PNG, asks SDKCommand to copy it to the photo album and opens a share dialog 1.6 s
 * later. Back, from the button or Escape, clears the current product and loads the loading scene,
 * with the main scene set as the target.
 */
using UnityEngine;
using System.Collections;
using BralaNor;

namespace AREyeMao
{
	public class UICameraView : UIView
	{
		public GameObject BuyButton;
		public GameObject LightButton;
		
		/// <summary>
		/// Toggled by OnClickSelectButton. It is reset to false once loading ends, so the first
		/// toggle after that asks for the front camera.
		/// </summary>
		private bool IsCameraFront = false;
		private bool IsFlashLight = false;
		
		private QCARCommand _QCARCommand;
		private GameObject _ARCamera;
		
		/// <summary>
		/// Gates Escape handling in OnGUI. It stays false until the loading panel is removed,
		/// unless SetCancelable sets it.
		/// </summary>
		private bool Cancelable = false;
		
		public UICameraView()
		{
		}
		
		public static UICameraView Create()
		{
			UICameraView UI = (UICameraView)UIManager.Instance.CreateView("UICameraView");
			UI.InitView();
			return UI;
		}
		private void InitView()
		{
		}
		
		[Subscribe]
		public void OnReceiverUIMessage(string message)
		{
			if (message == "QCAR_INIT_FINISHED")
			{
				HandleQCARInitFinishedMessage();
			}
		}
					
		private void HandleQCARInitFinishedMessage()
		{
			// Both subscriptions are dropped so that a repeated message cannot run RemoveBlurPanel
			// again against objects it has already destroyed.
			Messenger.Unsubscribe(this);
			Messenger<string>.Unsubscribe(OnReceiverUIMessage);
			
			StartCoroutine(RemoveBlurPanel());
			
			LogUtil.Log ("HandleQCARInitFinishedMessage....");
		}
			
		private IEnumerator RemoveBlurPanel()
		{
			// DestroyImmediate removes the blur component and the blur panel within this frame,
			// before the fade starts.
			DestroyImmediate (GameObject.Find ("UI Root/Camera").GetComponent<BlurCommand>());
			DestroyImmediate (GameObject.Find ("UI Root/UICameraView/UIContainer/LoadAnimBgTexture/BlurPanel"));
			
			TweenAlpha TA = GameObject.Find ("UI Root/UICameraView/UIContainer/LoadAnimBgTexture").GetComponent<TweenAlpha>();
			TA.ResetToBeginning();
			TA.enabled = true;
			TA.PlayForward();
			TA = null;
			
			// Gives the alpha tween 0.7 s to play before the faded texture is destroyed.
			yield return new WaitForSeconds (0.7f);
			DestroyImmediate (GameObject.Find ("UI Root/UICameraView/UIContainer/LoadAnimBgTexture"));
			
			Cancelable = true;
			IsCameraFront = false;
			IsFlashLight = false;
		}
		
		
		void SubscribeEvent()
		{
			EasyTouch.On_SimpleTap += On_SimpleTap;
		}
		
		void UnsubscribeEvent()
		{
			EasyTouch.On_SimpleTap -= On_SimpleTap;
		}
		
		private void Awake()
		{
			// Subscribing in Awake, which runs before Start, means an init message sent early is
			// still received.
			Messenger.Subscribe(this);
			Messenger<string>.Subscribe(OnReceiverUIMessage);
		}
		
		private void Start()
		{
			StartCoroutine(DelayInit());
		}
		
		/// <summary>
		/// The AR camera is built 1.2 s after Start. Until then _QCARCommand is null and the
		/// button handlers must not be called.
		/// </summary>
		private IEnumerator DelayInit()
		{
			yield return new WaitForSeconds(1.2f);
			
			GameObject prefab = Resources.Load("Prefab/EyeMiaoARCamera", typeof(GameObject)) as GameObject;
			_ARCamera = GameObject.Instantiate(prefab) as GameObject;
			_ARCamera.name = "EyeMiaoARCamera";
			prefab = null;
			
			// After this, EasyTouch picks only through the AR camera, so taps resolve to objects
			// in the AR view such as "BackgroundPlane" and not to UI objects.
			EasyTouch.AddCamera(_ARCamera.transform.FindChild("Camera").GetComponent<Camera>(), false);
			EasyTouch.RemoveCamera(GameObject.Find("UI Root/Camera").GetComponent<Camera>());
			EasyTouch.RemoveCamera(GameObject.Find("UI Root/BlurCamera").GetComponent<Camera>());
			
			_QCARCommand = _ARCamera.GetComponent<QCARCommand>();
			// Taps are subscribed only after _QCARCommand is set, because On_SimpleTap calls it.
			SubscribeEvent ();

			yield return new WaitForSeconds(2f);
			// Waits a further 2 s. If the app data's iosReview flag is set, it shows an alert
			// whose OK button opens markerURL.
			if (PublicCache._APPData != null && PublicCache._APPData.iosReview)
			{
				UIAskAlertView.Create ().
					SetInfo ("请您对准AR识别图进行扫描").
					SetCancelButtonText ("开始AR扫描").
					SetOKButtonText ("获取识别图").
					SetOKButtonCallback (delegate(){
						Application.OpenURL(PublicCache._APPData.markerURL);
					}).Show ();
			}
		}
		
		#region EasyTouch Event 
		void On_SimpleTap(Gesture gesture)
		{
			// Ignores taps while another view is on top or when nothing was picked.
			if(!UIManager.Instance.IsTopView(this) || gesture.pickedObject == null)
			{
				return;
			}
			
			LogUtil.Log("On_SimpleTap :" + gesture.pickedObject.name);
			
			if(gesture.pickedObject.name == "BackgroundPlane")
			{
				LogUtil.Log ("点击了屏幕，自动对焦");
				
				_QCARCommand.AutoFocusCamera();
			}
			
		}
		#endregion
		
		public void OnClickSelectButton()
		{
			// The flag is toggled first and then mapped: false means back, true means front. For
			// example, the first click after init turns false into true and requests CAMERA_FRONT.
			IsCameraFront = !IsCameraFront;
			
			Vuforia.CameraDevice.CameraDirection cameraDirection;
			
			if (IsCameraFront == false)
			{
				cameraDirection = Vuforia.CameraDevice.CameraDirection.CAMERA_BACK;
			}
			else
			{
				cameraDirection = Vuforia.CameraDevice.CameraDirection.CAMERA_FRONT;
			}
			
			_QCARCommand.ChangeCameraDirection(cameraDirection);
		}
		
		public void OnClickLightButton()
		{
			IsFlashLight = !IsFlashLight;
			_QCARCommand.SetFlashLight(IsFlashLight);
		}
		
		public void OnClickCameraButton()
		{
			// The file name is fixed, so each capture overwrites the previous file.
			string mFileName  = FileUtil.FilePersistentPath("TempCapture.png");
			StartCoroutine(CaptureByRect(new Rect(0,0, Screen.width, Screen.height), mFileName));
		}
		
		public void OnClickBuyButton()
		{
			SDKCommand SDKCMD = GameObject.Find("GameScripts").GetComponent<SDKCommand>();
			SDKCMD.OpenTaobaoDetailPage (PublicCache._CurrentProduct.tbid);
			SDKCMD = null;
		}
		
		public void OnClickBackButton()
		{
			OnBackPressed ();
		}
		
		public UICameraView SetCancelable(bool cancelable)
		{
			Cancelable = cancelable;
			return this;
		}
		
		void OnGUI()
		{
			// GetKeyUp stays true for the whole frame while OnGUI can run several times in that
			// frame. The 250 gap on the static _LastPressBackKeyTime, shared by all views, keeps
			// one press from being handled more than once.
			if(Cancelable
				&& Input.GetKeyUp(KeyCode.Escape) 
				&& UIManager.Instance.IsTopView(this)
			    && DateUtil.TimeStamp13() - UIView._LastPressBackKeyTime >= 250)
			{
				UIView._LastPressBackKeyTime = DateUtil.TimeStamp13();
				OnBackPressed();
			}
		}
		
		void OnBackPressed()
		{
			// Records the main scene as the destination in PublicCache before switching to the
			// loading scene.
			PublicCache._CurrentProduct = null;
			PublicCache._CurrentSceneName = SceneConst.MAIN_SCENE_NAME;
			Application.LoadLevel (SceneConst.LOADING_SCENE_NAME);
		}
		
		/// unity截屏功能 截屏过后，有时候会消失摄像头取景界面
		private void CaptureByUnity(string mFileName)
		{
			Application.CaptureScreenshot (mFileName);
			LogUtil.Log ("截屏一张图片，保存地址：" + mFileName);
		}
		
		/// 改进版截屏功能，但是不能去截摄像头
		private IEnumerator CaptureByRect(Rect mRect, string mFileName)
		{
			// Hides the UI container and waits for the end of the frame, so ReadPixels copies a
			// rendered frame without the UI.
			this.gameObject.transform.FindChild ("UIContainer").gameObject.SetActive (false);
			yield return new WaitForEndOfFrame ();
			
			//create a texture to pass to encoding
			Texture2D mTexture = new Texture2D((int)mRect.width, (int)mRect.height, TextureFormat.RGB24, false);
			
			//put buffer into texture
			mTexture.ReadPixels(mRect, 0, 0);
			mTexture.Apply();

			byte[] bytes = mTexture.EncodeToPNG();
			System.IO.File.WriteAllBytes(mFileName, bytes);
			// Frees the texture once its PNG bytes are on disk.
			Destroy(mTexture);
			mTexture = null;
			bytes = null;
			
			this.gameObject.transform.FindChild ("UIContainer").gameObject.SetActive (true);
			LogUtil.Log ("截屏一张图片，保存地址：" + mFileName);
			
			SDKCommand SDKCMD = GameObject.Find("GameScripts").GetComponent<SDKCommand>();
			// SDKCommand reports back through this callback, which shows a success or failure
			// toast.
			SDKCMD.SaveCaptureToPhoto((bool success)=>{
				if(success){
					UIToastAlertView.Create().SetInfo("截屏保存到手机相册成功").Show();
				}else{
					UIToastAlertView.Create().SetInfo("截屏保存到手机相册失败").Show();
				}
			}, mFileName);
			SDKCMD = null;
			
			yield return new WaitForSeconds (1.6f);
			ShowShareAlertView (mFileName);
		}
		
		private void ShowShareAlertView(string filename)
		{
			string targetUrl = PublicCache._APPData.shareURL;
			if(PublicCache._TrackName != null){
				// With a track name such as "cat", the URL becomes shareURL followed by
				// "?marker=cat".
				targetUrl = targetUrl+"?marker="+PublicCache._TrackName;
			}
			UIShareAlertView.Create().
				SetCancelable(true).
					SetShareTitle(PublicCache._APPData.shareTitle).
					SetShareContent(PublicCache._APPData.shareContent).
					SetShareImage(filename).SetShareTargetURL(targetUrl).Show();
		}
		
		private void OnDestroy()
		{
			// Removes the tap handler from EasyTouch's static event, which would otherwise keep
			// calling into this destroyed view.
			UnsubscribeEvent();
			BuyButton = null;
			LightButton = null;
			
			_QCARCommand = null;
			_ARCamera = null;

			PublicCache._CurrentProduct = null;
			UIManager.Instance.RemoveView(this);
			// Unsubscribes again here for the case where the init message never arrived.
			Messenger.Unsubscribe(this);
			Messenger<string>.Unsubscribe(OnReceiverUIMessage);
			LogUtil.Log ("OnDestroy : " + this.GetType().Name);
		}
	}
}
