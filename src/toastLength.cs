/// <summary>
/// Toast durations; SHORT is 0 and so the default, LONG is 1.
/// </summary>
public enum toastLength
{
    LENGTH_LONG = 1,
    LENGTH_SHORT = 0,
}
