// Stand-in for UnityEngine.SceneManagement (Unity engine core): scenes built by the host's registered builders, loaded and unloaded as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Scenes are built by running the builder registered under their name, either queued by
    /// LoadScene for RunPendingLoads at the next frame start or stepped per tick by LoadSceneAsync.
    /// A Single load first destroys the roots of every scene in the loaded list and fires
    /// sceneUnloaded for each; the DontDestroyOnLoad scene is kept outside that list, so its
    /// objects survive.
    /// </summary>
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    /// <summary>A loaded (or once loaded) scene and its root objects.</summary>
    internal sealed class SceneData
    {
        public string Name;
        public readonly List<GameObject> Roots = new List<GameObject>();
    }

    /// <summary>Handle of a scene.</summary>
    public struct Scene
    {
        private readonly SceneData m_Data;

        internal Scene(SceneData data)
        {
            m_Data = data;
        }

        public string name { get { return m_Data?.Name; } }

        public bool IsValid()
        {
            return m_Data != null;
        }
    }

    /// <summary>
    /// Loads the scenes the host registered (EngineHost.RegisterScene). LoadScene takes effect at the
    /// start of the next frame; LoadSceneAsync over a few frames, holding at 0.9 while
    /// allowSceneActivation is false. Single mode first destroys every loaded scene's objects but
    /// the DontDestroyOnLoad ones. sceneLoaded fires after the new objects' Awake/OnEnable, before Start.
    /// </summary>
    public class SceneManager
    {
        private sealed class LoadOperation : AsyncOperation
        {
            private readonly string m_Name;
            private readonly LoadSceneMode m_Mode;
            private int m_Frames;

            public LoadOperation(string name, LoadSceneMode mode)
            {
                m_Name = name;
                m_Mode = mode;
            }

            internal override void Tick()
            {
                // Progress climbs by a fixed 0.45 per tick, so it reads 0.45 after the first tick
                // and 0.9 after the second. With activation allowed, the scene therefore loads on
                // the second tick, while Unity's progress follows the actual loading work.
                m_Progress = Math.Min(0.9f, 0.45f * ++m_Frames);
                if (m_Progress >= 0.9f && allowSceneActivation)
                {
                    Load(m_Name, m_Mode);
                    m_Progress = 1f;
                    m_IsDone = true;
                }
            }
        }

        internal static readonly Dictionary<string, Action> s_Registered = new Dictionary<string, Action>();
        internal static readonly List<SceneData> s_Loaded = new List<SceneData>();
        private static readonly List<KeyValuePair<string, LoadSceneMode>> s_Pending = new List<KeyValuePair<string, LoadSceneMode>>();
        private static SceneData s_Active;
        private static SceneData s_DontDestroy;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static event UnityAction<Scene> sceneUnloaded;

        /// <summary>The scene whose build is running (its new objects are placeholders).</summary>
        internal static SceneData BuildingScene { get; private set; }

        /// <summary>The active scene (an untitled empty one before any load).</summary>
        internal static SceneData ActiveData
        {
            get
            {
                if (s_Active == null)
                {
                    s_Active = new SceneData { Name = string.Empty };
                    s_Loaded.Add(s_Active);
                }
                return s_Active;
            }
        }

        internal static SceneData DontDestroyScene
        {
            get { return s_DontDestroy ?? (s_DontDestroy = new SceneData { Name = "DontDestroyOnLoad" }); }
        }

        /// <summary>Loaded scenes in load order, then the DontDestroyOnLoad scene.</summary>
        internal static IEnumerable<SceneData> AllScenes
        {
            get
            {
                foreach (SceneData scene in s_Loaded.ToArray())
                {
                    yield return scene;
                }
                if (s_DontDestroy != null)
                {
                    yield return s_DontDestroy;
                }
            }
        }

        internal static void AddRoot(GameObject go, SceneData scene)
        {
            go.m_Scene = scene;
            scene.Roots.Add(go);
        }

        internal static void MoveRoot(GameObject go, SceneData scene)
        {
            go.m_Scene?.Roots.Remove(go);
            AddRoot(go, scene);
        }

        internal static void ResetState()
        {
            s_Loaded.Clear();
            s_Pending.Clear();
            s_Active = null;
            s_DontDestroy = null;
            BuildingScene = null;
        }

        public static Scene GetActiveScene()
        {
            return new Scene(ActiveData);
        }

        /// <summary>Loads the scene (a registered name, or a bundle scene path) at the start of the next frame.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            string name = Resolve(sceneName);
            if (name != null)
            {
                s_Pending.Add(new KeyValuePair<string, LoadSceneMode>(name, mode));
            }
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            string name = Resolve(sceneName);
            return name != null ? new LoadOperation(name, mode) : null;
        }

        private static string Resolve(string sceneName)
        {
            string name = sceneName.EndsWith(".unity", StringComparison.OrdinalIgnoreCase) ? Path.GetFileNameWithoutExtension(sceneName) : sceneName;
            if (!s_Registered.ContainsKey(name))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            return name;
        }

        /// <summary>Runs the loads LoadScene queued (frame start).</summary>
        internal static void RunPendingLoads()
        {
            while (s_Pending.Count > 0)
            {
                KeyValuePair<string, LoadSceneMode> load = s_Pending[0];
                s_Pending.RemoveAt(0);
                Load(load.Key, load.Value);
            }
        }

        private static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in s_Loaded.ToArray())
                {
                    foreach (GameObject root in old.Roots.ToArray())
                    {
                        Engine.DestroyGameObject(root);
                    }
                    s_Loaded.Remove(old);
                    try
                    {
                        sceneUnloaded?.Invoke(new Scene(old));
                    }
                    catch (Exception e)
                    {
                        EngineHost.ReportException(e);
                    }
                }
            }
            var scene = new SceneData { Name = name };
            s_Loaded.Add(scene);
            if (mode == LoadSceneMode.Single)
            {
                s_Active = scene;
            }
            Engine.BeginDefer();
            int first = Engine.s_Deferred.Count;
            BuildingScene = scene;
            try
            {
                s_Registered[name]();
            }
            catch (Exception e)
            {
                EngineHost.ReportException(e);
            }
            BuildingScene = null;
            Engine.FillPlaceholders(Engine.s_Deferred.Skip(first).ToList());
            Engine.EndDefer();
            try
            {
                sceneLoaded?.Invoke(new Scene(scene), mode);
            }
            catch (Exception e)
            {
                EngineHost.ReportException(e);
            }
        }
    }
}
