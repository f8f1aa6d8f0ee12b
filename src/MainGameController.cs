/*
 * Runs the main play loop by reading and writing app.model, driving app.view, and reacting to
 * notification strings that arrive through OnNotification. Every fixed tick moves quest timers
 * forward and may advance the spawn step; steps and groups are derived from the static kill count
 * and the current spawn settings. Spawn callbacks build monster views, register them in the view's
 * containers and scale their stats by chapter, group and step. Player, pet, touch, grenade and
 * boss damage all clamp hp at zero and play a death animation, and the death callbacks then handle
 * kill counts, money, fever, level-ups, the boss trigger and the next group. A timeslip resets
 * money, monsters, quests and fever and switches stage, while the private _bossSpawn flag holds
 * step advancement while a boss is in play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LorsaRio.AssetBundles;

using DG.Tweening;

using thelab.mvc;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every method reaches model and view state through app, so Start must run app.view.Initialize and
/// app.model.Initialize before any other member here touches them.
/// </summary>
public class MainGameController : GameController<MainGameApplication>
{
    /// <summary>
    /// Set by StartSpawnBoss and cleared by Initialize, OnPlayerDead and the death of a Boss-type
    /// monster. While it is true, FixedUpdate never calls IncreaseStep and OnMonsterDead starts no
    /// next-group coroutine, so the normal spawn steps stay paused for the boss fight.
    /// </summary>
    bool _bossSpawn = false;

    /// <summary>
    /// View and model are initialized before Initialize because Initialize builds the monster pool,
    /// reads spawn settings and refreshes UI from both.
    /// </summary>
    protected override void Start()
    {
        // The view goes first, so the model and the controller find its containers and panels
        // ready.
        app.view.Initialize();        
        app.model.Initialize();
        Initialize();

        // These callbacks give UpdateByCallback its formatting, and UpdateUI and the death
        // handlers call UpdateByCallback later to refresh both labels.
        app.view.RescueTimeView.UpdateCallback += () =>
        {
            // RescueTime is read as seconds, so a value of 90 displays as "00:01:30".
            app.view.RescueTimeView.UpdateValue(TimeSpan.FromSeconds(app.model.RescueTime).ToString());
        };
        app.view.MonsterKillView.UpdateCallback += () =>
        {
            // No update is made in the warp stage, so the label keeps whatever it showed before
            // the warp began.
            if (!app.model.IsWarpStage)
                app.view.MonsterKillView.UpdateValue(OMTUtility.GetGameStringFormat(100010025, MainGameModel.MonsterKillCount.ToString("0")
                                                                                                , app.model.RequireMonsterKillCount.ToString()));
        };

        // Doubled braces in the format string produce literal JSON braces, giving
        // {"AccountId":"<id>"}. The empty callback discards the result.
        AwsManager.Instance.InvokeLambda("MainGameStart", 
            string.Format("{{\"AccountId\":\"{0}\"}}"
            , AwsManager.Instance.UserID)
            , () => {});
        
        // Auto mode button, uncommon-monster gauge and the full HUD are refreshed once the
        // callbacks above are registered.
        UpdateAutoModeButton();

        UpdateUnCommonMonsterUI();

        UpdateUI();
    }

    /// <summary>
    /// Checks the Escape key each frame; Unity maps the Android back button to Escape.
    /// </summary>
    void Update()
    {
        //For Android Back Button
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Only the top handler runs per press. Peek leaves it on the stack, so any removal is
            // up to the invoked function.
            if (app.model.ExitFunctionStack.Count != 0)
            {
                var function = app.model.ExitFunctionStack.Peek();
                function.Invoke();
            }
            else
            {
                // With no registered handler, the back button opens the pause window.
                OMTUtility.ShowPauseWindow();
            }
        }
    }

	/// <summary>
	/// Runs quest timers and the spawn-step clock in fixed time so both move at a steady rate
	/// whatever the frame rate.
	/// </summary>
	void FixedUpdate()
    {
        // Quest timers keep running even in the warp stage or during a timeslip tween.
        UpdateQuests();
        // Step advancement pauses in the warp stage and while a timeslip animates, so no new step
        // starts during a stage change.
        if (!app.model.IsWarpStage && !app.model.IsTimeslipTweening)
        {
            // An empty field partway through a group means the current step's monsters are all
            // dead, so the next step starts at once. At a group boundary OnMonsterDead handles it
            // through GotoNextStepCoroutine. With spawnCountPerGroup 10, a kill count of 13 gives
            // remainder 3 and steps now; a kill count of 20 gives 0 and waits.
            if (app.view.MonsterViewContainer.Count == 0)
            {
                if (MainGameModel.MonsterKillCount % app.model.CurrentSpawnSettings.spawnCountPerGroup != 0 && !_bossSpawn)
                {
                    IncreaseStep();
                }
            }
            else
            {
                float stepTime;
                // Step 5 takes the per-group spawn time and every other step takes the per-step
                // time.
                if (app.model.StepCount == 5)
                {
                    stepTime = app.model.CurrentSpawnSettings.spawnTimePerGroup;
                }
                else
                {
                    stepTime = app.model.CurrentSpawnSettings.spawnTimePerStep;
                }

                // The stat is added to the base interval, so a 3 s step with a stat value of 0.5
                // waits 3.5 s.
                stepTime += GameData.Instance.GetStatValue(User.StatType.NextGroupSpawnTime);

                // Measured from the spawner's startSpawnTime, so the step advances once that much
                // time has passed since the spawner last recorded a start, unless a boss is out.
                if (Time.time - app.view.MonsterSpawner.startSpawnTime > stepTime
                    && !_bossSpawn)
                {
                    IncreaseStep();
                }
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// Pushes current model values into the HUD, money label, growth panel and the two
    /// callback-driven labels.
    /// </summary>
    public override void UpdateUI()
    {
        base.UpdateUI();

        app.view.UserInfoHud.UpdateHud();
        app.view.UserInfoHud.SetHp(app.model.UserHealth, app.model.User.MaxHealth);
        app.view.UserInfoHud.SetChapter(app.model.User.Act, app.model.User.Chapter, app.model.User.Level);

        // Money is shown with suffix formatting to two decimals, the same format AddMoney uses.
        app.view.UIMoneyText.UpdateValue(DoubleToString.ToSuffixString(app.model.Money, 2));

        app.view.GrowthPanel.UpdatePanel();

        // These labels run the formatting lambdas that Start registers.
        app.view.RescueTimeView.UpdateByCallback();
        app.view.MonsterKillView.UpdateByCallback();

    }

    /// <summary>
    /// Resets a run to its starting state. Start calls it and so does InvokeInitialize; it expects
    /// app.model and app.view to be initialized already.
    /// </summary>
    public void Initialize()
    {
		// Keeps the device screen from dimming while the game runs.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // The count is seeded here, and UpdateGrenadeCount(true) further down recalculates it.
        app.model.GrenadeCount = 1;

        // A fresh run never starts paused for a boss.
        _bossSpawn = false;
        //? Object Pool
        app.model.CreateMonsterObjectPool();

        // Starts the endless auto-mode loop. StartTimeslip's StopAllCoroutines is the only call in
        // this class that stops it.
        StartCoroutine(AutoModeCoroutine());

        InitializeQuests();

        // Clears every recorded quest time and zeroes the progress bars in the growth panel; it
        // also calls UpdateUI.
        ClearAllQuests();
        app.model.SpawnedCount = 0;
        app.model.User.ResetUserQuests();
        app.model.User.ResetUserWeapons();

        // The default weapon comes from a table indexed by the user's BodyId.
        app.model.EquippedWeaponId = GameData.DefaultEquippedMainGameWeaponIds[app.model.User.BodyId];

        //? Next group defeat time reset
        app.model.ResetRescueTime();
        // Uses the kill count before it is zeroed a few lines below. With 7 kills, 10 per group
        // and 2 per step the remainder 7 divided by 2 floors to 3, so StepCount becomes 4.
        app.model.StepCount = (int)Math.Floor(MainGameModel.MonsterKillCount % app.model.CurrentSpawnSettings.spawnCountPerGroup / app.model.CurrentSpawnSettings.spawnCountPerStep) + 1;
        // The spawner is initialized after StepCount is set, so it sees the step value just
        // computed.
        app.view.MonsterSpawner.Initialize();

        app.model.EliteMonsterKillCount = 0;
        MainGameModel.MonsterKillCount = 0;
        // The in-game level restarts at the level derived from the current chapter, and elite
        // kills raise it from there.
        app.model.LevelInGame = app.model.CalculateInitLevel(app.model.User.Chapter);

        UpdateUnCommonMonsterUI();

        // If the run starts with no health left, the death path runs immediately, which forces a
        // timeslip.
        if (app.model.UserHealth.CompareTo(0) <= 0)
        {
            OnPlayerDead();
        }

        // Recalculates grenade count; the button is refreshed straight after so it shows the new
        // value.
        app.model.UpdateGrenadeCount(true);
        app.view.GrenadeButton.UpdateUI();

        // The pet coin counter is visible only in the event stage.
        app.view.UIPetCoinView.gameObject.SetActive(app.model.IsEventStage);
                
        UpdateFever();
                
        UpdateUI();

        UpdateCurrentWeaponPanelElement();

        //? Scenario Cutscene Start
        app.view.CutsceneView.ShowScenarioCutsceneChapter();
    }

    /// <summary>
    /// The base class handles the notification first, then the event string picks the reaction;
    /// unknown strings fall through to the default and do nothing.
    /// </summary>
    public override void OnNotification(string p_event, UnityEngine.Object p_target, params object[] p_data)
    {
        base.OnNotification(p_event, p_target, p_data);

        switch (p_event)
        {
            case "automode.button@click":
                // Flips the saved auto-mode setting. AutoModeCoroutine polls this same flag, so
                // the change takes effect on its next wait.
                app.model.User.IsAutoMode = !app.model.User.IsAutoMode;
                UpdateAutoModeButton();
                break;

            case "main.timeslip@click":
                OnTimeslipClick();
                break;

            case "tutorial.timeslip":
                StartTimeslip();
                break;

            case "main.growth.toggle@change":
                OnGrowthToggleChanged(p_target);
                break;

            case "main.element.require@click":
                // The target is cast to a panel element, so this event must come from a
                // UIMainGamePanelElement.
                OnRequireSlotClick((UIMainGamePanelElement)p_target);
                break;

            case "main.touchattack@click":
                OnTouchAttack();
                break;

            case "warp.touchattack@click":
                OnTouchAttackToEphemeralMonster();
                break;

            case "main.grenade@click":
                UseGrenade();
                break;

            case "main.goldmonster@appear":
                OMTUtility.ShowToastMessage(OMTUtility.GetGameString(101060010), null);
                OMTUtility.ShowToastMessage(OMTUtility.GetGameString(101060017), null);
                break;

            case "main.goldmonster@hit":
                // Each hit pays base reward times the reward factor; the sum is kept so the death
                // toast can show the total.
                double reward = app.model.GoldMonsterBaseReward * app.model.MonsterRewardFactor;
                app.model.TotalGoldMonsterReward += reward;
                // AddMoney applies the auto-mode reduction, while TotalGoldMonsterReward keeps the
                // amount before that reduction.
                AddMoney(reward);
                break;

            case "main.goldmonster@dead":
                OMTUtility.ShowToastMessage(OMTUtility.GetGameStringFormat(101060012, DoubleToString.ToSuffixString(app.model.TotalGoldMonsterReward, 2)), null);
                // Reset after the toast so the next gold monster starts counting from zero.
                app.model.TotalGoldMonsterReward = 0;
                break;

            case "main.goldmonster@exit":

                // A gold monster that escapes costs half of one hit's reward: base 100 with factor
                // 2 takes 100 from Money.
                double fee = app.model.GoldMonsterBaseReward * app.model.MonsterRewardFactor * 0.5;
                // Money is reduced directly, without AddMoney's UI refresh or penalty.
                app.model.Money -= fee;
                OMTUtility.ShowToastMessage(OMTUtility.GetGameStringFormat(101060011, DoubleToString.ToSuffixString(fee, 2)), null);

                break;

            case "main.rescuemonster@appear":
                OMTUtility.ShowToastMessage(OMTUtility.GetGameString(101060013), null);
                break;

            case "main.rescuemonster@hit":
                break;

            case "main.rescuemonster@dead":

                // A rescue pays the gold-event base reward times the reward factor.
                double rescueReward = app.model.GoldEventBaseReward * app.model.MonsterRewardFactor;
                AddMoney(rescueReward);
                // Each rescue counts toward the warp button, whose state is re-evaluated right
                // after.
                app.model.RescueEventCount += 1;
                app.view.UIWarpButtonView.UpdateButtonState();

                OMTUtility.ShowToastMessage(OMTUtility.GetGameStringFormat(101060015, DoubleToString.ToSuffixString(rescueReward, 2)), null);

                break;

            case "main.rescuemonster@exit":

                OMTUtility.ShowToastMessage(OMTUtility.GetGameString(101060014), null);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Endless loop. With auto mode on it waits GameData.AutoModeExecuteDelay before each round;
    /// with auto mode off it waits until the flag turns on and then acts with no delay. Each round
    /// levels at most one quest and one weapon.
    /// </summary>
    IEnumerator AutoModeCoroutine()
    {
        while (true)
        {
            if (app.model.User.IsAutoMode)
            {
                yield return new WaitForSeconds(GameData.AutoModeExecuteDelay);
            }
            else
            {
                yield return new WaitUntil(() => app.model.User.IsAutoMode);
            }

            ulong autoQuestId = app.model.GameData.AutoTargetQuestId;
            // A target id of 0 means there is no quest to level.
            if (!autoQuestId.Equals(0))
            {
                //? Change Open panel by automode
                if (app.view.GrowthPanel.ActivatedPanelType == UIMainGameGrowthPanelView.GrowthPanelType.Quest)
                {
                    // With the quest panel open, the action runs through the panel click so the
                    // panel reacts as if tapped; otherwise the level-up happens directly.
                    app.view.GrowthPanel.ClickQuestPanelElement(autoQuestId);
                }
                else
                {
                    LevelUpQuest(autoQuestId);
                }
                // Sets a flag for the base controller's UI refresh; it refreshes nothing itself.
                MarkUIUpdateFlag();
            }

            ulong autoWeaponId = app.model.GameData.AutoTargetCommonWeaponId;
            // A target id of 0 means there is no weapon to level.
            if (!autoWeaponId.Equals(0))
            {
                //? Change Open panel by automode
                if (app.view.GrowthPanel.ActivatedPanelType == UIMainGameGrowthPanelView.GrowthPanelType.Weapon)
                {
                    app.view.GrowthPanel.ClickWeaponPanelElement(autoWeaponId);
                }
                else
                {
                    // Directly levels the weapon when its panel is not visible.
                    LevelupWeapon(autoWeaponId);
                }
                MarkUIUpdateFlag();
            }
        }
    }

    /// <summary>
    /// Credits money to the run and to the static lifetime total. Both receive the amount after any
    /// auto-mode reduction.
    /// </summary>
    public void AddMoney(double add)
    {
        // Auto mode without VIP level 1 or higher reduces income by
        // GameData.AutoModeDisadvantageRate; with a rate of 0.2, 100 becomes 80.
        if (app.model.User.IsAutoMode && app.model.User.VipLevel < 1)
        {
            add -= (add * GameData.AutoModeDisadvantageRate);
        }

        app.model.Money += add;
        // TotalEarnedMoney is static on MainGameModel, so it is shared with other readers of
        // MainGameModel rather than stored on this model instance.
        MainGameModel.TotalEarnedMoney += add;

        app.view.UIMoneyText.UpdateValue(DoubleToString.ToSuffixString(app.model.Money, 2));
        app.view.UIMoneyText.PopTweenBothText();

        MarkUIUpdateFlag();
    }

    /// <summary>
    /// Spawns a touch-only monster near the current first player target. It goes only into the
    /// ephemeral containers, never into MonsterViewContainer, so player and pet attacks cannot
    /// reach it; only OnTouchAttackToEphemeralMonster damages it.
    /// </summary>
    public void OnSpawnEphemeralMonster(MonsterInformation monsterType)
    {
        // Without a first target there is no anchor position, so nothing spawns.
        if (!app.model.PlayerTargets[0]) return;
        Vector3 spawnPos = app.model.PlayerTargets[0].transform.position;

        // When exactly one warp-stage object remains, the position is pulled halfway toward the
        // origin and shifted to one side by 30% of its depth. A target at (2,0,20) becomes
        // (1,0,10) and then x is either -3 or 3.
        if (app.view.WarpStageMonsterList.Count == 1)
        {
            spawnPos *= 0.5f;
            // A draw below 50 from OMTUtility.Random(100) picks the left side.
            bool left = OMTUtility.Random(100) < 50;

            if (left)
            {
                spawnPos.x = -(spawnPos.z * 0.3f);
            }
            else
            {
                spawnPos.x = spawnPos.z * 0.3f;
            }
        }

        // Model data is created first so its instanceId can key the view containers.
        var monster = app.model.MonsterModel.SpawnMonsterData(monsterType, app.model.MonsterPresets);

        var newMonster = OMTUtility.SpawnMonster(monster
            , typeof(MainGameEphemeralMonsterView), spawnPos)
            as MainGameEphemeralMonsterView;

        newMonster.Initialize(monster.instanceId);
        // Stats are scaled after the view is initialized; the ref parameter writes the scaled
        // values into this same monster variable.
        SetMonsterModelByGroup(ref monster);

        newMonster.transform.SetParent(app.view.MonsterGroupTransform);

        app.view.EphemeralMonsterViewContainer.Add(monster.instanceId, newMonster);
        app.view.EphemeralMonsterList.Add(newMonster);

        OMTUtility.Vibrate(500);

        // Shows the touch-attack UI now that an ephemeral monster exists.
        UpdateWarpStageTouchUI();
    }

    /// <summary>
    /// Entry point for regular spawns from the spawner. Spawns during a timeslip animation are
    /// dropped and are not counted in SpawnedCount.
    /// </summary>
    public void OnMonsterSpawn(MonsterInformation monsterType)
    {
        if (app.model.IsTimeslipTweening)
        {
            return;
        }

        // Default position is the centre of the spawn box; Elite, Named and other non-common types
        // spawn there.
        Vector3 spawnPos = (app.model.RightBack + app.model.LeftFront) / 2;

        if (monsterType.type == MonsterInformation.MonsterType.Common)
        {
            Vector3 left = app.model.LeftFront;
            // Common monsters get a random x and z inside the box, with y fixed at 0.
            spawnPos = new Vector3(UnityEngine.Random.Range(left.x, app.model.RightBack.x), 0, UnityEngine.Random.Range(app.model.LeftFront.z, app.model.RightBack.z));
        }

        if (monsterType.type == MonsterInformation.MonsterType.Object)
        {
            // Chapter-1 objects take their position from the spawner's warp-stage setting; objects
            // of other chapters spawn at the world origin.
            if (monsterType.chapter == 1)
            {
                spawnPos = app.view.MonsterSpawner.WarpStageSpawnPositionSetting();
            }
            else
            {
                spawnPos = Vector3.zero;
            }
        }

        SpawnNewMonster(monsterType, spawnPos);
        app.model.SpawnedCount += 1;
    }

    public void OnBossSpawn(Monster monsterData)
    {
        // Bosses always spawn at the centre of the spawn box, and they count toward SpawnedCount
        // like regular spawns.
        Vector3 spawnPos = (app.model.RightBack + app.model.LeftFront) / 2;
        SpawnBoss(monsterData, spawnPos);
        app.model.SpawnedCount += 1;
    }

    /// <summary>
    /// Builds the model data and a view for one regular monster, registers the view and scales its
    /// stats. Common monsters come from the object pool; objects go into the warp-stage containers;
    /// every other type gets a toast and goes into the uncommon containers. Every branch adds the
    /// view to MonsterViewContainer and MonsterList, which the attack and death handlers look up.
    /// </summary>
    void SpawnNewMonster(MonsterInformation monsterType, Vector3 spawnPosition)
    {
        var monster = app.model.MonsterModel.SpawnMonsterData(monsterType, app.model.MonsterPresets);
        MainGameMonsterView newMonster;

        if (monsterType.type == MonsterInformation.MonsterType.Common)
        {
            // Common monsters use the pool that CreateMonsterObjectPool built, and OnMonsterDead
            // hands them back through their dispatcher.
            newMonster = OMTUtility.SpawnPoolableMonster<MainGameMonsterView>(monster
            , spawnPosition);
        }
        else if (monsterType.type == MonsterInformation.MonsterType.Object)
        {
            newMonster = OMTUtility.SpawnMonster(monster
            , typeof(MainGameMonsterView), spawnPosition)
            as MainGameMonsterView;

            // Warp-stage containers track objects still standing; the last removal in
            // OnMonsterDead ends the warp stage as a success.
            app.view.WarpStageMonsterViewContainer.Add(monster.instanceId, newMonster);
            app.view.WarpStageMonsterList.Add(newMonster);
        }
        else
        {
            newMonster = OMTUtility.SpawnMonster(monster
            , typeof(MainGameMonsterView), spawnPosition) as MainGameMonsterView;

            if (monsterType.type == MonsterInformation.MonsterType.Elite)
            {
                // Elite spawn toasts are suppressed in the event stage; other uncommon types
                // always get their toast.
                if (!app.model.IsEventStage)
                {
                    OMTUtility.ShowToastMessage(GameData.Instance.Strings[101060005], null);
                }
            }
            else
            {
                OMTUtility.ShowToastMessage(GameData.Instance.Strings[101060006], null);
            }

            app.view.UnCommonMonsterViewContainer.Add(monster.instanceId, newMonster);
            app.view.UnCommonMonsterList.Add(newMonster);
        }

        newMonster.Initialize(monster.instanceId);
        // After this call monster.maxHp holds the scaled value, which the warp gauge total below
        // relies on.
        SetMonsterModelByGroup(ref monster);

        newMonster.transform.SetParent(app.view.MonsterGroupTransform);

        app.view.MonsterViewContainer.Add(monster.instanceId, newMonster);
        app.view.MonsterList.Add(newMonster);

        // Refreshes the touch sign and gauge, because an uncommon monster may have just appeared.
        UpdateUnCommonMonsterUI();

        // Of the non-common types, only objects cause a vibration.
        if (monsterType.type != MonsterInformation.MonsterType.Common)
        {
            if (monsterType.type == MonsterInformation.MonsterType.Object)
            {
                OMTUtility.Vibrate(500);
            }
        }

        if (monsterType.type == MonsterInformation.MonsterType.Object)
        {
            // ObjectMaxHP sums the scaled max hp of every object spawned, and the warp gauge uses
            // it as its maximum.
            app.view.UIWarpButtonView.ObjectMaxHP += monster.maxHp;
        }

        if (app.model.IsWarpStage)
        {
            UpdateWarpStageHpUI();
        }
    }

    /// <summary>
    /// Instantiates the boss view, scales the boss stats and makes it the single BossActor that
    /// targeting, touch and grenade code check.
    /// </summary>
    void SpawnBoss(Monster monsterData, Vector3 spawnPosition)
    {
        var newMonster = OMTUtility.SpawnMonster(monsterData, typeof(MainGameBossView), spawnPosition) as MainGameBossView;

        newMonster.Initialize(monsterData.instanceId);
        SetMonsterModelByGroup(ref monsterData);

        newMonster.transform.SetParent(app.view.MonsterGroupTransform);

        app.view.BossActor = newMonster;

        // Assigns the attack preset whose key equals the boss's prefabId; a boss with no matching
        // key keeps whatever BossAttackInfo its view already had.
        foreach (var attackInfo in GameData.Instance.BossAttackInfoPresets)
        {
            if (monsterData.prefabId == attackInfo.Key)
            {
                app.view.BossActor.BossAttackInfo = attackInfo.Value;
            }
        }

        // The format string takes the boss's localized name as its argument.
        OMTUtility.ShowToastMessage(string.Format(GameData.Instance.Strings[101060007], GameData.Instance.Strings[monsterData.nameId]), null);

        UpdateUnCommonMonsterUI();

        OMTUtility.Vibrate(500);
    }

    /// <summary>
    /// Scales a monster's hp and attack by chapter, group and step, then by a per-chapter constant
    /// table, and finally refills currentHp to the new max. Elites, named monsters, objects and
    /// bosses all go through it.
    /// </summary>
    void SetMonsterModelByGroup(ref Monster monsterData)
    {
        // The event stage always scales as chapter 1, so its monsters do not grow with story
        // progress.
        int actIncrease = (!app.model.IsEventStage) ? app.model.User.Chapter : 1;

        double patternInGroup = app.model.MonsterGroupCount - 1;
        double patternInStep = app.model.StepCount - 1;
        // Counts steps completed across the whole chapter: steps in earlier groups plus steps in
        // this group. With 10 per group and 2 per step there are 5 steps per group, so group 3,
        // step 2 gives 1 + 5 × 2 = 11.
        double patternInChapter = patternInStep + Math.Floor((double)(app.model.CurrentSpawnSettings.spawnCountPerGroup / app.model.CurrentSpawnSettings.spawnCountPerStep)) * patternInGroup;

        // Chapter growth compounds the per-group factor once per chapter past the first; chapter 3
        // with factor 1.5 gives 2.25.
        double actHealthIncrement = Math.Pow(app.model.MonsterIncreasePerGroup, (actIncrease - 1));
        // Hp grows by the per-step factor for every step in the chapter and by the per-group
        // factor for every earlier group; in the example above that is perStep^11 × perGroup^2.
        double stepHealthIncrement = Math.Pow(app.model.MonsterIncreasePerStep, patternInChapter) * Math.Pow(app.model.MonsterIncreasePerGroup, patternInGroup);

        monsterData.maxHp = monsterData.maxHp * actHealthIncrement * stepHealthIncrement;
        // Attack grows only by group and chapter, not by step, so it rises more slowly than hp.
        monsterData.attackPower *= Math.Pow(app.model.MonsterIncreasePerGroup, patternInGroup) * actHealthIncrement;


        float attMulti = 1;
        float hpMulti = 1;

        // Chapters missing from MonsterConstantTable keep both multipliers at 1.
        if (app.model.MonsterConstantTable.ContainsKey(actIncrease))
        {
            MonsterConstantValue value = app.model.MonsterConstantTable[actIncrease];

            attMulti = value.attackPower;
            hpMulti = value.health;
        }

        monsterData.maxHp *= hpMulti;
        // currentHp is set only after every multiplier has been applied, so the monster always
        // spawns at full scaled health.
        monsterData.currentHp = monsterData.maxHp;
        monsterData.attackPower *= attMulti;
    }

    /// <summary>
    /// Moves to the next spawn step. The spawner is asked to start a step only when StepCount is
    /// non-zero, while the counter is incremented in every case.
    /// </summary>
    void IncreaseStep()
    {
        if (app.model.StepCount != 0)
        {
            app.view.MonsterSpawner.StartStep();
        }
        app.model.StepCount += 1;
    }

    /// <summary>
    /// An ephemeral monster's attack ignores its own stats: it takes half of max health from the
    /// player and half of each pet's max hp from that pet, so two hits kill from full. With max
    /// 1000, health 400 goes to 0 and the player dies, while health 600 goes to 100.
    /// </summary>
    public void OnEphemeralMonsterAttack(ulong attackerMonsterId)
    {
        // Ignored if the attacker is no longer registered or the player view is gone.
        if (!app.view.EphemeralMonsterViewContainer.ContainsKey(attackerMonsterId) || app.view.UserView == null) return;

        double attackPower = app.model.User.MaxHealth * 0.5;
        if (app.model.UserHealth <= attackPower)
        {
            app.model.UserHealth = 0;
            app.view.UserView.PlayDeadAnimation();
            OnPlayerDead();
        }
        else
        {
            app.model.UserHealth -= attackPower;
            app.view.UserView.PlayHitReaction();
        }

        if (app.view.PetActor.Length > 0)
            for (int i = 0; i < app.view.PetActor.Length; i++)
            {
                // Empty pet slots have no Data and are skipped.
                if (app.view.PetActor[i].Data == null)
                {
                    continue;
                }

                attackPower = app.view.PetActor[i].Data.MaxHp * 0.5;
                if (app.view.PetActor[i].Data.currentHp <= attackPower)
                {
                    app.view.PetActor[i].Data.currentHp = 0;
                    app.view.PetActor[i].PlayDeadAnimation();
                    // A dead pet's hp bar is hidden rather than shown at zero.
                    app.view.SetVisiblePetHP(i, false);
                }
                else
                {
                    app.view.PetActor[i].Data.currentHp -= attackPower;
                    app.view.PetActor[i].PlayHitReaction();
                    app.view.UpdatePetHpUI();
                }
            }

        app.view.ActivateScreenEffect();

        MarkUIUpdateFlag();
    }

    /// <summary>
    /// Applies a regular monster's own attack power to the player. Attacks from unregistered
    /// monsters, or during a timeslip animation, are ignored.
    /// </summary>
    public void OnMonsterAttackToPlayer(ulong attackerMonsterId)
    {
        if (!app.view.MonsterViewContainer.ContainsKey(attackerMonsterId)
            || app.view.UserView == null || app.model.IsTimeslipTweening) return;

        double attackPower = app.model.MonsterModel.GetMonsterInstanceData(attackerMonsterId).attackPower;

        app.view.ShakeCamera(GameView.CameraShakeStrength.Weak, 0.1f);

        // A hit equal to or greater than the remaining health sets health to exactly 0 instead of
        // going negative, then triggers the death path.
        if (app.model.UserHealth <= attackPower)
        {
            app.model.UserHealth = 0;
            app.view.UserView.PlayDeadAnimation();
            OnPlayerDead();
        }
        else
        {
            app.model.UserHealth -= attackPower;
            app.view.UserView.PlayHitReaction();
        }

        MarkUIUpdateFlag();
    }

    /// <summary>
    /// Same damage rule as for the player, applied to the pet in slot petType; an empty slot takes
    /// no damage.
    /// </summary>
    public void OnAttackMonsterToPet(ulong attackerMonsterId, int petType)
    {
        if (!app.view.MonsterViewContainer.ContainsKey(attackerMonsterId))
        {
            return;
        }

        double attackPower = app.model.MonsterModel.GetMonsterInstanceData(attackerMonsterId).attackPower;

        if (app.view.PetActor[petType].Data == null)
        {
            return;
        }

        if (app.view.PetActor[petType].Data.currentHp <= attackPower)
        {
            app.view.PetActor[petType].Data.currentHp = 0;
            app.view.PetActor[petType].PlayDeadAnimation();
            app.view.SetVisiblePetHP(petType, false);
        }
        else
        {
            app.view.PetActor[petType].Data.currentHp -= attackPower;
            app.view.PetActor[petType].PlayHitReaction();
            app.view.UpdatePetHpUI();
        }
    }

    /// <summary>
    /// Removes a dead ephemeral monster from view and model and pays its reward. The particle below
    /// still reads the view's transform after removal, because Unity destroys objects at the end of
    /// the frame at the earliest, and later still with a delay.
    /// </summary>
    public void OnEphemeralMonsterDead(ulong monsterInstanceId)
    {
        if (!app.view.EphemeralMonsterViewContainer.ContainsKey(monsterInstanceId))
        {
            return;
        }

        var newMonster = app.view.EphemeralMonsterViewContainer[monsterInstanceId];
        var monsterData = app.model.MonsterModel.GetMonsterInstanceData(monsterInstanceId);
                
        // A monster that died while attacking disappears at once; otherwise it stays 2 seconds for
        // its death animation.
        if (newMonster.IsAttack)
        {
            UnityEngine.Object.Destroy(newMonster.gameObject);
        }
        else
        {
            UnityEngine.Object.Destroy(newMonster.gameObject, 2f);
        }

        app.view.EphemeralMonsterList.Remove(newMonster);
        app.view.EphemeralMonsterViewContainer.Remove(monsterInstanceId);
        app.model.MonsterModel.RemoveMonster(monsterInstanceId);

        app.view.MonsterKillView.UpdateByCallback();
        app.view.ConsumeEffect.AddParticle(newMonster.transform.position + Vector3.up * 2, app.view.MonsterKillView.transform.position, OMTUtility.UISceneColor, app.view.MonsterKillView.PopTweenBothText);

        app.view.GrowthPanel.UpdateTimeSlipSlot();

        UpdateWarpStageTouchUI();

        // Kill count, money and fever are credited only outside a timeslip animation.
        if (!app.model.IsTimeslipTweening)
        {
            MainGameModel.MonsterKillCount++;
            // The cast binds to baseGoldReward alone, so a base of 12.7 becomes 12 before it is
            // multiplied by the reward factor.
            AddMoney((int)monsterData.baseGoldReward * app.model.MonsterRewardFactor);
            if (app.model.CurrentFeverState != MainGameModel.FeverState.Fever)
            {
                // The fever counter is clamped to the requirement, so extra kills cannot push it
                // past full.
                app.model.monsterKillCountFever = UnityEngine.Mathf.Clamp(app.model.monsterKillCountFever + 1, 0, app.model.RequireKillCountFever);
                UpdateFever();
            }
            UpdateFever();
        }
    }

    /// <summary>
    /// Central death handler for regular monsters: frees the view by type, runs elite level-up and
    /// boss-trigger logic, pays rewards, and when a whole group is cleared starts the move to the
    /// next group. Unregistered ids are ignored, so a repeated death call does nothing.
    /// </summary>
    public void OnMonsterDead(ulong monsterInstanceId)
    {
        if (!app.view.MonsterViewContainer.ContainsKey(monsterInstanceId))
        {
            return;
        }

        var newMonster = app.view.MonsterViewContainer[monsterInstanceId];
        var monsterData = app.model.MonsterModel.GetMonsterInstanceData(monsterInstanceId);

        if (monsterData.information.type == MonsterInformation.MonsterType.Common)
        {
            // Common monsters go back to the pool after 2 seconds instead of being destroyed.
            newMonster.PoolEventDispatcher.Dispose(2f);
        }
        else if (monsterData.information.type == MonsterInformation.MonsterType.Object)
        {
            // Objects lose their sprite at once and leave the warp-stage containers; their
            // GameObject is not destroyed here.
            newMonster.Renderer.sprite = null;

            app.view.WarpStageMonsterList.Remove(newMonster);
            app.view.WarpStageMonsterViewContainer.Remove(monsterInstanceId);

            // The last object destroyed makes the warp stage succeed.
            if (app.view.WarpStageMonsterViewContainer.Count == 0)
            {                                
                app.view.UIWarpButtonView.SuccessWarpStage();
            }

            UpdateWarpStageHpUI();
        }
        else
        {
            if (monsterData.information.type == MonsterInformation.MonsterType.Elite)
            {
                app.model.EliteMonsterKillCount += 1;
                app.view.EventButtonView.UpdateButtonState();

                // Every elite kill raises the in-game level, which drives both user level-ups and
                // the boss trigger below.
                app.model.LevelInGame += 1;
                // The saved user level only rises in the main stage, and only when the in-game
                // level passes it.
                if (app.model.IsMainStage && app.model.LevelInGame > app.model.User.Level)
                {
                    // Heals by the increase in max health: max 1000 rising to 1100 adds 100
                    // health, so the missing amount stays the same.
                    double heal = app.model.User.MaxHealth;
                    app.model.User.Level = app.model.LevelInGame;
                    heal = app.model.User.MaxHealth - heal;
                    app.model.UserHealth += heal;
                    app.view.UserInfoHud.SetHp(app.model.UserHealth, app.model.User.MaxHealth);
                    OMTUtility.ShowToastMessage(string.Format(GameData.Instance.Strings[101060000], app.model.User.Level), null);
                    OMTUtility.ShowSystemMessage(string.Format(GameData.Instance.Strings[101060000], app.model.User.Level) + " " + GameData.Instance.Strings[101060009]);

                    app.view.LevelupEffectView.gameObject.SetActive(true);
                    app.view.LevelupEffectView.LevelText.text = app.model.User.Level.ToString();

                    // The server answer "1" unlocks the score and achievement reports; any other
                    // answer skips them.
                    AwsManager.Instance.InvokeLambda("UserLevelUp"
                            , string.Format("{{\"AccountId\":\"{0}\", \"Level\":\"{1}\"}}"
                            , AwsManager.Instance.UserID, app.model.User.Level), (r) =>
                            {
                                if (r == "1")
                                {
                                    OMTUtility.ReportLevelScore();
                                    OMTUtility.ReportChapterLevelAchievement();
                                }
                            });

                    if (app.model.User.Level == GameData.RequireLevelCavin)
                    {
                        OMTUtility.ShowToastMessage(GameData.Instance.Strings[100060007], CRAssetBundleManager.LoadAssetPreloaded<Sprite>("UI/portrait/portrait_body0"));
                    }

                    if (app.model.User.Level > 0)
                    {
                        try
                        {
                            // The tutorial event is chosen by level plus a fixed offset. If no
                            // enum value fits, the ArgumentException is caught and logged only in
                            // the editor, so levels without tutorials go on silently.
                            app.view.TutorialView.TutorialStart((TutorialView.TutorialEvent.Type)(app.model.User.Level + TutorialView.LevelTutorialStartPoint));

                            if (GameData.Instance.IsValidCutsceneInfo(GrowthModeCutsceneInfo.EntryCondition.Level, (ulong)app.model.User.Level))
                            {
                                // The level cutscene waits until any running tutorial ends, so the
                                // two never overlap.
                                StartCoroutine(WaitForTutorial(() =>
                                {
                                    app.view.CutsceneView.ShowScenarioCutsceneUserLevel();
                                }));
                            }
                        }
                        catch (System.ArgumentException e)
                        {
                            if (UnityEngine.Application.isEditor) UnityEngine.Debug.Log(e);
                        }
                    }
                }
                // In the main stage the boss is triggered when the in-game level reaches the start
                // level of the next chapter; in the event stage it is triggered at level 100. If
                // CalculateInitLevel(chapter + 1) returns 30, the elite kill that brings
                // LevelInGame to 30 starts the boss.
                if ((!app.model.IsEventStage && app.model.LevelInGame == (app.model.CalculateInitLevel(app.model.User.Chapter + 1))) ||
                    (app.model.IsEventStage && app.model.LevelInGame == 100))
                {
                    StartSpawnBoss();
                }
            }

            // Only non-common, non-object monsters can drop coins.
            OnCoinReward(monsterData.information);

            // Uncommon monsters are destroyed after 2 seconds so the death animation can finish.
            UnityEngine.Object.Destroy(newMonster.gameObject, 2f);
            app.view.UnCommonMonsterList.Remove(newMonster);
            app.view.UnCommonMonsterViewContainer.Remove(monsterInstanceId);

            UpdateUnCommonMonsterUI();
        }

        if (!app.model.IsTimeslipTweening)
        {
            MainGameModel.MonsterKillCount++;
            AddMoney((int)monsterData.baseGoldReward * app.model.MonsterRewardFactor);
            if (app.model.CurrentFeverState != MainGameModel.FeverState.Fever)
            {
                app.model.monsterKillCountFever = UnityEngine.Mathf.Clamp(app.model.monsterKillCountFever + 1, 0, app.model.RequireKillCountFever);
                UpdateFever();
            }
            UpdateFever();
        }

        // Removed from the shared containers only after the type-specific work above, which still
        // needs the view.
        app.view.MonsterList.Remove(newMonster);

        app.view.MonsterViewContainer.Remove(monsterInstanceId);
        app.model.MonsterModel.RemoveMonster(monsterInstanceId);

        app.view.MonsterKillView.UpdateByCallback();

        app.view.ConsumeEffect.AddParticle(newMonster.transform.position + Vector3.up * 2, app.view.MonsterKillView.transform.position, OMTUtility.UISceneColor, app.view.MonsterKillView.PopTweenBothText);

        // Runs when the kill count hits a group boundary and no monster is left; with 10 per
        // group, the 10th or 20th kill clearing the field. StepCount goes back to 1 for the next
        // group, which starts through the coroutine unless a boss is out.
        if (MainGameModel.MonsterKillCount % app.model.CurrentSpawnSettings.spawnCountPerGroup == 0
            && app.view.MonsterViewContainer.Count == 0)
        {
            app.model.StepCount = 1;
            if (!_bossSpawn)
            {
                StartCoroutine(GotoNextStepCoroutine());
            }
        }

        // The group number is derived from kills: 25 kills at 10 per group gives group 3, which
        // SetMonsterModelByGroup uses to scale the next spawns.
        app.model.MonsterGroupCount = (int)Math.Floor(MainGameModel.MonsterKillCount / app.model.CurrentSpawnSettings.spawnCountPerGroup) + 1;
        app.view.GrowthPanel.UpdateTimeSlipSlot();
    }

    /// <summary>
    /// Rolls a coin drop for an uncommon monster. Event monsters can drop a pet coin; main-stage
    /// monsters drop a wood, bronze, silver or gold coin by type. addCoinIndex selects the counter:
    /// 0 to 3 is a slot in AcquiredCoins, -1 is the pet coin, and int.MinValue counts nothing.
    /// </summary>
    void OnCoinReward(MonsterInformation monsterInfo)
    {
        float dropRate = 0f;
        ulong dropGoodsId = 0;
        int addCoinIndex = int.MinValue;
        // Message id used for main-stage drops; event drops replace it further down.
        ulong dropMessageId = 100010088;
        if (monsterInfo.isEvent)
        {
            switch (monsterInfo.type)
            {
                case MonsterInformation.MonsterType.Elite:
                    dropRate = MainGameModel.EventElitePetCoinRate;
                    break;
                case MonsterInformation.MonsterType.Named:
                    dropRate = MainGameModel.EventNamedPetCoinRate;
                    break;
                case MonsterInformation.MonsterType.Boss:
                    dropRate = MainGameModel.EventBossPetCoinRate;
                    break;
            }
            // Every event monster sets the pet coin as its goods, even when its type left dropRate
            // at 0.
            dropGoodsId = Item.PetCoinId;
            addCoinIndex = -1;
            dropMessageId = 100060009;
        }
        else
        {
            switch (monsterInfo.type)
            {
                case MonsterInformation.MonsterType.Elite:
                    dropRate = MainGameModel.EliteCostumeCoinRate;
                    dropGoodsId = Item.WoodCoinId;
                    addCoinIndex = 0;
                    break;
                case MonsterInformation.MonsterType.Named:
                    dropRate = MainGameModel.NamedCostumeCoinRate;
                    dropGoodsId = Item.BronzeCoinId;
                    addCoinIndex = 1;
                    break;
                case MonsterInformation.MonsterType.Boss:
                    // For a boss a draw below 50 picks silver and anything else gold; both use the
                    // same boss drop rate.
                    bool even = (OMTUtility.Random(100) < 50);
                    dropRate = MainGameModel.BossCostumeCoinRate;
                    dropGoodsId = even ? Item.SilverCoinId : Item.GoldCoinId;
                    addCoinIndex = even ? 2 : 3;
                    break;
            }
        }

        // dropRate is compared with a draw from OMTUtility.Random(100), so it is on that draw's
        // scale; types not listed above keep a rate of 0.
        if (OMTUtility.Random(100) < dropRate)
        {
            OMTUtility.ShowToastMessage(string.Format(GameData.Instance.Strings[dropMessageId], GameData.Instance.Items[dropGoodsId].IconId), null);
            app.model.User.AddQuantityOfItem(dropGoodsId, 1);
            if (addCoinIndex >= 0)
            {
                MainGameModel.AcquiredCoins[addCoinIndex]++;
            }
            else if (addCoinIndex == -1)
            {
                MainGameModel.AcquiredPetCoin++;
            }
        }

        // The pet coin label is refreshed on every call in the event stage, whether or not
        // something dropped.
        if (app.model.IsEventStage)
        {
            //? 펫코인 출현
            app.view.UIPetCoinView.UpdateValue(app.model.User.GetQuantityOfItem(Item.PetCoinId).ToString("0"));
        }
    }

    /// <summary>
    /// Moves the party to the next group after a clear: waits 3 seconds and for any gold event to
    /// finish, then in the main stage plays the walk animations. IncreaseStep at the end starts
    /// spawning. StartTimeslip's StopAllCoroutines cancels it midway.
    /// </summary>
    IEnumerator GotoNextStepCoroutine()
    {
        yield return new WaitForSeconds(3f);
        yield return new WaitWhile(() => app.view.GoldEventPanelView.IsPlayingEvent);

        if (app.model.IsMainStage)
        {
            // The walk time is shortened by the spawn-time stat: a default of 5 s with a stat of
            // 0.2 gives 4 s.
            float groupSpawnTime = app.model.DefaultGroupSpawnTime - app.model.DefaultGroupSpawnTime * GameData.Instance.GetStatValue(User.StatType.LobbyMonsterSpawnTime);

            app.view.Crosshair.gameObject.transform.DOMove(app.view.Crosshair.StartingPosition, 3f);
            DOTween.Restart("crosshair.fadeout");
            // The player's walk ends 0.6 s before the pets' walk and the background flow.
            app.view.UserView.PlayMoveAnimation(groupSpawnTime - 0.6f);

            for (int i = 0; i < app.view.PetActor.Length; i++)
            {
                if (app.view.PetActor[i].Data == null)
                {
                    continue;
                }
                app.view.PetActor[i].PlayMoveAnimation(groupSpawnTime);
            }

            app.view.FlowBackground(groupSpawnTime);
            yield return new WaitForSeconds(groupSpawnTime);
            // The crosshair fades back in after the walk, and spawning resumes 1 second later.
            DOTween.Restart("crosshair.fadein");
            yield return new WaitForSeconds(1.0f);
        }

        IncreaseStep();
    }

    /// <summary>
    /// Runs onComplete once TutorialView no longer reports a tutorial in progress; a null callback
    /// is allowed.
    /// </summary>
    IEnumerator WaitForTutorial(System.Action onComplete)
    {
        yield return new WaitWhile(() => app.view.TutorialView.IsDoingTutorial);
        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// The flag is set before the spawner's boss step, so FixedUpdate stops advancing normal steps
    /// right away.
    /// </summary>
    public void StartSpawnBoss()
    {
        _bossSpawn = true;
        app.view.MonsterSpawner.BossStep();
    }

    public void OnMezeBossToPlayer(float duration)
    {
        StartCoroutine(StartMezeAttack(duration));
    }

    /// <summary>
    /// Gives control back to the player after the stun time; OnAttackBossToPlayerInstantly turns
    /// IsAction off when the stun starts.
    /// </summary>
    IEnumerator StartMezeAttack(float duration)
    {
        yield return new WaitForSeconds(duration);
        app.view.UserView.IsAction = true;
    }

    /// <summary>
    /// Spawns the boss attack's completion objects above the boss's chosen target. Each id names a
    /// prefab under Effects/Common padded to ten digits, so 42 loads "0000000042". A missing prefab
    /// only prints a message, and a null firePoints array ends the method before anything spawns.
    /// </summary>
    public void CreateBossCompleteObject(MainGameBossView.Target targetIndex, BossAttackInfo attackInfo)
    {
        if (attackInfo.completeObjectIds == null)
        {
            return;
        }

        for (int i = 0; i < attackInfo.completeObjectIds.Length; ++i)
        {
            string effectPath = attackInfo.completeObjectIds[i].ToString("D10");
            int objectFireCount = 1;
            // Without a counts array each id fires once; with one, counts are read at the same
            // index as the ids.
            if (attackInfo.completeObjectCounts != null)
            {
                objectFireCount = attackInfo.completeObjectCounts[i];
            }
            if (attackInfo.firePoints == null)
            {
                return;
            }

            for (int j = 0; j < objectFireCount; ++j)
            {
                var attackEffect = app.view.LoadResourceObject("Effects/Common/" + effectPath);
                if (attackEffect == null)
                {
                    print("Effect/" + effectPath + " is null");
                }
                else
                {
                    attackEffect = Instantiate(attackEffect);
                    attackEffect.transform.position = app.model.GetBossTargetPosition(targetIndex);
                    // Objects start 10 units above the target position.
                    attackEffect.transform.position += Vector3.up * 10;
                    var effectView = attackEffect.GetComponent<MainGameBossObjectView>();
                    if (effectView != null)
                    {
                        effectView.InitAttackObject(targetIndex, attackInfo);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies the boss hit at once. A stun attack also attaches its objects to the player and
    /// stops player actions until OnMezeBossToPlayer's timer restores them.
    /// </summary>
    public void OnAttackBossToPlayerInstantly(MainGameBossView.Target _target, BossAttackInfo attackInfo, ulong attackerMonsterId)
    {
        OnBossAttack(attackerMonsterId, _target);
        if (attackInfo.isMeze)
        {
            CreateBossMezzObject(_target, attackInfo, app.view.UserView.transform);
            app.view.UserView.IsAction = false;
        }
    }

    /// <summary>
    /// Same loading rules as CreateBossCompleteObject, but each object is parented to
    /// targetTransform with local position, rotation and scale reset, so it sits on the target and
    /// moves with it.
    /// </summary>
    void CreateBossMezzObject(MainGameBossView.Target targetIndex, BossAttackInfo attackInfo, Transform targetTransform)
    {
        if (attackInfo.completeObjectIds == null)
        {
            return;
        }

        for (int i = 0; i < attackInfo.completeObjectIds.Length; ++i)
        {
            string effectPath = attackInfo.completeObjectIds[i].ToString("D10");
            int objectFireCount = 1;
            if (attackInfo.completeObjectCounts != null)
            {
                objectFireCount = attackInfo.completeObjectCounts[i];
            }
            if (attackInfo.firePoints == null)
            {
                return;
            }

            for (int j = 0; j < objectFireCount; ++j)
            {
                var attackEffect = app.view.LoadResourceObject("Effects/Common/" + effectPath);
                if (attackEffect == null)
                {
                    print("Effect/" + effectPath + " is null");
                }
                else
                {
                    attackEffect = Instantiate(attackEffect);
                    attackEffect.transform.parent = targetTransform;
                    attackEffect.transform.localPosition = Vector3.zero;
                    attackEffect.transform.localEulerAngles = Vector3.zero;
                    attackEffect.transform.localScale = Vector3.one;
                    var effectView = attackEffect.GetComponent<MainGameBossObjectView>();
                    if (effectView != null)
                    {
                        effectView.InitAttackObject(targetIndex, attackInfo);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Spawns the attack's start objects at each of the boss's fire points, with a count per id.
    /// Each fire point's localScale defines the area the objects scatter in.
    /// </summary>
    public void CreateBossStartObject(MainGameBossView.Target targetIndex, BossAttackInfo attackInfo)
    {
        if (attackInfo.startObjectIds == null)
        {
            return;
        }

        for (int i = 0; i < attackInfo.startObjectIds.Length; ++i)
        {
            string effectPath = attackInfo.startObjectIds[i].ToString("D10");

            int objectFireCount = 1;
            if (attackInfo.startObjectCounts != null)
            {
                objectFireCount = attackInfo.startObjectCounts[i];
            }
            if (attackInfo.firePoints == null)
            {
                return;
            }

            for (int j = 0; j < attackInfo.firePoints.Length; j++)
            {
                for (int k = 0; k < objectFireCount; ++k)
                {
                    var attackEffect = app.view.LoadResourceObject("Effects/Common/" + effectPath);
                    if (attackEffect == null)
                    {
                        print("Effects/Common/" + effectPath + " is null");
                    }
                    else
                    {
                        attackEffect = Instantiate(attackEffect);

                        if (j < attackInfo.firePoints.Length)
                        {
                            var firePoint = app.view.BossActor.GetFirePoint(attackInfo.firePoints[j]);
                            // The fire point's scale minus 1 gives the half-extents of the scatter
                            // box, clamped at zero: a scale of (3,1,2) gives (2,0,1), so x is
                            // drawn from -2 to 2 and y is fixed at 0.
                            var spawnArea = firePoint.localScale;
                            spawnArea.x = Mathf.Clamp(spawnArea.x - 1, 0, float.MaxValue);
                            spawnArea.y = Mathf.Clamp(spawnArea.y - 1, 0, float.MaxValue);
                            spawnArea.z = Mathf.Clamp(spawnArea.z - 1, 0, float.MaxValue);
                            var randomPointInArea = new Vector3(UnityEngine.Random.Range(-spawnArea.x, spawnArea.x), 
                                                                UnityEngine.Random.Range(-spawnArea.y, spawnArea.y), 
                                                                UnityEngine.Random.Range(-spawnArea.z, spawnArea.z));
                            // Multiplying each axis by a random point inside the unit sphere pulls
                            // most offsets toward the fire point's centre.
                            var areaMultiply = UnityEngine.Random.insideUnitSphere;
                            randomPointInArea.x *= areaMultiply.x;
                            randomPointInArea.y *= areaMultiply.y;
                            randomPointInArea.z *= areaMultiply.z;
                            attackEffect.transform.position = firePoint.position + randomPointInArea;
                            // A further random unit offset plus the full localScale is added on
                            // top of the scattered point.
                            attackEffect.transform.position += UnityEngine.Random.onUnitSphere + firePoint.localScale;
                        }
                        else
                        {
                            attackEffect.transform.position = app.view.BossActor.transform.position;
                            attackEffect.transform.position += UnityEngine.Random.onUnitSphere;
                        }
                        var effectView = attackEffect.GetComponent<MainGameBossObjectView>();
                        if (effectView != null)
                        {
                            // The view is told which fire point it came from before it is
                            // initialized.
                            effectView.FirePointIndex = attackInfo.firePoints[j];
                            effectView.InitAttackObject(targetIndex, attackInfo);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies the boss's attack power either to the player or to the pet whose slot equals the
    /// target's enum value.
    /// </summary>
    void OnBossAttack(ulong attackerMonsterId, MainGameBossView.Target target)
    {
        //? 이 경우가 발생한다면 보스 액션 중 실수로 Kill 처리 했을수도 있어서 추가 함.
        if (app.view.BossActor == null)
        {
            return;
        }

        double attackPower = app.model.MonsterModel.GetMonsterInstanceData(attackerMonsterId).attackPower;

        if (target == MainGameBossView.Target.Player)
        {
            if (app.view.UserView == null)
            {
                return;
            }

            if (app.model.UserHealth <= attackPower)
            {
                app.model.UserHealth = 0;
                app.view.UserView.PlayDeadAnimation();
                OnPlayerDead();
            }
            else
            {
                app.model.UserHealth -= attackPower;
                app.view.UserView.PlayHitReaction();
            }

            MarkUIUpdateFlag();
        }
        else
        {
            // Every non-player target value is used directly as a PetActor index.
            int petType = (int)target;

            if (app.view.PetActor[petType].Data == null)
            {
                return;
            }

            if (app.view.PetActor[petType].Data.currentHp <= attackPower)
            {
                app.view.PetActor[petType].Data.currentHp = 0;
                app.view.PetActor[petType].PlayDeadAnimation();
                app.view.UpdatePetHpUI();
            }
            else
            {
                app.view.PetActor[petType].Data.currentHp -= attackPower;
                app.view.PetActor[petType].PlayHitReaction();
                app.view.UpdatePetHpUI();
            }
        }
    }

    /// <summary>
    /// Handles the death of the current boss actor. A Boss-type death in the main stage advances
    /// the chapter and runs reward and reporting; in every case the boss is cleared, a forced
    /// timeslip begins and the monster pool is disposed.
    /// </summary>
    public void OnBossDead(ulong monsterInstanceId)
    {
        // Ids that do not match the current boss are ignored.
        if (app.view.BossActor.InstanceId != monsterInstanceId)
        {
            return;
        }

        var bossActor = app.view.BossActor;
        var monsterData = app.model.MonsterModel.GetMonsterInstanceData(monsterInstanceId);

        if (monsterData.information.type == MonsterInformation.MonsterType.Boss)
        {
            // Clearing the flag lets normal step advancement resume after the timeslip.
            _bossSpawn = false;

            if (app.model.IsMainStage)
            {
                // The chapter is raised before the message, HUD update and server report, so all
                // three show the new chapter.
                app.model.User.Chapter += 1;
                OMTUtility.ShowSystemMessage(string.Format(GameData.Instance.Strings[102020000], app.model.User.Chapter));

                OnCoinReward(monsterData.information);

                // This one-time block runs only while the tutorial flag at index 5 is unset, and
                // it sets the flag so it never repeats.
                if (!User.Instance.IsTutorialClear[5])
                {
                    User.Instance.IsTutorialClear[5] = true;
                    AwsManager.Instance.InvokeLambda("OnClearTutorial",
                            string.Format("{{\"AccountId\":\"{0}\", \"Id\":\"{1}\"}}",
                            AwsManager.Instance.UserID, 5), () => { });

                    // The pet toast shows only if that fixed pet id resolves.
                    var petGoods = GameData.Instance.GetPet(400010006);
                    if (petGoods != null)
                        OMTUtility.ShowToastMessage(string.Format(GameData.Instance.Strings[100060008], petGoods.name),
                            CRAssetBundleManager.LoadAssetPreloaded<Sprite>("UI/Icon/" + petGoods.petId));
                }

                app.view.UserInfoHud.SetChapter(app.model.User.Act, app.model.User.Chapter, app.model.User.Level);

                AwsManager.Instance.InvokeLambda("ChapterBossKill"
                            , string.Format("{{\"AccountId\":\"{0}\", \"Chapter\":\"{1}\"}}"
                            , AwsManager.Instance.UserID, app.model.User.Chapter), (r) =>
                            {
                                if (r == "1")
                                    OMTUtility.ReportChapterScore();
                            });

                OMTUtility.ReportChapterLevelAchievement();
            }
        }

        if (!app.model.IsTimeslipTweening)
        {
            MainGameModel.MonsterKillCount++;
            AddMoney((int)monsterData.baseGoldReward * app.model.MonsterRewardFactor);
            if (app.model.CurrentFeverState != MainGameModel.FeverState.Fever)
            {
                app.model.monsterKillCountFever = UnityEngine.Mathf.Clamp(app.model.monsterKillCountFever + 1, 0, app.model.RequireKillCountFever);
                UpdateFever();
            }
            UpdateFever();
        }
        // References are cleared before the delayed destroy; the local bossActor keeps the view
        // available for the particle below.
        app.view.BossActor = null;
        app.model.PlayerTargetBoss = null;
        Destroy(bossActor.gameObject, 3f);
        app.model.MonsterModel.RemoveMonster(monsterInstanceId);

        app.view.MonsterKillView.UpdateByCallback();
        app.view.ConsumeEffect.AddParticle(bossActor.transform.position + Vector3.up * 2, app.view.MonsterKillView.transform.position, OMTUtility.UISceneColor, app.view.MonsterKillView.PopTweenValueText);

        // Every boss death starts a forced timeslip; StartTimeslip ignores it if one is already
        // animating.
        StartTimeslipForced();
        app.model.DisposeMonsterObjectPool();

        app.view.GrowthPanel.UpdateTimeSlipSlot();

        UpdateUnCommonMonsterUI();
    }

    /// <summary>
    /// Picks this frame's targets and moves the crosshair. It does nothing while the death
    /// animation flag is set or the crosshair is still moving.
    /// </summary>
    public void OnPlayerTargeting()
    {
        if (app.view.UserView.PlayerAnimator.GetBool("IsDeath"))
        {
            return;
        }

        if (app.model.IsCrossHairMoving)
        {
            return;
        }
        app.model.PlayerTargets = null;
        app.model.PlayerTargetBoss = null;

        int targetCount = 1;
        // Body 2 hits as many targets as the equipped weapon's AttackCount; every other body
        // targets one.
        if (User.Instance.BodyId == 2)
        {
            targetCount = GameData.Instance.GetMainGameEquippedWeapon().AttackCount;
        }

        app.model.PlayerTargets = app.view.FindClosestMonsters(GameData.AttackRange, targetCount);

        app.model.PlayerTargetBoss = app.view.BossActor;

        // Reads slot 0 without a length check, so FindClosestMonsters must return an array of at
        // least one slot, with null meaning nothing was found.
        if (app.model.PlayerTargets[0] == null && app.model.PlayerTargetBoss == null)
        {
            return;
        }

        if (app.view.MonsterList.Count > 0)
        {
            // If the first listed monster has a larger z than the boss, the crosshair goes to the
            // boss instead: a monster at z 30 and a boss at z 20 aims at the boss.
            if (app.model.PlayerTargetBoss != null)
            {
                var monsterPosition = app.view.MonsterList[0].gameObject.transform.position;
                if (monsterPosition.z > app.view.BossActor.gameObject.transform.position.z)
                {
                    app.view.MoveCrossHair(app.view.BossActor.CenterPosition);
                    return;
                }
            }
            app.view.MoveCrossHair(app.view.MonsterList[0].CenterPosition);
        }
        else
        {
            app.view.MoveCrossHair(app.view.BossActor.CenterPosition);
        }

    }

    /// <summary>
    /// Fires one attack at the chosen targets once the attack cooldown has passed. A target lying
    /// behind the boss (larger z) sends that hit to the boss instead, so the boss can take several
    /// hits in one attack.
    /// </summary>
    public void OnPlayerAttack()
    {
        if (app.view.UserView.PlayerAnimator.GetBool("IsDeath") || !app.view.UserView.IsAction) return;
        if (app.model.PlayerTargets == null && app.model.PlayerTargetBoss == null) return;
        // FLastAttackedTime holds the earliest time the next attack is allowed.
        if (app.view.UserView.FLastAttackedTime > Time.time)
        {
            return;
        }

        for (int i = 0; i < app.model.PlayerTargets.Length; i++)
        {
            // Targets are filled from the front, so the first null ends the list.
            if (app.model.PlayerTargets[i] == null)
            {
                break;
            }
            if (app.model.PlayerTargetBoss != null)
            {
                var monsterPosition = app.model.PlayerTargets[i].transform.position;
                if (monsterPosition.z > app.model.PlayerTargetBoss.transform.position.z)
                {
                    OnPlayerAttackToBoss(app.model.PlayerTargetBoss.InstanceId);
                    continue;
                }
            }
            OnPlayerAttackToMonster(app.model.PlayerTargets[i].InstanceId);

        }

        // With no monster targets but a boss present, the boss takes a single hit.
        if (app.model.PlayerTargetBoss != null && app.model.PlayerTargets[0] == null)
        {
            OnPlayerAttackToBoss(app.model.PlayerTargetBoss.InstanceId);
        }
        app.view.UserView.Attack();
    }

    /// <summary>
    /// Damages one regular monster in range. Damage is attack power after force-metal handling,
    /// plus a flat combo bonus, times the critical multiplier on a crit, then scaled by distance.
    /// The combo is raised before damage is computed, so this hit counts itself.
    /// </summary>
    public void OnPlayerAttackToMonster(ulong monsterInstanceId)
    {

        if (!app.view.MonsterViewContainer.ContainsKey(monsterInstanceId))
        {
            return;
        }

        var monsterView = app.view.MonsterViewContainer[monsterInstanceId];
        var monsterData = app.model.MonsterModel.GetMonsterInstanceData(monsterInstanceId);

        // Range is measured along z only, from the adjusted user position.
        float distance = Mathf.Abs(monsterView.transform.position.z - MainGameModel.AdjustedUserZ);

        if (distance > GameData.AttackRange)
        {
            return;
        }

        if (User.Instance.BodyId == 0)
        {
            // Body 0 knocks back for RandomRange(8, 14) ticks of 0.1 s, so a draw of 10 gives 1.0
            // s; other bodies pass a duration of 0. Knockback power minus resistance is floored at
            // 0.
            uint ticks = OMTUtility.RandomRange(8, 14);
            monsterView.OnKnockBackStart(ticks * 0.1f, Mathf.Clamp(app.model.KnockbackPower - monsterData.knockbackResistance, 0f, float.MaxValue));
        }
        else
        {
            monsterView.OnKnockBackStart(0, Mathf.Clamp(app.model.KnockbackPower - monsterData.knockbackResistance, 0f, float.MaxValue));
        }

        app.model.ComboModel.AddCombo();

        double damage = app.model.MainGameAttackPower;
        damage = OMTUtility.UseForceMetal(damage);
        // The combo count adds flat damage: 100 attack with combo 5 gives 105, and a crit
        // multiplier of 2 makes that 210.
        damage += app.model.ComboModel.Combo;

        bool isCritical = false;
        if (OMTUtility.Random(100) < app.model.User.CriticalRatePercent)
        {
            damage *= app.model.User.CriticalDamagePercent;
            isCritical = true;
            app.view.CreateCriticalText(app.view.Crosshair.gameObject.transform.position + Vector3.up, app.view.UICanvasRectTransform);
            app.view.ShakeCamera(GameView.CameraShakeStrength.Normal, 0.1f);
        }
        app.model.ScaleUserDamageByDistance(distance, ref damage);

        app.view.CreateComboText(app.model.ComboModel.Combo, damage, app.view.Crosshair.gameObject.transform.position + Vector3.up,
            app.view.UICanvasRectTransform);

        monsterView.PlayHitFlash(isCritical);

        if (User.Instance.IsUseForceMetal)
        {
            if (isCritical)
            {
                CRSoundManager.PlaySfx(CRSoundManager.GetSfxClipAsync("Sounds/Sfx/Effect", "Forcemetal_Hit_Critical"), 1.0f);
            }
            else
            {
                CRSoundManager.PlaySfx(CRSoundManager.GetSfxClipAsync("Sounds/Sfx/Effect", "Forcemetal_Hit_Common"), 3.0f);
            }
        }

        // Lethal damage sets hp to exactly 0 and plays the death animation; the death callback
        // does the rest.
        if (monsterData.currentHp <= damage)
        {
            monsterData.currentHp = 0;
            monsterView.PlayDeadAnimation();
        }
        else
        {
            monsterData.currentHp -= damage;
            monsterView.PlayHitReaction();

            if (monsterData.information.type == MonsterInformation.MonsterType.Named)
            {
                app.view.UncommonEnemyHealth.CurrentValue = monsterData.currentHp;
            }
            if (monsterData.information.type == MonsterInformation.MonsterType.Object)
            {
                if (app.view.WarpStageMonsterList.Count == 1)
                {
                    app.view.UncommonEnemyHealth.CurrentValue = monsterData.currentHp;
                }
                else
                {
                    // With several warp objects left the gauge shows each one's max hp times the
                    // count, matching UpdateWarpStageHpUI.
                    app.view.UncommonEnemyHealth.CurrentValue = monsterData.maxHp * app.view.WarpStageMonsterList.Count;
                }
            }
        }

        app.view.PlayCrossHairShot();
    }

    /// <summary>
    /// Same formula as OnPlayerAttackToMonster, with three differences: range is measured from the
    /// user view's own z, the combo is raised after damage is computed so this hit uses the
    /// previous combo, and the hit reaction plays only on critical hits.
    /// </summary>
    public void OnPlayerAttackToBoss(ulong monsterInstanceId)
    {
        if (app.view.BossActor.InstanceId != monsterInstanceId)
        {
            return;
        }

        var bossView = app.view.BossActor;
        var monsterData = app.model.MonsterModel.GetMonsterInstanceData(monsterInstanceId);

        float distance = Mathf.Abs(bossView.transform.position.z - app.view.UserView.transform.position.z);
        if (distance > GameData.AttackRange)
        {
            return;
        }

        if (User.Instance.BodyId == 0)
        {
            uint ticks = OMTUtility.RandomRange(8, 14);
            bossView.OnKnockBackStart(ticks * 0.1f, Mathf.Clamp(app.model.KnockbackPower - monsterData.knockbackResistance, 0f, float.MaxValue));
        }
        else
        {
            bossView.OnKnockBackStart(0, Mathf.Clamp(app.model.KnockbackPower - monsterData.knockbackResistance, 0f, float.MaxValue));
        }

        double damage = app.model.MainGameAttackPower;

        damage = OMTUtility.UseForceMetal(damage);
        damage += app.model.ComboModel.Combo;

        bool isCritical = false;
        // This comparison includes equality, so the crit chance is one point higher than the
        // monster path's strict comparison on an integer draw.
        if (OMTUtility.Random(100) <= app.model.User.CriticalRatePercent)
        {
            damage *= app.model.User.CriticalDamagePercent;
            isCritical = true;
            app.view.CreateCriticalText(app.view.Crosshair.gameObject.transform.position + Vector3.up, app.view.UICanvasRectTransform);
            app.view.ShakeCamera(GameView.CameraShakeStrength.Normal, 0.1f);
        }

        app.model.ScaleUserDamageByDistance(distance, ref damage);
        app.model.ComboModel.AddCombo();
        app.view.CreateComboText(app.model.ComboModel.Combo, damage, app.view.Crosshair.gameObject.transform.position + Vector3.up,
            app.view.UICanvasRectTransform);

        bossView.PlayHitFlash(isCritical);

        if (User.Instance.IsUseForceMetal)
        {
            if (isCritical)
            {
                CRSoundManager.PlaySfx(CRSoundManager.GetSfxClipAsync("Sounds/Sfx/Effect", "Forcemetal_Hit_Critical"), 1.0f);
            }
            else
            {
                CRSoundManager.PlaySfx(CRSoundManager.GetSfxClipAsync("Sounds/Sfx/Effect", "Forcemetal_Hit_Common"), 1.0f);
            }
        }

        if (monsterData.currentHp <= damage)
        {
            monsterData.currentHp = 0;
            bossView.PlayDeadAnimation();
        }
        else
        {
            monsterData.currentHp -= damage;
            app.view.UncommonEnemyHealth.CurrentValue = monsterData.currentHp;
            if (isCritical)
            {
                bossView.PlayHitReaction();
            }
        }

        app.view.PlayCrossHairShot();
    }

    /// <summary>
    /// Refreshes the UI, starts a forced timeslip unless one is already running, releases the boss
    /// hold and returns to the main stage.
    /// </summary>
    public void OnPlayerDead()
    {
        UpdateUI();
        if (!app.model.IsTimeslipTweening)
        {
            StartTimeslipForced();
        }
        _bossSpawn = false;
        app.model.CurrentStage = MainGameStage.Main;
    }
    /// <summary>
    /// Each touch on the first ephemeral monster removes one touch hp, independent of attack power.
    /// </summary>
    void OnTouchAttackToEphemeralMonster()
    {
        if (app.view.UserView.IsDead)
        {
            return;
        }

        MainGameEphemeralMonsterView target = null;

        if (app.view.EphemeralMonsterList.Count > 0)
        {
            target = app.view.EphemeralMonsterList[0];
        }

        if (target == null || target.IsDead) return;

        target.TouchCurrentHp -= 1;

        target.PlayHitFlash(false);

        if (target.TouchCurrentHp <= 0)
        {
            target.PlayDeadAnimation();
        }
        else
        {
            target.PlayHitReaction();
        }
    }

    /// <summary>
    /// Touch damage is attack power plus the combo count (the combo is raised only after), times
    /// 0.1 plus a stat with no boss or uncommon monster, or 0.25 plus a stat otherwise, times the
    /// fever rate during fever. With 200 attack, combo 10 and a 0.05 stat on regular monsters: 210
    /// × 0.15 = 31.5.
    /// </summary>
    void OnTouchAttack()
    {
        if (app.view.UserView.IsDead)
        {
            return;
        }

        double damage = app.model.MainGameAttackPower;
        damage += app.model.ComboModel.Combo;
        app.model.ComboModel.AddCombo();

        if (app.view.BossActor == null && app.view.UnCommonMonsterList.Count <= 0)
        {
            damage *= 0.1f + app.model.GameData.GetStatValue(User.StatType.TouchAttackPower);
        }
        else
        {
            damage *= 0.25f + app.model.GameData.GetStatValue(User.StatType.TouchAttackPowerBoss);
        }

        if (app.model.CurrentFeverState == MainGameModel.FeverState.Fever)
        {
            damage *= GameData.TouchFeverDamageRate;
        }

        Monster monsterData = null;
        Vector3 targetPosition;

        if (app.model.PlayerTargetBoss == null)
        {
            MainGameMonsterView target = null;

            // Without a boss target, an uncommon monster takes priority over the closest regular
            // one.
            if (app.view.UnCommonMonsterList.Count > 0)
            {
                target = app.view.UnCommonMonsterList[0];
            }
            else
            {
                target = app.view.FindClosestMonster(GameData.AttackRange);
            }

            // With nothing in range the touch does nothing, although the combo was already raised
            // above.
            if (target == null) return;

            monsterData = app.model.MonsterModel.GetMonsterInstanceData(target.InstanceId);

            target.PlayHitFlash(false);
            targetPosition = target.transform.position + Vector3.down * 4;

            // Touching an uncommon monster gives a short vibration; common ones do not.
            if (monsterData.information.type != MonsterInformation.MonsterType.Common)
                OMTUtility.Vibrate(50);

            if (monsterData.currentHp <= damage)
            {
                monsterData.currentHp = 0;
                target.PlayDeadAnimation();
            }
            else
            {
                monsterData.currentHp -= damage;
            }

            if (monsterData.information.type == MonsterInformation.MonsterType.Named)
            {
                app.view.UncommonEnemyHealth.CurrentValue = monsterData.currentHp;
            }

            if (monsterData.information.type == MonsterInformation.MonsterType.Object)
            {
                if (app.view.WarpStageMonsterList.Count == 1)
                {
                    app.view.UncommonEnemyHealth.CurrentValue = monsterData.currentHp;
                }
                else
                {
                    app.view.UncommonEnemyHealth.CurrentValue = monsterData.maxHp * app.view.WarpStageMonsterList.Count;
                }
            }
        }
        else
        {
            // The boss branch hits the current BossActor view and reads its data by
            // PlayerTargetBoss's id.
            var target = app.view.BossActor;

            monsterData = app.model.MonsterModel.GetMonsterInstanceData(app.model.PlayerTargetBoss.InstanceId);

            target.PlayHitFlash(false);
            targetPosition = target.transform.position + Vector3.down * 4;

            OMTUtility.Vibrate(50);

            if (monsterData.currentHp <= damage)
            {
                monsterData.currentHp = 0;
                target.PlayDeadAnimation();
            }
            else
            {
                monsterData.currentHp -= damage;
            }

            app.view.UncommonEnemyHealth.CurrentValue = monsterData.currentHp;
        }

        // The damage number appears 4 units below the target.
        app.view.CreateTouchDamageText(app.model.ComboModel.Combo, damage, targetPosition, app.view.UICanvasRectTransform);
        app.view.TouchEffect.PlayBulletEffect();
    }

    /// <summary>
    /// Shows the touch sign whenever a boss or uncommon monster exists. The gauge shows the boss if
    /// present, otherwise the first Named instance; elites alone leave the gauge hidden. Active
    /// states are set only when they change.
    /// </summary>
    public void UpdateUnCommonMonsterUI()
    {
        bool isActive = app.view.UnCommonMonsterList.Count > 0 || app.view.BossActor != null;
        if (app.view.TouchSign.gameObject.activeSelf != isActive)
        {
            app.view.TouchSign.gameObject.SetActive(isActive);
        }

        UIElementGauge gauge = app.view.UncommonEnemyHealth;

        if (isActive)
        {
            if (app.view.BossActor != null)
            {
                if (!app.view.UncommonEnemyHealthGroup.gameObject.activeSelf)
                {
                    app.view.UncommonEnemyHealthGroup.gameObject.SetActive(true);
                }

                var bossInstance = app.model.MonsterModel.GetMonsterInstanceData(app.view.BossActor.InstanceId);

                app.view.UncommonEnemyNameText.text = OMTUtility.GetGameString(bossInstance.nameId);
                gauge.SetGauge(bossInstance.currentHp, bossInstance.maxHp);
            }
            else
            {
                Monster[] unCommonMonsters = app.model.MonsterModel.GetAllInstanceMonsterByType(MonsterInformation.MonsterType.Named);

                if (unCommonMonsters.Length > 0)
                {
                    if (!app.view.UncommonEnemyHealthGroup.gameObject.activeSelf)
                    {
                        app.view.UncommonEnemyHealthGroup.gameObject.SetActive(true);
                    }

                    app.view.UncommonEnemyNameText.text = OMTUtility.GetGameString(unCommonMonsters[0].nameId);
                    gauge.SetGauge(unCommonMonsters[0].currentHp, unCommonMonsters[0].maxHp);
                }
                else if (app.view.UncommonEnemyHealthGroup.gameObject.activeSelf)
                {
                    app.view.UncommonEnemyHealthGroup.gameObject.SetActive(false);
                }
            }
        }
        else if (app.view.UncommonEnemyHealthGroup.gameObject.activeSelf)
        {
            app.view.UncommonEnemyHealthGroup.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Drives the shared enemy gauge during the warp stage from the first remaining object. One
    /// object left shows its current hp against ObjectMaxHP; several show maxHp times the count, so
    /// three objects of 100 with ObjectMaxHP 300 read full until two are gone.
    /// </summary>
    public void UpdateWarpStageHpUI()
    {
        bool isActive = app.view.WarpStageMonsterList.Count > 0;
        bool isEliteActive = app.view.UnCommonMonsterList.Count > 0 || app.view.BossActor != null;
        UIElementGauge gauge = app.view.UncommonEnemyHealth;

        if (isActive)
        {
            if (!app.view.UncommonEnemyHealthGroup.gameObject.activeSelf)
            {
                app.view.UncommonEnemyHealthGroup.gameObject.SetActive(true);
            }

            var warpMonsterInstance = app.model.MonsterModel.GetMonsterInstanceData(app.view.WarpStageMonsterList[0].InstanceId);

            app.view.UncommonEnemyNameText.text = OMTUtility.GetGameString(warpMonsterInstance.nameId);

            if (app.view.WarpStageMonsterList.Count == 1)
            {
                gauge.SetGauge(warpMonsterInstance.currentHp, app.view.UIWarpButtonView.ObjectMaxHP);
            }
            else
            {
                double totalHP = warpMonsterInstance.maxHp * app.view.WarpStageMonsterList.Count;
                gauge.SetGauge(totalHP, app.view.UIWarpButtonView.ObjectMaxHP);
            }
        }
        else if (app.view.UncommonEnemyHealthGroup.gameObject.activeSelf)
        {
            app.view.UncommonEnemyHealthGroup.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// The touch-attack button for ephemeral monsters is visible exactly while any exist.
    /// </summary>
    public void UpdateWarpStageTouchUI()
    {
        bool isActive = app.view.EphemeralMonsterList.Count > 0;
        if (app.view.TouchAttackToEphemeralMonsterUI.gameObject.activeSelf != isActive)
        {
            app.view.TouchAttackToEphemeralMonsterUI.gameObject.SetActive(isActive);
        }
    }

    /// <summary>
    /// Pets deal their flat AttackPower within their own range, measured along z, with no combo,
    /// crit or knockback.
    /// </summary>
    public void OnPetAttackToMonster(MainGamePetView actor, ulong monsterInstanceId)
    {
        if (!app.view.MonsterViewContainer.ContainsKey(monsterInstanceId))
        {
            return;
        }

        var monsterView = app.view.MonsterViewContainer[monsterInstanceId];
        var monsterData = app.model.MonsterModel.GetMonsterInstanceData(monsterInstanceId);

        float distance = Mathf.Abs(monsterView.transform.position.z - actor.transform.position.z);

        if (distance > actor.Data.AttackRange)
        {
            return;
        }

        if (monsterData.currentHp <= actor.Data.AttackPower)
        {
            monsterData.currentHp = 0;
            monsterView.PlayDeadAnimation();
        }
        else
        {
            monsterData.currentHp -= actor.Data.AttackPower;
            monsterView.PlayHitReaction();
        }
    }

    public void UpdateAutoModeButton()
    {
        app.view.AutoModeButton.UpdateAutoMode();
    }

    /// <summary>
    /// A timeslip needs confirmation; the alert's callback is the parameterless StartTimeslip,
    /// which vibrates and starts a non-forced timeslip.
    /// </summary>
    public void OnTimeslipClick()
    {
        if (MainGameModel.CanTimeslip)
        {
            OMTUtility.ShowAlertWindow(GameData.Instance.GetString(101010000), GameData.Instance.GetString(101000006), StartTimeslip);
        }
    }

    public void ToggleGrowthPanelExpanded()
    {
        app.view.IsGrowthPanelExpanded = !app.view.IsGrowthPanelExpanded;

        app.view.GrowthPanel.ToggleGroup.SetActive(app.view.IsGrowthPanelExpanded);

        // The bool turns into "True" or "False", so the ids are "growthPanelExpand@True" and
        // "growthPanelExpand@False" and each state replays its own tweens.
        var panelTweens = DOTween.TweensById("growthPanelExpand@" + app.view.IsGrowthPanelExpanded);

        for (int i = 0; i < panelTweens.Count; ++i)
        {
            panelTweens[i].Restart();
        }
    }

    public void ToggleCharacterPanelExpanded()
    {
        app.view.IsCharacterPanelExpanded = !app.view.IsCharacterPanelExpanded;

        var panelTweens = DOTween.TweensById("characterPanelExpand@" + app.view.IsCharacterPanelExpanded);

        for (int i = 0; i < panelTweens.Count; ++i)
        {
            panelTweens[i].Restart();
        }
    }

    void OnGrowthToggleChanged(UnityEngine.Object target)
    {
        // The target must be a ToggleView; only a toggle switching on changes panels, and the
        // GameObject's name selects which.
        var toggle = ((ToggleView)target).toggle;

        if (toggle.isOn)
        {
            switch (target.name)
            {
                case "ToggleStat":
                    app.view.GrowthPanel.ChangeGrowthPanel(UIMainGameGrowthPanelView.GrowthPanelType.Stat);
                    break;
                case "ToggleQuest":
                    app.view.GrowthPanel.ChangeGrowthPanel(UIMainGameGrowthPanelView.GrowthPanelType.Quest);
                    break;
                case "ToggleWeapon":
                    app.view.GrowthPanel.ChangeGrowthPanel(UIMainGameGrowthPanelView.GrowthPanelType.Weapon);
                    break;
            }
        }
    }

    void OnRequireSlotClick(UIMainGamePanelElement element)
    {
        switch (element.Type)
        {
            case UIMainGamePanelElement.ElementType.Quest:
                LevelUpQuest(element.ElementId);
                break;
            case UIMainGamePanelElement.ElementType.Weapon:
                LevelupWeapon(element.ElementId);
                break;
            case UIMainGamePanelElement.ElementType.Stat:
                LevelUpStat(element.ElementId);
                break;
        }
    }

    public void InitializeQuests()
    {
        var questIds = app.model.GameData.QuestIdList;

        for (int i = 0; i < questIds.Count; ++i)
        {
            StartQuest(questIds[i]);
        }
    }

    /// <summary>
    /// For each active quest, progress is elapsed time over completion time. A 5 s quest started at
    /// 10 s reads 0.4 with 3 s left at 12 s; once elapsed reaches 5 s, CompleteQuest pays out and
    /// restarts the timer.
    /// </summary>
    public void UpdateQuests()
    {
        var activeQuests = app.model.QuestTimesKeys;

        for (int i = 0; i < activeQuests.Count; ++i)
        {
            Quest quest = app.model.GameData.GetQuest(activeQuests[i]);

            float completeTime = quest.CompleteTime;
            float startTime = app.model.GetRecordedQuestTime(activeQuests[i]);
            float passedTime = Time.time - startTime;
            float progress = passedTime / completeTime;

            if (passedTime >= completeTime)
            {
                CompleteQuest(quest.Id);
            }
            else
            {
                app.view.SetQuestProgress(quest.Id, progress, completeTime - passedTime);
            }
        }
    }

    /// <summary>
    /// Clears quest timers in the model and zeroes every panel bar, then refreshes the UI.
    /// </summary>
    public void ClearAllQuests()
    {
        app.model.ClearQuestTimes();

        List<UIMainGamePanelElement> elementList = app.view.GrowthPanel.ElementList;

        for (int i = 0; i < elementList.Count; ++i)
        {
            elementList[i].SetQuestProgress(0);
        }

        UpdateUI();
    }

    /// <summary>
    /// Only owned quests (level above 0) get a start time, so unbought quests never appear in the
    /// timer loop.
    /// </summary>
    public void StartQuest(ulong questId)
    {
        var quest = app.model.GameData.GetQuest(questId);

        if (quest.Level > 0)
        {
            app.model.RecordQuestStartTime(questId);

            app.view.SetQuestProgress(questId, 0, quest.CompleteTime);
        }
    }

    /// <summary>
    /// Recording a new start time restarts the cycle, so an owned quest pays its reward repeatedly.
    /// </summary>
    public void CompleteQuest(ulong questId)
    {
        var quest = app.model.GameData.GetQuest(questId);

        app.model.RecordQuestStartTime(questId);

        AddMoney(quest.Reward);

        //? Mission count
        app.model.GameData.AddMissionCount(MissionType.QuestComplete, 1);

        if (app.view.GrowthPanel.ActivatedPanelType == UIMainGameGrowthPanelView.GrowthPanelType.Quest)
        {
            var element = app.view.GrowthPanel.ElementList.Find((a) => a.ElementId == questId);

            element.PlayPopTweenOnRequireSlot(0);
        }
    }

    /// <summary>
    /// Level 0 means buying. The first quest in the chain needs its base cost; later ones need
    /// LevelupCost in hand and the previous quest bought. Buying deducts BaseCost, sets level 1 and
    /// starts the timer. Owned quests pay LevelupCost for each level. If money falls short, it
    /// returns with no effect.
    /// </summary>
    public void LevelUpQuest(ulong id)
    {
        Quest quest = GameData.Instance.GetQuest(id);

        if (quest == null) return;

        if (quest.Level <= 0)
        {
            Quest lastQuest = GameData.Instance.GetLastQuest(quest);
            if (lastQuest == null)
            {
                if (app.model.Money < quest.BaseCost)
                {
                    return;
                }
            }
            else
            {
                if (app.model.Money < quest.LevelupCost)
                {
                    return;
                }
                if (!lastQuest.IsBought)
                {
                    return;
                }
            }

            app.model.Money -= quest.BaseCost;

            app.model.User.SetQuestLevel(quest.Id, 1);

            //? Mission count
            GameData.Instance.AddMissionCount(MissionType.QuestUpgrade, 1);

            StartQuest(quest.Id);
        }
        else
        {
            if (app.model.Money < quest.LevelupCost)
            {
                return;
            }

            app.model.Money -= quest.LevelupCost;

            app.model.User.SetQuestLevel(quest.Id, quest.Level + 1);
        }
    }

    /// <summary>
    /// Buying a weapon requires the previous weapon at the level limit and the base cost, and it
    /// equips the new weapon. Upgrades stop at WeaponLevelLimit and cost LevelUpCost. A shortfall
    /// returns without changes.
    /// </summary>
    public void LevelupWeapon(ulong id)
    {
        CommonWeapon commonWeapon = GameData.Instance.GetWeapon(id) as CommonWeapon;

        if (commonWeapon == null) return;

        if (commonWeapon.Level == 0)
        {
            CommonWeapon lastCommonWeapon = GameData.Instance.GetLastWeapon(commonWeapon) as CommonWeapon;

            if (lastCommonWeapon != null && lastCommonWeapon.Level < CommonWeapon.WeaponLevelLimit)
            {
                return;
            }

            if (app.model.Money < commonWeapon.BaseCost)
            {
                return;
            }

            app.model.Money -= commonWeapon.BaseCost;

            app.model.User.SetWeaponLevel(commonWeapon.Id, 1);
            app.model.EquippedWeaponId = commonWeapon.Id;

            UpdateCurrentWeaponPanelElement();

            app.view.UserView.UpdateWeaponView();

            app.view.InitializeFireEffect();
        }
        else
        {
            if (commonWeapon.Level >= CommonWeapon.WeaponLevelLimit)
            {
                return;
            }

            if (app.model.Money < commonWeapon.LevelUpCost)
            {
                return;
            }

            app.model.Money -= commonWeapon.LevelUpCost;

            app.model.User.SetWeaponLevel(commonWeapon.Id, commonWeapon.Level + 1);
            app.model.UpdateEquippedWeapon();

            UpdateCurrentWeaponPanelElement();
            GameData.Instance.AddMissionCount(MissionType.WeaponUpgrade, 1);
        }
    }

    public void UpdateCurrentWeaponPanelElement()
    {
        ulong currentId = app.model.EquippedWeaponId;

        Sprite icon = null;
        // If the weapon has no icon in the container, TryGetValue leaves icon null and the element
        // gets a null icon.
        app.view.GrowthIconContainer.TryGetValue(currentId, out icon);

        app.view.GrowthPanel.UpdateWeaponElement(app.view.CurrentWeaponPanelElement, app.model.GameData.GetWeapon(app.model.EquippedWeaponId) as CommonWeapon, false);

        app.view.CurrentWeaponPanelElement.SetIcon(icon);
    }

    /// <summary>
    /// Stat purchases and level-ups are confirmed by the server before anything changes locally.
    /// While a request is pending the panel shows loading, which blocks further calls, and a
    /// 6-second timeout hides it if no answer arrives.
    /// </summary>
    public void LevelUpStat(ulong id)
    {
        if (app.view.GrowthPanel.IsLoading)
        {
            return;
        }

        Stat stat = GameData.Instance.GetStat(id);

        if (stat == null)
        {
            return;
        }

        int newLevel = 0;

        if (stat.Level == 0)//? 구매하기
        {
            if (!stat.CanBuy) return;

            // Cancelling first means only one timeout is pending, counted from the latest request.
            CancelInvoke("OnStatChangeTimeout");
            Invoke("OnStatChangeTimeout", 6);

            app.view.GrowthPanel.ShowGrowthPanelLoading();

            // The stat id is padded to ten digits in the request JSON.
            AwsManager.Instance.InvokeLambda("CreateUserStat", string.Format("{{\"AccountId\":\"{0}\", \"Id\":\"{1}\"}}", AwsManager.Instance.UserID, stat.Id.ToString("0000000000")), (response) =>
            {
                app.view.GrowthPanel.HideGrowthPanelLoading();

                // Quotes are stripped so a JSON string "1" and a bare 1 both count as success; any
                // other answer only hides the loading.
                response = response.Replace("\"", string.Empty);

                if (response == "1")
                {
                    // The cost is taken from the currency named by costType; all three Exp
                    // variants spend Exp.
                    switch (stat.costType)
                    {
                        case Stat.CostType.Exp:
                        case Stat.CostType.ExpPowTwo:
                        case Stat.CostType.ExpPowFour:
                            User.Instance.Exp -= stat.Cost;
                            break;
                        case Stat.CostType.Gem:
                            User.Instance.Gem -= stat.Cost;
                            break;
                        case Stat.CostType.Relic:
                            User.Instance.Relic -= stat.Cost;
                            break;
                    }

                    newLevel = 1;
                    OnStatChangeSuccess(stat, newLevel);
                }
            });
        }
        else//? 레벨업하기
        {
            if (!stat.CanBuy) return;

            if (stat.Level >= stat.LevelLimit) return;

            CancelInvoke("OnStatChangeTimeout");
            Invoke("OnStatChangeTimeout", 6);

            app.view.GrowthPanel.ShowGrowthPanelLoading();
            AwsManager.Instance.InvokeLambda("LevelupUserStat", string.Format("{{\"AccountId\":\"{0}\", \"Id\":\"{1}\"}}", AwsManager.Instance.UserID, stat.Id.ToString("0000000000")), (response) =>
            {
                app.view.GrowthPanel.HideGrowthPanelLoading();

                response = response.Replace("\"", string.Empty);

                if (response == "1")
                {
                    switch (stat.costType)
                    {
                        case Stat.CostType.Exp:
                        case Stat.CostType.ExpPowTwo:
                        case Stat.CostType.ExpPowFour:
                            User.Instance.Exp -= stat.Cost;
                            break;
                        case Stat.CostType.Gem:
                            User.Instance.Gem -= stat.Cost;
                            break;
                        case Stat.CostType.Relic:
                            User.Instance.Relic -= stat.Cost;
                            break;
                    }

                    // The new level is read from the stat when the answer arrives.
                    newLevel = stat.Level + 1;
                    OnStatChangeSuccess(stat, newLevel);
                }
            });
        }
    }

    void OnStatChangeTimeout()
    {
        app.view.GrowthPanel.HideGrowthPanelLoading();
    }

    /// <summary>
    /// Saves the new level, then applies the side effects that only the rescue-time and
    /// grenade-count stats need.
    /// </summary>
    void OnStatChangeSuccess(Stat stat, int newLevel)
    {
        User.Instance.SetStatLevel(stat.Id, newLevel);

        var statProperty = stat.statProperty;

        switch (statProperty.type)
        {
            case User.StatType.RescueTime:
                app.model.AddRescueTimeByStat();
                break;
            case User.StatType.GrenadeCount:
                app.model.UpdateGrenadeCount(false);
                app.view.GrenadeButton.UpdateUI();
                break;
        }

        UpdateCurrentWeaponPanelElement();
    }

    /// <summary>
    /// Moves the crosshair toward a point 5 units above the target. Projecting to the viewport and
    /// back with a fixed depth keeps the crosshair at its starting distance from the camera. The
    /// tween lasts for the rest of the attack cooldown, or 1 / AttackSpeed if none is left: speed 2
    /// gives 0.5 s.
    /// </summary>
    void OnMoveCrossHair(Vector3 targetPosition)
    {
        targetPosition += new Vector3(0, 5, 0);

        Camera camera = Camera.main;

        targetPosition = camera.WorldToViewportPoint(targetPosition);
        targetPosition.z = app.view.Crosshair.StartingPosition.z - camera.gameObject.transform.position.z;
        targetPosition = camera.ViewportToWorldPoint(targetPosition);

        float duration = app.view.UserView.FLastAttackedTime - Time.time;
        if (duration <= 0)
        {
            duration = 1 / app.model.AttackSpeed;
        }
        app.view.Crosshair.gameObject.transform.DOMove(targetPosition, duration).SetEase(Ease.InElastic);
    }

    /// <summary>
    /// BookedStage is written and time scale restored before the early returns, so even a rejected
    /// call changes the booked stage. Animated timeslips stop every coroutine on this controller,
    /// including auto mode, fever and next-group movement, before the view animation starts.
    /// </summary>
    public void StartTimeslip(bool isForced, bool animate = true, MainGameStage changeStage = MainGameStage.Main)
    {
        Time.timeScale = 1.0f;
        app.model.BookedStage = changeStage;

        if (app.model.IsTimeslipTweening)
        {
            return;
        }

        // Without a forced flag the timeslip also needs MainGameModel.CanTimeslip.
        if (!MainGameModel.CanTimeslip && !isForced)
        {
            return;
        }

        app.view.MonsterSpawner.StopToSpawnMonster();

        if (animate)
        {
            StopAllCoroutines();
            app.view.StartTimeSlipAnimation();
        }
        else
        {
            // Without animation the reset runs at once and the view is told the animation has
            // already ended.
            OnTimeslip();
            app.view.OnTimeSlipAnimationEnd();
        }
    }

    public void StartTimeslip()
    {
        OMTUtility.Vibrate(500);
        StartTimeslip(false);
    }

    public void StartTimeslipForced()
    {
        StartTimeslip(true);
    }

    /// <summary>
    /// Same reset as OnTimeslip, but it calls the user's WarpTimeSlip and skips the environment
    /// change and the spawn-settings update.
    /// </summary>
    public void OnWarpTimeslip()
    {
        app.model.User.WarpTimeSlip();
        app.model.CurrentStage = app.model.BookedStage;
        app.model.UserHealth = app.model.User.MaxHealth;
        app.view.IsBackgroundFlow = false;
        app.view.UserView.StopMoveAnimation();
        app.view.MonsterSpawner.StopAllCoroutines();
        ClearAllQuests();
        app.model.SpawnedCount = 0;
        app.view.ClearSpawnedMonster();
        app.model.ClearSpawnedMonster();
        app.model.ResetRescueTime();
        app.model.MonsterGroupCount = 1;
        app.model.Money = 0;
        app.view.AwakePets();
        app.view.UserView.UpdateWeaponView();
        app.view.UserView.IsAction = true;
        app.model.monsterKillCountFever = 0;
        app.view.FeverGauge.DOKill();
        app.view.TouchFeverEffect.SetBool("IsFever", false);
        app.view.BulletEffect.SetBulletColor(MainGameView.BulletColorNormal);
        app.model.CurrentFeverState = MainGameModel.FeverState.NotReady;
        app.model.FeverAudio.Stop();
        app.view.BackgroundAnimator.SetInteger("StageCode", (int)app.model.CurrentStage);
        UpdateFever();
        UpdateAutoModeButton();
    }

    /// <summary>
    /// Resets the run for the booked stage. The user's Timeslip receives the stage being left,
    /// because CurrentStage changes only on the next line.
    /// </summary>
    public void OnTimeslip()
    {
        app.model.User.Timeslip(false, app.model.CurrentStage);
        app.model.CurrentStage = app.model.BookedStage;
        if (app.model.IsEventStage)
        {
            EnvironmentEffectSelector.SetEnvironment(EnvironmentEffectSelector.GameEnvironmentState.EventEffect, false);
        }
        else
        {
            EnvironmentEffectSelector.LoadEnvironmentSetting();
        }
        app.view.Environment.UpdateEnvironmentEffect();
        app.model.UserHealth = app.model.User.MaxHealth;
        app.view.IsBackgroundFlow = false;
        app.view.UserView.StopMoveAnimation();
        app.view.MonsterSpawner.StopAllCoroutines();
        ClearAllQuests();
        app.model.SpawnedCount = 0;
        app.view.ClearSpawnedMonster();
        app.model.ClearSpawnedMonster();

        app.model.ResetRescueTime();

        app.model.MonsterGroupCount = 1;

        app.model.Money = 0;
        app.view.AwakePets();

        app.view.UserView.UpdateWeaponView();

        app.view.UserView.IsAction = true;
        app.model.monsterKillCountFever = 0;
        app.view.FeverGauge.DOKill();
        app.view.TouchFeverEffect.SetBool("IsFever", false);
        app.view.BulletEffect.SetBulletColor(MainGameView.BulletColorNormal);
        app.model.CurrentFeverState = MainGameModel.FeverState.NotReady;
        app.model.FeverAudio.Stop();

        app.view.BackgroundAnimator.SetInteger("StageCode", (int)app.model.CurrentStage);
        // Spawn settings are refreshed after the stage change so later spawns use the new stage's
        // values.
        app.model.UpdateSpawnSettings();
        UpdateFever();
        UpdateAutoModeButton();
    }

    public void InvokeInitialize()
    {
        Initialize();
    }

    /// <summary>
    /// Throws one grenade unless none are left or one is already in flight. The processing flag
    /// stays set until OnEndGrenade, 1 s after the hit, so grenades lock out for about 2 s in
    /// total.
    /// </summary>
    void UseGrenade()
    {
        if (app.model.GrenadeCount <= 0 || app.model.OnGrenadeProcessing)
        {
            return;
        }

        app.model.OnGrenadeProcessing = true;
        app.model.GrenadeCount -= 1;
        app.view.GrenadeButton.UpdateUI();

        app.view.CreatePoolableEffect("Effects/Common/Grenade", Vector3.zero, 2.1f, int.MaxValue);

        Invoke("OnHitGrenade", 1f);

        CRSoundManager.PlaySfx(CRSoundManager.GetSfxClipAsync("Sounds/Sfx/MainGameMode", "Grenade_UI_Click"), 10);
    }

    /// <summary>
    /// Damages every regular monster and the boss by attack power times the default rate plus the
    /// grenade stat; 500 × (2 + 0.5) deals 1250. Monsters that would die are collected first and
    /// killed in a second pass, after the MonsterList loop has finished.
    /// </summary>
    void OnHitGrenade()
    {
        app.view.ShakeCamera(GameView.CameraShakeStrength.Strong, 1f);
        double damage = app.model.MainGameAttackPower * (GameData.GrenadeDefaultDamageRate + GameData.Instance.GetStatValue(User.StatType.GrenadePower));
        List<ulong> removeMonsterIds = new List<ulong>();

        //? 모든 몬스터에게 데미지를 주고 죽은 몬스터들은 리스트에 ID를 추가합니다.
        foreach (var monsterView in app.view.MonsterList)
        {
            var monsterData = app.model.MonsterModel.GetMonsterInstanceData(monsterView.InstanceId);

            // Lethal targets keep their hp here; the second pass zeroes it and plays their death.
            if (monsterData.currentHp <= damage)
            {
                removeMonsterIds.Add(monsterView.InstanceId);
            }
            else
            {
                monsterData.currentHp -= damage;
                monsterView.PlayHitFlash(false);
                monsterView.OnKnockBackStart(0, Mathf.Clamp(app.model.KnockbackPower - monsterData.knockbackResistance, 0f, float.MaxValue));

                if (monsterData.information.type == MonsterInformation.MonsterType.Named)
                {
                    app.view.UncommonEnemyHealth.CurrentValue = monsterData.currentHp;
                }

                if (monsterData.information.type == MonsterInformation.MonsterType.Object)
                {
                    if (app.view.WarpStageMonsterList.Count == 1)
                    {
                        app.view.UncommonEnemyHealth.CurrentValue = monsterData.currentHp;
                    }
                    else
                    {
                        app.view.UncommonEnemyHealth.CurrentValue = monsterData.maxHp * app.view.WarpStageMonsterList.Count;
                    }
                }
            }
        }

        //? 위에서 리스트에 담은 몬스터들을 Kill 처리 해줍니다. 
        //? ** view에서 monsterView는 계속 Kill process가 계속 진행 중 일 수 있어서 null처리 한다면 FindnWith로 한번 null체크 해줘야 된다.
        foreach (var deadId in removeMonsterIds)
        {
            var deadMonster = app.view.MonsterList.Find((m) => m.InstanceId == deadId);//? 아직 Coroutine 대기 중일수도 있기때문에 Nullcheck 과 IsDead Click 체크 해준다.
            if (deadMonster == null)
            {
                continue;
            }
            if (deadMonster.IsDead)
            {
                continue;
            }
            var monsterData = app.model.MonsterModel.GetMonsterInstanceData(deadId);
            monsterData.currentHp = 0;
            deadMonster.PlayDeadAnimation();
        }

        //? boss Check
        if (app.view.BossActor != null)
        {
            var monsterData = app.model.MonsterModel.GetMonsterInstanceData(app.view.BossActor.InstanceId);

            if (monsterData.currentHp <= damage)
            {
                monsterData.currentHp = 0;
                app.view.BossActor.PlayDeadAnimation();
            }
            else
            {
                monsterData.currentHp -= damage;
                app.view.BossActor.PlayHitReaction();
                app.view.UncommonEnemyHealth.CurrentValue = monsterData.currentHp;
            }
        }

        UpdateUnCommonMonsterUI();

        if (app.model.IsWarpStage)
        {
            UpdateWarpStageHpUI();
        }

        Invoke("OnEndGrenade", 1.0f);

        CRSoundManager.PlaySfx(CRSoundManager.GetSfxClip("Sounds/Sfx/MainGameMode", "Grenade_Explosion"), 1.0f);
    }

    void OnEndGrenade()
    {
        app.model.OnGrenadeProcessing = false;
        app.view.GrenadeButton.UpdateUI();
    }

    /// <summary>
    /// Fever can only start from Ready, so repeated presses during fever or before the gauge fills
    /// do nothing.
    /// </summary>
    public void StartFever()
    {
        if (app.model.CurrentFeverState != MainGameModel.FeverState.Ready)
        {
            return;
        }

        app.model.CurrentFeverState = MainGameModel.FeverState.Fever;
        UpdateFeverState();
        StartCoroutine(FeverProcessAsync());
        OMTUtility.ShowToastMessage(OMTUtility.GetGameString(101060016), null);

        CRSoundManager.PlaySfx(CRSoundManager.GetSfxClipAsync("Sounds/Sfx/MainGameMode", "Fever_UI_Click"), 10);
    }

    /// <summary>
    /// Resets the kill counter and drains the gauge over FeverTime. The visual effect and loop
    /// audio stop 0.7 s early and the bullet colour and state reset at the end; with FeverTime 10
    /// they stop at 9.3 s and the state returns at 10 s.
    /// </summary>
    IEnumerator FeverProcessAsync()
    {
        app.model.monsterKillCountFever = 0;
        app.view.FeverGauge.fillAmount = 1f;
        app.view.FeverGauge.DOFillAmount(0, app.model.FeverTime);
        app.view.TouchFeverEffect.SetBool("IsFever", true);
        app.view.BulletEffect.SetBulletColor(MainGameView.BulletColorFever);
        app.model.FeverAudio.clip = CRSoundManager.GetSfxClipAsync("Sounds/Sfx/MainGameMode", "Fever_Loop");
        app.model.FeverAudio.Play();
        yield return new WaitForSeconds(app.model.FeverTime - 0.7f);
        app.view.TouchFeverEffect.SetBool("IsFever", false);
        app.model.FeverAudio.Stop();
        yield return new WaitForSeconds(0.7f);
        app.view.BulletEffect.SetBulletColor(MainGameView.BulletColorNormal);
        // Setting NotReady before UpdateFever lets it recompute from the counter, which was zeroed
        // when fever began.
        app.model.CurrentFeverState = MainGameModel.FeverState.NotReady;
        UpdateFever();
    }

    /// <summary>
    /// Updates the fever button cover and gauge for the current state. NotReady shows kill
    /// progress, so 15 of 30 kills fills half.
    /// </summary>
    public void UpdateFeverState()
    {
        switch (app.model.CurrentFeverState)
        {
            case MainGameModel.FeverState.NotReady:
                app.view.FeverButtonDisabledCover.gameObject.SetActive(true);
                app.view.FeverGauge.fillAmount = Mathf.Clamp01((float)app.model.monsterKillCountFever / app.model.RequireKillCountFever);
                break;
            case MainGameModel.FeverState.Ready:
                app.view.FeverButtonDisabledCover.gameObject.SetActive(false);
                app.view.FeverGauge.fillAmount = 1f;
                break;
            case MainGameModel.FeverState.Fever:
                app.view.FeverButtonDisabledCover.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Outside fever, the state is Ready once the kill counter reaches the requirement and NotReady
    /// below it; during fever nothing changes.
    /// </summary>
    public void UpdateFever()
    {
        if (app.model.CurrentFeverState != MainGameModel.FeverState.Fever)
        {
            app.model.CurrentFeverState = app.model.monsterKillCountFever < app.model.RequireKillCountFever ? MainGameModel.FeverState.NotReady : MainGameModel.FeverState.Ready;
            UpdateFeverState();
        }
    }

    /// <summary>
    /// Does nothing if already in the event stage; otherwise restores normal time and starts a
    /// forced, animated timeslip into it.
    /// </summary>
    public void EnterEventStage()
    {
        if (app.model.IsEventStage)
        {
            return;
        }

        Time.timeScale = 1.0f;
        StartEventTimeslip();
    }

    public void StartEventTimeslip()
    {
        StartTimeslip(true, true, MainGameStage.Event);
    }

    /// <summary>
    /// Forced, animated timeslip back to the main stage.
    /// </summary>
    public void StartExitEventTimeslip()
    {
        StartTimeslip(true, true, MainGameStage.Main);
    }
}
