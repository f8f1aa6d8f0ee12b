/*
 * Holds the string keys that lobby views pass to Notify to raise UI and game events through the
 * MVC application. Each key is a dotted path naming the screen and the control. Most keys end in a
 * suffix for the kind of event: @click for buttons, @change for toggles and sliders, and @show or
 * @hide for the loading panel. Keys without a suffix, such as the pet buy, level-up, equip, clear
 * and update keys, name results or refresh requests rather than raw input. Senders use these
 * constants instead of literals, as the pet views do.
 */
using UnityEngine;

public class MainLobbyEventKey
{
    /// <summary>
    /// The pet lobby pushes a delegate that raises this key onto the model's exit stack for as long
    /// as it is enabled, so the same key backs both the back button and that exit action.
    /// </summary>
    public const string ReturnToMainLobbyButtonClick = "lobby.backbutton@click";

    public const string EnterButtonEndlessClick = "lobby.enterbutton.endless@click";

    public const string PetLobbyButtonClick = "lobby.petlobby.button@click";

    public const string VipButtonClick = "lobby.vip.button@click";

    public const string VipExitClick = "lobby.vip.exitbutton@click";

    public const string VipPointBuy = "lobby.vip.point.buy@click";

    public const string VipDailyReward = "lobby.vip.reward.daily@click";

    public const string VipRateUpReward = "lobby.vip.reward.rateup@click";

    public const string DualLobbyOpenButtonClick = "lobby.duallobby.openbutton@click";

    public const string MissionButtonClick = "lobby.missionbutton@click";

    public const string MissionExitClick = "lobby.mission.exitbutton@click";

    public const string MissionToggleChange = "lobby.mission.toggle@change";

    /// <summary>
    /// Raised by each pet grid element, with its ElementId as the payload, after its flash tween
    /// starts.
    /// </summary>
    public const string PetElementClick = "lobby.pet.element@click";

    public const string RequireSlotClick = "lobby.element.require@click";

    public const string PetPanelToggleChange = "lobby.pet.toggle@change";

    public const string PetInfoToggleChange = "lobby.pet.info.toggle@change";

    public const string PetEventClick = "lobby.pet.slot@click";

    /// <summary>
    /// Sent by the buy popup's confirm button with the selected Pet as the payload, just before the
    /// popup deactivates itself.
    /// </summary>
    public const string PetBuyNotify = "lobby.pet.buy";

    public const string PetLevelUpNotify = "lobby.pet.levelup";

    public const string PetEqiupNotify = "lobby.pet.eqiup";

    public const string PetClearNotify = "lobby.pet.clear";

    /// <summary>
    /// Sent by the buy popup's cancel path after the popup has already closed, so the pet info can
    /// be redrawn.
    /// </summary>
    public const string PetInfoUpdate = "lobby.pet.update";

    public const string AlbumButtonClick = "lobby.album.button@click";

    public const string CostumeToggleChange = "lobby.costume.toggle@change";

    public const string CostumeElementClick = "lobby.costume.element@click";

    public const string CostumeEventClick = "lobby.costume.event";

    public const string CostumeLevelUpNotify = "lobby.costume.levelup";

    public const string InventoryButtonClick = "lobby.inventory.button@click";

    public const string InventoryToggleChange = "lobby.inventory.toggle@change";

    public const string InventoryCostumeClick = "lobby.inventory.costume.element@click";

    public const string InventoryPetClick = "lobby.inventory.pet.element@click";

    public const string InventoryItemClick = "lobby.inventory.normal.element@click";

    public const string PersonalAgitButtonClick = "lobby.personalagit.button@click";

    public const string PersonalAgitExitClick = "lobby.personalagit.exit.button@click";

    public const string MenuButtonClick = "lobby.menu.button@click";

    public const string MenuExitClick = "lobby.menu.exit.button@click";

    /// <summary>
    /// The menu, coupon, post and settings keys from here down drop the lobby prefix. The key's
    /// text is what callers send, not its place in this class.
    /// </summary>
    public const string MenuAttendaceButtonClick = "menu.attendance.button@click";

    public const string MenuCouponButtonClick = "menu.coupon.button@click";

    public const string MenuPostButtonClick = "menu.post.button@click";

    public const string MenuGuideButtonClick = "menu.guide.button@click";

    public const string MenuRankingButtonClick = "menu.ranking.button@click";

    public const string MenuStoryButtonClick = "menu.story.button@click";

    public const string MenuCreaterButtonClick = "menu.creater.button@click";

    public const string MenuSettingButtonClick = "menu.setting.button@click";

    public const string MenuNoticeButtonClick = "menu.notice.button@click";

    public const string CouponInputButtonClick = "coupon.input.button@click";

    public const string CouponConfirmButtonClick = "coupon.confirm.button@click";

    public const string PostReciveButtonClick = "post.recive.button@click";

    public const string PostToggleChange = "post.toggle@change";

    public const string BgmVolumeSliderChange = "settings.bgmvolume@change";

    public const string SfxVolumeSliderChange = "settings.sfxvolume@change";

    public const string JoystickSensitivityChange = "settings.sensitivity@change";

    public const string VibrationToggleChange = "settings.vibration@change";

    public const string PushNotificationToggleChange = "settings.push@change";

    public const string PreventSleepToggleChange = "settings.preventsleep@change";

    public const string EnvironmentToggleChange = "settings.environment@change";

    public const string GooglePlayLogin = "settings.googleplay@click";

    public const string FacebookLogin = "settings.facebook@click";

    public const string GiftPanelButtonClick = "lobby.giftpanel.button@click";

    public const string ShopPanelButtonClick = "lobby.shop.button@click";

    public const string AdsPanelButtonClick = "lobby.ads.button@click";

    public const string AlertUpdate = "lobby.alert.update";

    public const string ShowLoadingPanel = "lobby.loadingPanel@show";

    public const string HideLoadingPanel = "lobby.loadingPanel@hide";
}
