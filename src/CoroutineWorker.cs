/*
 * Runs swappable enumerator jobs on one long-lived coroutine of a given MonoBehaviour: calc idles
 * while no work is set, steps through the work, then clears it.
 */
using UnityEngine;
using System.Collections;

public class CoroutineWorker
{
	private IEnumerator _work;
	private Coroutine _coroutine;
	private bool _dirty;

	public bool isEmpty { get { return _work == null; } }

	public void start(MonoBehaviour invoker) {
		stop (invoker);
		_coroutine = invoker.StartCoroutine(calc());
	}

	public void start(MonoBehaviour invoker, IEnumerator w) {
		start(invoker);
		setWork(w);
	}

	public void stop(MonoBehaviour invoker) {
		if (null == invoker || null == _coroutine) return;

		invoker.StopCoroutine(_coroutine);
		_coroutine = null;
	}

	public void setWork(IEnumerator w) {
		_work = w;
		_dirty = true;
	}

	private IEnumerator calc() {
		while(true) {
			while(null == _work) yield return null;

			_dirty = false;

			while(_work.MoveNext()) {
				yield return _work.Current;
			}
			// The loop re-reads _work each step, so work set mid-run takes over at once; _dirty
			// then keeps it for one more pass before it is cleared.
			if (! _dirty) _work = null;
		}
	}
}
