/*
 * Drives MainGameMode through a scripted engine host and checks what each event leaves behind: the
 * local User, the scene's model and view, the on-screen text, and the account's rows on the
 * server. Each test first returns when Isolated() holds, then enters the mode through a first
 * start and the lobby. It sets model state directly (kill counts, rescue time, in-game level,
 * spawn count) to bring an event on, runs game or real time, and asserts on the result. The
 * Controller, Model and View lookups search the live scene on every access, so nothing that
 * touches them may run before EnterMainGame returns.
 */
using System;
using System.Diagnostics;
using System.Linq;
using AwsBackend;
using GooglePlayGames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// MainGameMode, part 2 (G16-G30, B17, B20): time slips, the rescue timer, the boss, the gold and
/// rescue events, warp and event stages, force metal, the pause window, banners, tutorials,
/// cutscenes, combo, level-up and day/night.
/// </summary>
public class MainGameEventTests : GameTest
{
    const string Canvas = "MainGameApplication/View/UI Canvas";
    /// <summary>
    /// Path to the require slot of the time-slip row, which only exists while the growth panel
    /// shows its stat tab (see ClickTimeSlipRow).
    /// </summary>
    const string TimeSlipRow = Canvas + "/UIGrowthPanel/UIContent/Scroll View/Viewport/StatContentPanel/UIMainGameTimeSlipElement(Clone)/RequireSlot";
    /// <summary>
    /// Only the instantiated window's name, with no parent path, so Find resolves it wherever the
    /// pause window is placed.
    /// </summary>
    const string Pause = "PauseWindow(Clone)";

    /// <summary>
    /// FindObjectOfType runs on every read and gives null until MainGameMode has loaded, which is
    /// why EnterMainGame waits for Controller to become non-null.
    /// </summary>
    protected static MainGameController Controller => UnityEngine.Object.FindObjectOfType<MainGameController>();
    protected static MainGameModel Model => UnityEngine.Object.FindObjectOfType<MainGameModel>();
    protected static MainGameView View => UnityEngine.Object.FindObjectOfType<MainGameView>();

    /// <summary>
    /// A first start (as a guest, or with Google) into the lobby, where setup runs, and on through
    /// the lobby's General tutorial, whose real-time steps end by entering MainGameMode.
    /// </summary>
    protected void EnterMainGame(Action inLobby = null, string login = "Guest")
    {
        StartIntro();
        AgreePolicy();
        SignIn(login);
        DownloadBundles();
        EnterLobby();
        // Runs after the lobby is entered but before the mode starts, so User changes made here
        // (chapter, level, prefs, items) are already in place when the mode sets itself up.
        inLobby?.Invoke();
        // The General tutorial's steps follow a real-time stopwatch, so this waits on the wall
        // clock rather than game time until the scene has switched and the controller exists.
        WaitRealTime(() => SceneName == "MainGameMode" && Controller != null);
        // One more tenth of a second of game time, so each test starts after the mode's first
        // frames.
        EngineHost.Run(0.1f);
    }

    /// <summary>Runs frames in real time (the tutorials' stopwatch) until the condition holds.</summary>
    protected void WaitRealTime(Func<bool> condition, float seconds = 10)
    {
        var clock = Stopwatch.StartNew();
        // Each pass runs one "wait 0.1" of game time. The assert fails with the output log and the
        // screen dump once the wall clock passes the limit, which is 10 s by default.
        while (!condition())
        {
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out\n" + Output + Screen);
            GameHost.Execute("wait 0.1", Output, true);
        }
    }

    protected void Confirm()
    {
        // Button0 is the alert's first button. The tests use it to accept every prompt and to
        // dismiss every result window.
        Run("click " + Alert + "/Window/Buttons/Button0");
    }

    /// <summary>
    /// Find gives null when no alert is open, so reading this with none open throws rather than
    /// returning empty text.
    /// </summary>
    protected static string AlertMessage => Find(Alert + "/Window/MessageText").GetComponent<TextMeshProUGUI>().text;

    protected void ClickTimeSlipRow()
    {
        // The stat tab must be toggled first, because the time-slip row lives in the stat content
        // panel.
        Run("click " + Canvas + "/ToggleGroupGrowthTab/ToggleStat", "click " + TimeSlipRow);
    }

    /// <summary>Taps the screen (the touch attack) once a frame until the condition holds.</summary>
    protected void TapUntil(Func<bool> condition, int taps = 2000)
    {
        // One tap per Run, stopping early once the condition holds. The assert afterwards reports
        // a failure if every tap was used up.
        for (int i = 0; i < taps && !condition(); i++)
        {
            Run("click " + Canvas + "/TouchAttack");
        }
        Assert.True(condition(), "still standing\n" + Output + Screen);
    }

