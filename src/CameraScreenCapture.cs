using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// On the background camera: captures the whole screen, as drawn at the end of the frame, into a
/// texture (the capture that a section change fades out from).
/// </summary>
public class CameraScreenCapture : MonoBehaviour {
	public void shootScreen(Action<Texture2D> onShoot) {
		StartCoroutine(shootScreenRoutine(onShoot));
	}

	private IEnumerator shootScreenRoutine(Action<Texture2D> onShoot) {
		// 描画が終わってから読む
		yield return new WaitForEndOfFrame();

		Texture2D tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		tex.Apply();

		onShoot(tex);
	}
}
