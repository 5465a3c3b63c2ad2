// Stand-in for UnityEngine.UI's Selectable (engine not available here).
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// A UI control the EventSystem can select. Navigation follows the links set in <see cref="navigation"/>
    /// (no layout search: in Automatic mode an unset link means no move).
    /// </summary>
    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        private Navigation m_Navigation = Navigation.defaultNavigation;
        private bool m_Interactable = true;

        public Navigation navigation
        {
            get { return m_Navigation; }
            set { m_Navigation = value; }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        /// <summary>Its own interactable flag, and no enclosing CanvasGroup turning interaction off.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
            {
                return false;
            }
            Transform t = transform;
            while (t != null)
            {
                bool stop = false;
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group == null || !group.enabled)
                    {
                        continue;
                    }
                    if (!group.interactable)
                    {
                        return false;
                    }
                    if (group.ignoreParentGroups)
                    {
                        stop = true;
                    }
                }
                if (stop)
                {
                    break;
                }
                t = t.parent;
            }
            return true;
        }

        /// <summary>
        /// Vertical mode gives the stored link here too, while Unity uses the links only in
        /// Explicit mode and otherwise searches the layout.
        /// </summary>
        public virtual Selectable FindSelectableOnUp()
        {
            return Vertical() ? m_Navigation.selectOnUp : null;
        }

        public virtual Selectable FindSelectableOnDown()
        {
            return Vertical() ? m_Navigation.selectOnDown : null;
        }

        public virtual Selectable FindSelectableOnLeft()
        {
            return Horizontal() ? m_Navigation.selectOnLeft : null;
        }

        public virtual Selectable FindSelectableOnRight()
        {
            return Horizontal() ? m_Navigation.selectOnRight : null;
        }

        public virtual void Select()
        {
            EventSystem system = EventSystem.current;
            if (system == null || system.alreadySelecting)
            {
                return;
            }
            system.SetSelectedGameObject(gameObject);
        }

        /// <summary>
        /// Empty in this stub, while Unity's Selectable re-evaluates its selection state and plays
        /// its transition on select and deselect.
        /// </summary>
        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
        }

        private bool Vertical()
        {
            Navigation.Mode mode = m_Navigation.mode;
            return mode == Navigation.Mode.Vertical || mode == Navigation.Mode.Automatic || mode == Navigation.Mode.Explicit;
        }

        private bool Horizontal()
        {
            Navigation.Mode mode = m_Navigation.mode;
            return mode == Navigation.Mode.Horizontal || mode == Navigation.Mode.Automatic || mode == Navigation.Mode.Explicit;
        }
    }
}
