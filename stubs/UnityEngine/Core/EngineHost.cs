// Stand-in for the engine's player loop: the host's entry (start/ and tests) to reset the world, run frames and script input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public static class EngineHost {
		public static float frameTime = 1f / 60f;
		public static List<Exception> exceptions = new List<Exception>();
		public static List<string> openedURLs = new List<string>();
		public static bool quitRequested;
		internal static event Action preUpdate;

		internal class Inv { public MonoBehaviour mb; public string name; public double at; public float rate; }
		internal static List<GameObject> gos = new List<GameObject>();
		internal static List<Component> comps = new List<Component>();
		internal static List<Coroutine> routines = new List<Coroutine>();
		internal static List<Inv> invokes = new List<Inv>();
		internal static List<(Object o, double at)> doomed = new List<(Object, double)>();
		internal static bool asset;
		static int stamp;

		public static void Reset(string dataPath = null) {
			// Scene objects go before assets (prefabs), which their OnDisable/OnDestroy may still read.
			foreach (var g in gos.OrderBy(g => g.sc == null).ToArray()) if ((object)g.transform.par == null) Kill(g);
			gos.Clear(); comps.Clear(); routines.Clear(); invokes.Clear(); doomed.Clear();
			asset = false;
			SceneManager.Reset(); Time.Reset(); Input.Reset(); Screen.Reset(); Resources.Reset();
			if (dataPath != null) Directory.CreateDirectory(dataPath);
			Application.dp = dataPath;
			PlayerPrefs.Reset();
			openedURLs.Clear(); quitRequested = false;
			Physics2D.ResetState();
			exceptions.Clear();
		}

		public static void RegisterScene(string name, Action build) {
			if (!SceneManager.order.Contains(name)) SceneManager.order.Add(name);
			SceneManager.builders[name] = build;
		}
		// What a project keeps under a Resources folder: Resources.Load(path) answers with it.
		public static void RegisterResource(string path, Object asset) { Resources.assets[path] = asset; }
		// Runs build with every GameObject it creates made an asset (a prefab): outside any scene, never awoken.
		public static T Asset<T>(Func<T> build) {
			bool was = asset; asset = true;
			try { return build(); } finally { asset = was; }
		}

		public static void SetTouches(params Touch[] t) { Input.next = (Touch[])t.Clone(); }
		public static void SetMouse(Vector3 pos, bool left, bool right = false) { Input.nextMouse = pos; Input.nextButtons = (left ? 1 : 0) | (right ? 2 : 0); }
		public static void KeyDown(KeyCode k) { Input.nextKeys.Add(k); }
		public static void KeyUp(KeyCode k) { Input.nextKeys.Remove(k); }

		public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }
		public static void RunSeconds(float s) { RunFrames((int)Math.Ceiling(s / frameTime - 1e-4)); }
		public static void Frame() {
			SceneManager.Process();
			Time.Advance(frameTime);
			Input.Advance();
			Starts();
			while (Time.ft + Time.fixedDeltaTime <= Time.t + 1e-6) {
				Time.ft += Time.fixedDeltaTime;
				Time.fixedStep = true;
				// Coroutines waiting on WaitForFixedUpdate resume here before the 2D physics step
				// of the same fixed step, while Unity resumes them after physics and its collision
				// and trigger messages.
				try { Pass("FixedUpdate"); Routines(4); Physics2D.Simulate(Time.fixedDeltaTime); }
				finally { Time.fixedStep = false; }
			}
			Starts();
			preUpdate?.Invoke();
			Pass("Update");
			Invokes();
			Routines(0);
			Pass("LateUpdate");
			// Rendering: each enabled camera calls OnPreRender on the enabled scripts of its object.
			foreach (var c in comps.ToArray()) if (c is Camera k && k.on) foreach (var s in k.go.comps.ToArray()) if (s is MonoBehaviour && s.on) Call(s, "OnPreRender");
			Routines(3);
			// Objects given to Destroy die here, after OnPreRender and the end-of-frame
			// coroutines, while Unity destroys them after the Update loop but before rendering.
			for (int i = 0; i < doomed.Count; i++)
				if (doomed[i].at <= Time.t + 1e-6) { var o = doomed[i].o; doomed.RemoveAt(i--); Kill(o); }
			comps.RemoveAll(c => c.dead); gos.RemoveAll(g => g.dead); routines.RemoveAll(c => c.done);
		}

		static void Starts() {
			for (bool any = true; any;) {
				any = false;
				foreach (var c in comps.ToArray())
					if (c.on && !c.started) {
						any = true; c.started = true;
						if (Call(c, "Start") is IEnumerator e && c is MonoBehaviour mb && !mb.dead) mb.StartCoroutine(e);
					}
			}
		}
		static void Pass(string msg) { foreach (var c in comps.ToArray()) if (c.on && c.started) Call(c, msg); }
		static void Invokes() {
			foreach (var v in invokes.ToArray()) {
				if (v.mb.dead) { invokes.Remove(v); continue; }
				if (v.at > Time.t + 1e-6 || !invokes.Contains(v)) continue;
				if (v.rate > 0f) v.at += v.rate; else invokes.Remove(v);
				var m = Find(v.mb.GetType(), v.name);
				if (m == null) Debug.LogError("Trying to Invoke method: " + v.mb.GetType().Name + "." + v.name + " couldn't be called.");
				else Invoke(m, v.mb, null);
			}
		}

		// Lifecycle: Awake once when first active, OnEnable/OnDisable as the component's active-and-enabled state changes.
		internal static void Refresh(GameObject g) {
			bool act = g.activeInHierarchy;
			foreach (var c in g.comps.ToArray()) Refresh(c, act);
			foreach (var k in g.transform.kids.ToArray()) Refresh(k.go);
		}
		internal static void Refresh(Component c, bool act) {
			if (c.dead) return;
			if (act && !c.awoken) { c.awoken = true; Call(c, "Awake"); }
			act = act && !c.dead && c.go.activeInHierarchy;
			if (!act && c is MonoBehaviour mb) Stop(mb, r => true);
			bool on = act && (!(c is Behaviour b) || b.en);
			if (on != c.on) { c.on = on; Call(c, on ? "OnEnable" : "OnDisable"); }
		}

		internal static void Kill(Object o) {
			if ((object)o == null || o.dead) return;
			if (o is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
			if (o is GameObject g) {
				Disable(g);
				Dead(g);
				g.transform.par?.kids.Remove(g.transform);
			} else if (o is Component c) {
				if (c.on) { c.on = false; Call(c, "OnDisable"); }
				if (c.awoken) Call(c, "OnDestroy");
				c.dead = true; c.go.comps.Remove(c);
				if (c is MonoBehaviour mb) Stop(mb, r => true);
			} else {
				if (o is ScriptableObject) { Call(o, "OnDisable"); Call(o, "OnDestroy"); }
				o.dead = true;
			}
		}
		static void Disable(GameObject g) {
			foreach (var c in g.comps.ToArray()) if (c.on) { c.on = false; Call(c, "OnDisable"); }
			foreach (var k in g.transform.kids.ToArray()) Disable(k.go);
		}
		static void Dead(GameObject g) {
			foreach (var c in g.comps.ToArray()) {
				if (c.awoken && !c.dead) Call(c, "OnDestroy");
				c.dead = true;
				if (c is MonoBehaviour mb) Stop(mb, r => true);
			}
			foreach (var k in g.transform.kids.ToArray()) Dead(k.go);
			g.dead = true;
		}

		// Messages are found by reflection, private ones too, on the most derived class that declares them.
		static readonly Dictionary<(Type, string), MethodInfo> found = new Dictionary<(Type, string), MethodInfo>();
		static readonly Dictionary<(Type, string), List<MethodInfo>> named = new Dictionary<(Type, string), List<MethodInfo>>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		internal static MethodInfo Find(Type t, string name) {
			if (found.TryGetValue((t, name), out var m)) return m;
			for (var k = t; m == null && k != null && k != typeof(Object); k = k.BaseType)
				m = k.GetMethod(name, Flags, null, Type.EmptyTypes, null);
			return found[(t, name)] = m;
		}
		internal static MethodInfo Find(Type t, string name, object v) {
			if (!named.TryGetValue((t, name), out var l)) {
				named[(t, name)] = l = new List<MethodInfo>();
				for (var k = t; k != null && k != typeof(Object); k = k.BaseType)
					foreach (var m in k.GetMethods(Flags)) if (m.Name == name && m.GetParameters().Length <= 1) l.Add(m);
			}
			MethodInfo none = null, one = null;
			foreach (var m in l) {
				var p = m.GetParameters();
				if (p.Length == 0) none ??= m;
				else if (one == null && (v == null || p[0].ParameterType.IsInstanceOfType(v))) one = m;
			}
			return v != null ? one ?? none : none ?? one;
		}
		internal static object Call(object o, string name) { var m = Find(o.GetType(), name); return m == null ? null : Invoke(m, o, null); }
		internal static object Invoke(MethodInfo m, object o, object[] args) {
			try { return m.Invoke(o, BindingFlags.DoNotWrapExceptions, null, args, null); }
			catch (Exception e) { exceptions.Add(e); Debug.LogException(e); return null; }
		}
		internal static void Send(IEnumerable<GameObject> gs, string name, object v, SendMessageOptions o) {
			bool any = false;
			foreach (var g in new List<GameObject>(gs))
				foreach (var c in g.comps.ToArray()) {
					if (!(c is MonoBehaviour) || c.dead) continue;
					var m = Find(c.GetType(), name, v);
					if (m == null) continue;
					any = true;
					var p = m.GetParameters();
					Invoke(m, c, p.Length == 0 ? null : new[] { v ?? (p[0].ParameterType.IsValueType ? Activator.CreateInstance(p[0].ParameterType) : null) });
				}
			if (!any && o == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// Coroutines run until their first yield at once, then resume in the phase that their yield asks for.
		internal static Coroutine Run(MonoBehaviour mb, IEnumerator e) {
			var c = new Coroutine { owner = mb, e = e };
			routines.Add(c);
			Step(c);
			return c;
		}
		internal static void Stop(MonoBehaviour mb, Predicate<Coroutine> p) { foreach (var c in routines) if (c.owner == (object)mb && p(c)) c.done = true; }
		static void Step(Coroutine c) {
			c.stamp = stamp;
			bool more;
			try { more = c.e.MoveNext(); } catch (Exception x) { exceptions.Add(x); Debug.LogException(x); more = false; }
			if (c.done) return;
			if (!more) {
				c.done = true;
				if (c.parent != null && !c.parent.done && c.parent.kind == 5) Step(c.parent);
				return;
			}
			object y = c.e.Current;
			c.frame = Time.frameCount; c.kind = 0; c.op = null;
			if (y is WaitForSeconds w) { c.kind = 1; c.until = Time.timeD + w.seconds; }
			else if (y is WaitForEndOfFrame) c.kind = 3;
			else if (y is WaitForFixedUpdate) c.kind = 4;
			else if (y is AsyncOperation a) { c.kind = 6; c.op = a; }
			else {
				var k = y as Coroutine;
				if (k == null && y is IEnumerator ie) k = Run(c.owner, ie);
				if (k != null && !k.done) { c.kind = 5; k.parent = c; }
			}
		}
		static void Routines(int kind) {
			stamp++;
			foreach (var c in routines.ToArray()) {
				if (c.done || c.stamp == stamp) continue;
				if (c.owner.dead) { c.done = true; continue; }
				bool go = kind != 0 ? c.kind == kind
					: c.frame < Time.frameCount && (c.kind == 0 || c.kind == 1 && Time.timeD + 1e-6 >= c.until || c.kind == 6 && c.op.isDone);
				if (go) Step(c);
			}
		}
	}
}
