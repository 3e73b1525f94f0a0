using UnityEngine;

/// <summary>
/// Put this on the camera; enabling it registers its transform as the listener that SoundKit
/// positional audio measures against.
/// </summary>
public class AudioListenerHelper : MonoBehaviour
{
    //this keeps a reference to the audioListenerTransform
    //it also stores a copy of default positional audio properties, to save typing

    public float innerRadius = 20;
    public float outerRadius = 200;
    public float panWidth = 200;

    void OnEnable()
    {
        AudioLibrary.audioListenerTransform = transform;
        // These radii are static, so every SoundKit sound shares the values of whichever helper
        // was enabled last.
        UpdateDefaultProps();
    }

    void UpdateDefaultProps()
    {
        SoundKit.SKSound.LISTENER_INNER_RADIUS = innerRadius;
        SoundKit.SKSound.LISTENER_OUTER_RADIUS = outerRadius;
        SoundKit.SKSound.PAN_WIDTH = panWidth;
    }


}
