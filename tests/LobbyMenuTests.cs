/*
 * Tests of the lobby menu drive the game from a first start, as a guest or with Google sign-in,
 * into the MainLobby scene. They open windows with notify, click and send commands, then check
 * scene objects, User and GameData state, PlayerPrefs and the log output. The helpers at the top
 * cover the shared steps: reaching the lobby, opening the menu or one of its sub-windows, and
 * clicking attendance buttons or mailbox rows. Several tests change server replies through
 * LambdaService.SetReply or sign-in lifetimes before acting. Two carry on after Restart in a
 * follow-up method named by nameof, where the saved state is checked again.
 */
using System;
using System.Linq;
using System.Threading;
using AwsBackend;
using Facebook.Unity;
using GooglePlayGames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The lobby menu and its windows (M30-M42) with the mailbox, reconnect, sound and guest id beneath
/// them (B8, B12, B14, B18), each from the start as a player meets it.
/// </summary>
public class LobbyMenuTests : GameTest
{
    /// <summary>
    /// Scene paths are built by concatenation: Sub ends in a slash so window names append directly,
    /// and the "(Clone)" suffix matches the names Unity gives to instantiated prefab copies.
    /// </summary>
    const string Menu = "MainLobbyApplication/View/UI Canvas/MainLobby/UIMenuPanel";
    const string Sub = Menu + "/SubWindow/";
    const string Attendance = Menu + "/Window/Attendance/Window/Buttons";
    const string Settings = Sub + "SettingWindow(Clone)";
    const string Options = Settings + "/Window/UIContent/";
    const string Mail = Sub + "PostWindow(Clone)/Window/";
    const string Rows = Mail + "UIContent/Scroll View/Viewport/Content";
    const string ResetInput = "ResetDataWindow(Clone)/Window/InputButton/TextMeshPro - InputField/Text Area/Text";
    /// <summary>
    /// Clicks the first button of the alert window; the tests run it to answer each alert or
    /// confirmation before going on.
    /// </summary>
    const string Ok = "click " + Alert + "/Window/Buttons/Button0";

    /// <summary>
    /// Expected texts are fetched by id through OMTUtility.GetGameString, so the assertions don't
    /// hold fixed wording.
    /// </summary>
    static string Game(ulong id) => OMTUtility.GetGameString(id);

    /// <summary>
    /// Unlike a null-conditional lookup, a missing object makes the test throw here instead of
    /// yielding null.
    /// </summary>
    static T Get<T>(string path) => Find(path).GetComponent<T>();

    /// <summary>
    /// A first start as a guest, into the lobby.
    /// </summary>
    protected void ToLobby()
    {
        FirstStartAsGuest();
        EnterLobby();
        EngineHost.Run(0.5f);
    }

    /// <summary>
    /// A first start signed in with Google, into the lobby.
    /// </summary>
    protected void ToLobbyWithGoogle()
    {
        StartIntro();
        AgreePolicy();
        SignIn("Google");
        DownloadBundles();
        EnterLobby();
        EngineHost.Run(0.5f);
    }

    /// <summary>
    /// With no window, only the menu opens; otherwise the sub-window's own button notification
    /// follows, built from names such as "coupon" or "ranking".
    /// </summary>
    protected void OpenMenu(string window = null)
    {
        Run("notify lobby.menu.button@click");
        if (window != null)
        {
            Run("notify menu." + window + ".button@click");
        }
    }

    /// <summary>
    /// The attendance element of the index, clicked as the player does.
    /// </summary>
    protected void ClickAttendance(int index)
    {
        // Invoking onClick directly fires the handler even when the button isn't interactable,
        // which the locked-reward test relies on to show that such a click gives nothing.
        Find(Attendance).transform.GetChild(index).GetComponent<Button>().onClick.Invoke();
        EngineHost.Step();
    }

    protected void ClickRow(int index = 0)
    {
        // SendMessage calls OnClickPostElementReceive on the row object at that child index, which
        // is the first row by default.
        Find(Rows).transform.GetChild(index).SendMessage("OnClickPostElementReceive");
        EngineHost.Step();
    }

