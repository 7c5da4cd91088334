// Stand-in for the Unity engine: coroutines and what they wait on. A coroutine runs at once up to
// its first yield, then once a frame after Update whenever what it yielded is over: null (the
// next frame), WaitForSeconds (time), WaitForEndOfFrame (after LateUpdate), WWW and
// AsyncOperation (isDone), Coroutine (its end), or an IEnumerator (run as a nested coroutine).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour _owner;
		internal IEnumerator _routine;
		internal string _methodName;
		internal bool _done;
		internal object _wait;
		internal int _yieldFrame;
		internal float _resumeAt;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float _seconds;

		public WaitForSeconds(float seconds) { _seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool _isDone;

		public bool isDone { get { return _isDone; } }
		public float progress { get { return _isDone ? 1f : 0f; } }
	}

	public static partial class StandIn
	{
		static readonly List<Coroutine> _coroutines = new List<Coroutine>();

		internal static Coroutine startCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
			Coroutine c = new Coroutine();
			c._owner = owner;
			c._routine = routine;
			c._methodName = methodName;
			_coroutines.Add(c);
			advance(c);
			return c;
		}

		// stops one coroutine, those of a method name, or (both null) all of the owner's
		internal static void stopCoroutine(MonoBehaviour owner, Coroutine routine, string methodName) {
			foreach (Coroutine c in _coroutines.ToArray()) {
				if (c._owner != owner && !ReferenceEquals(c._owner, owner)) continue;
				if (routine != null && c != routine) continue;
				if (methodName != null && c._methodName != methodName) continue;
				c._done = true;
				_coroutines.Remove(c);
			}
		}

		static void advance(Coroutine c) {
			bool more;
			try {
				more = c._routine.MoveNext();
			} catch (System.Exception e) {
				logException(e);
				more = false;
			}
			if (!more || c._done) {
				c._done = true;
				_coroutines.Remove(c);
				return;
			}
			object y = c._routine.Current;
			if (y is IEnumerator) y = startCoroutine(c._owner, (IEnumerator)y, null);
			if (y is WaitForSeconds) c._resumeAt = Time.time + ((WaitForSeconds)y)._seconds;
			c._wait = y;
			c._yieldFrame = frameCount;
		}

		static bool ready(Coroutine c, bool endOfFrame) {
			object w = c._wait;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w is Coroutine) return ((Coroutine)w)._done;
			if (w is WWW) return ((WWW)w).isDone;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (c._yieldFrame >= frameCount) return false;
			if (w is WaitForSeconds) return Time.time >= c._resumeAt;
			return true;
		}

		static void stepCoroutines(bool endOfFrame) {
			foreach (Coroutine c in _coroutines.ToArray()) {
				if (c._done || c._owner._destroyed) continue;
				if (ready(c, endOfFrame)) advance(c);
			}
		}
	}
}
