/*
 * Checks the product detail screen and the AR camera screen through their buttons and the Escape
 * key. Time moves by simulated frames and seconds, and pictures come from files or a local
 * TestServer. The Vuforia, share and Application stubs record what the screens asked for, such as
 * camera state, shared content, opened links and loaded levels, which the asserts then read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AREyeMao;
using BralaNor;
using UnityEngine;
using Vuforia;
using Xunit;

namespace Tests
{
    public class ScreenTests
    {
        private static UITexture Picture(UIDetailView view, int cell)
        {
            return view.Grid.transform.GetChild(cell).Find("Content/PicTexture").GetComponent<UITexture>();
        }

        [Fact]
        public void DetailViewListsTheProductAndItsButtonsWork()
        {
            TestHost.NewScene();
            TestServer server = TestServer.Start();
            server.Routes["/pic.png"] = Tuple.Create(200, new Texture2D(5, 4).EncodeToPNG(), 0);
            Directory.CreateDirectory(Application.dataPath + "/Resources/TestPictures");
            // The local picture is a 3 by 2 PNG under Resources, named without its extension; the
            // remote one is 5 by 4, so the width shows which picture a cell got.
            File.WriteAllBytes(Application.dataPath + "/Resources/TestPictures/Local.png", new Texture2D(3, 2).EncodeToPNG());
            Product product = new Product { tbid = "42", explains = new[] {
                new ProductExplain { title = "A", desc = "a", picture = "TestPictures/Local", isLocal = true },
                new ProductExplain { title = "B", desc = "b", picture = server.Url + "/pic.png" } } };

            UIDetailView view = UIDetailView.Create(product).Show();
            // The container starts at 730 and slides to 0: between the two at 0.3 s, in place at
            // 0.6 s.
            Assert.Equal(730f, view.Container.transform.localPosition.x);
            Engine.Run(0.3f);
            Assert.InRange(view.Container.transform.localPosition.x, 1f, 729f);
            Engine.Run(0.3f);
            Assert.Equal(0f, view.Container.transform.localPosition.x, 3);
            Assert.Equal(720f, view.Grid.cellWidth);
            Assert.Equal(800f, view.Grid.cellHeight, 3);
            Assert.Equal(48f, view.Grid.transform.localPosition.y, 3);
            Assert.Equal(2, view.Grid.transform.childCount);
            Assert.Equal("B", view.Grid.transform.GetChild(1).Find("Content/TitleLabel").GetComponent<UILabel>().text);
            Assert.Equal("b", view.Grid.transform.GetChild(1).Find("Content/DescLabel").GetComponent<UILabel>().text);
            // The local picture is there at once; the remote one arrives after its download, hence
            // RunUntil.
            Assert.Equal(3, Picture(view, 0).mainTexture.width);
            TestHost.RunUntil(() => Picture(view, 1).mainTexture != null);
            Assert.Equal(5, Picture(view, 1).mainTexture.width);

            int dismissed = 0;
            UIDetailView cached = UIDetailView.Create(product).SetDismissCallback(() => dismissed++).Show();
            Engine.Frame();
            Assert.Equal(4, Picture(cached, 1).mainTexture.height);
            // A second view of the same product has the remote picture one frame after showing,
            // while the server still saw one request only.
            Assert.Single(server.Requests);
            cached.OnClickBackButton();
            Engine.Run(0.3f);
            // Back is pressed twice, yet the view goes away once, between 1.15 and 1.25 s after
            // the first press, and the dismiss callback runs once.
            cached.OnClickBackButton();
            Engine.Run(0.85f);
            Assert.False(cached == null);
            Engine.Run(0.1f);
            Assert.True(cached == null);
            Assert.Equal(1, dismissed);

            UIDetailView empty = UIDetailView.Create(new Product()).Show();
            Engine.Frame();
            Assert.Equal(0, empty.Grid.transform.childCount);
            // An Escape one frame after Show leaves the view open and in place; a second one after
            // it has settled closes it within 1.25 s.
            TestHost.Release(KeyCode.Escape);
            Engine.Run(1.2f);
            Assert.Equal(0f, empty.Container.transform.localPosition.x, 3);
            TestHost.Release(KeyCode.Escape);
            Engine.Run(1.25f);
            Assert.True(empty == null);

            view.OnClickBuyButton();
            Assert.Equal("https://item.taobao.com/item.htm?id=42", Application.openedURLs.Last());
            view.OnClickCameraButton();
            // The camera button keeps the product and the next scene name, then loads the Loading
            // level.
            Assert.Same(product, PublicCache._CurrentProduct);
            Assert.Equal("Camera", PublicCache._CurrentSceneName);
            Assert.Equal("Loading", Application.loadedLevelName);
        }

        [Fact]
        public void CameraViewStartsTheArCameraAndItsButtonsWork()
        {
            TestHost.NewScene();
            PublicCache._APPData = new APPData { iosReview = true, markerURL = "http://markers", shareURL = "http://share", shareTitle = "T", shareContent = "C" };
            PublicCache._CurrentProduct = new Product { tbid = "7" };
            // Console output is captured to count the init log line; the switch and the writer are
            // restored in finally.
            StringWriter log = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(log);
            LogUtil.LOG_PRINT = true;
            UICameraView view = UICameraView.Create();
            try
            {
                Engine.Run(1.1f);
                // After 1.1 s the AR camera is not made yet, and after Escape here the loaded
                // level name is Test, not Loading as with the Escape at the end; 0.15 s later the
                // camera exists.
                Assert.Null(GameObject.Find("EyeMiaoARCamera"));
                TestHost.Release(KeyCode.Escape);
                Assert.Equal("Test", Application.loadedLevelName);
                Engine.Run(0.15f);
            }
            finally
            {
                LogUtil.LOG_PRINT = false;
                Console.SetOut(console);
            }
            Assert.NotNull(GameObject.Find("EyeMiaoARCamera"));
            Assert.True(CameraDevice.Instance.IsStarted);
            Assert.Equal(CameraDevice.CameraDirection.CAMERA_BACK, CameraDevice.Instance.Direction);
            Assert.Single(log.ToString().Split('\n'), line => line.Contains("HandleQCARInitFinishedMessage"));
            // No blur is set up; the loading background is fading and is gone 0.7 s later.
            Assert.Null(GameObject.Find("UI Root/Camera").GetComponent<BlurCommand>());
            Assert.Null(GameObject.Find("UI Root/UICameraView/UIContainer/LoadAnimBgTexture/BlurPanel"));
            Assert.True(GameObject.Find("UI Root/UICameraView/UIContainer/LoadAnimBgTexture").GetComponent<TweenAlpha>().enabled);
            Engine.Run(0.7f);
            Assert.Null(GameObject.Find("UI Root/UICameraView/UIContainer/LoadAnimBgTexture"));

            Engine.Run(1.2f);
            // The ask alert shows up between 1.2 and 1.3 s later, and OK opens the marker link 0.9
            // s after the click.
            Assert.Null(GameObject.Find("UI Root/UIAskAlertView"));
            Engine.Run(0.1f);
            GameObject.Find("UI Root/UIAskAlertView/UIContainer/BgSprite/OKButton").SendMessage("OnClick");
            Engine.Run(0.9f);
            Assert.Equal("http://markers", Application.openedURLs.Last());

            // Tapping a button leaves the focus alone; tapping the camera background triggers
            // autofocus.
            EasyTouch.Tap(view.BuyButton);
            Assert.Equal(CameraDevice.FocusMode.FOCUS_MODE_NORMAL, CameraDevice.Instance.CurrentFocusMode);
            EasyTouch.Tap(GameObject.Find("EyeMiaoARCamera/Camera/BackgroundPlane"));
            Assert.Equal(CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO, CameraDevice.Instance.CurrentFocusMode);
            // The select button switches between back and front cameras and leaves the camera
            // started.
            view.OnClickSelectButton();
            Assert.Equal(CameraDevice.CameraDirection.CAMERA_FRONT, CameraDevice.Instance.Direction);
            view.OnClickSelectButton();
            Assert.Equal(CameraDevice.CameraDirection.CAMERA_BACK, CameraDevice.Instance.Direction);
            Assert.True(CameraDevice.Instance.IsStarted);
            view.OnClickLightButton();
            Assert.True(CameraDevice.Instance.TorchOn);
            view.OnClickLightButton();
            Assert.False(CameraDevice.Instance.TorchOn);

            string capture = Application.persistentDataPath + "/TempCapture.png";
            // One pass without a marker and one with M1, to check the share link in each case.
            foreach (string marker in new[] { null, "M1" })
            {
                PublicCache._TrackName = marker;
                // The screen's container is hidden for the capture and back one frame later.
                view.OnClickCameraButton();
                Assert.Null(GameObject.Find("UI Root/UICameraView/UIContainer"));
                Engine.Frame();
                Assert.NotNull(GameObject.Find("UI Root/UICameraView/UIContainer"));
                Texture2D shot = new Texture2D(1, 1);
                // The capture is a PNG of screen size; the stub's pixels are blank, so only the
                // size is checked.
                Assert.True(shot.LoadImage(File.ReadAllBytes(capture)));
                Assert.Equal(Screen.width, shot.width);
                Assert.Equal(Screen.height, shot.height);
                Assert.Equal("截屏保存到手机相册成功", GameObject.Find("UI Root/UIToastAlertView/UIContainer/BgSprite/InfoLabel").GetComponent<UILabel>().text);
                Engine.Run(1.6f);
                string url = marker == null ? "http://share" : "http://share?marker=M1";
                // After 1.6 s the WeChat share holds content, capture path, title and the share
                // link, with ?marker=M1 added when a marker is tracked.
                Assert.Equal(new[] { "C", capture, "T", url }, Umeng.Social.PlatformShareContent[Umeng.Platform.WEIXIN]);
                GameObject.Find("UI Root/UIShareAlertView").GetComponent<UIShareAlertView>().OnClickCancelButton();
                Engine.Run(1f);
            }
            Assert.Equal(2, Directory.GetFiles(Application.persistentDataPath + "/Photos").Length);
            bool? saved = null;
            // A missing capture file makes SaveCaptureToPhoto report false before the call
            // returns.
            GameObject.Find("GameScripts").GetComponent<SDKCommand>().SaveCaptureToPhoto(ok => saved = ok, capture + ".missing");
            Assert.False(saved);

            view.OnClickBuyButton();
            Assert.Equal("https://item.taobao.com/item.htm?id=7", Application.openedURLs.Last());
            // With the camera running, Escape drops the product and goes back to the Main scene
            // through the Loading level.
            TestHost.Release(KeyCode.Escape);
            Assert.Null(PublicCache._CurrentProduct);
            Assert.Equal("Main", PublicCache._CurrentSceneName);
            Assert.Equal("Loading", Application.loadedLevelName);
        }
    }
}
