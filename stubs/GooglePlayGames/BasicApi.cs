// Stand-in for GooglePlayGames (Google Play Games plugin for Unity): the plugin types that the fragments in src/GooglePlayGames name.
namespace GooglePlayGames
{
    /// <summary>
    /// The native platform configuration made from a PlayGamesClientConfiguration.
    /// </summary>
    public interface PlatformConfiguration
    {
    }

    /// <summary>
    /// The native client that fetches id tokens and auth codes.
    /// </summary>
    public interface TokenClient
    {
    }
}

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Google Play services status codes, as the native API numbers them.
    /// </summary>
    public enum CommonStatusCodes
    {
        Success = 0,
        SignInRequired = 4,
        NetworkError = 7,
        InternalError = 8
    }

    /// <summary>
    /// Status of an events or stats request.
    /// </summary>
    public enum ResponseStatus
    {
        Success = 1,
        SuccessWithStale = 2,
        InternalError = -2,
        NotAuthorized = -3,
        Timeout = -5
    }

    /// <summary>
    /// The player's statistics from Play Games.
    /// </summary>
    public class PlayerStats
    {
    }
}

namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>
    /// One Play Games event.
    /// </summary>
    public interface IEvent
    {
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>
    /// A multiplayer invitation.
    /// </summary>
    public class Invitation
    {
    }
}
