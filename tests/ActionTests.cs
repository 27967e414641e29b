/*
 * Checks the AR actions that attach models and videos to a recognised marker. Each test starts
 * from TestHost.NewScene, makes a marker with Target, and steps the engine by single frames or
 * simulated seconds. It then checks transforms, video states and teardown when the marker is lost,
 * with the stub video player running on the simulated clock.
 */
using AREyeMao;
using UnityEngine;
using Vuforia;
using Xunit;

namespace Tests
{
    public class ActionTests
    {
        /// <summary>
        /// Builds what Vuforia makes on recognising a picture: an object whose name ends with the
        /// marker after a tab, its trackable name, and an ImageTarget of the given size.
        /// </summary>
        private static TrackableBehaviour Target(string marker, float width, float height)
        {
            TrackableBehaviour target = new GameObject("DynamicImageTarget\t" + marker).AddComponent<TrackableBehaviour>();
            target.TrackableName = marker;
            target.Trackable = new ImageTarget(new Vector2(width, height));
            return target;
        }

        /// <summary>
        /// In the stub, GetStatus itself turns PLAYING into REACHED_END once the clock passes the
        /// video's length, so this call can change the state it reports.
        /// </summary>
        private static VideoPlayerHelper.MediaState State(Component action)
        {
            return action.GetComponent<VideoPlayer>().mVideoPlayer.GetStatus();
        }

        [Fact]
        public void ModelActionHangsItsModelOnTheTargetUntilItsMarkerIsLost()
        {
            TestHost.NewScene();
            TrackableBehaviour target = Target("M", 100, 100);
            ModelAction action = ModelAction.Create("PlaceholderModel", target, "Idle", new Vector3(1, 2, 3), new Vector3(0, 90, 0), new Vector3(2, 2, 2));
            Engine.Frame();
            Assert.Same(target.transform, action.transform.parent);
            Assert.Equal(new Vector3(1, 2, 3), action.transform.localPosition);
            Assert.Equal(new Vector3(0, 90, 0), action.transform.localEulerAngles);
            Assert.Equal(new Vector3(2, 2, 2), action.transform.localScale);
            Animation anim = action.Anim;
            Assert.True(anim.IsPlaying("Idle"));
            // TrackLost answers false and keeps the action for another marker's name; for its own
            // marker it answers true and destroys the action, so Unity's overloaded == sees it as
            // null and its animation stops.
            Assert.False(action.TrackLost("Other"));
            Assert.False(action == null);
            Assert.True(action.TrackLost("M"));
            Assert.True(action == null);
            Assert.False(anim.IsPlaying("Idle"));
        }

        [Fact]
        public void SimpleModelActionHangsOnItsTargetOrStaysAtTheRoot()
        {
            TestHost.NewScene();
            TrackableBehaviour target = Target("M", 100, 100);
            SimpleModelAction action = SimpleModelAction.Create("PlaceholderSimpleModel", target, new Vector3(1, 0, 0), Vector3.zero, Vector3.one);
            Assert.Same(target.transform, action.transform.parent);
            Assert.Equal(new Vector3(1, 0, 0), action.transform.localPosition);
            // With a marker that has no target the action stays at the root, and its position
            // argument is not applied: the local position stays zero.
            SimpleModelAction loose = SimpleModelAction.Create("PlaceholderSimpleModel", "Nowhere", new Vector3(1, 0, 0), Vector3.zero, Vector3.one);
            Assert.Null(loose.transform.parent);
            Assert.Equal(Vector3.zero, loose.transform.localPosition);
            Assert.False(action.TrackLost("Nowhere"));
            Assert.True(action.TrackLost("M"));
            Assert.True(action == null);
        }

