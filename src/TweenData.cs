/*
 * Serializable description of one tween on a GameObject, run through Go. A static table maps each
 * TweenType to the kind of target value it takes, to whether it drives the Transform or the
 * tk2dBaseSprite, and to a function that adds the matching property to a GoTweenConfig. Run stops
 * this instance's previous tween and optionally kills other tweens on the target and activates it.
 * It then builds a config from delay, ease and update type, lets the table entry add the property,
 * and starts the tween on the object GetTarget picks. RunScaled, RunDelayed and RunInstantly wrap
 * Run.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public class TweenData 
{
	public enum TweenType
	{
		tk2dAlpha,
		tk2dColorAlpha,
		tk2dScale,
		tk2dColor,
		
		// Transform Only
		localPosition,
		position,
		scale,
		localRotation,
		rotation
	}
	
	public enum TargetValueType
	{
		Float,
		Vector3,
		Color
	}
	
	public enum TargetType
	{
		Transform,
		tk2dBaseSprite,
	}
	
	/// <summary>
	/// One table row: how a TweenType is applied, which target value it reads, and which object it
	/// animates.
	/// </summary>
	public struct TargetData
	{
		public System.Action<GoTweenConfig, TweenData> applyFunction;
		public TargetValueType valueType;
		public TargetType targetType;
	}
	
	public enum ActivationMode
	{
		GameObjectActive,
		MeshRendererEnabled,
	}
	
	public bool enabled = true;
	public GameObject target;
	public TweenType type;
	public TargetValueType valueType;

	public Vector3 vectorTarget = Vector3.zero;
	public Color colorTarget = Color.white;
	public float floatTarget;
	public float duration = 1.0f;
	public float delay;
	
	/// <summary>
	/// Multiplies both delay and duration in Run.
	/// </summary>
	public float timeScale = 1.0f;
	
	public GoEaseType easeType = GoEaseType.ExpoOut;
	public GoUpdateType updateType = GoUpdateType.Update;
	public bool killTweensOnStart;
	public bool activateOnStart;
	public bool deactivateOnComplete;
	public ActivationMode activateMode;
	
	/// <summary>
	/// Tween started by the last Run, kept so a later Run or Kill can stop it.
	/// </summary>
	private AbstractGoTween currentTween;
	
	/// <summary>
	/// Filled once by the static constructor with a row for every TweenType member, so lookups by a
	/// declared value always find an entry.
	/// </summary>
	private static Dictionary<TweenType, TargetData> TargetDataLookup;
	
	static TweenData()
	{
		Dictionary<TweenType, TargetData> dic = new Dictionary<TweenType, TargetData>();
		
		dic.Add( TweenType.tk2dAlpha, new TargetData() { valueType = TargetValueType.Float, targetType = TargetType.tk2dBaseSprite , applyFunction = _tk2dAlpha } );	
		dic.Add( TweenType.tk2dColorAlpha, new TargetData() { valueType = TargetValueType.Float, targetType = TargetType.tk2dBaseSprite, applyFunction = _tk2dColorAlpha } );	
		dic.Add( TweenType.tk2dScale, new TargetData() { valueType = TargetValueType.Vector3, targetType = TargetType.tk2dBaseSprite, applyFunction = _tk2dScale } );	
		dic.Add( TweenType.tk2dColor, new TargetData() { valueType = TargetValueType.Color, targetType = TargetType.tk2dBaseSprite, applyFunction = _tk2dColor } );	
		
		
		dic.Add( TweenType.localPosition, new TargetData() { valueType = TargetValueType.Vector3, targetType = TargetType.Transform, applyFunction = _localPosition } );
		dic.Add( TweenType.position, new TargetData() { valueType = TargetValueType.Vector3, targetType = TargetType.Transform, applyFunction = _position } );
		
		dic.Add( TweenType.scale, new TargetData() { valueType = TargetValueType.Vector3, targetType = TargetType.Transform, applyFunction = _scale } );
		
		dic.Add( TweenType.localRotation, new TargetData() { valueType = TargetValueType.Vector3, targetType = TargetType.Transform, applyFunction = _localRotation } );
		dic.Add( TweenType.rotation, new TargetData() { valueType = TargetValueType.Vector3, targetType = TargetType.Transform, applyFunction = _rotation } );
		
		TargetDataLookup = dic;
	}
	
	public bool IsRunning
	{
		get
		{ 
			if ( currentTween != null )
			{ 
				return currentTween.state == GoTweenState.Running;
			} 
			return false;
		} 
	}
	
	public void Run()
	{	
		// Killing first makes a repeated Run restart the tween instead of running a second one
		// alongside it.
		Kill();
		
		if ( killTweensOnStart )
		{
			Go.killAllTweensWithTarget( target );
		}
		
		if ( activateOnStart )
		{
			SetActive( true );
		}
		
		GoTweenConfig config = new GoTweenConfig();
		
		// Example: delay 0.5 and duration 1 with timeScale 2 give a 2 second tween that starts
		// after 1 second.
		config.setDelay( delay * timeScale );
		config.setEaseType( easeType );
		config.setUpdateType( updateType );		
		
		if ( deactivateOnComplete )
		{
			// The completion callback is attached only when deactivation is wanted, and
			// OnCompleteTween checks the flag again when the tween ends.
			config.onComplete( OnCompleteTween );
		}
		
		// The table entry adds the single animated property; for tk2dAlpha, for example, that is a
		// float "Alpha" property tweened to floatTarget.
		TargetDataLookup[ type ].applyFunction( config, this );
		
		// GetTarget chooses the sprite or the Transform to match the property the table entry just
		// added.
		currentTween = Go.to( GetTarget(), duration * timeScale, config  );	
	}
	
	/// <summary>
	/// Starts the tween and immediately completes it, jumping to the end values.
	/// </summary>
	public void RunInstantly()
	{
		Run ();
		currentTween.complete();
	}
	
	/// <summary>
	/// Afterwards timeScale is set to 1, whatever it held before.
	/// </summary>
	public void RunScaled( float timeScale )
	{
		this.timeScale = timeScale;
		Run();
		this.timeScale = 1.0f;
	}
	
	/// <summary>
	/// The override is read into the config during Run, so the previous delay can be put back
	/// straight after.
	/// </summary>
	public void RunDelayed( float delay )
	{
		float origDelay = this.delay;
		this.delay = delay;
		Run ();
		this.delay = origDelay;
	}
	
	public void Kill()
	{
		if ( currentTween != null)
		{
			// Only running or paused tweens are destroyed and cleared. Finished tweens stay
			// referenced, and IsRunning reports false for them.
			if ( currentTween.state == GoTweenState.Running || currentTween.state == GoTweenState.Paused )
			{
				currentTween.destroy();
				currentTween = null;
			}
		}
	}
	
	void OnCompleteTween( AbstractGoTween tween )
	{
		if ( deactivateOnComplete )
		{
			SetActive( false );
		}
	}
	
	/// <summary>
	/// activateMode picks whether the GameObject or its MeshRenderer is switched, and a missing
	/// object or renderer is skipped.
	/// </summary>
	void SetActive( bool val )
	{
		if ( activateMode == ActivationMode.GameObjectActive )
		{
			GameObject ob = GameObject;
			if ( ob != null )
			{
				ob.SetActive( val );
			}
		}
		else if (activateMode == ActivationMode.MeshRendererEnabled ) 
		{
			MeshRenderer renderer = MeshRenderer;
			if ( MeshRenderer != null )
			{
				renderer.enabled = val;
			}
		}
	}
	
	/// <summary>
	/// tk2d types animate the sprite component found on target, and all others animate target's
	/// Transform. The sprite can be null if target has none.
	/// </summary>
	public object GetTarget()
	{		
		if ( GetTargetType( type ) == TargetType.tk2dBaseSprite )
		{
			return tk2dBaseSprite;
		}
		return target.transform;
	}

	public GameObject GameObject
	{
		get
		{
			return target;
		}
	}
	
	public MeshRenderer MeshRenderer
	{
		get{ return target.GetComponent<MeshRenderer>(); }
	}
	
	/// <summary>
	/// Looked up with GetComponent on every access rather than cached.
	/// </summary>
	public tk2dBaseSprite tk2dBaseSprite
	{
		get{ return target.GetComponent<tk2dBaseSprite>(); }
	}
	
	public static TargetValueType GetTargetValueType( TweenType type )
	{		
		return TargetDataLookup[ type ].valueType;
	}
	
	public static TargetType GetTargetType( TweenType type )
	{		
		return TargetDataLookup[ type ].targetType;
	}
	
	/// <summary>
	/// Each apply function adds one property that targets floatTarget, vectorTarget or colorTarget,
	/// as its table row's valueType states. Named properties such as "Alpha" must exist on the
	/// tweened object, since Go sets them by name.
	/// </summary>
	static void _tk2dAlpha( GoTweenConfig config, TweenData data )
	{
		config.floatProp( "Alpha", data.floatTarget );
	}
	
	static void _tk2dColorAlpha( GoTweenConfig config, TweenData data )
	{
		config.floatProp( "ColorAlpha", data.floatTarget );
	}
	
	static void _tk2dScale( GoTweenConfig config, TweenData data )
	{
		config.vector3Prop( "scale", data.vectorTarget );
	}
	
	static void _tk2dColor( GoTweenConfig config, TweenData data )
	{
		config.colorProp( "color", data.colorTarget );
	}
	
	static void _localPosition( GoTweenConfig config, TweenData data )
	{
		config.localPosition( data.vectorTarget );
	}
	
	static void _position( GoTweenConfig config, TweenData data )
	{
		config.position( data.vectorTarget );
	}
	
	static void _scale( GoTweenConfig config, TweenData data )
	{
		config.scale( data.vectorTarget );
	}
	
	static void _localRotation( GoTweenConfig config, TweenData data )
	{
		config.localRotation( data.vectorTarget );
	}
	
	static void _rotation( GoTweenConfig config, TweenData data )
	{
		config.rotation( data.vectorTarget );
	}
}
