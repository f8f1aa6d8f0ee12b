/*
 * Drives the game's lobby through scripted UI commands and checks the results against the player
 * object, the server tables and the text on screen. Each fact returns early when Isolated() is
 * true and otherwise calls Returning, which seeds a guest account's server rows and restarts the
 * game into a named continuation method. That continuation enters the lobby with ComeBack, sends
 * "click", "send", "wait" and "key" commands through Run, and asserts. Path constants build
 * hierarchy paths in which a trailing '#' takes a list index, and Label reads the text found under
 * such a path. Server replies can be overridden per function with LambdaService.SetReply, and
 * StoreStandIn can make the next purchase succeed.
 */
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
    /// <summary>
    /// Panels opened from the canvas root hang under Canvas, while panels that live inside the main
    /// lobby hang under Lobby; a wrong root makes Find miss them.
    /// </summary>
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
    /// <summary>
    /// The trailing '#' expects an index to be appended. For example, ShopElement + "0" +
    /// "/NameText" names the NameText child of the first shop item clone, and Label splits the path
    /// at that '#'.
    /// </summary>
    const string ShopElement = Shop + "/Window/ShopContentPanel/Scroll View/Viewport/Content/UIShopItemElement(Clone)#";
    const string MissionElement = Missions + "/ContentPanel/Scroll View/Viewport/Contents/UIMainLobbyMissionElement(Clone)#";
    const string StatElement = Lobby + "UIStatPanel/ContentPanel/Scroll View/Viewport/Contents/UIMainGameStatElement(Clone)#";
    /// <summary>
    /// Server rows store these ids as zero-padded ten-digit strings through ToString("D10"), so
    /// SummerOutfit is written as "0801000024".
    /// </summary>
    const ulong WoodCoin = 1400000001, ForceMetal = 1400000005, SummerOutfit = 801000024;

    /// <summary>
    /// The tab name prefixes "ContentPanel". For example, AlbumElement("Premium") ends in
    /// "PremiumContentPanel/UIMainLobbyCostumeElement(Clone)#", and an index must still be
    /// appended.
    /// </summary>
    static string AlbumElement(string tab) => Album + "/ContentPanel/UIContent/Scroll View/Viewport/" + tab + "ContentPanel/UIMainLobbyCostumeElement(Clone)#";

    static string InventoryElement(string tab) => Inventory + "/ContentPanel/UIContent/Scroll View/Viewport/" + tab + "ContentPanel/UIInventoryItemElement(Clone)#";

    static string Str(ulong id) => OMTUtility.GetGameString(id);

    /// <summary>
    /// The text at a path, where LIST#N/REST names REST below the Nth element of a list.
    /// </summary>
    static string Label(string path)
    {
        // hash is the last '#' and slash is the first '/' at or after it. For
        // ".../UIShopItemElement(Clone)#0/NameText", the part up to "#0" goes to GameHost.Find and
        // "NameText" is then looked up below it. With no '#' the whole path goes to Find, and with
        // a '#' but no later '/' the whole path goes to GameHost.Find.
        int hash = path.LastIndexOf('#'), slash = path.IndexOf('/', Math.Max(hash, 0));
        GameObject found = hash < 0 ? Find(path) : slash < 0 ? GameHost.Find(path) : GameHost.Find(path.Substring(0, slash)).transform.Find(path.Substring(slash + 1))?.gameObject;
        // Gives null when the child below a list element is not found. A found object without a
        // TMP_Text component is not handled here.
        return found?.GetComponent<TMP_Text>().text;
    }

    static string AlertMessage => Label(Alert + "/Window/MessageText");

    static User Player => User.Instance;

    /// <summary>
    /// Reloads the user info record from the server on every call, so it reflects what was saved
    /// rather than the client's copy. The attribute must name a public property of UserInfo,
    /// because GetProperty returns null for an unknown name and GetValue is then called on null.
    /// </summary>
    static string ServerInfo(string attribute) => typeof(UserInfo).GetProperty(attribute).GetValue(UserTables.LoadUserInfo<UserInfo>(AwsManager.Instance.UserID)).ToString();

    /// <summary>
    /// Dismisses the alert with its first button. The short wait lets the click take effect before
    /// the next command.
    /// </summary>
    void Ok() => Run("click " + Alert + "/Window/Buttons/Button0", "wait 0.1");

    /// <summary>
    /// A player coming back: a first start as a guest who has done the lobby and main game
    /// tutorials, the server records the test sets (user info, then rows), then a new start of the
    /// game on the same data that goes on with the named method, which enters the lobby with
    /// ComeBack.
    /// </summary>
    protected void Returning(string continuation, Action<UserInfo> info = null, params Dictionary<string, AttributeValue>[] rows)
    {
        FirstStartAsGuest();
        // The record is read after the first start, so the callback edits the server's copy and
        // not the client's.
        var record = UserTables.LoadUserInfo<UserInfo>(AwsManager.Instance.UserID);
        info?.Invoke(record);
        UserTables.SaveUserInfo(record);
        // The test's rows are written first and the two cleared tutorial rows follow them.
        foreach (var row in rows.Concat(new[] { Row("Id", 0, "IsClear", true), Row("Id", 1, "IsClear", true) }))
        {
            // The first matching attribute chooses the table, checked in this order: IsClear,
            // ItemId, CostumeLevel, StatLevel, PurchasedCount. A row with none of them, such as
            // one carrying MissionCount, goes to the mission table. Row("Id", 3, "IsClear", true)
            // therefore lands in the tutorial table.
            string table = row.ContainsKey("IsClear") ? UserTables.TutorialTable : row.ContainsKey("ItemId") ? UserTables.ItemTable
                : row.ContainsKey("CostumeLevel") ? UserTables.CostumeTable : row.ContainsKey("StatLevel") ? UserTables.StatTable
                : row.ContainsKey("PurchasedCount") ? UserTables.ShopPackageTable : UserTables.MissionTable;
            // Every row is keyed to the current account, which overwrites any AccountId the caller
            // passed.
            row["AccountId"] = new AttributeValue { S = AwsManager.Instance.UserID };
            UserTables.Put(table, row);
        }
        // The restart reads the data just written, so it must come after all saves and puts.
        Restart(continuation);
    }

    /// <summary>
    /// A server row from attribute/value pairs (text, number or flag); its table follows from its
    /// attributes.
    /// </summary>
    protected static Dictionary<string, AttributeValue> Row(params object[] pairs)
    {
        var row = new Dictionary<string, AttributeValue>();
        // pairs must alternate name and value and have an even count, because each step reads
        // pairs[i + 1].
        for (int i = 0; i < pairs.Length; i += 2)
        {
            // Strings become S and booleans become BOOL; anything else becomes N through the
            // invariant culture, so 1.5 is written as "1.5" whatever the machine's locale. Callers
            // pass ids as D10 strings, so those are stored as S.
            row[(string)pairs[i]] = pairs[i + 1] is string s ? new AttributeValue { S = s } : pairs[i + 1] is bool b ? new AttributeValue { BOOL = b }
                : new AttributeValue { N = Convert.ToString(pairs[i + 1], CultureInfo.InvariantCulture) };
        }
        return row;
    }

    /// <summary>
    /// Each call draws a new Guid for UUID, so two rows for the same item stay separate rows.
    /// Quantity is stored as a number.
    /// </summary>
    protected static Dictionary<string, AttributeValue> ItemRow(ulong id, int quantity) => Row("UUID", Guid.NewGuid().ToString(), "ItemId", id.ToString("D10"), "Quantity", quantity);

    // M13, M14, M15: costumes

    [Fact]
    public void TheAlbumShowsEachRarityWithItsOwnedCountAndTheSelectedCostume()
    {
        if (Isolated())
            return;
        // No extra rows, so the album shows only what a fresh guest account owns.
        Returning(nameof(BrowseTheAlbum));
    }

    void BrowseTheAlbum()
    {
        ComeBack();
        Run("click " + Lobby + "AlbumButton");
        // The count text is the format string given 4 and 4 on the default tab. After the switch
        // to Premium the same format is given 0 and 1.
        Assert.Equal(OMTUtility.GetGameStringFormat(100010025, 4, 4), Label(Album + "/ContentPanel/UIContent/CountText"));
        Assert.Equal(GameData.Instance.GetCostume(GameData.DefaultKevineCostumeId).Name, Label(Album + "/Info/TitleText"));

        // Switching the tab and then notifying the tab's first element makes that costume the one
        // shown in the Info panel.
        Run("click \"" + Album + "/ContentPanel/ToggleGroupTypeTab/TogglePremium\"", "send \"" + AlbumElement("Premium") + "0\" NotifyElementClicked");
        Assert.Equal(OMTUtility.GetGameStringFormat(100010025, 0, 1), Label(Album + "/ContentPanel/UIContent/CountText"));
        Assert.Equal(GameData.Instance.GetCostume(SummerOutfit).Name, Label(Album + "/Info/TitleText"));
        Assert.Null(Find(Album + "/Info/EventButton"));
        // Any exception the engine host caught while these commands ran fails the fact here.
        Assert.Empty(EngineHost.Exceptions);
    }
    [Fact]
    public void ACostumeFromTheInventoryIsEquippedInItsBodysSlotAfterTheConfirm()
    {
        if (Isolated())
            return;
        // A costume row at level 1 makes the outfit owned, so it appears in the inventory's
        // costume tab.
        Returning(nameof(EquipTheSummerOutfit), null, Row("Id", SummerOutfit.ToString("D10"), "CostumeLevel", 1));
    }

    void EquipTheSummerOutfit()
    {
        ComeBack();
        // The fifth costume element is picked, and the equip popup's OnClickYes confirms it. The
        // wait lets the server save finish before the server record is read.
        Run("click " + Lobby + "InventoryButton", "click " + Inventory + "/ContentPanel/ToggleGroupTypeTab/ToggleCostume",
            "send \"" + InventoryElement("Costume") + "4\" NotifyElementClicked", "send \"" + Inventory + "/EquipCostumePopup\" OnClickYes", "wait 0.5");

        // The outfit goes into the Siyeon slot, the body the account uses by default (see
        // SelectLockedSlots), both on the client and in the server's EquippedSiyeonCostume as a
        // D10 string.
        Assert.Equal(SummerOutfit, Player.EquippedCostumeIds[(int)User.ClassType.Siyeon]);
        Assert.Equal(SummerOutfit.ToString("D10"), ServerInfo("EquippedSiyeonCostume"));
        // Afterwards only element 4 carries the title text, and element 1's title is expected to
        // be empty.
        Assert.Equal(Str(100010019), Label(InventoryElement("Costume") + "4/TextElementTitle"));
        Assert.Equal(string.Empty, Label(InventoryElement("Costume") + "1/TextElementTitle"));
    }

    [Fact]
    public void ACostumeLevelsUpForASpareCopyThenForGems()
    {
        if (Isolated())
            return;
        // The default Kevine costume starts at level 1 with one spare copy, and the account holds
        // 100 gems.
        Returning(nameof(LevelUpTheUniform), info => info.Gem = 100, Row("Id", GameData.DefaultKevineCostumeId.ToString("D10"), "CostumeLevel", 1, "ExtraQuantity", 1));
    }

    void LevelUpTheUniform()
    {
        ComeBack();
        // The first level-up uses the spare copy, so it shows its own alert and leaves the gems at
        // 100.
        Run("click " + Lobby + "AlbumButton", "send \"" + Album + "\" LevelupCostume", "send \"" + Album + "/LevelUpPopup\" OnClickYes", "wait 0.5");
        Assert.Equal(Str(105000171), AlertMessage);
        Assert.Equal(100, Player.Gem);
        Ok();
        // With no spare left, the second level-up is paid in gems. Traced: level 1 to 2 for the
        // copy (extra 1 to 0), then 2 to 3 for 100 - Price gems.
        Run("send \"" + Album + "\" LevelupCostume", "send \"" + Album + "/LevelUpPopup\" OnClickYes", "wait 0.5");

        var costume = Player.GetUserCostume(GameData.DefaultKevineCostumeId);
        Assert.Equal((3, 0), (costume.level, costume.extraQuantity));
        Assert.Equal(100 - GameData.Instance.GetCostume(GameData.DefaultKevineCostumeId).Price, Player.Gem);
        Assert.Equal(OMTUtility.GetGameStringFormat(100010042, 3), Label(Album + "/Info/LevelText"));
    }

    [Fact]
    public void ACostumeLevelUpRefusedOrAnsweredForAnotherCostumeChangesNothing()
    {
        if (Isolated())
            return;
        Returning(nameof(LevelUpRefused), info => info.Gem = 100);
    }

    void LevelUpRefused()
    {
        ComeBack();
        Run("click " + Lobby + "AlbumButton");
        // Each pair is a stubbed LevelupUserCostume reply and the alert id it must produce. The
        // JSON reply names costume 1200000000 instead of the shown one and is expected to give the
        // same alert as "-1".
        var replies = new[] { ("-1", 105000201ul), ("-3", 105000202ul), ("{\"Id\":\"1200000000\",\"CostumeLevel\":5,\"ExtraQuantity\":0}", 105000201ul), ("-2", 105000169ul) };
        foreach (var (reply, message) in replies)
        {
            // The stub is replaced before each attempt, so every attempt sees only its own reply.
            LambdaService.SetReply("LevelupUserCostume", reply);
            Run("send \"" + Album + "\" LevelupCostume", "send \"" + Album + "/LevelUpPopup\" OnClickYes", "wait 0.5");
            Assert.Equal(Str(message), AlertMessage);
            Ok();
        }

        // Not enough gems (the last reply) opens the shop.
        Assert.NotNull(Find(Shop));
        // None of the four replies changed the costume, the gems or the time scale, which is back
        // at 1.
        Assert.Equal(1, Player.GetUserCostume(GameData.DefaultKevineCostumeId).level);
        Assert.Equal(100, Player.Gem);
        Assert.Equal(1, Time.timeScale);
    }

    // M16: character select

    [Fact]
    public void TheSelectButtonSavesTheBodyOfTheShownSlot()
    {
        if (Isolated())
            return;
        // UserLevel 8 lets page 0 accept the select button, while the default account in
        // SelectLockedSlots is refused on that same page.
        Returning(nameof(SelectKevine), info => info.UserLevel = 8);
    }

    void SelectKevine()
    {
        ComeBack();
        // GoToScreen 0 snaps the selector to the first page, which holds the Kevine body.
        Run("send \"" + Selector + "/ScrollSnap\" GoToScreen 0", "send \"" + Selector + "\" OnClickSelectButton", "wait 0.5");

        Assert.Equal((int)User.ClassType.Kevine, Player.BodyId);
        // The server stores BodyId as a number, so its text form is "0".
        Assert.Equal("0", ServerInfo("BodyId"));
        Assert.Equal(OMTUtility.GetGameString(StringDataIndex.OMT_MAINLOBBY_SELECETED_BTN_TEXT), Label(Selector + "/_selectButtonText"));
    }

    [Fact]
    public void SlotsBelowTheirLevelOrBeyondTheSecondCannotBeSelected()
    {
        if (Isolated())
            return;
        Returning(nameof(SelectLockedSlots));
    }

    void SelectLockedSlots()
    {
        ComeBack();
        // Page 0 is below the account's level and page 2 is beyond the second slot. Both must show
        // the unready text and leave the body unchanged.
        foreach (int page in new[] { 0, 2 })
        {
            Run("send \"" + Selector + "/ScrollSnap\" GoToScreen " + page, "send \"" + Selector + "\" OnClickSelectButton", "wait 0.5");
            Assert.Equal(OMTUtility.GetGameString(StringDataIndex.OMT_MAINLOBBY_LUNREADY_BTN_TEXT), Label(Selector + "/_selectButtonText"));
        }
        // The account stays on Siyeon, which is 1 on the server.
        Assert.Equal((int)User.ClassType.Siyeon, Player.BodyId);
        Assert.Equal("1", ServerInfo("BodyId"));
    }
    // M17, M18: inventory

    [Fact]
    public void TheInventoryOpensOnItsItemsAndRunsItsTutorialOnTheFirstOpen()
    {
        if (Isolated())
            return;
        // Five wood coins give the Normal tab a first element to show.
        Returning(nameof(OpenTheInventory), null, ItemRow(WoodCoin, 5));
    }

    void OpenTheInventory()
    {
        ComeBack();
        Run("click " + Lobby + "InventoryButton");
        // The quantity sits in the icon's TextValue, read through the '#' path form.
        Assert.Equal("5", Label(InventoryElement("Normal") + "0/ImageIcon/TextValue"));
        Assert.Equal(Str(106120006), Label("TutorialCanvas/Portrait(Clone)/Dialog/Text"));
        // Its one step times out on a real-time clock.
        System.Threading.Thread.Sleep(1600);
        // The short game wait lets the lobby handle the timeout that the real-time sleep reached.
        Run("wait 0.1");
        Assert.False(UnityEngine.Object.FindObjectOfType<MainLobbyView>().tutorialView.IsDoingTutorial);
        // The tutorial's cleared flag is indexed by the Inventory event type.
        Assert.True(Player.IsTutorialClear[(int)TutorialView.TutorialEvent.Type.Inventory]);

        // Switching to the Pet tab destroys the Normal content panel and creates the Pet one,
        // rather than hiding one of them.
        Run("click " + Inventory + "/ContentPanel/ToggleGroupTypeTab/TogglePet");
        Assert.Null(Find(Inventory + "/ContentPanel/UIContent/Scroll View/Viewport/NormalContentPanel"));
        Assert.NotNull(Find(Inventory + "/ContentPanel/UIContent/Scroll View/Viewport/PetContentPanel"));
    }

    [Fact]
    public void AForceMetalIsEquippedThenUnequippedAndACoinOnlyTellsAboutItself()
    {
        if (Isolated())
            return;
        // In the Normal tab the coin comes first (index 0) and the force metal second (index 1).
        Returning(nameof(UseInventoryItems), null, ItemRow(WoodCoin, 5), ItemRow(ForceMetal, 20));
    }

    void UseInventoryItems()
    {
        ComeBack();
        // The first click on the force metal equips it for the current body and confirms with its
        // own alert.
        Run("click " + Lobby + "InventoryButton", "send \"" + InventoryElement("Normal") + "1\" NotifyElementClicked");
        Assert.Equal(Str(105000183), AlertMessage);
        Ok();
        Assert.Equal(ForceMetal, Player.GetEquippedForceMetalId(Player.BodyId));
        Assert.Equal(ForceMetal.ToString("D10"), ServerInfo("EquippedSiyeonForceMetal"));

        // A second click on the same element unequips it, and the equipped id returns to 0.
        Run("send \"" + InventoryElement("Normal") + "1\" NotifyElementClicked");
        Assert.Equal(Str(105000182), AlertMessage);
        Ok();
        Assert.Equal(0ul, Player.GetEquippedForceMetalId(Player.BodyId));

        Run("send \"" + InventoryElement("Normal") + "0\" NotifyElementClicked");
        // A coin only informs: the alert's title is the item name and it has no second button.
        Assert.Equal((GameData.Instance.GetItem(WoodCoin).Name, Str(105000184)), (Label(Alert + "/Window/TitleText"), AlertMessage));
        Assert.Null(Find(Alert + "/Window/Buttons/Button1"));
    }

    // M19: gift boxes

    [Fact]
    public void AGiftBoxTakesItsCoinsAndGivesACostumeOfItsRarity()
    {
        if (Isolated())
            return;
        // Exactly 100 coins, and opening box 0 leaves 0, so the box uses all of them.
        Returning(nameof(OpenAGiftBox), null, ItemRow(WoodCoin, 100));
    }

    void OpenAGiftBox()
    {
        ComeBack();
        Run("click " + Lobby + "GiftboxButton", "send \"" + Gift + "\" OpenGiftbox 0");
        Assert.Equal(Str(105000177), AlertMessage);
        Ok();
        Run("wait 0.5");

        Assert.Equal(0, Player.GetQuantityOfItem(WoodCoin));
        // Every Common costume is owned from the start, so the drawn one is a spare copy.
        var commons = GameData.Instance.Costumes.Values.Where(c => c.Rarity == Costume.RarityType.Common);
        // Across all Common costumes the spare copies add up to exactly 1, which is the one copy
        // the box drew.
        Assert.Equal(1, commons.Sum(c => Player.GetUserCostume(c.Id).extraQuantity));
        // The open effect replaces the box window.
        Assert.NotNull(Find(Gift + "/OpenEffect"));
        Assert.Null(Find(Gift + "/Window"));
    }

    [Fact]
    public void AGiftBoxShortOfCoinsDoesNothingAndARefusedOneKeepsTheCoins()
    {
        if (Isolated())
            return;
        // 150 coins.
        Returning(nameof(OpenRefusedGiftBoxes), null, ItemRow(WoodCoin, 150));
    }

    void OpenRefusedGiftBoxes()
    {
        ComeBack();
        // Box 2 is asked for first. After dismissing its alert no alert remains and the coins stay
        // at 150.
        Run("click " + Lobby + "GiftboxButton", "send \"" + Gift + "\" OpenGiftbox 2");
        Ok();
        Run("wait 0.5");
        Assert.Null(Find(Alert));
        Assert.Equal(150, Player.GetQuantityOfItem(WoodCoin));

        // The stubbed "-1" reply makes the server refuse the opening of box 0.
        LambdaService.SetReply("OpenGiftBox", "-1");
        Run("send \"" + Gift + "\" OpenGiftbox 0");
        Ok();
        Run("wait 0.5");
        Assert.Equal(Str(105000201), AlertMessage);
        // After the refusal the coins read 50, the account still owns 4 Common costumes, and no
        // costume has a spare copy.
        Assert.Equal(50, Player.GetQuantityOfItem(WoodCoin));
        Assert.Equal(4, Player.CommonCostumeCount);
        // Costumes the account never owned return null from GetUserCostume and count as 0 here.
        Assert.Equal(0, GameData.Instance.Costumes.Keys.Sum(id => Player.GetUserCostume(id)?.extraQuantity ?? 0));
    }

    // M20, M21, B6, B7, B13: shop

    [Fact]
    public void TheShopOpensOnItsFirstPageAndTurnsToTheOthers()
    {
        if (Isolated())
            return;
        Returning(nameof(TurnShopPages));
    }

    void TurnShopPages()
    {
        ComeBack();
        Run("click " + Lobby + "ShopButton", "wait 0.5");
        // Page 0 opens first. Its first package, 1500000001, shows a store price text, while page
        // 1's packages show gem amounts such as "100".
        Assert.Equal(GameData.Instance.GetShopPackage(1500000001).Name, Label(ShopElement + "0/NameText"));
        Assert.Equal("$0.01", Label(ShopElement + "0/PricePanel/Text"));

        Run("click " + Shop + "/Window/ToggleGroupTypeTab/Page1");
        Assert.Equal(GameData.Instance.GetShopPackage(1500000003).Name, Label(ShopElement + "0/NameText"));
        Assert.Equal("100", Label(ShopElement + "0/PricePanel/Text"));
        // Page 1 holds three package ids.
        Assert.Equal(3, GameData.Instance.GetShopPackageIds(1).Count);
        Run("click " + Shop + "/Window/ToggleGroupTypeTab/Page3");
        // GameHost.Find is expected to throw ArgumentException rather than return null when Page3
        // has no third element.
        Assert.Throws<ArgumentException>(() => GameHost.Find(ShopElement + "2"));
    }

    [Fact]
    public void AGemPackageIsPaidAndItsContentsDelivered()
    {
        if (Isolated())
            return;
        Returning(nameof(BuyForceMetals), info => info.Gem = 100);
    }

    void BuyForceMetals()
    {
        ComeBack();
        double exp = Player.Exp;
        // The third element of page 1 is package 1500000005.
        Run("click " + Lobby + "ShopButton", "click " + Shop + "/Window/ToggleGroupTypeTab/Page1", "send \"" + ShopElement + "2\" OnClickPurchaseButton", "wait 0.5");

        Assert.Equal(OMTUtility.GetGameStringFormat(105000194, GameData.Instance.GetShopPackage(1500000005).Name, 1), AlertMessage);
        // Traced: gems go from 100 to 20, so the package costs 80, and it delivers 5 force metals
        // and 1000 exp. The HUD's gem text follows the new total.
        Assert.Equal((20.0, 5, exp + 1000), (Player.Gem, Player.GetQuantityOfItem(ForceMetal), Player.Exp));
        Assert.Equal("20", Label(Canvas + "UIUserInfoHud/UIGem/Text"));
    }

    [Fact]
    public void APackageBeyondTheGemsIsRefusedAndOpensTheShop()
    {
        if (Isolated())
            return;
        // 10 gems is below the "100" that page 1's first package shows in TurnShopPages.
        Returning(nameof(BuyWithTooFewGems), info => info.Gem = 10);
    }

    void BuyWithTooFewGems()
    {
        ComeBack();
        Run("click " + Lobby + "ShopButton", "click " + Shop + "/Window/ToggleGroupTypeTab/Page1", "send \"" + ShopElement + "0\" OnClickPurchaseButton");
        Assert.Equal(Str(105000175), AlertMessage);
        Ok();
        // The refusal leaves the shop open with nothing spent or delivered.
        Assert.NotNull(Find(Shop));
        Assert.Equal((10.0, 0), (Player.Gem, Player.GetQuantityOfItem(WoodCoin)));
    }

    [Fact]
    public void ACashPackageIsNeitherPaidByTheStoreNorPassedByTheReceiptCheck()
    {
        if (Isolated())
            return;
        Returning(nameof(BuyForCash));
    }

    void BuyForCash()
    {
        ComeBack();
        // Without a store success the purchase is refused with alert 105000174.
        Run("click " + Lobby + "ShopButton", "send \"" + ShopElement + "0\" OnClickPurchaseButton", "wait 0.5");
        Assert.Equal(Str(105000174), AlertMessage);
        Ok();

        StoreStandIn.SucceedNextPurchase("{\"Store\":\"GooglePlay\",\"Payload\":\"\"}");
        Run("send \"" + ShopElement + "0\" OnClickPurchaseButton", "wait 0.5");
        Assert.Equal(Str(105000174), AlertMessage);
        Assert.Equal(0, Player.Gem);
        Assert.Equal(0, Player.GetUserShopPackagePurchasedCount(1500000001));
        Assert.Null(Find("MainLobbyApplication/View/LoadingPanelCanvas"));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void APackageAtItsLimitIsRefusedAndAMonthlyOneIsSoldAgainAfterThirtyDays()
    {
        if (Isolated())
            return;
        // 600 gems and package 1500000006, bought once 31 days ago and delivered a day ago.
        Returning(nameof(BuyBeyondTheLimit), info => info.Gem = 600, Row("Id", "1500000006", "PurchasedCount", 1, "DeliveredCount", 0,
            "CreatedTime", DateTime.Now.AddDays(-31).ToString(), "DeliveredTime", DateTime.Now.AddDays(-1).ToString()));
    }

    void BuyBeyondTheLimit()
    {
        ComeBack();
        // 31 days after purchase the package can be bought again. Unlike the two-day-old one in
        // ReceiveTheDailyShare, it delivers nothing on entry, so the gems stay at 600.
        Assert.True(Player.IsShopPackagePurchasable(1500000006));
        Assert.Equal(600, Player.Gem);

        // Page 3's first element is package 1500000007. The first purchase takes 600 down to 300
        // and is dismissed with Ok.
        Run("click " + Lobby + "ShopButton", "click " + Shop + "/Window/ToggleGroupTypeTab/Page3", "send \"" + ShopElement + "0\" OnClickPurchaseButton", "wait 0.5");
        Ok();
        // The second purchase of the same element is refused with the same message id as a gem
        // shortfall. The gems stay at 300 and the package's count stays at 1.
        Run("send \"" + ShopElement + "0\" OnClickPurchaseButton", "wait 0.5");
        Assert.Equal(Str(105000175), AlertMessage);
        Assert.Equal(300, Player.Gem);
        Assert.Equal(1, Player.GetUserShopPackagePurchasedCount(1500000007));
    }

    [Fact]
    public void ADailyPackageDeliversTheNextDaysShareWhenTheLobbyOpens()
    {
        if (Isolated())
            return;
        // Bought two days ago and last delivered yesterday, so today's share is still due.
        Returning(nameof(ReceiveTheDailyShare), null, Row("Id", "1500000006", "PurchasedCount", 1, "DeliveredCount", 0,
            "CreatedTime", DateTime.Now.AddDays(-2).ToString(), "DeliveredTime", DateTime.Now.AddDays(-1).ToString()));
    }

    void ReceiveTheDailyShare()
    {
        ComeBack();
        // A fresh account holds 0 gems (as BuyForCash asserts), so the 10 here is the share
        // delivered when the lobby opened.
        Assert.Equal(10, Player.Gem);
        // The delivery time moves to today, and the package cannot be bought again yet.
        Assert.Equal(DateTime.Now.Date, Player.GetUserShopPackageItem(1500000006).deliveredTime.Date);
        Assert.False(Player.IsShopPackagePurchasable(1500000006));
    }

    [Fact]
    public void PackagesGiveCostumeCopiesAndPetLevels()
    {
        if (Isolated())
            return;
        // 550 gems, and the outfit is already owned at level 1.
        Returning(nameof(BuyACostumeAndAPet), info => info.Gem = 550, Row("Id", SummerOutfit.ToString("D10"), "CostumeLevel", 1));
    }

    void BuyACostumeAndAPet()
    {
        ComeBack();
        // The first package (300 gems, as BuyBeyondTheLimit shows) is bought and dismissed, then
        // the second one. Traced: 550 - 300 = 250 is left for the second, and 0 remains.
        Run("click " + Lobby + "ShopButton", "click " + Shop + "/Window/ToggleGroupTypeTab/Page3", "send \"" + ShopElement + "0\" OnClickPurchaseButton", "wait 0.5");
        Ok();
        Run("send \"" + ShopElement + "1\" OnClickPurchaseButton", "wait 0.5");

        // The already owned outfit gains a spare copy and stays at level 1, and pet 400030001 is
        // added at level 1.
        Assert.Equal((1, 1), (Player.GetUserCostume(SummerOutfit).level, Player.GetUserCostume(SummerOutfit).extraQuantity));
        Assert.Equal(1, Player.GetUserPet(400030001).level);
        Assert.Equal(0, Player.Gem);
    }
    // M22, B9: rewarded ads

    const string AdsElement = Ads + "/Window/ContentPanel/Scroll View/Viewport/Content/UIAdsElement(Clone)#";

    void WatchAd(int index)
    {
        // Runs frames until an alert is present, so callers can read it or dismiss it with Ok.
        Run("send \"" + AdsElement + index + "\" ShowAds");
        RunUntil(() => Find(Alert) != null);
    }

    [Fact]
    public void AFinishedAdIsCountedAndRewardedWithTheServersGemTotal()
    {
        if (Isolated())
            return;
        // 30 gems before the ad.
        Returning(nameof(WatchAGemAd), info => info.Gem = 30);
    }

    void WatchAGemAd()
    {
        ComeBack();
        Run("click " + Lobby + "AdsButton", "wait 1.5");
        // Before any ad the total is 25 and the reset timer shows "--" in its three time fields.
        Assert.Equal(OMTUtility.GetGameStringFormat(StringFormatDataIndex.TIMELEFTFORREWARDVIDEOCOUNTRESET, 25, "--", "--", "--"), Label(Ads + "/Window/TotalRemainCount"));
        WatchAd(0);

        // 30 becomes 35: the gem total is taken from the server's reply.
        Assert.Equal(35, Player.Gem);
        // One ad lowers the total remaining count from 25 to 24 and slot 0's own count to 4.
        Assert.Equal((24, 4), (Player.AdsTotalRemainCount, Player.GetAdsRemainCount(0)));
        Assert.Equal(OMTUtility.GetGameStringFormat(StringFormatDataIndex.YOU_GOT_ITEM, Label(AdsElement + "0/NameText")), AlertMessage);
        Run("wait 1");
        // One second after the ad the timer reads 24 with 23 hours 59 minutes left. Seconds 50
        // through 59 are all accepted to absorb frame timing.
        Assert.Contains(Label(Ads + "/Window/TotalRemainCount"), Enumerable.Range(50, 10).Select(seconds => OMTUtility.GetGameStringFormat(StringFormatDataIndex.TIMELEFTFORREWARDVIDEOCOUNTRESET, 24, 23, 59, seconds)));

        // A reward the server refuses takes the cover away, so the panel answers again.
        Ok();
        // The stubbed "-1" makes the server refuse the reward for the next ad.
        LambdaService.SetReply("OnAdsComplete", "-1");
        Run("send \"" + AdsElement + "0\" ShowAds", "wait 1");
        Assert.Null(Find(Ads + "/CoverPanel"));
    }

    [Fact]
    public void AnAdPastItsDailyLimitIsRefusedUntilADayAfterTheFirstAd()
    {
        if (Isolated())
            return;
        Returning(nameof(WatchPastTheLimit));
    }

    void WatchPastTheLimit()
    {
        ComeBack();
        Run("click " + Lobby + "AdsButton", "wait 0.5");
        // The limit comes from the ad reward data, so the loop watches exactly that many ads in
        // slot 1.
        int limit = GameData.Instance.AdsRewards[1].rewardLimit;
        for (int i = 0; i < limit; i++)
        {
            WatchAd(1);
            Ok();
        }
        // One ad past the limit gives the exceed alert. The reward item count equals the limit,
        // one item per counted ad.
        WatchAd(1);
        Assert.Equal(OMTUtility.GetGameString(StringDataIndex.OMT_MAINLOBBY_ADS_COUNT_EXCEED), AlertMessage);
        Assert.Equal(limit, Player.GetQuantityOfItem(GameData.Instance.AdsRewards[1].rewardId));

        // A day after the first ad the counters are full again. The lobby saves its state when it
        // ends, so the saved time is moved after that.
        string first = Player.TimeOfFirstUnityAdPlayed.ToString();
        // Ending the engine first lets the lobby write its save, so the edited time is not
        // overwritten afterwards.
        EngineHost.Reset();
        PlayerPrefs.SetString("SavedJson", PlayerPrefs.GetString("SavedJson").Replace(first, Player.TimeOfFirstUnityAdPlayed.AddHours(-24).ToString()));
        PlayerPrefs.Save();
        // The restart loads the edited prefs into WatchAfterADay.
        Restart(nameof(WatchAfterADay));
    }

    void WatchAfterADay()
    {
        ComeBack();
        Run("click " + Lobby + "AdsButton", "wait 0.5");
        Assert.Equal(OMTUtility.GetGameStringFormat(105020018, GameData.Instance.GetItem(GameData.Instance.AdsRewards[1].rewardId).Name, 1, 3), Label(AdsElement + "1/NameText"));
        // With the first ad now a day old, the total is back at 25.
        Assert.Equal(25, Player.AdsTotalRemainCount);
    }

    // M23, M24, M25: VIP

    [Fact]
    public void TheVipPanelShowsTheLevelAndLeadsToTheShop()
    {
        if (Isolated())
            return;
        Returning(nameof(OpenTheVipPanel), info => info.VipLevel = 3);
    }

    void OpenTheVipPanel()
    {
        ComeBack();
        // The lobby's VIP icon shows the bare level, and the panel shows it as "VIP 3".
        Assert.Equal("3", Label(Lobby + "LobbyVipButton/CurrentIcon/Text"));
        Run("click " + Lobby + "LobbyVipButton");
        Assert.Equal("VIP 3", Label(Vip + "/Window/LevelText"));
        Run("click " + Vip + "/Window/ExitButton");
        Assert.Null(Find(Vip));

        // The point buy button closes the VIP panel and opens the shop.
        Run("click " + Lobby + "LobbyVipButton", "click " + Vip + "/Window/PointBuyButton");
        Assert.Null(Find(Vip));
        Assert.NotNull(Find(Shop));
    }

    /// <summary>
    /// B10: VIP points raise the level past each threshold they reach, and never past the top.
    /// </summary>
    [Fact]
    public void VipPointsRaiseTheLevelUpToTheTop()
    {
        if (Isolated())
            return;
        Returning(nameof(GainVipPoints));
    }

    void GainVipPoints()
    {
        ComeBack();
        // The level is reset on the client before the points are added, so 1000 points from level
        // 0 yield VIP 4.
        User.Instance.VipLevel = 0;
        User.Instance.VipPointUp(1000);
        Run("click " + Lobby + "LobbyVipButton");
        Assert.Equal("VIP 4", Label(Vip + "/Window/LevelText"));

        // uint.MaxValue points stop at VipLevelMax.
        User.Instance.VipPointUp(uint.MaxValue);
        Assert.Equal(User.VipLevelMax, User.Instance.VipLevel);
    }

    [Fact]
    public void TheVipDailyRewardGivesTheShipOfTheLevelOnce()
    {
        if (Isolated())
            return;
        Returning(nameof(ClaimTheDailyReward), info => info.VipLevel = 5);
    }

    void ClaimTheDailyReward()
    {
        ComeBack();
        // OnClickDailyReward is sent twice, but only one reward may arrive.
        Run("click " + Lobby + "LobbyVipButton", "send \"" + Vip + "\" OnClickDailyReward", "send \"" + Vip + "\" OnClickDailyReward", "wait 0.5");

        int reward = GameData.Instance.VipInfos[5].DailyReward;
        // The reward is item 1400000006 in the amount the level-5 VIP data gives, and no force
        // metal.
        Assert.Equal((0, reward), (Player.GetQuantityOfItem(ForceMetal), Player.GetQuantityOfItem(1400000006)));
        Assert.True(Player.IsVipDailyReward);
        // The server's item rows also add up to a single reward, so the second click saved
        // nothing.
        Assert.Equal(reward, UserTables.Query(UserTables.ItemTable, AwsManager.Instance.UserID).Sum(r => int.Parse(r["Quantity"].N)));
    }

    [Fact]
    public void AVipRankUpRewardIsGivenOncePerLevel()
    {
        if (Isolated())
            return;
        Returning(nameof(ClaimTheRankUpReward), info => info.VipLevel = 3);
    }

    void ClaimTheRankUpReward()
    {
        ComeBack();
        // The rank-up reward is claimed twice at level 3.
        Run("click " + Lobby + "LobbyVipButton", "send \"" + Vip + "\" OnClickRateUpReward", "send \"" + Vip + "\" OnClickRateUpReward", "wait 0.5");

        var reward = GameData.Instance.VipInfos[3].LevelUpReward;
        // LevelUpReward holds gems, relics and wood coins in that order. Both sides are cast so
        // the tuples compare with matching types.
        Assert.Equal((reward[0], reward[1], (int)reward[2]), ((ulong)Player.Gem, (ulong)Player.Relic, Player.GetQuantityOfItem(WoodCoin)));
        Assert.True(Player.IsVipRateUpRewards[3]);
    }

    // M26, M27, M28, B11: missions

    [Fact]
    public void TheMissionPanelListsTheMissionsOfEachTab()
    {
        if (Isolated())
            return;
        Returning(nameof(BrowseMissions));
    }

    void BrowseMissions()
    {
        ComeBack();
        Run("click " + Lobby + "MissionButton");
        // The first tab's first mission text starts with mission 600010001's name, and the second
        // shows its progress as "(0/300)".
        Assert.StartsWith(GameData.Instance.GetMission(600010001).Name, Label(MissionElement + "0/MainText"));
        Assert.Contains("(0/300)", Label(MissionElement + "1/MainText"));

        Run("click " + Missions + "/ToggleGroupGrowthTab/ToggleTutorial");
        Assert.StartsWith(GameData.Instance.GetMission(600040001).Name, Label(MissionElement + "0/MainText"));
        // The tutorial tab holds at most four missions, so a fifth element makes GameHost.Find
        // throw.
        Assert.Throws<ArgumentException>(() => GameHost.Find(MissionElement + "4"));
        Run("click " + Missions + "/ExitButton");
        Assert.Null(Find(Missions));
    }

    [Fact]
    public void AMissionShortcutOpensTheGiftBoxesOrAsksToEnterTheGame()
    {
        if (Isolated())
            return;
        Returning(nameof(FollowMissionLinks));
    }

    void FollowMissionLinks()
    {
        ComeBack();
        // The shortcut of the fourth weekly mission closes the mission panel and opens the gift
        // boxes.
        Run("click " + Lobby + "MissionButton", "click " + Missions + "/ToggleGroupGrowthTab/ToggleWeekly", "send \"" + MissionElement + "3\" OnRequireSlotClick 0");
        Assert.Null(Find(Missions));
        Assert.NotNull(Find(Gift));

        // The second daily mission's shortcut asks to enter the game. Confirming with Ok loads
        // MainGameMode, waited for up to 30.
        Run("click " + Lobby + "MissionButton", "click " + Missions + "/ToggleGroupGrowthTab/ToggleDaily", "send \"" + MissionElement + "1\" OnRequireSlotClick 0");
        Assert.Equal(OMTUtility.GetGameStringFormat(105000020, Str(105000011)), AlertMessage);
        Ok();
        RunUntil(() => SceneName == "MainGameMode", 30);
    }

    [Fact]
    public void AMissionRewardIsGivenOnceWithItsCompleteInfo()
    {
        if (Isolated())
            return;
        // Tutorial 3 cleared makes its tutorial mission's reward ready to claim.
        Returning(nameof(ClaimMissionRewards), null, Row("Id", 3, "IsClear", true));
    }

    void ClaimMissionRewards()
    {
        ComeBack();
        // The third tutorial mission's reward is pet 400010001 at level 1, named in the complete
        // info panel.
        Run("click " + Lobby + "MissionButton", "click " + Missions + "/ToggleGroupGrowthTab/ToggleTutorial", "send \"" + MissionElement + "2\" OnRequireSlotClick 0");
        var pet = GameData.Instance.GetPet(400010001);
        Assert.Equal(1, Player.GetUserPet(pet.petId).level);
        Assert.Equal(OMTUtility.GetGameStringFormat(105000195, pet.name), Label(Missions + "/CompleteInfoPanel/_rewardDescriptionText"));

        // The first tutorial mission is claimed twice, and the relics equal one reward amount.
        Run("send \"" + MissionElement + "0\" OnRequireSlotClick 0", "send \"" + MissionElement + "0\" OnRequireSlotClick 0", "wait 0.5");
        Assert.Equal(GameData.Instance.GetMission(600040001).RewardAmount, Player.Relic);
        // The server keeps two mission rows, both marked as rewarded.
        Assert.True(UserTables.Query(UserTables.MissionTable, AwsManager.Instance.UserID).All(r => r["IsReward"].BOOL));
        Assert.Equal(2, UserTables.Query(UserTables.MissionTable, AwsManager.Instance.UserID).Count);
    }

    [Fact]
    public void AGiftBoxCostumeCompletesItsCollectionMissionWithABannerQueued()
    {
        if (Isolated())
            return;
        // 100 coins pay for box 0. Weekly mission 0600020004 starts at count 2, neither complete
        // nor rewarded.
        Returning(nameof(CompleteACollection), null, ItemRow(WoodCoin, 100), Row("Id", "0600020004", "MissionCount", 2, "IsComplete", false, "IsReward", false));
    }

    void CompleteACollection()
    {
        ComeBack();
        Run("click " + Lobby + "GiftboxButton", "send \"" + Gift + "\" OpenGiftbox 0");
        Ok();
        Run("wait 0.5");
        // The costume from the box completes mission 600020004, which is queued in
        // CompleteMissions, and raises mission 600020001 to count 1.
        Assert.Contains(600020004ul, GameData.Instance.CompleteMissions);
        Assert.Equal(1, Player.GetUserMission(600020001).count);

        // Escape leaves the gift box panel before the weekly mission's reward is claimed through
        // its fourth element.
        Run("key Escape", "click " + Lobby + "MissionButton", "click " + Missions + "/ToggleGroupGrowthTab/ToggleWeekly", "send \"" + MissionElement + "3\" OnRequireSlotClick 0");
        Assert.Equal(((WeeklyMission)GameData.Instance.GetMission(600020004)).GetReward(), Player.Relic);
    }

    // M29: lobby stats

    [Fact]
    public void AStatIsBoughtForExpAndLevelledUpForRelics()
    {
        if (Isolated())
            return;
        // 1000 exp and 500 relics, with relic stat 701000013 already at level 1.
        Returning(nameof(BuyAndLevelStats), info => { info.Exp = 1000; info.Relic = 500; }, Row("Id", "0701000013", "StatLevel", 1));
    }

    void BuyAndLevelStats()
    {
        ComeBack();
        var relicStat = GameData.Instance.GetStat(701000013);
        // The cost is read before the raise, so the assertion uses the price paid at level 1.
        double cost = relicStat.Cost;
        // Element 0 buys stat 701000001 for exp, which takes 1000 down to 900, and element 7
        // raises the relic stat.
        Run("send \"" + StatElement + "0\" OnRequireSlotClick 0", "send \"" + StatElement + "7\" OnRequireSlotClick 0");
        Assert.Equal((1, 900.0), (GameData.Instance.GetStat(701000001).Level, Player.Exp));
        // The exp stat's cost is read at level 1, before it is raised to 2.
        double levelUp = GameData.Instance.GetStat(701000001).Cost;
        Run("send \"" + StatElement + "0\" OnRequireSlotClick 0");

        Assert.Equal((2, 900 - levelUp), (GameData.Instance.GetStat(701000001).Level, Player.Exp));
        Assert.Equal((2, 500 - cost), (relicStat.Level, Player.Relic));
    }

    [Fact]
    public void AStatAtItsLimitOrBeyondTheCurrencyIsNotRaised()
    {
        if (Isolated())
            return;
        Returning(nameof(RaiseStatsInVain), info => info.Relic = 1000, Row("Id", "0701000014", "StatLevel", 10));
    }

    void RaiseStatsInVain()
    {
        ComeBack();
        // With 0 exp the exp stat is not bought. Element 8, relic stat 701000014, is already at
        // level 10 and stays there, so the 1000 relics are untouched.
        Run("send \"" + StatElement + "0\" OnRequireSlotClick 0", "send \"" + StatElement + "8\" OnRequireSlotClick 0");

        Assert.Equal((0, 0.0), (GameData.Instance.GetStat(701000001).Level, Player.Exp));
        Assert.Equal((10, 1000.0), (GameData.Instance.GetStat(701000014).Level, Player.Relic));
    }
}
