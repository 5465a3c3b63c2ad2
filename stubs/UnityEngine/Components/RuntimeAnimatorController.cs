// Stand-in for UnityEngine's animator controller asset (RuntimeAnimatorController, engine not available here): states
// with their clip (length, loop), tag, behaviours and animation events, and the transitions between them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Not Unity's authoring API: the host builds each controller in code, as the asset would hold it.
    // A controller starts with its default state, "Idle" (looping, one second).
    public class RuntimeAnimatorController : Object
    {
        internal readonly Dictionary<string, AnimatorState> states = new Dictionary<string, AnimatorState>();
        internal readonly List<AnimatorTransition> anyStateTransitions = new List<AnimatorTransition>();

        public string defaultState = "Idle";

        public RuntimeAnimatorController()
        {
            State("Idle", 1f, true);
        }

        // The state of that name, added with these settings if it is new.
        public AnimatorState State(string name, float length = 1f, bool loop = false, string tag = "")
        {
            AnimatorState state;
            if (!states.TryGetValue(name, out state))
            {
                state = new AnimatorState(name) { length = length > 0f ? length : 0.0001f, loop = loop, tag = tag ?? "" };
                states[name] = state;
            }
            return state;
        }

        // A transition from any state (never into the state already playing).
        public AnimatorTransition AnyState(string destination)
        {
            var transition = new AnimatorTransition(destination);
            anyStateTransitions.Add(transition);
            return transition;
        }

        internal AnimatorState Find(string name)
        {
            AnimatorState state;
            return name != null && states.TryGetValue(name, out state) ? state : null;
        }
    }

    public class AnimatorState
    {
        internal readonly List<Type> behaviours = new List<Type>();
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
        internal readonly List<AnimatorTransition> transitions = new List<AnimatorTransition>();

        public readonly string name;
        public string tag = "";
        public float length = 1f;
        public bool loop;
        // Where the state goes at its clip's end when none of its transitions is taken (null: it stays).
        public string next;

        internal AnimatorState(string name)
        {
            this.name = name;
        }

        // A StateMachineBehaviour of that type; each animator gets its own instance for this state.
        public AnimatorState Behaviour<T>() where T : StateMachineBehaviour
        {
            behaviours.Add(typeof(T));
            return this;
        }

        // An animation event at that clip time: calls the method on the animator's object, with the parameter if any.
        public AnimatorState Event(float time, string functionName, object parameter = null)
        {
            int at = events.FindIndex(e => e.time > time);
            events.Insert(at < 0 ? events.Count : at, new AnimationEvent { time = time, functionName = functionName, parameter = parameter });
            return this;
        }

        // A transition to another state; checked in the order they were added.
        public AnimatorTransition To(string destination)
        {
            var transition = new AnimatorTransition(destination);
            transitions.Add(transition);
            return transition;
        }

        public AnimatorState Then(string destination)
        {
            next = destination;
            return this;
        }
    }

    public class AnimatorTransition
    {
        internal readonly List<KeyValuePair<string, bool>> conditions = new List<KeyValuePair<string, bool>>();

        public readonly string destination;
        public bool hasExitTime;

        internal AnimatorTransition(string destination)
        {
            this.destination = destination;
        }

        // A condition: the trigger is set (consumed when the transition is taken), or the bool has that value.
        public AnimatorTransition When(string parameter, bool value = true)
        {
            conditions.Add(new KeyValuePair<string, bool>(parameter, value));
            return this;
        }

        // Only once the clip has played to its end.
        public AnimatorTransition AtEnd()
        {
            hasExitTime = true;
            return this;
        }
    }

    // The method is called with the parameter when it takes one of that type, else without one.
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        internal object parameter;
    }
}
