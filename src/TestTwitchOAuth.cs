/*
 * Inspector checkboxes act as one-shot triggers polled in Update: sending an IRC command, opening
 * the browser on an OAuth token request, or fetching a channel's chatter list. Each flag is
 * cleared after its action starts, so ticking a box runs it once. The chatter fetch runs as a
 * coroutine that downloads JSON, pulls out the viewers list and hands it to a callback as strings.
 */
using UnityEngine;
using System.Collections;

using System;
using System.Collections.Generic;

using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using System.Linq;

public class TestTwitchOAuth : MonoBehaviour
{
    public TwitchIRC ircThing;

    public string clientID = "YOUR_CLIENT_ID";
    public string redirectURI = "http://localhost/twitch.html";
    public string scope = "chat_login";
    public string channelName = "samplechannel";
    /// <summary>
    /// The channel name fills the {0} placeholder through string.Format in GetChattersSequence.
    /// </summary>
    public string chattersURL = "https://tmi.twitch.tv/group/user/{0}/chatters";
    public string command;

    public bool sendCommand;

    public bool getToken;
    public bool getChatters;

    IEnumerator GetTokenSequence()
    {
        // The authorize page opens in the system browser after one second, and nothing here reads
        // the resulting token back.
        yield return new WaitForSeconds(1.0f);

        var url = "https://api.twitch.tv/kraken/oauth2/authorize?response_type=token" +
                  "&client_id=" + clientID +
                  "&redirect_uri=" + redirectURI +
                  "&scope=" + scope;

        Application.OpenURL(url);
    }

    void Update()
    {
        if(sendCommand)
        {
            ircThing.SendCommand(command);
            sendCommand = false;
        }

        if(getToken)
        {
            StartCoroutine(GetTokenSequence());
            getToken = false;
        }

        if(getChatters)
        {
            getChatters = false;
            GetChatters(channelName, chatters =>
            {
                Debug.Log("Random Viewer: " + chatters[Mathf.FloorToInt(chatters.Count * UnityEngine.Random.value)]);
                Debug.Log("Random Viewer: " + chatters[Mathf.FloorToInt(chatters.Count * UnityEngine.Random.value)]);
                Debug.Log("Random Viewer: " + chatters[Mathf.FloorToInt(chatters.Count * UnityEngine.Random.value)]);
            });
        }
    }

    static Action<List<string>> tl;

    public void GetChatters(string channelName, Action<List<string>> namesCallback)
    {
        StartCoroutine(GetChattersSequence(channelName, namesCallback));
    }

    IEnumerator GetChattersSequence(string channelName, Action<List<string>> namesCallback)
    {
        var request = UnityWebRequest.Get(string.Format(chattersURL, channelName));
        yield return request.Send();
        var obj = MiniJSON.JsonObject.FromJSON(request.downloadHandler.text);

        // Expects a top-level chatters object holding a viewers array, and only that viewers list
        // is passed to the callback.
        List<object> names = obj.GetObject("chatters").GetList("viewers");

        if (namesCallback != null)
        {
            namesCallback(names.Cast<string>().ToList());
        }
    }
}
