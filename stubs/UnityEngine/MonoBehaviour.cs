// Stand-in for the Unity engine: MonoBehaviour, the base of the game's scripts. The engine calls
// their Awake, OnEnable, Start, Update, LateUpdate, OnDisable and OnDestroy by name (StandIn).
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken;
		internal bool _started;

		// runs up to its first yield now; an inactive object can start none, as in the engine
		public Coroutine StartCoroutine(IEnumerator routine) {
			if (!canStart()) return null;
			return StandIn.startCoroutine(this, routine, null);
		}

		bool canStart() {
			if (gameObject._inScene && gameObject.activeInHierarchy) return true;
			StandIn.log("Coroutine couldn't be started because the game object '" + name + "' is inactive!", LogType.Error);
			return false;
		}

		// the method of that name on this script, run as a coroutine that StopCoroutine(name) can stop
		public Coroutine StartCoroutine(string methodName) {
			if (!canStart()) return null;
			MethodInfo m = StandIn.findMessage(GetType(), methodName);
			if (m == null) {
				StandIn.log("Coroutine '" + methodName + "' couldn't be started!", LogType.Error);
				return null;
			}
			IEnumerator routine = m.Invoke(this, null) as IEnumerator;
			return routine == null ? null : StandIn.startCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(Coroutine routine) {
			StandIn.stopCoroutine(this, routine, null);
		}

		public void StopCoroutine(string methodName) {
			StandIn.stopCoroutine(this, null, methodName);
		}
	}
}
