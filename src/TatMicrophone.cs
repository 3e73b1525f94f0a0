/*
 * Keeps an AudioSource on its GameObject and, each frame, compares micEnabled against the
 * recording flag, calling StartRecording when the mic is switched on and EndRecording when it is
 * switched off while recording.
 */
using UnityEngine;

public class TatMicrophone : MonoBehaviour
{
    private AudioSource source;

    public bool micEnabled;
    private bool recording;

    void Start()
    {
        source = GetComponent<AudioSource>();
        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
        }
    }

    void Update()
    {
        if (!recording)
        {
            if (micEnabled)
            {
                StartRecording();
            }
        }
        else
        {
            if (!micEnabled)
            {
                EndRecording();
            }
        }
    }




    private void StartRecording()
    {
        Debug.LogWarning("TAT - microphone is commented out!");
    }

    private void EndRecording()
    {
    }
}
