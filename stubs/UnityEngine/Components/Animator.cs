// Stand-in for UnityEngine's Animator (engine not available here): parameters and a current state, no controller.
using System.Collections.Generic;

namespace UnityEngine
{
    // No animation asset drives this animator. It keeps its parameters (bool, trigger),
    // its speed and a current state. Whoever plays the controller's part (host, tests) calls
    // Play(stateName) to change the state, reads and consumes the triggers the game sets, and
    // may describe states (tag, length, loop) with DefineState.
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

        private struct StateDefinition
        {
            public string tag;
            public float length;
            public bool loop;
        }

        private float m_Speed = 1f;

        // Per-instance state, rebuilt when this component turns out to be a copy (Instantiate).
        private int m_StateOwner;
        private Dictionary<string, Parameter> m_Parameters;
        private Dictionary<string, StateDefinition> m_States;
        private List<string> m_TriggerHistory;
        private string m_StateName = "";
        private float m_StateTime;

        public float speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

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
            // First use, or a copy made by Instantiate: parameters start afresh as on a new
            // instance; the state descriptions (the controller's part) and state name carry over.
            Dictionary<string, StateDefinition> states = m_States != null
                ? new Dictionary<string, StateDefinition>(m_States)
                : new Dictionary<string, StateDefinition>();
            m_StateOwner = GetInstanceID();
            m_Parameters = new Dictionary<string, Parameter>();
            m_States = states;
            m_TriggerHistory = new List<string>();
            m_StateName = m_StateName ?? "";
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

        // A trigger stays set until ResetTrigger, or until the controller's part consumes it.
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

        // Not Unity API: is the trigger set now?
        public bool IsTriggerSet(string name)
        {
            EnsureOwnState();
            Parameter p;
            return m_Parameters.TryGetValue(name, out p) && p.kind == ParameterKind.Trigger && p.value != 0f;
        }

        // Not Unity API: what a transition does with a trigger: answers whether it was set and clears it.
        public bool ConsumeTrigger(string name)
        {
            bool set = IsTriggerSet(name);
            if (set)
            {
                ResetTrigger(name);
            }
            return set;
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
            m_StateName = StripLayer(stateName ?? "");
            float start = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            m_StateTime = start * StateLength(m_StateName);
        }

        // Not Unity API: describes a state as a controller would (tag, clip length, looping).
        public void DefineState(string stateName, string tag = "", float length = 1f, bool loop = true)
        {
            EnsureOwnState();
            StateDefinition d;
            d.tag = tag ?? "";
            d.length = length > 0f ? length : 1f;
            d.loop = loop;
            m_States[StripLayer(stateName ?? "")] = d;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            EnsureOwnState();
            StateDefinition d = Definition(m_StateName);
            return new AnimatorStateInfo(m_StateName, d.tag, d.length, m_StateTime / d.length, m_Speed, d.loop);
        }

        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        private StateDefinition Definition(string stateName)
        {
            StateDefinition d;
            if (m_States.TryGetValue(stateName, out d))
            {
                return d;
            }
            d.tag = "";
            d.length = 1f;
            d.loop = true;
            return d;
        }

        private float StateLength(string stateName)
        {
            return Definition(stateName).length;
        }

        private static string StripLayer(string stateName)
        {
            const string baseLayer = "Base Layer.";
            return stateName.StartsWith(baseLayer) ? stateName.Substring(baseLayer.Length) : stateName;
        }

        // The current state's clock runs while the animator is enabled, at speed.
        private void Update()
        {
            EnsureOwnState();
            m_StateTime += Time.deltaTime * m_Speed;
        }
    }
}
