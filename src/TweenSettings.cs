/*
 * Serializable tween parameter bundles and a small tween handle, all building GoTweenConfig
 * objects for Go.to. TweenSettings adds a delay and a WaitTime for sequencing, and
 * SimpleTweenSettings drops the wait. SuperSimpleTweenSettings keeps only duration and ease and
 * can start a float tween itself. Tweener keeps one tween per target and destroys the previous one
 * before starting the next.
 */
using UnityEngine;

[System.Serializable]
public class TweenSettings{
	public float delay = 0f;
	public float duration = 1f;
	public float extraWaitTime = 0f;
	public GoEaseType easeType = GoEaseType.ExpoOut;
	public bool waitForCompletion = true;
	
	public float WaitTime{
		// Example: delay 0.5, duration 1 and extraWaitTime 0.25 give 1.75; with waitForCompletion
		// off it is 0, so callers continue at once.
		get{ return ( waitForCompletion ) ? delay+duration+extraWaitTime : 0f; }
	}
	
	/// <summary>
	/// Duration is not part of the config, so callers pass duration to Go.to themselves.
	/// </summary>
	public GoTweenConfig Config{
		get{ return new GoTweenConfig().setDelay( delay ).setEaseType( easeType ); }
	}
}

[System.Serializable]
public class SimpleTweenSettings{
	public float delay = 0f;
	public float duration = 1f;
	public GoEaseType easeType = GoEaseType.ExpoOut;
	
	public GoTweenConfig Config{
		get{ return new GoTweenConfig().setDelay( delay ).setEaseType( easeType ); }
	}
}

[System.Serializable]
public class SuperSimpleTweenSettings{
	public float duration = 1f;
	public GoEaseType easeType = GoEaseType.ExpoOut;
	
	/// <summary>
	/// new SuperSimpleTweenSettings() binds here, because C# prefers the overload without optional
	/// parameters; both constructors give a duration of 1 and ExpoOut.
	/// </summary>
	public SuperSimpleTweenSettings ()
	{
		duration = 1f;
		easeType = GoEaseType.ExpoOut;
	}
	
	public SuperSimpleTweenSettings ( float duration = 1f, GoEaseType easeType = GoEaseType.ExpoOut )
	{
		this.duration = duration;
		this.easeType = easeType;
	}
	
	public GoTweenConfig Config
	{
		// Unlike the other Config getters, this one starts from Go.GetConfig rather than a new
		// GoTweenConfig.
		get{ return Go.GetConfig.setEaseType( easeType ); }
	}
	
	public GoTween FloatTween( object target, string propName, float targVal )
	{		
		return Go.to( target, duration, new GoTweenConfig().floatProp( propName, targVal ).setEaseType( easeType ) );
	}
}

/// <summary>
/// Because Tweener is a struct, tweenInstance is stored only in the copy the method is called on. A
/// copy taken before the call neither sees the new tween nor destroys it on its next call.
/// </summary>
public struct Tweener
{
	public object target;
	public GoTween tweenInstance;
	public GoUpdateType updateType;
	
	
	public Tweener ( object target )
	{
		this.target = target;
		this.tweenInstance = null;
		this.updateType = GoUpdateType.Update;
	}
	
	public GoTweenConfig Config ( SuperSimpleTweenSettings settings )
	{
		
		return new GoTweenConfig().setEaseType( settings.easeType )
		                          .setUpdateType( this.updateType );
	}
	
	public GoTween TweenFloat ( string propName, float value, SuperSimpleTweenSettings settings )
	{
		if ( this.tweenInstance != null )
		{
			this.tweenInstance.destroy ();
		}
		this.tweenInstance = Go.to ( target, settings.duration, Config( settings ).floatProp ( propName, value ) );
		return this.tweenInstance;
	}
	
	public GoTween TweenScale ( Vector3 newScale, SuperSimpleTweenSettings settings )
	{
		if ( this.tweenInstance != null )
		{
			this.tweenInstance.destroy ();
		}
		
		this.tweenInstance = Go.to ( target, settings.duration, Config( settings ).scale ( newScale ) );
		return this.tweenInstance;
	}
	
	public GoTween TweenSpriteScale ( Vector3 newScale, SuperSimpleTweenSettings settings )
	{
		if ( this.tweenInstance != null )
		{
			this.tweenInstance.destroy ();
		}
		
		this.tweenInstance = Go.to ( target, settings.duration, Config( settings ).vector3Prop ( "scale", newScale ) );
		return this.tweenInstance;
	}
}
