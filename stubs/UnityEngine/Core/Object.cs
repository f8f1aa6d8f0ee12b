// Stand-in for UnityEngine (Unity engine core): Object with Unity's null rule, Instantiate/Destroy/Find, ScriptableObject, TextAsset, SerializeField.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    /// <summary>Marks a non-public field as serialized (kept by Instantiate, filled on placeholders, read by JsonUtility).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    /// <summary>
    /// Base of everything the engine owns. A destroyed object (or a component not on a GameObject)
    /// compares equal to null and is false as a bool, as in Unity.
    /// </summary>
    public class Object
    {
        private static int s_NextId;

        internal int m_InstanceID = ++s_NextId;
        internal bool m_Destroyed;
        internal string m_Name = string.Empty;

        /// <summary>The object's name; a component's name is its GameObject's.</summary>
        public string name
        {
            get
            {
                Component component = this as Component;
                return component != null && component.m_GameObject is GameObject go ? go.m_Name : m_Name;
            }
            set
            {
                Component component = this as Component;
                if (component != null && component.m_GameObject is GameObject go)
                {
                    go.m_Name = value;
                }
                else
                {
                    m_Name = value;
                }
            }
        }

        internal virtual bool IsAlive { get { return !m_Destroyed; } }

        private static bool IsNull(Object o)
        {
            return (object)o == null || !o.IsAlive;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return this == (Object)other;
        }

        public override int GetHashCode()
        {
            return m_InstanceID;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        /// <summary>Clones the object (a GameObject or component with its whole hierarchy) as a scene root at the original's place.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Engine.Instantiate(original, null);
        }

        /// <summary>Clones the object under the parent, keeping the original's local position, rotation and scale.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Engine.Instantiate(original, parent);
        }

        /// <summary>Destroys the object at the end of the frame (a GameObject with its children and components).</summary>
        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        /// <summary>Destroys the object t seconds (game time) from now, at the end of that frame.</summary>
        public static void Destroy(Object obj, float t)
        {
            if (obj)
            {
                Engine.s_DestroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
            }
        }

        /// <summary>Keeps a root GameObject (or a component's root GameObject) alive across single-mode scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (!go)
            {
                return;
            }
            if (go.transform.m_Parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            SceneManagement.SceneManager.MoveRoot(go, SceneManagement.SceneManager.DontDestroyScene);
        }

        /// <summary>The first live component (or GameObject) of the type on an active object; null if none.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Object found in Engine.FindAll(typeof(T)))
            {
                return (T)found;
            }
            return null;
        }

        /// <summary>Every live component (or GameObject) of the type on active objects, in scene order.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (Object found in Engine.FindAll(typeof(T)))
            {
                list.Add((T)found);
            }
            return list.ToArray();
        }
    }

    /// <summary>Data asset; made by CreateInstance, Resources (from JSON) or asset bundles.</summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = (ScriptableObject)Engine.New(type);
            instance.name = string.Empty;
            return instance;
        }
    }

    /// <summary>Text file asset (Resources or asset bundle).</summary>
    public class TextAsset : Object
    {
        private byte[] m_Bytes = new byte[0];

        public TextAsset()
        {
        }

        public TextAsset(string text)
        {
            m_Bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
        }

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            m_Bytes = bytes;
        }

        /// <summary>The file's text (UTF-8, byte order mark removed).</summary>
        public string text { get { return Engine.DecodeText(m_Bytes); } }

        public byte[] bytes { get { return m_Bytes; } }

        public override string ToString()
        {
            return text;
        }
    }
}
