/*
 * Sends a world-space tap to every tappable object in range, not just the first hit. Wobblers and
 * the spaceship are tested against their mesh bounding circles in unsplit space. Ropes are tested
 * by the closest point on their segments, and critters by distance from their centers.
 */
using UnityEngine;

public class TapObjectSystem
{
    public static void TapNearbyObjects(Vector3 tapWorldPos)
    {
        var unsplitTapPos = GameController.instance.splitManager.GetUnsplitPosition(tapWorldPos);

        // check wobblers
        foreach (var wobbler in ObjectRegistry.wobblers)
        {
            if (Nearby(wobbler.splittableMesh, unsplitTapPos))
                wobbler.GetTapped();
        }
        // Null-checked here although the instance was already dereferenced above.
        var spaceship = GameController.instance != null ? GameController.instance.spaceship : null;
        if (spaceship != null && spaceship.gameObject.activeInHierarchy && Nearby(spaceship.splittableMesh, unsplitTapPos))
            spaceship.wobbler.GetTapped();

        // check ropes
        foreach (var rope in ObjectRegistry.ropes)
        {
            if (!rope.reactToTap)
                continue;
            if (rope.numSegments < 2) continue;
            int segmentIndex = -1;
            var tapPoint = rope.GetClosestPoint(tapWorldPos, out segmentIndex);
            // A tap counts within 1 world unit of the nearest rope point.
            if (segmentIndex != -1 && Vector2.Distance(tapPoint, tapWorldPos) < 1)
            {
                rope.GetTapped(segmentIndex, tapWorldPos);
            }
        }


        var critters = ObjectRegistry.allCritters;
        for(int i=0; i<critters.Count; i++)
        {
            var critter = critters[i];
            if (critter.isDead) continue;
            var sqrMag = Vector2.SqrMagnitude(critter.xform.position - tapWorldPos);
            // Compares squared distances, so a tap counts within about 1.58 radii (the square root
            // of 2.5). For a radius-1 critter that is about 1.58 units.
            var maxSqrDistance = critter.radius * critter.radius * 2.5f; // uses square of radius because this calculation is cheaper
            if (sqrMag > maxSqrDistance) continue;
            if (!critter.CanBeTapped) continue;
            critter.GetTapped();
        }
    }

    /// <summary>
    /// Tests the tap against the bounding circle, offset by the mesh's unsplit position. The caller
    /// has already converted the tap to unsplit space.
    /// </summary>
    private static bool Nearby(SplittableMesh splittableMesh, Vector2 tapPos)
    {
        var meshOrigin = (Vector2)splittableMesh.unsplitPosition;
        var dist = Vector2.Distance(meshOrigin + splittableMesh.boundingCircleCenter, tapPos);
        if (dist < splittableMesh.boundingCircleRadius)
            return true;
        return false;
    }
}
