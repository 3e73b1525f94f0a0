// Stand-in for UnityEngine's AndroidJavaClass and AndroidJavaObject: a plain device stand-in with no Java VM; it records each call and answers empty values.
using System.Collections.Generic;

namespace UnityEngine {
	public class AndroidJavaObject : System.IDisposable {
		public static List<string> calls = new List<string>();
		public string className;
		public AndroidJavaObject(string className) { this.className = className; }
		public T Call<T>(string methodName, params object[] args) { calls.Add(className + "." + methodName); return default; }
		public T GetStatic<T>(string fieldName) {
			if (typeof(T) == typeof(string)) return (T)(object)string.Empty;
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(className + "." + fieldName);
			return default;
		}
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) { }
	}
}
