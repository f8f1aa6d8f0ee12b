/*
 * Checks MainGameMode's core play loop on a new guest account: waves and elites, player, pet and
 * monster combat, touch, grenade and fever damage, auto mode, the growth panel's quests, weapons
 * and stats, and the monster pools. Each test first returns when Isolated() holds, then goes
 * through EnterMainGame, which waits in real time for the lobby tutorial to enter the mode and for
 * the model's quest timers to exist. Helpers reach the model and view through App, a fresh scene
 * search each time. Tap and ClickSlot invoke handlers directly without running a frame, so tests
 * that need the effects of frames step or run the engine afterwards. Damage checks compare hp
 * before and after against formulas built from the model's attack power and combo.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using AwsBackend;
using UnityEngine;
using Xunit;

/// <summary>
/// MainGameMode, part 1 (G1-G15, B15): the stage, its waves and combat, the growth panel, quests,
/// weapons and stats, and the object pools beneath them; each from the Player's start through the
/// lobby tutorial's mode entry.
/// </summary>
public class MainGameTests : GameTest
{
    /// <summary>
    /// Unlike the event tests, these prefixes end with a slash, so paths append to them directly.
    /// </summary>
    protected const string Canvas = "MainGameApplication/View/UI Canvas/";
    protected const string Growth = Canvas + "UIGrowthPanel/UIContent/Scroll View/Viewport/";
    protected const string GrowthElement = Growth + "ContentPanel/UIMainGameGrowthElement(Clone)";
    protected const string StatElement = Growth + "StatContentPanel/UIMainGameGrowthElement(Clone)";

    protected static string S(ulong id) => GameData.Instance.Strings[id];

    protected static MainGameApplication App => UnityEngine.Object.FindObjectOfType<MainGameApplication>();

    /// <summary>
    /// App is null outside the mode, so reading Model there throws.
    /// </summary>
    protected static MainGameModel Model => App.model;

    /// <summary>
    /// Monster data is looked up by instance id. The tests allow it to be null once the monster is
    /// gone.
    /// </summary>
    protected static Monster Data(MainGameMonsterView monster) => Model.MonsterModel.GetMonsterInstanceData(monster.InstanceId);

    /// <summary>
    /// A new account's way in: the lobby's General tutorial times its steps on a real-time clock,
    /// then enters the mode. lobby runs in the lobby first (what the player owns).
    /// </summary>
    protected void EnterMainGame(Action lobby = null)
    {
        FirstStartAsGuest();
        EnterLobby();
        lobby?.Invoke();
        // Steps frames with 5 ms sleeps so the tutorial's real-time clock moves, giving up after
        // 30 s without failing. The RunUntil after it then fails if the mode never loaded.
        var clock = Stopwatch.StartNew();
        while (SceneName != "MainGameMode" && clock.Elapsed.TotalSeconds < 30)
        {
            EngineHost.Step();
            Thread.Sleep(5);
        }
        // QuestTimesKeys is checked too, as later quest checks read the recorded quest times.
        RunUntil(() => App != null && Model.QuestTimesKeys != null);
        EngineHost.Run(0.1f);
    }

    /// <summary>Enters the mode with the first pet owned and equipped, and returns its view.</summary>
    protected MainGamePetView EnterMainGameWithAPet()
    {
        EnterMainGame(() =>
        {
            ulong petId = GameData.Instance.Pets.Keys.First();
            User.Instance.SetPetLevel(petId, 1);
            // The equipped slot is indexed by the pet's type, so only the first pet's type slot is
            // set.
            User.Instance.EquippedPetArray[(int)GameData.Instance.GetPet(petId).type] = petId;
        });
        // Single asserts that exactly one pet view carries data.
        return App.view.PetActor.Single(p => p.Data != null);
    }

    /// <summary>Plays on until a common monster stands in the player's range and returns it.</summary>
    protected MainGameMonsterView MonsterInRange()
    {
        RunUntil(() => App.view.FindClosestMonster(GameData.AttackRange) != null, 30);
        return App.view.FindClosestMonster(GameData.AttackRange);
    }

    /// <summary>Clicks the button at the path (as the Player's click, without running a frame).</summary>
    protected static void Tap(string path)
    {
        // Calls onClick directly, so no DisabledCover check runs, unlike Run's click.
        GameHost.Find(path).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
    }

    /// <summary>
    /// Clicks the require slot of the growth element at the index (an inspector-wired button: the
    /// Player's send), without running a frame.
    /// </summary>
    protected static void ClickSlot(string element, int index)
    {
        // The "#index" suffix picks the element clone at that index. SendMessage reaches the
        // slot's handler, which is wired in the inspector.
        GameHost.Find(element + "#" + index).SendMessage("OnRequireSlotClick", 0);
    }

    /// <summary>Taps the touch attack until the kill count reaches the number.</summary>
    protected void TapUntilKills(int kills)
    {
        RunUntil(() =>
        {
            // Five taps per frame check, for up to 120 s, until the kill count reaches the target.
            for (int i = 0; i < 5; i++)
                Tap(Canvas + "TouchAttack");
            return MainGameModel.MonsterKillCount >= kills;
        }, 120);
    }

    [Fact]
    public void StageStartsWithTheMainGameTutorialAndItsGift()
    {
        if (Isolated())
            return;
        EnterMainGame();

        Assert.True(App.view.TutorialView.IsDoingTutorial);
        // Starting values on a new account: 300 gold, 5 s of fever, 30 kills to charge the fever,
        // and one grenade.
        Assert.Equal(300, Model.Money);
        Assert.Equal(5, Model.FeverTime);
        Assert.Equal(30, Model.RequireKillCountFever);
        Assert.Contains(Canvas + "UIGranadeButton/CountText: 1/1", Screen);
        // The rescue timer text starts with 00:59:5, as only a few seconds have passed by now.
        Assert.Contains(Canvas + "UIRightTopGroup/UIRescueTimer/_valueText: 00:59:5", Screen);
        Assert.Contains(GrowthElement + "/_mainText: " + GameData.Instance.GetQuest(500000001).Name, Screen);
        // The kill counter shows the current count over the model's required count.
        Assert.Matches(@"UIMonsterKillCount/_valueText: \d+/" + Model.RequireMonsterKillCount + "\r?\n", Screen);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void WavesBringAnEliteEveryHundredSpawnsAfterAWarning()
    {
        if (Isolated())
            return;
        EnterMainGame();
        // Taps until 86 spawns, by which time the warning text must be on screen.
        RunUntil(() =>
        {
            Tap(Canvas + "TouchAttack");
            return Model.SpawnedCount >= 86;
        }, 200);
        Assert.Contains(S(100060000), Screen);

        RunUntil(() => App.view.UnCommonMonsterList.Count > 0, 60);
        var elite = App.view.UnCommonMonsterList[0];
        // The elite is the 100th spawn, and its max hp is above that monster id's base data.
        Assert.Equal(100, Model.SpawnedCount);
        Assert.Equal(MonsterInformation.MonsterType.Elite, elite.MonsterInfo.type);
        Assert.Contains(S(101060005), Screen);
        Assert.True(Data(elite).maxHp > GameData.Instance.Monsters[901020001].maxHp);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void ThePlayerShootsTheClosestMonsterInRange()
    {
        if (Isolated())
            return;
        EnterMainGame();
        var monster = MonsterInRange();
        double hp = Data(monster).currentHp;
        RunUntil(() => Data(monster).currentHp < hp, 5);

        // Weapon attack plus the combo of one, at the near distance band (x1.2).
        Assert.Equal(hp - (Model.MainGameAttackPower + 1) * 1.2, Data(monster).currentHp, 3);
        Assert.True(monster.IsDamaged);
    }

    [Fact]
    public void LateInARunTheRookiePistolFiresAtTheEndOfEveryCrosshairMove()
    {
        if (Isolated())
            return;
        EnterMainGame();
        // Plays on to game time 600 s, when the run is late enough for this check.
        RunUntil(() => Time.time >= 600, 700);
        var player = App.view.UserView;
        // A move of 1/1.5 s lasts to the first frame at or past that time; none ends without a shot.
        // The last move of a stretch of moving is cut short when the field empties, and fires none.
        int framesPerMove = (int)Math.Ceiling(1 / 1.5f / EngineHost.FrameTime);
        int shots = 0, movingFrames = 0, moves = 0;
        for (int frame = 0; frame < 30 / EngineHost.FrameTime; frame++)
        {
            float lastShot = player.FLastAttackedTime;
            EngineHost.Step();
            // A run of moving frames resets to 0 whenever the crosshair stops, and each full
            // framesPerMove within a run counts one move.
            movingFrames = Model.IsCrossHairMoving ? movingFrames + 1 : 0;
            moves += movingFrames > 0 && movingFrames % framesPerMove == 0 ? 1 : 0;
            // A shot is counted whenever the player's last-attack time changes during the step.
            shots += player.FLastAttackedTime != lastShot ? 1 : 0;
        }

        Assert.Equal(1.5f, Model.AttackSpeed);
        // Allows one shot more or less than moves, for a cut-short last move and a move that spans
        // a frame boundary.
        Assert.InRange(shots, moves - 1, moves + 1);
    }

    [Fact]
    public void WaitingAloneTheMonstersKeepDyingAndHurtThePlayer()
    {
        if (Isolated())
            return;
        EnterMainGame();

        // With no taps, the player still kills more than one group's spawn count before dying at 0
        // health.
        RunUntil(() => App.view.UserView.IsDead, 240);
        Assert.True(MainGameModel.MonsterKillCount > Model.CurrentSpawnSettings.spawnCountPerGroup);
        Assert.Equal(0, Model.UserHealth);
    }

    [Fact]
    public void AMonsterHitByThePlayerMovesOnAfterItsReaction()
    {
        if (Isolated())
            return;
        EnterMainGame();
        var monster = MonsterInRange();
        RunUntil(() => monster.IsDamaged, 5);

        // Within a second of being hit, the monster is stable again and its animator's IsMove flag
        // is back on.
        RunUntil(() => monster.IsStable && monster.GetComponent<Animator>().GetBool("IsMove"), 1);
    }

    [Fact]
    public void AMonsterHitsThePlayerOnItsAnimationEventAndKillsHim()
    {
        if (Isolated())
            return;
        EnterMainGame();
        RunUntil(() => App.view.MonsterList.Any(m => m.IsAttack), 120);
        var attacker = App.view.MonsterList.First(m => m.IsAttack);

        // One hit event takes exactly the attacker's attack power from full health. The loop then
        // keeps sending hits until the player is dead.
        attacker.gameObject.SendMessage("OnAttackHit");
        Assert.Equal(Model.User.MaxHealth - Data(attacker).attackPower, Model.UserHealth, 3);

        while (!App.view.UserView.IsDead)
        {
            attacker.gameObject.SendMessage("OnAttackHit");
        }
        EngineHost.Run(0.1f);
        // The death starts a time slip within a tenth of a second.
        Assert.True(Model.IsTimeslipTweening);
    }

    [Fact]
    public void AKillPaysGoldCountsAndChargesTheFever()
    {
        if (Isolated())
            return;
        EnterMainGame();
        var monster = MonsterInRange();
        int kills = (int)MainGameModel.MonsterKillCount;
        double money = Model.Money;
        // The base gold reward is cut to an int before the factor is applied. For example, 12.7
        // becomes 12, and with a factor of 2 the kill pays 24.
        double reward = (int)Data(monster).baseGoldReward * Model.MonsterRewardFactor;

        // PlayDeadAnimation counts the kill and pays at once; the asserts run without a frame in
        // between.
        monster.PlayDeadAnimation();

        Assert.Equal(kills + 1, MainGameModel.MonsterKillCount);
        Assert.Equal(money + reward, Model.Money);
        Assert.Equal(kills + 1, Model.monsterKillCountFever);
        // After 2.1 s the dead monster's object is deactivated.
        EngineHost.Run(2.1f);
        Assert.False(monster.gameObject.activeSelf);
        // The counter popped as the kill's particle reached it, and came back to its own size.
        Assert.InRange(Find(Canvas + "UIMonsterKillCount/_valueText").transform.localScale.x, 1f, 1.2f);
    }

    [Fact]
    public void AnEquippedPetShootsTheClosestMonster()
    {
        if (Isolated())
            return;
        var pet = EnterMainGameWithAPet();
        MonsterInRange();
        float last = pet.FLastAttackedTime;
        MainGameMonsterView target;
        double hp;
        do
        {
            // Records the closest target and its hp before each step, until the pet's attack time
            // changes.
            target = App.view.FindClosestMonster(pet.Data.AttackRange);
            hp = Data(target).currentHp;
            EngineHost.Step();
        }
        while (pet.FLastAttackedTime == last);

        // The target is either gone or lost at least the pet's attack power, with 1e-6 slack.
        Assert.True(Data(target) == null || Data(target).currentHp <= hp - pet.Data.AttackPower + 1e-6);
    }

    [Fact]
    public void AKilledPetPlaysItsDeathUntilATimeSlipBringsItBack()
    {
        if (Isolated())
            return;
        var pet = EnterMainGameWithAPet();
        // The pet stands level with the player, in the monsters' way.
        pet.transform.position = App.view.UserView.transform.position;
        pet.Data.currentHp = 1;

        RunUntil(() => pet.Data == null, 120);
        // While dead, the pet keeps its animator controller and plays IsDead.
        Assert.True(pet.PetAnimator.GetBool("IsDead"));
        Assert.NotNull(pet.PetAnimator.runtimeAnimatorController);

        // A rescue timer of 1 s forces a slip. Once the slip ends, the pet has its data back and
        // is no longer dead.
        Model.RescueTime = 1;
        RunUntil(() => Model.IsTimeslipTweening, 3);
        RunUntil(() => !Model.IsTimeslipTweening, 15);
        Assert.NotNull(pet.Data);
        Assert.False(pet.PetAnimator.GetBool("IsDead"));
    }

    [Fact]
    public void ATouchHitsTheClosestMonsterForATenthOfTheAttack()
    {
        if (Isolated())
            return;
        EnterMainGame();
        var monster = MonsterInRange();
        double hp = Data(monster).currentHp;
        int combo = Model.ComboModel.Combo;
        int vibrations = EngineHost.VibrateCount;

        Tap(Canvas + "TouchAttack");

        // Touch damage is (attack + combo) × (0.1 + touch stat). For example, an attack of 10, a
        // combo of 2 and a stat of 0 take 1.2 hp.
        Assert.Equal(hp - (Model.MainGameAttackPower + combo) * (0.1f + GameData.Instance.GetStatValue(User.StatType.TouchAttackPower)), Data(monster).currentHp, 3);
        // A touch must not vibrate.
        Assert.Equal(vibrations, EngineHost.VibrateCount);
        EngineHost.Step();
        // The touch's damage text appears after one frame.
        Assert.Contains("UITouchDamageText(Clone)", Screen);
    }

    [Fact]
    public void ATouchWithNoMonsterUpHitsNothing()
    {
        if (Isolated())
            return;
        EnterMainGame();
        // Loops over a copy, so the loop is unaffected if a death changes MonsterList.
        foreach (var monster in App.view.MonsterList.ToList())
            monster.PlayDeadAnimation();
        double money = Model.Money;

        // With no monster up, a touch spawns no damage text and pays nothing.
        Run("click " + Canvas + "TouchAttack");

        Assert.DoesNotContain("UITouchDamageText(Clone)", Screen);
        Assert.Equal(money, Model.Money);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void AutoModeBuysQuestsAndWeaponsAndCutsTheGold()
    {
        if (Isolated())
            return;
        EnterMainGame();
        Run("click " + Canvas + "UIAutoButton");
        Assert.True(User.Instance.IsAutoMode);
        // After 1.1 s, auto mode has bought the first quest to level 3 and levelled the weapon.
        EngineHost.Run(1.1f);

        Assert.Equal(3, GameData.Instance.GetQuest(500000001).Level);
        Assert.True(Model.EquippedWeapon.Level > 1);

        var monster = MonsterInRange();
        double money = Model.Money;
        double reward = (int)Data(monster).baseGoldReward * Model.MonsterRewardFactor;
        monster.PlayDeadAnimation();
        // In auto mode a kill pays 80% of its reward. For example, a reward of 50 pays 40.
        Assert.Equal(money + reward * 0.8, Model.Money, 6);
    }

    [Fact]
    public void AGrenadeHitsEveryMonsterOnceAndThenThereIsNoneLeft()
    {
        if (Isolated())
            return;
        EnterMainGame();
        MonsterInRange();
        var hps = App.view.MonsterList.ToDictionary(m => m, m => Data(m).currentHp);
        // Grenade damage is the attack power times (the default rate + the grenade stat).
        double damage = Model.MainGameAttackPower * (GameData.GrenadeDefaultDamageRate + GameData.Instance.GetStatValue(User.StatType.GrenadePower));

        Run("click " + Canvas + "UIGranadeButton");
        // Throwing spends the grenade at once, and the button reads 0/1.
        Assert.Equal(0, Model.GrenadeCount);
        Assert.Contains(Canvas + "UIGranadeButton/CountText: 0/1", Screen);
        EngineHost.Run(1);
        // Each monster present before the throw is gone or lost at least the grenade damage.
        foreach (var pair in hps)
            Assert.True(Data(pair.Key) == null || Data(pair.Key).currentHp <= pair.Value - damage + 1e-6);
        EngineHost.Run(1);
        Assert.False(Model.OnGrenadeProcessing);

        var monster = MonsterInRange();
        double hp = Data(monster).currentHp;
        // With no grenade left, a tap starts no throw and the count stays at 0.
        Tap(Canvas + "UIGranadeButton");
        Assert.False(Model.OnGrenadeProcessing);
        Assert.Equal(0, Model.GrenadeCount);
    }

    [Fact]
    public void WithAGrenadeLeftTheButtonStaysCoveredUntilTheThrowEnds()
    {
        if (Isolated())
            return;
        EnterMainGame();
        // With two grenades, one remains after a throw. The cover still stays on until the throw
        // ends, about 2 s later.
        Model.GrenadeCount = 2;

        Run("click " + Canvas + "UIGranadeButton");
        App.view.GrenadeButton.UpdateUI();
        Assert.NotNull(Find(Canvas + "UIGranadeButton/DisabledCover"));
        EngineHost.Run(2.1f);
        Assert.False(Model.OnGrenadeProcessing);
        Assert.Null(Find(Canvas + "UIGranadeButton/DisabledCover"));
    }

    [Fact]
    public void FeverStartsOnlyWhenReadyAndEndsAfterItsTime()
    {
        if (Isolated())
            return;
        EnterMainGame();
        // Clicking the fever button before it is charged leaves it NotReady.
        Run("click " + Canvas + "UIFeverButton");
        Assert.Equal(MainGameModel.FeverState.NotReady, Model.CurrentFeverState);

        TapUntilKills(Model.RequireKillCountFever);
        Assert.Equal(MainGameModel.FeverState.Ready, Model.CurrentFeverState);
        Assert.Null(Find(Canvas + "UIFeverButton/DisabledCover"));

        Run("click " + Canvas + "UIFeverButton");
        Assert.Equal(MainGameModel.FeverState.Fever, Model.CurrentFeverState);
        Assert.Contains(S(101060016), Screen);
        EngineHost.Run(0.6f);
        var monster = MonsterInRange();
        double hp = Data(monster).currentHp;
        int combo = Model.ComboModel.Combo;
        Tap(Canvas + "TouchAttack");
        // During fever a touch hits for 0.1 × 2.5 of (attack + combo). For example, an attack of
        // 10 and a combo of 2 take 3 hp.
        Assert.Equal(hp - (Model.MainGameAttackPower + combo) * 0.1f * 2.5f, Data(monster).currentHp, 3);
        TapUntilKills((int)MainGameModel.MonsterKillCount + 1);
        // A kill during fever leaves the fever kill count at 0.
        Assert.Equal(0, Model.monsterKillCountFever);

        // Fever ends after FeverTime seconds, back to NotReady.
        EngineHost.Run(Model.FeverTime);
        Assert.Equal(MainGameModel.FeverState.NotReady, Model.CurrentFeverState);
    }

    [Fact]
    public void GrowthTabsShowStatsQuestsAndWeaponsAndThePanelFolds()
    {
        if (Isolated())
            return;
        EnterMainGame();
        // The path is quoted because "UI Canvas" holds a space.
        Run("click \"" + Canvas + "ToggleGroupGrowthTab/ToggleStat\"");
        Stat attack = GameData.Instance.GetStat(701000001);
        // The stat row's text puts the name with " Lv. 0" and the description, formatted with 10,
        // into the format string.
        Assert.Contains(StatElement + "/_mainText: " + OMTUtility.GetGameStringFormat(101000032, attack.Name + " Lv. 0", string.Format(attack.Description, 10)), Screen);
        Assert.Contains(Growth + "StatContentPanel/UIMainGameTimeSlipElement(Clone)/_mainText: " + S(101010000), Screen);

        Run("click \"" + Canvas + "ToggleGroupGrowthTab/ToggleWeapon\"");
        Assert.Contains(GrowthElement + "/_mainText: " + OMTUtility.GetGameString(100010019) + Model.EquippedWeapon.Name, Screen);

        // Folding the growth panel removes its tab group; the user info panel folds as well.
        Run("click \"" + Canvas + "UIGrowthPanel/SizeButton\"");
        Assert.False(App.view.IsGrowthPanelExpanded);
        Assert.Null(Find(Canvas + "ToggleGroupGrowthTab"));
        Run("click " + Canvas + "UIUserInfoHud/SizeButton");
        Assert.False(App.view.IsCharacterPanelExpanded);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void AQuestIsBoughtAfterItsPreviousOneAndLevelledUpForMoney()
    {
        if (Isolated())
            return;
        EnterMainGame();
        Quest first = GameData.Instance.GetQuest(500000001), second = GameData.Instance.GetQuest(500000002);
        double money = Model.Money;

        // The second quest cannot be bought before the first one.
        ClickSlot(GrowthElement, 1);
        Assert.Equal(0, second.Level);
        ClickSlot(GrowthElement, 0);
        Assert.Equal(1, first.Level);
        Assert.Equal(money - first.BaseCost, Model.Money);
        ClickSlot(GrowthElement, 0);
        Assert.Equal(2, first.Level);
        // The second level costs 1.5 times the base cost. For example, a base cost of 100 spends
        // 100, then 150, which is 250 in all.
        Assert.Equal(money - first.BaseCost * 2.5, Model.Money);

        // One gold short, the purchase is refused and the gold is left as it was.
        Model.Money = second.BaseCost - 1;
        ClickSlot(GrowthElement, 1);
        Assert.Equal(0, second.Level);
        Assert.Equal(second.BaseCost - 1, Model.Money);
    }

    [Fact]
    public void AGrowthElementUpdatedWhileCulledShowsTheUpdateOnceUnculled()
    {
        if (Isolated())
            return;
        EnterMainGame();
        Quest quest = GameData.Instance.GetQuest(500000001);
        var cover = Find(GrowthElement + "/_elementCoverUI").GetComponent<UnityEngine.UI.Image>();

        // While the element is culled, the update is held back. Unculling shows the new level.
        cover.onCullStateChanged.Invoke(true);
        ClickSlot(GrowthElement, 0);
        App.view.GrowthPanel.UpdatePanel();
        Assert.DoesNotContain(quest.Name + " Lv.1", Screen);
        cover.onCullStateChanged.Invoke(false);

        Assert.Contains(GrowthElement + "/_mainText: " + quest.Name + " Lv.1", Screen);
    }

    [Fact]
    public void ABoughtQuestPaysItsRewardEachTimeItCompletes()
    {
        if (Isolated())
            return;
        EnterMainGame();
        Quest quest = GameData.Instance.GetQuest(500000001);
        ClickSlot(GrowthElement, 0);
        float started = Model.GetRecordedQuestTime(quest.Id);

        // Runs until the quest has paid twice. A payment counts only in a frame where the recorded
        // time moved and no kill happened, so that kill gold cannot change the money check.
        for (int paid = 0; paid < 2;)
        {
            double money = Model.Money;
            double kills = MainGameModel.MonsterKillCount;
            EngineHost.Step();
            // The progress text is whole seconds, or seconds with three decimals, then "s".
            Assert.Matches(@"^\d+(\.\d{3})?s$", Find(GrowthElement + "/_progressText").GetComponent<TMPro.TextMeshProUGUI>().text);
            if (Model.GetRecordedQuestTime(quest.Id) != started && kills == MainGameModel.MonsterKillCount)
            {
                Assert.Equal(money + quest.Reward, Model.Money, 6);
                // The next recorded time is one CompleteTime after the last, to 1 decimal.
                Assert.Equal(started + quest.CompleteTime, Model.GetRecordedQuestTime(quest.Id), 1);
                started = Model.GetRecordedQuestTime(quest.Id);
                paid++;
            }
        }
    }

    [Fact]
    public void AWeaponLevelsToFiveBeforeTheNextOneIsBought()
    {
        if (Isolated())
            return;
        EnterMainGame();
        Run("click \"" + Canvas + "ToggleGroupGrowthTab/ToggleWeapon\"");
        var first = Model.EquippedWeapon;
        // The next weapon is the entry after the equipped one in WeaponIdList.
        var second = (CommonWeapon)GameData.Instance.GetWeapon(GameData.Instance.WeaponIdList[GameData.Instance.WeaponIdList.IndexOf(first.Id) + 1]);
        Model.Money = 100000;

        ClickSlot(GrowthElement, 1);
        Assert.Equal(0, second.Level);
        double cost = 0;
        // LevelUpCost is read before each click, so cost sums the price of each level up from 1 to
        // 5.
        for (int level = 1; level < 5; level++)
        {
            cost += first.LevelUpCost;
            ClickSlot(GrowthElement, 0);
        }
        Assert.Equal(5, first.Level);
        Assert.Equal(100000 - cost, Model.Money, 6);
        // A click at level 5 changes nothing, neither the level nor the gold.
        ClickSlot(GrowthElement, 0);
        Assert.Equal(5, first.Level);
        Assert.Equal(100000 - cost, Model.Money, 6);

        Model.Money = second.BaseCost - 1;
        ClickSlot(GrowthElement, 1);
        Assert.Equal(0, second.Level);
        Model.Money = second.BaseCost;
        // Buying the second weapon at exactly its cost equips it and leaves 0 gold.
        ClickSlot(GrowthElement, 1);
        Assert.Equal(1, second.Level);
        Assert.Equal(second.Id, Model.EquippedWeaponId);
        Assert.Equal(0, Model.Money);
    }

    [Fact]
    public void AStatIsBoughtWhenTheServerSaysOne()
    {
        if (Isolated())
            return;
        EnterMainGame();
        User.Instance.Exp = 1000;
        Run("click \"" + Canvas + "ToggleGroupGrowthTab/ToggleStat\"");
        Stat stat = GameData.Instance.GetStat(701000001);
        double cost = stat.Cost;

        ClickSlot(StatElement, 0);
        // The stat call stays loading until the next frame brings the server's answer. Exp is
        // spent only then.
        Assert.True(App.view.GrowthPanel.IsLoading);
        EngineHost.Step();
        Assert.False(App.view.GrowthPanel.IsLoading);
        Assert.Equal(1, stat.Level);
        Assert.Equal(1000 - cost, User.Instance.Exp);

        // A "-1" reply from the server leaves both the level and the exp unchanged.
        LambdaService.SetReply("LevelupUserStat", "\"-1\"");
        ClickSlot(StatElement, 0);
        EngineHost.Step();
        Assert.Equal(1, stat.Level);
        Assert.Equal(1000 - cost, User.Instance.Exp);
    }

    [Fact]
    public void AStatCallThatGetsNoAnswerEndsItsLoadingAfterSixSeconds()
    {
        if (Isolated())
            return;
        EnterMainGame();
        User.Instance.Exp = 1000;
        Run("click \"" + Canvas + "ToggleGroupGrowthTab/ToggleStat\"");
        // With AwsManager disabled, the call gets no answer.
        AwsManager.Instance.enabled = false;

        ClickSlot(StatElement, 0);
        EngineHost.Run(5.9f);
        Assert.True(App.view.GrowthPanel.IsLoading);
        // A second click while loading adds no purchase. The loading ends between 5.9 and 6.1 s
        // with nothing bought.
        ClickSlot(StatElement, 0);
        EngineHost.Run(0.2f);
        Assert.False(App.view.GrowthPanel.IsLoading);
        Assert.Equal(0, GameData.Instance.GetStat(701000001).Level);
        Assert.Equal(1000, User.Instance.Exp);
    }

    [Fact]
    public void MonstersComeFromPoolsThatGoWithTheScene()
    {
        if (Isolated())
            return;
        EnterMainGame();
        var monster = MonsterInRange();
        // The pool key is "Monsters/" plus the prefab id padded to 10 digits.
        string path = string.Format("Monsters/{0:D10}", Data(monster).prefabId);
        monster.PlayDeadAnimation();
        EngineHost.Run(2.1f);
        Assert.False(monster.gameObject.activeSelf);
        int pooled = CRObjectPoolManager.GetPooledObjectCount(path);
        Assert.True(pooled > 0);
        // The monster's object goes back to the pool and is reused: the same instance comes back
        // active in MonsterList.
        RunUntil(() => monster.gameObject.activeSelf, 30);
        Assert.Contains(monster, App.view.MonsterList);

        // Leaving for the lobby empties the pool and destroys the monster, which Unity's == null
        // reports.
        OMTUtility.ExitMode();
        RunUntil(() => SceneName == "MainLobby", 30);
        Assert.Equal(0, CRObjectPoolManager.GetPooledObjectCount(path));
        Assert.True(monster == null);
    }
}
