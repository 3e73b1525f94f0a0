// Stand-in for GoKit's GoTweenConfig: a fluent list of tween properties and tween settings.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoTweenConfig {
	internal List<AbstractTweenProperty> tweenProperties = new List<AbstractTweenProperty>();
	internal float delay;
	internal GoEaseType easeType = GoEaseType.Linear;
	internal GoUpdateType propertyUpdateType = GoUpdateType.Update;
	internal Action<AbstractGoTween> onCompleteHandler, onUpdateHandler;

	public GoTweenConfig addTweenProperty(AbstractTweenProperty p) { tweenProperties.Add(p); return this; }

	public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false) => addTweenProperty(new FloatTweenProperty(propertyName, endValue, isRelative));
	public GoTweenConfig intProp(string propertyName, int endValue, bool isRelative = false) => addTweenProperty(new IntTweenProperty(propertyName, endValue, isRelative));
	public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false) => addTweenProperty(new ColorTweenProperty(propertyName, endValue, isRelative));
	public GoTweenConfig vector2Prop(string propertyName, Vector2 endValue, bool isRelative = false) => addTweenProperty(new Vector2TweenProperty(propertyName, endValue, isRelative));
	public GoTweenConfig vector3Prop(string propertyName, Vector3 endValue, bool isRelative = false) => addTweenProperty(new Vector3TweenProperty(propertyName, endValue, isRelative));
	public GoTweenConfig vector3XProp(string propertyName, float endValue, bool isRelative = false) => addTweenProperty(new Vector3ComponentTweenProperty(propertyName, 0, endValue, isRelative));
	public GoTweenConfig vector3YProp(string propertyName, float endValue, bool isRelative = false) => addTweenProperty(new Vector3ComponentTweenProperty(propertyName, 1, endValue, isRelative));
	public GoTweenConfig vector3ZProp(string propertyName, float endValue, bool isRelative = false) => addTweenProperty(new Vector3ComponentTweenProperty(propertyName, 2, endValue, isRelative));

	public GoTweenConfig position(Vector3 endValue, bool isRelative = false) => addTweenProperty(new PositionTweenProperty(endValue, isRelative));
	// Ends wherever the given transform is while the tween runs.
	public GoTweenConfig position(Transform endTarget, bool isRelative = false) => addTweenProperty(new PositionTweenProperty(endTarget.position, isRelative) { endTransform = endTarget });
	public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false) => addTweenProperty(new PositionTweenProperty(endValue, isRelative, true));
	public GoTweenConfig scale(Vector3 endValue, bool isRelative = false) => addTweenProperty(new ScaleTweenProperty(endValue, isRelative));
	public GoTweenConfig scale(float endValue, bool isRelative = false) => scale(new Vector3(endValue, endValue, endValue), isRelative);
	public GoTweenConfig rotation(Vector3 endValue, bool isRelative = false) => addTweenProperty(new EulerAnglesTweenProperty(endValue, isRelative));
	public GoTweenConfig rotation(Quaternion endValue, bool isRelative = false) => addTweenProperty(new RotationQuaternionTweenProperty(endValue, isRelative));
	public GoTweenConfig localRotation(Vector3 endValue, bool isRelative = false) => addTweenProperty(new EulerAnglesTweenProperty(endValue, isRelative, true));
	public GoTweenConfig localRotation(Quaternion endValue, bool isRelative = false) => addTweenProperty(new RotationQuaternionTweenProperty(endValue, isRelative, true));

	public GoTweenConfig setDelay(float seconds) { delay = seconds; return this; }
	public GoTweenConfig setEaseType(GoEaseType easeType) { this.easeType = easeType; return this; }
	public GoTweenConfig setUpdateType(GoUpdateType updateType) { propertyUpdateType = updateType; return this; }
	public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete) { onCompleteHandler = onComplete; return this; }
	public GoTweenConfig onUpdate(Action<AbstractGoTween> onUpdate) { onUpdateHandler = onUpdate; return this; }
}
