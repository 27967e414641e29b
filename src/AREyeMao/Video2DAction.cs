/*
 * Plays one MP4 video on a panel placed under the "UI Root" object, so it sits in screen space and
 * is not attached to the image target. Create stores the marker name, path and loop flag on a
 * fresh prefab instance. Start opens the file and registers OnPlayerStateChanged, which plays,
 * loops, records pause positions or tears down on error. The close button and a matching
 * lost-tracking event both end in TrackLost, which destroys the object, and OnDestroy then
 * releases the material.
 */
using System.IO;
using UnityEngine;
using Vuforia;
using BralaNor;
using System.Collections;
using System.Collections.Generic;
using AREyeMao;

namespace AREyeMao
{
    /// <summary>
    /// 构建视频2D AR Action的参数类
    /// </summary>
    public class Video2DAction : QCARAction
    {
        /// <summary>
        /// Compared in TrackLost(string) to decide whether a lost-tracking event applies to this
        /// action.
        /// </summary>
        private string MarkerName;
        private string MP4FilePath;
        private bool LoopPlay;

        private VideoPlayer MP4VideoPlayer;
        private Renderer VideoRenderer;

        /// <summary>
        /// Not assigned by this code, so it must be set on the prefab before Start reads its
        /// Renderer.
        /// </summary>
        public GameObject VideoPanel;

        public Video2DAction()
        {
        }

        /// <summary>
        /// Only the trackable's name is used; its pose and size play no part in the 2D layout.
        /// </summary>
        public static Video2DAction Create(TrackableBehaviour trackable, string mp4FilePath, bool loopPlay)
        {
            string markerName = trackable.TrackableName;

            return Create(markerName, mp4FilePath, loopPlay);
        }

        /// <summary>
        /// The fields are set after Instantiate returns, and Unity calls Start later, so Start sees
        /// them.
        /// </summary>
        public static Video2DAction Create(string markerName, string mp4FilePath, bool loopPlay)
        {
            GameObject originalPrefab = Resources.Load("Prefab/Video2DAction", typeof(GameObject)) as GameObject;
            GameObject instantiatedPrefab = GameObject.Instantiate(originalPrefab) as GameObject;
            instantiatedPrefab.name = "Video2DAction";
            Video2DAction videoAction = instantiatedPrefab.GetComponent<Video2DAction>();

            GameObject uiRootGameObj = GameObject.Find("UI Root");


            // Without a "UI Root" object the instance stays at the scene root.
            if (null != uiRootGameObj)
            {
                instantiatedPrefab.transform.SetParent(uiRootGameObj.transform, false);
            }

            videoAction.MarkerName = markerName;
            videoAction.MP4FilePath = mp4FilePath;
            videoAction.LoopPlay = loopPlay;

            originalPrefab = null;
            instantiatedPrefab = null;

            uiRootGameObj = null;

            return videoAction;
        }

        private void Start()
        {
            MP4VideoPlayer = GetComponent<VideoPlayer>();
            VideoRenderer = VideoPanel.GetComponent<Renderer>();

            //关联当前的播放视频与照片

            MP4VideoPlayer.MP4VideoFilePath = MP4FilePath;
            // Registered before InitPlayer so that no state reported during initialisation is
            // missed.
            MP4VideoPlayer.mStateDelegate = OnPlayerStateChanged;
            MP4VideoPlayer.InitPlayer();
        }

        private void OnPlayerStateChanged(VideoPlayerHelper.MediaState state)
        {
            LogUtil.Log("OnPlayerStateChanged >>>>> state = " + state);
            switch (state)
            {
                // Video player is not ready for playback
                case VideoPlayerHelper.MediaState.NOT_READY:
                    break;

                // The video has been loaded successfully and is ready to play
                case VideoPlayerHelper.MediaState.READY:
                    // Plays from the stored seek position: 0 at first, or the position saved by
                    // the last PAUSED state.
                    MP4VideoPlayer.mVideoPlayer.Play(false, MP4VideoPlayer.mSeekPosition);
                    break;

                // We have reached the end of the video
                case VideoPlayerHelper.MediaState.REACHED_END:
                    // Reset first so a looped replay starts at the beginning; without looping
                    // playback stays at its end.
                    MP4VideoPlayer.mSeekPosition = 0f;
                    if (LoopPlay)
                    {
                        MP4VideoPlayer.mVideoPlayer.Play(false, MP4VideoPlayer.mSeekPosition);
                    }
                    break;

                // The video is currently paused
                case VideoPlayerHelper.MediaState.PAUSED:
                    // Unlike the 3D actions, this only records the position and does not rebind
                    // the texture.
                    MP4VideoPlayer.mSeekPosition = MP4VideoPlayer.mVideoPlayer.GetCurrentPosition();
                    break;

                // The video has stopped
                case VideoPlayerHelper.MediaState.STOPPED:
                    MP4VideoPlayer.mSeekPosition = 0f;
                    break;

                // The video is currently playing
                case VideoPlayerHelper.MediaState.PLAYING:
                    // Each PLAYING state, including every loop, starts a new coroutine.
                    StartCoroutine(InitVideoWindowUI());
                    break;

                // Something went wrong while trying to play the file.
                // The choices are in the VideoPlayerHelper.MEDIA_ERROR_CODE enum
                // Typical reasons for failure are poor network connectivity and
                // trying to play video files that are not supported
                case VideoPlayerHelper.MediaState.ERROR:
                    UIToastAlertView.Create()
                        .SetInfo("点击好快呀，休息一会吧...")
                        .Show();
                    // Destroys the action, then removes it from the shared action list.
                    TrackLost();
                    PublicCache._QCARActions.Remove(this);
                    break;
            }
        }

        private IEnumerator InitVideoWindowUI()
        {
            // Waits 0.3 seconds of scaled game time before the panel is shown and bound to the
            // video texture.
            yield return new WaitForSeconds(0.3f);

            VideoPanel.SetActive(true);
            VideoRenderer.material.mainTexture = MP4VideoPlayer.mVideoTexture;
            LogUtil.Log("InitVideoWindowUI Success");
        }

        /// <summary>
        /// 关闭播放器按钮
        /// </summary>
        public void OnClickCloseButton()
        {
            // Same teardown as the ERROR case: destroy the object, then remove it from the shared
            // action list.
            TrackLost();
            PublicCache._QCARActions.Remove(this);
        }

        /// <summary>
        /// 根据图片丢失事件 播放结束本动作逻辑
        /// </summary>
        /// <param name="markerName"></param>
        public override bool TrackLost(string markerName)
        {
            // Returns false for other markers so the caller can offer the event to other actions.
            if (markerName != MarkerName)
            {
                return false;
            }
            TrackLost();
            return true;
        }

        public override void TrackLost()
        {
            // Destroying the game object also destroys this component, which runs OnDestroy.
            GameObject.DestroyImmediate(gameObject);
            GameObject.DestroyImmediate(this);
            LogUtil.Log("Video2DAction TrackLost..................................");
        }

        void OnDestroy()
        {
            // VideoRenderer and MP4VideoPlayer are assigned in Start, so this cleanup relies on
            // Start having run.
            this.VideoRenderer.material.mainTexture = null;
            // The renderer's own copy of the material is not freed with the object.
            Destroy(this.VideoRenderer.material);

            MP4VideoPlayer.mVideoTexture = null;
            MP4VideoPlayer = null;
            VideoRenderer = null;
            VideoPanel = null;

            LogUtil.Log("OnDestroy : " + GetType().Name);
        }
    }
}
