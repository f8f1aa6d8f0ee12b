using thelab.mvc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The lobby's menu: the attendance list shown in the menu window, the environment effect the
    /// settings choose, and the content the menu's sub-window prefabs read (their views, the
    /// mailbox tabs, the settings' sliders and toggles, the ranking's four column titles, the
    /// guide's links).
    /// </summary>
    static void MainLobbyMenu(GameObject view)
    {
        var menu = view.transform.Find("UI Canvas/MainLobby/UIMenuPanel").gameObject;
        Object("Attendance", menu.transform.Find("Window").gameObject, typeof(UIMainLobbyAttendanceView));

        // One effect group per environment state, in enum order.
        var environment = Object("EnvironmentEffect", view);
        foreach (string state in System.Enum.GetNames(typeof(EnvironmentEffectSelector.GameEnvironmentState)))
        {
            Object(state, environment);
        }
        environment.AddComponent<EnvironmentEffectSelector>();

        // The guide's community links, one linked text each, under the pointer at the origin, in
        // the window's own canvas.
        EngineHost.RegisterPrefab("GuideWindow", prefab =>
        {
            prefab.GetComponent<Canvas>();
            foreach (string link in new[] { "facebook", "youtube", "navercafe" })
            {
                var text = prefab.transform.Find("Window/UIContent/Links/" + link).GetComponent<TextMeshProUGUI>();
                text.text = "<link=\"" + link + "\">" + link + "</link>";
                text.rectTransform.sizeDelta = new Vector2(300, 60);
                text.GetComponent<CRTextMeshProLinkHandler>();
            }
        });
        // The mailbox: its list, and a tab per post category with the category's badge.
        EngineHost.RegisterPrefab("PostWindow", prefab =>
        {
            prefab.GetComponent<UIUserInfoPostView>();
            foreach (UserPost.Category category in System.Enum.GetValues(typeof(UserPost.Category)))
            {
                var tab = prefab.transform.Find("Window/ToggleGroupTab/Toggle" + category);
                tab.GetComponent<Toggle>();
                tab.GetComponent<ToggleView>().notification = "post.toggle";
                tab.Find("AlertIcon").GetComponent<UIMainLobbyPostToggleAlertView>().Category = category;
            }
        });
        EngineHost.RegisterPrefab("CreatorsWindow", prefab => prefab.GetComponent<UIMainLobbyCreatorsView>());
        EngineHost.RegisterPrefab("RankWindow", prefab =>
        {
            prefab.GetComponent<UIMainLobbyRankWindowView>();
            for (int i = 0; i < 4; i++)
            {
                prefab.transform.Find("Window/UIContent/ItemTitle/Title" + i).GetComponent<TextMeshProUGUI>();
            }
        });
        EngineHost.RegisterPrefab("SettingWindow", prefab =>
        {
            prefab.GetComponent<UIMainLobbyMenuSettingsView>();
            // The sliders run from 0 to 100.
            foreach (string volume in new[] { "Bgm", "Sfx" })
            {
                var slider = prefab.transform.Find("Window/UIContent/" + volume + "Volume/VolumeSlider");
                slider.GetComponent<Slider>().maxValue = 100;
                slider.GetComponent<SliderView>().notification = "settings." + volume.ToLowerInvariant() + "volume";
            }
            foreach (var state in System.Enum.GetNames(typeof(EnvironmentEffectSelector.GameEnvironmentState)))
            {
                prefab.transform.Find("Window/UIContent/EnvironmentEffect/ToggleGroupTab/Toggle" + state).GetComponent<Toggle>();
            }
            // Each setting's On and Off toggles, told apart by name.
            foreach (var setting in new[] { "AutoSleep:preventsleep", "Vibration:vibration", "Push:push" })
            {
                foreach (string toggle in new[] { "ToggleOn", "ToggleOff" })
                {
                    var transform = prefab.transform.Find("Window/UIContent/" + setting.Split(':')[0] + "/ToggleGroupTab/" + toggle);
                    transform.GetComponent<Toggle>();
                    transform.GetComponent<ToggleView>().notification = "settings." + setting.Split(':')[1];
                }
            }
        });
    }
}
