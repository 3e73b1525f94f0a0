/*
 * Holds editor-set references for building a power wire: its end nodes, prefabs for wire parts,
 * the wire list and a simulation flag.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class WiringConfig : MonoBehaviour
{
    public GameObject startNode;
    public Transform endNodeContainer;
    public GameObject endNode;
    public GameObject wirePrefab;
    public GameObject wireNodePrefab;
    public GameObject ropeAnchorPrefab;
    public List<PowerWire> wires = new List<PowerWire>();
    public bool simulateWires = true;
}
