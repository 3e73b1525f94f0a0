// Stand-in for UnityEngine's GameObject: components, activation, tags, layers and messages.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object {
		internal List<Component> comps = new List<Component>();
		internal bool self = true;
		internal SceneData sc;
		public Transform transform { get; }
		public GameObject gameObject => this;
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }

		public GameObject() : this("New Game Object") {}
		public GameObject(string name) {
			nm = name;
			transform = new Transform { go = this };
			comps.Add(transform);
			sc = EngineHost.asset ? null : SceneManager.building ?? SceneManager.active;
			EngineHost.gos.Add(this);
			EngineHost.comps.Add(transform);
		}
		public GameObject(string name, params Type[] components) : this(name) { foreach (var t in components) AddComponent(t); }

		public bool activeSelf => self;
		// An object that belongs to no scene is an asset (a prefab): it is never active and its scripts get no messages.
		public bool activeInHierarchy => sc != null && activeChain;
		internal bool activeChain => self && ((object)transform.par == null || transform.par.go.activeChain);
		public Scene scene => new Scene { d = sc };
		public void SetActive(bool value) { if (self == value) return; self = value; EngineHost.Refresh(this); }
		public bool CompareTag(string tag) { return this.tag == tag; }
		internal void SetScene(SceneData s) { sc = s; foreach (var k in transform.kids) k.go.SetScene(s); }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) {
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var q in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (q != null && GetComponent(q) == null) AddComponent(q);
			var c = (Component)New(componentType);
			if (c is MonoBehaviour) Fill(c, 0);
			c.go = this; comps.Add(c); EngineHost.comps.Add(c);
			EngineHost.Refresh(c, activeInHierarchy);
			return c;
		}

		public T GetComponent<T>() { foreach (var c in comps) if (c is T t) return t; return default; }
		public Component GetComponent(Type type) { foreach (var c in comps) if (type.IsInstanceOfType(c)) return c; return null; }
		public Component GetComponent(string type) { foreach (var c in comps) if (c.GetType().Name == type) return c; return null; }
		public T[] GetComponents<T>() { return comps.OfType<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return comps.Where(type.IsInstanceOfType).ToArray(); }
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(comps.OfType<T>()); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return Down(includeInactive).OfType<T>().FirstOrDefault(); }
		public Component GetComponentInChildren(Type type, bool includeInactive = false) { return Down(includeInactive).FirstOrDefault(type.IsInstanceOfType); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Down(includeInactive).OfType<T>().ToArray(); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(Down(includeInactive).OfType<T>()); }
		public T GetComponentInParent<T>() { return Up(false).OfType<T>().FirstOrDefault(); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return Up(includeInactive).OfType<T>().ToArray(); }
		internal IEnumerable<Component> Down(bool inc) {
			if (!inc && !activeChain) yield break;
			foreach (var c in comps) yield return c;
			foreach (var k in transform.kids) foreach (var c in k.go.Down(inc)) yield return c;
		}
		IEnumerable<Component> Up(bool inc) {
			for (var t = transform; (object)t != null; t = t.par)
				if (inc || t.go.activeChain) foreach (var c in t.go.comps) yield return c;
		}
		IEnumerable<GameObject> Tree() { yield return this; foreach (var k in transform.kids) foreach (var g in k.go.Tree()) yield return g; }

		/// <summary>
		/// Only whole names match here, while Unity follows a name that contains '/' as a path
		/// through the hierarchy.
		/// </summary>
		public static GameObject Find(string name) { return EngineHost.gos.FirstOrDefault(g => !g.dead && g.activeInHierarchy && g.nm == name); }
		public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
		/// <summary>
		/// An unknown tag gives an empty array here, and so null from FindWithTag, while Unity
		/// throws a UnityException for a tag that is not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) { return EngineHost.gos.Where(g => !g.dead && g.activeInHierarchy && g.tag == tag).ToArray(); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { EngineHost.Send(new[] { this }, methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { EngineHost.Send(Tree(), methodName, parameter, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { EngineHost.Send(Up(true).Select(c => c.go).Distinct(), methodName, value, options); }
	}
}