        [Fact]
        public void Video2DActionPlaysLoopsAndEndsOnErrorOrClose()
        {
            TestHost.NewScene();
            TestHost.WriteMp4("one.mp4", 1000, 1000);
            Video2DAction looping = Video2DAction.Create(Target("M", 100, 100), "one.mp4", true);
            Video2DAction once = Video2DAction.Create("M", "one.mp4", false);
            // Unlike the model actions, a 2D video hangs on the UI root rather than on the marker.
            Assert.Same(GameObject.Find("UI Root").transform, looping.transform.parent);
            Engine.Frame();
            Engine.Frame();
            Assert.Equal(VideoPlayerHelper.MediaState.PLAYING, State(looping));
            // The panel stays hidden while playback starts; 0.3 s later it shows, drawing the
            // player's texture.
            Assert.False(looping.VideoPanel.activeSelf);
            Engine.Run(0.3f);
            Assert.True(looping.VideoPanel.activeSelf);
            Assert.Same(looping.GetComponent<VideoPlayer>().mVideoTexture, looping.VideoPanel.GetComponent<Renderer>().material.mainTexture);
            // After about 1.1 s the looping video is playing again near its start, while the
            // one-shot video on the same marker has stopped at its end.
            Engine.Run(0.8f);
            Assert.Equal(VideoPlayerHelper.MediaState.PLAYING, State(looping));
            Assert.InRange(looping.GetComponent<VideoPlayer>().mVideoPlayer.GetCurrentPosition(), 0f, 0.5f);
            Assert.Equal(VideoPlayerHelper.MediaState.REACHED_END, State(once));

            Video2DAction broken = Video2DAction.Create("M", "missing.mp4", false);
            // Both go into the shared action list; one frame later the action whose file is
            // missing has been destroyed and a toast shows this message.
            PublicCache._QCARActions.Add(broken);
            PublicCache._QCARActions.Add(once);
            Engine.Frame();
            Assert.True(broken == null);
            Assert.Equal("点击好快呀，休息一会吧...", GameObject.Find("UI Root/UIToastAlertView/UIContainer/BgSprite/InfoLabel").GetComponent<UILabel>().text);
            // The list ends empty, so neither the destroyed action nor the closed one stays in it.
            once.OnClickCloseButton();
            Assert.True(once == null);
            Assert.Empty(PublicCache._QCARActions);
        }

        [Fact]
        public void Video3DActionIsSizedToItsMarker()
        {
            TestHost.NewScene();
            TestHost.WriteMp4("one.mp4", 600, 1200);
            TrackableBehaviour target = Target("M", 200, 100);
            Video3DAction action = Video3DAction.Create(target, "one.mp4", false);
            Assert.Same(target.transform, action.transform.parent);
            Assert.Equal(new Vector3(-0.1f, 0.1f, 0.05f), action.transform.localScale);
            Engine.Frame();
            Engine.Frame();
            Assert.Equal(VideoPlayerHelper.MediaState.PLAYING, State(action));
            Engine.Run(2f);
            Assert.Equal(VideoPlayerHelper.MediaState.REACHED_END, State(action));
        }

        [Fact]
        public void MuchVideo3DActionSwitchesVideosWithItsHandButton()
        {
            TestHost.NewScene();
            string[] paths = { TestHost.WriteMp4("a.mp4", 1000, 5000), TestHost.WriteMp4("b.mp4", 1000, 5000), TestHost.WriteMp4("c.mp4", 1000, 5000) };
            MuchVideo3DAction action = MuchVideo3DAction.Create(Target("M", 100, 100), paths, false);
            // The hand button is absent after one frame and present after a second frame and 0.3
            // s.
            Engine.Frame();
            Assert.Null(GameObject.Find("UI Root/HandButton"));
            Engine.Frame();
            Engine.Run(0.3f);
            HandCommand hand = GameObject.Find("UI Root/HandButton").GetComponent<HandCommand>();
            VideoPlayer player = action.GetComponent<VideoPlayer>();
            // Each click moves to the next path in order and wraps from the last back to the
            // first; two frames later the new video is playing.
            foreach (string expected in new[] { paths[1], paths[2], paths[0] })
            {
                hand.OnClickHandButton();
                Assert.Equal(expected, player.MP4VideoFilePath);
                Engine.Frame();
                Engine.Frame();
                Assert.Equal(VideoPlayerHelper.MediaState.PLAYING, State(action));
            }
            Assert.True(action.TrackLost("M"));
            Assert.Null(GameObject.Find("UI Root/HandButton"));
        }
    }
}
