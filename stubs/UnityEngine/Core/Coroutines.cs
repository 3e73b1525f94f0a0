// Stand-in for UnityEngine's coroutine types: Coroutine, the yield instructions and AsyncOperation.
using System;
using System.Collections;

namespace UnityEngine {
	public class YieldInstruction {}

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator e;
		internal Coroutine parent;
		internal string name;
		internal bool done;
		// What it waits for: 0 next frame, 1 scaled time, 3 end of frame, 4 fixed step, 5 another coroutine, 6 an AsyncOperation.
		internal int kind, frame, stamp;
		internal double until;
		internal AsyncOperation op;
	}

	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction {}
	public sealed class WaitForFixedUpdate : YieldInstruction {}

	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() {}
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction {
		double until = -1;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting {
			get {
				if (until < 0) until = Time.rt + waitTime;
				if (Time.rt < until) return true;
				until = -1;
				return false;
			}
		}
	}
	public sealed class WaitUntil : CustomYieldInstruction {
		readonly Func<bool> f;
		public WaitUntil(Func<bool> predicate) { f = predicate; }
		public override bool keepWaiting => !f();
	}
	public sealed class WaitWhile : CustomYieldInstruction {
		readonly Func<bool> f;
		public WaitWhile(Func<bool> predicate) { f = predicate; }
		public override bool keepWaiting => f();
	}

	public class AsyncOperation : YieldInstruction {
		bool done;
		public virtual bool isDone => done;
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
		/// <summary>
		/// A handler added after Finish is never called in this stub, unlike Unity, which calls it
		/// at once when the operation is already done.
		/// </summary>
		public event Action<AsyncOperation> completed;
		internal void Finish() { done = true; progress = 1f; completed?.Invoke(this); }
	}
}
