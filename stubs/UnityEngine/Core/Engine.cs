// Stand-in for the Unity player loop (engine not available here): the host's and tests' entry point, not Unity API.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        // ---------------------------------------------------------------- public (host/tests)

        /// <summary>Raised by Reset so stand-ins with static state clear it.</summary>
        public static event Action WorldReset;

        /// <summary>Exceptions thrown by game callbacks (logged and swallowed, as Unity does). Reset clears it.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; set; }

        // ---------------------------------------------------------------- world registries

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Transform> s_Roots = new List<Transform>();
        static readonly List<Component> s_Components = new List<Component>();
        static readonly List<Component> s_UpdateList = new List<Component>();
        static readonly List<Component> s_FixedUpdateList = new List<Component>();
        static readonly List<Component> s_LateUpdateList = new List<Component>();
        static readonly List<Component> s_AnimatorList = new List<Component>();
        static readonly List<Component> s_StartQueue = new List<Component>();
        static readonly List<Component> s_BuildQueue = new List<Component>();
        static readonly List<Object> s_PendingDestroy = new List<Object>();
        static readonly List<KeyValuePair<Object, double>> s_TimedDestroy = new List<KeyValuePair<Object, double>>();
        static int s_BuildDepth;
        static int s_Order;
        static bool s_NeedsCompact;
        internal static long s_FixedStepCount;
        static readonly Dictionary<Type, bool[]> s_LoopMethods = new Dictionary<Type, bool[]>();
        // Live components by concrete type (creation order), and the concrete types found for a queried type.
        static readonly Dictionary<Type, List<Component>> s_ByType = new Dictionary<Type, List<Component>>();
        static readonly Dictionary<Type, Type[]> s_QueryTypes = new Dictionary<Type, Type[]>();

        // ---------------------------------------------------------------- the loop

        /// <summary>Runs one frame of 1/60 s.</summary>
        public static void Step()
        {
            // Each frame advances by the fixed Time.FrameStep whatever the wall-clock time, unlike
            // Unity, where the frame delta follows real elapsed time.
            float dt = Time.FrameStep;
            Time.s_FrameCount++;
            Time.s_UnscaledDeltaTime = dt;
            Time.s_DeltaTime = dt * Time.s_TimeScale;
            Time.s_Time += Time.s_DeltaTime;
            Time.s_UnscaledTime += dt;
            // The realtime value is only simulated here, advancing by exactly one FrameStep per
            // Step, while Unity's realtime counter reads the actual clock.
            Time.s_Realtime += dt;

            Input.BeginFrame();
            RunPendingStarts();

            // Fixed steps: as many as fit in the scaled time that has passed.
            float fdt = Time.s_FixedDeltaTime;
            int guard = 0;
            while (Time.s_FixedTime + fdt <= Time.s_Time + 1e-7 && guard < 20)
            {
                guard++;
                Time.s_FixedTime += fdt;
                Time.s_FixedUnscaledDeltaTime = Time.s_TimeScale > 0f ? fdt / Time.s_TimeScale : fdt;
                Time.s_FixedUnscaledTime += Time.s_FixedUnscaledDeltaTime;
                s_FixedStepCount++;
                Time.s_InFixedStep = true;
                try
                {
                    RunLoop(s_FixedUpdateList, "FixedUpdate");
                    Simulate(fdt);
                }
                finally
                {
                    Time.s_InFixedStep = false;
                }
                Coroutines.ResumeAfterFixedStep();
                RunPendingStarts();
            }
            // No more than 20 fixed steps run in one frame, and any backlog beyond that is dropped
            // by moving fixed time up to the current time; Unity instead bounds catch-up through
            // Time.maximumDeltaTime.
            if (guard >= 20)
            {
                Time.s_FixedTime = Time.s_Time;
            }

            RunPendingStarts();
            RunLoop(s_UpdateList, "Update");
            Coroutines.ResumeAfterUpdate();
            Invokes.Run();
            RunLoop(s_AnimatorList, "Evaluate");
            RunLoop(s_LateUpdateList, "LateUpdate");
            Coroutines.ResumeEndOfFrame();
            SceneManager.ProcessPending();
            ProcessDestroys();
            Input.EndFrame();
            Compact();
        }

        /// <summary>Steps frames until that many seconds of unscaled time have passed (stops early if the game quits).</summary>
        public static void Run(float seconds)
        {
            double elapsed = 0;
            while (elapsed + 1e-6 < seconds && !QuitRequested)
            {
                Step();
                elapsed += Time.FrameStep;
            }
        }

        /// <summary>Empties the world and resets time, input and scenes; raises WorldReset; clears Errors.</summary>
        public static void Reset()
        {
            s_BuildDepth = 0;
            s_BuildQueue.Clear();
            foreach (Component c in s_Components)
            {
                c.m_PendingBuild = false;
            }
            foreach (Transform root in s_Roots.ToArray())
            {
                if (!root.m_Destroyed && !root.m_GameObject.m_Destroyed)
                {
                    DestroyGameObjectNow(root.m_GameObject);
                }
            }
            foreach (GameObject go in s_Objects)
            {
                go.m_Destroyed = true;
            }
            foreach (Component c in s_Components)
            {
                c.m_Destroyed = true;
            }
            s_Objects.Clear();
            s_Roots.Clear();
            s_Components.Clear();
            foreach (List<Component> list in s_ByType.Values)
            {
                list.Clear();
            }
            s_UpdateList.Clear();
            s_FixedUpdateList.Clear();
            s_LateUpdateList.Clear();
            s_AnimatorList.Clear();
            s_StartQueue.Clear();
            s_PendingDestroy.Clear();
            s_TimedDestroy.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            Time.ResetState();
            Random.ResetState();
            s_FixedStepCount = 0;
            Input.ResetState();
            Screen.ResetState();
            QualitySettings.vSyncCount = 1;
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            Application.targetFrameRate = -1;
            SceneManager.ResetState();
            QuitRequested = false;
            Action handler = WorldReset;
            if (handler != null)
            {
                foreach (Action a in handler.GetInvocationList())
                {
                    try
                    {
                        a();
                    }
                    catch (Exception e)
                    {
                        ReportException(e);
                    }
                }
            }
            Errors.Clear();
        }

        /// <summary>Until the matching EndBuild, added components do not Awake.</summary>
        public static void BeginBuild()
        {
            s_BuildDepth++;
        }

        /// <summary>Runs Awake then OnEnable for each component built since BeginBuild, in creation order.</summary>
        public static void EndBuild()
        {
            if (s_BuildDepth <= 0)
            {
                s_BuildDepth = 0;
                return;
            }
            s_BuildDepth--;
            if (s_BuildDepth > 0)
            {
                return;
            }
            Component[] built = s_BuildQueue.ToArray();
            s_BuildQueue.Clear();
            foreach (Component c in built)
            {
                if (!c.m_PendingBuild)
                {
                    continue;
                }
                c.m_PendingBuild = false;
                if (c.m_Destroyed || c.m_GameObject == null || !c.m_GameObject.activeInHierarchy)
                {
                    continue;
                }
                if (!c.m_Awoken)
                {
                    CallAwake(c);
                }
                if (!c.m_Destroyed && c.m_GameObject.activeInHierarchy)
                {
                    CallEnable(c);
                }
            }
        }

        // ---------------------------------------------------------------- errors

        internal static void ReportException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            // Unity only logs a callback's exception, but this engine also keeps it in Errors,
            // holding the newest 500 and dropping the oldest first.
            Errors.Add(e);
            if (Errors.Count > 500)
            {
                Errors.RemoveAt(0);
            }
            Debug.LogException(e);
        }

        // ---------------------------------------------------------------- registration

        internal static Scene SceneForNewObjects()
        {
            return SceneManager.SceneForNewObjects();
        }

        internal static void RegisterGameObject(GameObject go)
        {
            go.m_Order = ++s_Order;
            s_Objects.Add(go);
            s_Roots.Add(go.m_Transform);
        }

        internal static void RegisterComponent(Component c)
        {
            c.m_Order = ++s_Order;
            s_Components.Add(c);
            List<Component> same;
            if (!s_ByType.TryGetValue(c.GetType(), out same))
            {
                same = new List<Component>();
                s_ByType[c.GetType()] = same;
                s_QueryTypes.Clear();
            }
            same.Add(c);
            bool[] loops = LoopMethods(c.GetType());
            if (loops[0])
            {
                s_UpdateList.Add(c);
            }
            if (loops[1])
            {
                s_FixedUpdateList.Add(c);
            }
            if (loops[2])
            {
                s_LateUpdateList.Add(c);
            }
            if (c is Animator)
            {
                s_AnimatorList.Add(c);
            }
        }

        static bool[] LoopMethods(Type t)
        {
            bool[] r;
            if (!s_LoopMethods.TryGetValue(t, out r))
            {
                r = new bool[] { Messages.Has(t, "Update"), Messages.Has(t, "FixedUpdate"), Messages.Has(t, "LateUpdate") };
                s_LoopMethods[t] = r;
            }
            return r;
        }

        internal static void OnRootChanged(Transform t)
        {
            if (t.m_Parent == null)
            {
                if (!s_Roots.Contains(t))
                {
                    s_Roots.Add(t);
                }
            }
            else
            {
                s_Roots.Remove(t);
            }
        }

        internal static IEnumerable<GameObject> LiveGameObjects()
        {
            for (int i = 0; i < s_Objects.Count; i++)
            {
                GameObject go = s_Objects[i];
                if (!go.m_Destroyed)
                {
                    yield return go;
                }
            }
        }

        internal static List<GameObject> RootsOfScene(Scene scene)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (Transform r in s_Roots)
            {
                if (!r.m_Destroyed && !r.m_GameObject.m_Destroyed && r.m_GameObject.m_Scene == scene)
                {
                    list.Add(r.m_GameObject);
                }
            }
            return list;
        }

        internal static IEnumerable<Object> EnumerateFindable(Type type)
        {
            if (type == typeof(GameObject))
            {
                foreach (GameObject go in LiveGameObjects())
                {
                    if (go.activeInHierarchy)
                    {
                        yield return go;
                    }
                }
                yield break;
            }
            Type[] types;
            if (!s_QueryTypes.TryGetValue(type, out types))
            {
                List<Type> found = new List<Type>();
                foreach (Type t in s_ByType.Keys)
                {
                    if (type.IsAssignableFrom(t))
                    {
                        found.Add(t);
                    }
                }
                types = found.ToArray();
                s_QueryTypes[type] = types;
            }
            if (types.Length == 1)
            {
                List<Component> list = s_ByType[types[0]];
                for (int i = 0; i < list.Count; i++)
                {
                    Component c = list[i];
                    if (!c.m_Destroyed && c.m_GameObject != null && c.m_GameObject.activeInHierarchy)
                    {
                        yield return c;
                    }
                }
                yield break;
            }
            if (types.Length == 0)
            {
                yield break;
            }
            List<Component> all = new List<Component>();
            foreach (Type t in types)
            {
                foreach (Component c in s_ByType[t])
                {
                    if (!c.m_Destroyed && c.m_GameObject != null && c.m_GameObject.activeInHierarchy)
                    {
                        all.Add(c);
                    }
                }
            }
            all.Sort((a, b) => a.m_Order.CompareTo(b.m_Order));
            foreach (Component c in all)
            {
                yield return c;
            }
        }

        internal static void ReplaceRoot(Transform old, Transform replacement)
        {
            int i = s_Roots.IndexOf(old);
            if (i >= 0)
            {
                s_Roots[i] = replacement;
            }
        }

        internal static void MarkForCompact()
        {
            s_NeedsCompact = true;
        }

        // ---------------------------------------------------------------- lifecycle

        internal static Component AttachComponent(GameObject go, Component c)
        {
            c.m_GameObject = go;
            go.m_Components.Add(c);
            RegisterComponent(c);
            if (s_BuildDepth > 0)
            {
                c.m_PendingBuild = true;
                s_BuildQueue.Add(c);
                return c;
            }
            if (go.activeInHierarchy)
            {
                CallAwake(c);
                if (!c.m_Destroyed && go.activeInHierarchy)
                {
                    CallEnable(c);
                }
            }
            return c;
        }

        static void CallAwake(Component c)
        {
            c.m_Awoken = true;
            Messages.Call(c, "Awake");
        }

        static void CallEnable(Component c)
        {
            if (!c.m_Enabled || c.m_EnabledCalled || c.m_Destroyed)
            {
                return;
            }
            c.m_EnabledCalled = true;
            if (!c.m_Started && !c.m_StartQueued)
            {
                c.m_StartQueued = true;
                s_StartQueue.Add(c);
            }
            Messages.Call(c, "OnEnable");
        }

        static void CallDisable(Component c)
        {
            if (!c.m_EnabledCalled)
            {
                return;
            }
            c.m_EnabledCalled = false;
            Messages.Call(c, "OnDisable");
        }

        internal static void OnEnabledFlagChanged(Component c)
        {
            if (c.m_Destroyed || c.m_PendingBuild || c.m_GameObject == null || !c.m_GameObject.activeInHierarchy)
            {
                return;
            }
            if (c.m_Enabled)
            {
                if (!c.m_Awoken)
                {
                    CallAwake(c);
                }
                if (!c.m_Destroyed && c.m_GameObject.activeInHierarchy)
                {
                    CallEnable(c);
                }
            }
            else
            {
                CallDisable(c);
            }
        }

        static void CollectSubtree(GameObject go, List<GameObject> list, bool onlyActiveSelf)
        {
            list.Add(go);
            foreach (Transform child in go.m_Transform.m_Children)
            {
                if (!onlyActiveSelf || child.m_GameObject.m_ActiveSelf)
                {
                    CollectSubtree(child.m_GameObject, list, onlyActiveSelf);
                }
            }
        }

        // go's activeInHierarchy has just changed to nowActive: run the callbacks of it and its affected children.
        internal static void OnHierarchyActiveChanged(GameObject go, bool nowActive)
        {
            List<GameObject> list = new List<GameObject>();
            CollectSubtree(go, list, true);
            if (nowActive)
            {
                foreach (GameObject g in list)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        if (c.m_Destroyed || c.m_PendingBuild || !g.activeInHierarchy)
                        {
                            continue;
                        }
                        if (!c.m_Awoken)
                        {
                            CallAwake(c);
                        }
                        if (!c.m_Destroyed && g.activeInHierarchy)
                        {
                            CallEnable(c);
                        }
                    }
                }
            }
            else
            {
                foreach (GameObject g in list)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        if (c.m_Destroyed)
                        {
                            continue;
                        }
                        CallDisable(c);
                        MonoBehaviour mb = c as MonoBehaviour;
                        if (mb != null)
                        {
                            Coroutines.StopAll(mb);
                        }
                    }
                }
            }
        }

        static void RunPendingStarts()
        {
            int guard = 0;
            while (s_StartQueue.Count > 0 && guard++ < 100)
            {
                Component[] batch = s_StartQueue.ToArray();
                s_StartQueue.Clear();
                foreach (Component c in batch)
                {
                    c.m_StartQueued = false;
                    if (c.m_Destroyed || c.m_Started || !c.m_EnabledCalled)
                    {
                        continue;
                    }
                    c.m_Started = true;
                    Messages.Call(c, "Start");
                }
            }
        }

        static void RunLoop(List<Component> list, string message)
        {
            if (list.Count == 0)
            {
                return;
            }
            Component[] snapshot = list.ToArray();
            foreach (Component c in snapshot)
            {
                if (c.m_Destroyed || !c.m_EnabledCalled || !c.m_Started)
                {
                    continue;
                }
                Messages.Call(c, message);
            }
        }

        static void Simulate(float dt)
        {
            try
            {
                Physics2D.Simulate(dt);
            }
            catch (Exception e)
            {
                ReportException(e);
            }
        }

        // ---------------------------------------------------------------- destroy

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t > 0f)
            {
                s_TimedDestroy.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
                return;
            }
            if (obj.m_DestroyScheduled)
            {
                return;
            }
            obj.m_DestroyScheduled = true;
            s_PendingDestroy.Add(obj);
        }

        static void ProcessDestroys()
        {
            if (s_TimedDestroy.Count > 0)
            {
                for (int i = 0; i < s_TimedDestroy.Count; i++)
                {
                    KeyValuePair<Object, double> p = s_TimedDestroy[i];
                    if (Time.s_Time >= p.Value - 1e-6)
                    {
                        s_TimedDestroy.RemoveAt(i);
                        i--;
                        ScheduleDestroy(p.Key, 0f);
                    }
                }
            }
            int guard = 0;
            while (s_PendingDestroy.Count > 0 && guard++ < 100)
            {
                Object[] batch = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object o in batch)
                {
                    o.m_DestroyScheduled = false;
                    if (!o.m_Destroyed)
                    {
                        o.DestroyNow();
                    }
                }
            }
        }

        internal static void DestroyGameObjectNow(GameObject go)
        {
            List<GameObject> list = new List<GameObject>();
            CollectSubtree(go, list, false);
            if (go.activeInHierarchy)
            {
                foreach (GameObject g in list)
                {
                    if (!g.activeInHierarchy)
                    {
                        continue;
                    }
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        if (!c.m_Destroyed)
                        {
                            CallDisable(c);
                        }
                    }
                }
            }
            foreach (GameObject g in list)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c.m_Destroyed)
                    {
                        continue;
                    }
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null)
                    {
                        Coroutines.StopAll(mb);
                        Invokes.Cancel(mb, null);
                    }
                    if (c.m_Awoken && !(c is Transform))
                    {
                        c.m_Awoken = false;
                        Messages.Call(c, "OnDestroy");
                    }
                }
            }
            Transform t = go.m_Transform;
            if (t.m_Parent != null)
            {
                t.m_Parent.m_Children.Remove(t);
                t.m_Parent = null;
            }
            s_Roots.Remove(t);
            foreach (GameObject g in list)
            {
                foreach (Component c in g.m_Components)
                {
                    c.m_Destroyed = true;
                    c.m_PendingBuild = false;
                }
                g.m_Destroyed = true;
            }
            s_NeedsCompact = true;
        }

        internal static void DestroyComponentNow(Component c)
        {
            CallDisable(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                Coroutines.StopAll(mb);
                Invokes.Cancel(mb, null);
            }
            if (c.m_Awoken)
            {
                c.m_Awoken = false;
                Messages.Call(c, "OnDestroy");
            }
            c.m_GameObject.m_Components.Remove(c);
            c.m_Destroyed = true;
            c.m_PendingBuild = false;
            s_NeedsCompact = true;
        }

        static void Compact()
        {
            if (!s_NeedsCompact)
            {
                return;
            }
            s_NeedsCompact = false;
            s_Objects.RemoveAll(g => g.m_Destroyed);
            s_Components.RemoveAll(c => c.m_Destroyed);
            s_UpdateList.RemoveAll(c => c.m_Destroyed);
            s_FixedUpdateList.RemoveAll(c => c.m_Destroyed);
            s_LateUpdateList.RemoveAll(c => c.m_Destroyed);
            s_AnimatorList.RemoveAll(c => c.m_Destroyed);
            s_Roots.RemoveAll(t => t.m_Destroyed);
            foreach (List<Component> list in s_ByType.Values)
            {
                list.RemoveAll(c => c.m_Destroyed);
            }
        }
    }
}
