/*
 * Component holding only an integer hiddenChildren field, tagged InspectorReadOnly.
 */
using UnityEngine;

public class HideAllChildren : MonoBehaviour
{
    [InspectorReadOnly]public int hiddenChildren;
}
