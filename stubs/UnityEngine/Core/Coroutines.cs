// Stand-in for the engine's coroutine and Invoke scheduler behind UnityEngine.MonoBehaviour (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Coroutines
    {
        internal enum WaitKind
        {
            None,
            NextFrame,
            Seconds,
            EndOfFrame,
            FixedUpdate,
            Coroutine,
            Async
        }

        static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal static void Clear()
        {
            foreach (Coroutine c in s_All)
            {
                c.m_Done = true;
            }
            s_All.Clear();
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.m_Owner = owner;
            co.m_Routine = routine;
            co.m_MethodName = methodName;
            s_All.Add(co);
            Advance(co);
            return co;
        }

        static bool OwnerAlive(Coroutine co)
        {
            MonoBehaviour o = co.m_Owner;
            return !o.m_Destroyed && o.m_GameObject != null && !o.m_GameObject.m_Destroyed && o.m_GameObject.activeInHierarchy;
        }

        static void Advance(Coroutine co)
        {
            while (true)
            {
                if (co.m_Done)
                {
                    return;
                }
                if (!OwnerAlive(co))
                {
                    Kill(co);
                    return;
                }
                co.m_Wait = WaitKind.None;
                co.m_WaitTarget = null;
                bool more;
                try
                {
                    more = co.m_Routine.MoveNext();
                }
                catch (Exception e)
                {
                    Engine.ReportException(e);
                    Finish(co);
                    return;
                }
                if (co.m_Done)
                {
                    // Stopped from inside its own step.
                    return;
                }
                if (!more)
                {
                    Finish(co);
                    return;
                }
                object y = co.m_Routine.Current;
                co.m_StepFrame = Time.frameCount;
                co.m_StepFixed = Engine.s_FixedStepCount;
                if (y == null)
                {
                    co.m_Wait = WaitKind.NextFrame;
                    return;
                }
                WaitForSeconds wfs = y as WaitForSeconds;
                if (wfs != null)
                {
                    co.m_Wait = WaitKind.Seconds;
                    co.m_WaitUntil = Time.s_Time + wfs.m_Seconds;
                    return;
                }
                if (y is WaitForEndOfFrame)
                {
                    co.m_Wait = WaitKind.EndOfFrame;
                    return;
                }
                if (y is WaitForFixedUpdate)
                {
                    co.m_Wait = WaitKind.FixedUpdate;
                    return;
                }
                Coroutine inner = y as Coroutine;
                if (inner != null)
                {
                    if (inner.m_Done)
                    {
                        continue;
                    }
                    WaitOn(co, inner);
                    return;
                }
                AsyncOperation op = y as AsyncOperation;
                if (op != null)
                {
                    if (op.isDone)
                    {
                        continue;
                    }
                    co.m_Wait = WaitKind.Async;
                    co.m_WaitTarget = op;
                    return;
                }
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    Coroutine child = Start(co.m_Owner, nested, null);
                    if (child == null || child.m_Done)
                    {
                        continue;
                    }
                    WaitOn(co, child);
                    return;
                }
                co.m_Wait = WaitKind.NextFrame;
                return;
            }
        }

        static void WaitOn(Coroutine co, Coroutine inner)
        {
            co.m_Wait = WaitKind.Coroutine;
            co.m_WaitTarget = inner;
            // Any number of coroutines may wait on one coroutine here; Unity allows only one and
            // logs an error when a second one yields on it.
            if (inner.m_Waiters == null)
            {
                inner.m_Waiters = new List<Coroutine>();
            }
            inner.m_Waiters.Add(co);
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            s_All.Remove(co);
            List<Coroutine> waiters = co.m_Waiters;
            co.m_Waiters = null;
            if (waiters != null)
            {
                foreach (Coroutine w in waiters)
                {
                    if (!w.m_Done && w.m_Wait == WaitKind.Coroutine && ReferenceEquals(w.m_WaitTarget, co))
                    {
                        Advance(w);
                    }
                }
            }
        }

        // A stopped coroutine ends without resuming the coroutines that wait on it (as in Unity).
        static void Kill(Coroutine co)
        {
            co.m_Done = true;
            s_All.Remove(co);
        }

        internal static void Stop(MonoBehaviour owner, Coroutine co)
        {
            if (co != null && ReferenceEquals(co.m_Owner, owner) && !co.m_Done)
            {
                Kill(co);
            }
        }

        internal static void StopByRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                return;
            }
            foreach (Coroutine co in s_All.ToArray())
            {
                if (ReferenceEquals(co.m_Owner, owner) && ReferenceEquals(co.m_Routine, routine))
                {
                    Kill(co);
                }
            }
        }

        internal static void StopByName(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in s_All.ToArray())
            {
                if (ReferenceEquals(co.m_Owner, owner) && co.m_MethodName == methodName)
                {
                    Kill(co);
                }
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            if (s_All.Count == 0)
            {
                return;
            }
            foreach (Coroutine co in s_All.ToArray())
            {
                if (ReferenceEquals(co.m_Owner, owner))
                {
                    Kill(co);
                }
            }
        }

        // After Update: null, WaitForSeconds, custom instructions and async operations.
        internal static void ResumeAfterUpdate()
        {
            if (s_All.Count == 0)
            {
                return;
            }
            int frame = Time.frameCount;
            foreach (Coroutine co in s_All.ToArray())
            {
                if (co.m_Done || co.m_StepFrame >= frame)
                {
                    continue;
                }
                switch (co.m_Wait)
                {
                    case WaitKind.NextFrame:
                        Advance(co);
                        break;
                    case WaitKind.Seconds:
                        if (Time.s_Time >= co.m_WaitUntil - 1e-6)
                        {
                            Advance(co);
                        }
                        break;
                    case WaitKind.Async:
                        if (((AsyncOperation)co.m_WaitTarget).isDone)
                        {
                            Advance(co);
                        }
                        break;
                }
            }
        }

        internal static void ResumeAfterFixedStep()
        {
            if (s_All.Count == 0)
            {
                return;
            }
            long step = Engine.s_FixedStepCount;
            foreach (Coroutine co in s_All.ToArray())
            {
                if (!co.m_Done && co.m_Wait == WaitKind.FixedUpdate && co.m_StepFixed < step)
                {
                    Advance(co);
                }
            }
        }

        internal static void ResumeEndOfFrame()
        {
            if (s_All.Count == 0)
            {
                return;
            }
            List<Coroutine> waiting = new List<Coroutine>();
            foreach (Coroutine co in s_All)
            {
                if (co.m_Wait == WaitKind.EndOfFrame)
                {
                    waiting.Add(co);
                }
            }
            foreach (Coroutine co in waiting)
            {
                if (!co.m_Done && co.m_Wait == WaitKind.EndOfFrame)
                {
                    Advance(co);
                }
            }
        }
    }

    internal static class Invokes
    {
        sealed class Entry
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
            public float repeat;
            public bool cancelled;
        }

        static readonly List<Entry> s_Entries = new List<Entry>();

        internal static void Clear()
        {
            s_Entries.Clear();
        }

        internal static void Add(MonoBehaviour owner, string method, float time, float repeat)
        {
            Entry e = new Entry();
            e.owner = owner;
            e.method = method;
            e.due = Time.s_Time + Math.Max(0f, time);
            e.repeat = repeat;
            s_Entries.Add(e);
        }

        internal static void Cancel(MonoBehaviour owner, string method)
        {
            for (int i = s_Entries.Count - 1; i >= 0; i--)
            {
                Entry e = s_Entries[i];
                if (ReferenceEquals(e.owner, owner) && (method == null || e.method == method))
                {
                    e.cancelled = true;
                    s_Entries.RemoveAt(i);
                }
            }
        }

        internal static void Run()
        {
            if (s_Entries.Count == 0)
            {
                return;
            }
            foreach (Entry e in s_Entries.ToArray())
            {
                if (e.cancelled)
                {
                    continue;
                }
                if (e.owner.m_Destroyed)
                {
                    e.cancelled = true;
                    s_Entries.Remove(e);
                    continue;
                }
                if (Time.s_Time < e.due - 1e-6)
                {
                    continue;
                }
                if (e.repeat > 0f)
                {
                    e.due += e.repeat;
                }
                else
                {
                    e.cancelled = true;
                    s_Entries.Remove(e);
                }
                if (!Messages.Call(e.owner, e.method))
                {
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                }
            }
        }
    }
}