    [Fact]
    public void MenuOpensEachSubWindowAndBackClosesIt()
    {
        if (Isolated())
            return;
        ToLobby();
        OpenMenu();
        Assert.NotNull(Find("MainLobbyApplication/View/UI Canvas/MainLobby/BackgroundWall"));

        // Each sub-window takes the menu's place: while it is open it is the only child of
        // SubWindow and the menu's Window is gone, and exit brings the Window back.
        foreach (string window in new[] { "guide", "story", "creater", "setting", "post", "ranking", "coupon" })
        {
            Run("notify menu." + window + ".button@click");
            Assert.Equal(1, Find(Menu + "/SubWindow").transform.childCount);
            Assert.Null(Find(Menu + "/Window"));
            Run("notify lobby.menu.exit.button@click");
            Assert.NotNull(Find(Menu + "/Window"));
        }
        Run("notify menu.creater.button@click", "send \"" + Sub + "CreatorsWindow(Clone)\" OnHonoraryMembers false");
        Assert.Null(Find(Sub + "CreatorsWindow(Clone)/_honoraryMemberScrollView"));
        Run("notify lobby.menu.exit.button@click", "notify menu.guide.button@click", "send \"" + Sub + "GuideWindow(Clone)/Window/UIContent/Links/navercafe\" OnPointerClick");
        Assert.Equal(new[] { "http://cafe.naver.com/examplestudio" }, EngineHost.OpenedURLs);

        // The first exit closes the guide window and the second closes the menu, taking the
        // background wall with it.
        Run("notify lobby.menu.exit.button@click", "notify lobby.menu.exit.button@click");
        Assert.Null(Find(Menu));
        Assert.Null(Find("MainLobbyApplication/View/UI Canvas/MainLobby/BackgroundWall"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void AttendanceRewardsArePostedAndTheListStartsOverWhenAllAreTaken()
    {
        if (Isolated())
            return;
        ToLobby();
        OpenMenu();
        ClickAttendance(0);

        Assert.True(User.Instance.ReceivedAttendanceRewards[0]);
        // Taking the first reward posts it to the mailbox with a title formatted from day 1, shows
        // the reward alert and locks that button.
        Assert.Equal(string.Format(Game(105000006), 1), User.Instance.PostList.Single().title);
        Assert.Contains(Game(105000004), Screen);
        Assert.False(Find(Attendance).transform.GetChild(0).GetComponent<Button>().interactable);

        Run(Ok);
        // Setting the count to the number of rewards makes every remaining button claimable, so
        // the loop takes rewards 1 to the last and answers each alert.
        User.Instance.AttendanceCount = GameData.Instance.AttendanceRewards.Count;
        for (int i = 1; i < GameData.Instance.AttendanceRewards.Count; i++)
        {
            ClickAttendance(i);
            Run(Ok);
        }
        // One post per reward is kept, and taking the last reward clears every received flag and
        // the count, so the list starts over.
        Assert.Equal(GameData.Instance.AttendanceRewards.Count, User.Instance.PostList.Count);
        Assert.DoesNotContain(true, User.Instance.ReceivedAttendanceRewards);
        Assert.Equal(0, User.Instance.AttendanceCount);
    }

    [Fact]
    public void AnAttendanceRewardNotReachedOrAlreadyTakenGivesNothing()
    {
        if (Isolated())
            return;
        ToLobby();
        OpenMenu();
        // On a first start only the first day is reached, so button 1 is locked; clicking it
        // anyway adds no post and raises no alert.
        Assert.False(Find(Attendance).transform.GetChild(1).GetComponent<Button>().interactable);
        ClickAttendance(1);
        Assert.Empty(User.Instance.PostList);
        Assert.Null(Find(Alert));

        ClickAttendance(0);
        Run(Ok);
        ClickAttendance(0);
        Assert.Single(User.Instance.PostList);
        Assert.Null(Find(Alert));
    }

    [Fact]
    public void CouponInputCopiesTheKeyboardTextAndConfirmReadsIt()
    {
        if (Isolated())
            return;
        ToLobby();
        OpenMenu("coupon");
        // The keyboard command supplies the text, and the input button copies it into the field's
        // label.
        Run("keyboard SPRING2017", "notify coupon.input.button@click", "wait 0.1");
        Assert.Equal("SPRING2017", Get<TextMeshProUGUI>(Sub + "CouponWindow(Clone)/Window/InputButton/Text").text);

        Run("notify coupon.confirm.button@click");
        // Confirming writes the entered code to the log after a "[Log] " prefix.
        Assert.Contains("[Log] SPRING2017", Output.ToString());
    }

    [Fact]
    public void ACouponConfirmedWithAnEmptyFieldOnlyPrintsIt()
    {
        if (Isolated())
            return;
        ToLobby();
        OpenMenu("coupon");
        Run("notify coupon.confirm.button@click");

        // With an empty field the log line is the prefix followed straight by a newline, and
        // neither an alert nor an exception follows.
        Assert.Contains("[Log] " + Environment.NewLine, Output.ToString());
        Assert.Null(Find(Alert));
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// The first attendance reward taken, then the mailbox opened.
    /// </summary>
    protected void ToMailWithAReward()
    {
        ToLobby();
        OpenMenu();
        ClickAttendance(0);
        Run(Ok, "notify menu.post.button@click");
    }

    [Fact]
    public void MailTabsListThePostsAndAReceivedPostDeliversItsPackages()
    {
        if (Isolated())
            return;
        ToMailWithAReward();
        string row = Rows + "/UIPostElement(Clone)/";
        Assert.Equal(string.Format(Game(105000139), 60), Get<TextMeshProUGUI>(row + "Texts/Deadline").text);
        // The attendance reward is a normal post, so the guild tab shows no row and the normal tab
        // brings the row back with its receive button.
        Run("click \"" + Mail + "ToggleGroupTab/ToggleGuild\"");
        Assert.Null(Find(row));
        Run("click \"" + Mail + "ToggleGroupTab/ToggleNormal\"");
        Assert.NotNull(Find(row + "Button"));

        // Receiving the row marks the post received, leaves 10 gems and removes the row's button;
        // the alert joins two strings with a space, the second formatted with 10.
        ClickRow();
        Assert.Equal(10, User.Instance.Gem);
        Assert.True(User.Instance.PostList[0].isReceived);
        Assert.Contains(Alert + "/Window/MessageText: " + Game(100010005) + " " + string.Format(Game(100010038), 10), Screen);
        Assert.Null(Find(row + "Button"));
    }

    [Fact]
    public void APostAlreadyReceivedOrNoLongerThereGivesTheFailureAlert()
    {
        if (Isolated())
            return;
        ToMailWithAReward();
        ClickRow();
        Run(Ok);
        ClickRow();
        Assert.Contains(Alert + "/Window/MessageText: " + Game(105000180), Screen);
        Run(Ok);

        // After DeletePost(0) the row is still on screen, so clicking it reaches a post that is
        // gone and gives the same alert; the gems stay at 10, so neither failed attempt paid out.
        User.Instance.DeletePost(0);
        ClickRow();
        Assert.Contains(Alert + "/Window/MessageText: " + Game(105000180), Screen);
        Assert.Equal(10, User.Instance.Gem);
    }

    [Fact]
    public void TheMailboxKeepsFiftyDropsExpiredAndUntitledPostsAndSavesThem()
    {
        if (Isolated())
            return;
        ToLobby();
        var user = User.Instance;
        // A post with an empty title or an empty sender is dropped, so the list stays empty.
        user.OnPostReceive(UserPost.Category.Normal, 1, "sender", string.Empty, new ulong[0], new int[0], DateTime.Now.AddDays(1));
        user.OnPostReceive(UserPost.Category.Normal, 1, string.Empty, "title", new ulong[0], new int[0], DateTime.Now.AddDays(1));
        Assert.Empty(user.PostList);
        // One post more than MaxPostCount is sent, and post1 expired a second ago; the list stops
        // at the limit with post1, the expired post, still at the front.
        for (int i = 0; i < User.MaxPostCount + 1; i++)
        {
            user.OnPostReceive(UserPost.Category.Guild, 1, "sender", "post" + i, new ulong[0], new int[0], DateTime.Now.AddSeconds(i == 1 ? -1 : 60));
        }
        Assert.Equal(User.MaxPostCount, user.PostList.Count);
        Assert.Equal("post1", user.PostList[0].title);

        // Opening the mailbox drops the expired post, so post2 moves to the front.
        OpenMenu("post");
        Assert.Equal("post2", user.PostList[0].title);
        Run("notify lobby.menu.exit.button@click");
        // Claiming attendance adds a system post to the full list, and Restart hands that last
        // title to MailboxAfterRestart.
        ClickAttendance(0);
        Restart(nameof(MailboxAfterRestart), user.PostList.Last().title);
    }

    /// <summary>
    /// Runs after the restart with the title passed by the test: the list must still hold
    /// MaxPostCount posts and end with that system post.
    /// </summary>
    void MailboxAfterRestart(string systemPost)
    {
        Assert.Equal(User.MaxPostCount, User.Instance.PostList.Count);
        Assert.Equal(systemPost, User.Instance.PostList.Last().title);
    }

    [Fact]
    public void AfterTheRankingAndAQuitAClaimedPostStaysClaimedWithItsGemsAndTheNextDayCountsTwo()
    {
        if (Isolated())
            return;
        ToLobby();
        OpenMenu("ranking");
        // The ranking is opened and closed first, then the first reward is claimed and received
        // from the mailbox before the quit.
        Run("wait 0.1", "notify lobby.menu.exit.button@click");
        ClickAttendance(0);
        Run(Ok, "notify menu.post.button@click");
        ClickRow();
        Run(Ok, "quit");
        Restart(nameof(TheNextDay));
    }

    void TheNextDay()
    {
        // Rewrites every copy of today's short date in the saved JSON as yesterday's, so ComeBack
        // meets a save that is a day old; the match depends on the save writing dates in the same
        // culture format as ToString("d").
        PlayerPrefs.SetString("SavedJson", PlayerPrefs.GetString("SavedJson").Replace(DateTime.Now.ToString("d"), DateTime.Now.AddDays(-1).ToString("d")));
        ComeBack();
        // The claimed reward and its received post survive the quit along with the 10 gems, and
        // day two's reward at index 1 can now be taken.
        Assert.True(User.Instance.ReceivedAttendanceRewards[0]);
        OpenMenu("post");
        Assert.Null(Find(Rows + "/UIPostElement(Clone)/Button"));
        Assert.Equal(10, User.Instance.Gem);

        Run("notify lobby.menu.exit.button@click");
        ClickAttendance(1);
        Assert.True(User.Instance.ReceivedAttendanceRewards[1]);
    }

    const string Ranks = Sub + "RankWindow(Clone)/Window/UIContent/RankElementGroup";

    /// <summary>
    /// Reads the named text child of the given row under the rank group; both the row and the child
    /// must exist, or the lookup throws.
    /// </summary>
    static string RankRow(int row, string text) => Find(Ranks).transform.GetChild(row).Find(text).GetComponent<TextMeshProUGUI>().text;

    [Fact]
    public void RankingShowsTheOwnRankAndTheTopTenThenTheSavedCopy()
    {
        if (Isolated())
            return;
        ToLobby();
        OpenMenu("ranking");
        EngineHost.Run(0.1f);
        Assert.Equal("1", RankRow(0, "Rank"));
        Assert.Equal(User.Instance.UserName, RankRow(1, "Name"));
        Assert.Equal("1", RankRow(1, "Level"));
        Assert.Equal(Game(100010112), Get<TextMeshProUGUI>(Sub + "RankWindow(Clone)/Window/UIContent/ItemTitle/Title0").text);

        // The "[7]" reply is the one the failure test treats as a refusal; here the saved copy
        // from the first opening still fills the rows.
        LambdaService.SetReply("ShowRankInfo", "[7]");
        Run("notify lobby.menu.exit.button@click", "notify menu.ranking.button@click");
        Assert.Equal("1", RankRow(0, "Rank"));
        Assert.Equal(User.Instance.UserName, RankRow(1, "Name"));

        // A name outside the basic plane comes as two escaped halves.
        User.Instance.Level = 2;
        LambdaService.SetReply("ShowRankInfo", "[1,[\"Ace\\ud83d\\ude00\",2,1]]");
        Run("notify lobby.menu.exit.button@click", "notify menu.ranking.button@click", "wait 0.1");
        // The escapes form a UTF-16 surrogate pair, which must come out as the single code point
        // U+1F600.
        Assert.Equal("Ace\U0001F600", RankRow(1, "Name"));
    }

    [Fact]
    public void AFailedRankingReplyShowsTheSavedCopyOrElseAnAlert()
    {
        if (Isolated())
            return;
        ToLobby();
        LambdaService.SetReply("ShowRankInfo", "[7]");
        OpenMenu("ranking");
        EngineHost.Run(0.1f);
        // With no saved copy yet, the failure gives an alert, and answering it closes the ranking
        // window.
        Assert.Contains(Alert + "/Window/MessageText: " + Game(105020024), Screen);
        Run(Ok);
        Assert.Null(Find(Sub + "RankWindow(Clone)"));

        // Clearing the override with null lets one opening succeed and leave a saved copy; the
        // next failure then shows that copy, with Level still 1 even though User.Level is now 2.
        LambdaService.SetReply("ShowRankInfo", null);
        Run("notify menu.ranking.button@click", "wait 0.1", "notify lobby.menu.exit.button@click");
        User.Instance.Level = 2;
        LambdaService.SetReply("ShowRankInfo", "[7]");
        Run("notify menu.ranking.button@click", "wait 0.1");
        Assert.Null(Find(Alert));
        Assert.Equal("1", RankRow(0, "Rank"));
        Assert.Equal("1", RankRow(1, "Level"));
    }

    [Fact]
    public void VolumeSlidersStoreTheVolumesAndTheSoundFollows()
    {
        if (Isolated())
            return;
        ToLobby();
        OpenMenu("setting");
        Assert.Equal(100, Get<Slider>(Options + "BgmVolume/VolumeSlider").value);
        Run("set \"" + Options + "BgmVolume/VolumeSlider\" 40", "set \"" + Options + "SfxVolume/VolumeSlider\" 25");

        // Sliders run to 100 and their values are stored divided by 100, so 40 gives 0.4 and 25
        // gives 0.25; the default of 1 makes a missing key fail, and the checks allow three
        // decimals.
        Assert.Equal(0.4f, PlayerPrefs.GetFloat("BgmVolume", 1), 3);
        Assert.Equal(0.25f, PlayerPrefs.GetFloat("SfxVolume", 1), 3);
        Assert.Equal(0.4f, Get<AudioSource>("SoundManager/Bgm").volume, 3);
        Assert.Equal(0.25f, CRSoundManager.SfxVolume, 3);
    }

    [Fact]
    public void SettingTogglesStoreTheOneTurnedOnAndSleepFollows()
    {
        if (Isolated())
            return;
        ToLobby();
        OpenMenu("setting");
        Assert.True(Get<Toggle>(Options + "AutoSleep/ToggleGroupTab/ToggleOn").isOn);
        Run("click \"" + Options + "Vibration/ToggleGroupTab/ToggleOff\"", "click \"" + Options + "Push/ToggleGroupTab/ToggleOn\"",
            "click \"" + Options + "AutoSleep/ToggleGroupTab/ToggleOff\"");

        // Each default differs from the expected value, so an unwritten key fails the check;
        // turning sleep prevention off hands the timeout back to the system setting.
        Assert.Equal(0, PlayerPrefs.GetInt("Vibration", 1));
        Assert.Equal(1, PlayerPrefs.GetInt("PushNotification", 0));
        Assert.Equal(0, PlayerPrefs.GetInt("PreventSleep", -1));
        Assert.Equal(SleepTimeout.SystemSetting, UnityEngine.Screen.sleepTimeout);

        // After ToggleOff, the first click on ToggleOn leaves PreventSleep at 0; only the second
        // click stores 1 and sets NeverSleep.
        Run("click \"" + Options + "AutoSleep/ToggleGroupTab/ToggleOn\"");
        Assert.Equal(0, PlayerPrefs.GetInt("PreventSleep", -1));
        Run("click \"" + Options + "AutoSleep/ToggleGroupTab/ToggleOn\"");
        Assert.Equal(1, PlayerPrefs.GetInt("PreventSleep", -1));
        Assert.Equal(SleepTimeout.NeverSleep, UnityEngine.Screen.sleepTimeout);
    }

    [Fact]
    public void EnvironmentToggleChangesTheLobbyEffect()
    {
        if (Isolated())
            return;
        ToLobby();
        OpenMenu("setting");
        string toggles = Options + "EnvironmentEffect/ToggleGroupTab/";
        Assert.True(Get<Toggle>(toggles + "ToggleHigh").isOn);
        Assert.NotNull(Find("MainLobbyApplication/View/EnvironmentEffect/High"));
        Run("click \"" + toggles + "ToggleOff\"");

        Assert.Equal(2, PlayerPrefs.GetInt("Environment", -1));
        Assert.Null(Find("MainLobbyApplication/View/EnvironmentEffect/High"));
        Assert.NotNull(Find("MainLobbyApplication/View/EnvironmentEffect/Off"));
    }

    [Fact]
    public void SwitchingToGooglePlayKeepsTheGuestIdAndStartsTheIntroSignedIn()
    {
        if (Isolated())
            return;
        ToLobby();
        string guest = AwsManager.Instance.UserID;
        OpenMenu("setting");
        // Ok confirms the switch, and the wait ends only when Intro has a new initialized account;
        // the guest id stays stored under GuestAccountId.
        Run("notify settings.googleplay@click", Ok);
        RunUntil(() => SceneName == "Intro" && AwsManager.Instance.Initialized && AwsManager.Instance.UserID != guest);

        Assert.Equal("Google", PlayerPrefs.GetString("LoginMode", null));
        Assert.Equal(guest, PlayerPrefs.GetString("GuestAccountId", null));
        Assert.True(GoogleLoginView.Instance.IsLogined);
    }

    [Fact]
    public void SwitchingToFacebookStartsTheIntroSignedIn()
    {
        if (Isolated())
            return;
        ToLobby();
        string guest = AwsManager.Instance.UserID;
        OpenMenu("setting");
        Run("notify settings.facebook@click", Ok);
        RunUntil(() => SceneName == "Intro" && AwsManager.Instance.Initialized && AwsManager.Instance.UserID != guest);

        Assert.Equal("Facebook", PlayerPrefs.GetString("LoginMode", null));
        Assert.Equal(guest, PlayerPrefs.GetString("GuestAccountId", null));
        Assert.True(FacebookLoginHelper.IsLoggedIn);
    }

    [Fact]
    public void AFacebookSignInThatKeepsFailingAlertsOnTheThirdErrorAndStillSavesFacebook()
    {
        if (Isolated())
            return;
        ToLobby();
        // Every Facebook sign-in fails with this error, whose text the alert shows while the scene
        // is still MainLobby; after Ok the game still goes to Intro with Facebook saved.
        FB.LoginError = "Network unreachable";
        OpenMenu("setting");
        Run("notify settings.facebook@click", Ok);
        RunUntil(() => Find(Alert) != null);

        Assert.Contains(Alert + "/Window/TitleText: " + Text(1900030043), Screen);
        Assert.Contains(Alert + "/Window/MessageText: Network unreachable", Screen);
        Assert.Equal("MainLobby", SceneName);
        Run(Ok);
        RunUntil(() => SceneName == "Intro");
        Assert.Equal("Facebook", PlayerPrefs.GetString("LoginMode", null));
    }

    [Fact]
    public void LogOutReturnsToTheLoginChoice()
    {
        if (Isolated())
            return;
        ToLobby();
        OpenMenu("setting");
        Run("send \"" + Settings + "\" LogOutPopUp", Ok);
        RunUntil(() => Find("IntroApplication/View/Canvas/SelectLogin") != null);

        // Log out stores the string "Null" instead of removing the key; because the default passed
        // is null, an absent key would not match.
        Assert.Equal("Null", PlayerPrefs.GetString("LoginMode", null));
    }

    [Fact]
    public void ResetDataTakesOnlyThePhraseAndStartsAFreshAccount()
    {
        if (Isolated())
            return;
        ToLobby();
        string account = AwsManager.Instance.UserID;
        OpenMenu("setting");
        // The phrase is typed with a space before and after it, and Confirm is still enabled, so
        // the surrounding spaces don't count.
        Run("send \"" + Settings + "\" OnInitializationData", Ok, "set \"" + ResetInput + "\"  " + Game(100010124) + " ");
        Assert.True(Get<Button>("ResetDataWindow(Clone)/Window/Buttons/Confirm").interactable);

        // A reset the server refuses says so and stays in the lobby.
        LambdaService.SetReply("ResetUserInfo", "-1");
        Run("send ResetDataWindow(Clone) OnConfirmButton", "wait 0.5");
        Assert.Equal("MainLobby", SceneName);
        Assert.Contains(Alert + "/Window/MessageText: " + Game(105000201), Screen);
        Run(Ok);
        LambdaService.SetReply("ResetUserInfo", null);

        Run("send ResetDataWindow(Clone) OnConfirmButton");
        RunUntil(() => SceneName == "Intro" && AwsManager.Instance.Initialized);

        Assert.False(User.Instance.IsAutoMode);
        // Split yields one more piece than there are matches, so "a X b X c" gives three pieces
        // and two lines naming the old account.
        Assert.Equal(2, Output.ToString().Split("AwsManager : new account " + account).Length - 1);
    }

    [Fact]
    public void AResetPhraseTypedWrongLeavesConfirmOff()
    {
        if (Isolated())
            return;
        ToLobby();
        OpenMenu("setting");
        // One extra character after the phrase keeps Confirm disabled and its text gray.
        Run("send \"" + Settings + "\" OnInitializationData", Ok, "set \"" + ResetInput + "\" " + Game(100010124) + "x");

        Assert.False(Get<Button>("ResetDataWindow(Clone)/Window/Buttons/Confirm").interactable);
        Assert.Equal(Color.gray, Get<TextMeshProUGUI>("ResetDataWindow(Clone)/Window/Buttons/Confirm/Text").color);
    }

    [Fact]
    public void TheAgitShowsTheEquippedPetsAndStaysOpenBehindOtherScreens()
    {
        if (Isolated())
            return;
        ToLobby();
        const string agit = "MainLobbyApplication/View/UI Canvas/MainLobby/AgitPanel/";
        // Only slot 0 gets a pet, so slot A plays that pet's animator and slot B is absent; the
        // lobby's environment effect is hidden while the agit is open.
        User.Instance.EquippedPetArray[0] = 400010001;
        Run("notify lobby.personalagit.button@click");
        Assert.Equal("0405010001", Get<Animator>(agit + "PetSlot/A").runtimeAnimatorController.name);
        Assert.Null(Find(agit + "PetSlot/B"));
        Assert.Null(Find("MainLobbyApplication/View/EnvironmentEffect"));

        // The inventory hides the agit's buttons and back restores them, so the agit stays open
        // underneath.
        Run("notify lobby.inventory.button@click");
        Assert.Null(Find(agit + "Buttons"));
        Run("notify lobby.backbutton@click");
        Assert.NotNull(Find(agit + "Buttons"));

        Run("notify lobby.personalagit.exit.button@click");
        Assert.Null(Find(agit));
        Assert.NotNull(Find("MainLobbyApplication/View/EnvironmentEffect"));
    }

    [Fact]
    public void CallsQueuedWhileSignedOutReplayInOrderAfterAFailedRenewal()
    {
        if (Isolated())
            return;
        ToLobbyWithGoogle();
        GoogleLoginView.Instance.LogOut();
        // A negative lifetime makes each new ID token expired at once, so the silent renewal
        // fails.
        PlayGamesPlatform.IdTokenLifetime = TimeSpan.FromSeconds(-1);

        OpenMenu("ranking");
        bool rankedFirst = false;
        // This call is made while signed out, after the ranking window's own request; the callback
        // records whether that earlier request had already filled row 0 when the callback ran.
        AwsManager.Instance.InvokeLambda("ShowRankInfo", "{\"AccountId\":\"" + AwsManager.Instance.UserID + "\", \"Level\":1}",
            (string reply) => rankedFirst = RankRow(0, "Rank") == "1");
        RunUntil(() => Output.ToString().Contains("[Reconnection] AWS Login Failed."));
        Assert.Equal(0, Time.timeScale);
        Assert.Null(Find(Ranks + "/UIRankElement(Clone)/Name"));

        // A one-hour lifetime lets the retry succeed, and rankedFirst then shows that the queued
        // calls ran in the order they were made.
        PlayGamesPlatform.IdTokenLifetime = TimeSpan.FromHours(1);
        RunUntil(() => !UIReconnectWindow.InReconnectProcess && Time.timeScale == 1);
        EngineHost.Run(0.1f);
        Assert.True(rankedFirst);
        Assert.Equal(User.Instance.UserName, RankRow(1, "Name"));
    }

    [Fact]
    public void ASignInCancelledDuringAReconnectIsAskedAgain()
    {
        if (Isolated())
            return;
        ToLobbyWithGoogle();
        string account = AwsManager.Instance.UserID;
        GoogleLoginView.Instance.LogOut();
        // The silent renewal and the first sign-in it asks for fail; the player signs in at the second.
        PlayGamesPlatform.SignInsToFail = 2;

        OpenMenu("ranking");
        // The reconnect still ends with time running and the same account id, so the cancelled
        // sign-in did not start a new account.
        RunUntil(() => !UIReconnectWindow.InReconnectProcess && Time.timeScale == 1);
        Assert.Contains("GoogleLoginView : login failed", Output.ToString());
        Assert.Equal(account, AwsManager.Instance.UserID);
    }
}
