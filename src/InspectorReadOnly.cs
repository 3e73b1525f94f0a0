/*
 * Empty PropertyAttribute used as a marker on fields such as hiddenChildren.
 */
using UnityEngine;

public class InspectorReadOnly : PropertyAttribute {
}
