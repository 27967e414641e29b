/*
 * Shows a list of MP4 videos, one at a time, on a panel attached to a tracked image target, with
 * an on-screen hand button that switches to the next video. Create builds the prefab and stores
 * the marker name, the path list and the loop flag. Start then opens the first path and creates
 * the hidden button. The player reports every state change to OnPlayerStateChanged, which plays,
 * loops, resumes or tears down. Both TrackLost overloads destroy the button and this object, which
 * runs OnDestroy to release the material.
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
    public class MuchVideo3DAction : QCARAction
    {
        /// <summary>
        /// Compared against the incoming marker name in TrackLost(string) to decide whether a
        /// lost-tracking event belongs to this action.
        /// </summary>
        private  string MarkerName;
        /// <summary>
        /// Start reads index 0, so the array must hold at least one path.
        /// </summary>
        private string[] MP4FilePathArray;
        private bool LoopPlay;

        private VideoPlayer MP4VideoPlayer;
        private Renderer VideoRenderer;

        /// <summary>
        /// Created in Start under "UI Root", so it is not a child of this object and TrackLost must
        /// destroy it separately.
        /// </summary>
        private GameObject _HandButton;
        private HandCommand _HandCommand;

        /// <summary>
        /// Not assigned by this code, so it must already be set on the prefab, because Start reads
        /// its Renderer.
        /// </summary>
        public GameObject VideoPanel;

        /// <summary>
        /// Index into MP4FilePathArray of the video now loaded; it always stays in the range 0 to
        /// Length-1.
        /// </summary>
        private int CurrentVideoIndex = 0;


        public MuchVideo3DAction()
        {
        }

        /// <summary>
        /// The fields are filled in after Instantiate returns, and Unity calls Start only later,
        /// before the first frame update, so Start sees them set.
        /// </summary>
        public static MuchVideo3DAction Create(TrackableBehaviour trackable, string[] mp4FilePathArray, bool loopPlay)
        {
            string markerName = trackable.TrackableName;
            GameObject originalPrefab = Resources.Load("Prefab/MuchVideo3DAction", typeof(GameObject)) as GameObject;
            GameObject instantiatedPrefab = GameObject.Instantiate(originalPrefab) as GameObject;
            instantiatedPrefab.name = "MuchVideo3DAction";
            MuchVideo3DAction videoAction = instantiatedPrefab.GetComponent<MuchVideo3DAction>();

            // The tab-separated name must match the target object exactly; if none is found the
            // prefab stays at the scene root with its prefab scale.
            GameObject dynamicImageTargetGameObj = GameObject.Find("DynamicImageTarget\t" + markerName);
            // The cast runs before the null check, so a trackable that is not an ImageTarget
            // throws even when no target object exists.
            ImageTarget markerPosObj = (ImageTarget)trackable.Trackable;

            if (null != dynamicImageTargetGameObj)
            {
                instantiatedPrefab.transform.SetParent(dynamicImageTargetGameObj.transform, false);
                float x = markerPosObj.GetSize().x;
                float y = markerPosObj.GetSize().y;
                // Scales by the longer side so the panel keeps the marker's aspect ratio: a 200 by
                // 100 marker gives x = -(200/200/10) = -0.1 and z = 100/200/10 = 0.05.
                float markerSize = x > y ? x : y;
                // The negative x mirrors the panel along its local x axis.
                instantiatedPrefab.transform.localScale = new Vector3(-(x / markerSize / 10), 0.1f, y / markerSize / 10);
            }
            videoAction.MarkerName = markerName;
            videoAction.MP4FilePathArray = mp4FilePathArray;
            videoAction.LoopPlay = loopPlay;

            originalPrefab = null;
            instantiatedPrefab = null;

            dynamicImageTargetGameObj = null;
            markerPosObj = null;

            return videoAction;
        }

        private void Start()
        {
            // The VideoPlayer component must be on the same prefab as this action.
            MP4VideoPlayer = GetComponent<VideoPlayer>();
            VideoRenderer = VideoPanel.GetComponent<Renderer>();

            //关联当前的播放视频与照片
            MP4VideoPlayer.MP4VideoFilePath = MP4FilePathArray[CurrentVideoIndex];

            // The delegate is set before InitPlayer so that no state change reported during
            // initialisation is missed.
            MP4VideoPlayer.mStateDelegate = OnPlayerStateChanged;
            MP4VideoPlayer.InitPlayer();
            GameObject originalPrefab = Resources.Load("Prefab/HandButton", typeof(GameObject)) as GameObject;
            _HandButton = GameObject.Instantiate(originalPrefab) as GameObject;
            // Throws if there is no object named "UI Root".
            _HandButton.transform.SetParent(GameObject.Find("UI Root").transform, false);

            _HandCommand = _HandButton.GetComponent<HandCommand>();
            _HandCommand.SetClickCallBack(OnClickHandButtonCallBack);
            // Hidden until the first PLAYING state, when InitVideoWindowUI shows it.
            _HandButton.SetActive(false);

            originalPrefab = null;
        }

        private void OnClickHandButtonCallBack()
        {
            // Cycles through the list: with 3 paths, index 2 becomes 3, which wraps to 0.
            CurrentVideoIndex++;
            if (CurrentVideoIndex >= MP4FilePathArray.Length)
            {
                CurrentVideoIndex = 0;
            }
            // Reinitialises the same player with the new path and handler, so the READY case
            // starts the next video.
            MP4VideoPlayer.ReInitPlayer(MP4FilePathArray[CurrentVideoIndex], OnPlayerStateChanged);
            LogUtil.Log("OnClickHandButtonCallBack......");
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
                    // Starts from the stored seek position, which is 0 at first and the paused
                    // position after a PAUSED state.
                    MP4VideoPlayer.mVideoPlayer.Play(false, MP4VideoPlayer.mSeekPosition);
                    break;

                // We have reached the end of the video
                case VideoPlayerHelper.MediaState.REACHED_END:
                    // Reset before the optional replay so a looped video starts from the
                    // beginning; without looping the video stays at its end.
                    MP4VideoPlayer.mSeekPosition = 0f;
                    if (LoopPlay)
                    {
                        MP4VideoPlayer.mVideoPlayer.Play(false, MP4VideoPlayer.mSeekPosition);
                    }
                    break;

                // The video is currently paused
                case VideoPlayerHelper.MediaState.PAUSED:
                    // Rebinds the video texture and a 1 by 1 tiling so the panel keeps showing the
                    // paused frame.
                    Material mt = VideoRenderer.material;
                    mt.mainTexture = MP4VideoPlayer.mVideoTexture;
                    mt.mainTextureScale = new Vector2(1f, 1f);
                    // Saved so that the next READY resumes from this point.
                    MP4VideoPlayer.mSeekPosition = MP4VideoPlayer.mVideoPlayer.GetCurrentPosition();
                    break;

                // The video has stopped
                case VideoPlayerHelper.MediaState.STOPPED:
                    MP4VideoPlayer.mSeekPosition = 0f;
                    break;

                // The video is currently playing
                case VideoPlayerHelper.MediaState.PLAYING:
                    // A new coroutine starts on every PLAYING state, including each loop and each
                    // switch of video.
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
                    // Tears down the whole action, then drops it from the shared action list.
                    TrackLost();
                    PublicCache._QCARActions.Remove(this);
                    break;
            }
        }

        private IEnumerator InitVideoWindowUI()
        {
            // Waits 0.3 seconds of scaled game time after playback starts before the panel and
            // button are shown.
            yield return new WaitForSeconds(0.3f);

            VideoPanel.SetActive(true);
            _HandButton.SetActive(true);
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

            // Destroys the button's component and object first, then this object and component,
            // whose destruction runs OnDestroy.
            GameObject.DestroyImmediate(_HandCommand);
            GameObject.DestroyImmediate(_HandButton);
            GameObject.DestroyImmediate(gameObject);
            GameObject.DestroyImmediate(this);
            LogUtil.Log("MuchVideo3DAction TrackLost..................................");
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

            _HandButton = null;
            _HandCommand = null;

            VideoPanel = null;

            LogUtil.Log("OnDestroy : " + GetType().Name);
        }
    }
}
