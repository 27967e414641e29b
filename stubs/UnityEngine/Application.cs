// Stand-in for Unity's engine (UnityEngine): the application's paths and services, and
// Resources.Load over the Resources folder beside the program. The host sets the paths, the
// platform and the reachability.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string dataPath = AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath = dataPath + "/StreamingAssets";
        public static string persistentDataPath = dataPath + "/PersistentData";
        public static string temporaryCachePath = dataPath + "/Cache";
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// URLs handed to OpenURL, newest last; nothing is opened.
        /// </summary>
        public static readonly List<string> openedURLs = new List<string>();

        public static string loadedLevelName { get; private set; }

        /// <summary>
        /// Scenes are not written, so the new level is empty: every object of the scene is destroyed.
        /// </summary>
        public static void LoadLevel(string name)
        {
            foreach (GameObject root in Engine.mRoots.ToArray())
            {
                Object.DestroyImmediate(root);
            }
            loadedLevelName = name;
        }

        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
        }

        /// <summary>
        /// Writes a PNG of the screen's size; a relative name lands under persistentDataPath.
        /// </summary>
        public static void CaptureScreenshot(string filename)
        {
            Texture2D shot = new Texture2D(Screen.width, Screen.height);
            File.WriteAllBytes(Path.Combine(persistentDataPath, filename), shot.EncodeToPNG());
        }
    }

    public enum RuntimePlatform
    {
        WindowsEditor,
        LinuxPlayer,
        IPhonePlayer,
        Android,
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork,
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Type> mTypes = new Dictionary<string, Type>();

        /// <summary>
        /// Reads &lt;dataPath&gt;/Resources/&lt;path&gt;: a layout (.txt) for GameObject, text (.txt)
        /// for TextAsset, a PNG for Texture2D; null when the file is missing.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            string file = Application.dataPath + "/Resources/" + path;
            if (type == typeof(Texture2D))
            {
                Texture2D texture = new Texture2D(2, 2);
                return File.Exists(file + ".png") && texture.LoadImage(File.ReadAllBytes(file + ".png")) ? texture : null;
            }
            if (!File.Exists(file + ".txt"))
            {
                return null;
            }
            if (type == typeof(TextAsset))
            {
                return new TextAsset(File.ReadAllText(file + ".txt"));
            }
            return type == typeof(GameObject) ? ReadLayout(File.ReadAllLines(file + ".txt"), Path.GetFileName(path)) : null;
        }

        /// <summary>
        /// One line an object: its path under the root ("." is the root, "-" before it starts it
        /// inactive), then component type names, each optionally followed by Field=path settings.
        /// </summary>
        private static GameObject ReadLayout(string[] lines, string name)
        {
            GameObject root = new GameObject(name, false);
            List<object[]> settings = new List<object[]>();
            foreach (string line in lines)
            {
                string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#"))
                {
                    continue;
                }
                GameObject go = Node(root, words[0].TrimStart('-'));
                go.mActiveSelf = !words[0].StartsWith("-");
                Component component = null;
                for (int i = 1; i < words.Length; i++)
                {
                    string[] pair = words[i].Split('=');
                    if (pair.Length == 2)
                    {
                        settings.Add(new object[] { component, pair[0], pair[1] });
                    }
                    else
                    {
                        component = go.AddComponent(ComponentType(words[i]));
                    }
                }
            }
            foreach (object[] setting in settings)
            {
                var field = setting[0].GetType().GetField((string)setting[1]);
                GameObject target = Node(root, (string)setting[2]);
                field.SetValue(setting[0], field.FieldType == typeof(GameObject) ? (object)target : target.GetComponent(field.FieldType));
            }
            return root;
        }

        private static GameObject Node(GameObject root, string path)
        {
            Transform node = root.transform;
            if (path == ".")
            {
                return root;
            }
            foreach (string part in path.Split('/'))
            {
                Transform child = node.Find(part);
                if (child == null)
                {
                    child = new GameObject(part, false).transform;
                    child.SetParent(node, false);
                }
                node = child;
            }
            return node.gameObject;
        }

        private static Type ComponentType(string name)
        {
            Type type;
            if (!mTypes.TryGetValue(name, out type))
            {
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (assembly.IsDynamic)
                    {
                        continue;
                    }
                    foreach (Type candidate in assembly.GetExportedTypes())
                    {
                        if (candidate.Name == name && typeof(Component).IsAssignableFrom(candidate))
                        {
                            type = candidate;
                        }
                    }
                }
                mTypes[name] = type ?? throw new InvalidDataException("No component type " + name);
            }
            return type;
        }
    }
}
