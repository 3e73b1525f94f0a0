// Stand-in for UnityEngine's Component, Behaviour, MonoBehaviour and ScriptableObject: scripts, their coroutines and invokes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Component : Object {
		internal GameObject go;
		internal bool awoken, on, started;
		public GameObject gameObject => go;
		public Transform transform => go?.transform;
		public string tag { get => go.tag; set => go.tag = value; }
		/// <summary>
		/// Any tag is accepted here; Unity reports an error for a tag that is not defined.
		/// </summary>
		public bool CompareTag(string tag) { return go.tag == tag; }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public Component GetComponent(string type) { return go.GetComponent(type); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public Component[] GetComponents(Type type) { return go.GetComponents(type); }
		public void GetComponents<T>(List<T> results) { go.GetComponents(results); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type type, bool includeInactive = false) { return go.GetComponentInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { go.GetComponentsInChildren(includeInactive, results); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return go.GetComponentsInParent<T>(includeInactive); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessage(methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.BroadcastMessage(methodName, parameter, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessageUpwards(methodName, value, options); }
	}

	public class Behaviour : Component {
		internal bool en = true;
		public bool enabled {
			get => en;
			set { if (en == value) return; en = value; if ((object)go != null) EngineHost.Refresh(this, go.activeInHierarchy); }
		}
		public bool isActiveAndEnabled => en && (object)go != null && go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour {
		public Coroutine StartCoroutine(IEnumerator routine) {
			if (dead || !go.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!"); return null; }
			return EngineHost.Run(this, routine);
		}
		public Coroutine StartCoroutine(string methodName, object value = null) {
			var m = EngineHost.Find(GetType(), methodName, value);
			var c = StartCoroutine((IEnumerator)EngineHost.Invoke(m, this, m.GetParameters().Length == 0 ? null : new[] { value }));
			if (c != null) c.name = methodName;
			return c;
		}
		public void StopCoroutine(IEnumerator routine) { EngineHost.Stop(this, c => c.e == routine); }
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
		public void StopCoroutine(string methodName) { EngineHost.Stop(this, c => c.name == methodName); }
		public void StopAllCoroutines() { EngineHost.Stop(this, c => true); }
		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineHost.invokes.Add(new EngineHost.Inv { mb = this, name = methodName, at = Time.timeD + time, rate = repeatRate }); }
		public void CancelInvoke() { EngineHost.invokes.RemoveAll(v => v.mb == (object)this); }
		public void CancelInvoke(string methodName) { EngineHost.invokes.RemoveAll(v => v.mb == (object)this && v.name == methodName); }
		public bool IsInvoking(string methodName) { return EngineHost.invokes.Exists(v => v.mb == (object)this && v.name == methodName); }
		public static void print(object message) { Debug.Log(message); }
	}

	public class ScriptableObject : Object {
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type) {
			var o = (ScriptableObject)New(type);
			Fill(o, 0);
			EngineHost.Call(o, "Awake"); EngineHost.Call(o, "OnEnable");
			return o;
		}
	}
}
