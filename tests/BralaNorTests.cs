/*
 * Checks the utility layer: file paths, the HTTP wrapper against a local TestServer, JSON reading,
 * the log switch, the Messenger and the mapping of network reachability. HTTP results come back
 * through the finished callback, which Http records in a Reply. Asynchronous calls are followed by
 * TestHost.RunUntil, which steps the engine until Done is set, while the network checks answer at
 * once. Several tests change static state such as reachability, the device id, the console writer
 * and the culture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using AREyeMao;
using BralaNor;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class BralaNorTests
    {
        /// <summary>
        /// Holds the last callback's values; a test must clear Done before reusing a Reply for an
        /// asynchronous call, and Calls counts every callback so a test can prove only one came.
        /// </summary>
        private class Reply
        {
            public HTTPCode Code;
            public string Content;
            public string Error;
            public bool Done;
            public int Calls;
        }

        private static HTTP Http(Reply reply)
        {
            return HTTP.Create().SetFinishedCallBack((code, content, error) =>
            {
                reply.Code = code;
                reply.Content = content;
                reply.Error = error;
                reply.Done = true;
                reply.Calls++;
            });
        }

        [Fact]
        public void FileUtilMakesAndDeletesFilesAndBuildsPaths()
        {
            TestHost.NewScene();
            // The two-argument form creates the folder but not the file, which FileCreate makes
            // next.
            string dir = FileUtil.FilePersistentPath("a/b", "f.txt");
            Assert.True(Directory.Exists(Application.persistentDataPath + "/a/b"));
            FileUtil.FileCreate(dir);
            Assert.True(FileUtil.FileIsExists(dir));
            // FileIsExists is false for a folder path, even an existing one.
            Assert.False(FileUtil.FileIsExists(Application.persistentDataPath + "/a"));
            FileUtil.FileDelete(dir);
            Assert.False(File.Exists(dir));
            FileUtil.DirDelete(Application.persistentDataPath + "/a/b");
            FileUtil.DirCreate(Application.persistentDataPath + "/c");
            Assert.True(Directory.Exists(Application.persistentDataPath + "/c"));
            Assert.False(Directory.Exists(Application.persistentDataPath + "/a/b"));
            // The cache-path helper also creates its folder; the data-path helper is checked only
            // for the joined path.
            Assert.Equal(Application.temporaryCachePath + "/img/x.png", FileUtil.FileTempCachePath("img", "x.png"));
            Assert.True(Directory.Exists(Application.temporaryCachePath + "/img"));
            Assert.Equal(Application.dataPath + "/img/x.png", FileUtil.FileDataPath("img", "x.png"));
            Assert.Equal(Application.streamingAssetsPath + "/x", FileUtil.FileStreamAssetsPath("x"));
            Assert.Equal(Application.persistentDataPath + "/x", FileUtil.FilePersistentPath("x"));
        }

        [Fact]
        public void HttpGetAndPostThroughHttpServerCarryTheForm()
        {
            TestHost.NewScene();
            TestServer server = TestServer.Start();
            // The device id and screen size are set before sending so that they show in the echoed
            // form; the id is cleared again right after the reply.
            PublicCache._DeviceUUID = "device-1";
            Screen.width = 720;
            Screen.height = 1280;
            Reply reply = new Reply();
            HTTP http = Http(reply).SetUrl(server.Url + "/api").SetParams(new Dictionary<string, string> { { "id", "7" } });
            http.POST();
            TestHost.RunUntil(() => reply.Done);
            PublicCache._DeviceUUID = null;
            Assert.Equal(HTTPCode.REQUEST_OK, reply.Code);
            // The test server echoes the method, the path and the form, so each field, the given
            // one and the ones the wrapper adds, can be looked for in the content.
            Assert.StartsWith("echo POST /api ", reply.Content);
            foreach (string field in new[] { "id=7", "platform=android", "device_size=720x1280", "lang=en_US", "uuid=device-1" })
            {
                Assert.Contains(field, reply.Content);
            }
            Assert.True(http.IsDone());

            // The same object sends again.
            reply.Done = false;
            http.GET();
            TestHost.RunUntil(() => reply.Done);
            Assert.Equal(HTTPCode.REQUEST_OK, reply.Code);
            // A GET carries the same fields in the query string.
            Assert.StartsWith("echo GET /api?", reply.Content);
            Assert.Contains("id=7", reply.Content);
            Assert.Contains("device_size=720x1280", reply.Content);
        }

        [Fact]
        public void HttpErrorPaths()
        {
            TestHost.NewScene();
            TestServer server = TestServer.Start();
            // Routes map a path to status, body and a third value; at 3000 it makes /slow answer
            // after the timeout set below.
            server.Routes["/slow"] = Tuple.Create(200, new byte[0], 3000);
            Reply reply = new Reply();

            // With no network the callback runs at once, before any frame, so Done need not be
            // reset here.
            Application.internetReachability = NetworkReachability.NotReachable;
            Http(reply).SetUrl(server.Url).GET();
            Assert.Equal(HTTPCode.NETWORK_DISCONNECTED, reply.Code);
            Assert.Equal("No network available", reply.Error);

            Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
            // Over a mobile network a Wi-Fi-only request fails at once and nothing reaches the
            // server.
            Http(reply).SetUrl(server.Url).SetAllowNetworkType(AllowNetWorkType.ONLY_WIFI).POST();
            Assert.Equal(HTTPCode.NETWORK_ISNOT_WIFI, reply.Code);
            Assert.Empty(server.Requests);

            // Done is cleared because the earlier calls set it, and RunUntil would otherwise
            // return at once.
            reply.Done = false;
            // A free port has no listener, so the connection fails with the general error code and
            // a message.
            Http(reply).SetUrl("http://127.0.0.1:" + TestHost.FreePort()).GET();
            TestHost.RunUntil(() => reply.Done);
            Assert.Equal(HTTPCode.UNKNOW_ERROR, reply.Code);
            Assert.False(string.IsNullOrEmpty(reply.Error));

            reply.Done = false;
            Http(reply).SetUrl(server.Url + "/slow").SetTimeout(0.5).GET();
            TestHost.RunUntil(() => reply.Done);
            Assert.Equal(HTTPCode.REQUEST_TIMEOUT, reply.Code);
            Assert.Equal("Request timed out", reply.Error);
        }

        [Fact]
        public void DownloadFileWritesTheWholeBodyAndReplacesAnOlderFile()
        {
            TestHost.NewScene();
            TestServer server = TestServer.Start();
            // A 2,500,000-byte random body with a fixed seed, compared byte for byte after the
            // download.
            byte[] body = new byte[2500000];
            new Random(1).NextBytes(body);
            server.Routes["/file"] = Tuple.Create(200, body, 0);
            server.Routes["/missing"] = Tuple.Create(404, Encoding.ASCII.GetBytes("no"), 0);
            string path = FileUtil.FilePersistentPath("file.bin");
            // A short older file at the same path must be replaced, not appended to.
            File.WriteAllBytes(path, new byte[] { 1, 2, 3 });
            Reply reply = new Reply();
            double progress = 0;
            Http(reply).SetUrl(server.Url + "/file").SetSavePath(path)
                .SetTrackProgressCallBack((downloaded, length, value) => progress = value).DownloadFile();
            TestHost.RunUntil(() => reply.Done);
            Assert.Equal(HTTPCode.REQUEST_OK, reply.Code);
            Assert.Equal(body, File.ReadAllBytes(path));
            // The third progress value ends at exactly 1.0 for a finished download.
            Assert.Equal(1.0, progress);

            reply.Done = false;
            Http(reply).SetUrl(server.Url + "/missing").SetSavePath(path).DownloadFile();
            TestHost.RunUntil(() => reply.Done);
            Assert.Equal(HTTPCode.UNKNOW_ERROR, reply.Code);
            Assert.Contains("404", reply.Error);

            // A fragment that cannot be written ends the download with one error, and no success after it.
            reply = new Reply();
            // This path is built directly, and its folder none does not exist under the persistent
            // path, so writing fails.
            Http(reply).SetUrl(server.Url + "/file").SetSavePath(Application.persistentDataPath + "/none/file.bin").DownloadFile();
            TestHost.RunUntil(() => reply.Done);
            // The sleep and the extra frame give any late callback a chance to arrive before Calls
            // is checked.
            System.Threading.Thread.Sleep(500);
            Engine.Frame();
            Assert.Equal(1, reply.Calls);
            Assert.Equal(HTTPCode.UNKNOW_ERROR, reply.Code);
        }

        [Fact]
        public void JsonUtilReadsBeansAndServerAnswers()
        {
            TestHost.NewScene();
            Product product = JSONUtil.ToBean<Product>("{\"tbid\":\"42\",\"explains\":[{\"title\":\"t\",\"isLocal\":true}]}");
            Assert.Equal("42", product.tbid);
            Assert.True(product.explains[0].isLocal);
            Assert.Equal("42", JSONUtil.ToBean<Product>(JSONUtil.ToJson(product)).tbid);

            // Result 0 means success, and data is turned into the requested type.
            HTTPResponseBean bean = JSONUtil.ToHTTPResponseBean<Product>("{\"result\":0,\"data\":{\"tbid\":\"9\"}}");
            Assert.True(bean.isSuccess);
            Assert.Equal("9", ((Product)bean.data).tbid);
            Assert.Equal(12, JSONUtil.ToHTTPResponseBean<int>("{\"result\":0,\"data\":12}").data);
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            // German culture writes 1.5 as 1,5, so this checks that numbers are read without
            // regard to the current culture; the old culture is put back in finally.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                Assert.Equal(1.5, JSONUtil.ToHTTPResponseBean<double>("{\"result\":0,\"data\":1.5}").data);
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
            Assert.Equal("abc", JSONUtil.ToHTTPResponseBean<string>("{\"result\":0,\"data\":\"abc\"}").data);
            // Asked for a string, object data comes back as its JSON text.
            Assert.Contains("\"tbid\"", (string)JSONUtil.ToHTTPResponseBean<string>("{\"result\":0,\"data\":{\"tbid\":\"9\"}}").data);

            bean = JSONUtil.ToHTTPResponseBean<string>("{\"result\":3,\"desc\":\"bad\"}");
            Assert.False(bean.isSuccess);
            Assert.Equal("bad", bean.desc);

            // Text that is not JSON gives result -1 and a fixed message rather than an exception.
            bean = JSONUtil.ToHTTPResponseBean<Product>("<html>");
            Assert.Equal(-1, bean.result);
            Assert.Equal("The server's answer is not valid", bean.desc);
        }

        [Fact]
        public void LogUtilPrintsOnlyWhenOn()
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // LOG_PRINT gates both Log and LogError; output goes to the console, so the test
                // captures it and restores the writer and the switch in finally.
                LogUtil.LOG_PRINT = false;
                LogUtil.Log("hidden");
                LogUtil.LOG_PRINT = true;
                LogUtil.LogError("shown");
            }
            finally
            {
                LogUtil.LOG_PRINT = false;
                Console.SetOut(console);
            }
            Assert.DoesNotContain("hidden", output.ToString());
            Assert.Contains("shown", output.ToString());
        }

        private class Note : IMessengerObject
        {
            public int Value;
        }

        /// <summary>
        /// With OnePerType a newer cached State replaces the older one, as the late listener below
        /// shows.
        /// </summary>
        [CachedMessage(OnePerType = true)]
        private class State : IMessengerObject
        {
            public int Value;
        }

        /// <summary>
        /// Messenger.Subscribe finds the private methods marked Subscribe; Extra lets a test run
        /// code in the middle of a delivery.
        /// </summary>
        private class Listener
        {
            public readonly List<int> Got = new List<int>();
            public Action<Note> Extra;

            [Subscribe]
            private void OnNote(Note note)
            {
                Got.Add(note.Value);
                if (Extra != null)
                {
                    Extra(note);
                }
            }

            [Subscribe]
            private void OnState(State state)
            {
                Got.Add(state.Value);
            }
        }

        [Fact]
        public void MessengerDeliversByTypeSkipsIgnoredAndKeepsCachedMessages()
        {
            Listener first = new Listener();
            Listener second = new Listener();
            List<int> typed = new List<int>();
            Action<Note> handler = note => typed.Add(note.Value);
            Messenger.Subscribe(first);
            Messenger.Subscribe(second);
            Messenger<Note>.Subscribe(handler);
            // first was subscribed before second, and delivering to first unsubscribes second.
            first.Extra = note => Messenger.Unsubscribe(second);

            // second gets nothing from this very publish, so an unsubscribe made during delivery
            // takes effect at once; the typed handler still gets it.
            new Note { Value = 1 }.Publish();
            Assert.Equal(new[] { 1 }, first.Got);
            Assert.Empty(second.Got);
            Assert.Equal(new[] { 1 }, typed);

            // Publish with a listener skips that listener; the typed handler still receives.
            new Note { Value = 2 }.Publish(first);
            Assert.Equal(new[] { 1 }, first.Got);
            Assert.Equal(new[] { 1, 2 }, typed);
            Messenger<Note>.Unsubscribe(handler);
            Messenger.Unsubscribe(first);
            new Note { Value = 3 }.Publish();
            Assert.Equal(new[] { 1, 2 }, typed);

            // State 4 is replaced by 5 in the cache, and Note 6 is cached and then removed, so a
            // listener that subscribes later at once receives only 5.
            State old = new State { Value = 4 };
            old.PublishAndCache();
            new State { Value = 5 }.PublishAndCache();
            Note kept = new Note { Value = 6 };
            kept.PublishAndCache();
            kept.RemoveCache();
            Listener late = new Listener();
            Messenger.Subscribe(late);
            Assert.Equal(new[] { 5 }, late.Got);
            Messenger.Unsubscribe(late);
            // These last calls need only finish without throwing: removing the cache for a fresh
            // State and publishing a null Note both ways.
            new State().RemoveCache();
            ((Note)null).Publish();
            ((Note)null).PublishAndCache();
        }

        [Fact]
        public void NetworkUtilMapsReachability()
        {
            Application.internetReachability = NetworkReachability.NotReachable;
            Assert.Equal(NetworkUtil.UnityNetWorkState.DISCONNECT, NetworkUtil.GetUnityNetWorkState());
            Assert.False(NetworkUtil.IsConnectedNetwork());
            Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
            Assert.Equal(NetworkUtil.UnityNetWorkState.CONNECTED_MOBILE, NetworkUtil.GetUnityNetWorkState());
            Assert.True(NetworkUtil.IsConnectedMobileNetwork());
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Assert.Equal(NetworkUtil.UnityNetWorkState.CONNECTED_WIFI, NetworkUtil.GetUnityNetWorkState());
            Assert.True(NetworkUtil.IsConnectedWIFINetwork());
        }
    }
}
