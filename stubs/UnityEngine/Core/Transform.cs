// Stand-in for UnityEngine's Transform: the parent/child tree and local/world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable {
		internal Vector3 lp, ls = Vector3.one;
		internal Quaternion lr = Quaternion.identity;
		internal Transform par;
		internal List<Transform> kids = new List<Transform>();
		internal Transform() {}

		public Transform parent { get => par; set => SetParent(value); }
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays) { Attach(p, worldPositionStays); EngineHost.Refresh(go); }
		internal void Attach(Transform p, bool stay) {
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			if ((object)par != p) { par?.kids.Remove(this); p?.kids.Add(this); par = p; }
			if ((object)p != null) go.SetScene(p.go.sc);
			if (stay) { position = wp; rotation = wr; localScale = (object)p == null ? ws : Div(ws, p.lossyScale); }
		}
		public Transform root { get { var t = this; while ((object)t.par != null) t = t.par; return t; } }
		public int childCount => kids.Count;
		public Transform GetChild(int index) { return kids[index]; }
		public Transform Find(string n) {
			var t = this;
			foreach (var part in n.Split('/')) { t = t.kids.Find(k => k.go.nm == part); if ((object)t == null) return null; }
			return t;
		}
		/// <summary>
		/// A root gives 0 here and SetSiblingIndex leaves it in place, whereas in Unity roots keep
		/// their own order among the scene's root objects.
		/// </summary>
		public int GetSiblingIndex() { return (object)par == null ? 0 : par.kids.IndexOf(this); }
		public void SetSiblingIndex(int index) { if ((object)par != null) { par.kids.Remove(this); par.kids.Insert(System.Math.Min(index, par.kids.Count), this); } }
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
		public void DetachChildren() { foreach (var k in kids.ToArray()) k.SetParent(null); }
		public bool IsChildOf(Transform p) { for (var t = this; (object)t != null; t = t.par) if (t == p) return true; return false; }
		public IEnumerator GetEnumerator() { return kids.ToArray().GetEnumerator(); }

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Quaternion localRotation { get => lr; set => lr = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 position {
			get => (object)par == null ? lp : par.TransformPoint(lp);
			set => lp = (object)par == null ? value : par.InverseTransformPoint(value);
		}
		public Quaternion rotation {
			get => (object)par == null ? lr : par.rotation * lr;
			set => lr = (object)par == null ? value : Quaternion.Inverse(par.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
		public Vector3 lossyScale => (object)par == null ? ls : Vector3.Scale(par.lossyScale, ls);
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 forward => rotation * Vector3.forward;
		public Matrix4x4 localToWorldMatrix => (object)par == null ? Matrix4x4.TRS(lp, lr, ls) : par.localToWorldMatrix * Matrix4x4.TRS(lp, lr, ls);
		public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

		public Vector3 TransformPoint(Vector3 p) { var v = lr * Vector3.Scale(ls, p) + lp; return (object)par == null ? v : par.TransformPoint(v); }
		public Vector3 InverseTransformPoint(Vector3 p) { if ((object)par != null) p = par.InverseTransformPoint(p); return Div(Quaternion.Inverse(lr) * (p - lp), ls); }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		public Vector3 TransformVector(Vector3 v) { var r = lr * Vector3.Scale(ls, v); return (object)par == null ? r : par.TransformVector(r); }
		public Vector3 InverseTransformVector(Vector3 v) { if ((object)par != null) v = par.InverseTransformVector(v); return Div(Quaternion.Inverse(lr) * v, ls); }
		// A zero scale axis maps back to zero, as the engine's singular inverse does.
		static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z); }

		public void Translate(Vector3 translation, Space relativeTo = Space.Self) { position += relativeTo == Space.World ? translation : TransformDirection(translation); }
		public void Translate(float x, float y, float z, Space relativeTo = Space.Self) { Translate(new Vector3(x, y, z), relativeTo); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self) {
			if (relativeTo == Space.Self) lr = lr * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			var q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
	}
}
