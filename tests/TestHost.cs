/*
 * Sets up each test's world and its network fixtures. NewScene clears the static state the scripts
 * share, points the app's data folders at a fresh temporary directory and builds the named objects
 * that views are found under. Tests then move time on with Engine frames, RunUntil or Release.
 * WriteMp4 writes into the streaming folder that NewScene set, so it needs NewScene first.
 * TestServer takes a port from FreePort, listens on a background thread and answers each request
 * from Routes or with an echo, recording every request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using AREyeMao;
using BralaNor;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Unity's part for the tests: a fresh scene with the objects the scripts find by name.
    /// </summary>
    public static class TestHost
    {
        public static GameObject NewScene()
        {
            Application.LoadLevel("Test");
            // A new GUID on each call keeps files from earlier tests out of this one; only the
            // persistent and streaming folders are created here.
            string dir = Path.Combine(Path.GetTempPath(), "areyemao-tests", Guid.NewGuid().ToString("N"));
            Application.persistentDataPath = dir + "/persistent";
            Application.temporaryCachePath = dir + "/cache";
            Application.streamingAssetsPath = dir + "/streaming";
            Directory.CreateDirectory(Application.persistentDataPath);
            Directory.CreateDirectory(Application.streamingAssetsPath);
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Application.openedURLs.Clear();
            // These statics outlive a scene, so each is cleared; a leftover back-key time could
            // make the next test's first Escape press be ignored.
            PublicCache._APPData = null;
            PublicCache._CurrentProduct = null;
            PublicCache._TrackName = null;
            PublicCache._QCARActions.Clear();
            UIView._LastPressBackKeyTime = 0L;
            GameObject uiRoot = new GameObject("UI Root");
            Child(uiRoot, "Camera").AddComponent<Camera>().gameObject.AddComponent<BlurCommand>();
            Child(uiRoot, "BlurCamera").AddComponent<Camera>();
            new GameObject("GameScripts").AddComponent<SDKCommand>();
            return uiRoot;
        }

        public static GameObject Child(GameObject parent, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>
        /// Runs frames until done, for work that takes real time (HTTP); fails after 20 s.
        /// </summary>
        public static void RunUntil(Func<bool> done)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(20);
            // done is checked before the first frame, so a condition that is already true returns
            // at once; a hang fails the test instead of blocking it.
            while (!done())
            {
                Xunit.Assert.True(DateTime.UtcNow < end, "timed out");
                Engine.Frame();
                Thread.Sleep(5);
            }
        }

        public static void Release(KeyCode key)
        {
            // The extra frame lets scripts see the release before the test goes on.
            Engine.ReleaseKey(key);
            Engine.Frame();
        }

        public static string WriteMp4(string name, uint timescale, uint duration)
        {
            MemoryStream mp4 = new MemoryStream();
            Box(mp4, "ftyp", Encoding.ASCII.GetBytes("isom\0\0\0\0isom"));
            // In a version-0 mvhd the timescale sits at offset 12 and the duration at 16;
            // timescale 1000 with duration 5000 gives a 5 s movie.
            byte[] mvhd = new byte[100];
            BigEndian(mvhd, 12, timescale);
            BigEndian(mvhd, 16, duration);
            MemoryStream moov = new MemoryStream();
            Box(moov, "mvhd", mvhd);
            // The moov box wraps the 108-byte mvhd box, so it is 116 bytes long; the ftyp box
            // before it is 20.
            Box(mp4, "moov", moov.ToArray());
            string path = Path.Combine(Application.streamingAssetsPath, name);
            File.WriteAllBytes(path, mp4.ToArray());
            return path;
        }

        private static void Box(Stream stream, string type, byte[] content)
        {
            byte[] header = new byte[8];
            // The size counts the 8-byte header itself, so 100 bytes of content give 108; type
            // needs at least four ASCII characters.
            BigEndian(header, 0, (uint)content.Length + 8);
            Encoding.ASCII.GetBytes(type, 0, 4, header, 4);
            stream.Write(header, 0, 8);
            stream.Write(content, 0, content.Length);
        }

        private static void BigEndian(byte[] data, int offset, uint value)
        {
            // Most significant byte first, as MP4 boxes need: 1000 (0x3E8) becomes 00 00 03 E8.
            data[offset] = (byte)(value >> 24);
            data[offset + 1] = (byte)(value >> 16);
            data[offset + 2] = (byte)(value >> 8);
            data[offset + 3] = (byte)value;
        }

        public static int FreePort()
        {
            // Port 0 lets the system pick a free loopback port; the probe is stopped so the server
            // can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }

    /// <summary>
    /// A server of the project's HttpServer kind on this machine: each path answers with a status,
    /// a body and a delay; the requests are recorded.
    /// </summary>
    public class TestServer : HttpServer
    {
        /// <summary>
        /// Keyed by path without the query string; each value holds status code, body bytes and a
        /// delay in milliseconds before answering.
        /// </summary>
        public readonly Dictionary<string, Tuple<int, byte[], int>> Routes = new Dictionary<string, Tuple<int, byte[], int>>();
        /// <summary>
        /// Each entry is method, URL and request body joined by spaces; it is locked while written
        /// because requests are handled off the test thread.
        /// </summary>
        public readonly List<string> Requests = new List<string>();

        private TestServer(int port) : base(port)
        {
        }

        public string Url
        {
            get { return "http://127.0.0.1:" + port; }
        }

        public static TestServer Start()
        {
            TestServer server = new TestServer(TestHost.FreePort());
            // A background thread does not keep the process alive after the tests end; the 100 ms
            // sleep gives listen time to open the socket.
            Thread thread = new Thread(server.listen);
            thread.IsBackground = true;
            thread.Start();
            Thread.Sleep(100);
            return server;
        }

        public override void handleGETRequest(HttpProcessor p)
        {
            Answer(p, "");
        }

        public override void handlePOSTRequest(HttpProcessor p, StreamReader inputData)
        {
            Answer(p, inputData.ReadToEnd());
        }

        private void Answer(HttpProcessor p, string body)
        {
            lock (Requests)
            {
                Requests.Add(p.http_method + " " + p.http_url + " " + body);
            }
            Tuple<int, byte[], int> route;
            // Unknown paths get a 200 whose body echoes the request, so tests can check what was
            // sent without a route.
            if (!Routes.TryGetValue(p.http_url.Split('?')[0], out route))
            {
                route = Tuple.Create(200, Encoding.UTF8.GetBytes("echo " + p.http_method + " " + p.http_url + " " + body), 0);
            }
            Thread.Sleep(route.Item3);
            // Content-Length with Connection: close tells the client where the body ends; the
            // writer is flushed before the raw body write so the headers come first.
            p.outputStream.Write("HTTP/1.0 " + route.Item1 + " X\r\nContent-Length: " + route.Item2.Length + "\r\nConnection: close\r\n\r\n");
            p.outputStream.Flush();
            p.outputStream.BaseStream.Write(route.Item2, 0, route.Item2.Length);
        }
    }
}
