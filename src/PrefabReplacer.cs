/*
 * On Awake, spawns the prefab under the same parent with this object's rotation. It is placed at
 * world origin when forceZeroPosition is set.
 */
using UnityEngine;

public class PrefabReplacer : MonoBehaviour 
{
    public GameObject prefab;
    public bool forceZeroPosition = true;

    // Use this for initialization
    void Awake() 
    {
        var xform = transform;
        
        if (forceZeroPosition)
        {
            xform.position = Vector3.zero;
        }

        Instantiate(prefab, xform.position, xform.rotation, xform.parent);
    }
}
