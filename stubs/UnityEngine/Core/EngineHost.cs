// Stand-in for the Unity player (Unity engine core): the host's API — folders, scene registration, the stepped frame loop, logs, reset.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// What the Unity player does around the scripts, driven by the host (Player or a test): it sets
    /// the folders, registers the scenes, and steps frames of fixed length.
    /// </summary>
    public static partial class EngineHost
    {
        /// <summary>
        /// Length of one frame in seconds (unscaled): 1/32 s, which a float holds exactly, so clocks
        /// and tweens add up without rounding and a wait ends, as on a device, at or past its time.
        /// </summary>
        public const float FrameTime = 1f / 32f;

        /// <summary>The Assets folder (Assets/Resources, Assets/AssetBundles).</summary>
        public static string AssetsPath { get; set; } = Path.Combine(Environment.CurrentDirectory, "Assets");

        /// <summary>Application.persistentDataPath (PlayerPrefs file, bundle cache).</summary>
        public static string PersistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "UnityPersistentData");

        /// <summary>Application.streamingAssetsPath.</summary>
        public static string StreamingAssetsPath { get; set; } = Path.Combine(Environment.CurrentDirectory, "Assets", "StreamingAssets");

        /// <summary>Application.version.</summary>
        public static string Version { get; set; } = "1.0";

        /// <summary>Application.identifier (Unity's default until the host sets one).</summary>
        public static string Identifier { get; set; } = "com.Company.ProductName";

        /// <summary>Application.systemLanguage.</summary>
        public static SystemLanguage SystemLanguage { get; set; } = SystemLanguage.English;

        /// <summary>Frames stepped since start (or the last Reset).</summary>
        public static int Frame { get; private set; }

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>URLs passed to Application.OpenURL.</summary>
        public static List<string> OpenedURLs { get; } = new List<string>();

        /// <summary>Exceptions thrown by game code in engine messages, coroutines, Invoke and scene builds.</summary>
        public static List<Exception> Exceptions { get; } = new List<Exception>();

        /// <summary>Every Debug message; without a handler messages go to the console as "[Log] ...", "[Warning] ...", "[Error] ...".</summary>
        public static event Action<LogType, string> Log;

        internal static void Write(LogType type, string message)
        {
            Action<LogType, string> handler = Log;
            if (handler != null)
            {
                handler(type, message);
                return;
            }
            string prefix = type == LogType.Log ? "[Log] " : type == LogType.Warning ? "[Warning] " : type == LogType.Exception ? "[Exception] " : "[Error] ";
            Console.WriteLine(prefix + message);
        }

        internal static void ReportException(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        /// <summary>Registers a scene: build creates its objects (new GameObject, AddComponent, fields set) when it loads.</summary>
        public static void RegisterScene(string name, Action build)
        {
            SceneManager.s_Registered[name] = build;
        }

        internal static readonly Dictionary<string, Action<GameObject>> s_Prefabs = new Dictionary<string, Action<GameObject>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Registers a prefab's content by its asset name (Resources or bundle, without folder or
        /// extension): build gives the blank prefab the children and components its code reads, once
        /// per load of the asset, before it is handed out.
        /// </summary>
        public static void RegisterPrefab(string name, Action<GameObject> build)
        {
            s_Prefabs[name] = build;
        }

        /// <summary>Every live object of the loaded scenes (then DontDestroyOnLoad ones), roots in order, each followed by its children.</summary>
        public static IEnumerable<GameObject> AllObjects()
        {
            var stack = new Stack<GameObject>();
            foreach (SceneData scene in SceneManager.AllScenes)
            {
                GameObject[] roots = scene.Roots.ToArray();
                for (int i = roots.Length - 1; i >= 0; i--)
                {
                    stack.Push(roots[i]);
                }
                while (stack.Count > 0)
                {
                    GameObject go = stack.Pop();
                    if (go.m_Destroyed)
                    {
                        continue;
                    }
                    yield return go;
                    List<Transform> children = go.m_Transform.m_Children;
                    for (int i = children.Count - 1; i >= 0; i--)
                    {
                        stack.Push(children[i].m_GameObject);
                    }
                }
            }
        }

        /// <summary>
        /// One frame: input, due destroys, scene loads and async operations, Start, FixedUpdate,
        /// Update, coroutines, Invoke, LateUpdate, OnGUI, end-of-frame coroutines, destroys, and the
        /// quit once Application.Quit asked for it.
        /// </summary>
        public static void Step()
        {
            Frame++;
            Time.s_DeltaTime = FrameTime * Time.timeScale;
            Time.s_Time += Time.s_DeltaTime;
            Time.s_Unscaled += FrameTime;
            AdvanceInput();
            Engine.ProcessDestroys();
            SceneManager.RunPendingLoads();
            Engine.RunOperations();
            Engine.RunStarts();
            while (s_FixedTime + Time.FixedDeltaTime <= Time.s_Time + 1e-6)
            {
                s_FixedTime += Time.FixedDeltaTime;
                Time.s_InFixedUpdate = true;
                Engine.Tick(m => m.FixedUpdate);
                Time.s_InFixedUpdate = false;
            }
            Engine.Tick(m => m.Update);
            Engine.RunCoroutines(false);
            Engine.RunInvokes();
            Engine.Tick(m => m.LateUpdate);
            Engine.Tick(m => m.OnGUI, false);
            Engine.RunCoroutines(true);
            Engine.ProcessDestroys();
            Engine.s_Tickers.RemoveAll(c => c.m_Destroyed);
            if (QuitRequested)
            {
                Quit();
            }
        }

        /// <summary>
        /// Unity's quit, at the end of the frame Application.Quit asked for it: OnApplicationQuit on
        /// the scripts of every active object, then every object destroyed (OnDisable, OnDestroy),
        /// then PlayerPrefs saved.
        /// </summary>
        private static void Quit()
        {
            foreach (GameObject go in new List<GameObject>(AllObjects()))
            {
                foreach (Component c in go.activeInHierarchy ? go.m_Components.ToArray() : new Component[0])
                {
                    Engine.Call(c, MessageSet.Find(c.GetType(), "OnApplicationQuit"));
                }
            }
            DestroyAll();
            PlayerPrefs.Save();
        }

        private static void DestroyAll()
        {
            foreach (SceneData scene in SceneManager.AllScenes)
            {
                foreach (GameObject root in scene.Roots.ToArray())
                {
                    Engine.DestroyGameObject(root);
                }
            }
        }

        private static double s_FixedTime;

        /// <summary>Steps frames for the given seconds (at least one frame).</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4));
            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        /// <summary>Steps frames until the condition holds (checked before each frame); false if maxSeconds pass first.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            int frames = (int)Math.Ceiling(maxSeconds / FrameTime - 1e-4);
            for (int i = 0; ; i++)
            {
                if (condition())
                {
                    return true;
                }
                if (i >= frames)
                {
                    return false;
                }
                Step();
            }
        }

        /// <summary>
        /// Starts over for the next run or test: destroys every object (with OnDisable/OnDestroy),
        /// unloads the scenes, and clears time, frame count, pending destroys, coroutines, Invoke
        /// calls, loaded assets and bundles, the PlayerPrefs cache, URLs, exceptions and input
        /// (ResetInput). Scene registrations and Log handlers stay.
        /// </summary>
        public static void Reset()
        {
            DestroyAll();
            SceneManager.ResetState();
            Resources.Clear();
            AssetBundle.s_Loaded.Clear();
            PlayerPrefs.ClearCache();
            Engine.s_Tickers.Clear();
            Engine.s_StartQueue.Clear();
            Engine.s_Deferred.Clear();
            Engine.s_DeferDepth = 0;
            Engine.s_DestroyQueue.Clear();
            Engine.s_Coroutines.Clear();
            Engine.s_Invokes.Clear();
            Engine.s_Operations.Clear();
            Time.s_Time = 0;
            Time.s_Unscaled = 0;
            Time.s_DeltaTime = 0;
            Time.timeScale = 1f;
            s_FixedTime = 0;
            Frame = 0;
            QuitRequested = false;
            OpenedURLs.Clear();
            Exceptions.Clear();
            ResetInput();
        }
    }
}
