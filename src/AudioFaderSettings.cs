/*
 * Asset that holds the tween settings for audio fade-in and fade-out.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AudioFaderSettings", menuName = "SplitterCritters/AudioFaderSettings", order = 5)]
public class AudioFaderSettings : ScriptableObject
{
    public SimpleTweenSettings fadeInTween;
    public SimpleTweenSettings fadeOutTween;
}
