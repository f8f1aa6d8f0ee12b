/*
 * Drives the Intro scene through the GameTest helpers, one player path per test. Each Fact opens
 * with Isolated: in the test runner it reruns the same method in a fresh load of the game and
 * returns true, so the outer call just returns; inside that load it returns false and the body
 * runs. Tests that check what a later start remembers pass Restart the name of a private
 * continuation, which runs in another fresh load on the same data folder, so statics start over
 * while stored data remains. Assertions read the rendered Screen text, GameObject paths,
 * PlayerPrefs and the static state of the game's managers.
 */
using System.IO;
using System.Linq;
using Facebook.Unity;
using GooglePlayGames;
using LorsaRio.AssetBundles;
using UnityEngine;
using Xunit;

/// <summary>
/// The Intro scene's jobs (I1-I14), each from the start as a player meets it.
/// </summary>
public class IntroTests : GameTest
{
    const string Policy = "IntroApplication/View/Canvas/PolicyPanel";
    const string SelectLogin = "IntroApplication/View/Canvas/SelectLogin";
    const string Loading = "IntroApplication/View/AssetLoading/ScenarioImage";

    /// <summary>
    /// The bytes of every bundle a server folder holds, less its main manifest bundle.
    /// </summary>
    static long BundleBytes(string server)
    {
        string platform = Path.Combine(server, GameHost.Platform);
        // GetFiles is not recursive, so only the files directly in server/<Platform> count. The
        // file named after the platform itself is subtracted: with bundles of 100 and 200 bytes
        // plus a 10-byte platform file, 310 - 10 = 300. FileInfo.Length throws
        // FileNotFoundException if that platform file is absent.
        return Directory.GetFiles(platform).Sum(f => new FileInfo(f).Length) - new FileInfo(Path.Combine(platform, GameHost.Platform)).Length;
    }

