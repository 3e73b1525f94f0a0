/*
 * Holds a curve that AdvancedRopeRenderer samples over rope progress from 0 to 1 to scale each
 * point's width.
 */
using UnityEngine;

public class RopeWidthCurve : MonoBehaviour
{
	public AnimationCurve widthCurve;
}
