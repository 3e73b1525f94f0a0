/*
 * Nudges or severs ropes where a cut line crosses them. CutRopes tests each segment's side of the
 * line and, where neighbouring segments switch sides, finds the crossing and passes it to
 * HandleRopeReaction, HandleRopeCut or both. Severing moves the tail into a cloned rope that keeps
 * the far anchor, and any piece left with no anchor fades out.
 */
using System.Collections.Generic;
using UnityEngine;


public class RopeCutter : MonoBehaviour
{
    public static void CutRopes(SplitData splitData, List<Rope> ropes)
    {
        for (int i = ropes.Count - 1; i >= 0; i--)
        {
            Rope rope = ropes[i];

            if (!rope.cuttable && !rope.reactToCut)
                continue;

            // The cut line is taken at the rope's depth; its direction and start feed the side
            // test.
            LineSegment line = splitData.GetLineAtZ(rope.xform.position.z);
            float dx = line.end.x - line.start.x;
            float dy = line.end.y - line.start.y;
            float origX = line.start.x;
            float origY = line.start.y;

            bool prevSide = false;
            
            for (int j = 0; j < rope.segments.Count; j++)
            {
                Rope.RopeSegment segment = rope.segments[j];
                
                // Sign of the 2D cross product of the line direction and the vector from line
                // start to segment. Example: line (0,0) to (1,0), segment at (0.5,2) gives 1*2 -
                // 0*0.5 = 2, so true.
                bool currentSide = dx * (segment.position.y - origY) - dy * (segment.position.x - origX) > 0;

                // Skipped at j = 0 because prevSide holds no real side yet; the crossing lies on
                // the link from j-1 to j, so j-1 is the index passed on.
                if (j > 0 && currentSide != prevSide)
                {
                    Vector2 segmentPos = rope.segments[j - 1].position;
                    Vector2 nextSegmentPos = segment.position;
                    Vector3 intersection = Vector3.zero;
                    
                    if (Util.IntersectLineSegments(segmentPos, nextSegmentPos, line.start, line.end, ref intersection))
                    {
                        DebugUtil.DebugDrawCircle(intersection, 0.1f, Color.magenta, 5f);
                        
                        if (rope.reactToCut)
                            HandleRopeReaction(rope, j - 1, intersection);
                            
                        if (rope.cuttable)
                            HandleRopeCut(rope, j - 1, intersection);
                    }
                }

                prevSide = currentSide;
            }
        }
    }

    static void HandleRopeReaction(Rope rope, int intersectionIndex, Vector2 intersection)
    {
        Vector3 intersection3d = intersection;

        DebugUtil.DebugDrawCircle(intersection3d, 1f, Color.red, 10f);

        Rope.RopeSegment reactSegment = rope.segments[intersectionIndex];
        // Kicks the segment before the crossing by the jiggle force, with a separate random sign
        // on x and y.
        reactSegment.velocity += new Vector2(rope.settings.reactionJiggleForce.GetValue() *  (Random.value < 0.5f ? -1 : 1), rope.settings.reactionJiggleForce.GetValue() * (Random.value < 0.5f ? -1 : 1)); 
        
        RopeReactionEffects(rope.settings, intersection3d);
    }

    public static void RopeReactionEffects(RopeSettings settings, Vector3 worldPt)
    {
        if (settings.reactionEffectPrefab != null)
        {   
            var go = Instantiate(settings.reactionEffectPrefab, worldPt, Quaternion.identity);
            go.transform.position = worldPt;
        }
        if (settings.reactionAudio != null)
        {
            AudioLibrary.sfxPoint(settings.reactionAudio, worldPt);
        }
    }
    
    static void HandleRopeCut(Rope rope, int intersectionIndex, Vector2 intersection)
    {
        Rope.RopeSegment segment = rope.segments[intersectionIndex];
        Rope.RopeSegment nextSegment = rope.segments[intersectionIndex + 1];

        // Fraction of the crossed link before the intersection. Example: segment (0,0), next
        // (0,2), crossing (0,0.5) gives 0.25; with index 2 of 11 segments the ratio below is 2/10
        // + 0.25/11, about 0.223.
        float cutPositionWeight = (intersection - segment.position).magnitude / (nextSegment.position - segment.position).magnitude;

        // for when we cut another piece off of this rope, we need to know the ratio of rest position between all segments
        float ropeRestLengthRatio = (float)intersectionIndex / ( (float)rope.numSegments - 1 ) + cutPositionWeight * ( 1f / rope.numSegments );

        List<Rope.RopeSegment> newSegments = new List<Rope.RopeSegment>();
        float newMass = 0;
        // Moves every segment after the crossed link into the new rope's list, summing their mass.
        while (rope.numSegments > intersectionIndex + 1)
        {
            Rope.RopeSegment tempSegment = rope.segments[intersectionIndex + 1];

            newMass += tempSegment.mass;
            newSegments.Add(tempSegment);
            rope.segments.RemoveAt(intersectionIndex + 1);
            rope.numSegments--;
        }

        newMass -= segment.mass;
        if (newMass < 0)
            newMass = 0;

        // The old rope now ends at the crossing: its last link is scaled by the weight and an end
        // segment is added there with the near segment's velocity, force and mass.
        rope.segments[rope.segments.Count - 1].springLength *= cutPositionWeight;
        rope.segments.Add(new Rope.RopeSegment(intersection, rope.SpringLength * cutPositionWeight, segment.velocity, segment.force, segment.mass));
        rope.numSegments++;

        // The new rope starts at the same point with the remaining share of spring length and the
        // far segment's state.
        newSegments.Insert(0, new Rope.RopeSegment(intersection, rope.SpringLength * (1f - cutPositionWeight), nextSegment.velocity, nextSegment.force, nextSegment.mass));

        for (int i = 0; i < newSegments.Count; i++)
        {
            Rope.RopeSegment tempSegment = newSegments[i];
            tempSegment.force = Vector2.zero;
            tempSegment.velocity = Vector2.zero;
        }


        GameObject newGO = Instantiate(rope.gameObject, intersection, Quaternion.identity) as GameObject;
        Rope newRope = newGO.GetComponent<Rope>();


        newRope.needsWarmup = false; // prevent slow startup for the rope on the ground :v
        newRope.RuntimeInit(newSegments);
        newRope.SetAnchor(null); //auto-destroy this rope since it's got no anchor for now
        // The clone takes over the old rope's far anchor, so the old rope drops it below.
        newRope.SetOppositeAnchor(rope.oppositeAnchor);

        newRope.cuttable = false;
        newRope.isCutSegment = true;

        rope.SetOppositeAnchor(null);
        rope.ropeRenderer.OnCut(newRope.ropeRenderer, ropeRestLengthRatio);

        // A remainder of three or fewer segments also loses its anchor and can no longer be cut.
        if (rope.numSegments <= 3)
        {
            rope.SetAnchor(null); //auto-destroy this rope since it's got no anchor for now

            rope.cuttable = false;
            rope.isCutSegment = true;
        }

        DestroyIfUnattached(rope);
        DestroyIfUnattached(newRope);
    }

    static void DestroyIfUnattached(Rope rope)
    {
        if (rope.anchor == null && rope.oppositeAnchor == null)
        {
            rope.StartDestroying(rope.settings.destroyFadeTime);
        }
    }
}
