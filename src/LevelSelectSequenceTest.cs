/*
 * Holds an entry sequence type and target marker, and runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LevelSelectSequenceTest : MonoBehaviour 
{
	public LevelSelectController.EntrySequenceType _testEntrySequenceType;
	public LevelMarker _testEntrySequenceTarget;
}
