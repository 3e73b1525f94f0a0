/*
 * Shows each received chat message in one of two bubbles: the first when the sender's name
 * contains "test", otherwise the second.
 */
using UnityEngine;

public class TestTwitchChatBubbs : MonoBehaviour
{
    public TwitchIRC twitchIRC;
    public TestChatBubble chatBubble;
    public TestChatBubble chatBubble2;

    void Start()
    {
        twitchIRC.OnReceiveMessage += OnReceiveMessage;
    }

    public void OnReceiveMessage(string name, string msg)
    {
        if (name.Contains("test"))
        {
            chatBubble.SetMessage(msg);
        }
        else
        {
            chatBubble2.SetMessage(msg);
        }
    }
}
