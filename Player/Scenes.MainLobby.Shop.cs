using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The lobby's costume, inventory, mission, VIP, shop, gift box and ad parts: the buttons that
    /// open and close them send their notifications through ButtonViews, and the character stat
    /// panel lists its rows. The inspector-wired buttons inside the panels and their list elements
    /// are reached with `send PATH METHOD [ARG]`.
    /// </summary>
    static void MainLobbyShop(GameObject lobby)
    {
        Notifier(lobby, "AlbumButton", "lobby.album.button");
        Notifier(lobby, "InventoryButton", "lobby.inventory.button");
        Notifier(lobby, "MissionButton", "lobby.missionbutton");
        Notifier(lobby, "UIMissionPanel/ExitButton", "lobby.mission.exitbutton");
        Notifier(lobby, "LobbyVipButton", "lobby.vip.button");
        Notifier(lobby, "UIVipPanel/Window/ExitButton", "lobby.vip.exitbutton");
        Notifier(lobby, "UIVipPanel/Window/PointBuyButton", "lobby.vip.point.buy");
        Notifier(lobby, "ShopButton", "lobby.shop.button");
        Notifier(lobby, "GiftboxButton", "lobby.giftpanel.button");
        Notifier(lobby, "AdsButton", "lobby.ads.button");
        Object("UIStatPanel", lobby, typeof(UIMainLobbyStatPanelView));
    }

    /// <summary>
    /// A button at the path below parent that sends notification@click.
    /// </summary>
    static void Notifier(GameObject parent, string path, string notification)
    {
        var button = parent.transform.Find(path).gameObject;
        button.AddComponent<Button>();
        button.AddComponent<thelab.mvc.ButtonView>().notification = notification;
    }
}
