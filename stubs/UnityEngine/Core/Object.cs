// Stand-in for UnityEngine's Object: identity, names, destruction, cloning (Instantiate) and finding of engine objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	[Flags] public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class Object {
		static int lastId;
		int id;
		internal bool dead;
		internal string nm;
		public HideFlags hideFlags { get; set; }
		public string name {
			get { return this is Component c && (object)c.go != null ? c.go.nm : nm ?? ""; }
			set { if (this is Component c && (object)c.go != null) c.go.nm = value; else nm = value; }
		}
		public int GetInstanceID() { return id != 0 ? id : (id = ++lastId); }
		public override int GetHashCode() { return GetInstanceID(); }
		public override bool Equals(object o) { return o is Object x ? this == x : o == null && dead; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public static implicit operator bool(Object o) { return (object)o != null && !o.dead; }
		public static bool operator ==(Object a, Object b) {
			if ((object)a == null) return (object)b == null || b.dead;
			return (object)b == null ? a.dead : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static void Destroy(Object obj, float t = 0f) { if ((object)obj != null) EngineHost.doomed.Add((obj, Time.timeD + t)); }
		/// <summary>
		/// allowDestroyingAssets is ignored here, so assets are destroyed like scene objects, while
		/// Unity refuses to destroy an asset unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) { EngineHost.Kill(obj); }
		public static void DontDestroyOnLoad(Object target) {
			// A target that is neither a GameObject nor a Component throws InvalidCastException
			// here, while Unity accepts any Object.
			var g = target as GameObject ?? ((Component)target).go;
			if (g.sc != null) g.transform.root.go.SetScene(SceneManagement.SceneManager.ddol);
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }
		public static Object FindObjectOfType(Type type) { var a = FindObjectsOfType(type); return a.Length > 0 ? a[0] : null; }
		public static Object[] FindObjectsOfType(Type type) {
			var r = new List<Object>();
			if (type.IsAssignableFrom(typeof(GameObject)))
				foreach (var g in EngineHost.gos) if (!g.dead && g.activeInHierarchy) r.Add(g);
			foreach (var c in EngineHost.comps) if (!c.dead && type.IsInstanceOfType(c) && c.go.activeInHierarchy) r.Add(c);
			return r.ToArray();
		}

		/// <summary>
		/// A null original reaches MemberwiseClone in Clone and throws NullReferenceException here,
		/// while Unity throws an ArgumentException.
		/// </summary>
		public static Object Instantiate(Object original) { return Clone(original, null, false, false, default, default); }
		public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, false, default, default); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Clone(original, parent, instantiateInWorldSpace, false, default, default); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, false, true, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, false, true, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

		// Cloning: scripts and ScriptableObjects copy their serialized fields (public or [SerializeField]) as the engine
		// does; engine components and assets copy all their fields. References into the cloned tree are remapped.
		static readonly HashSet<Type> bases = new HashSet<Type> { typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static object New(Type t) {
			return t.GetConstructor(All & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
		}

		// The engine's serializer leaves no serialized field of a script null: strings (also inside structs), arrays, lists and serializable classes start empty.
		internal static void Fill(object o, int depth) {
			if (depth > 7) return;
			for (var t = o.GetType(); !bases.Contains(t); t = t.BaseType)
				foreach (var f in t.GetFields(All)) {
					if (f.IsNotSerialized || f.IsInitOnly || f.IsStatic || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !f.FieldType.IsValueType && f.GetValue(o) != null) continue;
					var ft = f.FieldType;
					if (ft == typeof(string)) f.SetValue(o, "");
					else if (!Serialized(ft) || typeof(Object).IsAssignableFrom(ft)) continue;
					else if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsClass) { var v = New(ft); f.SetValue(o, v); if (!(v is IList)) Fill(v, depth + 1); }
					else if (ft.IsValueType && ft.IsSerializable && !ft.IsPrimitive && !ft.IsEnum) { var v = f.GetValue(o); Fill(v, depth + 1); f.SetValue(o, v); }
				}
		}

		static Object Clone(Object o, Transform parent, bool world, bool place, Vector3 pos, Quaternion rot) {
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if (o is GameObject || o is Component) {
				var src = o as GameObject ?? ((Component)o).go;
				var pairs = new List<Component>();
				var g = CloneTree(src, map, pairs);
				g.nm = src.nm + "(Clone)";
				for (int i = 0; i < pairs.Count; i += 2) Copy(pairs[i], pairs[i + 1], map, 0);
				Transform t = g.transform, st = src.transform;
				if (!place && ((object)parent == null || world) && (object)st.par != null) { t.lp = st.position; t.lr = st.rotation; t.ls = st.lossyScale; }
				if ((object)parent != null) t.Attach(parent, world && !place);
				if (place) { t.position = pos; t.rotation = rot; }
				EngineHost.Refresh(g);
				return (Object)map[o];
			}
			Object n = o is ScriptableObject ? (Object)New(o.GetType()) : (Object)o.MemberwiseClone();
			n.id = 0; n.dead = false; n.nm = o.nm + "(Clone)";
			Copy(o, n, map, 0);
			if (n is ScriptableObject) { EngineHost.Call(n, "Awake"); EngineHost.Call(n, "OnEnable"); }
			return n;
		}

		static GameObject CloneTree(GameObject s, Dictionary<object, object> map, List<Component> pairs) {
			var g = new GameObject(s.nm) { self = s.self, tag = s.tag, layer = s.layer, hideFlags = s.hideFlags };
			map[s] = g; map[s.transform] = g.transform;
			g.transform.lp = s.transform.lp; g.transform.lr = s.transform.lr; g.transform.ls = s.transform.ls;
			foreach (var c in s.comps) {
				if (c is Transform) continue;
				var d = (Component)New(c.GetType());
				d.go = g; g.comps.Add(d); EngineHost.comps.Add(d);
				if (c is Behaviour b) ((Behaviour)d).en = b.en;
				map[c] = d; pairs.Add(c); pairs.Add(d);
			}
			foreach (var k in s.transform.kids) {
				var kt = CloneTree(k.go, map, pairs).transform;
				kt.par = g.transform; g.transform.kids.Add(kt);
			}
			return g;
		}

		static bool Engine(Type t) { return t.Namespace != null && t.Namespace.StartsWith("UnityEngine"); }

		static bool Serialized(Type t) {
			if (t.IsArray) t = t.GetElementType();
			else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) t = t.GetGenericArguments()[0];
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
			return Engine(t) || t.IsSerializable && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		static void Copy(object s, object d, Dictionary<object, object> map, int depth) {
			if (depth > 10) return;
			bool ser = s is MonoBehaviour || s is ScriptableObject || !(s is Object) && !Engine(s.GetType());
			(s as ISerializationCallbackReceiver)?.OnBeforeSerialize();
			for (var t = s.GetType(); !bases.Contains(t); t = t.BaseType)
				foreach (var f in t.GetFields(All)) {
					if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (ser && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !Serialized(f.FieldType))) continue;
					f.SetValue(d, Dup(f.GetValue(s), map, ser, depth));
				}
			(d as ISerializationCallbackReceiver)?.OnAfterDeserialize();
		}

		static object Dup(object v, Dictionary<object, object> map, bool ser, int depth) {
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			var t = v.GetType();
			if (v is Array a) {
				var r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(Dup(a.GetValue(i), map, ser, depth + 1), i);
				return r;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				var r = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) r.Add(Dup(e, map, ser, depth + 1));
				return r;
			}
			if (!ser && v is IDictionary dict) {
				var r = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in dict) r[e.Key] = Dup(e.Value, map, ser, depth + 1);
				return r;
			}
			if (!ser && !Engine(t) || typeof(Delegate).IsAssignableFrom(t)) return v;
			var n = New(t);
			Copy(v, n, map, depth + 1);
			return n;
		}
	}
}
