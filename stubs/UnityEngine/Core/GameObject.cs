// Stand-in for UnityEngine (Unity engine core): GameObject (components, activation, Find, SendMessage, placeholders).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>An object in a scene: a Transform plus components.</summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsPlaceholder;
        internal bool m_IsAsset;
        internal bool m_Destroying;
        internal int m_BlankDepth;
        internal SceneData m_Scene;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false, SceneManager.BuildingScene != null)
        {
            SceneManager.AddRoot(this, SceneManager.BuildingScene ?? SceneManager.ActiveData);
        }

        /// <summary>Creates the object with these components (a RectTransform among them replaces the Transform).</summary>
        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0, SceneManager.BuildingScene != null)
        {
            SceneManager.AddRoot(this, SceneManager.BuildingScene ?? SceneManager.ActiveData);
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        /// <summary>An object not yet placed in a scene or under a parent.</summary>
        internal GameObject(string name, bool rect, bool placeholder)
        {
            m_Name = name;
            m_IsPlaceholder = placeholder;
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Transform.m_Messages = MessageSet.For(m_Transform.GetType());
            m_Transform.m_Awoken = true;
            m_Components.Add(m_Transform);
        }

        /// <summary>An empty active placeholder child (Transform.Find on placeholders, blanks for serialized fields).</summary>
        internal static GameObject CreatePlaceholderChild(string name, Transform parent)
        {
            var go = new GameObject(name, true, true);
            go.m_BlankDepth = parent.gameObject.m_BlankDepth;
            go.m_Transform.m_Parent = parent;
            parent.m_Children.Add(go.m_Transform);
            return go;
        }

        public Transform transform { get { return m_Transform; } }

        public GameObject gameObject { get { return this; } }

        public int layer { get; set; }

        public string tag { get; set; } = "Untagged";

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        /// <summary>The scene of the object's root (invalid for assets such as prefabs).</summary>
        public Scene scene { get { return new Scene(Root.m_Scene); } }

        internal GameObject Root
        {
            get
            {
                Transform t = m_Transform;
                while (t.m_Parent != null)
                {
                    t = t.m_Parent;
                }
                return t.m_GameObject;
            }
        }

        public bool activeSelf { get { return m_ActiveSelf; } }

        /// <summary>Active itself and all its parents, and part of a scene (not an asset).</summary>
        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed)
                {
                    return false;
                }
                for (Transform t = m_Transform; ; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                    if (t.m_Parent == null)
                    {
                        return !t.m_GameObject.m_IsAsset;
                    }
                }
            }
        }

        /// <summary>Activates or deactivates the object; runs Awake/OnEnable or OnDisable down the hierarchy.</summary>
        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was && !now)
            {
                Engine.Deactivate(this);
            }
            else if (!was && now)
            {
                Engine.Activate(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>Adds a component (and the ones its RequireComponent attributes name); Awake/OnEnable run if the object is active.</summary>
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (require.m_Type0 != null && GetComponentRaw(require.m_Type0) == null)
                {
                    AddComponent(require.m_Type0);
                }
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform))
                {
                    SwapToRectTransform();
                }
                return m_Transform;
            }
            var component = (Component)Engine.New(componentType);
            Engine.Attach(this, component);
            return component;
        }

        /// <summary>Replaces the plain Transform by a RectTransform, keeping place, parent and children.</summary>
        private void SwapToRectTransform()
        {
            Transform old = m_Transform;
            var rect = new RectTransform();
            rect.m_GameObject = this;
            rect.m_Messages = MessageSet.For(typeof(RectTransform));
            rect.m_Awoken = true;
            rect.m_Parent = old.m_Parent;
            if (old.m_Parent != null)
            {
                old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rect;
            }
            rect.m_Children.AddRange(old.m_Children);
            foreach (Transform child in rect.m_Children)
            {
                child.m_Parent = rect;
            }
            rect.m_LocalRotation = old.m_LocalRotation;
            rect.m_LocalScale = old.m_LocalScale;
            rect.localPosition = old.m_LocalPosition;
            m_Components[0] = rect;
            m_Transform = rect;
            old.m_Destroyed = true;
        }

        internal Component GetComponentRaw(Type type)
        {
            foreach (Component component in m_Components)
            {
                if (type.IsInstanceOfType(component) && !component.m_Destroyed)
                {
                    return component;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        /// <summary>The first component of the type; on a placeholder a missing concrete component is added blank.</summary>
        public Component GetComponent(Type type)
        {
            Component found = GetComponentRaw(type);
            if (found == null && m_IsPlaceholder && !m_Destroyed && Engine.CanBlank(type))
            {
                found = Engine.AddBlankComponent(this, type);
            }
            return found;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            Collect(typeof(T), list, false, true);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        /// <summary>
        /// The first component of the type on this object or its children, depth first; on a
        /// placeholder where none is found, a missing concrete component is added blank to it.
        /// </summary>
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(typeof(T), list, true, includeInactive, true);
            if (list.Count == 0 && m_IsPlaceholder && !m_Destroyed && Engine.CanBlank(typeof(T)))
            {
                return (T)(object)Engine.AddBlankComponent(this, typeof(T));
            }
            return list.Find(c => true);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(typeof(T), list, true, includeInactive);
            return list.ToArray();
        }

        /// <summary>The first component of the type on this object or its parents (active objects only).</summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (t.m_GameObject.activeInHierarchy && t.m_GameObject.GetComponentRaw(typeof(T)) is Component c)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        internal void Collect<T>(Type type, List<T> into, bool children, bool includeInactive, bool firstOnly = false)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (Component component in m_Components)
            {
                if (type.IsInstanceOfType(component) && !component.m_Destroyed)
                {
                    into.Add((T)(object)component);
                    if (firstOnly)
                    {
                        return;
                    }
                }
            }
            if (children)
            {
                foreach (Transform child in m_Transform.m_Children)
                {
                    child.m_GameObject.Collect(type, into, true, includeInactive, firstOnly);
                    if (firstOnly && into.Count > 0)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>The first active object with this name, or at this path ("A/B", "/Root/B").</summary>
        public static GameObject Find(string name)
        {
            bool rootOnly = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            string rest = string.Join("/", parts, 1, parts.Length - 1);
            foreach (GameObject go in EngineHost.AllObjects())
            {
                if (go.m_Name != parts[0] || !go.activeInHierarchy || (rootOnly && go.m_Transform.m_Parent != null))
                {
                    continue;
                }
                if (parts.Length == 1)
                {
                    return go;
                }
                Transform found = go.m_Transform.FindRaw(rest, false);
                if (found != null && found.m_GameObject.activeInHierarchy)
                {
                    return found.m_GameObject;
                }
            }
            return null;
        }

        public void SendMessage(string methodName)
        {
            Engine.SendMessage(this, methodName, null);
        }

        /// <summary>Calls the method (any visibility, no parameter or one) on every MonoBehaviour of this active object.</summary>
        public void SendMessage(string methodName, object value)
        {
            Engine.SendMessage(this, methodName, value);
        }
    }
}
