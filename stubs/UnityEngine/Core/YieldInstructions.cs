// Stand-in for UnityEngine's Coroutine and yield instructions (engine not available here).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal bool m_Done;
        internal Coroutines.WaitKind m_Wait;
        internal double m_WaitUntil;
        internal object m_WaitTarget;
        internal int m_StepFrame;
        internal long m_StepFixed;
        internal List<Coroutine> m_Waiters;

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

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

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double m_WaitUntil = -1;

        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0)
                {
                    m_WaitUntil = Time.s_Realtime + waitTime;
                }
                // The wait ends once real time comes within 1e-9 seconds of the end time, where
                // Unity compares against the end time exactly.
                bool wait = Time.s_Realtime < m_WaitUntil - 1e-9;
                if (!wait)
                {
                    m_WaitUntil = -1;
                }
                return wait;
            }
        }

        public override void Reset()
        {
            m_WaitUntil = -1;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal bool m_AllowSceneActivation = true;

        public bool isDone
        {
            get { return m_IsDone; }
        }

        public bool allowSceneActivation
        {
            get { return m_AllowSceneActivation; }
            set { m_AllowSceneActivation = value; }
        }

        /// <summary>
        /// Handlers added after Complete has run are never called here. Unity calls a handler added
        /// after completion straight away.
        /// </summary>
        public event System.Action<AsyncOperation> completed;

        internal void Complete()
        {
            m_IsDone = true;
            System.Action<AsyncOperation> handler = completed;
            if (handler != null)
            {
                try
                {
                    handler(this);
                }
                catch (System.Exception e)
                {
                    Engine.ReportException(e);
                }
            }
        }
    }
}
