/*
 * Each LateUpdate, also in edit mode, turns the camera to face a smoothed target position plus an
 * offset. The smoothed position is kept between frames, seeded from the target at Start, and moved
 * toward the target by a lerp whose factor grows with lerpSpd and frame time.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class CameraTargetAim : MonoBehaviour
{
	[SerializeField]
	private Transform _target;
	[SerializeField]
	private bool _fixUp;
	private Vector3 _oldTargetPos = Vector3.zero;
	[SerializeField]
	private Vector3 _offset = Vector3.zero;
	[SerializeField]
	private Vector3 _upVec = Vector3.up;
	[SerializeField]
	private float _lerpSpd = 1f;

	public Transform target { get { return _target; } set { _target = value; } }
	public Vector3 offset { get { return _offset; } set { _offset = value; } }
	public Vector3 upVec { get { return _upVec; } set { _upVec = value; } }
	public bool fixUp { get { return _fixUp; } set { _fixUp = value; } }
	public float lerpSpd { get { return _lerpSpd; } set { _lerpSpd = value; } }

	public void update() {
		if (null == _target) return;

		// With zero or negative frame time, as when paused, the huge factor is clamped to 1 by
		// Lerp, so the aim snaps to the target; e.g. lerpSpd 2 at 0.1 s moves 20% of the way.
		float t = (Time.deltaTime <= 0f) ? float.MaxValue : _lerpSpd * Time.deltaTime;
		Vector3 pos = Vector3.Lerp(_oldTargetPos, _target.position, t);
		Vector3 dir = pos + _offset - transform.position;

		Quaternion rot = Quaternion.identity;
		// LookRotation needs a non-zero direction, so a camera exactly at the aim point falls back
		// to identity.
		if (dir != Vector3.zero) {
			rot = _fixUp ? Quaternion.LookRotation(dir, _upVec) : Quaternion.LookRotation(dir);
		}
		// Sets the world rotation, so a rotated parent does not add its own rotation.
		transform.rotation = rot;
		_oldTargetPos = pos;
	}

	void Start () {
		if (null == _target) return;
		_oldTargetPos = _target.position;
	}

	void LateUpdate () {
		update();
	}
}
