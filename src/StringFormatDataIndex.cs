/// <summary>
/// Named ids of format strings for OMTUtility.GetGameStringFormat.
/// </summary>
public static class StringFormatDataIndex
{
    public const ulong ITEM_QUANTITY = 105090011;
    public const ulong TIMELEFTFORREWARDVIDEOCOUNTRESET = 105090012;
    public const ulong YOU_GOT_ITEM = 105090013;
}
