// Stand-in for the Unity engine: coroutines, yield instructions and Invoke timers (run by Runtime.Frame).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Base of the values a coroutine may yield.</summary>
    public class YieldInstruction
    {
    }

    /// <summary>Resumes the coroutine once this many seconds of game time have passed.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    /// <summary>Resumes the coroutine at the end of the frame.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>A yield value that holds the coroutine while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    /// <summary>A running operation (a scene load); a coroutine yielding it waits until isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal volatile bool m_IsDone;

        public bool isDone
        {
            get { return m_IsDone; }
        }

        public float progress
        {
            get { return m_IsDone ? 1f : 0f; }
        }

        /// <summary>An operation that is already done (for Media's Resources.UnloadUnusedAssets).</summary>
        internal static AsyncOperation Done()
        {
            return new AsyncOperation { m_IsDone = true };
        }
    }

    /// <summary>A running coroutine, as StartCoroutine returns it; yield it to wait for its end.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait
        {
            None,
            NextFrame,
            Seconds,
            EndOfFrame,
            Custom,
            Async,
            Child
        }

        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal bool m_Done;
        internal bool m_Running;
        internal Wait m_Wait;
        internal object m_WaitOn;
        internal int m_ResumeFrame;
        internal double m_ResumeTime;
        internal Coroutine m_ImplicitChild;
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();

        internal Coroutine()
        {
        }
    }

    /// <summary>Runs coroutines and Invoke timers for Runtime.Frame.</summary>
    internal static class Scheduler
    {
        private sealed class Timer
        {
            public MonoBehaviour owner;
            public string name;
            public int frame;
            public double time;
        }

        private static readonly List<Coroutine> s_Running = new List<Coroutine>();
        private static readonly List<Timer> s_Timers = new List<Timer>();

        internal static void Clear()
        {
            foreach (Coroutine c in s_Running) c.m_Done = true;
            s_Running.Clear();
            s_Timers.Clear();
        }

        /// <summary>Starts a coroutine and runs it to its first yield.</summary>
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName, bool checkActive)
        {
            if (checkActive && !owner.CanStart()) return null;
            Coroutine co = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            s_Running.Add(co);
            Advance(co);
            return co;
        }

        /// <summary>Resumes the coroutine until its next wait or its end.</summary>
        private static void Advance(Coroutine co)
        {
            if (co.m_Done || co.m_Running) return;
            co.m_Running = true;
            co.m_Wait = Coroutine.Wait.None;
            co.m_WaitOn = null;
            try
            {
                while (true)
                {
                    bool more;
                    try
                    {
                        more = co.m_Routine.MoveNext();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        more = false;
                    }
                    if (!more || co.m_Done)
                    {
                        Finish(co);
                        return;
                    }
                    if (SetWait(co, co.m_Routine.Current)) return;
                }
            }
            finally
            {
                co.m_Running = false;
            }
        }

        /// <summary>Records what the coroutine waits for; false when it may go on at once.</summary>
        private static bool SetWait(Coroutine co, object value)
        {
            int next = Runtime.NextFrame;
            co.m_ResumeFrame = next;
            co.m_WaitOn = value;
            switch (value)
            {
                case null:
                    co.m_Wait = Coroutine.Wait.NextFrame;
                    return true;
                case WaitForSeconds w:
                    co.m_Wait = Coroutine.Wait.Seconds;
                    co.m_ResumeTime = Runtime.s_Time + w.m_Seconds;
                    return true;
                case WaitForEndOfFrame _:
                    co.m_Wait = Coroutine.Wait.EndOfFrame;
                    co.m_ResumeFrame = Runtime.s_InFrame && Runtime.s_Phase >= Runtime.Phase.EndOfFrame ? Runtime.s_FrameIndex + 1 : Runtime.s_FrameIndex;
                    return true;
                case CustomYieldInstruction _:
                    co.m_Wait = Coroutine.Wait.Custom;
                    return true;
                case AsyncOperation _:
                    co.m_Wait = Coroutine.Wait.Async;
                    return true;
                case Coroutine child:
                    if (child.m_Done) return false;
                    co.m_Wait = Coroutine.Wait.Child;
                    child.m_Waiters.Add(co);
                    return true;
                case IEnumerator routine:
                    Coroutine nested = Start(co.m_Owner, routine, null, false);
                    if (nested.m_Done) return false;
                    co.m_ImplicitChild = nested;
                    co.m_Wait = Coroutine.Wait.Child;
                    co.m_WaitOn = nested;
                    nested.m_Waiters.Add(co);
                    return true;
                default:
                    co.m_Wait = Coroutine.Wait.NextFrame;
                    return true;
            }
        }

        /// <summary>Ends the coroutine; the ones waiting for it go on at once.</summary>
        private static void Finish(Coroutine co)
        {
            co.m_Done = true;
            s_Running.Remove(co);
            List<Coroutine> waiters = new List<Coroutine>(co.m_Waiters);
            co.m_Waiters.Clear();
            foreach (Coroutine w in waiters)
            {
                if (!w.m_Done && w.m_Wait == Coroutine.Wait.Child && ReferenceEquals(w.m_WaitOn, co))
                {
                    w.m_ImplicitChild = null;
                    Advance(w);
                }
            }
        }

        /// <summary>Stops the owner's coroutines that match (and the nested ones they run).</summary>
        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (ReferenceEquals(co.m_Owner, owner) && !co.m_Done && match(co)) Kill(co);
            }
        }

        private static void Kill(Coroutine co)
        {
            co.m_Done = true;
            s_Running.Remove(co);
            if (co.m_ImplicitChild != null) Kill(co.m_ImplicitChild);
        }

        /// <summary>The coroutine step of a frame: resumes every wait that is over, except end-of-frame ones.</summary>
        internal static void Step()
        {
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (co.m_Done || co.m_Running || Runtime.s_FrameIndex < co.m_ResumeFrame) continue;
                bool go;
                switch (co.m_Wait)
                {
                    case Coroutine.Wait.NextFrame:
                        go = true;
                        break;
                    case Coroutine.Wait.Seconds:
                        go = Runtime.s_Time >= co.m_ResumeTime - 1e-6;
                        break;
                    case Coroutine.Wait.Custom:
                        go = !Keep((CustomYieldInstruction)co.m_WaitOn);
                        break;
                    case Coroutine.Wait.Async:
                        go = ((AsyncOperation)co.m_WaitOn).isDone;
                        break;
                    case Coroutine.Wait.Child:
                        go = ((Coroutine)co.m_WaitOn).m_Done;
                        break;
                    default:
                        go = false;
                        break;
                }
                if (go) Advance(co);
            }
        }

        private static bool Keep(CustomYieldInstruction y)
        {
            try
            {
                return y.keepWaiting;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }

        /// <summary>The end-of-frame step: resumes the WaitForEndOfFrame waits of this frame.</summary>
        internal static void EndOfFrame()
        {
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (!co.m_Done && !co.m_Running && co.m_Wait == Coroutine.Wait.EndOfFrame && co.m_ResumeFrame <= Runtime.s_FrameIndex) Advance(co);
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string name, float seconds)
        {
            s_Timers.Add(new Timer
            {
                owner = owner,
                name = name,
                frame = Runtime.NextFrame,
                time = Runtime.s_Time + seconds
            });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string name)
        {
            s_Timers.RemoveAll(t => ReferenceEquals(t.owner, owner) && (name == null || t.name == name));
        }

        /// <summary>Calls the Invoke timers that are due.</summary>
        internal static void Timers()
        {
            foreach (Timer t in s_Timers.ToArray())
            {
                if (Runtime.s_FrameIndex < t.frame || Runtime.s_Time < t.time - 1e-6) continue;
                if (!s_Timers.Remove(t) || Object.IsNull(t.owner)) continue;
                MethodInfo m = Messages.FindMethod(t.owner.GetType(), t.name);
                if (m == null || m.GetParameters().Length != 0)
                {
                    Debug.LogError("Trying to Invoke method: " + t.owner.GetType().Name + "." + t.name + " couldn't be called.");
                    continue;
                }
                Messages.Call(t.owner, m);
            }
        }

        /// <summary>Stops what belongs to a behaviour that goes away (destroyed or made a template).</summary>
        internal static void Forget(MonoBehaviour owner)
        {
            Stop(owner, c => true);
            CancelInvoke(owner, null);
        }
    }

    /// <summary>Finds and sends the engine messages by name, cached per type.</summary>
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new Dictionary<(Type, string), MethodInfo>();

        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>The method of that name declared on the type or a base class (the most derived wins; a parameterless one first).</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue((type, name), out MethodInfo cached)) return cached;
                MethodInfo found = null;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                {
                    MethodInfo any = null;
                    foreach (MethodInfo m in t.GetMethods(Flags))
                    {
                        if (m.Name != name || m.IsGenericMethodDefinition) continue;
                        if (m.GetParameters().Length == 0)
                        {
                            any = m;
                            break;
                        }
                        if (any == null) any = m;
                    }
                    found = any;
                }
                s_Cache[(type, name)] = found;
                return found;
            }
        }

        /// <summary>Sends a parameterless message if the behaviour has it; returns its result.</summary>
        internal static object Send(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null || m.GetParameters().Length != 0) return null;
            return Call(mb, m);
        }

        internal static bool Has(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            return m != null && m.GetParameters().Length == 0;
        }

        /// <summary>Calls the method; an exception is printed (as Unity logs it), not thrown.</summary>
        internal static object Call(MonoBehaviour mb, MethodInfo m)
        {
            try
            {
                return m.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }
    }
}
