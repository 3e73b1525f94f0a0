/*
 * Signs the player in to Google Play Games through Unity's Social API. TitleLogin tries a login
 * unless GameModel records that the player signed out. Login reports true at once if the local
 * user is already authenticated. Otherwise LoginAndroid configures and activates the Play Games
 * platform once per run, authenticates, and passes the result to the optional callback.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialUtil
{
    public static void TitleLogin()
    {
        var shouldSilentLogin = true;

        if (GameModel.instance.SignedOut)
        {
            shouldSilentLogin = false;
        }

        if (shouldSilentLogin)
        {
            Login();
        }
    }

    public static void Login(System.Action<bool> callback = null)
    {
        if (Social.localUser != null && Social.localUser.authenticated)
        {
            if (callback != null)
            {
                callback(true);
            }
            return;
        }
        LoginAndroid(callback);
    }

    static bool androidActive = false;

    private static void LoginAndroid(System.Action<bool> callback)
    {
        if (!androidActive)
        {
            // The platform is built with saved games enabled and activated only on the first call,
            // guarded by androidActive.
            var config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
                .EnableSavedGames()
                .Build();
            GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
            GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = false;
            GooglePlayGames.PlayGamesPlatform.Activate();
            androidActive = true;
        }

        Debug.Log("GPGS authenticating...");

        if (Social.localUser != null)
        {
            Social.localUser.Authenticate((success) =>
            {
                // On success, saved games are initialised and achievements rechecked; on failure,
                // SignedOut is set, which makes later TitleLogin calls skip the login.
                if (success)
                {
                    Debug.Log("GPGS authenticate success.");
                    GPSavedGameUtil.Init();
                    CheckAchievements();
                }
                else
                {
                    Debug.Log("GPGS authenticate failure.");
                    GameModel.instance.SignedOut = true;
                }

                if (callback != null)
                {
                    callback(success);
                }
            });
        }
        else
        {
            // Without a local user the callback still runs, with false.
            Debug.LogError("No social user available!");
            if (callback != null)
            {
                callback(false);
            }
        }
    }

    public static void CheckAchievements()
    {
		GameModel.instance.CheckAllAchievements ();
    }
}
