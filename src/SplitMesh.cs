/*
 * Holds the renderer, collider and transform references for one piece of split geometry and resets
 * its SplittableMesh for reuse. PoolReset, also run from Awake, clears physics and children and
 * re-enables and shows the mesh. DynamicReset clears only physics, children and ignoreVisuals.
 * RecalculateBounds skips visual bounds when visuals are ignored, then rebuilds the bounding
 * circle and clears the convex hull.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;


public class SplitMesh : MonoBehaviour
{
    public MeshFilter meshFilter;
    public MeshRenderer meshRenderer;

    public SplittableMesh splittableMesh;
    public Transform xform;
    public EdgeCollider2D edgeCollider;

    [NonSerialized]
    public bool _isFromPhysicsPool;

    public SplittableMesh parentObject;
    public GameObject parent;
    public GameObject gameObject;

    public MeshBuilder meshBuilder;

    void Awake()
    {
        PoolReset();
    }

    public void OnCreated()
    {
    }

    public void RecalculateBounds()
    {
        if (!splittableMesh.ignoreVisuals)
        {
            meshBuilder.RecalculateBounds();
        }
        splittableMesh.GenerateBoundingCircle();
        splittableMesh.convexHull = null;
    }

    public void PoolReset()
    {
        if (splittableMesh.hasPhysics)
        {
            splittableMesh.ClearPhysics();
        }

        splittableMesh.children.Clear();
        splittableMesh.enabled = true;
        splittableMesh.ignoreVisuals = false;
        splittableMesh.IsVisible = true;
    }

    public void DynamicReset()
    {
        if (splittableMesh.hasPhysics)
        {
            splittableMesh.ClearPhysics();
        }

        splittableMesh.ignoreVisuals = false;
        splittableMesh.children.Clear();
    }
}
