using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    static void MainGameMode()
    {
        Common();
        var app = Object("MainGameApplication", null, typeof(MainGameApplication));
        var model = Object("Model", app).AddComponent<MainGameModel>();
        Set(model, "spawnSettings", new MainGameSpawnSetting
        {
            spawnPositionLeftFront = new Vector3(-3, 0, 10),
            spawnPositionRightBack = new Vector3(3, 0, 14),
            spawnTimePerMonster = 0.5f,
            spawnTimePerStep = 2,
            spawnTimePerGroup = 4,
            spawnCountPerStep = 5,
            spawnCountPerGroup = 20,
            uncommonSpawnCondition = 10,
        });
        model.warpStageSpawnSettings = new MainGameWarpStageSpawnSetting
        {
            spawnPositionLeftFront = new Vector3(-3, 0, 10),
            spawnPositionRightBack = new Vector3(3, 0, 14),
            MaxObjects = 10,
        };
        Object("Combo", app, typeof(ComboModel));
        var view = Object("View", app, typeof(MainGameView));
        Object("Controller", app, typeof(MainGameController));

        var uiCamera = Object("UI Camera", view, typeof(Camera), typeof(Animator));
        var canvas = Object("UI Canvas", view, typeof(Canvas));
        Object("TouchFeverEffect", canvas, typeof(Animator), typeof(AudioSource));
        Object("UIUserInfoHud", canvas, typeof(UIUserInfoHudView));
        Object("UIGrowthPanel", canvas, typeof(UIMainGameGrowthPanelView));
        Object("ToggleGroupGrowthTab", canvas, typeof(ToggleGroup));
        Object("UICrossHair", canvas, typeof(UICrossHair));
        Object("UIAutoButton", canvas, typeof(UIAutoButtonView));
        Object("MonsterSpawner", view, typeof(MainGameSpawnerView));
        Object("BulletEffect", view, typeof(TouchBulletEffect));
    }
}
