// Stand-in for UnityEngine's GameObject (engine not available here).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal Scene m_Scene;
        internal int m_Order;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            Init(name, components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0);
            if (components != null)
            {
                foreach (Type t in components)
                {
                    if (t == typeof(Transform) || t == typeof(RectTransform))
                    {
                        continue;
                    }
                    AddComponent(t);
                }
            }
        }

        // Used by Instantiate: a bare object with the given transform kind, not yet registered callbacks.
        internal GameObject(string name, bool rect)
        {
            Init(name, rect);
        }

        void Init(string name, bool rect)
        {
            this.name = name;
            Transform t = rect ? new RectTransform() : new Transform();
            t.m_GameObject = this;
            m_Transform = t;
            m_Components.Add(t);
            m_Scene = Engine.SceneForNewObjects();
            Engine.RegisterGameObject(this);
            t.m_Awoken = true;
            Engine.RegisterComponent(t);
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return m_Tag; }
            // Any name is stored here, and null or empty becomes Untagged, while Unity throws for
            // a tag that is not defined in its tag manager.
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        /// <summary>
        /// A plain value here with no range check, whereas Unity rejects a layer outside 0 to 31
        /// with an error.
        /// </summary>
        public int layer { get; set; }

        public Scene scene
        {
            get { return m_Scene; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed)
                {
                    return false;
                }
                Transform t = m_Transform;
                while (t != null)
                {
                    if (!t.m_GameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                    t = t.m_Parent;
                }
                return true;
            }
        }

        public bool isStatic { get; set; }

        public bool CompareTag(string tag)
        {
            // A tag that was never defined just gives false here; Unity logs an error for it.
            return m_Tag == tag;
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            bool isActive = activeInHierarchy;
            if (wasActive != isActive)
            {
                Engine.OnHierarchyActiveChanged(this, isActive);
            }
        }

        internal void SetSceneRecursive(Scene s)
        {
            m_Scene = s;
            foreach (Transform child in m_Transform.m_Children)
            {
                child.m_GameObject.SetSceneRecursive(s);
            }
        }

        // ---------------------------------------------------------------- components

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent: " + componentType + " is not a component type that can be added.");
                return null;
            }
            if (componentType == typeof(Transform))
            {
                return m_Transform;
            }
            if (componentType == typeof(RectTransform))
            {
                return ReplaceWithRectTransform();
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            return Engine.AttachComponent(this, c);
        }

        RectTransform ReplaceWithRectTransform()
        {
            RectTransform existing = m_Transform as RectTransform;
            if (existing != null)
            {
                return existing;
            }
            RectTransform rt = new RectTransform();
            rt.CopyTransformFrom(m_Transform);
            rt.m_GameObject = this;
            rt.m_Awoken = true;
            int index = m_Components.IndexOf(m_Transform);
            m_Components[index] = rt;
            m_Transform.m_Destroyed = true;
            Engine.ReplaceRoot(m_Transform, rt);
            m_Transform = rt;
            Engine.MarkForCompact();
            Engine.RegisterComponent(rt);
            return rt;
        }

        static bool Matches(Component c, Type type)
        {
            return !c.m_Destroyed && type.IsInstanceOfType(c);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (Matches(c, type))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && c is T)
                {
                    list.Add((T)(object)c);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            Component c = GetComponentInChildren(typeof(T), includeInactive);
            return c == null ? default(T) : (T)(object)c;
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return null;
            }
            return FindInChildren(this, type, includeInactive);
        }

        static Component FindInChildren(GameObject go, Type type, bool includeInactive)
        {
            if (!includeInactive && !go.m_ActiveSelf)
            {
                return null;
            }
            Component own = go.GetComponent(type);
            if (own != null)
            {
                return own;
            }
            foreach (Transform child in go.m_Transform.m_Children)
            {
                Component c = FindInChildren(child.m_GameObject, type, includeInactive);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                CollectInChildren(this, list, includeInactive);
            }
            return list.ToArray();
        }

        static void CollectInChildren<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.m_ActiveSelf)
            {
                return;
            }
            foreach (Component c in go.m_Components)
            {
                if (!c.m_Destroyed && c is T)
                {
                    list.Add((T)(object)c);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children)
            {
                CollectInChildren(child.m_GameObject, list, includeInactive);
            }
        }

        // ---------------------------------------------------------------- messages

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (m_Destroyed)
            {
                return;
            }
            bool received = false;
            foreach (Component c in m_Components.ToArray())
            {
                if (c is MonoBehaviour && !c.m_Destroyed)
                {
                    received |= Messages.Send(c, methodName, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        // ---------------------------------------------------------------- find

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            if (name.IndexOf('/') >= 0)
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject go in Engine.LiveGameObjects())
                {
                    if (go.m_Transform.m_Parent == null && go.name == rootName && go.activeInHierarchy)
                    {
                        if (slash < 0)
                        {
                            return go;
                        }
                        Transform t = go.m_Transform.Find(path.Substring(slash + 1));
                        if (t != null && t.gameObject.activeInHierarchy)
                        {
                            return t.gameObject;
                        }
                    }
                }
                return null;
            }
            foreach (GameObject go in Engine.LiveGameObjects())
            {
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            // A tag that was never defined gives an empty array here, while Unity throws for it.
            foreach (GameObject go in Engine.LiveGameObjects())
            {
                if (go.m_Tag == tag && go.activeInHierarchy)
                {
                    list.Add(go);
                }
            }
            return list.ToArray();
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed)
            {
                return;
            }
            Engine.DestroyGameObjectNow(this);
        }
    }
}
