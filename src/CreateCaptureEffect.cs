/*
 * Asks the camera manager to capture the screen and shows the capture on a UI texture. The base
 * tween effect starts only after the capture arrives. The texture component is renamed on Awake
 * and destroyed along with this effect.
 */
using UnityEngine;

public class CreateCaptureEffect : ScreenEffect
{
	[SerializeField]
	private UITexture		_capture;

	public override void emit( System.Action onFinished = null )
	{
		//先にキャプチャを取ってから、カメラが切り替わった後にテクスチャ反映させる.
		SingletonBaseWithGameObject<CameraManager>.getInstance().captureScreen( delegate( Texture2D cap )
		{
			//描画用テクスチャに反映.
			_capture.mainTexture = cap;
			_capture.color = Color.white;
			_capture.MarkAsChanged();

			// Starting here means the tweens never play over an empty texture.
			base.emit( onFinished );
		} );
	}

	//----------------------------------------------------------------------------
	//	unity functions.
	//----------------------------------------------------------------------------
	void Awake()
	{
		if( _capture != null ){ _capture.name = "CreateCaptureEffect"; }
	}
	void Start()
	{
		Sys.assert( _capture != null, "capture is null." );
	}
	void OnDestroy()
	{
		if( _capture != null ){ GameObject.Destroy( _capture ); }
	}
}
