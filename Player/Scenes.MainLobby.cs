using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public static partial class Scenes
{
    /// <summary>
    /// The lobby: its application, the alert badges that subscribe to MainLobbyView.OnAlertUpdate,
    /// the panels saved hidden (they wake when first opened), their tab toggles (the controller
    /// reads the ToggleView's name and state), and the inspector-set parts the code reads. The rest
    /// of each panel comes from the placeholders.
    /// </summary>
    static void MainLobby()
    {
        Common();
        var app = Object("MainLobbyApplication", null, typeof(MainLobbyApplication));
        Object("Model", app, typeof(MainLobbyModel));
        var view = Object("View", app, typeof(MainLobbyView));
        Object("Controller", app, typeof(MainLobbyController));
        var canvas = Object("UI Canvas", view, typeof(Canvas));
        var hud = Object("UIUserInfoHud", canvas, typeof(UIUserInfoHudView));
        // The lobby shows no health: the HUD's gauge is saved hidden and never set here.
        Object("UIHpBar", hud).SetActive(false);

        var lobby = Object("MainLobby", canvas);
        Object("AlertIcon", Object("MissionButton", lobby), typeof(UIMainLobbyMissionAlertView));
        Object("AlertIcon", Object("InventoryButton", lobby), typeof(UIMainLobbyInventoryAlertView));
        Object("AlertIcon", Object("PetButton", lobby), typeof(UIMainLobbyAgitPetAlertView));
        Object("AlertIcon", Object("AlbumButton", lobby), typeof(UIMainLobbyAgitCostumeAlertView));
        Object("AlertIcon", Object("MenuButton", lobby), typeof(UIMainLobbyPostAlertView));

        var selector = Object("CharacterSelectPanel", lobby).AddComponent<UIMainLobbyCharacterSelector>();
        var snap = Object("ScrollSnap", selector.gameObject, typeof(RectTransform), typeof(HorizontalScrollSnap));
        var slots = Object("Content", snap, typeof(RectTransform), typeof(HorizontalLayoutGroup));
        // One slot per body; a slot's body id is its sibling index.
        foreach (string body in Enum.GetNames(typeof(User.ClassType)))
        {
            Object(body, slots, typeof(RectTransform));
        }
        snap.GetComponent<ScrollRect>().content = (RectTransform)slots.transform;
        Set(selector, "_scrollSnap", snap.GetComponent<HorizontalScrollSnap>());
        Set(selector, "_contentPanelLayout", slots.GetComponent<HorizontalLayoutGroup>());

        // The chapter map: a route line per chapter and a boss point per chapter end, read into the
        // view's arrays by its editor Reset, as the saved scene holds them.
        var map = Object("UIMapPanel", lobby);
        for (int i = 0; i <= GameData.MaxChapter; i++)
        {
            if (i < GameData.MaxChapter)
            {
                Object("Line" + i, map.transform.Find("Background/LineImages").gameObject, typeof(CanvasGroup));
            }
            Object("StartPoint", Object("Boss" + i, map.transform.Find("Background/BossElements").gameObject, typeof(RectTransform)), typeof(RectTransform));
        }
        map.AddComponent<UIMapPanelView>().SendMessage("Reset");

        var pet = Panel("PetLobby", canvas, "BuyPopup", "EquipPopup", "LevelUpPopup");
        Tabs(pet, "ContentPanel/ToggleGroupTypeTab", "lobby.pet.toggle", "ToggleTypeA", "ToggleTypeB", "ToggleTypeC", "ToggleTypeD");
        Tabs(pet, "Info/SubTitleText/ToggleGroupTab", "lobby.pet.info.toggle", "Toggle0", "Toggle1");
        var album = Panel("Album", canvas, "LevelUpPopup");
        Tabs(album, "ContentPanel/ToggleGroupTypeTab", "lobby.costume.toggle", "ToggleCommon", "TogglePremium", "ToggleRare", "ToggleLegend");
        var inventory = Panel("Inventory", canvas);
        Tabs(inventory, "ContentPanel/ToggleGroupTypeTab", "lobby.inventory.toggle", "ToggleNormal", "ToggleCostume", "TogglePet", "ToggleEvent");
        var mission = Panel("UIMissionPanel", lobby);
        Tabs(mission, "ToggleGroupGrowthTab", "lobby.mission.toggle", "ToggleDaily", "ToggleWeekly", "ToggleMonthly", "ToggleTutorial");
        Panel("UIVipPanel", lobby);
        Panel("UIMenuPanel", lobby);
        MainLobbyMenu(view);
        Panel("UIAdsPanel", canvas);

        // Each coin count is the text inside the panel's i-th child, one per gift box.
        var coins = Panel("UIGiftboxPanel", canvas).transform.Find("Window/CurrentCoinPanel").gameObject;
        for (int i = 0; i < 4; i++)
        {
            Object("Coin" + i, coins, typeof(TextMeshProUGUI));
        }

        // One page toggle per shop category, each wired to the page change.
        var shop = Panel("UIShopPanel", canvas).AddComponent<UIMainLobbyShopView>();
        foreach (var page in Tabs(shop.gameObject, "Window/ToggleGroupTypeTab", null, "Page0", "Page1", "Page2", "Page3", "Page4"))
        {
            page.onValueChanged.AddListener(isOn => shop.OnChangedPageToggle());
        }
        MainLobbyBase(view, lobby);
        MainLobbyShop(lobby);
    }

    /// <summary>
    /// A panel saved hidden, with its popups (paths below it) saved hidden too: their views wake
    /// when first shown.
    /// </summary>
    static GameObject Panel(string name, GameObject parent, params string[] popups)
    {
        var panel = Object(name, parent);
        foreach (string popup in popups)
        {
            panel.transform.Find(popup).gameObject.SetActive(false);
        }
        panel.SetActive(false);
        return panel;
    }

    /// <summary>
    /// Tab toggles in a ToggleGroup at the path below the panel; with a notification, each sends
    /// notification@change through a ToggleView.
    /// </summary>
    static Toggle[] Tabs(GameObject panel, string path, string notification, params string[] names)
    {
        var group = panel.transform.Find(path).gameObject.AddComponent<ToggleGroup>();
        return Array.ConvertAll(names, name =>
        {
            var toggle = Object(name, group.gameObject).AddComponent<Toggle>();
            toggle.group = group;
            if (notification != null)
            {
                toggle.gameObject.AddComponent<thelab.mvc.ToggleView>().notification = notification;
            }
            return toggle;
        });
    }
}
