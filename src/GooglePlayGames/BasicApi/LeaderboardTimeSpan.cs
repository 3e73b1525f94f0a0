namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Possible values for the timeSpan parameter of the
    /// GooglePlayGames.Leaderboards.LoadScores call.
    /// </summary>
    public enum LeaderboardTimeSpan
    {
        /// <summary> The daily leaderboard. </summary>
        Daily = 1,

        /// <summary> The weekly leaderboard. </summary>
        Weekly = 2,

        /// <summary> The all-time leaderboard. </summary>
        AllTime = 3
    }
}
