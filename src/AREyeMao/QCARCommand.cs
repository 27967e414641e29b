/*
 * Starts the back camera on Start and only then publishes "QCAR_INIT_FINISHED", so listeners never
 * hear it before the camera runs. OnDestroy stops and deinitialises the device.
 * ChangeCameraDirection runs that same stop-and-deinit before opening the new direction.
 */
using UnityEngine;
using Vuforia;
using BralaNor;

namespace AREyeMao
{
	/// <summary>
	/// AR摄像头控制: starts the back camera, then tells the views that the AR camera is ready.
	/// </summary>
	public class QCARCommand : MonoBehaviour
	{
		void Start ()
		{
			CameraDevice.Instance.Init (CameraDevice.CameraDirection.CAMERA_BACK);
			CameraDevice.Instance.Start ();
			LogUtil.Log ("QCAR camera started, publish QCAR_INIT_FINISHED");
			Messenger.Publish (typeof(string), "QCAR_INIT_FINISHED");
		}

		//自动对焦一次
		public void AutoFocusCamera ()
		{
			// Trigger-auto focuses once for each call rather than refocusing continuously.
			CameraDevice.Instance.SetFocusMode (CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO);
		}

		//切换前后摄像头
		public void ChangeCameraDirection (CameraDevice.CameraDirection direction)
		{
			CameraDevice.Instance.Stop ();
			CameraDevice.Instance.Deinit ();
			CameraDevice.Instance.Init (direction);
			CameraDevice.Instance.Start ();
		}

		//闪光灯
		public void SetFlashLight (bool on)
		{
			CameraDevice.Instance.SetFlashTorchMode (on);
		}

		void OnDestroy ()
		{
			CameraDevice.Instance.Stop ();
			CameraDevice.Instance.Deinit ();
			LogUtil.Log ("OnDestroy : " + this.GetType ().Name);
		}
	}
}
