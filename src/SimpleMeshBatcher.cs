/*
 * Empty component that requires a MeshFilter and a MeshRenderer on its object.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class SimpleMeshBatcher : MonoBehaviour
{
}
