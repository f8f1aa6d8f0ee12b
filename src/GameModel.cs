using thelab.mvc;

/// <summary>
/// The game's model base: gives every scene model the shared game tables and the user.
/// </summary>
public class GameModel : Model
{
    /// <summary>
    /// The game tables (GameData singleton).
    /// </summary>
    public GameData GameData
    {
        get { return GameData.Instance; }
    }

    /// <summary>
    /// The signed-in user (User singleton).
    /// </summary>
    public User User
    {
        get { return User.Instance; }
    }
}

/// <summary>
/// A GameModel whose app is of the given application type.
/// </summary>
public class GameModel<T> : GameModel where T : BaseApplication
{
    public new T app
    {
        get { return (T)base.app; }
    }
}
