// Stand-in for Com.Google.Android.Gms (the Java Play services API bound for Unity): the types that the fragments in src/Com name.
namespace Com.Google.Android.Gms.Common.Api
{
    /// <summary>
    /// A connection to Google Play services.
    /// </summary>
    public class GoogleApiClient
    {
    }

    /// <summary>
    /// The status of a Play services call.
    /// </summary>
    public class Status
    {
    }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    /// <summary>
    /// The player's statistics.
    /// </summary>
    public interface PlayerStats
    {
    }
}
