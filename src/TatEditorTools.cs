/*
 * An empty ScriptableObject asset type, created from the Tat menu and referenced by TatConfig.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "TatEditorTools", menuName = "Tat/TatEditorTools", order = 2)]
public class TatEditorTools : ScriptableObject
{
}
