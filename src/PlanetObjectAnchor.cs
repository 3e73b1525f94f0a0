/*
 * Slides an object outward from its parent's centre and fades it in as planet visibility goes from
 * 0 to 1. It can also orbit the parent.
 */
using UnityEngine;


public class PlanetObjectAnchor : MonoBehaviour
{
	public float rotationSpeed;

	Vector3 origPos;
	Vector3 slidePos;
	
	public bool orientToPlanet = true;
	public float rotationOffset = -90;
	
	public float slideAmount = 3f;
	
	float origDist;
	public float slideAlpha = 1;
	float origAlpha = 1;
	
	Transform xform;
	tk2dBaseSprite sprite;
	
	public bool autoStartup;
	 
	void Awake()
	{
		xform = transform;
		origPos = xform.localPosition;
		// The start point is slideAmount closer to the parent's origin along the same direction.
		// For example, origPos (10,0,0) with slideAmount 3 gives (7,0,0).
		slidePos = origPos - xform.localPosition.normalized * slideAmount;
		
		origDist = xform.localPosition.magnitude;
		sprite = GetComponent<tk2dSprite>();
		
		if (sprite != null)
		{
			origAlpha = sprite.Alpha;
		}
		
		xform.localPosition = slidePos;

		if (autoStartup)
		{
			SetPlanetVisibility(1f);
		}
	}
	
	void Update()
	{
		if (rotationSpeed != 0.0f)
		{
			xform.RotateAround(xform.parent.position, Vector3.forward, rotationSpeed * Time.deltaTime);
		}
	}
	
	public void SetPlanetVisibility( float vis )
	{
		// xform is null until Awake has run, so earlier calls do nothing.
		if (xform == null) 
		{
			return;
		}

		// The current direction is used, so any orbit rotation from Update is kept. Only the
		// distance is lerped, from origDist minus slideAmount to origDist; at vis 0.5 with
		// origDist 10 and slideAmount 3, the distance is 8.5. z is restored afterwards.
		Vector3 newPos = xform.localPosition.normalized * Mathf.Lerp( origDist - slideAmount, origDist, vis );
		newPos.z = origPos.z;
		xform.localPosition = newPos;
		
		if (sprite != null)
		{
			sprite.Alpha = Mathf.Lerp(slideAlpha, origAlpha, vis);
		}
	}
}
