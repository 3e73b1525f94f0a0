/*
 * Chooses the Play Games client implementation. In the Unity editor it returns a dummy client;
 * everywhere else it returns a native client built from the given configuration and a new Android
 * client.
 */
namespace GooglePlayGames
{
    using UnityEngine;

    internal class PlayGamesClientFactory
    {
        internal static GooglePlayGames.BasicApi.IPlayGamesClient
            GetPlatformPlayGamesClient(
                GooglePlayGames.BasicApi.PlayGamesClientConfiguration config)
        {
            if (Application.isEditor)
            {
                OurUtils.Logger.d(
                    "Creating IPlayGamesClient in editor, using DummyClient.");
                return new GooglePlayGames.BasicApi.DummyClient();
            }
            else
            {
                OurUtils.Logger.d("Creating Android IPlayGamesClient Client");
                return new GooglePlayGames.Native.NativeClient(config,
                    new GooglePlayGames.Android.AndroidClient());
            }
        }
    }
}
