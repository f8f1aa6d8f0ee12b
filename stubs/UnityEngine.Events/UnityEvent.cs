// Stand-in for UnityEngine.Events (Unity engine): UnityEvent and UnityAction, runtime listeners only.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>
    /// Keeps the runtime listeners of an event. They are not serialized, so a cloned component
    /// starts without them, as in Unity.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private List<Delegate> _calls;

        protected void AddCall(Delegate call)
        {
            if (_calls == null)
            {
                _calls = new List<Delegate>();
            }
            _calls.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            if (_calls != null)
            {
                _calls.RemoveAll(c => c.Equals(call));
            }
        }

        /// <summary>
        /// The listeners at the moment of the call; listeners added while invoking run next time.
        /// </summary>
        protected Delegate[] GetCalls()
        {
            return _calls == null ? Array.Empty<Delegate>() : _calls.ToArray();
        }

        public void RemoveAllListeners()
        {
            if (_calls != null)
            {
                _calls.Clear();
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveCall(call);
        }

        public void Invoke()
        {
            foreach (Delegate call in GetCalls())
            {
                ((UnityAction)call)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in GetCalls())
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }
}
