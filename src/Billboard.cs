/*
 * Turns an object toward the FAR_3D camera in LateUpdate, after all Update calls have run, and
 * lets subclasses choose which rotation axes follow the camera.
 */
using UnityEngine;

/// <summary>
/// カメラの方を向くビルボード
/// </summary>
public class Billboard : MonoBehaviour {
	/// <summary>
	/// Saves the current local angles and lets LookAt face the camera. It then takes only pitch and
	/// yaw from the result and keeps the saved roll, and LateUpdate writes that back over what
	/// LookAt set.
	/// </summary>
	virtual protected Vector3 getLocalRot(Camera cam)
	{
        Vector3 ret = transform.localEulerAngles;       // グローバル空間での回転値のバックアップ

		// 全力でこっち向かせて
		transform.LookAt(cam.transform);

        // 3D表示の際の回転値を返却します
        Vector3 stereo = transform.localEulerAngles;                // 現状のグローバル空間回転値
        ret.x = stereo.x;
        ret.y = transform.localEulerAngles.y;

		return ret;
	}

	/// <summary>
	/// @ 最後に送ります
	/// </summary>
	protected void LateUpdate()
	{
		// 撮影に使用しているカメラ情報を見つける
		CameraManager cam = CameraManager.getInstance();
		if (cam == null) return;
		Camera stereo = cam.getCamera(CameraManager.LAYER.FAR_3D);
		if (stereo == null) return;
		
		// ビルボード計算
		transform.localEulerAngles = getLocalRot(stereo);
	}
}
