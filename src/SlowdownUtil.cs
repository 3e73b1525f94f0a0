using UnityEngine;

/// You realy don't want to create a new instance of this or have a Monobehaviour script
/// useing this... its a general purpose time / slow down util - call it
/// SlowdownUtil.TweenTimeScale ( 0.1f, 1f ); // slow down to 10% time in 1 second
/// 
public class SlowdownUtil
{
	/// <summary>
	/// The single target object for every time-scale tween; Go needs an object with a TimeScale
	/// property to animate.
	/// </summary>
	private static SlowdownUtil _instance;

	/// <summary>
	/// Gets or sets the time scale. Using Unity's Time.timeScale but maybe at sometime in the future
	/// it should become a screen wide time across the application so that things can be slowed
	/// individualy / with the same tools.
	/// </summary>
	/// <value>The time scale.</value>
	public float TimeScale
	{
		get
		{
			return Time.timeScale;
		}
		set
		{
			Time.timeScale = value;
		}
	}

	/// <summary>
	/// Tweens the time scale util a target value with a given duration and ease type.
	/// </summary>
	/// <param name="target">Target.</param>
	/// <param name="duration">Duration in real-time (NOT TimeScaled-Time)</param>
	/// <param name="easeType">Ease type.</param>
	public static void TweenTimeScale( float target, float duration, GoEaseType easeType = GoEaseType.ExpoOut )
	{
		if ( _instance == null )
		{
			_instance = new SlowdownUtil();
		}	
		
		// A new call replaces any running time-scale tween, so two never fight over
		// Time.timeScale.
		Go.killAllTweensWithTarget( _instance );
		if ( duration > 0f )
		{
			Go.to ( _instance, duration, new GoTweenConfig().floatProp( "TimeScale", target )
			        .setUpdateType( GoUpdateType.TimeScaleIndependentUpdate )
			        .setEaseType( easeType )
			      );
		}
		else
		{
			// A duration of zero or less applies the target at once.
			_instance.TimeScale = target;
		}
	}

	public static void Kill()
	{
		if ( _instance != null )
		{
			Go.killAllTweensWithTarget( _instance );
		}
	}
}
