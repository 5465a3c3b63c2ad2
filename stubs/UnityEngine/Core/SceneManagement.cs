// Stand-in for UnityEngine.SceneManagement (engine not available here): scenes are built by the host in sceneLoaded.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene : IEquatable<Scene>
    {
        internal int m_Handle;

        internal Scene(int handle)
        {
            m_Handle = handle;
        }

        internal SceneManager.SceneData Data
        {
            get { return SceneManager.FindData(m_Handle); }
        }

        /// <summary>
        /// Unity's Scene also exposes buildIndex, path, isLoaded and IsValid; here only name is
        /// public, and it gives null once the scene's data is no longer found.
        /// </summary>
        public string name
        {
            get { SceneManager.SceneData d = Data; return d != null ? d.name : null; }
        }

        public GameObject[] GetRootGameObjects()
        {
            if (Data == null)
            {
                return new GameObject[0];
            }
            return Engine.RootsOfScene(this).ToArray();
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.m_Handle == b.m_Handle;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.m_Handle != b.m_Handle;
        }

        public bool Equals(Scene other)
        {
            return m_Handle == other.m_Handle;
        }

        public override bool Equals(object other)
        {
            return other is Scene && Equals((Scene)other);
        }

        public override int GetHashCode()
        {
            return m_Handle;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public static class SceneManager
    {
        internal sealed class SceneData
        {
            public int handle;
            public string name;
            public int buildIndex;
        }

        sealed class PendingOp
        {
            public AsyncOperation op;
            public string name;
            public int buildIndex;
            public LoadSceneMode mode;
        }

        static readonly List<SceneData> s_Scenes = new List<SceneData>();
        static readonly List<PendingOp> s_Pending = new List<PendingOp>();
        static SceneData s_Active;
        static SceneData s_DontDestroy;
        static SceneData s_Building;
        static int s_NextHandle = 1;

        /// <summary>Not Unity API: the build settings' scene list (index 0 = boot scene), filled by the host.</summary>
        public static List<string> buildScenes { get; set; } = new List<string>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        static SceneManager()
        {
            ResetState();
        }

        internal static void ResetState()
        {
            s_Scenes.Clear();
            s_Pending.Clear();
            s_DontDestroy = null;
            s_Building = null;
            s_Active = NewScene("Untitled", -1);
        }

        static SceneData NewScene(string name, int buildIndex)
        {
            SceneData d = new SceneData();
            d.handle = s_NextHandle++;
            d.name = name;
            d.buildIndex = buildIndex;
            s_Scenes.Add(d);
            return d;
        }

        internal static SceneData FindData(int handle)
        {
            if (s_DontDestroy != null && s_DontDestroy.handle == handle)
            {
                return s_DontDestroy;
            }
            foreach (SceneData d in s_Scenes)
            {
                if (d.handle == handle)
                {
                    return d;
                }
            }
            return null;
        }

        internal static Scene SceneForNewObjects()
        {
            SceneData d = s_Building ?? s_Active;
            return new Scene(d != null ? d.handle : 0);
        }

        internal static Scene GetDontDestroyOnLoadScene()
        {
            if (s_DontDestroy == null)
            {
                s_DontDestroy = new SceneData();
                s_DontDestroy.handle = s_NextHandle++;
                s_DontDestroy.name = "DontDestroyOnLoad";
                s_DontDestroy.buildIndex = -1;
            }
            return new Scene(s_DontDestroy.handle);
        }

        // ---------------------------------------------------------------- queries

        public static int sceneCount
        {
            get { return s_Scenes.Count; }
        }

        public static Scene GetActiveScene()
        {
            return new Scene(s_Active != null ? s_Active.handle : 0);
        }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(s_Scenes[index].handle);
        }

        // ---------------------------------------------------------------- loading

        public static void LoadScene(string sceneName)
        {
            LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            LoadSceneAsync(sceneName, mode);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            int index = buildScenes.IndexOf(sceneName);
            // With an empty buildScenes list any name is accepted and loaded with build index -1,
            // whereas Unity refuses any scene that is not in the build settings.
            if (index < 0 && buildScenes.Count > 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            return Queue(sceneName, index, mode);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= buildScenes.Count)
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            return Queue(buildScenes[sceneBuildIndex], sceneBuildIndex, mode);
        }

        static AsyncOperation Queue(string name, int buildIndex, LoadSceneMode mode)
        {
            PendingOp p = new PendingOp();
            p.op = new AsyncOperation();
            p.name = name;
            p.buildIndex = buildIndex;
            p.mode = mode;
            s_Pending.Add(p);
            return p.op;
        }

        // End of frame: the loads asked for so far.
        internal static void ProcessPending()
        {
            // Each chosen load finishes completely within this call, so an async load here is done
            // by the end of the frame that asked for it; Unity spreads an async load over several
            // frames.
            int guard = 0;
            while (guard++ < 20)
            {
                PendingOp next = null;
                // The first queued load whose allowSceneActivation is true runs even when an
                // earlier one is held back; in Unity a held operation keeps later queued loads
                // waiting.
                foreach (PendingOp p in s_Pending)
                {
                    if (p.op.allowSceneActivation)
                    {
                        next = p;
                        break;
                    }
                }
                if (next == null)
                {
                    return;
                }
                s_Pending.Remove(next);
                DoLoad(next);
            }
        }

        static void UnloadData(SceneData d)
        {
            foreach (GameObject go in Engine.RootsOfScene(new Scene(d.handle)))
            {
                if (!go.m_Destroyed)
                {
                    Engine.DestroyGameObjectNow(go);
                }
            }
            s_Scenes.Remove(d);
        }

        static void DoLoad(PendingOp p)
        {
            // Unity raises SceneManager.sceneUnloaded for each scene a Single load removes; this
            // stub has no such event, so unloading here only destroys the scene's root GameObjects
            // and drops its data.
            if (p.mode == LoadSceneMode.Single)
            {
                foreach (SceneData d in s_Scenes.ToArray())
                {
                    UnloadData(d);
                }
            }
            SceneData scene = NewScene(p.name, p.buildIndex);
            if (p.mode == LoadSceneMode.Single)
            {
                s_Active = scene;
            }
            Scene s = new Scene(scene.handle);
            SceneData previousBuilding = s_Building;
            s_Building = scene;
            try
            {
                // Each listener runs inside BeginBuild/EndBuild, so what the host builds has awoken before the next
                // listener runs. Listeners that objects of the new scene add in their OnEnable get this load too,
                // as in Unity, where the scene's Awake/OnEnable come before sceneLoaded.
                List<Delegate> called = new List<Delegate>();
                for (int round = 0; round < 10; round++)
                {
                    UnityAction<Scene, LoadSceneMode> handler = sceneLoaded;
                    if (handler == null)
                    {
                        break;
                    }
                    bool any = false;
                    foreach (Delegate d in handler.GetInvocationList())
                    {
                        if (called.Contains(d))
                        {
                            continue;
                        }
                        called.Add(d);
                        any = true;
                        UnityAction<Scene, LoadSceneMode> one = (UnityAction<Scene, LoadSceneMode>)d;
                        Engine.BeginBuild();
                        try
                        {
                            one(s, p.mode);
                        }
                        catch (Exception e)
                        {
                            Engine.ReportException(e);
                        }
                        finally
                        {
                            Engine.EndBuild();
                        }
                    }
                    if (!any)
                    {
                        break;
                    }
                }
            }
            finally
            {
                s_Building = previousBuilding;
            }
            p.op.Complete();
        }
    }
}
