/*
 * Implements a NetworkProcess that sends nothing: after one second it reports success with an
 * empty NetworkResponse, and its progress always reads 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NetworkProcessDummy : NetworkProcess
{
	private const float DUMMY_WAIT_SEC = 1.0f;

	public override float progress
	{
		get { return 1.0f; }
	}

	protected override IEnumerator connectInternal()
	{
		yield return new WaitForSeconds(DUMMY_WAIT_SEC);

		ReceiveResponseCallback();

		yield break;
	}

	private void ReceiveResponseCallback()
	{
		NetworkResponse response = new NetworkResponse();
		successConnect(response);
	}
}
