// Stand-in for UnityEngine (Unity engine core): coroutines, yield instructions, AsyncOperation and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Base of the engine's yield instructions.</summary>
    public class YieldInstruction
    {
    }

    /// <summary>A running coroutine; yielding it waits until it has finished.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();
        internal object m_Wait;
        internal int m_ResumeFrame;
        internal double m_ResumeTime;
        internal bool m_Done;
        internal bool m_Stopped;
    }

    /// <summary>A yield instruction polled each frame until keepWaiting is false.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        /// <summary>Nothing to rewind: the state is keepWaiting itself.</summary>
        public virtual void Reset()
        {
        }
    }

    /// <summary>Waits the given seconds of game time (scaled by Time.timeScale).</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    /// <summary>Waits until the end of the frame, after LateUpdate and OnGUI.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>Waits the given seconds of unscaled time, counted from the first check.</summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float m_Time;
        private double m_Until = -1;

        public WaitForSecondsRealtime(float time)
        {
            m_Time = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (m_Until < 0)
                {
                    m_Until = Time.s_Unscaled + m_Time;
                }
                return Time.s_Unscaled + 1e-6 < m_Until;
            }
        }
    }

    /// <summary>Waits until the predicate is true.</summary>
    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    /// <summary>Waits while the predicate is true.</summary>
    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    /// <summary>An operation the engine advances once a frame (scene loads, web requests); yielding it waits for isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal float m_Progress;
        internal bool m_IsDone;

        public bool isDone { get { return m_IsDone; } }

        public float progress { get { return m_Progress; } }

        /// <summary>For scene loads: false holds the load at progress 0.9 until it is set true.</summary>
        public bool allowSceneActivation { get; set; } = true;

        internal AsyncOperation()
        {
            Engine.s_Operations.Add(this);
        }

        /// <summary>One frame of work; sets m_IsDone when finished.</summary>
        internal virtual void Tick()
        {
            m_Progress = 1f;
            m_IsDone = true;
        }
    }

    internal static partial class Engine
    {
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        internal static readonly List<AsyncOperation> s_Operations = new List<AsyncOperation>();
        internal static bool s_InEndOfFrame;

        internal sealed class InvokeEntry
        {
            public MonoBehaviour Target;
            public string Method;
            public double Due;
            public float Repeat;
            public bool Cancelled;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner };
            co.m_Stack.Push(routine);
            owner.m_Coroutines.Add(co);
            s_Coroutines.Add(co);
            Resume(co);
            return co;
        }

        internal static void Stop(Coroutine co)
        {
            co.m_Stopped = true;
            co.m_Owner.m_Coroutines.Remove(co);
        }

        /// <summary>Runs the coroutine until its next wait; nested routines run at once, finished ones pop back.</summary>
        private static void Resume(Coroutine co)
        {
            co.m_Wait = null;
            while (!co.m_Stopped)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    EngineHost.ReportException(e);
                    Stop(co);
                    return;
                }
                if (co.m_Stopped)
                {
                    return;
                }
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                Coroutine other = yielded as Coroutine;
                if (other != null)
                {
                    if (other.m_Done)
                    {
                        continue;
                    }
                    other.m_Waiters.Add(co);
                }
                co.m_Wait = yielded;
                co.m_ResumeFrame = EngineHost.Frame + (yielded is WaitForEndOfFrame && !s_InEndOfFrame ? 0 : 1);
                if (yielded is WaitForSeconds seconds)
                {
                    co.m_ResumeTime = Time.s_Time + seconds.m_Seconds;
                }
                return;
            }
        }

        private static void Finish(Coroutine co)
        {
            co.m_Done = true;
            co.m_Owner.m_Coroutines.Remove(co);
            foreach (Coroutine waiter in co.m_Waiters.ToArray())
            {
                if (!waiter.m_Stopped && waiter.m_Wait == co)
                {
                    Resume(waiter);
                }
            }
        }

        /// <summary>Resumes the coroutines whose wait is over: the after-Update pass, or the end-of-frame pass.</summary>
        internal static void RunCoroutines(bool endOfFrame)
        {
            s_InEndOfFrame = endOfFrame;
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done || co.m_Stopped || co.m_Wait is Coroutine || EngineHost.Frame < co.m_ResumeFrame
                    || (co.m_Wait is WaitForEndOfFrame) != endOfFrame
                    || (co.m_Wait is WaitForSeconds && Time.s_Time + 1e-6 < co.m_ResumeTime)
                    || (co.m_Wait is AsyncOperation op && !op.isDone))
                {
                    continue;
                }
                Resume(co);
            }
            s_Coroutines.RemoveAll(co => co.m_Done || co.m_Stopped);
            s_InEndOfFrame = false;
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { Target = target, Method = method, Due = Time.s_Time + time, Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            foreach (InvokeEntry entry in s_Invokes)
            {
                if (entry.Target == target && (method == null || entry.Method == method))
                {
                    entry.Cancelled = true;
                }
            }
        }

        /// <summary>Calls the Invoke/InvokeRepeating methods that are due (game time); a destroyed target drops its calls.</summary>
        internal static void RunInvokes()
        {
            foreach (InvokeEntry entry in s_Invokes.ToArray())
            {
                if (entry.Cancelled || !entry.Target || Time.s_Time + 1e-6 < entry.Due)
                {
                    continue;
                }
                // A negative repeat rate makes a single call here, and a positive rate of at most
                // 0.00001 repeats once per pass; Unity's InvokeRepeating throws a UnityException
                // for any nonzero rate up to 0.00001, negatives included.
                if (entry.Repeat > 0f)
                {
                    entry.Due += entry.Repeat;
                }
                else
                {
                    entry.Cancelled = true;
                }
                MethodInfo method = MessageSet.Find(entry.Target.GetType(), entry.Method);
                if (method == null)
                {
                    Debug.LogError("Trying to Invoke method: " + entry.Target.GetType().Name + "." + entry.Method + " couldn't be called.");
                    entry.Cancelled = true;
                    continue;
                }
                Call(entry.Target, method);
            }
            s_Invokes.RemoveAll(entry => entry.Cancelled || !entry.Target);
        }

        /// <summary>Advances the pending async operations one frame.</summary>
        internal static void RunOperations()
        {
            foreach (AsyncOperation op in s_Operations.ToArray())
            {
                try
                {
                    op.Tick();
                }
                catch (Exception e)
                {
                    EngineHost.ReportException(e);
                    op.m_IsDone = true;
                }
            }
            s_Operations.RemoveAll(op => op.m_IsDone);
        }
    }
}
