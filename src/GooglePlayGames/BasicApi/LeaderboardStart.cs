namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Values for the start parameter of the LoadScores method.
    /// </summary>
    public enum LeaderboardStart
    {
        /// <summary> Start with top scores. </summary>
        TopScores = 1,

        /// <summary> Center scores around the current player. </summary>
        PlayerCentered = 2,
    }
}
