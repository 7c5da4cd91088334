/*
 * Variant that follows the camera only in pitch: after LookAt, just x is taken and the saved y and
 * z are kept.
 */
using UnityEngine;

/// <summary>
/// カメラの方を向くビルボード X
/// </summary>
public class BillboardX : Billboard {
	override protected Vector3 getLocalRot(Camera cam)
	{
		Vector3 ret = transform.localEulerAngles;		// グローバル空間での回転値のバックアップ
		
		// 全力でこっち向かせて
		transform.LookAt(cam.transform);
		ret.x = transform.localEulerAngles.x;
		
		return ret;
	}
}
