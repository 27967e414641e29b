/*
 * Plays one MP4 video on a panel attached to a tracked image target and scaled to the marker's
 * shape. Create instantiates the prefab, parents and scales it under the target object and stores
 * the marker name, path and loop flag. Start opens the file and registers OnPlayerStateChanged,
 * which plays, loops, rebinds the texture on pause or tears down on error. A lost-tracking event
 * for the same marker calls TrackLost, which destroys the object, and OnDestroy then releases the
 * material.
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
    /// 构建视频3D AR Action的参数类
    /// </summary>
    public class Video3DAction : QCARAction
    {
        /// <summary>
        /// Compared in TrackLost(string) to decide whether a lost-tracking event belongs to this
        /// action.
        /// </summary>
        private  string MarkerName;
        private string MP4FilePath;
        private bool LoopPlay;

        private VideoPlayer MP4VideoPlayer;
        private Renderer VideoRenderer;

        /// <summary>
        /// Not assigned by this code, so it must be set on the prefab because Start reads its
        /// Renderer.
        /// </summary>
        public GameObject VideoPanel;

        public Video3DAction()
        {
        }

        /// <summary>
        /// The fields are set after Instantiate returns, and Unity calls Start later, so Start sees
        /// them.
        /// </summary>
        public static Video3DAction Create(TrackableBehaviour trackable, string mp4FilePath, bool loopPlay)
        {
            string markerName = trackable.TrackableName;
            GameObject originalPrefab = Resources.Load("Prefab/Video3DAction", typeof(GameObject)) as GameObject;
            GameObject instantiatedPrefab = GameObject.Instantiate(originalPrefab) as GameObject;
            instantiatedPrefab.name = "Video3DAction";
            Video3DAction videoAction = instantiatedPrefab.GetComponent<Video3DAction>();

            // The tab-separated name must match the target object exactly; if none is found the
            // prefab keeps its root position and prefab scale.
            GameObject dynamicImageTargetGameObj = GameObject.Find("DynamicImageTarget\t" + markerName);
            // The cast runs before the null check, so a trackable that is not an ImageTarget
            // throws in every case.
            ImageTarget markerPosObj = (ImageTarget)trackable.Trackable;

            if (null != dynamicImageTargetGameObj)
            {
                instantiatedPrefab.transform.SetParent(dynamicImageTargetGameObj.transform, false);
                float x = markerPosObj.GetSize().x;
                float y = markerPosObj.GetSize().y;
                // Divides both sides by the longer one to keep the aspect ratio: a 100 by 200
                // marker gives x = -(100/200/10) = -0.05 and z = 200/200/10 = 0.1.
                float markerSize = x > y ? x : y;
                // The negative x mirrors the panel along its local x axis.
                instantiatedPrefab.transform.localScale = new Vector3(-(x / markerSize / 10), 0.1f, y / markerSize / 10);
            }
            videoAction.MarkerName = markerName;
            videoAction.MP4FilePath = mp4FilePath;
            videoAction.LoopPlay = loopPlay;

            originalPrefab = null;
            instantiatedPrefab = null;

            dynamicImageTargetGameObj = null;
            markerPosObj = null;

            return videoAction;
        }

        private void Start()
        {
            MP4VideoPlayer = GetComponent<VideoPlayer>();
            VideoRenderer = VideoPanel.GetComponent<Renderer>();

            //关联当前的播放视频与照片
            MP4VideoPlayer.MP4VideoFilePath = MP4FilePath;
            // Set before InitPlayer so that no state reported during initialisation is missed.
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
                    // Plays from the stored seek position: 0 at first, or wherever the last PAUSED
                    // state left it.
                    MP4VideoPlayer.mVideoPlayer.Play(false, MP4VideoPlayer.mSeekPosition);
                    break;

                // We have reached the end of the video
                case VideoPlayerHelper.MediaState.REACHED_END:
                    // Reset before the optional replay so a loop starts at the beginning;
                    // otherwise playback stays at its end.
                    MP4VideoPlayer.mSeekPosition = 0f;
                    if (LoopPlay)
                    {
                        MP4VideoPlayer.mVideoPlayer.Play(false, MP4VideoPlayer.mSeekPosition);
                    }
                    break;

                // The video is currently paused
                case VideoPlayerHelper.MediaState.PAUSED:
                    // Rebinds the texture with 1 by 1 tiling so the paused frame stays visible on
                    // the panel.
                    Material mt = VideoRenderer.material;
                    mt.mainTexture = MP4VideoPlayer.mVideoTexture;
                    mt.mainTextureScale = new Vector2(1f, 1f);
                    // Saved so the next READY resumes here.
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
            VideoRenderer.material.mainTextureScale = new Vector2(1f, 1f);
            LogUtil.Log("InitVideoWindowUI Success");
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

            // Destroying the game object also destroys this component, which triggers OnDestroy.
            GameObject.DestroyImmediate(gameObject);
            GameObject.DestroyImmediate(this);
            LogUtil.Log("Video3DAction TrackLost..................................");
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