    [Fact]
    public void BootLoadsTheBuiltInStringsAndAsksForThePolicy()
    {
        // The outer run returns here after the isolated run finishes, and rethrows any failure
        // from it.
        if (Isolated())
            return;
        StartIntro();

        // StartIntro has advanced only 0.5 s. By then the first scenario text is shown, the policy
        // is asked for, and no GaugeUI exists yet. No exception has been recorded.
        Assert.Contains(Loading + "/ScenarioText: " + Text(1900030020), Screen);
        Assert.NotNull(Find(Policy));
        Assert.Null(Find(Loading + "/GaugeUI"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void PolicyAgreementIsStoredAndOpensTheLoginChoice()
    {
        if (Isolated())
            return;
        StartIntro();
        // The extra second shows that the login choice waits for the agreement and not for a
        // timer.
        EngineHost.Run(1);
        Assert.Null(Find(SelectLogin));

        AgreePolicy();
        EngineHost.Run(0.1f);

        Assert.Equal(1, PlayerPrefs.GetInt("PolicyAgreementPassed"));
        Assert.NotNull(Find(SelectLogin));
        Assert.Contains(Text(1900030002), Screen);
    }

    [Fact]
    public void LoginLabelsComeFromTheBuiltInStrings()
    {
        if (Isolated())
            return;
        StartIntro();
        AgreePolicy();
        EngineHost.Run(0.1f);

        Assert.Contains(SelectLogin + "/LoginView/Title: " + Text(1900030016), Screen);
        Assert.Contains(SelectLogin + "/LoginView/Layout/Google/Label: " + Text(1900030017), Screen);
        Assert.Contains(SelectLogin + "/LoginView/Layout/Guest/Label: " + Text(1900030018), Screen);
        Assert.Contains(SelectLogin + "/LoginView/Layout/Facebook/Label: " + Text(1900030019), Screen);
    }

    [Fact]
    public void GoogleSignInStartsTheCloudAndReportsScores()
    {
        if (Isolated())
            return;
        StartIntro();
        AgreePolicy();
        SignIn("Google");

        Assert.True(GoogleLoginView.Instance.IsLogined);
        Assert.Null(Find(SelectLogin));
        Assert.Equal("Google", PlayerPrefs.GetString("LoginMode"));
        Assert.False(string.IsNullOrEmpty(AwsManager.Instance.UserID));
        Assert.Equal(2, PlayGamesPlatform.Instance.ReportedScores.Count);
        Assert.True(GoogleLoginView.Instance.AutoFetchTokenOn);
    }

    [Fact]
    public void FacebookSignInStartsTheCloud()
    {
        if (Isolated())
            return;
        StartIntro();
        AgreePolicy();
        SignIn("Facebook");

        Assert.True(FacebookLoginHelper.IsLoggedIn);
        Assert.Equal("Facebook", PlayerPrefs.GetString("LoginMode"));
        Assert.False(string.IsNullOrEmpty(AwsManager.Instance.UserID));
    }

    [Fact]
    public void GuestSignInKeepsOneAccountAcrossStarts()
    {
        if (Isolated())
            return;
        StartIntro();
        AgreePolicy();
        SignIn("Guest");
        Assert.Equal("Guest", PlayerPrefs.GetString("LoginMode"));

        // The account id is captured in this run and handed to the continuation as an argument.
        // Restart finds the private method through its NonPublic binding flags.
        Restart(nameof(StartsAgainAs), AwsManager.Instance.UserID);
    }

    void StartsAgainAs(string account)
    {
        StartIntro();
        RunUntil(() => AwsManager.Instance.Initialized);

        // The stored agreement and login mode skip both panels, so the second start signs in by
        // itself and must reach the same UserID.
        Assert.Null(Find(Policy));
        Assert.Null(Find(SelectLogin));
        Assert.Equal(account, AwsManager.Instance.UserID);
    }

    [Fact]
    public void ALoginModeThatIsNoModeNameStopsTheIntro()
    {
        if (Isolated())
            return;
        // Set before StartIntro. The fresh data folder from Isolated would otherwise hold no login
        // mode at all.
        PlayerPrefs.SetString("LoginMode", "Nobody");
        StartIntro();
        EngineHost.Run(1);

        // Single requires exactly one recorded exception, and IsType requires its exact type, so a
        // subclass of ArgumentException would fail.
        Assert.IsType<System.ArgumentException>(EngineHost.Exceptions.Single());
        Assert.Null(Find(Policy));
        Assert.Null(Find(SelectLogin));
    }

    [Fact]
    public void BundleInitialisationReadsTheManifestAndAsksToDownload()
    {
        if (Isolated())
            return;
        ToFirstAlert();

        Assert.Equal(new[] { "en-us", "hd" }, CRAssetBundleManager.ActiveVariants);
        long size = BundleBytes(GameHost.ServerPath);
        Assert.Equal(size, CRAssetBundleManager.InitialDownloadSize);
        Assert.Contains(Alert + "/Window/TitleText: " + Text(1900030012), Screen);
        // The expected text is built from bytes / 1e6, so 2,500,000 bytes is passed to the format
        // as 2.5.
        Assert.Contains(string.Format(Text(1900030013), size / 1e6), Screen);
    }

    [Fact]
    public void QuitAtTheDownloadPromptEndsTheGame()
    {
        if (Isolated())
            return;
        ToFirstAlert();

        Run("click AlertWindow(Clone)/Window/Buttons/Button1");

        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void DownloadShowsProgressThenTheSkipButtonAndIsNotAskedAgain()
    {
        if (Isolated())
            return;
        FirstStartAsGuest();

        Assert.Contains(Loading + "/SkipButton/Text: " + Text(1900030001), Screen);
        // The download manifest is kept in PlayerPrefs as JSON. The test checks for the quoted
        // bundle names "jsondata" and "scenes@mainlobby".
        string saved = PlayerPrefs.GetString("CRAssetBundleDownloadManifest");
        Assert.Contains("\"jsondata\"", saved);
        Assert.Contains("\"scenes@mainlobby\"", saved);

        Restart(nameof(StartsWithoutAsking));
    }

    void StartsWithoutAsking()
    {
        StartIntro();
        // Waiting for the same text DownloadBundles waits for, with no alert found, shows that the
        // saved manifest skips the prompt.
        RunUntil(() => Shows(Text(1900030008)));
        Assert.Null(Find(Alert));
    }

    [Fact]
    public void AHigherMajorVersionClearsTheCacheAndDownloadsAgain()
    {
        if (Isolated())
            return;
        // A private copy of the server is built inside DataPath, so editing its manifest leaves
        // GameHost.ServerPath untouched. The copy is deleted together with the data folder.
        string server = Path.Combine(DataPath, "server");
        GameHost.BuildServer(server);
        CRAssetBundleManager.BaseDownloadURL = new System.Uri(server).AbsoluteUri;
        FirstStartAsGuest();
        string manifest = Path.Combine(server, "DownloadManifests", "DownloadManifest-" + GameHost.Platform + ".json");
        // Replace needs the exact text "majorVersion": 2 with that spacing. If the manifest is
        // formatted differently, nothing changes and the continuation fails.
        File.WriteAllText(manifest, File.ReadAllText(manifest).Replace("\"majorVersion\": 2", "\"majorVersion\": 3"));

        Restart(nameof(AsksToDownloadEverything), server);
    }

    void AsksToDownloadEverything(string server)
    {
        // The URL is set again because the new load starts every static over.
        CRAssetBundleManager.BaseDownloadURL = new System.Uri(server).AbsoluteUri;
        StartIntro();
        RunUntil(() => Find(Alert) != null);

        Assert.Contains("Caching : True", Output.ToString());
        Assert.Contains(Alert + "/Window/TitleText: " + Text(1900030012), Screen);
        // The stored major version moves to 3, and the download size is again the full bundle
        // total, so the whole cache is fetched afresh.
        Assert.Equal(3, PlayerPrefs.GetInt("CRAssetBundleMajorVersion"));
        Assert.Equal(BundleBytes(server), CRAssetBundleManager.InitialDownloadSize);
    }

    [Fact]
    public void AManifestThatFailsOffersOnlyQuit()
    {
        if (Isolated())
            return;
        // A file URI to a folder that does not exist makes the manifest request fail.
        CRAssetBundleManager.BaseDownloadURL = new System.Uri(Path.Combine(DataPath, "nowhere")).AbsoluteUri;
        ToFirstAlert();

        Assert.Contains(Alert + "/Window/TitleText: " + Text(1900030009), Screen);
        Assert.Contains(Alert + "/Window/Buttons/Button0/Text: " + Text(1900030011), Screen);
        Assert.Null(Find(Alert + "/Window/Buttons/Button1"));
        Run("click AlertWindow(Clone)/Window/Buttons/Button0");
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void ABundleThatFailsToDownloadStopsTheIntroWithItsMessage()
    {
        if (Isolated())
            return;
        string server = Path.Combine(DataPath, "server");
        GameHost.BuildServer(server);
        // Removing one bundle from the private server makes the download fail partway.
        File.Delete(Path.Combine(server, GameHost.Platform, "jsondata"));
        CRAssetBundleManager.BaseDownloadURL = new System.Uri(server).AbsoluteUri;
        ToFirstAlert();
        Run("click AlertWindow(Clone)/Window/Buttons/Button0");

        RunUntil(() => Shows(Text(1900030007)));
        // One more second after the message confirms that the skip button never appears and the
        // completion flag stays false.
        EngineHost.Run(1);
        Assert.Null(Find(Loading + "/SkipButton"));
        Assert.False(Find("IntroApplication").GetComponent<IntroApplication>().model.assetBundleDownloadComplete);
    }

    [Fact]
    public void SkipEntersTheLobbyThroughTheLoadingScene()
    {
        if (Isolated())
            return;
        FirstStartAsGuest();

        Run("click " + Loading + "/SkipButton");

        // The scene is already Loading right after the click, before any time is run.
        Assert.Equal("Loading", SceneName);
        RunUntil(() => SceneName == "MainLobby");
    }

    [Fact]
    public void NextScenarioImageShowsTheNextTextAndWraps()
    {
        if (Isolated())
            return;
        StartIntro();

        Run("send IntroApplication/View/AssetLoading NextScenarioImage");
        Assert.Contains(Text(1900030021), Screen);
        // One send shows the next text and two more bring back the first, so the checks imply a
        // cycle of three scenario texts.
        Run("send IntroApplication/View/AssetLoading NextScenarioImage", "send IntroApplication/View/AssetLoading NextScenarioImage");
        Assert.Contains(Text(1900030020), Screen);
    }

    [Fact]
    public void TitleMusicAndNeonSoundPlay()
    {
        if (Isolated())
            return;
        StartIntro();

        Run("send IntroApplication/Controller PlayTitleBGM", "send IntroApplication/Model OnNeonsignAudio");

        Assert.Equal("Intro", CRSoundManager.PlayingBgmName);
        Assert.True(Find("SoundManager/Bgm").GetComponent<AudioSource>().isPlaying);
        Assert.True(Find("SoundManager/Sfx").GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void VersionOverlayShowsTheSignInMark()
    {
        if (Isolated())
            return;
        StartIntro();
        // Single requires exactly one OnGUI label. It shows the version followed by "_" before
        // sign-in and "-" after the Google sign-in.
        Assert.Contains(Application.version + "_", EngineHost.GUILabels.Single());

        AgreePolicy();
        SignIn("Google");
        EngineHost.Run(0.1f);
        Assert.Contains(Application.version + "-", EngineHost.GUILabels.Single());
    }
}
