namespace GooglePlayGames
{
    using System;
    using GooglePlayGames.BasicApi;

    /// <summary>
    /// Gives tokens and the email for an already authenticated player. The email is available both
    /// as a direct return and through a callback with a status code. The ID token arrives only
    /// through its callback.
    /// </summary>
    internal interface TokenClient
    {
        void SetRationale(string rationale);

        /// <summary>
        /// Gets the OAuth access token of the player account that is already authenticated.
        /// </summary>
        /// <returns>The OAuth access token.</returns>
        string GetAccessToken();

        /// <summary>
        /// Gets the OpenId Connect ID Token that is associated with this player.  This
        /// is generally consumed by a remote service in lieu of a server auth code, or
        /// may be used in conjunction with <see cref="GetAccessToken"/> to communicate
        /// with a remote service.
        /// </summary>
        /// <param name="serverClientId">OAuth 2.0 Client Id for the remote service.</param>
        /// <param name="idTokenCallback">Callback to be invoked after ID token is
        /// returned from the server.</param>
        /// <remarks>It is insufficient to simply authenticate the PGS account.  You must also
        /// exchange the token for an ID token which is granted when you specify an explicit OAuth
        /// 2.0 client ID for a server at the time when you fetched the server auth code.</remarks>
        void GetIdToken(string serverClientId, Action<string> idTokenCallback);

        /// <summary>
        /// Gets the email address of the Player.
        /// </summary>
        /// <returns>The email address.</returns>
        string GetEmail();

        /// <summary>
        /// Gets the email address of the Player.
        /// </summary>
        /// <param name="callback">Callback to be invoked when email address is resolved.</param>
        void GetEmail(Action<CommonStatusCodes, string> callback);
    }
}
