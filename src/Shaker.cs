/*
 * Shakes _transform's local x and y after Shake is called. Each Update while falloffValue is above
 * zero lowers it by deltaTime and sets a random offset within shakeMagnitude, scaled by what
 * remains, so the shake fades out. Relative mode adds the offset to the position captured when the
 * shake began. Update does nothing while time is paused.
 */
using UnityEngine;

public class Shaker : MonoBehaviour {
	public Vector2 shakeMagnitude = Vector2.zero;
	public float falloffValue;
	public Transform _transform;
	
	public bool reparentOnStartup;
	public Transform reparentTarget;
	
	// Shake at world offset or relative to current position
	public bool relative;
	private Vector3 basePos;
	
	void Awake()
	{
		if ( reparentOnStartup &&
			reparentTarget != null )
		{
			reparentTarget.parent = transform;
		}
	}
	
	public void Shake( float magnitude, float falloffValue )
	{		
		shakeMagnitude = new Vector2( magnitude, magnitude );	
		// Only a shake that starts from rest captures basePos, so restarting mid-shake doesn't
		// take a displaced position as the new base.
		bool wasShaking = this.falloffValue > 0.0f;
		this.falloffValue = falloffValue;
		
		// if relative store base pos
		if ( relative && !wasShaking )
		{
			basePos = _transform.localPosition;
		}
	}
	
	void Update () 
	{
		if ( Time.timeScale <= 0.0f )
		{
			return;
		}
		if ( falloffValue > 0.0f )
		{
			falloffValue -= Time.deltaTime;
			Vector3 pos = _transform.localPosition;
			pos.x = Random.Range( -shakeMagnitude.x, shakeMagnitude.x ) * falloffValue;
			pos.y = Random.Range( -shakeMagnitude.y, shakeMagnitude.y ) * falloffValue;
			if ( relative )
			{
				pos.x += basePos.x;
				pos.y += basePos.y;
			}
			_transform.localPosition = pos;
		}
	}
}
