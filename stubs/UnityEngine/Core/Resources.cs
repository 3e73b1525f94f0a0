// Stand-in for UnityEngine's Resources and TextAsset: assets the host registered (EngineHost.RegisterResource), else a blank placeholder of the asked type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine {
	public class TextAsset : Object {
		public TextAsset() : this("") {}
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
		public byte[] bytes => Encoding.UTF8.GetBytes(text);
	}

	public static class Resources {
		internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();
		static Dictionary<(string, Type), Object> made = new Dictionary<(string, Type), Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		// A path asked for as a plain Object with nothing registered is missing (null): there is no type to make a placeholder of.
		public static Object Load(string path, Type systemTypeInstance) {
			if (assets.TryGetValue(path, out var a) && a) {
				if (systemTypeInstance.IsInstanceOfType(a)) return a;
				if (a is GameObject g && typeof(Component).IsAssignableFrom(systemTypeInstance)) return g.GetComponent(systemTypeInstance);
			}
			if (systemTypeInstance == typeof(Object) || systemTypeInstance.IsAbstract) return null;
			if (!made.TryGetValue((path, systemTypeInstance), out var o) || !o) made[(path, systemTypeInstance)] = o = Blank(systemTypeInstance, path.Substring(path.LastIndexOf('/') + 1));
			return o;
		}
		static Object Blank(Type t, string name) {
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)) {
				var g = EngineHost.Asset(() => new GameObject(name));
				return t == typeof(GameObject) ? g : g.AddComponent(t);
			}
			var o = (Object)Object.New(t);
			o.name = name;
			return o;
		}
		public static T[] LoadAll<T>(string path) where T : Object {
			return assets.Where(e => (e.Key == path || e.Key.StartsWith(path.TrimEnd('/') + "/")) && e.Value is T).Select(e => (T)e.Value).ToArray();
		}
		public static AsyncOperation UnloadUnusedAssets() { var o = new AsyncOperation(); o.Finish(); return o; }
		internal static void Reset() { assets.Clear(); made.Clear(); }
	}
}
