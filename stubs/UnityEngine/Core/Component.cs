// Stand-in for UnityEngine (Unity engine core): Component, Behaviour and MonoBehaviour (coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Part of a GameObject. Not attached (made with new) it counts as null, as in Unity.</summary>
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal MessageSet m_Messages;
        internal bool m_Awoken;
        internal bool m_Enabled;
        internal bool m_Started;
        internal bool m_StartQueued;
        internal bool m_PendingAwake;

        internal override bool IsAlive { get { return !m_Destroyed && m_GameObject != null; } }

        /// <summary>Whether the component itself is switched on (always for non-Behaviours).</summary>
        internal virtual bool EnabledFlag { get { return true; } }

        public GameObject gameObject { get { return m_GameObject; } }

        public Transform transform { get { return m_GameObject.m_Transform; } }

        public bool CompareTag(string tag)
        {
            return m_GameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_GameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return m_GameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return m_GameObject.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return m_GameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return m_GameObject.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return m_GameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return m_GameObject.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName)
        {
            m_GameObject.SendMessage(methodName);
        }

        public void SendMessage(string methodName, object value)
        {
            m_GameObject.SendMessage(methodName, value);
        }
    }

    /// <summary>A component that can be switched on and off; OnEnable/OnDisable follow enabled.</summary>
    public class Behaviour : Component
    {
        private bool m_IsEnabled = true;

        internal override bool EnabledFlag { get { return m_IsEnabled; } }

        public bool enabled
        {
            get { return m_IsEnabled; }
            set
            {
                if (m_IsEnabled == value)
                {
                    return;
                }
                m_IsEnabled = value;
                if (m_PendingAwake || !IsAlive)
                {
                    return;
                }
                if (value)
                {
                    if (m_GameObject.activeInHierarchy)
                    {
                        Engine.Wake(this);
                    }
                }
                else if (m_Enabled)
                {
                    Engine.Disable(this);
                }
            }
        }

        /// <summary>Enabled and on an active object (its OnEnable has run).</summary>
        public bool isActiveAndEnabled { get { return m_Enabled; } }
    }

    /// <summary>Base of scripts: coroutines and Invoke, on top of the engine messages.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        /// <summary>Runs the routine at once up to its first yield, then each frame as its yields allow.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_Owner == this)
            {
                Engine.Stop(routine);
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine routine in m_Coroutines.ToArray())
            {
                Engine.Stop(routine);
            }
        }

        /// <summary>Calls the method (any visibility) by name after time seconds of game time.</summary>
        public void Invoke(string methodName, float time)
        {
            Engine.AddInvoke(this, methodName, time, 0f);
        }

        /// <summary>Calls the method by name after time seconds, then every repeatRate seconds.</summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            Engine.CancelInvoke(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            Engine.CancelInvoke(this, methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
