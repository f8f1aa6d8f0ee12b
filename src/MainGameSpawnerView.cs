/*
 * Spawns the main game's monsters in timed steps and hands each spawn to the controller.
 * Initialize fixes the chapter numbers and calls StartStep. StartStep rolls boss data and, outside
 * a timeslip tween, starts a coroutine that spawns the rest of the current group, up to one step's
 * worth, choosing named, elite or common monsters from the running spawn count. BossStep stops
 * that coroutine, shows the boss warning for five seconds and then asks for the boss spawn. Warp
 * stages spawn object monsters at random positions whose x is shifted according to depth.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using thelab.mvc;
using LorsaRio.Utility;

[System.Serializable]
public struct MainGameSpawnSetting : ICloneable
{
    public Vector3 spawnPositionLeftFront;
    public Vector3 spawnPositionRightBack;
    public float spawnTimePerMonster, spawnTimePerStep, spawnTimePerGroup;
    public int spawnCountPerStep, spawnCountPerGroup;
    /// <summary>
    /// Divisor for the uncommon cadence: once a kill is counted, each multiple of it spawns an
    /// elite and each multiple of ten times it spawns a named monster.
    /// </summary>
    public int uncommonSpawnCondition;

    public object Clone()
    {
        return new MainGameSpawnSetting
        {
            spawnPositionLeftFront = this.spawnPositionLeftFront,
            spawnPositionRightBack = this.spawnPositionRightBack,
            spawnTimePerMonster = this.spawnTimePerMonster,
            spawnTimePerStep = this.spawnTimePerStep,
            spawnTimePerGroup = this.spawnTimePerGroup,
            spawnCountPerStep = this.spawnCountPerStep,
            spawnCountPerGroup = this.spawnCountPerGroup,
            uncommonSpawnCondition = this.uncommonSpawnCondition
        };
    }
}

public class MainGameSpawnerView : View<MainGameApplication>
{
    public float startSpawnTime;
    private int chapter;
    private int bossChapter;
    private Monster _bossData;
    private Coroutine _spawnStepCoroutine;

    public void Initialize()
    {
        if (app.model.IsEventStage)
        {
            bossChapter = chapter = 0;
        }
        else
        {
            // Boss chapters go up to 7 and regular ones up to 6, so chapter 9 gives 7 and 6; event
            // stages use 0 for both.
            bossChapter = Mathf.Clamp(User.Instance.Chapter, 1, 7);
            chapter = Mathf.Clamp(User.Instance.Chapter, 1, 6);
        }

        StartStep();
    }

    public void StartStep()
    {
        _bossData = app.model.MonsterModel.SpawnMonsterData(new MonsterInformation(MonsterInformation.MonsterType.Boss, bossChapter, app.model.IsEventStage), app.model.MonsterPresets);

        if (app.model.IsTimeslipTweening == false)
        {
            // The handle is kept so StopToSpawnMonster can end this step early.
            _spawnStepCoroutine = StartCoroutine(MonsterSpawnStepCoroutine());
        }
    }

    IEnumerator MonsterSpawnStepCoroutine()
    {
        startSpawnTime = Time.time;

        // Spawns what remains of the current group, capped at one step. With groups of 10, steps
        // of 4 and 17 spawned, 10 - 7 = 3 spawn; with 20 spawned, 10 is clamped to 4.
        // spawnCountPerGroup must be non-zero.
        int count = Mathf.Clamp(app.model.CurrentSpawnSettings.spawnCountPerGroup - (int)(app.model.SpawnedCount % app.model.CurrentSpawnSettings.spawnCountPerGroup),
            0,
            app.model.CurrentSpawnSettings.spawnCountPerStep);
            
        for (int i = 0; i < count; i++)
        {
            // This is tested before the elite case because every multiple of ten times the
            // condition is also a multiple of the condition: with condition 5, spawn 50 is named
            // and spawn 25 is elite.
            if ((app.model.SpawnedCount + 1) % (app.model.CurrentSpawnSettings.uncommonSpawnCondition * 10) == 0 && !MainGameModel.MonsterKillCount.Equals(0))
            {
                SpawnNamedMonster();
            }
            else if ((app.model.SpawnedCount + 1) % (app.model.CurrentSpawnSettings.uncommonSpawnCondition) == 0 && !MainGameModel.MonsterKillCount.Equals(0))
            {
                if (User.Instance.IsTutorialClear[4]==false)
                {
                    app.view.TutorialView.TutorialStart(TutorialView.TutorialEvent.Type.TouchAttack);
                }

                // On levels whose next number is a multiple of ten, such as 9 or 19, and once
                // enough monsters have spawned, a fresh boss is rolled and announced by name.
                if ((app.model.LevelInGame + 1) % 10 == 0
                    && app.model.RequireMonsterKillCount <= app.model.SpawnedCount)
                {
                    UpdateBossData();
                    // 보스가 등장하였습니다. 
                    OMTUtility.ShowSystemMessage(string.Format(GameData.Instance.Strings[101060008], GameData.Instance.Strings[_bossData.nameId]));
                }
                SpawnEliteMonster();
            }
            else
            {
                SpawnCommonMonster();

                // Announces ahead of the uncommon spawns by checking 15 further on: with condition
                // 5, a count of 35 gives 50 and the first message, and a count of 20 gives 35 and
                // the second.
                if ((app.model.SpawnedCount + 15) % (app.model.CurrentSpawnSettings.uncommonSpawnCondition * 10) == 0)
                {
                    OMTUtility.ShowSystemMessage(GameData.Instance.Strings[100060001]);
                }
                else if ((app.model.SpawnedCount + 15) % (app.model.CurrentSpawnSettings.uncommonSpawnCondition) == 0)
                {
                    OMTUtility.ShowSystemMessage(GameData.Instance.Strings[100060000]);
                }
            }

            // SpawnedCount is read again on each pass, so the next pass sees any change made by
            // the spawn calls; the coroutine ends after count spawns.
            yield return new WaitForSeconds(app.model.CurrentSpawnSettings.spawnTimePerMonster);
        }
    }

    private void UpdateBossData()
    {
        _bossData = app.model.MonsterModel.SpawnMonsterData(new MonsterInformation(MonsterInformation.MonsterType.Boss, bossChapter, app.model.IsEventStage), app.model.MonsterPresets);
    }

    private void SpawnCommonMonster()
    {
        app.controller.OnMonsterSpawn(new MonsterInformation(MonsterInformation.MonsterType.Common, chapter, app.model.IsEventStage));
    }

    private void SpawnEliteMonster()
    {
        app.controller.OnMonsterSpawn(new MonsterInformation(MonsterInformation.MonsterType.Elite, chapter, app.model.IsEventStage));
    }

    private void SpawnNamedMonster()
    {
        app.controller.OnMonsterSpawn(new MonsterInformation(MonsterInformation.MonsterType.Named, chapter, app.model.IsEventStage));
    }

    public void BossStep()
    {
        StopToSpawnMonster();
        // Normal spawning stops first so no regular monster appears during the warning; the boss
        // coroutine is not stored, so StopToSpawnMonster does not cancel it.
        StartCoroutine(BossSpawnCoroutine());
    }

    IEnumerator BossSpawnCoroutine()
    {
        // A new boss is rolled here, so the warning and the spawn five seconds later use the same
        // data.
        UpdateBossData();

        app.view.BossWarningSign.gameObject.SetActive(true);
        app.view.BossWarningSign.Initialize(_bossData);

        yield return new WaitForSeconds(5f);

        app.controller.OnBossSpawn(_bossData);
    }

    public void StopToSpawnMonster()
    {
        if (_spawnStepCoroutine != null)
        {
            StopCoroutine(_spawnStepCoroutine);
            // Clearing the handle makes a second call do nothing.
            _spawnStepCoroutine = null;
        }
    }

    public void OnWarpStageSpawn()
    {
        // Only chapters with warp settings spawn anything; the stage number fills the chapter slot
        // of the monster information.
        if (app.model.WarpStageSettings.ContainsKey(User.Instance.Chapter) == false)
            return;

        int stage = app.view.UIWarpButtonView.Stage;

        MonsterInformation monsterInformation = new MonsterInformation(MonsterInformation.MonsterType.Object, stage, false);

        // Stage 1 spawns all MaxObjects at once; other stages add one per call.
        if (stage == 1)
        {
            for (int i = 0; i < app.model.warpStageSpawnSettings.MaxObjects; i++)
            {
                app.controller.OnMonsterSpawn(monsterInformation);
            }
        }
        else
        {
            app.controller.OnMonsterSpawn(monsterInformation);
        }
    }

    public Vector3 WarpStageSpawnPositionSetting()
    {
        float spawnPositionZ;

        // Float Random.Range includes both ends.
        spawnPositionZ = UnityEngine.Random.Range(app.model.WarpStageSpawnFront.z, app.model.WarpStageSpawnBack.z);

        float spawnPositionX = ReviseWarpStageSpawnPositionX(spawnPositionZ);

        return new Vector3(spawnPositionX, 0, spawnPositionZ);
    }

    private float ReviseWarpStageSpawnPositionX(float positionZ)
    {
        // The cast applies to (40 - z) before the integer division: z 27.5 gives 12 / 5 = 2, so x
        // 6 becomes 4 and x -6 becomes -4. From z 45 upward the value turns negative and pushes x
        // outward. An x nearer zero than the shift crosses zero.
        int spawnPositionRevisionNumber = (int)(40 - positionZ) / 5;
        float spawnPositionX = UnityEngine.Random.Range(app.model.WarpStageSpawnFront.x, app.model.WarpStageSpawnBack.x);

        if (spawnPositionX > 0)
        {
            spawnPositionX -= spawnPositionRevisionNumber;
        }
        else
        {
            spawnPositionX += spawnPositionRevisionNumber;
        }

        return spawnPositionX;
    }
}
