/*
 * Kicks an effect the way EffectKicker does, but parents it to the camera of a configured layer
 * instead of the transform the caller passes. The layer is set in the inspector, defaults to BG
 * and is carried over by copy.
 */
using UnityEngine;

public class AttachCameraEffectKicker : EffectKicker {
	//================================================================================
	// Member
	//================================================================================
	[SerializeField]
	private CameraManager.LAYER		_attachLayer = CameraManager.LAYER.BG;
		

	//================================================================================
	// 実装
	//================================================================================

	//============================================================
	// データ取得
	//------------------------------
	public CameraManager.LAYER			attachLayer { get { return _attachLayer; } }

	//============================================================
	// メソッド
	//------------------------------
	//エフェクトを起動する
	public override IHandle				kick(Transform parent) {
		// The parent argument is ignored; the camera found for _attachLayer becomes the parent.
		var camera = SingletonBaseWithGameObject<CameraManager>.getInstance().getCamera(_attachLayer);
		// With no camera on the layer, nothing is kicked and the caller gets null.
		if(camera == null)
			return null;

		return base.kick(camera.gameObject.transform);
	}
				

	public override void				copy(AbstractEffectKicker from) {
		base.copy(from);

		// Base fields are always copied first; the layer is taken only when the source is also
		// this type, otherwise the current layer stays.
		var kicker = (from as AttachCameraEffectKicker);
		if(kicker == null)
			return;

		_attachLayer = kicker.attachLayer;
	}
}
