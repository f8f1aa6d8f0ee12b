using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test runs in a new process of the game, as a start of the Player has it: the game's
/// assemblies are loaded afresh (so every static starts over), the host sets up a new data folder,
/// and the test plays with the Player's commands.
/// </summary>
public abstract class GameTest
{
    static readonly bool Inside = AssemblyLoadContext.GetLoadContext(typeof(GameTest).Assembly) != AssemblyLoadContext.Default;

    protected readonly StringWriter Output = new StringWriter();
    protected string DataPath { get; private set; }

    /// <summary>
    /// Outside a game process, runs the calling test in a new one and returns true.
    /// </summary>
    protected bool Isolated([CallerMemberName] string test = null)
    {
        if (Inside)
        {
            return false;
        }
        string dataPath = Directory.CreateTempSubdirectory("game-test-").FullName;
        try
        {
            Start(GetType(), test, dataPath, null);
        }
        finally
        {
            Directory.Delete(dataPath, true);
        }
        return true;
    }

    /// <summary>
    /// Starts the game again on the same saved data, going on with the named method, as a new start
    /// after this run's process has ended: this run's objects are not destroyed first (quit does
    /// that, as a player quits).
    /// </summary>
    protected void Restart(string continuation, params object[] args)
    {
        Start(GetType(), continuation, DataPath, args);
    }

    static void Start(Type type, string method, string dataPath, object[] args)
    {
        var process = new GameProcess();
        try
        {
            Type inside = process.LoadFromAssemblyPath(type.Assembly.Location).GetType(type.FullName);
            object test = Activator.CreateInstance(inside);
            inside.GetMethod(nameof(Boot), BindingFlags.Instance | BindingFlags.NonPublic).Invoke(test, new object[] { dataPath });
            try
            {
                inside.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(test, args);
            }
            finally
            {
                inside.GetMethod(nameof(Shutdown), BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy).Invoke(null, null);
            }
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
        finally
        {
            process.Unload();
        }
    }

    protected void Boot(string dataPath)
    {
        DataPath = dataPath;
        GameHost.Setup(dataPath);
        EngineHost.Log += (type, message) => Output.WriteLine("[" + type + "] " + message);
    }

    protected static void Shutdown()
    {
        EngineHost.Reset();
    }

    /// <summary>
    /// A new load of the tests, the host, the game and its stand-ins; the libraries are shared.
    /// </summary>
    sealed class GameProcess : AssemblyLoadContext
    {
        public GameProcess() : base(isCollectible: true)
        {
        }

        protected override Assembly Load(AssemblyName name)
        {
            return name.Name is "Tests" or "Player" or "Game" or "Stubs"
                ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"))
                : null;
        }
    }

    protected void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            GameHost.Execute(command, Output);
        }
    }

    protected void RunUntil(Func<bool> condition, float seconds = 10)
    {
        Assert.True(EngineHost.RunUntil(condition, seconds), "timed out\n" + Output + Screen);
    }

    protected static string Screen => GameHost.Screen();

    protected static string SceneName => SceneManager.GetActiveScene().name;

    protected static bool Shows(string text) => Screen.Contains(text);

    protected static string Text(ulong id) => GameData.StringsWithoutAssetBundle[id];

    protected static GameObject Find(string path) => GameObject.Find(path);

    // The steps of a first start, as a player takes them.

    protected const string Alert = "AlertWindow(Clone)";

    protected void StartIntro()
    {
        GameHost.LoadFirstScene("Intro");
        EngineHost.Run(0.5f);
    }

    protected void AgreePolicy()
    {
        Run("click IntroApplication/View/Canvas/PolicyPanel/AgreeButton");
    }

    protected void SignIn(string mode)
    {
        Run("click IntroApplication/View/Canvas/SelectLogin/LoginView/Layout/" + mode);
        RunUntil(() => AwsManager.Instance.Initialized);
    }

    protected void DownloadBundles()
    {
        RunUntil(() => Find(Alert) != null);
        Run("click " + Alert + "/Window/Buttons/Button0");
        RunUntil(() => Shows(Text(1900030008)));
    }

    /// <summary>
    /// A first start as a guest, up to the intro's first alert (the download prompt, or an error).
    /// </summary>
    protected void ToFirstAlert()
    {
        StartIntro();
        AgreePolicy();
        SignIn("Guest");
        RunUntil(() => Find(Alert) != null);
    }

    protected void EnterLobby()
    {
        Run("click IntroApplication/View/AssetLoading/ScenarioImage/SkipButton");
        RunUntil(() => SceneName == "MainLobby");
    }

    /// <summary>
    /// A later start of the account signed in before, into the lobby.
    /// </summary>
    protected void ComeBack()
    {
        StartIntro();
        RunUntil(() => Shows(Text(1900030008)));
        EnterLobby();
        Run("wait 0.5");
    }

    protected void FirstStartAsGuest()
    {
        StartIntro();
        AgreePolicy();
        SignIn("Guest");
        DownloadBundles();
    }
}
