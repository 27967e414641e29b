/*
 * Exercises the alert views, buttons and the database command in the scene that TestHost.NewScene
 * builds. Each test moves time on with Engine.Frame or Engine.Run, finds objects by path under "UI
 * Root" and clicks them by sending OnClick. It then checks callbacks, label texts and when views
 * disappear. Most timings bracket an effect: one run stops just before it, the next just after.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using AREyeMao;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ViewTests
    {
        /// <summary>
        /// Views are looked up under the root that NewScene creates; null means the view is gone.
        /// </summary>
        private static GameObject Find(string path)
        {
            return GameObject.Find("UI Root/" + path);
        }

        private static void Click(string path)
        {
            // SendMessage calls OnClick on each of the object's components that has one.
            Find(path).SendMessage("OnClick");
        }

        [Fact]
        public void AppSqliteCommandCreatesTheDatabaseAndKeepsAnOldOne()
        {
            TestHost.NewScene();
            GameObject.Find("GameScripts").AddComponent<AppSqliteCommand>();
            // One frame is enough for the command to create the database file.
            Engine.Frame();
            string db = Application.persistentDataPath + "/Database/LKKAREyeMao.db";
            Assert.True(File.Exists(db));
            // The three bytes mark the file, so the second command shows whether an existing
            // database is kept or replaced.
            File.WriteAllBytes(db, new byte[] { 1, 2, 3 });
            new GameObject("Other").AddComponent<AppSqliteCommand>();
            Engine.Frame();
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(db));
        }

        [Fact]
        public void HandCommandCallsTheLastCallback()
        {
            TestHost.NewScene();
            GameObject button = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefab/HandButton", typeof(GameObject)));
            HandCommand hand = button.GetComponent<HandCommand>();
            // A click before any callback is set must not throw.
            hand.OnClickHandButton();
            int first = 0, last = 0;
            hand.SetClickCallBack(() => first++);
            // A second callback replaces the first rather than adding to it, so only last counts.
            hand.SetClickCallBack(() => last++);
            hand.OnClickHandButton();
            Assert.Equal(0, first);
            Assert.Equal(1, last);
        }

        /// <summary>
        /// The button's callback runs about 0.5 s after the click, the view is gone after 0.8 s and
        /// its dismiss callback has run once.
        /// </summary>
        private static void AssertButtonEndsView(string view, string button, Func<int> calls, Func<int> dismissed)
        {
            // Buttons sit under UIContainer/BgSprite; 0.45 s then 0.55 s in all bracket the
            // callback's delay, and 0.85 s in all brackets the view's removal.
            Click(view + "/UIContainer/BgSprite/" + button);
            Engine.Run(0.45f);
            Assert.Equal(0, calls());
            Engine.Run(0.1f);
            Assert.Equal(1, calls());
            Assert.NotNull(Find(view));
            Engine.Run(0.3f);
            Assert.Null(Find(view));
            Assert.Equal(1, dismissed());
        }

        [Fact]
        public void AskAlertViewRunsTheChosenButtonAndCloses()
        {
            TestHost.NewScene();
            int ok = 0, cancel = 0, dismissed = 0;
            UIAskAlertView.Create().SetInfo("info").SetOKButtonText("yes").SetCancelButtonText("no")
                .SetOKButtonCallback(() => ok++).SetCancelButtonCallback(() => cancel++).SetDismissCallback(() => dismissed++).Show();
            Assert.Equal("info", Find("UIAskAlertView/UIContainer/BgSprite/InfoLabel").GetComponent<UILabel>().text);
            Assert.Equal("yes", Find("UIAskAlertView/UIContainer/BgSprite/OKButton").GetComponent<UILabel>().text);
            Assert.Equal("no", Find("UIAskAlertView/UIContainer/BgSprite/CancelButton").GetComponent<UILabel>().text);
            AssertButtonEndsView("UIAskAlertView", "OKButton", () => ok, () => dismissed);
            Assert.Equal(0, cancel);

            // This view keeps its default texts; dismissed - 1 is used because the first view
            // already raised the count to 1, and ok staying 1 shows Cancel does not run the OK
            // callback.
            UIAskAlertView.Create().SetOKButtonCallback(() => ok++).SetCancelButtonCallback(() => cancel++)
                .SetDismissCallback(() => dismissed++).Show();
            AssertButtonEndsView("UIAskAlertView", "CancelButton", () => cancel, () => dismissed - 1);
            Assert.Equal(1, ok);
        }

        [Fact]
        public void OKAlertViewRunsItsButtonAndCloses()
        {
            TestHost.NewScene();
            int ok = 0, dismissed = 0;
            UIOKAlertView.Create().SetInfo("info").SetOKButtonText("fine")
                .SetOKButtonCallback(() => ok++).SetDismissCallback(() => dismissed++).Show();
            Assert.Equal("info", Find("UIOKAlertView/UIContainer/BgSprite/InfoLabel").GetComponent<UILabel>().text);
            Assert.Equal("fine", Find("UIOKAlertView/UIContainer/BgSprite/OKButton").GetComponent<UILabel>().text);
            AssertButtonEndsView("UIOKAlertView", "OKButton", () => ok, () => dismissed);
        }

        [Fact]
        public void LoadAlertViewSpinsAndRunsItsCallbackOnceRemoved()
        {
            TestHost.NewScene();
            UILoadAlertView load = UILoadAlertView.Create().SetInfo("wait").Show();
            Engine.Run(0.2f);
            // After 0.2 s both tweens are past a tenth, so the pop-in scale and the spinning icon
            // are running.
            Assert.True(Find("UILoadAlertView/UIContainer/BgSprite").GetComponent<TweenScale>().tweenFactor > 0.1f);
            Assert.True(Find("UILoadAlertView/UIContainer/BgSprite/LoadSprite").GetComponent<TweenRotation>().tweenFactor > 0.1f);
            Assert.Equal("wait", Find("UILoadAlertView/UIContainer/BgSprite/InfoLabel").GetComponent<UILabel>().text);
            bool? goneWhenCalled = null;
            // The callback records whether the view is gone when it runs: still null after 0.7 s
            // means it has not run yet, true after 0.85 s means it runs only after removal.
            load.Dismiss(() => goneWhenCalled = Find("UILoadAlertView") == null);
            Engine.Run(0.7f);
            Assert.Null(goneWhenCalled);
            Engine.Run(0.15f);
            Assert.True(goneWhenCalled);
        }

        [Fact]
        public void ProgressAlertViewKeepsItsProgress()
        {
            TestHost.NewScene();
            UIProgressAlertView progress = UIProgressAlertView.Create().SetInfo("loading").Show();
            // A new view starts at 0 and returns what was set; Dismiss with no callback still
            // removes it within 0.85 s.
            Assert.Equal(0f, progress.GetProgress());
            progress.SetProgressValue(0.25f);
            Assert.Equal(0.25f, progress.GetProgress());
            progress.Dismiss();
            Engine.Run(0.85f);
            Assert.Null(Find("UIProgressAlertView"));
        }

        [Fact]
        public void ShareAlertViewHandsItsContentToUmengAndShares()
        {
            TestHost.NewScene();
            // buttons[i] and platforms[i] pair each share button with the platform it must use.
            Action<UIShareAlertView>[] buttons = { v => v.OnClickWXPYQButton(), v => v.OnClickWXHYButton(), v => v.OnClickSinaButton(), v => v.OnClickQQHYButton() };
            Umeng.Platform[] platforms = { Umeng.Platform.WEIXIN_CIRCLE, Umeng.Platform.WEIXIN, Umeng.Platform.SINA, Umeng.Platform.QQ };
            for (int i = 0; i < buttons.Length; i++)
            {
                UIShareAlertView share = UIShareAlertView.Create().SetShareTitle("T").SetShareContent("C" + i)
                    .SetShareImage("/img.png").SetShareTargetURL("http://link").Show();
                Engine.Frame();
                foreach (Umeng.Platform platform in platforms)
                {
                    // After one frame all four platforms hold the same content, ordered content,
                    // image, title, link.
                    Assert.Equal(new[] { "C" + i, "/img.png", "T", "http://link" }, Umeng.Social.PlatformShareContent[platform]);
                }
                buttons[i](share);
                // The pressed button records its platform name with content and image as the
                // latest share.
                Assert.Equal(new[] { platforms[i].ToString(), "C" + i, "/img.png" }, Umeng.Social.Shared.Last());
                // The view must be gone before the next round, so that round's Find sees only its
                // own view.
                Engine.Run(0.65f);
                Assert.Null(Find("UIShareAlertView"));
            }
        }

        [Fact]
        public void ToastGoesByItselfAndANewOneReplacesIt()
        {
            TestHost.NewScene();
            UIToastAlertView first = UIToastAlertView.Create().SetInfo("one").Show();
            UIToastAlertView.Create().SetInfo("two").Show();
            // Showing a second toast destroys the first; Unity's == reports a destroyed object as
            // null, which Assert.Null on the plain reference would not.
            Assert.True(first == null);
            Assert.Equal("two", Find("UIToastAlertView/UIContainer/BgSprite/InfoLabel").GetComponent<UILabel>().text);
            // The toast removes itself between 2.25 s and 2.35 s after showing.
            Engine.Run(2.25f);
            Assert.NotNull(Find("UIToastAlertView"));
            Engine.Run(0.1f);
            Assert.Null(Find("UIToastAlertView"));
        }

        [Fact]
        public void BackKeyClosesTheCancelableTopViewOncePer250Milliseconds()
        {
            TestHost.NewScene();
            UIOKAlertView.Create().SetCancelable(true).Show();
            UIAskAlertView top = UIAskAlertView.Create().Show();
            // The top view is not cancelable, so Escape closes nothing, not even the cancelable
            // view beneath; only the top view is considered.
            TestHost.Release(KeyCode.Escape);
            Engine.Run(1f);
            Assert.NotNull(Find("UIAskAlertView"));
            Assert.NotNull(Find("UIOKAlertView"));

            top.SetCancelable(true);
            TestHost.Release(KeyCode.Escape);
            Engine.Run(1f);
            Assert.Null(Find("UIAskAlertView"));
            Assert.NotNull(Find("UIOKAlertView"));

            // A press right after an accepted one is ignored even after a 1 s Engine.Run, and
            // passes only after a real 300 ms sleep, so the 250 ms limit counts wall-clock time.
            TestHost.Release(KeyCode.Escape);
            Engine.Run(1f);
            Assert.NotNull(Find("UIOKAlertView"));
            Thread.Sleep(300);
            TestHost.Release(KeyCode.Escape);
            Engine.Run(1f);
            Assert.Null(Find("UIOKAlertView"));
        }
    }
}
