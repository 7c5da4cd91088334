/*
 * Parents an effect kicked through EffectKickerByPath to the camera of a configured layer,
 * ignoring the parent the caller gives. copy takes that layer from either kind of camera-attached
 * kicker.
 */
using UnityEngine;

public class AttachCameraEffectKickerByPath : EffectKickerByPath {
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
		// If no camera exists on the layer, nothing is kicked and null is returned.
		var camera = SingletonBaseWithGameObject<CameraManager>.getInstance().getCamera(_attachLayer);
		if(camera == null)
			return null;

		return base.kick(camera.gameObject.transform);
	}


	public override void copy(AbstractEffectKicker from) {
		base.copy(from);

		// The source is tried as the path kicker first and then as the plain camera kicker; any
		// other type keeps _attachLayer unchanged after the base copy.
		var kickerA = (from as AttachCameraEffectKickerByPath);
		if(kickerA != null) {
			_attachLayer = kickerA.attachLayer;
			return;
		}

		var kickerB = (from as AttachCameraEffectKicker);
		if(kickerB != null) {
			_attachLayer = kickerB.attachLayer;
			return;
		}
	}
}
