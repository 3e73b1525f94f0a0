using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Registers itself in a static list while enabled; a manual shift moves every listed object on
/// the shifted side of the split.
/// </summary>
public class WorldObject : MonoBehaviour
{
	public static List<WorldObject> objectList = new List<WorldObject>();

	[HideInInspector]
	public Transform xform;

	public float radius;

	[Tooltip("The point tested against the split line, relative to the object's position.")]
	public Vector3 localOffset;

	public bool skipOnManualShift;

	void Awake()
	{
		xform = transform;
	}

	void OnEnable()
	{
		objectList.Add(this);
	}

	void OnDisable()
	{
		objectList.Remove(this);
	}

	public bool GetSide(LineSegment lineSegment)
	{
		return lineSegment.GetSide(xform.position + localOffset);
	}
}
