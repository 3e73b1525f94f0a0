// Stand-in for GoKit's Go: starts tweens and ticks them from a hidden runner object that is
// created on first use and kept across scene loads.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Go {
	static List<GoTween> tweens = new List<GoTween>();
	static GoKitRunner runner;

	public static GoTweenConfig GetConfig => new GoTweenConfig();

	public static GoTween to(object target, float duration, GoTweenConfig config) {
		var tween = new GoTween(target, duration, config);
		addTween(tween);
		return tween;
	}

	public static void addTween(GoTween tween) {
		if (runner == null) {
			var go = new GameObject("GoKit");
			go.hideFlags = HideFlags.HideInHierarchy;
			Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<GoKitRunner>();
		}
		// Adding a tween that is already listed lists it twice, so it is ticked twice per frame,
		// whereas GoKit's addTween ignores a tween it already holds.
		tweens.Add(tween);
	}

	public static bool removeTween(GoTween tween) => tweens.Remove(tween);

	public static List<GoTween> tweensWithTarget(object target) => tweens.FindAll(t => ReferenceEquals(t.target, target));

	public static void killAllTweensWithTarget(object target) {
		foreach (var t in tweensWithTarget(target)) t.destroy();
	}

	internal static void clear() { tweens.Clear(); }

	internal static void tick(GoUpdateType type, float deltaTime) {
		foreach (var t in tweens.ToArray())
			if (t.updateType == type) t.update(deltaTime);
	}

	// A single-mode scene load changes the active scene before the new scene is built.
	internal static void onActiveSceneChanged(Scene from, Scene to) {
		foreach (var t in tweens.ToArray())
			if (t.killOnSceneLoad) t.destroy();
	}
}

class GoKitRunner : MonoBehaviour {
	void Awake() {
		SceneManager.activeSceneChanged += Go.onActiveSceneChanged;
		StartCoroutine(LateFixedUpdate());
	}

	void OnDestroy() {
		SceneManager.activeSceneChanged -= Go.onActiveSceneChanged;
		Go.clear();
	}

	void Update() {
		Go.tick(GoUpdateType.Update, Time.deltaTime);
		Go.tick(GoUpdateType.TimeScaleIndependentUpdate, Time.unscaledDeltaTime);
	}

	void LateUpdate() { Go.tick(GoUpdateType.LateUpdate, Time.deltaTime); }

	void FixedUpdate() { Go.tick(GoUpdateType.FixedUpdate, Time.fixedDeltaTime); }

	IEnumerator LateFixedUpdate() {
		var wait = new WaitForFixedUpdate();
		while (true) {
			yield return wait;
			Go.tick(GoUpdateType.LateFixedUpdate, Time.fixedDeltaTime);
		}
	}
}
