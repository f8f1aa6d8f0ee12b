namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Where the first entry of a loaded leaderboard page starts.
    /// </summary>
    public enum LeaderboardStart
    {
        /// <summary>
        /// Numbering starts at 1, so a zero default names no start point.
        /// </summary>
        TopScores = 1,
        PlayerCentered = 2,
    }
}
