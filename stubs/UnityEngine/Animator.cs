// Stand-in for UnityEngine (Unity engine animation): Animator keeps its parameters and plays nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds the parameters the scripts set and read (bools, triggers, floats, ints). No state
    /// machine runs; the host can set parameters or send animation events with SendMessage.
    /// </summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        private RuntimeAnimatorController _controller;

        /// <summary>Playback speed multiplier (kept only).</summary>
        public float speed { get; set; } = 1f;

        /// <summary>Assigning a controller rebinds the animator, so parameters go back to their
        /// defaults.</summary>
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return _controller; }
            set
            {
                if (!ReferenceEquals(_controller, value))
                {
                    _parameters.Clear();
                }
                _controller = value;
            }
        }

        private T Get<T>(string name)
        {
            object value;
            return _parameters.TryGetValue(name, out value) && value is T t ? t : default(T);
        }

        public bool GetBool(string name) { return Get<bool>(name); }
        public void SetBool(string name, bool value) { _parameters[name] = value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetFloat(string name, float value) { _parameters[name] = value; }
        public int GetInteger(string name) { return Get<int>(name); }
        public void SetInteger(string name, int value) { _parameters[name] = value; }

        /// <summary>A trigger is a bool that stays set until reset (no transition consumes it here).</summary>
        public void SetTrigger(string name) { _parameters[name] = true; }
        public void ResetTrigger(string name) { _parameters[name] = false; }
    }

    /// <summary>Animator controller asset (no content).</summary>
    public class RuntimeAnimatorController : Object
    {
    }

    /// <summary>Controller that overrides another controller's clips (no content).</summary>
    public sealed class AnimatorOverrideController : RuntimeAnimatorController
    {
    }

    /// <summary>State information passed to StateMachineBehaviour callbacks.</summary>
    public struct AnimatorStateInfo
    {
        private readonly string _name;
        private readonly float _normalizedTime;

        /// <summary>For the host: a state by name at a point of its playback (1 = one loop).</summary>
        public AnimatorStateInfo(string name, float normalizedTime)
        {
            _name = name;
            _normalizedTime = normalizedTime;
        }

        public float normalizedTime { get { return _normalizedTime; } }

        public bool IsName(string name) { return _name != null && _name == name; }
    }

    /// <summary>Script attached to an animator state; the callbacks are overridden by the game.</summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
