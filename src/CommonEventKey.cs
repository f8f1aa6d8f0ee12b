/// <summary>
/// String keys for shared events such as scene loads, option changes, combo updates and UI refresh.
/// All but SceneLoad and UpdateUI follow a dotted subject, then '@' and the action, as in
/// 'option.volume.bgm@change'. Being const, each value is inlined into referencing code at compile
/// time, so a changed key needs every dependent assembly rebuilt.
/// </summary>
public static class CommonEventKey
{
    public const string SceneLoad = "scene.load";
    public const string SceneExitButtonClick = "scene.exitbutton@click";
    public const string BgmVolumeChange = "option.volume.bgm@change";
    public const string SfxVolumeChange = "option.volume.sfx@change";
    public const string EnvironmentChange = "option.environment@change";
    public const string VibrationChange = "option.vibration@change";
    public const string PushNotificationChange = "option.push@change";
    public const string PreventSleepChange = "option.sleep@change";
    public const string AutoModeButtonClick = "automode.button@click";
    public const string AddMissionQueue = "mission.queue@add";
    public const string ComboAdd = "combo@add";
    public const string ComboReset = "combo@reset";
    public const string AttackPanelTouch = "attack_panel@down";
    public const string RewardWindowClose = "reward.close@click";
    public const string UpdateUI = "update_ui";
}
