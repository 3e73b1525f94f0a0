// Stand-in for GoKit's AbstractGoTween and GoTween: a timed run of tween properties on a target.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractGoTween {
	public GoTweenState state { get; protected set; }
	public float timeScale = 1f;
	internal float duration, delay;
	internal GoEaseType easeType;
	internal GoUpdateType updateType;
	// Scene loads (single mode) kill the tween unless this is cleared.
	public bool killOnSceneLoad = true;
	protected Action<AbstractGoTween> onCompleteHandler, onUpdateHandler;

	public void setOnCompleteHandler(Action<AbstractGoTween> onComplete) { onCompleteHandler = onComplete; }
	public void pause() { if (state == GoTweenState.Running) state = GoTweenState.Paused; }
	public void play() { if (state == GoTweenState.Paused) state = GoTweenState.Running; }
	public abstract void complete();
	public abstract void destroy();
	public abstract void update(float deltaTime);
}

public class GoTween : AbstractGoTween {
	public object target { get; private set; }
	List<AbstractTweenProperty> properties;
	float elapsed;
	bool begun;

	public GoTween(object target, float duration, GoTweenConfig config) {
		this.target = target;
		this.duration = duration;
		delay = config.delay;
		easeType = config.easeType;
		updateType = config.propertyUpdateType;
		onCompleteHandler = config.onCompleteHandler;
		onUpdateHandler = config.onUpdateHandler;
		properties = new List<AbstractTweenProperty>(config.tweenProperties);
	}

	public GoTween DontKillOnLoad() { killOnSceneLoad = false; return this; }

	bool targetGone => target == null || (target is UnityEngine.Object o && o == null);

	public override void update(float deltaTime) {
		if (state != GoTweenState.Running) return;
		if (targetGone) { destroy(); return; }
		elapsed += deltaTime * timeScale;
		if (elapsed < delay) return;
		float t = duration > 0f ? Mathf.Clamp01((elapsed - delay) / duration) : 1f;
		apply(t);
		if (t >= 1f) finish();
	}

	void apply(float t) {
		if (!begun) {
			begun = true;
			foreach (var p in properties) p.prepare(target);
		}
		float e = GoEase.Evaluate(easeType, t);
		foreach (var p in properties) p.tick(e);
		if (onUpdateHandler != null) onUpdateHandler(this);
	}

	void finish() {
		state = GoTweenState.Complete;
		Go.removeTween(this);
		if (onCompleteHandler != null) onCompleteHandler(this);
	}

	// Jumps to the end values and runs the completion handler.
	public override void complete() {
		if (state == GoTweenState.Complete || state == GoTweenState.Destroyed) return;
		if (targetGone) { destroy(); return; }
		apply(1f);
		finish();
	}

	public override void destroy() {
		state = GoTweenState.Destroyed;
		Go.removeTween(this);
	}
}
