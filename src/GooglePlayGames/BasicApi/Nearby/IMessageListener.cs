namespace GooglePlayGames.BasicApi.Nearby
{
    /// <summary>
    /// Interface listening for data from remote endpoints.
    /// </summary>
    public interface IMessageListener
    {
        /// <summary>
        /// Raised when data is received from a remote endpoint.
        /// </summary>
        /// <param name="remoteEndpointId">Remote endpoint identifier.</param>
        /// <param name="data">Data.</param>
        /// <param name="isReliableMessage">If set to <c>true</c> is reliable message.</param>
        void OnMessageReceived(string remoteEndpointId, byte[] data, bool isReliableMessage);

        /// <summary>
        /// Raised when a remote endpoint is disconnected.
        /// </summary>
        /// <param name="remoteEndpointId">Remote endpoint identifier.</param>
        void OnRemoteEndpointDisconnected(string remoteEndpointId);
    }
}
