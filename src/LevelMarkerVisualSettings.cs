/*
 * A ScriptableObject asset of shared tuning for level markers: colors, ring sizes, interaction
 * values and their tweens, animation curves and planet-reveal timing. Because it is an asset, many
 * markers can reference one set of values. New copies are made from the Create menu entry given in
 * the attribute.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "LevelMarkerVisualSettings", menuName = "SplitterCritters/LevelMarkerVisualSettings", order = 2)]
public class LevelMarkerVisualSettings : ScriptableObject
{
    public Color defaultInactiveColor;

    public Color ringOpenColor;

    public float ringClosedRadius;
    public float ringOpenRadius;
    public float ringWidth;

    public float hoverValue = 1.2f;
    public float pressValue = 1.3f;
    public float clickValue = 1.6f;

    public Vector3 innerClosedScale;
    public Vector3 innerOpenScale;

    public AnimationCurve labelAlphaCurveOne;
    public AnimationCurve labelAlphaCurveTwo;
    public AnimationCurve openValueCurve;
    public SineWaveSettings pulseSineWave;

    public SuperSimpleTweenSettings hoverTween;
    public SuperSimpleTweenSettings pressTween;
    public SuperSimpleTweenSettings releaseTween;
    public SuperSimpleTweenSettings clickTween;

    public SuperSimpleTweenSettings planetRevealTween = new SuperSimpleTweenSettings(0.5f, GoEaseType.BackOut);
    public float planetRevealDelay = 0.15f;
}
