/*
 * Turns a GameObject toward a fixed world position a little each frame, by default only around the
 * vertical axis. Each update slerps the rotation toward the look rotation. Once the rotation
 * quaternion's y component changes by less than the tolerance in one frame, it snaps to the exact
 * target rotation and succeeds.
 */
using UnityEngine;

public class LookAtTask : ITask {
	//--------------------------------------------------------------
	public const float ROTATE_SPEED_DEFAULT = 10f;	// 回転速度(rad/s).
	/// <summary>
	/// Compared in update against the change of the rotation quaternion's y component between two
	/// frames.
	/// </summary>
	public const float ROTATE_TOLERANCE = 0.001f;	// 見ている状態とみなす角度(rad).

	private GameObject _entityPrefab = null;
	private Vector3 _targetPos = Vector3.zero;
	private float _rotateSpeed = ROTATE_SPEED_DEFAULT;
	private bool _rotateYOnly = true;	// falseだとX軸も回転させる.

	public LookAtTask(GameObject entityPrefab, Vector3 targetPos, float? rotateSpeed = null, bool rotateYOnly = true)
	{
		_entityPrefab = entityPrefab;
		_targetPos = targetPos;
		_rotateSpeed = (rotateSpeed != null) ? (float)rotateSpeed : ROTATE_SPEED_DEFAULT;
		_rotateYOnly = rotateYOnly;
	}

	public void init()
	{
	}

	/// <summary>
	/// Quaternion.Slerp clamps t to 0..1. With speed 10 and a 0.016 s frame, t is 0.16, so the
	/// rotation moves 16% of the remaining way each frame.
	/// </summary>
	public TaskSystem.RESULT update()
	{
		// 回転前のY軸.
		float beforeY = _entityPrefab.transform.rotation.y;
		// ターゲット方向へのベクトル.
		Vector3 v = _targetPos - _entityPrefab.transform.position;
		// Y軸を固定したいのでターゲットベクトルのY軸を0にして回転させる.
		if( _rotateYOnly ) v.y = 0f;
		// ターゲットベクトルから回転量を求める.
		Quaternion q = Quaternion.LookRotation(v);

		// 回転している状態に変化.
		_entityPrefab.transform.rotation =
			  Quaternion.Slerp(_entityPrefab.transform.rotation, q, _rotateSpeed * Time.deltaTime);

		// 回転後のY軸と回転前のY軸を比較して差分が誤差未満の場合.
		if( System.Math.Abs( _entityPrefab.transform.rotation.y - beforeY ) < ROTATE_TOLERANCE ) {
			// 指定座標を向いている状態に.
			_entityPrefab.transform.rotation = q;
			return TaskSystem.RESULT.SUCCESS;
		}
		return TaskSystem.RESULT.RUNNING;
	}

	public void end()
	{
	}
}
