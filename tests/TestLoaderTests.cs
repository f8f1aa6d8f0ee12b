/*
 * Exercises the TestLoader debug scene and the asset-bundle manager under it. Each test starts the
 * scene through GameHost, feeds it scripted input through Run ("field N text", "gui label", "key
 * name", "quit") and advances time with EngineHost.Run. It then checks the console Output, the
 * Screen text, the listed bundle rows and CRAssetBundleManager's static state. StartLoaderWith
 * writes its own bundle sources, builds a server from them and points the manager at that server
 * before it calls StartLoader. Every test returns at once when Isolated() is true, and one test
 * spans two restarts by naming the next method to run.
 */
using System.IO;
using System.Linq;
using LorsaRio.AssetBundles;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The TestLoader debug screen's jobs (D1-D9) and the asset-bundle runtime beneath it (B16), each
/// from the scene's start, driven by its OnGUI buttons and fields.
/// </summary>
public class TestLoaderTests : GameTest
{
    /// <summary>
    /// Each expected progress message checked against Screen is written as this prefix followed by
    /// the message text.
    /// </summary>
    const string ProgressText = "TestLoader/ProgressText: ";

    /// <summary>
    /// Waits for the console to log "Initial Download Done.", then runs a further tenth of a second
    /// before the test goes on.
    /// </summary>
    protected void StartLoader()
    {
        GameHost.LoadFirstScene("TestLoader");
        RunUntil(() => Output.ToString().Contains("Initial Download Done."));
        EngineHost.Run(0.1f);
    }

    /// <summary>
    /// Types the bundle name and presses a button (by default "Get AssetBundle"), then lets it load.
    /// </summary>
    protected void Press(string bundleName, string button = "Get AssetBundle")
    {
        // Field 0 holds the bundle name, and the half second afterwards is the time the tests
        // allow a load before they read Rows.
        Run("field 0 " + bundleName, "gui " + button);
        EngineHost.Run(0.5f);
    }

    /// <summary>
    /// Field 1 takes the asset name and the type button is pressed before Press fills in the bundle
    /// and presses the load button, so the type is chosen before the load starts.
    /// </summary>
    protected void GetAsset(string bundleName, string assetName, string type, string button)
    {
        Run("field 1 " + assetName, "gui " + type);
        Press(bundleName, button);
    }

    /// <summary>
    /// The bundle rows the screen lists: "name, reference count".
    /// </summary>
    protected static string[] Rows => EngineHost.GUILabels.Where(label => label.Contains(", ")).ToArray();

    protected void UseServer(string server)
    {
        // AbsoluteUri turns a plain directory path into a file URI string, so a local folder can
        // serve as the download base.
        CRAssetBundleManager.BaseDownloadURL = new System.Uri(server).AbsoluteUri;
    }

    /// <summary>
    /// Serves bundles made of these files ("bundle/file"; a bundle's "_dependencies.txt" names the
    /// bundles it needs) in place of the game's, then starts the screen.
    /// </summary>
    protected void StartLoaderWith(params (string file, string text)[] files)
    {
        // Each tuple's first path segment is the bundle folder. For example, "icons.hd/Name.txt"
        // makes folder icons.hd, which the variant tests load as bundle icons with variant hd.
        string assets = Path.Combine(DataPath, "Assets");
        foreach (var (file, text) in files)
        {
            // The folder is created for each file, since any tuple can name a bundle folder that
            // does not exist yet.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(assets, "AssetBundles", file)));
            File.WriteAllText(Path.Combine(assets, "AssetBundles", file), text);
        }
        Directory.CreateDirectory(Path.Combine(assets, "Notice"));
        // AssetsPath is set before BuildServer and UseServer runs before StartLoader, so the
        // server is built from these files and the boot download reads the new base URL.
        EngineHost.AssetsPath = assets;
        string server = Path.Combine(DataPath, "server");
        GameHost.BuildServer(server);
        UseServer(server);
        StartLoader();
    }

    [Fact]
    public void BootDownloadsEveryBundleWithItsProgress()
    {
        if (Isolated())
            return;
        StartLoader();

        // Every file in the platform folder except the one named after the platform counts as a
        // bundle. Their summed bytes are divided by 10^6, so 2,500,000 bytes is expected as 2.5MB.
        string[] bundles = Directory.GetFiles(Path.Combine(GameHost.ServerPath, GameHost.Platform)).Where(f => Path.GetFileName(f) != GameHost.Platform).ToArray();
        long size = bundles.Sum(f => new FileInfo(f).Length);
        Assert.Equal(new[] { "hd", "ko-kr" }, CRAssetBundleManager.ActiveVariants);
        Assert.Contains(string.Format("총 다운로드 사이즈 : {0}MB", size / Mathf.Pow(10, 6)), Output.ToString());
        // Progress reads done / total, so a finished boot shows the bundle count on both sides and
        // a full bar.
        Assert.Contains(ProgressText + "Download Progress : " + bundles.Length + " / " + bundles.Length, Screen);
        Assert.Equal(1f, Find("TestLoader/ProgressBar").GetComponent<Image>().fillAmount);
        // Boot downloads bundles but loads none, so no rows are listed yet.
        Assert.Empty(Rows);
    }

