/*
 * Drives one or more camera objects around a focus point seen from a fixed rotation and distance.
 * Attitude holds the focus point, rotation and distance, and places the cameras behind the point.
 * Target moves the focus point and distance toward a fixed position or a followed GameObject each
 * frame. The controller turns press, drag and pinch input into a pan velocity that decays with
 * friction. Subclasses call init to set the rotation and register input. Each frame, update runs
 * the target interpolation before updateAttitude moves the cameras.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class AbstractCameraController
{
	/// <summary>
	/// Bounds the focus point on the ground plane: x and z are clamped into their ranges and y
	/// passes through unchanged. The default bounds are the full float range, so a default Limit
	/// clamps nothing.
	/// </summary>
	public class Limit
	{
		private float _xmin = float.MinValue;
		private float _xmax = float.MaxValue;
		private float _zmin = float.MinValue;
		private float _zmax = float.MaxValue;

		public Limit(
			float xmin = float.MinValue,
			float xmax = float.MaxValue,
			float zmin = float.MinValue,
			float zmax = float.MaxValue
		)
		{
			_xmin = xmin;
			_xmax = xmax;
			_zmin = zmin;
			_zmax = zmax;
		}

		public Vector3 getPos(Vector3 pos)
		{
			return new Vector3(
				Mathf.Clamp(pos.x, _xmin, _xmax),
				pos.y,
				Mathf.Clamp(pos.z, _zmin, _zmax)
			);
		}
	}

	public class Attitude
	{
		/// <summary>
		/// The point the cameras look at. The setter runs it through limit when one is set, so
		/// every stored value is already inside the bounds.
		/// </summary>
		private Vector3 _followPos = Vector3.zero;
		private Quaternion _rotation = Quaternion.identity;
		private float _distance;
		private Limit _limit;

		public Vector3 followPos { get { return _followPos; } set { _followPos = limit != null ? limit.getPos(value) : value; } }
		public Quaternion rotation { get { return _rotation; } set { _rotation = value; } }
		public float distance { get { return _distance; } set { _distance = value; } }
		public Limit limit { get { return _limit; } set { _limit = value; } }

		/// <summary>
		/// Places each camera `distance` units back along the rotation's forward axis from the
		/// focus point. With identity rotation, followPos (0,0,0) and distance 10, every camera
		/// goes to (0,0,-10) facing +z. An empty array does nothing.
		/// </summary>
		public void apply(params GameObject[] objs)
		{
			if (objs.Length <= 0)
			{
				return;
			}

			var position = _followPos - (_rotation * Vector3.forward) * _distance;

			foreach (var obj in objs)
			{
				var go = obj.transform;
				go.localPosition = position;
				go.rotation = _rotation;
			}
		}

		private Vector3 getPos(Vector3 pos)
		{
			return _limit == null ? pos : _limit.getPos(pos);
		}
	}

	/// <summary>
	/// Holds a pending move of the focus point and distance toward either a fixed position or a
	/// GameObject plus an offset. The move is run by CONSTANT or LERP interpolation.
	/// </summary>
	public class Target
	{
		public enum TYPE
		{
			CONSTANT,
			LERP,
		}

		/// <summary>
		/// Both interpolators pack x, y and z into a Vector4 with the camera distance as w, so
		/// position and zoom move together in one step.
		/// </summary>
		private delegate bool Interpolation(ref Attitude dst, Vector4 from, Vector4 to);

		private GameObject _go = null;
		private Vector3 _goOffset = Vector3.zero;
		private Vector3? _pos = null;
		private float _rate = 1.0f;
		private float? _distance = null;
		private Interpolation _calc = null;

		public GameObject go { get { return _go; } }
		public Vector3 goOffset { get { return _goOffset; } }
		public Vector3 pos { get { return _pos.Value; } }
		public float distance { get { return _distance.Value; } }
		public float rate { get { return _rate; } }
		/// <summary>
		/// A target needs a distance plus either a GameObject or a position. clear nulls all three,
		/// so isExists is false after clear.
		/// </summary>
		public bool isExists { get { return (_go != null || _pos.HasValue) && _distance.HasValue; } }
		/// <summary>
		/// The snap threshold for LERP scales with frame time. At 60 fps it is 2.5 squared units,
		/// about 1.58 units of distance.
		/// </summary>
		private float tolerance { get { return 150f * Time.deltaTime; } }

		public void init(Vector3 targetPos, float targetDistance, TYPE type, float rate)
		{
			this.clear();

			_pos = targetPos;
			_distance = targetDistance;
			_rate = rate;
			this.setCalc(type);
		}

		public void init(GameObject targetGo, Vector3 targetGoOffset, float targetDistance, TYPE type, float rate)
		{
			this.clear();

			_go = targetGo;
			_goOffset = targetGoOffset;
			_distance = targetDistance;
			_rate = rate;
			this.setCalc(type);
		}

		/// <summary>
		/// Returns true when the camera is settled: either there is no target, or a fixed position
		/// was reached and the target was cleared. A GameObject target is re-read every frame and
		/// never cleared here, so following an object keeps returning false.
		/// </summary>
		public bool interpolation(ref Attitude from)
		{
			if(!this.isExists)
			{
				return true;
			}

			var goExists = _go != null;
			var toPos = (goExists ? _go.transform.position + _goOffset : _pos.Value);
			var fromPos = from.followPos;
			var to = new Vector4(toPos.x, toPos.y, toPos.z, this.distance);
			var fromVec = new Vector4(fromPos.x, fromPos.y, fromPos.z, from.distance);

			// The target is cleared only for fixed positions. A moving GameObject keeps being
			// tracked even after the camera catches up.
			if (_calc(ref from, fromVec, to) && !goExists)
			{
				this.clear();
				return true;
			}

			return false;
		}

		public void clear()
		{
			_go = null;
			_pos = null;
			_distance = null;
			_rate = 1.0f;
		}

		/// <summary>
		/// Chooses the interpolator from the type. Any other value asserts and leaves the earlier
		/// interpolator in place.
		/// </summary>
		private void setCalc(TYPE type)
		{
			switch (type)
			{
				case TYPE.CONSTANT: _calc = constant; break;
				case TYPE.LERP: _calc = lerp; break;
				default: Sys.assert(false, "invalid target calc type. type : " + type); break;
			}
		}

		/// <summary>
		/// Moves at a fixed `_rate` units per second along the 4D direction and snaps once the step
		/// reaches or passes the goal. For example, with from x=0, to x=2, rate 10 and dt 0.1, the
		/// first step lands at x=1 (dot 1, continue). The second lands at x=2 (dot 0, snap, return
		/// true).
		/// </summary>
		private bool constant(ref Attitude dst, Vector4 from, Vector4 to)
		{
			var dir = (to - from).normalized;
			var newFrom = from + dir * Time.deltaTime * _rate;
			var d = to - newFrom;

			if (Vector4.Dot(d, dir) <= 0f)
			{
				dst.followPos = to;
				dst.distance = to.w;
				return true;
			}

			dst.followPos = newFrom;
			dst.distance = newFrom.w;
			return false;
		}

		private bool lerp(ref Attitude dst, Vector4 from, Vector4 to)
		{
			// Only the xyz gap is compared to the tolerance. The cast to Vector3 drops w, so a
			// leftover distance gap does not stop the snap.
			var value = ((Vector3)(to - from)).sqrMagnitude;

			if (value < this.tolerance)
			{
				dst.followPos = to;
				dst.distance = to.w;
				return true;
			}

			// Moves a fraction dt·rate of the remaining gap each frame, which gives an ease-out.
			// With rate 10 at 60 fps, each frame covers about 17% of what remains.
			var value2 = Vector4.Lerp(
				from,
				to,
				Time.deltaTime * _rate
			);
			dst.followPos = value2;
			dst.distance = value2.w;
			return false;
		}
	}

	protected const float CAMERA_PINCH_RATIO = 1.5f;
	protected const float DEFAULT_INTERPOLATION = 10.0f;
	protected const float MOVE_FRICTION = 10f;
	protected const float MOVE_FRICTION_MAX = 1.0f;
	protected GameObject[] _cameraObjs;

	private Attitude _attitude = new Attitude();
	private Vector3 _followSpd = Vector3.zero;
	private Target _target = new Target();
	private bool _isStay = false;
	private bool _isPress = false;
	private bool _isDrag = false;
	private bool _isAllowedInput = false;
	/// <summary>
	/// Handles returned by InputReceiver for the press, drag and pinch callbacks. They are kept so
	/// destroy can unregister them.
	/// </summary>
	private List<IHandle> _gesHdls = new List<IHandle>();

	public bool isAllowedInput { get { return _isAllowedInput; } set { _isAllowedInput = value; } }
	public abstract Camera camera { get; }
	public Vector3 followPos { get { return _attitude.followPos; } }
	public float distance { get { return _attitude.distance; } }
	protected bool isStay { get { return _isStay; } }
	protected abstract int cameraDistanceMin { get; }
	protected abstract int cameraDistanceMax { get; }

	/// <summary>
	/// Sets the view rotation. The callbacks are registered only while the handle list is empty, so
	/// calling init again does not add duplicates.
	/// </summary>
	protected void init(Quaternion rotation)
	{
		_attitude.rotation = rotation;

		if (_gesHdls.Count <= 0)
		{
			var inputReceiver = SingletonBaseWithGameObject<InputReceiver>.getInstance();

			_gesHdls.Add(inputReceiver.addCB(InputReceiver.TYPE.PRESS, this.press));
			_gesHdls.Add(inputReceiver.addCB(InputReceiver.TYPE.SINGLE_DRAG, this.drag));
			_gesHdls.Add(inputReceiver.addCB(InputReceiver.TYPE.PINCH, this.pinch));
		}
	}

	public virtual void destroy()
	{
		var inputReceiver = SingletonBaseWithGameObject<InputReceiver>.getInstance();

		if (inputReceiver != null && _gesHdls.Count > 0)
		{
			foreach (var hdl in _gesHdls)
			{
				inputReceiver.rmCB(hdl);
			}
		}
	}

	public virtual void update()
	{
		// isStay reports the result of this frame's interpolation. The interpolation must run
		// first so updateAttitude places the cameras at the new point.
		_isStay = _target.interpolation(ref _attitude);
		this.updateAttitude();
	}

	/// <summary>
	/// 注視点、距離の設定
	/// </summary>
	public void setAttitude(Vector3 targetPos, float targetDistance)
	{
		targetDistance = this.clampDistance(targetDistance);

		_attitude.followPos = targetPos;
		_attitude.distance = targetDistance;
		_followSpd = Vector3.zero;

		this.updateAttitude();
	}

	/// <summary>
	/// カメラターゲット
	/// </summary>
	public void followTarget(
		GameObject targetGameObject,
		Vector3 targetGameObjectOffset,
		float targetDistance,
		Target.TYPE interpolationType = Target.TYPE.LERP,
		float? interpolation = null
	)
	{
		targetDistance = this.clampDistance(targetDistance);

		var interp = interpolation != null ? interpolation.Value : DEFAULT_INTERPOLATION;

		_target.init(targetGameObject, targetGameObjectOffset, targetDistance, interpolationType, interp);
	}

	public void followTarget(
		GameObject targetGameObject,
		float targetDistance,
		Target.TYPE interpolationType = Target.TYPE.LERP,
		float? interpolation = null
	)
	{
		targetDistance = this.clampDistance(targetDistance);

		var interp = interpolation != null ? interpolation.Value : DEFAULT_INTERPOLATION;

		_target.init(targetGameObject, Vector3.zero, targetDistance, interpolationType, interp);
	}

	public void setTarget(
		Vector3 targetPos,
		float targetDistance,
		Target.TYPE interpolationType = Target.TYPE.LERP,
		float? interpolation = null
	)
	{
		targetDistance = this.clampDistance(targetDistance);

		var interp = interpolation != null ? interpolation.Value : DEFAULT_INTERPOLATION;

		_target.init(targetPos, targetDistance, interpolationType, interp);
	}

	public void clearTarget()
	{
		_target.clear();
	}

	/// <summary>
	/// The task keeps running until an update reports the camera settled. While a GameObject is
	/// being followed, that happens only after the target is cleared, for example by drag, pinch or
	/// clearTarget.
	/// </summary>
	public ITask createWaitCameraFixTask()
	{
		return new Task(null, () =>
		{
			if (!this.isStay)
			{
				return TaskSystem.RESULT.RUNNING;
			}

			return TaskSystem.RESULT.END;
		}, null);
	}

	public void clearCameras()
	{
		_cameraObjs = null;
	}

	protected float clampDistance(float distance)
	{
		return Mathf.Clamp(distance, this.cameraDistanceMin, this.cameraDistanceMax);
	}

	protected void setLimit(Limit limit)
	{
		_attitude.limit = limit;
	}

	/// <summary>
	/// Casts a ray through a screen pixel and returns where it meets the plane. A miss fails the
	/// assert.
	/// </summary>
	private static Vector3 screenPointToWorldPoint(Camera cam, Vector2 scrPoint, Plane wldPlane)
	{
		var r = cam.ScreenPointToRay(scrPoint);
		float distance;

		var isHit = wldPlane.Raycast(r, out distance);

		Sys.assert(isHit, "screen point to world point ray is not hit plane.");

		return r.GetPoint(distance);
	}

	private static Vector3 calc3DDelta(Camera cam, Vector2 screenDelta, float height)
	{
		// This plane is the horizontal plane at y = height, level with the current focus point.
		var wldPlane = new Plane(Vector3.up, -height);
		var center = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
		var moveTo = center + screenDelta;
		var to = screenPointToWorldPoint(cam, moveTo, wldPlane);
		var from = screenPointToWorldPoint(cam, center, wldPlane);

		// Returns the world point under the screen center minus the world point under center +
		// delta, so the pan moves the focus opposite to the finger's screen motion.
		return from - to;
	}

	private void press(object arg)
	{
		_isPress = (arg as InputReceiver.PressArg).press;
	}

	private void drag(object arg)
	{
		if (!_isAllowedInput)
		{
			return;
		}

		var a = arg as InputReceiver.DragArg;

		// A drag replaces the pan velocity with this frame's delta and cancels any target, so user
		// input wins over auto-follow.
		_followSpd = calc3DDelta(this.camera, a.delta, _attitude.followPos.y);
		_isDrag = true;

		_target.clear();
	}

	private void pinch(object arg)
	{
		if (!_isAllowedInput)
		{
			return;
		}

		var a = arg as InputReceiver.PinchArg;
		// Zoom scales distance by (1 − 1.5·deltaLenRate). For example, a rate of 0.1 turns
		// distance 20 into 17 before the clamp to the subclass's min and max.
		var length = a.deltaLenRate * CAMERA_PINCH_RATIO;
		var distance = _attitude.distance;

		_attitude.distance = this.clampDistance(distance - length * distance);

		_followSpd = calc3DDelta(this.camera, a.delta, _attitude.followPos.y);

		var center = FixedUIRootScale.SCREEN_CENTER;

		// Pulls the focus toward the pinch center in proportion to the zoom amount, so zooming
		// tracks the fingers rather than the screen center.
		_followSpd -= calc3DDelta(this.camera, a.center - center, _attitude.followPos.y) * length;

		_isDrag = true;

		_target.clear();
	}

	/// <summary>
	/// With no cameras set, this returns before moving the focus or decaying the velocity.
	/// </summary>
	private void updateAttitude()
	{
		if(_cameraObjs == null)
		{
			return;
		}
		
		// The velocity is added when the finger is up (inertial glide) or when a drag arrived this
		// frame. While the finger is held, each drag delta is applied once and then zeroed, so a
		// held, still finger does not drift.
		if (!_isPress || _isDrag)
		{
			_attitude.followPos += _followSpd;

			if (_isDrag && _isPress)
			{
				_followSpd = Vector3.zero;
			}

			_isDrag = false;
		}

		_attitude.apply(_cameraObjs);

		// The friction multiplier is 1 − clamp(10·dt, 0, 1). At 60 fps it keeps about 83% of the
		// speed per frame, and at 10 fps or slower it stops the pan at once.
		_followSpd *= 1f - Mathf.Clamp(MOVE_FRICTION * Time.deltaTime, 0f, MOVE_FRICTION_MAX);
	}
}
