/*
 * Variant that follows the camera only in yaw: after LookAt, just y is taken and the saved x and z
 * are kept.
 */
using UnityEngine;

/// <summary>
/// カメラの方を向くビルボード Y
/// </summary>
public class BillboardY : Billboard {
	override protected Vector3 getLocalRot(Camera cam)
	{
		Vector3 ret = transform.localEulerAngles;		// グローバル空間での回転値のバックアップ
		
		// 全力でこっち向かせて
		transform.LookAt(cam.transform);
		ret.y = transform.localEulerAngles.y;
		
		return ret;
	}
}
