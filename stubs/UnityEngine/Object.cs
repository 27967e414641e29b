// Stand-in for Unity's engine (UnityEngine), not the engine: the object model that the scripts in
// src/ use. Objects are GameObjects with components; a destroyed object compares equal to null, as
// in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool mDestroyed;

        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.mDestroyed;
            bool bNull = (object)b == null || b.mDestroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal Object Copy()
        {
            return (Object)MemberwiseClone();
        }

        /// <summary>
        /// Copies a GameObject's hierarchy into the scene; fields of the copies that pointed inside
        /// the original point inside the copy.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            // The argument must be a GameObject, and the copy keeps the source name; Unity also
            // clones a component together with its object and appends (Clone) to the name.
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree((GameObject)original, null, map);
            foreach (Object clone in map.Values)
            {
                if (clone is Component && !(clone is Transform))
                {
                    for (Type type = clone.GetType(); type != typeof(Component); type = type.BaseType)
                    {
                        foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                            | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                        {
                            Object value = field.GetValue(clone) as Object;
                            if ((object)value != null && map.ContainsKey(value))
                            {
                                field.SetValue(clone, map[value]);
                            }
                        }
                    }
                }
            }
            Engine.Awaken(copy);
            return copy;
        }

        private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, parent == null);
            copy.mActiveSelf = source.mActiveSelf;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localEulerAngles = source.transform.localEulerAngles;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.mParent = parent;
            if (parent != null)
            {
                parent.mChildren.Add(copy.transform);
            }
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component component in source.mComponents)
            {
                if (component is Transform || component.mDestroyed)
                {
                    continue;
                }
                // Copies every field, private ones included, whereas Unity's Instantiate copies
                // only serialized fields.
                Component clone = (Component)component.Copy();
                MonoBehaviour behaviour = clone as MonoBehaviour;
                if (behaviour != null)
                {
                    behaviour.mAwoken = false;
                    behaviour.mStarted = false;
                    behaviour.mCoroutines = new List<Coroutine>();
                }
                clone.mGameObject = copy;
                copy.mComponents.Add(clone);
                map[component] = clone;
            }
            foreach (Transform child in source.transform.mChildren)
            {
                CopyTree(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        /// <summary>
        /// Frees an asset, such as a texture or a material; it then compares equal to null.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // For a GameObject or component this only sets the flag: no OnDestroy runs and the
            // object stays in its parent and the scene, whereas Unity destroys it after the frame
            // and calls OnDestroy.
            if ((object)obj != null)
            {
                obj.mDestroyed = true;
            }
        }

        /// <summary>
        /// Runs OnDestroy of the object, its components and children at once; destroying twice is
        /// harmless.
        /// </summary>
        public static void DestroyImmediate(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go == null)
            {
                Component component = (Component)obj;
                component.mDestroyed = true;
                Engine.Send(component, "OnDestroy");
                component.gameObject.mComponents.Remove(component);
                return;
            }
            go.mDestroyed = true;
            foreach (Component component in go.mComponents.ToArray())
            {
                if (!component.mDestroyed && !(component is Transform))
                {
                    component.mDestroyed = true;
                    Engine.Send(component, "OnDestroy");
                }
            }
            foreach (Transform child in go.transform.mChildren.ToArray())
            {
                DestroyImmediate(child.gameObject);
            }
            go.transform.mDestroyed = true;
            go.transform.SetParent(null, false);
            Engine.mRoots.Remove(go);
        }
    }
}
