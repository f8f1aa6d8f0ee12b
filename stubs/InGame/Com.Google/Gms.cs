// Stand-in for Com.Google.Android.Gms (the Java Play services API bound for Unity): types built on src's Result and Stats_LoadPlayerStatsResult.
namespace Com.Google.Android.Gms.Common.Api
{
    /// <summary>
    /// A result that a Play services call delivers later.
    /// </summary>
    public class PendingResult<R> where R : Result
    {
    }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    using Com.Google.Android.Gms.Common.Api;

    /// <summary>
    /// The result of loadPlayerStats: a status and the stats.
    /// </summary>
    public class Stats_LoadPlayerStatsResultObject : Stats_LoadPlayerStatsResult
    {
        private readonly Status _status;
        private readonly PlayerStats _playerStats;

        public Stats_LoadPlayerStatsResultObject(Status status, PlayerStats playerStats)
        {
            _status = status;
            _playerStats = playerStats;
        }

        public PlayerStats getPlayerStats()
        {
            return _playerStats;
        }

        public Status getStatus()
        {
            return _status;
        }
    }
}
