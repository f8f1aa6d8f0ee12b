namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// The time span of a leaderboard.
    /// </summary>
    public enum LeaderboardTimeSpan
    {
        /// <summary>
        /// Numbering starts at 1, so a zero default names no time span.
        /// </summary>
        Daily = 1,
        Weekly = 2,
        AllTime = 3,
    }
}
