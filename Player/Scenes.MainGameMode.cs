/*
 * Builds the MainGameMode scene's object tree in code: an application object with Model, View and
 * Controller children, the view's world objects, a front canvas for the story cutscene, and a UI
 * canvas holding the HUD, growth panels, tabs and buttons. The UI, NotifyButton, EventPanel,
 * Label, Gauge and Tween helpers add the components and inspector values that the game code reads.
 * Values on private inspector fields are passed by field name through Set. The canvas and the
 * controller are then handed to MainGameModeEvents, which reaches into objects built here by their
 * paths and components.
 */
using System;
using DG.Tweening;
using DG.Tweening.Core;
using thelab.mvc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// MainGameMode: the application (MainGameModel with ComboModel below it, MainGameView first of
    /// the views, MainGameController), the objects the code finds by type or by GameObject.Find,
    /// the inspector values, the tweens looked up by id and the button wiring.
    /// </summary>
    static void MainGameMode()
    {
        Common();
        var app = Object("MainGameApplication", null, typeof(MainGameApplication));
        var model = Object("Model", app).AddComponent<MainGameModel>();
        // Five steps of two monsters make a group of ten (step 5 is the closing step); an elite
        // every 100 spawns gives the ten chapter-1 levels over its 1000 kills.
        Set(model, "spawnSettings", new MainGameSpawnSetting
        {
            spawnPositionLeftFront = new Vector3(-4, 0, 20),
            spawnPositionRightBack = new Vector3(4, 0, 30),
            spawnTimePerMonster = 0.3f,
            spawnTimePerStep = 3,
            spawnTimePerGroup = 5,
            spawnCountPerStep = 2,
            spawnCountPerGroup = 10,
            uncommonSpawnCondition = 100,
        });
        // The warp stage's spawn box goes 10 units deeper than the normal one (z 20 to 40 instead
        // of 20 to 30) and holds at most five objects.
        model.warpStageSpawnSettings = new MainGameWarpStageSpawnSetting
        {
            spawnPositionLeftFront = new Vector3(-4, 0, 20),
            spawnPositionRightBack = new Vector3(4, 0, 40),
            MaxObjects = 5,
        };
        Object("Combo", model.gameObject, typeof(ComboModel));
        var view = Object("View", app).AddComponent<MainGameView>();
        var controller = Object("Controller", app).AddComponent<MainGameController>();
        var root = view.gameObject;

        Object("UI Camera", root, typeof(Camera), typeof(Animator));
        var player = Object("Player", root, typeof(SpriteRenderer), typeof(SpriteFlash), typeof(Animator), typeof(MainGamePlayerView));
        // The player stands on the z of the model's AdjustedUserZ, so the view and the model work
        // from the same player depth.
        player.transform.localPosition = new Vector3(0, 0, MainGameModel.AdjustedUserZ);
        Object("MonsterSpawner", root, typeof(MainGameSpawnerView));
        Object("BulletEffect", root, typeof(TouchBulletEffect));
        var environment = Object("EnvironmentEffect", root, typeof(EnvironmentEffectSelector));
        // One child per GameEnvironmentState name, named after the state; the pause window's
        // toggles in MainGameModeEvents are found by these same names.
        foreach (string state in Enum.GetNames(typeof(EnvironmentEffectSelector.GameEnvironmentState)))
        {
            Object(state, environment);
        }
        // The cutscene sits on its own Front Canvas, and a click anywhere on it calls OnClickNext.
        var cutscene = UI("ScenarioCutscene", UI("Front Canvas", root, typeof(Canvas))).AddComponent<GrowthCutsceneView>();
        Button(cutscene.gameObject, cutscene.OnClickNext);

        var canvas = UI("UI Canvas", root, typeof(Canvas));
        var notify = UI("UIMissionNotify", canvas, typeof(UIMainGameMissionNotifyView));
        var window = UI("Window", notify);
        // Both mission tweens move the Window 300 units down over one second; with two Yoyo loops
        // the second loop brings it back to where it started.
        Tween(window, "mission.notify.maingame", DOTweenAnimationType.LocalMove, new Vector3(0, -300, 0), 1, 2);
        Tween(window, "mission.notify.move", DOTweenAnimationType.LocalMove, new Vector3(0, -300, 0), 1, 2);
        var fireworks = UI("FireWorks", notify);
        for (int i = 0; i < 3; i++)
        {
            UI("FireWork" + i, fireworks);
        }

        var rightTop = UI("UIRightTopGroup", canvas);
        // Each label's key text comes from the game string of its id; the ids are used as they
        // stand.
        Label(UI("UIRescueTimer", rightTop), 106060011ul);
        Label(UI("UIMoney", rightTop), 100010056ul);
        Label(UI("UIPetCoin", rightTop), 106080015ul);
        Label(UI("UIMonsterKillCount", canvas), 106060055ul);
        var weapon = UI("CurrentWeaponElement", rightTop).AddComponent<UIMainGamePanelElement>();
        Set(weapon, "_elementType", UIMainGamePanelElement.ElementType.Weapon);
        // The weapon element's RequireSlot always passes slot 0.
        Button(UI("RequireSlot", weapon.gameObject), () => weapon.OnRequireSlotClick(0));
        var warp = UI("UIWarpButton", rightTop).AddComponent<UIMainGameWarpButtonView>();
        Button(warp.gameObject, warp.EnterWarpStage);
        var eventButton = UI("UIEventButton", rightTop).AddComponent<UIMainGameEventButtonView>();
        Button(eventButton.gameObject, eventButton.EnterEventStage);

        var touch = UI("TouchAttack", canvas);
        NotifyButton(touch, "main.touchattack");
        // LayerMask 1 has only bit 0 set, so the caster only sees objects on Unity's Default
        // layer.
        Set(touch.AddComponent<TouchAttackCaster>(), "_layerMask", (LayerMask)1);
        UI("TouchSign", touch).SetActive(false);
        // The warp stage's touch area starts inactive; GameHost.Find only returns active objects,
        // so a click command on it fails until it is shown.
        var warpTouch = UI("TouchAttackToEphemeralMonster", canvas);
        NotifyButton(warpTouch, "warp.touchattack");
        warpTouch.SetActive(false);
        var grenade = UI("UIGranadeButton", canvas, typeof(UIGrenadeButtonView));
        NotifyButton(grenade, "main.grenade");
        Button(UI("UIFeverButton", canvas), controller.StartFever);
        UI("Gauge", UI("UIFeverGauge", canvas), typeof(Image));
        UI("TouchFeverEffect", canvas, typeof(Animator), typeof(AudioSource));
        UI("ScreenEffect", canvas, typeof(Image)).SetActive(false);

        var enemyHealth = UI("UIUncommonEnemyHealth", canvas);
        UI("Name", enemyHealth, typeof(TextMeshProUGUI));
        Gauge(UI("Gauge", enemyHealth));

        // The rescue and gold monster panels differ only in their event type; RescueEvenet is the
        // enum's own spelling.
        EventPanel(canvas, "RescueEventPanel", MainGameGoldEventPanelView.EventType.RescueEvenet);
        EventPanel(canvas, "GoldMonsterPanel", MainGameGoldEventPanelView.EventType.GoldMonster);

        var hud = UI("UIUserInfoHud", canvas, typeof(UIUserInfoHudView));
        Gauge(UI("UIHpBar", hud));
        // The @True tween brings the panel to its place and the @False one moves it 400 units
        // left; SizeButton flips between them through the controller.
        Tween(hud, "characterPanelExpand@True", DOTweenAnimationType.LocalMove, Vector3.zero);
        Tween(hud, "characterPanelExpand@False", DOTweenAnimationType.LocalMove, new Vector3(-400, 0, 0));
        Button(UI("SizeButton", hud), controller.ToggleCharacterPanelExpanded);

        var growth = UI("UIGrowthPanel", canvas, typeof(UIMainGameGrowthPanelView));
        Tween(growth, "growthPanelExpand@True", DOTweenAnimationType.LocalMove, Vector3.zero);
        Tween(growth, "growthPanelExpand@False", DOTweenAnimationType.LocalMove, new Vector3(0, -600, 0));
        Button(UI("SizeButton", growth), controller.ToggleGrowthPanelExpanded);
        var tabs = UI("ToggleGroupGrowthTab", canvas).AddComponent<ToggleGroup>();
        foreach (string tab in new[] { "ToggleQuest", "ToggleStat", "ToggleWeapon" })
        {
            var toggle = UI(tab, tabs.gameObject).AddComponent<Toggle>();
            // Only ToggleQuest starts on; the shared ToggleGroup keeps one tab on at a time, and
            // each ToggleView sends main.growth.toggle.
            toggle.isOn = tab == "ToggleQuest";
            toggle.group = tabs;
            toggle.gameObject.AddComponent<ToggleView>().notification = "main.growth.toggle";
        }

        var crosshair = UI("UICrossHair", canvas, typeof(Image), typeof(CanvasGroup), typeof(UICrossHair));
        Tween(crosshair, "crosshair.fadeout", DOTweenAnimationType.Fade, Vector3.zero, 0.5f);
        // Fade tweens read endValueFloat, so the fade-in is set to end at 1 while the fade-out
        // keeps its default end value.
        Tween(crosshair, "crosshair.fadein", DOTweenAnimationType.Fade, Vector3.zero, 0.5f).endValueFloat = 1;
        // The shot pulse scales to 1.3 in 0.05 seconds and, with two Yoyo loops, returns to its
        // normal size.
        Tween(crosshair, "crosshair.shot", DOTweenAnimationType.Scale, Vector3.one * 1.3f, 0.05f, 2);
        var auto = UI("UIAutoButton", canvas).AddComponent<UIAutoButtonView>();
        Button(auto.gameObject, auto.ToggleAutoMode);
        var forceMetal = UI("UIForceMetalPanel", canvas).AddComponent<UIForceMetalPanelView>();
        Button(forceMetal.gameObject, forceMetal.ToggleUseForceMetal);
        // Comes last because it looks up objects built above, such as UIRightTopGroup/UIPetCoin,
        // RescueEventPanel/EventMonster and the warp and event button views.
        MainGameModeEvents(canvas, controller);
    }

    /// <summary>A UI object: its transform is a RectTransform.</summary>
    static GameObject UI(string name, GameObject parent, params Type[] components)
    {
        // The RectTransform is added with the object, before the listed components, which are then
        // added in the order given.
        var gameObject = Object(name, parent, typeof(RectTransform));
        foreach (Type type in components)
        {
            gameObject.AddComponent(type);
        }
        return gameObject;
    }

    /// <summary>A thelab.mvc ButtonView sending notification + "@click" when its Button is clicked.</summary>
    static void NotifyButton(GameObject gameObject, string notification)
    {
        // GameHost's click command invokes this Button's onClick, through which the ButtonView
        // sends its notification.
        gameObject.AddComponent<Button>();
        gameObject.AddComponent<ButtonView>().notification = notification;
    }

    /// <summary>
    /// A bonus creature panel (rescue or gold monster): its creature of the same kind, kept under
    /// the panel between events, and a left and a right slot to appear in.
    /// </summary>
    static void EventPanel(GameObject canvas, string name, MainGameGoldEventPanelView.EventType type)
    {
        var panel = UI(name, canvas).AddComponent<MainGameGoldEventPanelView>();
        Set(panel, "_eventType", type);
        // Each panel gets a reward factor of 30.
        Set(panel, "_rewardFactor", 30f);
        var slots = new RectTransform[2];
        for (int i = 0; i < slots.Length; i++)
        {
            slots[i] = (RectTransform)UI(i == 0 ? "Left" : "Right", panel.gameObject).transform;
            // Anchor min and max are the same point: slot 0 at x 0.25 and slot 1 at x 0.75, both
            // at half height.
            slots[i].anchorMin = slots[i].anchorMax = new Vector2(0.25f + 0.5f * i, 0.5f);
        }
        Set(panel, "_positions", slots);
        var creature = UI("EventMonster", panel.gameObject).AddComponent<MainGameGoldEventView>();
        // The creature's event type is cast from the panel's enum, so the two enums' values have
        // to line up.
        Set(creature, "_eventType", (MainGameGoldEventView.EventType)type);
        Set(panel, "_eventMonster", creature);
        Set(panel, "_eventMonsterParent", panel.transform);
    }

    /// <summary>A label and value pair whose label is the game string of the id.</summary>
    static void Label(GameObject gameObject, ulong keyStringId)
    {
        gameObject.AddComponent<UITextMeshKeyValuePairView>().defaultKeyStringId = keyStringId;
    }

    /// <summary>A gauge drawn with copies of the main game's gauge element prefab.</summary>
    static void Gauge(GameObject gameObject)
    {
        // The gauge builds its elements from the prefab at this resource path.
        Set(gameObject.AddComponent<UIElementGauge>(), "_elementPath", "UI/MainGame/UIGaugeElement");
    }

    /// <summary>A DOTweenAnimation kept for restarts by id: not played on load, not killed at the end.</summary>
    static DOTweenAnimation Tween(GameObject gameObject, string id, DOTweenAnimationType type, Vector3 end, float duration = 0.3f, int loops = 1)
    {
        var animation = gameObject.AddComponent<DOTweenAnimation>();
        animation.id = id;
        animation.animationType = type;
        animation.endValueV3 = end;
        animation.duration = duration;
        animation.loops = loops;
        // Yoyo makes every second loop play backwards, so a tween with two loops ends where it
        // began and one with a single loop ends at its end value.
        animation.loopType = LoopType.Yoyo;
        animation.autoPlay = false;
        animation.autoKill = false;
        return animation;
    }
}
