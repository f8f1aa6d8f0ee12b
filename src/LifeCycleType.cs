/// <summary>
/// Reset periods; infinity is zero, so it is the default value.
/// </summary>
public enum LifeCycleType
{
    infinity = 0,
    Daily = 1,
    Weekly = 2,
    Monthly = 3,
}
