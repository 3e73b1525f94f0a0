/*
 * Holds a per-level flag that says whether the win sequence may be skipped.
 */
using UnityEngine;

public class LevelSettings : MonoBehaviour
{
	public bool allowSkipWinSequence = true;

}
