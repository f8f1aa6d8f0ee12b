/*
 * Drives the lobby through the GameTest base. Each test first returns when Isolated() is true.
 * Otherwise it enters the lobby either as a brand-new guest or as a returning guest whose cloud
 * records are seeded first. It then acts through Click and Run commands on scene paths, or through
 * Notify and SendMessage. It asserts on text found at those paths, on User.Instance and
 * GameData.Instance, and on records read back through UserTables. Server behaviour is steered
 * through LambdaService.SetReply and DummyServer times. One test runs a separate Player process,
 * and another continues after a Restart in OwnsThePetBought.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Amazon.DynamoDBv2.Model;
using AwsBackend;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// The lobby's base (M1-M12: entry, notice, reminders, back key, entry to the game, badges, busy
/// overlay, the pet screen) and the user state beneath it (B1-B5, B19), from the start as a player
/// meets them.
/// </summary>
public class MainLobbyTests : GameTest
{
    /// <summary>
    /// Scene-hierarchy paths that Find, Click and TextAt resolve; tests append child names to them.
    /// </summary>
    protected const string Lobby = "MainLobbyApplication/View/UI Canvas/MainLobby";
    protected const string PetScreen = "MainLobbyApplication/View/UI Canvas/PetLobby";
    protected const string Notice = "NoticeWindow(Clone)";
    /// <summary>
    /// Keys into GameData.Instance.Pets: Pupper is the pet the pet screen shows first, DragonChick
    /// is the second entry of the type-A list, and PetCoinPet is the one shown first on the type-B
    /// tab.
    /// </summary>
    protected const ulong Pupper = 400010001;
    protected const ulong DragonChick = 400010006;
    protected const ulong PetCoinPet = 400020001;

    /// <summary>
    /// Expected texts come from the same string table the UI reads, so assertions hold in whatever
    /// language that table holds.
    /// </summary>
    protected static string Game(ulong id) => OMTUtility.GetGameString(id);

    /// <summary>
    /// True whenever Find returns an object for the path.
    /// </summary>
    protected static bool IsOn(string path) => Find(path) != null;

    /// <summary>
    /// Throws when the path is not found, since GetComponent is then called on null; use IsOn first
    /// where absence is possible.
    /// </summary>
    protected static string TextAt(string path) => Find(path).GetComponent<TMP_Text>().text;

    /// <summary>
    /// The path is quoted because lobby paths contain spaces, as in "UI Canvas".
    /// </summary>
    protected void Click(string path) => Run("click \"" + path + "\"");

    /// <summary>
    /// Steps frames in real time until the condition holds: the tutorial's steps end on a real-time
    /// clock.
    /// </summary>
    protected void RunUntilInRealTime(Func<bool> condition, int seconds = 20)
    {
        // Wall-clock time is measured rather than engine time; the 5 ms sleep lets that clock
        // advance between steps, and a timeout fails with the captured Output and Screen to show
        // where it stuck.
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out\n" + Output + Screen);
            EngineHost.Step();
            Thread.Sleep(5);
        }
    }

    /// <summary>
    /// A first start as a guest into the lobby, where the General tutorial starts.
    /// </summary>
    protected void EnterLobbyAsNewAccount()
    {
        // The lobby gets one more engine run after entry so its start-up has played before any
        // assertion.
        FirstStartAsGuest();
        EnterLobby();
        EngineHost.Run(1);
    }

    /// <summary>
    /// A start into the lobby of an account whose cloud records hold the lobby tutorial (1) cleared
    /// and the gems, read in again as after a sign-in.
    /// </summary>
    protected void EnterLobbyAsReturningAccount(double gems = 0, int vipLevel = 0)
    {
        // The guest account must exist before its UserID can key the seeded records.
        FirstStartAsGuest();
        string account = AwsManager.Instance.UserID;
        // Writes the tutorial row with Id 1 as cleared, the same index later read as
        // IsTutorialClear[1].
        UserTables.Put(UserTables.TutorialTable, new Dictionary<string, AttributeValue>
        {
            { "AccountId", new AttributeValue { S = account } },
            { "Id", new AttributeValue { N = "1" } },
            { "IsClear", new AttributeValue { BOOL = true } },
        });
        UserInfo info = UserTables.LoadUserInfo<UserInfo>(account);
        info.Gem = gems;
        info.VipLevel = vipLevel;
        UserTables.SaveUserInfo(info);
        // The records are written before this reload, so the reload and the table initialisation
        // pick up the seeded tutorial, gems and VIP level; the wait ends only when AwsManager
        // reports Initialized.
        AwsManager.Instance.LoadUserInfoFromDB();
        AwsManager.Instance.InitializeUserTable();
        RunUntil(() => AwsManager.Instance.Initialized);
        EnterLobby();
        EngineHost.Run(1);
    }

    protected void OpenPetScreen()
    {
        Click(Lobby + "/PetButton");
    }

    /// <summary>
    /// Buys the pet shown in the info panel with the popup's Confirm.
    /// </summary>
    protected void BuyShownPet()
    {
        // The popup's first button, Buttons/0, is its Confirm.
        Click(PetScreen + "/Info/EventButton");
        Click(PetScreen + "/BuyPopup/Window/Buttons/0");
    }

    protected void CloseAlert()
    {
        // Presses the alert's first button; for the quit question this confirms, as the back-key
        // test expects QuitRequested afterwards.
        Run("click " + Alert + "/Window/Buttons/Button0");
    }

    [Fact]
    public void TheLobbyShowsTheHudAndAfterTheGameTheExpEarned()
    {
        // Every test returns at once when the base class reports Isolated().
        if (Isolated())
            return;
        EnterLobbyAsNewAccount();
        // Screen is a text dump of the scene with lines of the form path: text, so the HUD name is
        // matched as a substring.
        Assert.Contains("/UIUserInfoHud/UserNameGroup/TextUserName: " + User.Instance.UserName, Screen);
        Assert.Equal(string.Empty, TextAt(Lobby + "/LobbyVipButton/CurrentIcon/Text"));
        Assert.True(Find("MainLobbyApplication/View").GetComponent<MainLobbyView>().tutorialView.IsDoingTutorial);

        // The General tutorial leads into the game mode, whose own tutorial clears the lobby's.
        RunUntilInRealTime(() => User.Instance.IsTutorialClear[1]);
        Assert.Equal("MainGameMode", SceneName);
        // Set while still in the game mode, so the lobby built after the exit reads VIP 3 into its
        // button.
        User.Instance.VipLevel = 3;
        // The exp text is captured before leaving, formatted with two decimals, and matched inside
        // the alert's message below.
        string exp = MainGameModel.TimeslipExp.ToSuffixString(2);
        // What the pause window's exit runs.
        OMTUtility.ExitMode();
        // Both the scene change and the result alert are awaited, since the alert appears after
        // the lobby loads.
        RunUntil(() => SceneName == "MainLobby" && Find(Alert) != null);

        Assert.Equal(Game(101000007), TextAt(Alert + "/Window/TitleText"));
        // The expected message is the string's text, then the exp in a colour tag with any
        // upper-case hex colour, then " EXP", anchored at both ends.
        Assert.Matches("^" + Game(101000008) + "<color=#[0-9A-F]+>" + exp + "</color> EXP$", TextAt(Alert + "/Window/MessageText"));
        Assert.Equal("3", TextAt(Lobby + "/LobbyVipButton/CurrentIcon/Text"));
        Assert.True(User.Instance.GetUserMission(600040001).isComplete);
        // After the return the lobby has cleared the remembered last scene.
        Assert.Null(MainLobbyModel.LastSceneName);
        // A real 3.5-second sleep and one more run let the tutorial's real-time portrait go away.
        Thread.Sleep(3500);
        EngineHost.Run(1);
        Assert.Equal("MainLobby", SceneName);
        Assert.Null(Find("TutorialCanvas/Portrait(Clone)"));
    }

    [Fact]
    public void TheNoticeShowsUntilItIsHiddenForTheDay()
    {
        if (Isolated())
            return;
        EnterLobbyAsReturningAccount();
        // The shown notice equals the local asset file notice_en-us.txt word for word.
        Assert.Equal(File.ReadAllText(Path.Combine(EngineHost.AssetsPath, "Notice/notice_en-us.txt")), TextAt(Notice + "/_contentText"));

        Click(Notice + "/_dontShowToggle");
        Run("send " + Notice + " OnDontShowToggleChange", "send " + Notice + " OnClickConfirm", "key Escape");
        CloseAlert();
        Assert.Null(Find(Notice));
        // Ticking the toggle before confirming stores DontShowNotice as 1 in PlayerPrefs.
        Assert.Equal(1, PlayerPrefs.GetInt("DontShowNotice"));

        // The next start is a new process of the Player, whose string hashes differ from this one's.
        var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\"") { RedirectStandardInput = true, RedirectStandardOutput = true };
        // The child process shares this test's DataPath, so it reads the PlayerPrefs just written.
        start.Environment["GAME_DATA_DIR"] = DataPath;
        start.Environment["GAME_REALTIME"] = "0";
        using var player = Process.Start(start);
        // The script skips the intro, dumps the lobby screen, opens the menu, asks for the notice,
        // dumps again and quits; closing stdin marks the end of input.
        player.StandardInput.WriteLine(string.Join("\n", "wait 3", "click IntroApplication/View/AssetLoading/ScenarioImage/SkipButton", "wait 3", "screen",
            "notify lobby.menu.button@click", "click \"" + Lobby + "/UIMenuPanel/Window/Buttons/Notice\"", "wait 1", "screen", "quit"));
        player.StandardInput.Close();
        // Splitting on the scene marker leaves each screen dump in its own piece; the last two
        // pieces are the lobby at start and the lobby after the Notice button.
        string[] screens = player.StandardOutput.ReadToEnd().Split("[scene ");
        Assert.StartsWith("MainLobby]", screens[^2]);
        // The daily hide keeps the notice from opening by itself, yet asking from the menu still
        // opens it.
        Assert.DoesNotContain(Notice, screens[^2]);
        Assert.Contains(Notice + "/_contentText", screens[^1]);
    }

    [Fact]
    public void AFailedNoticeRequestOpensNothingAndAnAskedOneSaysSo()
    {
        if (Isolated())
            return;
        string server = Path.Combine(DataPath, "server");
        // A local server folder is built without the English notice file and set as the
        // asset-bundle base URL, so the notice request fails.
        GameHost.BuildServer(server);
        File.Delete(Path.Combine(server, "Notice", "notice_en-us.txt"));
        LorsaRio.AssetBundles.CRAssetBundleManager.BaseDownloadURL = new Uri(server).AbsoluteUri;
        EnterLobbyAsReturningAccount();
        EngineHost.Run(1);
        // On entry the failed request shows neither the notice nor an alert.
        Assert.Null(Find(Notice));
        Assert.Null(Find(Alert));

        Run("notify lobby.menu.button@click");
        Click(Lobby + "/UIMenuPanel/Window/Buttons/Notice");
        EngineHost.Run(1);

        Assert.Null(Find(Notice));
        // Only a request the player asked for reports the failure, using the local string table.
        Assert.Equal(OMTUtility.GetGameStringLocal(1900030056), TextAt(Alert + "/Window/MessageText"));
    }

    [Fact]
    public void RemindersComeAtEntryAfterPlayTimeAndEachHour()
    {
        if (Isolated())
            return;
        EnterLobbyAsReturningAccount();
        const string Line = "MainLobbyApplication/View/UI Canvas/UISystemMessage(Clone)/MessageText";
        string line = TextAt(Line);
        // Messages in the line are separated by runs of tabs; RemoveEmptyEntries drops the empty
        // pieces, leaving three messages at entry in this order.
        Assert.Equal(new[] { Game(105050006), Game(105050007), Game(105050005) }, line.Split('\t', StringSplitOptions.RemoveEmptyEntries));

        // LoginTime is moved back 61 minutes through reflection so the play-time reminder is due.
        typeof(DummyServer).GetProperty("LoginTime").SetValue(DummyServer.Instance, DateTime.Now.AddMinutes(-61));
        EngineHost.Run(2);
        // The piece count minus one is the number of times the play-time message appears in the
        // line: 2.
        Assert.Equal(2, TextAt(Line).Split(Game(105050008)).Length - 1);

        // One coin beyond the first gift-box requirement, with the last system message an hour
        // back, brings in the gift-box message before the entry one.
        User.Instance.AddQuantityOfItem(Item.CostumeCoinIds[0], GameData.GiftboxRequireCoins[0] + 1);
        DummyServer.Instance.SystemMessageTime = DateTime.Now.AddHours(-1);
        EngineHost.Run(2);
        Assert.EndsWith(Game(105050003) + "\t\t\t\t\t\t\t\t\t\t" + Game(105050005), TextAt(Line));
    }

    [Fact]
    public void TheBackKeyClosesTheTopScreenThenAsksToQuit()
    {
        if (Isolated())
            return;
        EnterLobbyAsReturningAccount();
        OpenPetScreen();
        Click(PetScreen + "/Info/EventButton");
        Assert.NotNull(Find(PetScreen + "/BuyPopup"));

        // The first Escape closes only the buy popup and the second closes the pet screen; neither
        // asks to quit.
        Run("key Escape");
        Assert.Null(Find(PetScreen + "/BuyPopup"));
        Assert.NotNull(Find(PetScreen));
        Run("key Escape");
        Assert.Null(Find(PetScreen));
        Assert.Null(Find(Alert));

        // With no screen left to close, Escape raises the quit question.
        Run("key Escape");
        Assert.Equal(Game(105000167), TextAt(Alert + "/Window/TitleText"));
        CloseAlert();
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void EnteringTheEndlessModeAsksFirst()
    {
        if (Isolated())
            return;
        EnterLobbyAsReturningAccount();
        Click(Lobby + "/EnterEndlessButton");
        // The title is one string formatted with another inserted into its placeholder.
        Assert.Equal(string.Format(Game(105000019), Game(105000011)), TextAt(Alert + "/Window/TitleText"));

        CloseAlert();
        // Confirming the alert loads the game mode.
        RunUntil(() => SceneName == "MainGameMode");
    }

    [Fact]
    public void BadgesShowWhatWaitsForThePlayer()
    {
        if (Isolated())
            return;
        EnterLobbyAsReturningAccount(150);
        Assert.True(IsOn(Lobby + "/InventoryButton/TutorialAlertIcon"));
        // The default costumes of William and Marco can level up with these gems.
        Assert.True(IsOn(Lobby + "/AlbumButton/AlertIcon"));
        Assert.False(IsOn(Lobby + "/PetButton/AlertIcon"));
        Assert.False(IsOn(Lobby + "/InventoryButton/AlertIcon"));

        OpenPetScreen();
        // Buying gives an owned pet, which lights both the pet and inventory badges.
        BuyShownPet();

        Assert.True(IsOn(Lobby + "/PetButton/AlertIcon"));
        Assert.True(IsOn(Lobby + "/InventoryButton/AlertIcon"));

        const string PostTabs = Lobby + "/UIMenuPanel/SubWindow/PostWindow(Clone)/Window/ToggleGroupTab/";
        Assert.False(IsOn(Lobby + "/MenuButton/AlertIcon"));
        // A guild post carrying 10 of item 2 and expiring in a day; the menu badge lights only
        // after the lobby is told to update its alerts.
        User.Instance.OnPostReceive(UserPost.Category.Guild, 0, "Guild", "Reward", new ulong[] { 2 }, new[] { 10 }, DateTime.Now.AddDays(1));
        Run("notify lobby.alert.update");
        Assert.True(IsOn(Lobby + "/MenuButton/AlertIcon"));
        Run("notify lobby.menu.button@click", "notify menu.post.button@click");
        Assert.False(IsOn(PostTabs + "ToggleNormal/AlertIcon"));
        // Only the guild tab of the post window lights, matching the post's category.
        Assert.True(IsOn(PostTabs + "ToggleGuild/AlertIcon"));
    }

    [Fact]
    public void TheMissionBadgeLightsTheTabOfEachCompletedMission()
    {
        if (Isolated())
            return;
        EnterLobbyAsReturningAccount();
        const string Tabs = Lobby + "/UIMissionPanel/ToggleGroupGrowthTab/";
        // One mission of each periodic kind, mapped to the tab that should light for it.
        var tabs = new Dictionary<ulong, string> { { 600010002, "ToggleDaily" }, { 600020002, "ToggleWeekly" }, { 600030002, "ToggleMonthly" }, { 600040002, "ToggleTutorial" } };
        User.Instance.ClearUserMission(600040001);
        foreach (var mission in tabs)
        {
            // Each pass marks exactly one mission complete and the other three not, so exactly one
            // tab may light.
            foreach (ulong other in tabs.Keys)
            {
                User.Instance.SetMissionComplete(other, other == mission.Key);
            }
            Run("notify lobby.alert.update");

            Assert.True(IsOn(Lobby + "/MissionButton/AlertIcon"));
            Run("notify lobby.missionbutton@click");
            // The lit tabs, in map order, must be exactly the one for this pass's mission.
            Assert.Equal(new[] { mission.Value }, tabs.Values.Where(tab => IsOn(Tabs + tab + "/AlertIcon")));
            // Closing the panel makes the next pass open it afresh.
            Run("notify lobby.mission.exitbutton@click");
        }

        // A boss mission has no tab, and lights nothing.
        User.Instance.SetMissionComplete(600040002, false);
        User.Instance.SetMissionComplete(600050001, true);
        Run("notify lobby.alert.update");
        Assert.False(IsOn(Lobby + "/MissionButton/AlertIcon"));
    }

    [Fact]
    public void TheBusyOverlayCoversTheLobbyWhileTheServerAnswers()
    {
        if (Isolated())
            return;
        EnterLobbyAsReturningAccount(150);
        const string Overlay = "MainLobbyApplication/View/LoadingPanelCanvas";
        OpenPetScreen();
        Click(PetScreen + "/Info/EventButton");

        // The button's onClick is invoked directly, so the overlay is checked before any further
        // engine step; a single Step then removes it once the reply is handled.
        Find(PetScreen + "/BuyPopup/Window/Buttons/0").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.True(IsOn(Overlay));
        EngineHost.Step();
        Assert.False(IsOn(Overlay));
    }

    [Fact]
    public void ThePetScreenOpensOnItsFirstTabWithTheCurrencyTotals()
    {
        if (Isolated())
            return;
        EnterLobbyAsReturningAccount(150);
        // The item added here is the one counted in the pet-coin total below.
        User.Instance.AddQuantityOfItem(1400000014, 12);
        OpenPetScreen();

        Assert.True(IsOn(Lobby + "/BackgroundWall"));
        Assert.True(Find(PetScreen + "/ContentPanel/ToggleGroupTypeTab/ToggleTypeA").GetComponent<UnityEngine.UI.Toggle>().isOn);
        Assert.Equal(GameData.Instance.Pets[Pupper].name, TextAt(PetScreen + "/Info/TitleText"));
        Assert.Equal("150", TextAt(PetScreen + "/Property/Gem/TextValue"));
        Assert.Equal("12", TextAt(PetScreen + "/Property/PetCoin/TextValue"));
        // Opening the pet screen pushes one entry on the exit stack, which the back key pops.
        Assert.Equal(1, GameData.Instance.ExitFunctionStack.Count);
    }

    [Fact]
    public void BrowsingShowsTheChosenPetTabAndInfo()
    {
        if (Isolated())
            return;
        EnterLobbyAsReturningAccount();
        OpenPetScreen();
        const string Pets = PetScreen + "/ContentPanel/UIContent/Scroll View/Viewport/";

        // The list's second element is clicked by message, as a tap on it would.
        Find(Pets + "ATypeContentPanel").transform.GetChild(1).SendMessage("NotifyElementClicked");
        Assert.Equal(GameData.Instance.Pets[DragonChick].name, TextAt(PetScreen + "/Info/TitleText"));
        // An unowned pet's button shows the buy text.
        Assert.Equal(Game(105000001), TextAt(PetScreen + "/Info/EventButton/TextValue"));

        Click(PetScreen + "/ContentPanel/ToggleGroupTypeTab/ToggleTypeB");
        Assert.Equal(GameData.Instance.Pets[PetCoinPet].name, TextAt(PetScreen + "/Info/TitleText"));
        // Switching to tab B hides the type-A list and selects its first pet.
        Assert.False(IsOn(Pets + "ATypeContentPanel"));

        Click(PetScreen + "/Info/SubTitleText/ToggleGroupTab/Toggle1");
        Assert.Equal(string.Empty, TextAt(PetScreen + "/Info/Description/Panel"));
    }

    [Fact]
    public void BuyingAPetChargesItsPriceAndOwnsIt()
    {
        if (Isolated())
            return;
        EnterLobbyAsReturningAccount(150);
        OpenPetScreen();
        BuyShownPet();

        Assert.Equal(Game(105000170), TextAt(Alert + "/Window/MessageText"));
        // Buying at 150 gems leaves 50, so this pet costs 100; the saved record holds the same 50.
        Assert.Equal(50, User.Instance.Gem);
        Assert.Equal(1, GameData.Instance.Pets[Pupper].Level);
        Assert.Equal(50, UserTables.LoadUserInfo<UserInfo>(AwsManager.Instance.UserID).Gem);
        Assert.Equal(Game(105000104), TextAt(PetScreen + "/Info/EventButton/TextValue"));
        Assert.Equal("50", TextAt(PetScreen + "/Property/Gem/TextValue"));
    }

    [Fact]
    public void APetCostingMoreThanTheGemsOrPetCoinsIsRefused()
    {
        if (Isolated())
            return;
        // 99 gems is one short of the 100 price, so the purchase is refused and nothing is owned.
        EnterLobbyAsReturningAccount(99);
        OpenPetScreen();
        BuyShownPet();
        Assert.Equal(Game(105000169), TextAt(Alert + "/Window/MessageText"));
        Assert.Equal(0, GameData.Instance.Pets[Pupper].Level);
        CloseAlert();
        // Closing the refusal replaces the pet screen with the shop panel.
        Assert.Null(Find(PetScreen));
        Assert.NotNull(Find("MainLobbyApplication/View/UI Canvas/UIShopPanel"));

        OpenPetScreen();
        Click(PetScreen + "/ContentPanel/ToggleGroupTypeTab/ToggleTypeB");
        BuyShownPet();
        // The type-B pet is refused with its own message while the gems stay at 99.
        Assert.Equal(Game(105000217), TextAt(Alert + "/Window/MessageText"));
        Assert.Equal(0, GameData.Instance.Pets[PetCoinPet].Level);
        Assert.Equal(99, User.Instance.Gem);
    }

    [Fact]
    public void AServerReplyOtherThanOneChangesNothing()
    {
        if (Isolated())
            return;
        EnterLobbyAsReturningAccount(1000);
        OpenPetScreen();
        // Any CreateUserPet reply other than 1 leaves level and gems as they were; a null reply
        // restores normal handling.
        LambdaService.SetReply("CreateUserPet", "-1");
        BuyShownPet();
        Assert.Equal(Game(105000201), TextAt(Alert + "/Window/MessageText"));
        Assert.Equal(0, GameData.Instance.Pets[Pupper].Level);
        Assert.Equal(1000, User.Instance.Gem);

        CloseAlert();
        LambdaService.SetReply("CreateUserPet", null);
        BuyShownPet();
        CloseAlert();
        // The buy goes through (1000 − 100 = 900) and then a refused level-up keeps level 1 and
        // 900 gems.
        LambdaService.SetReply("LevelupUserPet", "0");
        Click(PetScreen + "/Info/LevelUpButton");
        Click(PetScreen + "/LevelUpPopup/Window/Buttons/0");
        Assert.Equal(Game(105000201), TextAt(Alert + "/Window/MessageText"));
        Assert.Equal(1, GameData.Instance.Pets[Pupper].Level);
        Assert.Equal(900, User.Instance.Gem);
    }

    [Fact]
    public void LevelingUpAPetRaisesItsLevel()
    {
        if (Isolated())
            return;
        EnterLobbyAsReturningAccount(300);
        OpenPetScreen();
        Assert.Equal(0, User.Instance.GetQuantityOfItem(Pupper));
        BuyShownPet();
        CloseAlert();

        Click(PetScreen + "/Info/LevelUpButton");
        // The popup names the level to be reached, 2.
        Assert.Equal(string.Format(Game(100010042), 2), TextAt(PetScreen + "/LevelUpPopup/Window/Panel1/Image/Text"));
        Click(PetScreen + "/LevelUpPopup/Window/Buttons/0");

        Assert.Equal(Game(105000171), TextAt(Alert + "/Window/MessageText"));
        Assert.Equal(2, GameData.Instance.Pets[Pupper].Level);
        // 300 − 100 for the buy − 100 for the level-up leaves 100, locally and in the saved
        // record.
        Assert.Equal(100, User.Instance.Gem);
        Assert.Equal(100, UserTables.LoadUserInfo<UserInfo>(AwsManager.Instance.UserID).Gem);
    }

    [Fact]
    public void APetAtItsLevelLimitOffersNoLevelUp()
    {
        if (Isolated())
            return;
        EnterLobbyAsReturningAccount(1000);
        // At the level limit the button is hidden, and sending LevelupPet directly still opens no
        // popup.
        User.Instance.SetPetLevel(Pupper, GameData.Instance.Pets[Pupper].levelLimit);
        OpenPetScreen();
        Assert.False(IsOn(PetScreen + "/Info/LevelUpButton"));

        Run("send \"" + PetScreen + "\" LevelupPet");
        Assert.False(IsOn(PetScreen + "/LevelUpPopup"));
    }

    [Fact]
    public void EquippingAPetTakesItsTypeSlotAndUnequippingClearsIt()
    {
        if (Isolated())
            return;
        EnterLobbyAsReturningAccount(400);
        OpenPetScreen();
        BuyShownPet();
        CloseAlert();
        Click(PetScreen + "/Info/EventButton");
        Click(PetScreen + "/EquipPopup/Window/Buttons/0");
        // One step lets the equip save finish before the record is read back.
        EngineHost.Step();

        Assert.Equal(Pupper, User.Instance.EquippedPetArray[0]);
        Assert.Equal(Game(105000107), TextAt(PetScreen + "/Info/EventButton/TextValue"));
        // The saved slot holds the id as a ten-digit zero-padded string; unequipping writes "0".
        Assert.Equal(Pupper.ToString("0000000000"), UserTables.LoadUserInfo<UserInfo>(AwsManager.Instance.UserID).EquippedAtypePet);

        // One pet a type: the other type-A pet takes the slot.
        Find(PetScreen + "/ContentPanel/UIContent/Scroll View/Viewport/ATypeContentPanel").transform.GetChild(1).SendMessage("NotifyElementClicked");
        BuyShownPet();
        CloseAlert();
        Click(PetScreen + "/Info/EventButton");
        Click(PetScreen + "/EquipPopup/Window/Buttons/0");
        Assert.Equal(DragonChick, User.Instance.EquippedPetArray[0]);

        // The inventory's pet slot asks the same popup, and unequips.
        Run("key Escape", "notify lobby.inventory.button@click");
        // The inventory's pet element click is raised with DragonChick as its argument, opening
        // the popup that unequips.
        UnityEngine.Object.FindObjectOfType<MainLobbyApplication>().Notify("lobby.inventory.pet.element@click", null, DragonChick, true);
        Click("MainLobbyApplication/View/UI Canvas/Inventory/EquipPetPopup/Window/Buttons/0");
        EngineHost.Step();
        Assert.Equal(0ul, User.Instance.EquippedPetArray[0]);
        Assert.Equal("0", UserTables.LoadUserInfo<UserInfo>(AwsManager.Instance.UserID).EquippedAtypePet);
    }

    [Fact]
    public void TheLocalSaveIsReadAtTheFirstUserAndWrittenBack()
    {
        if (Isolated())
            return;
        // Values in the local save are strings; they are read when the first user is created and
        // written back on the way into the game mode.
        PlayerPrefs.SetString("SavedJson", "{\"IsAutoMode\":\"True\",\"AttackCountForceMetal2\":\"7\"}");
        EnterLobbyAsReturningAccount();

        Assert.True(User.Instance.IsAutoMode);
        Click(Lobby + "/EnterEndlessButton");
        CloseAlert();
        RunUntil(() => SceneName == "MainGameMode");

        var saved = new JSONObject(PlayerPrefs.GetString("SavedJson"));
        Assert.Equal("True", saved.GetField("IsAutoMode").str);
        Assert.Equal("7", saved.GetField("AttackCountForceMetal2").str);
    }

    [Fact]
    public void ASaveThatIsNotJsonLeavesTheDefaults()
    {
        if (Isolated())
            return;
        PlayerPrefs.SetString("SavedJson", "not json {");
        EnterLobbyAsReturningAccount();

        // Text that is not JSON is logged as improper and the defaults stay, with no exception and
        // the lobby still reached.
        Assert.Contains("improper JSON", Output.ToString());
        Assert.False(User.Instance.IsAutoMode);
        Assert.Equal("MainLobby", SceneName);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void AFirstStartWhereTheDayComesFirstLoadsAndSaves()
    {
        if (Isolated())
            return;
        var culture = CultureInfo.CurrentCulture;
        // en-GB puts the day before the month in dates; the old culture is restored in finally so
        // other tests are unaffected.
        CultureInfo.CurrentCulture = new CultureInfo("en-GB");
        try
        {
            EnterLobbyAsNewAccount();
            Run("quit");
            Assert.DoesNotContain("[Error]", Output.ToString());
            // The start-up ends with no logged error, and the save written back carries the
            // force-metal counters.
            Assert.Contains("AttackCountForceMetal0", PlayerPrefs.GetString("SavedJson"));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void EveryTableIsLoadedAtTheFirstGameData()
    {
        if (Isolated())
            return;
        EnterLobbyAsReturningAccount();
        string tables = Path.Combine(EngineHost.AssetsPath, "AssetBundles", "jsondata");
        // Each table's row count is the length of the top-level JSON array in its file.
        int Rows(string table) => System.Text.Json.JsonDocument.Parse(File.ReadAllText(Path.Combine(tables, table + ".json"))).RootElement.GetArrayLength();

        Assert.Equal(Rows("Pet"), GameData.Instance.Pets.Count);
        Assert.Equal(Rows("Costume"), GameData.Instance.Costumes.Count);
        Assert.Equal(Rows("Mission"), GameData.Instance.MissionContainer.Count);
        Assert.Equal(Rows("Item"), GameData.Instance.Items.Count);
        Assert.Equal(Rows("Stat"), GameData.Instance.Stats.Count);
        Assert.Equal(Rows("Quest"), GameData.Instance.Quests.Count);
    }

    [Fact]
    public void ANewDayCountsOneAttendanceHoweverManyDaysPassed()
    {
        if (Isolated())
            return;
        // Logs 5 and 8 days old are written as short dates in the current culture.
        PlayerPrefs.SetString("SavedJson", "{\"DailyClearLog\":\"" + DateTime.Now.AddDays(-5).ToString("d") + "\",\"WeeklyClearLog\":\"" + DateTime.Now.AddDays(-8).ToString("d") + "\"}");
        EnterLobbyAsReturningAccount();

        // However many days passed, entry counts one attendance and moves both logout times to
        // today; more running adds none.
        Assert.Equal(1, User.Instance.AttendanceCount);
        Assert.Equal(DateTime.Today, DummyServer.Instance.DailyLogoutTime.Date);
        Assert.Equal(DateTime.Today, DummyServer.Instance.WeeklyLogoutTime.Date);
        EngineHost.Run(3);
        Assert.Equal(1, User.Instance.AttendanceCount);
    }

    [Fact]
    public void ASecondStartSeesWhatTheFirstBought()
    {
        if (Isolated())
            return;
        EnterLobbyAsReturningAccount(150, 3);
        OpenPetScreen();
        BuyShownPet();
        // At VIP level 3 the purchase leaves 56 of 150, compared to four decimal places since gems
        // are a double.
        Assert.Equal(150 - 94, User.Instance.Gem, 4);

        // The gems left are handed to OwnsThePetBought, which receives them as its argument after
        // the restart.
        Restart(nameof(OwnsThePetBought), User.Instance.Gem);
    }

    void OwnsThePetBought(double gems)
    {
        // After the restart only the cloud records remain, so the pet level, gems and tutorial
        // clear must all come back from them.
        StartIntro();
        RunUntil(() => AwsManager.Instance.Initialized);
        Assert.Equal(1, User.Instance.GetUserPet(Pupper).level);
        Assert.Equal(gems, User.Instance.Gem);
        Assert.True(User.Instance.IsTutorialClear[1]);
    }

    [Fact]
    public void ToastsWaitTheirTurnUnderTheLobbyCanvas()
    {
        if (Isolated())
            return;
        EnterLobbyAsReturningAccount();
        // Two deliveries queue two toasts; the first item's toast shows at once.
        User.Instance.DeliverItemPackage(new ItemPackage(1400000014, 3));
        User.Instance.DeliverItemPackage(new ItemPackage(1400000001, 2));
        const string Toast = "MainLobbyApplication/View/UI Canvas/UIToastMessage(Clone)/MessageText";
        Assert.Equal(string.Format(Game(100060005), GameData.Instance.Items[1400000014].Name), TextAt(Toast));

        EngineHost.Run(2.1f);
        // About 2.1 seconds on, the first toast's text is disabled, and half a second later the
        // second item's toast shows.
        Assert.False(Find(Toast).GetComponent<TMP_Text>().enabled);
        EngineHost.Run(0.5f);
        Assert.Equal(string.Format(Game(100060005), GameData.Instance.Items[1400000001].Name), TextAt(Toast));
    }
}
