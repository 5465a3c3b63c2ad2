// Stand-in for UnityEngine's Animator (engine not available here): parameters, and the controller it plays each frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Plays its controller (RuntimeAnimatorController) once a frame after Update, while enabled and active: the
    // default state first, then transitions on triggers (consumed), bools, from any state, or at a clip's end (else to its
    // next state); each state's own behaviour instances (enter, update, exit); animation events as clip time (scaled time x speed) passes
    // them. Without a controller it keeps its parameters and the state that Play names.
    public class Animator : Behaviour
    {
        private enum ParameterKind
        {
            Bool,
            Trigger
        }

        private struct Parameter
        {
            public ParameterKind kind;
            public float value;
        }

        private float m_Speed = 1f;
        private RuntimeAnimatorController m_Controller;

        // Per-instance state, rebuilt when this component turns out to be a copy (Instantiate).
        private int m_StateOwner;
        private Dictionary<string, Parameter> m_Parameters;
        private Dictionary<AnimatorState, StateMachineBehaviour[]> m_Behaviours;
        private List<string> m_TriggerHistory;
        private string m_StateName = "";
        private AnimatorState m_State;
        private bool m_Playing;
        private float m_StateTime;

        public float speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; m_Playing = false; m_State = null; }
        }

        // Not Unity API: raised with a state's name once it has been entered (after its behaviours' OnStateEnter).
        public event Action<string> stateEntered;

        // Not Unity API: every trigger name passed to SetTrigger, oldest first (capped at 256).
        public IList<string> triggerHistory
        {
            get { EnsureOwnState(); return m_TriggerHistory.AsReadOnly(); }
        }

        private void EnsureOwnState()
        {
            if (m_StateOwner == GetInstanceID())
            {
                return;
            }
            // First use, or a copy made by Instantiate: parameters and behaviours start afresh as on a new instance.
            m_StateOwner = GetInstanceID();
            m_Parameters = new Dictionary<string, Parameter>();
            m_Behaviours = new Dictionary<AnimatorState, StateMachineBehaviour[]>();
            m_TriggerHistory = new List<string>();
            m_StateName = m_StateName ?? "";
            m_State = null;
            m_Playing = false;
            m_StateTime = 0f;
        }

        // ------------------------------------------------------------ parameters

        public void SetBool(string name, bool value)
        {
            Set(name, ParameterKind.Bool, value ? 1f : 0f);
        }

        public bool GetBool(string name)
        {
            return Get(name) != 0f;
        }

        // A trigger stays set until ResetTrigger, or until a transition consumes it.
        public void SetTrigger(string name)
        {
            Set(name, ParameterKind.Trigger, 1f);
            m_TriggerHistory.Add(name);
            if (m_TriggerHistory.Count > 256)
            {
                m_TriggerHistory.RemoveAt(0);
            }
        }

        public void ResetTrigger(string name)
        {
            Set(name, ParameterKind.Trigger, 0f);
        }

        private void Set(string name, ParameterKind kind, float value)
        {
            EnsureOwnState();
            if (name == null)
            {
                return;
            }
            Parameter p;
            p.kind = kind;
            p.value = value;
            m_Parameters[name] = p;
        }

        private float Get(string name)
        {
            EnsureOwnState();
            Parameter p;
            if (name != null && m_Parameters.TryGetValue(name, out p))
            {
                return p.value;
            }
            return 0f;
        }

        // ------------------------------------------------------------ states

        public void Play(string stateName)
        {
            Play(stateName, -1, 0f);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            EnsureOwnState();
            stateName = StripLayer(stateName ?? "");
            float start = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            AnimatorState state = m_Controller != null ? m_Controller.Find(stateName) : null;
            if (state != null)
            {
                m_Playing = true;
                Enter(state, start * state.length);
                return;
            }
            m_State = null;
            m_StateName = stateName;
            m_StateTime = start;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            EnsureOwnState();
            if (m_State == null)
            {
                return new AnimatorStateInfo(m_StateName, "", 1f, m_StateTime, m_Speed, true);
            }
            return new AnimatorStateInfo(m_State.name, m_State.tag, m_State.length, m_StateTime / m_State.length, m_Speed, m_State.loop);
        }

        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        private static string StripLayer(string stateName)
        {
            const string baseLayer = "Base Layer.";
            return stateName.StartsWith(baseLayer) ? stateName.Substring(baseLayer.Length) : stateName;
        }

        // ------------------------------------------------------------ the controller

        // Switching the object off drops the state (no exit callbacks): it starts again from the default state.
        // Switching only this component off freezes it where it is.
        private void OnDisable()
        {
            if (!gameObject.activeInHierarchy)
            {
                m_Playing = false;
            }
        }

        // The engine calls this once a frame, after Update.
        private void Evaluate()
        {
            EnsureOwnState();
            float before = m_StateTime;
            m_StateTime += Time.deltaTime * m_Speed;
            if (m_Controller == null)
            {
                return;
            }
            if (!m_Playing)
            {
                m_Playing = true;
                Enter(m_Controller.Find(m_Controller.defaultState), 0f);
                return;
            }
            if (m_State == null)
            {
                return;
            }
            AnimatorState state = m_State;
            FireEvents(before, m_StateTime);
            if (state != m_State)
            {
                return;
            }
            foreach (StateMachineBehaviour b in BehavioursOf(state))
            {
                b.OnStateUpdate(this, GetCurrentAnimatorStateInfo(0), 0);
            }
            if (state != m_State)
            {
                return;
            }
            AnimatorTransition taken = null;
            foreach (AnimatorTransition t in m_Controller.anyStateTransitions)
            {
                if (t.destination != state.name && Holds(t))
                {
                    taken = t;
                    break;
                }
            }
            if (taken == null)
            {
                taken = state.transitions.Find(Holds);
            }
            if (taken == null && state.next != null && m_StateTime >= state.length)
            {
                Enter(m_Controller.Find(state.next), 0f);
            }
            else if (taken != null)
            {
                foreach (KeyValuePair<string, bool> c in taken.conditions)
                {
                    Parameter p;
                    if (m_Parameters.TryGetValue(c.Key, out p) && p.kind == ParameterKind.Trigger)
                    {
                        ResetTrigger(c.Key);
                    }
                }
                Enter(m_Controller.Find(taken.destination), 0f);
            }
        }

        private bool Holds(AnimatorTransition t)
        {
            if (t.hasExitTime && m_StateTime < m_State.length)
            {
                return false;
            }
            foreach (KeyValuePair<string, bool> c in t.conditions)
            {
                if (GetBool(c.Key) != c.Value)
                {
                    return false;
                }
            }
            return true;
        }

        private void Enter(AnimatorState state, float time)
        {
            if (state == null)
            {
                throw new InvalidOperationException("The controller of " + name + " has no such state");
            }
            AnimatorState old = m_State;
            if (old != null)
            {
                AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
                foreach (StateMachineBehaviour b in BehavioursOf(old))
                {
                    b.OnStateExit(this, info, 0);
                }
            }
            m_State = state;
            m_StateName = state.name;
            m_StateTime = time;
            foreach (StateMachineBehaviour b in BehavioursOf(state))
            {
                b.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
            }
            if (stateEntered != null)
            {
                stateEntered(state.name);
            }
            if (m_State == state)
            {
                FireEvents(time - 1e-6f, time);
            }
        }

        private StateMachineBehaviour[] BehavioursOf(AnimatorState state)
        {
            StateMachineBehaviour[] behaviours;
            if (!m_Behaviours.TryGetValue(state, out behaviours))
            {
                behaviours = state.behaviours.ConvertAll(t => (StateMachineBehaviour)ScriptableObject.CreateInstance(t)).ToArray();
                m_Behaviours[state] = behaviours;
            }
            return behaviours;
        }

        // The events whose clip time lies in (from, to]; a looping clip passes them again on each round.
        private void FireEvents(float from, float to)
        {
            AnimatorState state = m_State;
            float length = state.length;
            int firstRound = state.loop ? (int)Math.Floor(from / length) : 0;
            int lastRound = state.loop ? (int)Math.Floor(to / length) : 0;
            for (int round = firstRound; round <= lastRound; round++)
            {
                foreach (AnimationEvent e in state.events)
                {
                    float at = round * length + e.time;
                    if (at > from && at <= to && (state.loop || e.time <= length))
                    {
                        Fire(e);
                        if (m_State != state)
                        {
                            return;
                        }
                    }
                }
            }
        }

        // As the engine does: the named method on every script of this object, with the event's parameter if it takes one.
        private void Fire(AnimationEvent e)
        {
            bool received = false;
            foreach (MonoBehaviour script in GetComponents<MonoBehaviour>())
            {
                received |= Messages.Send(script, e.functionName, e.parameter);
            }
            if (!received)
            {
                Engine.ReportException(new MissingMethodException("AnimationEvent '" + e.functionName + "' on " + name + " has no receiver"));
            }
        }
    }
}