    /// <summary>The next spawn is an elite (every 100th after the first kill); taps it down.</summary>
    protected void KillAnElite()
    {
        // Raises the kill count to at least 1. An elite comes only after the first kill, so a
        // count of 0 would keep it from spawning.
        MainGameModel.MonsterKillCount = Math.Max(1, MainGameModel.MonsterKillCount);
        // With 99 spawns counted, the next spawn is the 100th, which is the elite's turn.
        Model.SpawnedCount = 99;
        RunUntil(() => View.UnCommonMonsterList.Count > 0, 30);
        TapUntil(() => View.UnCommonMonsterList.Count == 0);
    }

    /// <summary>A value of the account's record on the server.</summary>
    protected static Amazon.DynamoDBv2.Model.AttributeValue Server(string attribute)
    {
        // Takes the first row the query returns for the signed-in user id and indexes it by
        // attribute name. Tests call this only after letting a frame pass so that the write has
        // landed.
        return UserTables.Query(UserTables.UserInfoTable, AwsManager.Instance.UserID)[0][attribute];
    }

    protected static bool ServerTutorialClear(int id)
    {
        // DynamoDB numbers come back as strings in N, so the id is compared as text. A row counts
        // only when its IsClear flag is also true.
        return UserTables.Query(UserTables.TutorialTable, AwsManager.Instance.UserID).Any(row => row["Id"].N == id.ToString() && row["IsClear"].BOOL);
    }

    static string GameText(ulong id) => GameData.Instance.GetString(id);

    // G16

