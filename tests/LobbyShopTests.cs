using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Amazon.DynamoDBv2.Model;
using AwsBackend;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// The lobby's costumes, character select, inventory, gift boxes, shop, ads, VIP, missions and
/// stats (M13-M29), with the deliveries, ad counters and mission progress beneath (B6-B13).
/// </summary>
public class LobbyShopTests : GameTest
{
    const string Canvas = "MainLobbyApplication/View/UI Canvas/";
    const string Lobby = Canvas + "MainLobby/";
    const string Album = Canvas + "Album";
    const string Inventory = Canvas + "Inventory";
    const string Gift = Canvas + "UIGiftboxPanel";
    const string Shop = Canvas + "UIShopPanel";
    const string Ads = Canvas + "UIAdsPanel";
    const string Vip = Lobby + "UIVipPanel";
    const string Missions = Lobby + "UIMissionPanel";
    const string Selector = Lobby + "CharacterSelectPanel";
    const string ShopElement = Shop + "/Window/ShopContentPanel/Scroll View/Viewport/Content/UIShopItemElement(Clone)#";
    const string MissionElement = Missions + "/ContentPanel/Scroll View/Viewport/Contents/UIMainLobbyMissionElement(Clone)#";
    const string StatElement = Lobby + "UIStatPanel/ContentPanel/Scroll View/Viewport/Contents/UIMainGameStatElement(Clone)#";
    const ulong WoodCoin = 1400000001, ForceMetal = 1400000005, SummerOutfit = 801000024;

    static string AlbumElement(string tab) => Album + "/ContentPanel/UIContent/Scroll View/Viewport/" + tab + "ContentPanel/UIMainLobbyCostumeElement(Clone)#";

    static string InventoryElement(string tab) => Inventory + "/ContentPanel/UIContent/Scroll View/Viewport/" + tab + "ContentPanel/UIInventoryItemElement(Clone)#";

    static string Str(ulong id) => OMTUtility.GetGameString(id);

    static string Label(string path) => Find(path)?.GetComponent<TMP_Text>().text;

    static string AlertMessage => Label(Alert + "/Window/MessageText");

    static User Player => User.Instance;

    static string ServerInfo(string attribute) => typeof(UserInfo).GetProperty(attribute).GetValue(UserTables.LoadUserInfo<UserInfo>(AwsManager.Instance.UserID)).ToString();

    void Ok() => Run("click " + Alert + "/Window/Buttons/Button0", "wait 0.1");

    /// <summary>
    /// A new player's first start as a guest, into the lobby (its tutorial running).
    /// </summary>
    protected void NewPlayerInLobby()
    {
        FirstStartAsGuest();
        EnterLobby();
    }

    /// <summary>
    /// A player coming back: a first start as a guest who has done the lobby and main game
    /// tutorials, the server records the test sets (user info, then rows), then a new start of the
    /// game on the same data that goes on with the named method, which enters the lobby with
    /// ComeBack.
    /// </summary>
    protected void Returning(string continuation, Action<UserInfo> info = null, params Dictionary<string, AttributeValue>[] rows)
    {
        FirstStartAsGuest();
        var record = UserTables.LoadUserInfo<UserInfo>(AwsManager.Instance.UserID);
        info?.Invoke(record);
        UserTables.SaveUserInfo(record);
        foreach (var row in rows.Concat(new[] { Row("Id", 0, "IsClear", true), Row("Id", 1, "IsClear", true) }))
        {
            string table = row.ContainsKey("IsClear") ? UserTables.TutorialTable : row.ContainsKey("ItemId") ? UserTables.ItemTable
                : row.ContainsKey("CostumeLevel") ? UserTables.CostumeTable : row.ContainsKey("StatLevel") ? UserTables.StatTable
                : row.ContainsKey("PurchasedCount") ? UserTables.ShopPackageTable : UserTables.MissionTable;
            row["AccountId"] = new AttributeValue { S = AwsManager.Instance.UserID };
            UserTables.Put(table, row);
        }
        Restart(continuation);
    }

    protected void ComeBack()
    {
        StartIntro();
        RunUntil(() => Shows(Text(1900030008)));
        EnterLobby();
        Run("wait 0.5");
    }

    /// <summary>
    /// A server row from attribute/value pairs (text, number or flag); its table follows from its
    /// attributes.
    /// </summary>
    protected static Dictionary<string, AttributeValue> Row(params object[] pairs)
    {
        var row = new Dictionary<string, AttributeValue>();
        for (int i = 0; i < pairs.Length; i += 2)
        {
            row[(string)pairs[i]] = pairs[i + 1] is string s ? new AttributeValue { S = s } : pairs[i + 1] is bool b ? new AttributeValue { BOOL = b }
                : new AttributeValue { N = Convert.ToString(pairs[i + 1], CultureInfo.InvariantCulture) };
        }
        return row;
    }

    protected static Dictionary<string, AttributeValue> ItemRow(ulong id, int quantity) => Row("UUID", Guid.NewGuid().ToString(), "ItemId", id.ToString("D10"), "Quantity", quantity);

    // M13, M14, M15: costumes

    [Fact]
    public void TheAlbumShowsEachRarityWithItsOwnedCountAndTheSelectedCostume()
    {
        if (Isolated())
            return;
        Returning(nameof(BrowseTheAlbum));
    }

    void BrowseTheAlbum()
    {
        ComeBack();
        Run("click " + Lobby + "AlbumButton");
        Assert.Equal(OMTUtility.GetGameStringFormat(100010025, 4, 4), Label(Album + "/ContentPanel/UIContent/CountText"));
        Assert.Equal(GameData.Instance.GetCostume(GameData.DefaultKevineCostumeId).Name, Label(Album + "/Info/TitleText"));

        Run("click \"" + Album + "/ContentPanel/ToggleGroupTypeTab/TogglePremium\"", "send \"" + AlbumElement("Premium") + "0\" NotifyElementClicked");
        Assert.Equal(OMTUtility.GetGameStringFormat(100010025, 0, 1), Label(Album + "/ContentPanel/UIContent/CountText"));
        Assert.Equal(GameData.Instance.GetCostume(SummerOutfit).Name, Label(Album + "/Info/TitleText"));
        Assert.Null(Find(Album + "/Info/EventButton"));
        Assert.Empty(EngineHost.Exceptions);
    }
}
