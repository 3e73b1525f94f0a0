// Stand-in for GoKit's tween properties: each drives one named property or field of the target
// by reflection, from the value read when the tween starts to the end value (plus start if relative).
using System;
using System.Reflection;
using UnityEngine;

public abstract class AbstractTweenProperty {
	protected bool _isRelative;
	internal abstract void prepare(object target);
	internal abstract void tick(float t);
}

public abstract class GoValueTweenProperty<T> : AbstractTweenProperty {
	protected string propertyName;
	protected T _startValue, _endValue, _givenEndValue;
	protected object _target;
	MemberInfo member;

	protected GoValueTweenProperty(string propertyName, T endValue, bool isRelative) {
		this.propertyName = propertyName;
		_givenEndValue = endValue;
		_isRelative = isRelative;
	}

	public void resetWithNewEndValue(T endValue) { _givenEndValue = endValue; }

	protected object getMember() => member is PropertyInfo p ? p.GetValue(_target) : ((FieldInfo)member).GetValue(_target);
	protected void setMember(object v) {
		if (member is PropertyInfo p) p.SetValue(_target, v); else ((FieldInfo)member).SetValue(_target, v);
	}

	protected virtual T read() => (T)getMember();
	protected virtual void write(T v) => setMember(v);
	protected abstract T lerp(T a, T b, float t);
	protected abstract T add(T a, T b);

	internal override void prepare(object target) {
		_target = target;
		const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		member = null;
		for (Type t = target.GetType(); t != null && member == null; t = t.BaseType)
			member = (MemberInfo)t.GetProperty(propertyName, f) ?? t.GetField(propertyName, f);
		if (member == null) throw new MissingMemberException(target.GetType().Name, propertyName);
		_startValue = read();
		_endValue = _isRelative ? add(_startValue, _givenEndValue) : _givenEndValue;
	}

	internal override void tick(float t) => write(lerp(_startValue, _endValue, t));
}

public class FloatTweenProperty : GoValueTweenProperty<float> {
	public FloatTweenProperty(string propertyName, float endValue, bool isRelative = false) : base(propertyName, endValue, isRelative) {}
	protected override float lerp(float a, float b, float t) => a + (b - a) * t;
	protected override float add(float a, float b) => a + b;
}

public class IntTweenProperty : GoValueTweenProperty<int> {
	public IntTweenProperty(string propertyName, int endValue, bool isRelative = false) : base(propertyName, endValue, isRelative) {}
	protected override int lerp(int a, int b, float t) => Mathf.RoundToInt(a + (b - a) * t);
	protected override int add(int a, int b) => a + b;
}

public class ColorTweenProperty : GoValueTweenProperty<Color> {
	public ColorTweenProperty(string propertyName, Color endValue, bool isRelative = false) : base(propertyName, endValue, isRelative) {}
	protected override Color lerp(Color a, Color b, float t) => Color.LerpUnclamped(a, b, t);
	protected override Color add(Color a, Color b) => a + b;
}

public class Vector2TweenProperty : GoValueTweenProperty<Vector2> {
	public Vector2TweenProperty(string propertyName, Vector2 endValue, bool isRelative = false) : base(propertyName, endValue, isRelative) {}
	protected override Vector2 lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * t;
	protected override Vector2 add(Vector2 a, Vector2 b) => a + b;
}

public class Vector3TweenProperty : GoValueTweenProperty<Vector3> {
	public Vector3TweenProperty(string propertyName, Vector3 endValue, bool isRelative = false) : base(propertyName, endValue, isRelative) {}
	protected override Vector3 lerp(Vector3 a, Vector3 b, float t) => Vector3.LerpUnclamped(a, b, t);
	protected override Vector3 add(Vector3 a, Vector3 b) => a + b;
}

// One component (0 x, 1 y, 2 z) of a Vector3 member.
public class Vector3ComponentTweenProperty : FloatTweenProperty {
	int axis;
	public Vector3ComponentTweenProperty(string propertyName, int axis, float endValue, bool isRelative = false) : base(propertyName, endValue, isRelative) { this.axis = axis; }
	protected override float read() => ((Vector3)getMember())[axis];
	protected override void write(float v) {
		Vector3 vec = (Vector3)getMember();
		vec[axis] = v;
		setMember(vec);
	}
}

public class PositionTweenProperty : Vector3TweenProperty {
	internal Transform endTransform;
	public PositionTweenProperty(Vector3 endValue, bool isRelative = false, bool useLocalPosition = false) : base(useLocalPosition ? "localPosition" : "position", endValue, isRelative) {}
	internal override void tick(float t) {
		if (endTransform != null) _endValue = endTransform.position;
		base.tick(t);
	}
}

public class ScaleTweenProperty : Vector3TweenProperty {
	public ScaleTweenProperty(Vector3 endValue, bool isRelative = false) : base("localScale", endValue, isRelative) {}
}

// Euler angles; an absolute end value turns the short way round each axis.
public class EulerAnglesTweenProperty : Vector3TweenProperty {
	public EulerAnglesTweenProperty(Vector3 endValue, bool isRelative = false, bool useLocalRotation = false) : base(useLocalRotation ? "localEulerAngles" : "eulerAngles", endValue, isRelative) {}
	internal override void prepare(object target) {
		base.prepare(target);
		if (!_isRelative)
			_endValue = _startValue + new Vector3(Mathf.DeltaAngle(_startValue.x, _endValue.x), Mathf.DeltaAngle(_startValue.y, _endValue.y), Mathf.DeltaAngle(_startValue.z, _endValue.z));
	}
}

public class RotationQuaternionTweenProperty : GoValueTweenProperty<Quaternion> {
	public RotationQuaternionTweenProperty(Quaternion endValue, bool isRelative = false, bool useLocalRotation = false) : base(useLocalRotation ? "localRotation" : "rotation", endValue, isRelative) {}
	protected override Quaternion lerp(Quaternion a, Quaternion b, float t) => Quaternion.SlerpUnclamped(a, b, t);
	protected override Quaternion add(Quaternion a, Quaternion b) => a * b;
}
