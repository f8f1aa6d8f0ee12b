using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using LorsaRio.AssetBundles;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The host's part, shared by the start and the tests: data folders and settings, the asset-bundle
/// server folder on this machine, the scenes, and the typed commands that stand in for the
/// player's touches and the engine's calls.
/// </summary>
public static class GameHost
{
    public const string Platform = "Android";

    /// <summary>
    /// The checkout's root (the folder holding Assets/).
    /// </summary>
    public static string RootPath { get; private set; }
    public static string ServerPath { get; private set; }

    /// <summary>
    /// Settings, read from the environment: GAME_DATA_DIR (saved data), GAME_SERVER_DIR (where the
    /// bundles are built and served from), GAME_DOWNLOAD_URL (the bundles' base URL, by default the
    /// server folder as a file:// URL) and GAME_LANGUAGE (the device language, English by default).
    /// </summary>
    public static void Setup(string dataPath = null)
    {
        RootPath = FindRoot(AppContext.BaseDirectory);
        EngineHost.Reset();
        EngineHost.AssetsPath = Path.Combine(RootPath, "Assets");
        EngineHost.PersistentDataPath = dataPath ?? Setting("GAME_DATA_DIR", Path.Combine(RootPath, ".run", "data"));
        EngineHost.StreamingAssetsPath = Path.Combine(EngineHost.AssetsPath, "StreamingAssets");
        AwsBackend.LambdaService.GameDataFolder = Path.Combine(EngineHost.AssetsPath, "AssetBundles", "jsondata");
        Directory.CreateDirectory(EngineHost.PersistentDataPath);
        EngineHost.SystemLanguage = Enum.Parse<SystemLanguage>(Setting("GAME_LANGUAGE", "English"));

        ServerPath = Setting("GAME_SERVER_DIR", Path.Combine(RootPath, ".run", "server"));
        BuildServer(ServerPath);
        CRAssetBundleManager.BaseDownloadURL = Setting("GAME_DOWNLOAD_URL", new Uri(ServerPath + "/").AbsoluteUri.TrimEnd('/'));

        Scenes.Register();
    }

