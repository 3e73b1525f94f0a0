/*
 * Links an object to a LaserOutlet through one serialized reference.
 */
using UnityEngine;

public class LaserOutletTarget : MonoBehaviour
{
	public LaserOutlet outlet;
}
