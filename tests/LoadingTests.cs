/*
 * Tests of the Loading scene start the game through the shared GameTest helpers, drive it with
 * scripted commands such as Run and RunUntil, and check three things: the loading screen's tip,
 * how the sign-in token is handled before the load, and the bundles and scene the load leaves
 * behind. Each test returns at once when Isolated() is true, and otherwise walks the intro steps
 * before it asserts.
 */
using System;
using System.IO;
using System.Threading;
using Facebook.Unity;
using LorsaRio.AssetBundles;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The Loading scene's jobs (L1-L3): the screen, the sign-in check and the load of the next scene.
/// </summary>
public class LoadingTests : GameTest
{
    /// <summary>
    /// Clicking this skip button after the intro steps moves the game on to the Loading scene, as
    /// the reconnect test confirms through SceneName.
    /// </summary>
    const string Skip = "click IntroApplication/View/AssetLoading/ScenarioImage/SkipButton";

    /// <summary>
    /// The null-conditional gives null for a missing object, so an assertion reports a null label
    /// instead of the lookup throwing.
    /// </summary>
    static string Label(string name) => Find("LoadingManager/" + name)?.GetComponent<TextMeshProUGUI>().text;

    [Fact]
    public void LoadingShowsABackgroundWithItsTip()
    {
        if (Isolated())
            return;
        FirstStartAsGuest();
        Run(Skip);

        string[] tips = File.ReadAllLines(Path.Combine(EngineHost.AssetsPath, "Resources/Strings/en-us/LoadingStrings.json"));
        string background = Find("LoadingManager/Background").GetComponent<Image>().sprite.name;
        string tip = tips[1 + int.Parse(background.Substring("Loading".Length))].Trim().Trim(',').Trim('"');
        Assert.Equal(tip.Replace("[Tip]", string.Empty), Label("LoadingText"));
        Assert.Equal("Tip", Label("SubLoadingText"));
    }

    [Fact]
    public void LoadingStringsThatAreNotAnArrayLeaveTheTipEmpty()
    {
        if (Isolated())
            return;
        FirstStartAsGuest();
        string assets = Path.Combine(DataPath, "Assets");
        Directory.CreateDirectory(Path.Combine(assets, "Resources/Strings/en-us"));
        File.WriteAllText(Path.Combine(assets, "Resources/Strings/en-us/LoadingStrings.json"), "{\"tip\":\"not a list\"}");
        EngineHost.AssetsPath = assets;
        Run(Skip);

        Assert.Equal(string.Empty, Label("LoadingText"));
        Assert.Contains("Invalid Loading Strings", Output.ToString());
    }

    [Fact]
    public void AnExpiredTokenIsRenewedBeforeTheLoad()
    {
        if (Isolated())
            return;
        // A one-second lifetime lets the 1100 ms sleep expire the token; the lifetime then goes
        // back to 60 days so the renewed token is still valid at the last assertion.
        FB.AccessTokenLifetime = TimeSpan.FromSeconds(1);
        StartIntro();
        AgreePolicy();
        SignIn("Facebook");
        DownloadBundles();
        string expired = AccessToken.CurrentAccessToken.TokenString;
        Thread.Sleep(1100);
        FB.AccessTokenLifetime = TimeSpan.FromDays(60);

        Assert.True(FacebookLoginHelper.IsTokenExpired());
        EnterLobby();
        Assert.NotEqual(expired, AccessToken.CurrentAccessToken.TokenString);
        Assert.False(FacebookLoginHelper.IsTokenExpired());
    }

    [Fact]
    public void AFailedRenewalReconnectsBeforeTheLoad()
    {
        if (Isolated())
            return;
        StartIntro();
        AgreePolicy();
        SignIn("Facebook");
        DownloadBundles();
        // Logging out leaves no token to renew, so entering the load fails the renewal and goes
        // down the reconnect path.
        FB.LogOut();

        Run(Skip);
        // The reconnect starts while the scene is still Loading, and the lobby opens only once it
        // completes, with time running again.
        RunUntil(() => UIReconnectWindow.InReconnectProcess);
        Assert.Equal("Loading", SceneName);
        RunUntil(() => SceneName == "MainLobby");
        Assert.Contains("[Reconnection] reconnect complete.", Output.ToString());
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void LoadPreloadsTheBundlesAndOpensTheLobby()
    {
        if (Isolated())
            return;
        FirstStartAsGuest();
        EnterLobby();
        EngineHost.Run(0.1f);

        Assert.Contains("jsondata", CRAssetBundleManager.PreloadedBundles);
        Assert.Contains("ui@mainlobby@menuchild", CRAssetBundleManager.PreloadedBundles);
        Assert.Contains("scenes@mainlobby", CRAssetBundleManager.LoadedSceneBundles);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<MainLobbyApplication>());
        Assert.NotNull(GameData.Instance.Strings);
    }
}
