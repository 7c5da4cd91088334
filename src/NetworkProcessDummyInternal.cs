/*
 * Simulates a network call: connect starts a coroutine that waits one second, then invokes the
 * response callback if one is set.
 */
using UnityEngine;
using System.Collections;

public class NetworkProcessDummyInternal : MonoBehaviour {
	public delegate void ReceiveResponseCallback();
	private const float DUMMY_WAIT_SEC = 1.0f;

	private ReceiveResponseCallback _receiveResponseCallback;
	public ReceiveResponseCallback receiveResponseCallback {
		get { return _receiveResponseCallback; }
		set { _receiveResponseCallback = value; }
	}

	public void connect() {
		// The coroutine is started by name, so a StopCoroutine call with the same name can cancel
		// it.
		StartCoroutine("connectCoroutine");
	}

	private IEnumerator connectCoroutine() {
		yield return new WaitForSeconds(DUMMY_WAIT_SEC);
		// With no callback set, the wait ends silently.
		if(_receiveResponseCallback != null) {
			_receiveResponseCallback();
		}
	}
}
