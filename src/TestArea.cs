/*
 * Debug helper that each frame tests listed transforms against the area. One with a
 * CircleCollider2D is checked as a circle of its radius, the others as points. The area is drawn
 * green when anything is inside and red otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

public class TestArea : BaseTrackedArea<GameObject>
{
    public List<Transform> testObjects;
    public bool debugDraw = true;

    void Update()
    {
        bool isSomethingInside = false;
        foreach (var testObject in testObjects)
        {
            var cc = testObject.GetComponent<CircleCollider2D>();
            if (cc == null) //This is a point
            {
                if (IsPointInside(testObject.position))
                    isSomethingInside = true;
                // Only point objects go to TrackObject; circles are tested but not tracked.
                TrackObject(testObject.position, testObject.gameObject);
            }
            else //This is a circle
            {
                if (IsCircleTouching(testObject.position, cc.radius))
                    isSomethingInside = true;
            }
        }

        if (debugDraw)
            DebugDraw(isSomethingInside ? Color.green : Color.red);
    }
}
