/*
 * Holds a level marker reference and its text mesh, with no behavior of its own.
 */
using UnityEngine;

public class LevelLabel : MonoBehaviour
{
    public LevelMarker marker;
    public tk2dTextMesh label;

    void Start()
    {
    }
}
