// Stand-in for UnityEngine's Debug: log calls write one line each to standard output; drawing calls draw nothing.
using System;

namespace UnityEngine {
	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) {
			var at = exception.StackTrace?.Split('\n')[0].Trim();
			Console.WriteLine("Exception: " + exception.GetType().Name + ": " + exception.Message + (at == null ? "" : " " + at));
		}
		public static void LogException(Exception exception, Object context) { LogException(exception); }
		public static void Assert(bool condition, object message = null) { if (!condition) LogError("Assertion failed" + (message == null ? "" : ": " + message)); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) {}
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) {}
		/// <summary>
		/// Does nothing here, unlike Unity, which pauses the editor.
		/// </summary>
		public static void Break() {}
	}
}
