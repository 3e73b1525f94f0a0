namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>
    /// The visibility state of an event.
    /// </summary>
    public enum EventVisibility
    {
        /// <summary> The event is hidden from players (default). </summary>
        Hidden = 1,

        /// <summary> The event is revealed for players to see. </summary>
        Revealed = 2
    }
}
