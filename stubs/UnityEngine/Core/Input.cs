// Stand-in for UnityEngine's Input, Touch, TouchPhase and KeyCode: input that the host scripts through EngineHost.
using System.Collections.Generic;

namespace UnityEngine {
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { None = 0, Escape = 27, Alpha1 = 49, BackQuote = 96, E = 101, O = 111, Q = 113, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, LeftShift = 304 }

	public struct Touch {
		public int fingerId, tapCount;
		public Vector2 position, deltaPosition;
		public float deltaTime, pressure, maximumPossiblePressure;
		public TouchPhase phase;
	}

	public static class Input {
		static Touch[] cur = new Touch[0];
		static HashSet<KeyCode> keys = new HashSet<KeyCode>(), prevKeys = new HashSet<KeyCode>();
		static int buttons, prevButtons;
		internal static Touch[] next;
		internal static HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
		internal static int nextButtons;
		internal static Vector3 nextMouse;

		public static Touch[] touches => (Touch[])cur.Clone();
		public static int touchCount => cur.Length;
		public static Touch GetTouch(int index) { return cur[index]; }
		/// <summary>
		/// Fixed to true in this stub, while Unity reports whether the device supports touch.
		/// </summary>
		public static bool touchSupported => true;
		public static bool touchPressureSupported { get; internal set; }
		public static bool multiTouchEnabled { get; set; } = true;
		// As on a device: the first touch also moves the mouse and holds its left button.
		public static bool simulateMouseWithTouches { get; set; } = true;
		public static Vector3 mousePosition { get; private set; }
		public static bool GetMouseButton(int button) { return (buttons >> button & 1) != 0; }
		public static bool GetMouseButtonDown(int button) { return ((buttons & ~prevButtons) >> button & 1) != 0; }
		public static bool GetMouseButtonUp(int button) { return ((prevButtons & ~buttons) >> button & 1) != 0; }
		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !prevKeys.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !keys.Contains(key) && prevKeys.Contains(key); }
		public static bool anyKey => keys.Count > 0 || buttons != 0;
		public static bool anyKeyDown => !keys.IsSubsetOf(prevKeys) || (buttons & ~prevButtons) != 0;
		// The default axes, from the arrow keys alone: -1, 0 or 1.
		public static float GetAxis(string axisName) {
			// Unity's default axes also read the A, D, W and S keys and ease toward the target
			// over several frames, so values between -1 and 1 occur there, while here the value
			// jumps at once; an unknown axis name gives 0 here, where Unity throws an
			// ArgumentException.
			if (axisName == "Horizontal") return (GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) ? 1f : 0f);
			if (axisName == "Vertical") return (GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) ? 1f : 0f);
			return 0f;
		}

		// Touches set by the host hold for the next frame; a touch left alone stays down as Stationary until it ends.
		internal static void Advance() {
			prevKeys = keys; keys = new HashSet<KeyCode>(nextKeys);
			var prev = cur;
			if (next != null) {
				cur = next; next = null;
				for (int i = 0; i < cur.Length; i++) {
					cur[i].deltaTime = Time.unscaledDeltaTime;
					foreach (var p in prev)
						if (p.fingerId == cur[i].fingerId && cur[i].deltaPosition == Vector2.zero) cur[i].deltaPosition = cur[i].position - p.position;
				}
			} else {
				var l = new List<Touch>();
				foreach (var p in prev)
					if (p.phase != TouchPhase.Ended && p.phase != TouchPhase.Canceled) { var q = p; q.phase = TouchPhase.Stationary; q.deltaPosition = Vector2.zero; l.Add(q); }
				cur = l.ToArray();
			}
			prevButtons = buttons; buttons = nextButtons; mousePosition = nextMouse;
			if (simulateMouseWithTouches && cur.Length > 0) {
				mousePosition = cur[0].position;
				buttons = cur[0].phase == TouchPhase.Ended || cur[0].phase == TouchPhase.Canceled ? buttons & ~1 : buttons | 1;
			}
		}
		internal static void Reset() {
			cur = new Touch[0]; next = null;
			keys.Clear(); prevKeys.Clear(); nextKeys.Clear();
			buttons = prevButtons = nextButtons = 0;
			mousePosition = nextMouse = Vector3.zero;
			multiTouchEnabled = simulateMouseWithTouches = true;
			touchPressureSupported = false;
		}
	}
}
