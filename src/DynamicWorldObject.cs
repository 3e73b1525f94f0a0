/*
 * Registers each enabled instance in a static list that other code can iterate. It records its
 * local position at Awake as the unsplit position and takes its radius from a CircleCollider2D
 * when one is present.
 */
using UnityEngine;
using System.Collections.Generic;

public class DynamicWorldObject : MonoBehaviour
{
    [HideInInspector]
    public Transform xform;

    public float radius;

    public static FastList<DynamicWorldObject> dynamicObjectList = new FastList<DynamicWorldObject>(16);

    [System.NonSerialized]
    public Vector3 unsplitLocalPosition;

    [System.NonSerialized]
    public bool isEnabled = false;

    public bool runInFixedUpdate = true;

    void Awake()
    {
        xform = transform;
        unsplitLocalPosition = xform.localPosition;

        if (GetComponent<CircleCollider2D>() != null)
            radius = GetComponent<CircleCollider2D>().radius;
    }

    public bool GetSide(LineSegment lineSegment)
    {
        // The side is tested with the world position.
        return lineSegment.GetSide(xform.position);
    }

    void OnEnable()
    {
        dynamicObjectList.Add(this);
        isEnabled = true;
    }

    void OnDisable()
    {
        dynamicObjectList.Remove(this);
        isEnabled = false;
    }
}
