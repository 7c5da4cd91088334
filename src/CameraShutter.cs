using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// On the render-target camera: renders the given layers over a background colour into a texture
/// of the given size.
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraShutter : MonoBehaviour {
	/// <param name="cullingMask">layers drawn</param>
	/// <param name="withAlpha">the texture keeps the alpha channel (a transparent background)</param>
	/// <param name="mipmap">the texture gets mipmaps</param>
	public void shoot(int width, int height, int cullingMask, Color bgColor, Action<Texture2D> onShoot, bool withAlpha, bool mipmap) {
		StartCoroutine(shootRoutine(width, height, cullingMask, bgColor, onShoot, withAlpha, mipmap));
	}

	private IEnumerator shootRoutine(int width, int height, int cullingMask, Color bgColor, Action<Texture2D> onShoot, bool withAlpha, bool mipmap) {
		yield return new WaitForEndOfFrame();

		Camera cam = GetComponent<Camera>();
		RenderTexture rt = new RenderTexture(width, height, 24);
		cam.cullingMask = cullingMask;
		cam.backgroundColor = bgColor;
		cam.targetTexture = rt;
		cam.Render();

		RenderTexture prevActive = RenderTexture.active;
		RenderTexture.active = rt;
		Texture2D tex = new Texture2D(width, height, withAlpha ? TextureFormat.ARGB32 : TextureFormat.RGB24, mipmap);
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		tex.Apply();
		RenderTexture.active = prevActive;

		cam.targetTexture = null;
		Destroy(rt);

		onShoot(tex);
	}
}
