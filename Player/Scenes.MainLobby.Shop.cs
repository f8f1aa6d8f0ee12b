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
        NotifyButton(lobby.transform.Find("AlbumButton").gameObject, "lobby.album.button");
        NotifyButton(lobby.transform.Find("InventoryButton").gameObject, "lobby.inventory.button");
        NotifyButton(lobby.transform.Find("MissionButton").gameObject, "lobby.missionbutton");
        NotifyButton(lobby.transform.Find("UIMissionPanel/ExitButton").gameObject, "lobby.mission.exitbutton");
        NotifyButton(lobby.transform.Find("LobbyVipButton").gameObject, "lobby.vip.button");
        NotifyButton(lobby.transform.Find("UIVipPanel/Window/ExitButton").gameObject, "lobby.vip.exitbutton");
        NotifyButton(lobby.transform.Find("UIVipPanel/Window/PointBuyButton").gameObject, "lobby.vip.point.buy");
        NotifyButton(lobby.transform.Find("ShopButton").gameObject, "lobby.shop.button");
        NotifyButton(lobby.transform.Find("GiftboxButton").gameObject, "lobby.giftpanel.button");
        NotifyButton(lobby.transform.Find("AdsButton").gameObject, "lobby.ads.button");
        Object("UIStatPanel", lobby, typeof(UIMainLobbyStatPanelView));
    }
}
