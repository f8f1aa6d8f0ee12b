/// <summary>
/// Named string-table ids for OMTUtility.GetGameString.
/// </summary>
public static class StringDataIndex
{
    /// <summary>
    /// Ids run consecutively from 105090001 to 105090008, one per lobby or popup text; the
    /// format-string ids in StringFormatDataIndex continue the same range from 105090011.
    /// </summary>
    public const ulong OMT_MAINLOBBY_ADS_COUNT_EXCEED = 105090001;
    public const ulong OMT_MAINLOBBY_LUNREADY_BTN_TEXT = 105090002;
    public const ulong OMT_MAINLOBBY_SELECETED_BTN_TEXT = 105090003;
    public const ulong OMT_MAINLOBBY_SELECT_BTN_TEXT = 105090004;
    public const ulong OMT_MAINLOBBY_TODAY_REWARD_MESSAGE = 105090005;
    public const ulong OMT_POPUP_VIDEOAD_SHOW_FAIL = 105090006;
    public const ulong OMT_POPUP_VIDEOAD_SKIP = 105090007;
    public const ulong REWARDED_SUCCESS = 105090008;
}
