/// <summary>
/// Stage kinds of the main game; Main is zero and so the default.
/// </summary>
public enum MainGameStage
{
    Main = 0,
    Warp = 1,
    Event = 2,
}
