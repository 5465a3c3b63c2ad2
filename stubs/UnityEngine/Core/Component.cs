// Stand-in for UnityEngine's Component and Behaviour (engine not available here).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only the lookups shown are offered here; Unity's Component also has GetComponentInParent,
    /// TryGetComponent and SendMessage.
    /// </summary>
    public class Component : Object
    {
        internal GameObject m_GameObject;

        // Lifecycle bookkeeping (engine side, never copied by Instantiate).
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_StartQueued;
        internal bool m_Enabled = true;       // the enabled flag (Behaviour.enabled); always true for plain Components
        internal bool m_EnabledCalled;        // OnEnable has run and OnDisable has not since
        internal bool m_PendingBuild;         // created between BeginBuild and EndBuild, not yet processed
        internal int m_Order;                 // creation order

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            get { return m_GameObject != null ? m_GameObject.transform : null; }
        }

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        internal override string GetNameInternal()
        {
            return m_GameObject != null ? m_GameObject.name : base.GetNameInternal();
        }

        internal override void SetNameInternal(string value)
        {
            if (m_GameObject != null)
            {
                m_GameObject.name = value;
            }
            else
            {
                base.SetNameInternal(value);
            }
        }

        public bool CompareTag(string tag)
        {
            return m_GameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return m_GameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return m_GameObject.GetComponentInChildren<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return m_GameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return m_GameObject.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return m_GameObject.GetComponentsInChildren<T>(includeInactive);
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed)
            {
                return;
            }
            if (m_GameObject != null && !m_GameObject.m_Destroyed)
            {
                Engine.DestroyComponentNow(this);
            }
            else
            {
                m_Destroyed = true;
            }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                Engine.OnEnabledFlagChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && !m_Destroyed && m_GameObject != null && m_GameObject.activeInHierarchy; }
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }
}
