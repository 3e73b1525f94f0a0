/*
 * Platform hooks for the games client: load player stats through a native API client pointer and
 * status callback, and create token clients and platform configurations.
 */
using GooglePlayGames.Native.PInvoke;

namespace GooglePlayGames
{
    using System;
    using GooglePlayGames.BasicApi;

    internal interface IClientImpl
    {
        void GetPlayerStats(IntPtr apiClientPtr, System.Action<CommonStatusCodes, PlayerStats> callback);

        TokenClient CreateTokenClient(string playerId, bool reset);

        PlatformConfiguration CreatePlatformConfiguration();
    }
}
