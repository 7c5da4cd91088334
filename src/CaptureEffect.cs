/*
 * Shows the camera manager's current screen capture on a UI texture while the base screen effect
 * plays, and deletes that capture once the effect finishes.
 */
using UnityEngine;

public class CaptureEffect : ScreenEffect
{
	[SerializeField]
	private UITexture		_capture;
	[SerializeField]
	private Color			_initColor	= Color.white;

	public override void emit( System.Action onFinished = null )
	{
		// 先にキャプチャ情報を取ると、重ねてキャプチャした時に問題が発生するためここで行う.
		var camMgr = SingletonBaseWithGameObject<CameraManager>.getInstance();

		base.emit( delegate
		{
			// The capture is deleted before the caller's callback runs.
			camMgr.deleteCapture();
			if( onFinished != null ){ onFinished(); }
		} );
		//描画用テクスチャに反映.
		var cap = camMgr.cap;
		if( cap != null )
		{
			_capture.mainTexture = cap;
			_capture.color = _initColor;
			_capture.MarkAsChanged();
		}
	}
}
