/*
 * Tweens a plain float by exposing it as the value property and animating that property with
 * Go.to, forwarding each new value to the optional callback.
 */
using UnityEngine;
using System;

public class SimpleTweener
{
	public GoTween tween;
	public float value { get; set; }

	public static SimpleTweener Tween ( float from, float to, float duration,  GoEaseType easeType = GoEaseType.Linear, Action<float> update = null )
	{
		SimpleTweener st = new SimpleTweener();
		st.value = from;

		// The "value" string must match the value property, since the tween sets it by name.
		GoTweenConfig config = new GoTweenConfig()
			.setEaseType( easeType )
			.floatProp( "value", to );

		if ( update != null )
		{
			config.onUpdate( x => update( st.value ) );
		}

		st.tween = Go.to ( st, duration, config );

		return st;
	}

	public void Kill()
	{
		if ( tween != null )
		{
			tween.destroy();
		}
	}
}
