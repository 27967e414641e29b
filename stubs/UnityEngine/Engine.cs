// Stand-in for Unity's engine (UnityEngine): the player loop on simulated time. The host runs
// frames with Engine.Frame or Engine.Run and releases keys with Engine.ReleaseKey.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Simulated seconds that one frame takes.
        /// </summary>
        public const float FrameTime = 0.02f;

        internal static readonly List<GameObject> mRoots = new List<GameObject>();
        internal static double mTime;
        private static HashSet<KeyCode> mKeysUp = new HashSet<KeyCode>();
        private static HashSet<KeyCode> mKeysReleased = new HashSet<KeyCode>();
        private static readonly ConcurrentQueue<Action> mMainThread = new ConcurrentQueue<Action>();
        private static readonly Dictionary<string, MethodInfo> mMethods = new Dictionary<string, MethodInfo>();

        /// <summary>
        /// The key counts as released during the next frame.
        /// </summary>
        public static void ReleaseKey(KeyCode key)
        {
            mKeysReleased.Add(key);
        }

        internal static bool IsKeyUp(KeyCode key)
        {
            return mKeysUp.Contains(key);
        }

        /// <summary>
        /// Queues work from another thread for the next frame, as a plug-in hands results to the main thread.
        /// </summary>
        internal static void Post(Action action)
        {
            mMainThread.Enqueue(action);
        }

        public static void Run(float seconds)
        {
            double end = mTime + seconds - 1e-6;
            while (mTime < end)
            {
                Frame();
            }
        }

        /// <summary>
        /// One frame: posted work, Start, Update, coroutines, OnGUI, then end-of-frame coroutines.
        /// </summary>
        public static void Frame()
        {
            mKeysUp = mKeysReleased;
            mKeysReleased = new HashSet<KeyCode>();
            mTime += FrameTime;
            Action action;
            while (mMainThread.TryDequeue(out action))
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (!behaviour.mStarted && Runs(behaviour))
                {
                    behaviour.mStarted = true;
                    Send(behaviour, "Start");
                }
            }
            Each("Update");
            ResumeCoroutines(false);
            Each("OnGUI");
            ResumeCoroutines(true);
            mKeysUp.Clear();
        }

        private static void Each(string message)
        {
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (behaviour.mStarted && Runs(behaviour))
                {
                    Send(behaviour, message);
                }
            }
        }

        private static bool Runs(MonoBehaviour behaviour)
        {
            return !behaviour.mDestroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                foreach (Coroutine coroutine in behaviour.mCoroutines.ToArray())
                {
                    if (!behaviour.mDestroyed && behaviour.gameObject.activeInHierarchy
                        && coroutine.mEndOfFrame == endOfFrame && mTime >= coroutine.mWakeTime - 1e-6)
                    {
                        Step(behaviour, coroutine);
                    }
                }
            }
        }

        internal static void Step(MonoBehaviour behaviour, Coroutine coroutine)
        {
            try
            {
                if (coroutine.mRoutine.MoveNext())
                {
                    object wait = coroutine.mRoutine.Current;
                    coroutine.mEndOfFrame = wait is WaitForEndOfFrame;
                    coroutine.mWakeTime = wait is WaitForSeconds ? mTime + ((WaitForSeconds)wait).mSeconds
                        : coroutine.mEndOfFrame ? mTime : mTime + FrameTime / 2;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            behaviour.mCoroutines.Remove(coroutine);
        }

        private static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject root in mRoots.ToArray())
            {
                Collect(root.transform, list);
            }
            return list;
        }

        private static void Collect(Transform node, List<MonoBehaviour> list)
        {
            foreach (Component component in node.gameObject.mComponents)
            {
                if (component is MonoBehaviour)
                {
                    list.Add((MonoBehaviour)component);
                }
            }
            foreach (Transform child in node.mChildren)
            {
                Collect(child, list);
            }
        }

        /// <summary>
        /// Awake for each behaviour of an active scene object that has not had it yet.
        /// </summary>
        internal static void Awaken(GameObject go)
        {
            if (!go.mInScene || go.mDestroyed || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component component in go.mComponents.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null && !behaviour.mAwoken && !behaviour.mDestroyed)
                {
                    behaviour.mAwoken = true;
                    Send(behaviour, "Awake");
                }
            }
            foreach (Transform child in go.transform.mChildren.ToArray())
            {
                Awaken(child.gameObject);
            }
        }

        /// <summary>
        /// Calls a message method by name, private ones too; an exception is logged and play goes on.
        /// </summary>
        internal static void Send(Component component, string message)
        {
            MonoBehaviour behaviour = component as MonoBehaviour;
            if ((object)behaviour == null || !behaviour.mAwoken && message == "OnDestroy")
            {
                return;
            }
            Type type = component.GetType();
            string key = type.FullName + "." + message;
            MethodInfo method;
            if (!mMethods.TryGetValue(key, out method))
            {
                for (Type t = type; method == null && t != null; t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic
                        | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                mMethods[key] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(component, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }

    public static class Time
    {
        public static float time
        {
            get { return (float)Engine.mTime; }
        }

        /// <summary>
        /// Fixed at FrameTime, 0.02 seconds, on every frame, whereas Unity's deltaTime is the
        /// measured length of the last frame and varies.
        /// </summary>
        public static float deltaTime
        {
            get { return Engine.FrameTime; }
        }
    }

    public static class Input
    {
        /// <summary>
        /// True only during the frame after the host called Engine.ReleaseKey for the key, whereas
        /// Unity reports a release from the real keyboard or device.
        /// </summary>
        public static bool GetKeyUp(KeyCode key)
        {
            return Engine.IsKeyUp(key);
        }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
    }

    public static class Screen
    {
        /// <summary>
        /// These are plain writable fields that start at 720 by 1280, whereas Unity's Screen.width
        /// and height are read-only properties giving the real display size.
        /// </summary>
        public static int width = 720;
        public static int height = 1280;
    }

    /// <summary>
    /// Writes to standard output with a text prefix, whereas Unity sends each message to its own
    /// log and console with a log type and a stack trace.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
        }
    }
}
