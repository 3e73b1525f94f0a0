/*
 * Pressure-plate switch: entering activates it and plays the engage sound, and leaving deactivates
 * it and plays the disengage sound. ShowState tweens the button top to its pressed offset or back
 * to rest. On a moving platform it tweens the offset relative to the platform; otherwise it tweens
 * the world position measured from the spot recorded in Start.
 */
using UnityEngine;

public class FloorSwitchArea : SwitchArea
{
    public SplittableMesh buttonTop;
    public Vector3 buttonPressOffset;
    public SuperSimpleTweenSettings buttonPressTween;
    private Vector3 buttonTopOriginalPosition;

    public bool playLoopWhenActive = true;

	protected void Start () 
	{
        buttonTopOriginalPosition = buttonTop.xform.position;
	}

	protected override void OnEnter()
	{
        Activate();
        buttonTop.SFXTrigger(AudioLibrary.instance.buttonEngage);
    }

    protected override void OnExit()
	{
        Deactivate();
        buttonTop.SFXTrigger(AudioLibrary.instance.buttonDisengage);
    }

    protected override void ShowState (bool val)
    {
        Vector3 offset = val ? buttonPressOffset : Vector3.zero;
        Vector3 newPos = buttonTopOriginalPosition + offset;
        if (buttonTop.movingPlatform != null)
        {
            buttonTop.movingPlatform.TweenLocalOffset(offset, buttonPressTween.duration, buttonPressTween.easeType);
        }
        else
        {
            buttonTop.TweenPosition(newPos, buttonPressTween.duration, buttonPressTween.easeType, true);
        }
    }
}
