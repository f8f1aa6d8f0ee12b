/// <summary>
/// Named string-table ids of the main game's messages.
/// </summary>
public static class GameString
{
    public const ulong RescueSuccess = 105090021;
    public const ulong TimeSlipMessage = 105090022;
    public const ulong ParameterizeColorNumber = 105090023;
}
