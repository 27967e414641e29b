/*
 * Holds a Vuforia VideoPlayerHelper and polls its status in every Update. mStateDelegate is called
 * only when the status differs from the last one seen. ReInitPlayer unloads the existing helper,
 * so InitPlayer has to run first. Update and OnDestroy both accept a missing player.
 */
using UnityEngine;
using Vuforia;
using BralaNor;

namespace AREyeMao
{
	/// <summary>
	/// 视频播放: drives Vuforia's player and reports each change of its state.
	/// </summary>
	public class VideoPlayer : MonoBehaviour
	{
		public delegate void MediaStateDelegate (VideoPlayerHelper.MediaState state);

		public string MP4VideoFilePath;
		public MediaStateDelegate mStateDelegate;
		public VideoPlayerHelper mVideoPlayer;
		public Texture2D mVideoTexture;
		public float mSeekPosition;

		private VideoPlayerHelper.MediaState mCurrentState = VideoPlayerHelper.MediaState.NOT_READY;

		public void InitPlayer ()
		{
			mVideoPlayer = new VideoPlayerHelper ();
			mVideoPlayer.Load (MP4VideoFilePath);
			mVideoTexture = new Texture2D (Screen.width, Screen.height);
		}

		public void ReInitPlayer (string path, MediaStateDelegate stateDelegate)
		{
			mVideoPlayer.Unload ();
			// Resetting to NOT_READY means the new file's first state is reported even when the
			// old file had already reached it.
			mCurrentState = VideoPlayerHelper.MediaState.NOT_READY;
			mSeekPosition = 0f;
			MP4VideoFilePath = path;
			mStateDelegate = stateDelegate;
			mVideoPlayer.Load (path);
		}

		void Update ()
		{
			if (mVideoPlayer == null) {
				return;
			}
			VideoPlayerHelper.MediaState state = mVideoPlayer.GetStatus ();
			if (state != mCurrentState) {
				mCurrentState = state;
				if (mStateDelegate != null) {
					mStateDelegate (state);
				}
			}
		}

		void OnDestroy ()
		{
			if (mVideoPlayer != null) {
				mVideoPlayer.Unload ();
			}
			mVideoPlayer = null;
			mStateDelegate = null;
			LogUtil.Log ("OnDestroy : " + this.GetType ().Name);
		}
	}
}
