/*
 * Keeps a camera-bounds shape at a fixed local depth, both in the editor and in play, and hides
 * its mesh once the game runs so it is seen only while editing.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraBounds : MonoBehaviour
{
    private MeshRenderer meshRenderer;

    private MeshFilter meshFilter;

    void Start()
    {
        ForceZ();
        if (Application.isPlaying) DisableMeshRenderer();
    }

    private void ForceZ()
    {
        if (forceZ)
        {
            Vector3 newPos = transform.localPosition;
            newPos.z = forceZvalue;
            transform.localPosition = newPos;
        }
    }

    private void DisableMeshRenderer()
    {
        if (meshRenderer == null) meshRenderer = GetComponent<MeshRenderer>();
        // The material and mesh references are dropped as well, not just the rendering disabled.
        if (meshRenderer != null) { meshRenderer.enabled = false; meshRenderer.sharedMaterial = null; }
        if (meshFilter == null) meshFilter = GetComponent<MeshFilter>();
        if (meshFilter != null) { meshFilter.sharedMesh = null; }
    }

    public bool forceZ = true;
    public float forceZvalue = -0.05f;
}