    [Fact]
    public void AFailedDownloadShowsItsErrorAndStops()
    {
        if (Isolated())
            return;
        string server = Path.Combine(DataPath, "server");
        GameHost.BuildServer(server);
        // Deleting jsondata makes one boot download fail. The expected error quotes that missing
        // local path, "Initial Download Done." never appears and ui@common is never logged.
        File.Delete(Path.Combine(server, GameHost.Platform, "jsondata"));
        UseServer(server);
        GameHost.LoadFirstScene("TestLoader");
        // The wait is on the screen text, and the extra second shows that nothing resumes after
        // the failure.
        RunUntil(() => Shows("Couldn't open file"));
        EngineHost.Run(1);

        Assert.Contains(ProgressText + "Couldn't open file " + Path.Combine(server, GameHost.Platform, "jsondata"), Screen);
        Assert.DoesNotContain("Initial Download Done.", Output.ToString());
        Assert.DoesNotContain("ui@common", Output.ToString());
    }

    [Fact]
    public void TheLogModeFollowsTheInspector()
    {
        if (Isolated())
            return;
        StartLoader();
        // _logMode is a private instance field, so reflection sets it on the live component. The
        // presses after it show that the manager's static logMode follows it: the success log for
        // ui@icon is dropped while the missing-bundle error is still logged.
        typeof(TestLoader).GetField("_logMode", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .SetValue(Find("TestLoader").GetComponent<TestLoader>(), CRAssetBundleManager.LogMode.LogError);
        Press("ui/icon");
        Press("nothing");

        Assert.Equal(CRAssetBundleManager.LogMode.LogError, CRAssetBundleManager.logMode);
        // Only output after the boot line is searched, since the earlier output comes from the
        // boot download.
        Assert.DoesNotContain("ui@icon", Output.ToString().Split("Initial Download Done.")[1]);
        Assert.Contains("[Error] [CRAssetBundleManager] nothing을 찾을 수 없습니다.", Output.ToString());
    }

    [Fact]
    public void VariantButtonsPickTheBundleVariant()
    {
        if (Isolated())
            return;
        StartLoaderWith(("icons.hd/Name.txt", "icons.hd"), ("icons.sd/Name.txt", "icons.sd"));
        Assert.Contains(ProgressText + "Download Progress : 1 / 1", Screen);

        // The SD and HD buttons switch the active variant, so the same name icons loads icons.sd
        // and then icons.hd, and the first row stays beside the second.
        Run("gui SD");
        Press("icons");
        Assert.Equal(new[] { "icons.sd, 1" }, Rows);
        Run("gui HD");
        Press("icons");
        Assert.Equal(new[] { "icons.sd, 1", "icons.hd, 1" }, Rows);
    }

    [Fact]
    public void ABundleLoadedAloneIsDoneWithItsDependenciesOnceTheyLoad()
    {
        if (Isolated())
            return;
        StartLoaderWith(("icons/_dependencies.txt", "atlas"), ("atlas/Atlas.txt", "atlas"));
        // The false argument loads icons without its dependencies. A second load with the default
        // argument still brings in atlas and records it under icons.
        var alone = CRAssetBundleManager.LoadAssetBundleAsync("icons", false);
        RunUntil(() => alone.IsDone);

        var withDependency = CRAssetBundleManager.LoadAssetBundleAsync("icons");
        RunUntil(() => withDependency.IsDone);
        Assert.True(CRAssetBundleManager.LoadedAssetBundles.ContainsKey("atlas"));
        Assert.Equal(new[] { "atlas" }, CRAssetBundleManager.LoadedDependencies["icons"]);
    }

    [Fact]
    public void WithNoActiveVariantsAVariantBundleStillLoads()
    {
        if (Isolated())
            return;
        StartLoaderWith(("icons.hd/Name.txt", "icons.hd"));
        // With ActiveVariants set to null, the name icons still resolves to its only variant,
        // icons.hd.
        CRAssetBundleManager.ActiveVariants = null;
        Press("icons");

        Assert.Equal(new[] { "icons.hd, 1" }, Rows);
    }

    [Fact]
    public void GetAssetBundleLoadsTheBundleOfAPath()
    {
        if (Isolated())
            return;
        StartLoader();
        // Names are lowercased and slashes become @, so UI/Common gives the row ui@common with one
        // reference.
        Press("UI/Common");

        Assert.Equal(new[] { "ui@common, 1" }, Rows);
        Assert.Contains("AssetBundle 로드 성공 : ui@common", Output.ToString());
    }

    [Fact]
    public void GetAssetInstantiatesShowsOrPlaysTheAsset()
    {
        if (Isolated())
            return;
        StartLoader();
        // The synchronous Get Asset comes before the bundle is loaded, so it yields null and an
        // error. The async button loads ui@common and instantiates Panel(Clone), which lets the
        // later synchronous calls succeed.
        GetAsset("ui/common", "Panel", "GameObject", "Get Asset");
        Assert.Contains(ProgressText + "Panel is null.", Screen);
        Assert.Contains("[Error] [CRAssetBundleManager] ui@common을 찾을 수 없습니다. :: ui@common : Panel", Output.ToString());

        GetAsset("ui/common", "Panel", "GameObject", "Get Asset Async");
        Assert.NotNull(Find("Panel(Clone)"));
        GetAsset("ui/common", "Badge", "Sprite", "Get Asset");
        // A Sprite is shown on an object named after the asset, and an AudioClip plays on the
        // loader's own AudioSource.
        Assert.Equal("Badge", Find("Badge").GetComponent<SpriteRenderer>().sprite.name);
        GetAsset("ui/common", "Click", "AudioClip", "Get Asset");
        Assert.True(Find("TestLoader").GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void LoadSceneWaitsForTheKeyAndSingleDropsThePreloads()
    {
        if (Isolated())
            return;
        StartLoader();
        // Field 2 holds the scene name. The additive load brings in the scene bundle and its
        // preloads, strings and ui@mainlobby@menuchild, but opens no scene until Alpha1 is
        // pressed.
        Run("field 2 MainLobby", "gui Load Scene Additive");
        RunUntil(() => Rows.Contains("scenes@mainlobby, 1"));
        EngineHost.Run(1);
        Assert.Null(Find("MainLobbyApplication"));
        Assert.Contains("strings, 1", Rows);
        Assert.Contains("ui@mainlobby@menuchild, 1", Rows);
        Run("key Alpha1");
        RunUntil(() => Find("MainLobbyApplication") != null);
        Assert.Equal("TestLoader", SceneName);

        // A single-mode load drops the previous scene's bundles but keeps strings, and it also
        // waits for Alpha1 before MainGameMode becomes the active scene.
        Run("field 2 MainGameMode", "gui Load Scene");
        RunUntil(() => Rows.Contains("scenes@maingamemode, 1"));
        Assert.Contains("strings, 1", Rows);
        Assert.DoesNotContain("ui@mainlobby@menuchild, 1", Rows);
        Assert.DoesNotContain("scenes@mainlobby, 1", Rows);
        EngineHost.Run(1);
        Assert.Equal("TestLoader", SceneName);
        Run("key Alpha1");
        RunUntil(() => SceneName == "MainGameMode");
    }

    [Fact]
    public void LoadSceneLoadsTheNamedSceneOfItsBundle()
    {
        if (Isolated())
            return;
        // One bundle holds two empty scene files, and Alpha1 must open only the one named in field
        // 2.
        StartLoaderWith(("scenes@mainlobby/MainGameMode.unity", string.Empty), ("scenes@mainlobby/MainLobby.unity", string.Empty));
        Run("field 2 MainLobby", "gui Load Scene Additive");
        RunUntil(() => Rows.Contains("scenes@mainlobby, 1"));
        EngineHost.Run(0.5f);
        Run("key Alpha1");

        // Waiting for either application object lets the assert tell which scene opened.
        RunUntil(() => Find("MainLobbyApplication") != null || Find("MainGameApplication") != null);
        Assert.Null(Find("MainGameApplication"));
    }

    [Fact]
    public void CleanAllUnloadsEveryBundle()
    {
        if (Isolated())
            return;
        StartLoader();
        Press("ui/common");
        Press("jsondata");
        Assert.Equal(2, Rows.Length);

        // Clean All empties both the rows and LoadedAssetBundles, whatever each reference count
        // was.
        Run("gui Clean All AssetBundles");

        Assert.Empty(Rows);
        Assert.Empty(CRAssetBundleManager.LoadedAssetBundles);
    }

    [Fact]
    public void ClearingTheCacheAndPrefsMakesTheNextStartAskForThePolicy()
    {
        if (Isolated())
            return;
        // The first run agrees to the policy and quits. The loader run then checks the stored
        // agreement and clears the cache and prefs, and the last run expects the policy panel
        // again.
        StartIntro();
        AgreePolicy();
        Run("quit");
        Restart(nameof(ClearInTheLoader));
    }

    void ClearInTheLoader()
    {
        StartLoader();
        Assert.Equal(1, PlayerPrefs.GetInt("PolicyAgreementPassed"));
        Run("gui Clear Cache & PlayerPrefs", "quit");
        // Clearing also removes the UnityCache folder under DataPath.
        Assert.False(Directory.Exists(Path.Combine(DataPath, "UnityCache")));
        Restart(nameof(AsksForThePolicy));
    }

    void AsksForThePolicy()
    {
        StartIntro();
        Assert.NotNull(Find("IntroApplication/View/Canvas/PolicyPanel"));
    }

    [Fact]
    public void UnloadReleasesOneReferenceOfItsRow()
    {
        if (Isolated())
            return;
        StartLoader();
        // Each load of the same bundle adds one reference and each Unload press removes one, so
        // the row goes at zero.
        Press("ui/common");
        Press("ui/common");
        Assert.Equal(new[] { "ui@common, 2" }, Rows);

        Run("gui Unload");
        EngineHost.Run(0.1f);
        Assert.Equal(new[] { "ui@common, 1" }, Rows);
        Run("gui Unload");
        EngineHost.Run(0.1f);
        Assert.Empty(Rows);
    }

    [Fact]
    public void ABundleNameThatDoesNotExistLoadsNothing()
    {
        if (Isolated())
            return;
        StartLoader();
        Press("nothing");
        // An unknown name logs the not-found error, lists no row and never completes an asset
        // load, even through the async path.
        GetAsset("nothing", "Panel", "GameObject", "Get Asset Async");

        Assert.Contains("[Error] [CRAssetBundleManager] nothing을 찾을 수 없습니다.", Output.ToString());
        Assert.DoesNotContain("Asset Load Complete", Output.ToString());
        Assert.Empty(Rows);
    }

    [Fact]
    public void AnAssetLoadEndsDone()
    {
        if (Isolated())
            return;
        StartLoader();
        Press("ui/common");
        // The generic and the Type-based overloads load from the same bundle, so both end holding
        // the same object.
        var typed = CRAssetBundleManager.LoadAssetAsync<GameObject>("ui/common", "Panel");
        var untyped = CRAssetBundleManager.LoadAssetAsync("ui/common", "Panel", typeof(GameObject));

        RunUntil(() => typed.IsDone && untyped.IsDone);
        Assert.Same(typed.asset, untyped.asset);
    }

    [Fact]
    public void ABundleSoundAskedTwiceBeforeItLoadsPlaysOnceLoaded()
    {
        if (Isolated())
            return;
        StartLoaderWith(("sounds@sfx@effect/_dependencies.txt", "mixer"), ("mixer/Mixer.txt", "mixer"));
        Press("sounds/sfx/effect");

        // The first two PlaySfx calls must raise no exceptions over the following half second. The
        // third call then plays on the Sfx source.
        CRSoundManager.PlaySfx("Sounds/Sfx/Effect", "Confusion", Vector3.zero);
        CRSoundManager.PlaySfx("Sounds/Sfx/Effect", "Confusion", Vector3.zero);
        EngineHost.Run(0.5f);
        Assert.Empty(EngineHost.Exceptions);
        CRSoundManager.PlaySfx("Sounds/Sfx/Effect", "Confusion", Vector3.zero);
        Assert.True(Find("SoundManager/Sfx").GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void AnAssetThatIsNotInItsBundleIsNull()
    {
        if (Isolated())
            return;
        StartLoader();
        // jsondata loads but holds no asset named Nothing, so the screen reports null and nothing
        // is instantiated.
        GetAsset("jsondata", "Nothing", "GameObject", "Get Asset Async");

        Assert.Contains(ProgressText + "Nothing is null.", Screen);
        Assert.Null(Find("Nothing(Clone)"));
    }

    [Fact]
    public void ASceneLoadWhosePreloadFailsStops()
    {
        if (Isolated())
            return;
        StartLoader();
        // With the cache cleared and the base pointing at a missing folder, the strings preload
        // fails. The scene bundle is then never logged and the loader scene stays active even
        // after Alpha1.
        Run("gui Clear Cache & PlayerPrefs");
        UseServer(Path.Combine(DataPath, "nowhere"));
        Run("field 2 MainLobby", "gui Load Scene");
        EngineHost.Run(1);
        Run("key Alpha1");
        EngineHost.Run(1);

        Assert.Contains("[Error] [CRAssetBundleManager] (strings) Couldn't open file", Output.ToString());
        Assert.DoesNotContain("scenes@mainlobby", Output.ToString().Split("Initial Download Done.")[1]);
        Assert.Equal("TestLoader", SceneName);
    }
}
