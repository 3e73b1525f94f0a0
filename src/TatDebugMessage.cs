/*
 * Holds one debug log entry: its text, when it was made, and optional links to the sound object
 * and game object it concerns.
 */
using UnityEngine;

[System.Serializable]
public struct TatDebugMessage
{
	public string message;
	public float timeStamp;
	public TatSoundObject soundObject;
	public GameObject gameObject;

    public TatDebugMessage(string text, float timestampInput = -1, TatSoundObject soundObjectReference = null, GameObject gameObjectReference = null)
    {
        message = text;
        // Passing TatUtil.INVALID stamps the message with TatUtil.Timestamp() at construction
        // instead.
        if (timestampInput != TatUtil.INVALID) timeStamp = timestampInput;
        else timeStamp = TatUtil.Timestamp();
        soundObject = soundObjectReference;
        gameObject = gameObjectReference;
    }
}
