namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// A leaderboard collection. Type of collection. Collections are an enum that defines the type of
    /// a non-daily leaderboard. Currently is has two defined collections:
    /// <ul>
    /// <li> <c>PUBLIC</c> - A public score. This is the classic leaderboard of top skilled gamers.
    /// <li> <c>SOCIAL</c> - A social score that is limited to people the player is connected to.
    /// </ul>
    /// Note that this can be passed into the GUI methods to set the initial tab the user sees when the
    /// leaderboard is shown but that does not affect the data retrieved from the score objects.
    /// </summary>
    public enum LeaderboardCollection
    {
        /// <summary>
        /// Numbering starts at 1, so default(LeaderboardCollection) is 0 and names neither Public
        /// nor Social. Set it explicitly.
        /// </summary>
        Public = 1,
        Social = 2,
    }
}
