namespace GooglePlayGames.BasicApi.Nearby
{
    /// <summary>
    /// Implement this interface to listen for found or lost endpoints via scanning.
    /// </summary>
    public interface IDiscoveryListener
    {
        /// <summary>
        /// Raised when a remote endpoint is discovered.
        /// </summary>
        /// <param name="discoveredEndpoint">Locally cached copy of the details of the endpoint
        /// that was discovered.</param>
        void OnEndpointFound(EndpointDetails discoveredEndpoint);

        /// <summary>
        /// Raised when a remote endpoint has been lost.
        /// </summary>
        /// <param name="lostEndpointId">Lost endpoint identifier.</param>
        void OnEndpointLost(string lostEndpointId);
    }
}
