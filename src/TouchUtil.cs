/*
 * Static helpers that read one touch by index from Unity's Input. They report the began, held and
 * released phases, the screen position, that position converted to world space through a camera,
 * and normalized pressure.
 */
using UnityEngine;

public class TouchUtil{
	public static bool TouchDown( int index )
	{
		if ( Input.touchCount > index &&
			Input.GetTouch ( index ).phase == TouchPhase.Began )
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Began doesn't count as touching here, so the first frame of a touch is reported only by
	/// TouchDown.
	/// </summary>
	public static bool IsTouching( int index )
	{
		if ( Input.touchCount > index )
		{
			TouchPhase phase = Input.GetTouch ( index ).phase;
			if ( phase == TouchPhase.Moved
				|| phase == TouchPhase.Stationary )
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// Canceled counts as released, so a touch the system interrupts still reads as ended.
	/// </summary>
	public static bool TouchUp( int index )
	{
		if ( Input.touchCount > index )
		{
			TouchPhase phase = Input.GetTouch ( index ).phase;
			if ( phase == TouchPhase.Ended 
				|| phase == TouchPhase.Canceled )
				return true;
		}
		return false;
	}
	
	public static Vector2 TouchPosition( int index )
	{
		if ( Input.touchCount > index )
		{
			return Input.GetTouch ( index ).position;
		}
		// An out-of-range index logs a warning and yields the zero vector.
		Debug.LogWarning ( "Touch did not have a valid position." );
		return new Vector2();
	}
	
	public static Vector3 TouchWorldPosition( int index, Camera cam, bool clampToBounds = false )
	{
		Vector2 pos = TouchPosition( index );
		
		if ( clampToBounds )
		{
			pos.x = Mathf.Clamp ( pos.x, 0, Screen.width );
			pos.y = Mathf.Clamp ( pos.y, 0, Screen.height );
		}
		
		return cam.ScreenToWorldPoint ( pos );	
	}
	
	/// <summary>
	/// Converting to Vector3 gives z = 0, which setZ replaces; for a perspective camera,
	/// ScreenToWorldPoint treats z as the distance from the camera.
	/// </summary>
	public static Vector3 TouchWorldPosition( int index, Camera cam, float setZ )
	{
		Vector3 pos = TouchPosition( index );
		pos.z = setZ;
		
		return cam.ScreenToWorldPoint ( pos );		
	}
	
	public static float TouchPressure( int index )
	{
		if ( Input.touchPressureSupported )
		{
			Touch touch = Input.GetTouch ( index );
			// Dividing by maximumPossiblePressure maps pressure to a 0..1 range, where 1 is the
			// device maximum.
			return touch.pressure/touch.maximumPossiblePressure;
		}
		return 0;
	}
	
}
