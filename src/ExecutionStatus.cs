/// <summary>
/// Execution modes; Null is zero, so default-initialised values read as Null.
/// </summary>
public enum ExecutionStatus
{
    Null = 0,
    Endless = 1,
    GiftBox = 2,
    Boss = 3,
}
