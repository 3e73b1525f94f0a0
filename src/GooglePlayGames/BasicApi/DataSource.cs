namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// The source for quest and event data.
    /// <code>
    /// ReadCacheOrNetwork</code> -> read from cache, if the data is absent or expired fetch
    /// it from the network <code> ReadNetworkOnly</code> -> Fetch from the network only
    /// </summary>
    public enum DataSource
    {
        /// <summary>
        /// ReadCacheOrNetwork is the first value, 0, so it is what an unset DataSource field holds.
        /// </summary>
        ReadCacheOrNetwork,
        ReadNetworkOnly
    }
}
