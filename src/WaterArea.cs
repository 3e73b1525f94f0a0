/*
 * Force area for WalkyDudes that sets their in-water flag on entry and exit and splashes when the
 * flag changes. It pushes each occupant on every call, with full force when the centre is inside
 * or a scaled surface force otherwise. A count of calls spent deep decides whether surfacing also
 * splashes.
 */
using UnityEngine;
using PathologicalGames;

public class WaterArea : ForceArea
{
    public GameObject splashEffect;

    public float surfaceForceScaler = 0.5f;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void ObjectEntered(WalkyDude obj)
    {
        base.ObjectEntered(obj);

        bool wasInWater = obj.isInWater;

        obj.SetInWater(true);

        // A critter still in its level-start state and nearly at rest, below 0.1, enters without a
        // splash.
        bool nosplash = (obj.currentState is CritterLevelStartState) && (obj.body.velocity.magnitude < 0.1f);

        // Splashes only when this call actually turned the flag on.
        if (obj.isInWater && (!wasInWater) && !nosplash)
            MakeSplash(obj.body);
    }

    protected override void ObjectExited(WalkyDude obj)
    {
        base.ObjectExited(obj);

        bool wasInWater = obj.isInWater;

        obj.SetInWater(false);

        if (!obj.isInWater && wasInWater)
            MakeSplash(obj.body, false);
    }

    protected override void ObjectInside(WalkyDude obj)
    {
        Vector2 finalForce = force;

        if (IsPointInside(obj.xform.position))
        {
            obj.deepInWater++;
        }
        else
        {
            // With a force of (0, 10) and the default 0.5, the surface push is (0, 5).
            finalForce *= surfaceForceScaler;

            //  Splash when surfacing after being deep in the water for more than 20 frames.
            if (obj.deepInWater > 20)
                MakeSplash(obj.body, false);

            obj.deepInWater = 0;
        }

        obj.body.AddForce(finalForce, forceMode);
    }

    public void MakeSplash(Rigidbody2D body, bool entering = true)
    {
        WalkyDude critter = body.GetComponent<WalkyDude>();

        if (entering)
            critter.SFXTrigger(critter.soundConfig.critterSpashBig);
        else
            critter.SFXTrigger(critter.soundConfig.critterSpashSmall);

        Vector3 startPosition = body.transform.position;
        startPosition = GetClosestPointToArea(startPosition);
        // The effect spawns at the nearest point on the area, turned to the velocity angle plus 90
        // degrees on entry or minus 90 on exit.
        Instantiate(splashEffect, startPosition, Quaternion.AngleAxis(body.velocity.VectorToDeg() + 90 * (entering ? 1 : -1) , Vector3.forward));
    }
}
