using UnityEngine;

/// <summary>
/// Duplicates the sharedMaterial associated with a MeshRenderer so that materials can't leak between instances;
/// </summary>
public class MaterialDuplicator : MonoBehaviour 
{
    void Awake()
    {
        var mr = GetComponent<MeshRenderer>();
        if (mr != null)
        {
            // A fresh copy of sharedMaterial keeps edits here from reaching other renderers using
            // the same asset.
            mr.material = new Material(mr.sharedMaterial);
        }
    }
}