    [Fact]
    public void TimeSlipAt300KillsTurnsTheKillsIntoExp()
    {
        if (Isolated())
            return;
        EnterMainGame();
        // 300 kills is the least that allows a slip; the next test shows that 299 is refused.
        MainGameModel.MonsterKillCount = 300;

        ClickTimeSlipRow();
        Assert.Equal(GameText(101000006), AlertMessage);
        Confirm();
        // 11.5 s covers the whole slip tween, and the result alert is up by then.
        EngineHost.Run(11.5f);

        // Here 300 kills pay 150 exp, and the server's record matches. The slip also zeroes both
        // the kill count and the gold.
        Assert.Equal(150, User.Instance.Exp);
        Assert.Equal("150", Server("Exp").N);
        Assert.Equal(0, MainGameModel.MonsterKillCount);
        Assert.Equal(0, Model.Money);
        // The amount appears between markup tags in the result text, hence the angle brackets
        // around it.
        Assert.Contains(">150<", AlertMessage);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void ATimeSlipBefore300KillsIsRefused()
    {
        if (Isolated())
            return;
        EnterMainGame();
        MainGameModel.MonsterKillCount = 299;

        ClickTimeSlipRow();
        // At 299 kills no confirmation alert opens at all.
        Assert.Null(Find(Alert));
        // Even with the tutorial notification sent and 9 s run, no slip starts and no exp is paid.
        Run("notify tutorial.timeslip");
        EngineHost.Run(9);

        Assert.False(Model.IsTimeslipTweening);
        Assert.Equal(0, User.Instance.Exp);
    }

    // G17

    [Fact]
    public void TheRescueTimerRunningOutForcesATimeSlip()
    {
        if (Isolated())
            return;
        EnterMainGame();
        // The rescue timer starts near 3600 s. The range allows for the seconds that pass while
        // entering the mode.
        Assert.InRange(Model.RescueTime, 3590ul, 3600ul);
        MainGameModel.MonsterKillCount = 60;
        // With 2 s left, running 3 s lets the timer run out and start the slip, which must already
        // be tweening.
        Model.RescueTime = 2;

        EngineHost.Run(3);
        Assert.True(Model.IsTimeslipTweening);
        EngineHost.Run(11);

        // The forced slip at 60 kills pays 6 exp and resets the timer to its full length.
        Assert.Equal(6, User.Instance.Exp);
        Assert.InRange(Model.RescueTime, 3590ul, 3600ul);
        Assert.False(Model.IsTimeslipTweening);

        // The player's death forces one too.
        Model.UserHealth = 1;
        RunUntil(() => Model.IsTimeslipTweening, 60);
        EngineHost.Run(11.5f);
        Assert.Equal(User.Instance.MaxHealth, Model.UserHealth);
        Assert.False(View.UserView.PlayerAnimator.GetBool("IsDeath"));
    }

    // G18, B17

    [Fact]
    public void ABossKillClearsTheChapter()
    {
        if (Isolated())
            return;
        EnterMainGame(login: "Google");
        // At in-game level 9 the elite kill brings on the boss. The boss does not appear at once,
        // and 6 s is allowed for it.
        Model.LevelInGame = 9;
        KillAnElite();
        Assert.Null(View.BossActor);
        RunUntil(() => View.BossActor != null, 6);

        // The common monsters are cleared first. The boss must then attack and take health before
        // it is tapped down, with up to 5000 taps.
        TapUntil(() => View.MonsterList.Count == 0);
        RunUntil(() => View.BossActor.IsAttack, 30);
        var health = Model.UserHealth;
        RunUntil(() => Model.UserHealth < health, 3);
        TapUntil(() => View.BossActor == null, 5000);

        // The boss kill moves the chapter from 1 to 2 and clears tutorial 5.
        Assert.Equal(2, User.Instance.Chapter);
        Assert.True(User.Instance.IsTutorialClear[5]);
        // One more tenth of a second lets the server writes land before the rows are read.
        EngineHost.Run(0.1f);
        Assert.Equal("2", Server("Chapter").N);
        Assert.True(ServerTutorialClear(5));
        Assert.Contains(new System.Collections.Generic.KeyValuePair<string, long>(GPGSIds.leaderboard_chapter_leaderboard, 2), PlayGamesPlatform.Instance.ReportedScores);
        // Clearing the chapter also starts a time slip.
        Assert.True(Model.IsTimeslipTweening);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void TheBossFiresItsEffectsAndIgnoresEventsWithNoStagedAttack()
    {
        if (Isolated())
            return;
        EnterMainGame();
        Model.LevelInGame = 9;
        KillAnElite();
        RunUntil(() => View.BossActor != null, 6);
        // One step after the boss appears, so that its Skin child can take the animation messages
        // below.
        EngineHost.Step();
        var skin = View.BossActor.transform.Find("Skin").gameObject;

        // With an attack staged (info 1), the fire-points event spawns a clone of the named
        // effect.
        skin.SendMessage("SetAttackInfo", 1);
        skin.SendMessage("OnPlayEffectFirePoints", "1002010001");
        Assert.NotNull(Find("1002010001(Clone)"));

        // With no staged attack (info -1), both the hit event and the effect event must pass
        // without an exception.
        skin.SendMessage("SetAttackInfo", -1);
        skin.SendMessage("OnAttackHit");
        skin.SendMessage("OnPlayEffectFirePoints", "1002010001");
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void TheLobbyMapShowsAChapterPastTheLastBoss()
    {
        if (Isolated())
            return;
        // Chapter 7 and level 349 are set in the lobby, and the in-game level is matched below so
        // that the next elite leads to this boss.
        EnterMainGame(() => { User.Instance.Chapter = 7; User.Instance.Level = 349; });
        Model.LevelInGame = 349;
        KillAnElite();
        RunUntil(() => View.BossActor != null, 6);
        // The boss's current hp is cut to 1 so the tap loop can end it. The chapter then reads 8.
        Model.MonsterModel.GetMonsterInstanceData(View.BossActor.InstanceId).currentHp = 1;
        TapUntil(() => View.BossActor == null, 20000);
        Assert.Equal(8, User.Instance.Chapter);

        // Escape opens the pause window, whose exit handler is sent directly. The confirm then
        // leads back to the lobby.
        Run("key Escape", "send " + Pause + " OnClickExitModeButton");
        Confirm();
        RunUntil(() => SceneName == "MainLobby");
        EngineHost.Run(1);

        // The lobby's chapter text is built by putting 8 into the string's {0} slot, and building
        // it must not throw IndexOutOfRangeException.
        Assert.Contains("/ProgressInfoPanel/CurrentChapterText: " + GameText(101000041).Replace("{0}", "8"), Screen);
        Assert.DoesNotContain(EngineHost.Exceptions, e => e is IndexOutOfRangeException);
    }

    // G19

    [Fact]
    public void TheGoldMonsterPaysForTapsAndCostsHalfAHitWhenItEscapes()
    {
        if (Isolated())
            return;
        // Chapter 2 is set before entry. The gold monster event then starts within 31 s.
        EnterMainGame(() => User.Instance.Chapter = 2);
        const string panel = Canvas + "/GoldMonsterPanel";
        var gold = Find(panel).GetComponent<MainGameGoldEventPanelView>();
        var creature = gold.GetComponentInChildren<MainGameGoldEventView>(true);
        RunUntil(() => gold.IsPlayingEvent, 31);
        EngineHost.Run(0.5f);
        Assert.Contains(GameText(101060010), Screen);
        // The value of one tap: the base reward times the reward factor. For example, a base of 50
        // with a factor of 2 gives 100.
        double hit = Model.GoldMonsterBaseReward * Model.MonsterRewardFactor;

        // Kills go on paying meanwhile: everything earned, less half a hit.
        double money = Model.Money, earned = MainGameModel.TotalEarnedMoney;
        Run("click " + GameHost.PathOf(creature.transform));
        // One tap adds exactly one hit to the event's reward.
        Assert.Equal(hit, Model.TotalGoldMonsterReward);
        EngineHost.Run(11);

        Assert.False(gold.IsPlayingEvent);
        // When the monster escapes, the gold ends at start + kill earnings − hit/2. With a hit of
        // 100 and 40 earned from kills, it ends 10 below where it started, to 6 decimals.
        Assert.Equal(money + MainGameModel.TotalEarnedMoney - earned - hit / 2, Model.Money, 6);
    }

    [Fact]
    public void TheGoldMonsterTappedDownFastLeavesAtFullColour()
    {
        if (Isolated())
            return;
        EnterMainGame(() => User.Instance.Chapter = 2);
        var gold = Find(Canvas + "/GoldMonsterPanel").GetComponent<MainGameGoldEventPanelView>();
        var creature = gold.GetComponentInChildren<MainGameGoldEventView>(true);
        RunUntil(() => gold.IsPlayingEvent, 31);
        EngineHost.Run(0.5f);

        string path = GameHost.PathOf(creature.transform);
        // 13 taps spaced 0.2 s apart, then two taps in one Run, make 15. The last tap lands while
        // the fade of the previous one is still running.
        for (int i = 0; i < 13; i++)
        {
            Run("click " + path, "wait 0.2");
        }
        // The last of 15 taps lands while the one before still fades.
        Run("click " + path, "click " + path);
        RunUntil(() => !gold.IsPlayingEvent, 1);

        // After leaving, the image must be back at full white, with no fade left on it.
        Assert.Equal(Color.white, creature.transform.Find("_monsterImage").GetComponent<Image>().color);
    }

    // G20

    [Fact]
    public void EveryFifteenKillsFromLevel25ARescueIsCounted()
    {
        if (Isolated())
            return;
        // Chapter 2 and level 25 in the lobby, then 15 kills, bring on the rescue event. It plays
        // through the view's GoldEventPanelView.
        EnterMainGame(() => { User.Instance.Chapter = 2; User.Instance.Level = 25; });
        const string panel = Canvas + "/RescueEventPanel";
        MainGameModel.MonsterKillCount = 15;
        RunUntil(() => View.GoldEventPanelView.IsPlayingEvent, 1);
        // More than one MainGameGoldEventView exists, so the one whose path lies under
        // RescueEventPanel is picked.
        var creature = UnityEngine.Object.FindObjectsOfType<MainGameGoldEventView>().First(c => GameHost.PathOf(c.transform).StartsWith(panel));
        EngineHost.Run(0.1f);
        Assert.Contains(GameText(101060013), Screen);

        double money = Model.Money;
        for (int i = 0; i < 15; i++)
        {
            Run("click " + GameHost.PathOf(creature.transform), "wait 0.2");
            // Halfway through, the kills jump to 30, the next multiple of 15. The event already
            // running must not start again.
            if (i == 7)
            {
                // The kills go on meanwhile, to the next multiple: the running event is not started over.
                MainGameModel.MonsterKillCount = 30;
            }
        }
        RunUntil(() => !View.GoldEventPanelView.IsPlayingEvent, 3);

        // Exactly one rescue is counted, and it pays one base gold-event reward times the factor.
        Assert.Equal(1, Model.RescueEventCount);
        Assert.Equal(money + Model.GoldEventBaseReward * Model.MonsterRewardFactor, Model.Money);
        EngineHost.Run(1);
        // One more second later the count is still 1, so reaching 30 kills did not add a second
        // rescue afterwards.
        Assert.Equal(1, Model.RescueEventCount);
    }

    // G21

    protected void EnterWarpStage()
    {
        // Ten rescues enable the warp button. UpdateButtonState refreshes its cover without
        // waiting for the UI's own update.
        Model.RescueEventCount = 10;
        View.UIWarpButtonView.UpdateButtonState();
        Assert.False(View.UIWarpButtonView.transform.Find("DisabledCover").gameObject.activeSelf);
        Run("click " + Canvas + "/UIRightTopGroup/UIWarpButton");
        // Time stands still while the warp's confirmation is open.
        Assert.Equal(0, Time.timeScale);
        Confirm();
        EngineHost.Run(11.5f);
        // After the 11.5 s transition, a second alert is accepted before play goes on in the warp
        // stage.
        Confirm();
    }

    [Fact]
    public void ClearingTheWarpStagePaysExpAndRelics()
    {
        if (Isolated())
            return;
        EnterMainGame(() => User.Instance.Chapter = 3);
        EnterWarpStage();
        Assert.True(Model.IsWarpStage);
        // The warp stage sets the rescue timer to 300 s.
        Assert.Equal(300ul, Model.RescueTime);
        Assert.NotEmpty(View.WarpStageMonsterList);

        TapUntil(() => View.WarpStageMonsterList.Count == 0);
        RunUntil(() => Find(Alert) != null, 3);
        // The relic reward appears in the success alert as a number between spaces.
        Assert.Contains(" " + UIMainGameWarpButtonView.SuccessWarpStageRelic + " ", AlertMessage);
        Confirm();
        EngineHost.Run(11.5f);

        Assert.Equal(UIMainGameWarpButtonView.SuccessWarpStageRelic, User.Instance.Relic);
        Assert.True(User.Instance.Exp > 0);
        // The server's Exp is a numeric string, parsed with the invariant culture and compared to
        // 9 decimals.
        Assert.Equal(double.Parse(Server("Exp").N, System.Globalization.CultureInfo.InvariantCulture), User.Instance.Exp, 9);
        Assert.Equal(UIMainGameWarpButtonView.SuccessWarpStageRelic.ToString(), Server("Relic").N);
        Assert.True(Model.IsMainStage);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void TheWarpButtonWaitsForChapter3AndTenRescues()
    {
        if (Isolated())
            return;
        EnterMainGame(() => User.Instance.Chapter = 2);
        // At chapter 2 the warp button does not exist at all.
        Assert.Null(Find(Canvas + "/UIRightTopGroup/UIWarpButton"));

        User.Instance.Chapter = 3;
        Model.RescueEventCount = 9;
        View.UIWarpButtonView.UpdateButtonState();
        // At chapter 3 with 9 rescues, the disabled cover shows and the condition text reads 9/10.
        Assert.True(View.UIWarpButtonView.transform.Find("DisabledCover").gameObject.activeSelf);
        Assert.Equal("9/10", Find(Canvas + "/UIRightTopGroup/UIWarpButton/ConditionText").GetComponent<TextMeshProUGUI>().text);

        // The cover takes the touch.
        Run("click " + Canvas + "/UIRightTopGroup/UIWarpButton");
        Assert.Null(Find(Alert));
        // The host's click refuses a button that sits under an active DisabledCover and logs why;
        // no alert opens.
        Assert.Contains("cannot click " + Canvas + "/UIRightTopGroup/UIWarpButton: an active DisabledCover covers it", Output.ToString());
    }

    [Fact]
    public void AWarpStageThatTimesOutEndsInATimeSlip()
    {
        if (Isolated())
            return;
        EnterMainGame(() => User.Instance.Chapter = 3);
        EnterWarpStage();
        foreach (var monster in View.WarpStageMonsterList)
        {
            // Every warp monster gets double.MaxValue hp, so none can die and the 300 s timer must
            // run out.
            Model.MonsterModel.GetMonsterInstanceData(monster.InstanceId).currentHp = double.MaxValue;
        }

        // 301 s passes the warp stage's 300 s limit.
        RunUntil(() => Find(Alert) != null, 301);
        // The failure title is one game string put into another's {0} slot.
        Assert.Equal(GameText(100010158).Replace("{0}", GameText(100010157)), Find(Alert + "/Window/TitleText").GetComponent<TextMeshProUGUI>().text);
        Confirm();
        EngineHost.Run(11.5f);

        Assert.True(Model.IsMainStage);
        Assert.Empty(View.WarpStageMonsterList);
        // The timeout ends in a slip. Play is back on the main stage with a fresh rescue timer,
        // and no relic is paid.
        Assert.InRange(Model.RescueTime, 3590ul, 3600ul);
        Assert.Equal(0, User.Instance.Relic);
    }

    // G22

    [Fact]
    public void TheEventStagePaysThirtyTimesTheExp()
    {
        if (Isolated())
            return;
        EnterMainGame();
        // Ten elite kills enable the event button. UpdateButtonState refreshes it at once.
        Model.EliteMonsterKillCount = 10;
        View.EventButtonView.UpdateButtonState();
        Run("click " + Canvas + "/UIRightTopGroup/UIEventButton");
        Confirm();
        EngineHost.Run(11.5f);
        Confirm();

        Assert.True(Model.IsEventStage);
        Assert.Equal(EnvironmentEffectSelector.GameEnvironmentState.EventEffect, EnvironmentEffectSelector.CurrentEnvironment);
        // In the event stage the event button is gone, and the pet coin panel with its exit button
        // stands in its place.
        Assert.Null(Find(Canvas + "/UIRightTopGroup/UIEventButton"));
        Assert.NotNull(Find(Canvas + "/UIRightTopGroup/UIPetCoin"));
        // 300 kills, then leaving through the exit button, ends in a slip.
        MainGameModel.MonsterKillCount = 300;
        Run("click " + Canvas + "/UIRightTopGroup/UIPetCoin/ExitButton");
        EngineHost.Run(11.5f);

        // The 150 exp a normal slip pays for 300 kills, times 30, is 4500, which the alert shows
        // as 4.5K.
        Assert.Equal(150 * 30, User.Instance.Exp);
        Assert.Contains(">4.5K<", AlertMessage);
        Assert.True(Model.IsMainStage);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void NoEventStageWhileTheEventCodeIsNormal()
    {
        if (Isolated())
            return;
        // With the event code set to "normal" in the lobby, the event button is never created.
        EnterMainGame(() => GameData.EventCode = "normal");

        Assert.Null(Find(Canvas + "/UIRightTopGroup/UIEventButton"));
    }

    // G23

    protected static void EquipForceMetal(int stock)
    {
        // Gives the stock of the item, then equips it on the current body. That equip call must
        // return 0.
        User.Instance.AddQuantityOfItem(1400000005, stock);
        Assert.Equal(0, User.Instance.EquipForceMetal(User.Instance.BodyId, 1400000005));
    }

    [Fact]
    public void ForceMetalIsSpentEveryTenShots()
    {
        if (Isolated())
            return;
        // A stock of 2. The panel click turns its use on.
        EnterMainGame(() => EquipForceMetal(2));
        Run("click " + Canvas + "/UIForceMetalPanel");
        Assert.True(User.Instance.IsUseForceMetal);

        // After one piece is spent, one remains and it stays equipped.
        RunUntil(() => MainGameModel.ConsumedForceMetal == 1, 60);
        Assert.Equal(1, User.Instance.GetQuantityOfItem(1400000005));
        Assert.NotNull(User.Instance.EquippedForceMetalCurrentBodyId);
    }

    [Fact]
    public void ForceMetalRunningOutIsUnequipped()
    {
        if (Isolated())
            return;
        // With a stock of 1, spending it unequips the item.
        EnterMainGame(() => EquipForceMetal(1));
        Run("click " + Canvas + "/UIForceMetalPanel");

        RunUntil(() => User.Instance.EquippedForceMetalCurrentBodyId == null, 60);
        EngineHost.Run(0.1f);
        // The server attribute is named after the body's class type, and an unequipped slot holds
        // the string "0".
        Assert.Equal("0", Server("Equipped" + (User.ClassType)User.Instance.BodyId + "ForceMetal").S);
        Run("click " + Canvas + "/UIForceMetalPanel");
        // With nothing equipped, the panel click no longer turns its use on.
        Assert.False(User.Instance.IsUseForceMetal);
    }

    // G24

    [Fact]
    public void ThePauseWindowLeavesForTheLobbyWithTheExp()
    {
        if (Isolated())
            return;
        EnterMainGame();
        Run("key Escape");
        Assert.NotNull(Find(Pause));
        // Pausing stops both time and audio.
        Assert.Equal(0, Time.timeScale);
        Assert.True(AudioListener.pause);

        // The slider's value is set directly, and each handler is then sent by name, so the
        // settings are read from the controls.
        Find(Pause + "/Window/BgmVolume/VolumeSlider").GetComponent<Slider>().value = 0.5f;
        Run("send " + Pause + " OnBgmVolumeChanged", "click " + Pause + "/Window/EnvironmentEffect/ToggleGroupTab/Low", "send " + Pause + " OnEnvironmentChange",
            "click " + Pause + "/Window/VibrationToggle/Toggle", "send " + Pause + " OnVibrationChanged");
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("BgmVolume", 1));
        Assert.Equal(EnvironmentEffectSelector.GameEnvironmentState.Low, EnvironmentEffectSelector.CurrentEnvironment);
        Assert.Equal(0, PlayerPrefs.GetInt("Vibration"));

        // 300 kills are pending when the player leaves, and they are paid as 150 exp on the way
        // out.
        MainGameModel.MonsterKillCount = 300;
        Run("send " + Pause + " OnClickExitModeButton");
        Assert.Equal(GameText(105000116), AlertMessage);
        Confirm();
        RunUntil(() => SceneName == "MainLobby");
        // The exp alert shows up in the lobby, after the scene change, and time runs again there.
        RunUntil(() => Find(Alert) != null);

        Assert.Contains(">150<", AlertMessage);
        Assert.Equal(150, User.Instance.Exp);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void ResumingInsteadOfLeavingGoesOnWithTheRun()
    {
        if (Isolated())
            return;
        EnterMainGame();
        // CloseWindow resumes instead of leaving: time and audio run again, and the mode goes on.
        Run("key Escape", "send " + Pause + " CloseWindow");

        Assert.Null(Find(Pause));
        Assert.Equal(1, Time.timeScale);
        Assert.False(AudioListener.pause);
        EngineHost.Run(1);
        Assert.Equal("MainGameMode", SceneName);
        // Escape opens the pause window again, so closing it left the key working.
        Run("key Escape");
        Assert.NotNull(Find(Pause));
    }

    [Fact]
    public void LeavingWhileSignedOutSendsTheExpOnceSignedInAgain()
    {
        if (Isolated())
            return;
        EnterMainGame(login: "Google");
        MainGameModel.MonsterKillCount = 300;
        // Signs out and makes id tokens expire at once (negative lifetime), so leaving the mode
        // has to go through the reconnect process.
        GoogleLoginView.Instance.LogOut();
        PlayGamesPlatform.IdTokenLifetime = TimeSpan.FromSeconds(-1);

        Run("key Escape", "send " + Pause + " OnClickExitModeButton");
        Confirm();
        RunUntil(() => UIReconnectWindow.InReconnectProcess);
        // A one-hour token lifetime lets the reconnect succeed. Then the pending 150 exp must
        // reach the server.
        PlayGamesPlatform.IdTokenLifetime = TimeSpan.FromHours(1);
        RunUntil(() => SceneName == "MainLobby" && !UIReconnectWindow.InReconnectProcess, 30);
        EngineHost.Run(0.5f);

        Assert.Equal("150", Server("Exp").N);
    }

    // G25

    [Fact]
    public void ATimeSlipShowsTheMissionItCompleted()
    {
        if (Isolated())
            return;
        EnterMainGame();
        MainGameModel.MonsterKillCount = 300;
        ClickTimeSlipRow();
        Confirm();
        EngineHost.Run(11.5f);

        string title = Find(Canvas + "/UIMissionNotify/Window/TextElementTitle").GetComponent<TextMeshProUGUI>().text;
        string content = Find(Canvas + "/UIMissionNotify/Window/TextElementContent").GetComponent<TextMeshProUGUI>().text;
        // Single fails unless exactly one time-slip mission has the shown title. Its text must
        // match, and it must not yet be marked complete.
        var mission = GameData.Instance.MissionContainer.Values.Single(m => m.Type == MissionType.TimeSlip && m.Name == title);
        Assert.Equal(mission.Explain, content);
        Assert.DoesNotContain(mission.Id, GameData.Instance.CompleteMissions);
    }

    [Fact]
    public void PastChapterSixATimeSlipCountsForTheEndlessMission()
    {
        if (Isolated())
            return;
        // At chapter 7, the 300 kills of a slip are all added to the endless mission's count.
        EnterMainGame(() => User.Instance.Chapter = 7);
        MainGameModel.MonsterKillCount = 300;
        ClickTimeSlipRow();
        Confirm();
        EngineHost.Run(11.5f);

        Assert.Equal(300, User.Instance.GetUserMission(BossMission.EndlessMissionId).count);
    }

    // G26

    [Fact]
    public void ANewPlayerTappingInAutoModeIsHitAndReachesTheTimeSlipTutorial()
    {
        if (Isolated())
            return;
        EnterMainGame();
        Run("click " + Canvas + "/UIAutoButton");
        double lowest = Model.UserHealth;
        // Up to 1200 taps, 0.5 s apart in auto mode, until the time-slip tutorial text shows. The
        // player must never die along the way.
        for (int i = 0; i < 1200 && !Shows(GameText(106120005)); i++)
        {
            Run("click " + Canvas + "/TouchAttack", "wait 0.5");
            lowest = Math.Min(lowest, Model.UserHealth);
            Assert.False(View.UserView.IsDead, "died at " + MainGameModel.MonsterKillCount);
        }
        Assert.True(MainGameModel.MonsterKillCount >= 300);
        // The lowest health seen being under max proves monsters hit the player.
        Assert.True(lowest < User.Instance.MaxHealth);
    }

    [Fact]
    public void TheTimeSlipTutorialSlipsOnceAndIsCleared()
    {
        if (Isolated())
            return;
        EnterMainGame();
        MainGameModel.MonsterKillCount = 300;

        // The tutorial timing is real time, so this waits on the wall clock for the slip the
        // tutorial starts. Tutorial 1 is already clear by then.
        WaitRealTime(() => Model.IsTimeslipTweening);
        Assert.True(User.Instance.IsTutorialClear[1]);
        EngineHost.Run(0.1f);
        // Tutorial 2 is marked clear a tenth of a second later, both locally and on the server.
        Assert.True(User.Instance.IsTutorialClear[2]);
        Assert.True(ServerTutorialClear(2));
        EngineHost.Run(11.5f);
        Assert.True(User.Instance.Exp >= 150);

        // A second 300 kills does not start the tutorial again.
        MainGameModel.MonsterKillCount = 300;
        EngineHost.Run(2);
        Assert.False(View.TutorialView.IsDoingTutorial);
    }

    [Fact]
    public void ATutorialWithoutStepsEndsAtOnce()
    {
        if (Isolated())
            return;
        // Level 13 at chapter 2. The lobby tutorials are allowed to finish before the elite kill
        // that raises the level to 14.
        EnterMainGame(() => { User.Instance.Chapter = 2; User.Instance.Level = 13; });
        WaitRealTime(() => !View.TutorialView.IsDoingTutorial);
        Model.LevelInGame = 13;
        KillAnElite();

        Assert.Equal(14, User.Instance.Level);
        // The level-up looks for a tutorial with no steps, logs this message, and leaves no
        // tutorial running.
        Assert.Contains("Not Find TutorialType", Output.ToString());
        Assert.False(View.TutorialView.IsDoingTutorial);
    }

    // G27, B20

    [Fact]
    public void TheChapterCutsceneIsShownOnce()
    {
        if (Isolated())
            return;
        EnterMainGame();
        const string cutscene = "MainGameApplication/View/Front Canvas/ScenarioCutscene";
        Assert.Equal(GameText(106130001), Find(cutscene + "/Text").GetComponent<TextMeshProUGUI>().text);
        // Each page takes two clicks. The second page's text follows the first.
        Run("click " + cutscene, "click " + cutscene);
        Assert.Equal(GameText(106130002), Find(cutscene + "/Text").GetComponent<TextMeshProUGUI>().text);
        Run("click " + cutscene, "click " + cutscene);

        Assert.Null(Find(cutscene));
        // After the last page the cutscene is gone, and its key is recorded between bars in
        // PlayerPrefs.
        Assert.Equal("|Chapter/1|", PlayerPrefs.GetString("CutsceneShowRecord"));
    }

    [Fact]
    public void ACutsceneAlreadyShownIsNotShownAgain()
    {
        if (Isolated())
            return;
        // A record already holding the chapter's key keeps the cutscene from ever showing.
        EnterMainGame(() => PlayerPrefs.SetString("CutsceneShowRecord", "|Chapter/1|"));

        Assert.Null(Find("MainGameApplication/View/Front Canvas/ScenarioCutscene"));
    }

    // G28

    [Fact]
    public void TheComboCountsHitsAndEndsHalfASecondAfterTheLast()
    {
        if (Isolated())
            return;
        EnterMainGame();
        RunUntil(() => View.FindClosestMonster(GameData.AttackRange) != null);
        var combo = Model.ComboModel;

        // Taps until the combo reaches 3, then stops tapping so that only the timeout can end it.
        TapUntil(() => combo.Combo >= 3);
        float lastHit = Time.time;
        int count = combo.Combo;
        RunUntil(() =>
        {
            // Moves lastHit forward whenever the combo grows, because ranged shots can still add
            // hits after the taps stop. The loop ends when the combo drops to 0.
            lastHit = combo.Combo > count ? Time.time : lastHit;
            count = combo.Combo;
            return count == 0;
        }, 5);
        // The combo drops between 0.5 and 0.6 s after the last hit; the extra tenth allows for
        // frame steps.
        Assert.InRange(Time.time - lastHit, 0.5f, 0.6f);
    }

    // G29, B17

    [Fact]
    public void AnEliteKillRaisesThePlayersLevel()
    {
        if (Isolated())
            return;
        // Level 7 with the "Google" login. The elite kill raises the level to 8.
        EnterMainGame(() => User.Instance.Level = 7, "Google");
        Model.LevelInGame = 7;
        double maxHealth = User.Instance.MaxHealth;
        double health = Model.UserHealth;

        KillAnElite();

        Assert.Equal(8, User.Instance.Level);
        // Current health grows by exactly as much as max health rose.
        Assert.Equal(health + User.Instance.MaxHealth - maxHealth, Model.UserHealth);
        RunUntil(() => Shows(GameText(100060007)), 5);
        EngineHost.Run(0.1f);
        Assert.Equal("8", Server("UserLevel").N);
        Assert.Contains(new System.Collections.Generic.KeyValuePair<string, long>(GPGSIds.leaderboard_level_leaderboard, 8), PlayGamesPlatform.Instance.ReportedScores);
        // Level 8 goes to the level leaderboard, and the named achievement reports 100 progress.
        Assert.Contains(new System.Collections.Generic.KeyValuePair<string, double>("GPGS_ID_1_8", 100), PlayGamesPlatform.Instance.ReportedProgress);
    }

    // G30

    [Fact]
    public void TheBackgroundFollowsTheHourAndFlowsBetweenGroups()
    {
        if (Isolated())
            return;
        EnterMainGame();
        // Day is local hours 6 to 17 inclusive. The background animator is set to match, and it
        // stands still at speed 0.
        bool day = DateTime.Now.Hour >= 6 && DateTime.Now.Hour < 18;
        Assert.Equal(day, View.BackgroundAnimator.GetBool("IsDay"));
        Assert.Equal(0, View.BackgroundAnimator.speed);

        // Tapping eventually makes the background flow at speed 1. It stops again within 5 s.
        TapUntil(() => View.IsBackgroundFlow, 5000);
        Assert.Equal(1, View.BackgroundAnimator.speed);
        RunUntil(() => !View.IsBackgroundFlow, 5);
        Assert.Equal(0, View.BackgroundAnimator.speed);
    }
}
