// Stand-in for Unity's engine (UnityEngine): GameObject, the component types and their tree.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal bool mActiveSelf = true;
        internal readonly bool mInScene;

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            mInScene = inScene;
            transform = new Transform();
            transform.mGameObject = this;
            mComponents.Add(transform);
            if (inScene)
            {
                Engine.mRoots.Add(this);
            }
        }

        public Transform transform { get; private set; }

        public bool activeSelf
        {
            get { return mActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get { return mActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Unity also calls OnEnable on activation and OnDisable on deactivation; here only the
        /// flag changes and newly active behaviours get Awake.
        /// </summary>
        public void SetActive(bool value)
        {
            mActiveSelf = value;
            Engine.Awaken(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.mGameObject = this;
            mComponents.Add(component);
            Engine.Awaken(this);
            return component;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in mComponents)
            {
                if (!component.mDestroyed && type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        /// <summary>
        /// Calls the method of that name on every behaviour of the object, as NGUI delivers a click.
        /// </summary>
        public void SendMessage(string methodName)
        {
            // A method that no behaviour has is skipped silently, whereas Unity's SendMessage with
            // its default options logs an error that the message has no receiver.
            foreach (Component component in mComponents.ToArray())
            {
                Engine.Send(component, methodName);
            }
        }

        /// <summary>
        /// Finds an active object by name, or by an "A/B" path from a root object.
        /// </summary>
        public static GameObject Find(string name)
        {
            int slash = name.IndexOf('/');
            foreach (GameObject root in Engine.mRoots.ToArray())
            {
                Transform found = slash < 0 ? FindInTree(root.transform, name)
                    : root.name == name.Substring(0, slash) ? root.transform.Find(name.Substring(slash + 1)) : null;
                if (found != null && found.gameObject.activeInHierarchy)
                {
                    return found.gameObject;
                }
            }
            return null;
        }

        private static Transform FindInTree(Transform node, string name)
        {
            if (node.gameObject.name == name && node.gameObject.activeInHierarchy)
            {
                return node;
            }
            foreach (Transform child in node.mChildren)
            {
                Transform found = FindInTree(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject mGameObject;

        public GameObject gameObject
        {
            get { return mGameObject; }
        }

        public Transform transform
        {
            get { return mGameObject.transform; }
        }

        public override string name
        {
            get { return mGameObject.name; }
            set { mGameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return mGameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        internal Transform mParent;
        internal readonly List<Transform> mChildren = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localEulerAngles;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return mParent; }
        }

        public int childCount
        {
            get { return mChildren.Count; }
        }

        public Transform GetChild(int index)
        {
            return mChildren[index];
        }

        /// <summary>
        /// World positions are not modelled, so the local values are kept either way.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (mParent != null)
            {
                mParent.mChildren.Remove(this);
            }
            else
            {
                Engine.mRoots.Remove(gameObject);
            }
            mParent = newParent;
            if (newParent != null)
            {
                newParent.mChildren.Add(this);
            }
            else if (gameObject.mInScene && !mDestroyed)
            {
                Engine.mRoots.Add(gameObject);
            }
        }

        /// <summary>
        /// Finds a child by name or "A/B" path, inactive ones included.
        /// </summary>
        public Transform Find(string path)
        {
            Transform node = this;
            foreach (string part in path.Split('/'))
            {
                node = node.mChildren.Find(child => !child.mDestroyed && child.gameObject.name == part);
                if (node == null)
                {
                    return null;
                }
            }
            return node;
        }

        public Transform FindChild(string path)
        {
            return Find(path);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field, so changing it runs neither OnEnable nor OnDisable, as Unity's
        /// enabled property does.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool mAwoken;
        internal bool mStarted;
        internal List<Coroutine> mCoroutines = new List<Coroutine>();

        /// <summary>
        /// Runs the routine to its first yield at once; the frames resume it.
        /// </summary>
        public Coroutine StartCoroutine(System.Collections.IEnumerator routine)
        {
            // The coroutine starts even on an inactive object, whereas Unity refuses with an error
            // because the object is inactive.
            Coroutine coroutine = new Coroutine(routine);
            mCoroutines.Add(coroutine);
            Engine.Step(this, coroutine);
            return coroutine;
        }
    }

    public sealed class Coroutine
    {
        internal readonly System.Collections.IEnumerator mRoutine;
        internal double mWakeTime;
        internal bool mEndOfFrame;

        internal Coroutine(System.Collections.IEnumerator routine)
        {
            mRoutine = routine;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float mSeconds;

        public WaitForSeconds(float seconds)
        {
            mSeconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class Camera : Behaviour
    {
    }

    public class Renderer : Component
    {
        private Material mMaterial;

        public Material material
        {
            // Starts as a new empty Material, whereas Unity's renderer.material returns a copy of
            // the renderer's assigned material.
            get { return mMaterial ?? (mMaterial = new Material()); }
        }
    }

    public class Material : Object
    {
        public Texture mainTexture;
        public Vector2 mainTextureScale = new Vector2(1f, 1f);
    }

    /// <summary>
    /// Plays clips by name; the clips themselves are art and are not modelled.
    /// </summary>
    public class Animation : Behaviour
    {
        private readonly HashSet<string> mPlaying = new HashSet<string>();

        public bool Play(string clipName)
        {
            // Returns false only for a clip already playing, and clips never end, so IsPlaying
            // stays true until Stop; Unity's Play fails only for a clip it can't play and by
            // default stops others in the same layer.
            return mPlaying.Add(clipName);
        }

        public void Stop(string clipName)
        {
            mPlaying.Remove(clipName);
        }

        public bool IsPlaying(string clipName)
        {
            return mPlaying.Contains(clipName);
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }
}

namespace UnityEngine.UI
{
    // Unity's uGUI namespace, which ModelAction names; nothing of it is used.
    internal sealed class Namespace
    {
    }
}
