using UnityEngine;

/// <summary>
/// Keeps a captured critter idle inside its capsule. smesh is the terrain it stands on: the
/// capsule only lets the critter go while that terrain is not split.
/// </summary>
public class CritterPrisonState : CritterAIState {
    public SplittableMesh smesh;

    public CritterPrisonState() { }
    public override void Enter() {
        dude.leftMotor = false;
        dude.rightMotor = false;
        dude.PlayIdleAnim();
        dude.meshRenderer.sortingOrder = config.prisonSortOrder;

        RaycastHit2D hit = Physics2D.Raycast(dude.xform.position, Vector2.down, float.PositiveInfinity, config.layerMask.value);
        smesh = hit.collider.GetComponent<SplittableMesh>().rootSplittableMesh;
    }
    public override void Exit() {
        dude.meshRenderer.sortingOrder = dude.defaultSortingOrder;
    }
}
