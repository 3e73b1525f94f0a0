namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>
    /// Callback invoked when a match has been found. The callback
    /// receives the match and a bool. If shouldLaunchAutomatically is true,
    /// the match was auto-matched and the match may be launched immediately, by
    /// assuming player has already dealt with the waiting room.  If shouldLaunchAutomatically
    /// is false than the player needs to be shown a waiting room to finalize arrangements
    /// and the player accepting the match has not yet assumed a spot in the waiting room.
    /// </summary>
    public delegate void MatchDelegate(TurnBasedMatch match, bool shouldAutoLaunch);
}
