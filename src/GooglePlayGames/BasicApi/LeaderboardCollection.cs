namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Possible values for the collection parameter of the Leaderboards.LoadScores call.
    /// </summary>
    public enum LeaderboardCollection
    {
        /// <summary> Public leaderboard. </summary>
        Public = 1,

        /// <summary> Social leaderboard. </summary>
        Social = 2
    }
}
