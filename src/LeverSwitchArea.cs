/*
 * Lever switch flipped by pressing E while inside; it starts in the initiallyActive state and
 * shows its state by making one of the two lever meshes visible. Entering or leaving alone does
 * nothing.
 */
using UnityEngine;

public class LeverSwitchArea : SwitchArea
{
    public SplittableMesh onLever;
    public SplittableMesh offLever;
    public bool initiallyActive;

    void Start()
    {
        isActivated = initiallyActive;
        ShowState(isActivated);
    }

    protected override void OnEnter()
    {

    }

    protected override void OnExit()
    {

    }

    protected override void ShowState(bool val)
    {
        onLever.IsVisible = val;
        offLever.IsVisible = !val;
    }

    void Update()
    {
        if (isInside && Input.GetKeyDown(KeyCode.E))
        {
            SetActivated(!isActivated);
        }
    }
}
