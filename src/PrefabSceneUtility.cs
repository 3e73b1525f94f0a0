/*
 * Edit-mode component holding a static debugLog flag that defaults to true.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PrefabSceneUtility : MonoBehaviour
{

    public static bool debugLog = true;
}
