/// <summary>
/// String-table ids named after their number, for OMTUtility.GetGameString.
/// </summary>
public static class StringKey
{
    public const ulong STRING_ID_100010019 = 100010019;
    public const ulong STRING_ID_100010124 = 100010124;
    public const ulong STRING_ID_100010134 = 100010134;
    public const ulong STRING_ID_105000148 = 105000148;
}
