// Stand-in for UnityEngine.SceneManagement: scenes are built by the builder that the host registered for each name (EngineHost.RegisterScene).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement {
	public enum LoadSceneMode { Single, Additive }

	internal class SceneData { public string name; public int index = -1; public bool loaded = true; }

	public struct Scene {
		internal SceneData d;
		public string name => d?.name;
		public int buildIndex => d == null ? -1 : d.index;
		public bool isLoaded => d != null && d.loaded;
		public bool IsValid() { return d != null; }
		public GameObject[] GetRootGameObjects() { var s = d; return EngineHost.gos.Where(g => !g.dead && g.sc == s && (object)g.transform.par == null).ToArray(); }
		public static bool operator ==(Scene a, Scene b) { return a.d == b.d; }
		public static bool operator !=(Scene a, Scene b) { return a.d != b.d; }
		public override bool Equals(object o) { return o is Scene s && s.d == d; }
		public override int GetHashCode() { return d == null ? 0 : d.GetHashCode(); }
	}

	public static class SceneManager {
		class Op { public string name; public LoadSceneMode mode; public bool unload; public AsyncOperation op; public int wait; }
		internal static SceneData active, building, ddol;
		internal static List<SceneData> loaded = new List<SceneData>();
		internal static Dictionary<string, Action> builders = new Dictionary<string, Action>();
		internal static List<string> order = new List<string>();
		static List<Op> ops = new List<Op>();
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;
		public static event Action<Scene, Scene> activeSceneChanged;

		public static int sceneCount => loaded.Count;
		public static Scene GetSceneAt(int index) { return new Scene { d = loaded[index] }; }
		public static Scene GetActiveScene() { return new Scene { d = active }; }
		public static bool SetActiveScene(Scene scene) {
			if (scene.d == null || !scene.d.loaded) return false;
			var old = active; active = scene.d;
			activeSceneChanged?.Invoke(new Scene { d = old }, scene);
			return true;
		}
		// Loads take effect at the start of the next frame, as the engine's do; async ones report progress over two frames first.
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { ops.Add(new Op { name = sceneName, mode = mode }); }
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { LoadScene(order[sceneBuildIndex], mode); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) {
			var o = new Op { name = sceneName, mode = mode, op = new AsyncOperation(), wait = 2 };
			ops.Add(o);
			return o.op;
		}
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { return LoadSceneAsync(order[sceneBuildIndex], mode); }
		public static AsyncOperation UnloadSceneAsync(string sceneName) {
			var o = new Op { name = sceneName, unload = true, op = new AsyncOperation(), wait = 1 };
			ops.Add(o);
			return o.op;
		}
		public static AsyncOperation UnloadSceneAsync(Scene scene) { return UnloadSceneAsync(scene.name); }

		internal static void Process() {
			for (int n = ops.Count; n > 0; n--) {
				var o = ops[0];
				if (o.op != null) {
					if (o.wait-- > 0) { o.op.progress = Math.Min(0.9f, o.op.progress + 0.45f); return; }
					if (!o.op.allowSceneActivation) { o.op.progress = 0.9f; return; }
				}
				ops.RemoveAt(0);
				if (o.unload) Unload(loaded.LastOrDefault(s => s.name == o.name)); else Load(o.name, o.mode);
				o.op?.Finish();
			}
		}
		static void Unload(SceneData s) {
			if (s == null) return;
			foreach (var g in new Scene { d = s }.GetRootGameObjects()) EngineHost.Kill(g);
			// Unity will not unload the last loaded scene, but this does, and the active scene
			// then stays the unloaded one.
			s.loaded = false; loaded.Remove(s);
			if (active == s && loaded.Count > 0) active = loaded[0];
			sceneUnloaded?.Invoke(new Scene { d = s });
		}
		static void Load(string name, LoadSceneMode mode) {
			// Unity refuses a scene missing from the build settings, but here any name loads: it
			// joins order on first use, which sets its buildIndex, and with no registered builder
			// it becomes an empty scene.
			if (!order.Contains(name)) order.Add(name);
			if (mode == LoadSceneMode.Single) foreach (var s in loaded.ToArray()) Unload(s);
			var d = new SceneData { name = name, index = order.IndexOf(name) };
			loaded.Add(d);
			if (mode == LoadSceneMode.Single) { var old = active; active = d; Time.levelT = Time.t; activeSceneChanged?.Invoke(new Scene { d = old }, new Scene { d = d }); }
			var prev = building; building = d;
			try { if (builders.TryGetValue(name, out var b)) b(); }
			catch (Exception e) { EngineHost.exceptions.Add(e); Debug.LogException(e); }
			finally { building = prev; }
			sceneLoaded?.Invoke(new Scene { d = d }, mode);
		}
		internal static void Reset() {
			ops.Clear(); loaded.Clear(); building = null;
			loaded.Add(active = new SceneData { name = "" });
			ddol = new SceneData { name = "DontDestroyOnLoad" };
			sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
		}
		static SceneManager() { Reset(); }
	}
}
