// Stand-in for UnityEngine.EventSystems' EventSystem, with the keyboard input module folded in (engine not available here).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Keeps the selected UI object. While it is the current one, enabled and sending navigation events,
    /// its Update moves the selection along the selected Selectable's links on an arrow key down and
    /// sends Submit (Return, KeypadEnter or Space) to the selected object.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        // Enabled event systems, in the order they were enabled; the last live one is current.
        private static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        /// <summary>
        /// In Unity, this work is split between the EventSystem and an input module. That module
        /// reads the Submit, Horizontal and Vertical input axes, repeats a move while its key is
        /// held, routes each move through the selected Selectable's OnMove and also sends pointer
        /// events. Here only fixed keys act, each only on key-down, and no pointer, move or cancel
        /// events are sent.
        /// </summary>
        private GameObject m_CurrentSelected;
        private bool m_Selecting;

        static EventSystem()
        {
            Engine.WorldReset += () => s_Systems.Clear();
        }

        /// <summary>
        /// Unity's current returns the first system in its list and has a setter that moves a
        /// system to the front. Here the last live system is returned and there is no setter.
        /// </summary>
        public static EventSystem current
        {
            get
            {
                for (int i = s_Systems.Count - 1; i >= 0; i--)
                {
                    if (s_Systems[i] != null)
                    {
                        return s_Systems[i];
                    }
                }
                return null;
            }
        }

        public GameObject firstSelectedGameObject { get; set; }

        public bool sendNavigationEvents { get; set; } = true;

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        // True while a selection change is sending its OnDeselect/OnSelect.
        internal bool alreadySelecting
        {
            get { return m_Selecting; }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_Selecting)
            {
                Debug.LogError("Attempting to select " + (selected == null ? "null" : selected.name) + " while already selecting an object.");
                return;
            }
            if (pointer == null)
            {
                pointer = new BaseEventData(this);
            }
            if (ReferenceEquals(selected, m_CurrentSelected) && selected != null)
            {
                return;
            }

            m_Selecting = true;
            try
            {
                GameObject old = m_CurrentSelected;
                foreach (IDeselectHandler handler in Handlers<IDeselectHandler>(old))
                {
                    handler.OnDeselect(pointer);
                }
                m_CurrentSelected = selected;
                foreach (ISelectHandler handler in Handlers<ISelectHandler>(selected))
                {
                    handler.OnSelect(pointer);
                }
            }
            finally
            {
                m_Selecting = false;
            }
        }

        protected virtual void OnEnable()
        {
            s_Systems.Remove(this);
            s_Systems.Add(this);
        }

        protected virtual void OnDisable()
        {
            s_Systems.Remove(this);
            // Turning the event system off drops the selection, as its input module does.
            if (m_CurrentSelected != null && !m_Selecting)
            {
                SetSelectedGameObject(null);
            }
            m_CurrentSelected = null;
        }

        protected virtual void OnDestroy()
        {
            s_Systems.Remove(this);
        }

        protected virtual void Start()
        {
            if (firstSelectedGameObject != null && m_CurrentSelected == null)
            {
                SetSelectedGameObject(firstSelectedGameObject);
            }
        }

        protected virtual void Update()
        {
            if (current != this || !isActiveAndEnabled || !sendNavigationEvents)
            {
                return;
            }

            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Space))
            {
                BaseEventData data = new BaseEventData(this);
                foreach (ISubmitHandler handler in Handlers<ISubmitHandler>(m_CurrentSelected))
                {
                    handler.OnSubmit(data);
                }
            }

            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                Navigate(MoveDirection.Up);
            }
            else if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                Navigate(MoveDirection.Down);
            }
            else if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                Navigate(MoveDirection.Left);
            }
            else if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                Navigate(MoveDirection.Right);
            }
        }

        private void Navigate(MoveDirection direction)
        {
            if (m_CurrentSelected == null)
            {
                return;
            }
            Selectable from = m_CurrentSelected.GetComponent<Selectable>();
            if (from == null || !from.IsActive())
            {
                return;
            }

            // Follow the links in that direction past targets that cannot take the selection.
            HashSet<Selectable> visited = new HashSet<Selectable>();
            visited.Add(from);
            Selectable next = Step(from, direction);
            while (next != null && visited.Add(next))
            {
                if (next.IsActive() && next.IsInteractable())
                {
                    SetSelectedGameObject(next.gameObject);
                    return;
                }
                next = Step(next, direction);
            }
        }

        private static Selectable Step(Selectable from, MoveDirection direction)
        {
            Selectable next;
            switch (direction)
            {
                case MoveDirection.Up: next = from.FindSelectableOnUp(); break;
                case MoveDirection.Down: next = from.FindSelectableOnDown(); break;
                case MoveDirection.Left: next = from.FindSelectableOnLeft(); break;
                default: next = from.FindSelectableOnRight(); break;
            }
            // A destroyed link counts as no link.
            return next == null ? null : next;
        }

        // The object's components that take this event: any that implement it, Behaviours only while active and enabled.
        private static List<T> Handlers<T>(GameObject target) where T : class, IEventSystemHandler
        {
            List<T> result = new List<T>();
            if (target == null)
            {
                return result;
            }
            foreach (Component component in target.GetComponents<Component>())
            {
                T handler = component as T;
                if (handler == null || component == null)
                {
                    continue;
                }
                Behaviour behaviour = component as Behaviour;
                if (behaviour != null && !behaviour.isActiveAndEnabled)
                {
                    continue;
                }
                result.Add(handler);
            }
            return result;
        }

        private enum MoveDirection
        {
            Left,
            Up,
            Right,
            Down
        }
    }
}