    public static void LoadFirstScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
        EngineHost.Step();
    }

    static string Setting(string name, string fallback)
    {
        string value = Environment.GetEnvironmentVariable(name);
        return string.IsNullOrEmpty(value) ? fallback : value;
    }

    /// <summary>
    /// The first folder holding Assets/AssetBundles, above the program or else above the working
    /// folder.
    /// </summary>
    static string FindRoot(string path)
    {
        foreach (string start in new[] { path, Environment.CurrentDirectory })
        {
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                if (Directory.Exists(Path.Combine(dir.FullName, "Assets", "AssetBundles")))
                {
                    return dir.FullName;
                }
            }
        }
        throw new DirectoryNotFoundException("No Assets/AssetBundles above " + path + " or the working folder");
    }

    /// <summary>
    /// Builds the bundles from Assets/AssetBundles into {server}/{Platform}/ and writes the game's
    /// download manifest {server}/DownloadManifests/DownloadManifest-{Platform}.json, each bundle's
    /// version taken from its content so a changed bundle is downloaded again; copies the notice
    /// pages from Assets/Notice.
    /// </summary>
    public static void BuildServer(string serverPath)
    {
        string platformPath = Path.Combine(serverPath, Platform);
        var manifest = new CRAssetBundleDownloadManifest();
        manifest.majorVersion = 2;
        foreach (var bundle in EngineHost.BuildAssetBundles(Path.Combine(EngineHost.AssetsPath, "AssetBundles"), platformPath, Platform))
        {
            byte[] hash = SHA256.HashData(File.ReadAllBytes(Path.Combine(platformPath, bundle.bundleName)));
            int version = BitConverter.ToInt32(hash, 0) & int.MaxValue;
            manifest.versionList.Add(new CRAssetBundleVersionInfo(bundle.bundleName, version, bundle.byteSize));
        }
        string manifestPath = Path.Combine(serverPath, "DownloadManifests", "DownloadManifest-" + Platform + ".json");
        Directory.CreateDirectory(Path.GetDirectoryName(manifestPath));
        File.WriteAllText(manifestPath, JsonUtility.ToJson(manifest, true));

        // The notice page (AwsManager.NoticeURL) is served from the same folder.
        Directory.CreateDirectory(Path.Combine(serverPath, "Notice"));
        foreach (string notice in Directory.GetFiles(Path.Combine(EngineHost.AssetsPath, "Notice")))
        {
            File.Copy(notice, Path.Combine(serverPath, "Notice", Path.GetFileName(notice)), true);
        }
    }

    /// <summary>
    /// Runs one typed command and prints what it shows. Returns false once the game quits.
    /// notify EVENT [PATH [DATA...]] | send PATH METHOD [ARG] | click PATH (a button, a toggle it
    /// flips, or a tap on pointer handlers) | set PATH VALUE (a slider's value, or the text typed into an input field) |
    /// keyboard TEXT (what the next on-screen keyboard returns) | key NAME | gui LABEL |
    /// field INDEX TEXT | wait SECONDS | screen | quit
    /// </summary>
    public static bool Execute(string line, TextWriter output, bool realTime = false)
    {
        List<string> words = Split(line);
        if (words.Count == 0 || words[0].StartsWith("#"))
        {
            return true;
        }
        string rest = string.Join(" ", words.Skip(1));
        try
        {
            switch (words[0])
            {
                case "notify":
                    var app = UnityEngine.Object.FindObjectOfType<thelab.mvc.BaseApplication>();
                    app.Notify(words[1], words.Count > 2 ? Target(Find(words[2])) : null, words.Skip(3).Select(ParseArgument).ToArray());
                    break;
                case "send":
                    Find(words[1]).SendMessage(words[2], words.Count > 3 ? ParseArgument(words[3]) : null);
                    break;
                case "click":
                    GameObject target = Find(rest);
                    var toggle = target.GetComponents<UnityEngine.UI.Toggle>().FirstOrDefault();
                    if (toggle != null)
                    {
                        toggle.isOn = !toggle.isOn;
                        break;
                    }
                    var button = target.GetComponents<UnityEngine.UI.Button>().FirstOrDefault();
                    if (button == null)
                    {
                        // A tap on an object without a button or toggle (a creature): its pointer handlers.
                        var tap = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
                        Array.ForEach(target.GetComponents<UnityEngine.EventSystems.IPointerDownHandler>(), handler => handler.OnPointerDown(tap));
                        Array.ForEach(target.GetComponents<UnityEngine.EventSystems.IPointerClickHandler>(), handler => handler.OnPointerClick(tap));
                        break;
                    }
                    // As in Unity, an active DisabledCover over the button takes the touch, and a button
                    // that is not interactable takes no click.
                    if (button.GetComponentsInChildren<Transform>().Any(cover => cover.name == "DisabledCover"))
                    {
                        throw new ArgumentException("an active DisabledCover covers it");
                    }
                    if (!button.IsInteractable())
                    {
                        throw new ArgumentException("the button is not interactable");
                    }
                    button.onClick.Invoke();
                    break;
                case "set":
                    var slider = Find(words[1]).GetComponents<UnityEngine.UI.Slider>().FirstOrDefault();
                    if (slider != null)
                    {
                        slider.value = float.Parse(words[2], CultureInfo.InvariantCulture);
                        break;
                    }
                    // As TextMeshPro's input field does, the text shown ends with a zero-width space.
                    Find(words[1]).GetComponents<TMP_Text>().FirstOrDefault().text = string.Join(" ", words.Skip(2)) + "\u200B";
                    break;
                case "keyboard":
                    EngineHost.SetKeyboardText(rest);
                    break;
                case "key":
                    EngineHost.SetKey(Enum.Parse<KeyCode>(words[1]), true);
                    EngineHost.Step();
                    EngineHost.SetKey(Enum.Parse<KeyCode>(words[1]), false);
                    break;
                case "gui":
                    EngineHost.PressGUIButton(rest);
                    break;
                case "field":
                    EngineHost.SetGUITextField(int.Parse(words[1]), string.Join(" ", words.Skip(2)));
                    break;
                case "wait":
                    Wait(float.Parse(words[1], CultureInfo.InvariantCulture), realTime);
                    break;
                case "screen":
                    output.Write(Screen());
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    output.WriteLine("unknown command: " + words[0]);
                    break;
            }
        }
        catch (Exception e) when (e is ArgumentOutOfRangeException || e is FormatException || e is ArgumentException || e is NullReferenceException)
        {
            output.WriteLine("cannot " + line.Trim() + ": " + e.Message);
        }
        EngineHost.Step();
        return !EngineHost.QuitRequested;
    }

    /// <summary>
    /// Words split at spaces; a "quoted path" stays one word.
    /// </summary>
    static List<string> Split(string line)
    {
        var words = new List<string>();
        foreach (System.Text.RegularExpressions.Match match in System.Text.RegularExpressions.Regex.Matches(line, "\"([^\"]*)\"|(\\S+)"))
        {
            words.Add(match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Value);
        }
        return words;
    }

    /// <summary>
    /// What a scene's button or toggle passes as the notification's target: its view.
    /// </summary>
    static UnityEngine.Object Target(GameObject gameObject)
    {
        var view = gameObject.GetComponents<thelab.mvc.NotificationView>().FirstOrDefault();
        return view != null ? view : gameObject;
    }

    static void Wait(float seconds, bool realTime)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        int frames = (int)Math.Ceiling(seconds / EngineHost.FrameTime);
        for (int i = 0; i < frames && !EngineHost.QuitRequested; i++)
        {
            EngineHost.Step();
            if (realTime)
            {
                double ahead = (i + 1) * EngineHost.FrameTime - clock.Elapsed.TotalSeconds;
                if (ahead > 0)
                {
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(ahead));
                }
            }
        }
    }

    static object ParseArgument(string text)
    {
        if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
        {
            return i;
        }
        if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
        {
            return f;
        }
        if (bool.TryParse(text, out bool b))
        {
            return b;
        }
        return text;
    }

    /// <summary>
    /// An active object by its hierarchy path, or a component's object by the path of any object;
    /// PATH#N is the Nth (from 0) of the active objects at that path (list elements, clones).
    /// </summary>
    public static GameObject Find(string path)
    {
        int hash = path.LastIndexOf('#');
        GameObject found = hash < 0 ? GameObject.Find(path) : EngineHost.AllObjects()
            .Where(o => o.activeInHierarchy && PathOf(o.transform) == path.Substring(0, hash)).ElementAtOrDefault(int.Parse(path.Substring(hash + 1)));
        if (found == null)
        {
            throw new ArgumentException("no active object at " + path);
        }
        return found;
    }

    public static string PathOf(Transform transform)
    {
        return transform.parent == null ? transform.name : PathOf(transform.parent) + "/" + transform.name;
    }

    /// <summary>
    /// The scene's name, then every active text (alerts and toasts included) with its path, then
    /// the labels drawn by OnGUI on the last frame, then the pages opened in the browser.
    /// </summary>
    public static string Screen()
    {
        var screen = new StringWriter();
        screen.WriteLine("[scene " + SceneManager.GetActiveScene().name + "]");
        foreach (GameObject gameObject in EngineHost.AllObjects())
        {
            if (!gameObject.activeInHierarchy)
            {
                continue;
            }
            foreach (var text in gameObject.GetComponents<Component>())
            {
                string value = text is TMP_Text tmp && tmp.enabled ? tmp.text : text is UnityEngine.UI.Text ui && ui.enabled ? ui.text : null;
                if (!string.IsNullOrEmpty(value))
                {
                    screen.WriteLine(PathOf(gameObject.transform) + ": " + value.Replace("\n", "\\n"));
                }
            }
        }
        foreach (string label in EngineHost.GUILabels)
        {
            screen.WriteLine("[gui] " + label.Replace("\n", "\\n"));
        }
        foreach (string url in EngineHost.OpenedURLs)
        {
            screen.WriteLine("[browser] " + url);
        }
        return screen.ToString();
    }
}
