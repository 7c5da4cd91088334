/*
 * Controls a single scene camera with a fixed orientation, a distance range of 2000 to 6000, and
 * pan limits of ±1500 on X and ±1000 on Z. init must be called after construction to apply the
 * rotation and the limits. createWaitCameraIdleTask lets a task sequence wait until the base
 * controller reports the camera at rest.
 */
using UnityEngine;

/** カメラ制御 */
public class RankersUnionBaseCamera : AbstractCameraController {

/** constants */
	public const int    CAMERA_DISTANCE_MIN = 2000;
	public const int    CAMERA_DISTANCE_MAX = 6000;
	public const int    CAMERA_DISTANCE_DEFAULT = 3500;

	private const float LIMIT_MIN_X = -1500;
	private const float LIMIT_MAX_X =  1500;
	private const float LIMIT_MIN_Z = -1000;
	private const float LIMIT_MAX_Z =  1000;

	public  const float DEFAULT_MOVOING_SPEED	= 1200f;		// デフォ移動速度
	public  const float DEFAULT_APPROACH_SPEED	= 1000f;		// デフォズーム速度

	/// <summary>
	/// Pitches the camera 25 degrees down and turns it 150 degrees around the vertical axis.
	/// </summary>
	private static readonly 
	Quaternion CAMERA_ROTATION = Quaternion.Euler( new Vector3( 25, 150, 0 ) );



/** fields */
	// 初期化しておかないと、VSアイコンをクリックする前にカメラを動かしても
	// _curTargetDistance が初期化されていないので、距離が 0 になってしまう。
	private float _curTargetDistance = CAMERA_DISTANCE_DEFAULT;
	private Vector3 _curTargetPos = Vector3.zero;



/** accessor */
	public float targetDistance{
		get{
			return _curTargetDistance;
		}
	}

	public Vector3 targetPos{
		get{
			return _curTargetPos;
		}
	}

	public override Camera camera{
		get{
			// The constructor wraps exactly one camera, so element 0 is that camera.
			return _cameraObjs[ 0 ].camera;
		}
	}



/** accessor (abstract) */
	// カメラの向き
	protected Quaternion cameraRotation{
		get{
			return CAMERA_ROTATION;
		}
	}

	// 距離最小値
	protected override int cameraDistanceMin{
		get{
			return CAMERA_DISTANCE_MIN;
		}
	}

	// 距離最大値
	protected override int cameraDistanceMax{
		get{
			return CAMERA_DISTANCE_MAX;
		}
	}



/** 初期化 */
	public RankersUnionBaseCamera( Camera camera ){
		_cameraObjs = new GameObject[]{ camera.gameObject };
	}


/** 初期化 */
	public void init(){

		init( CAMERA_ROTATION );
		setLimit( new Limit( LIMIT_MIN_X, LIMIT_MAX_X, LIMIT_MIN_Z, LIMIT_MAX_Z ) );
	}



/** カメラが静止状態になるまで待機するタスクを生成する */
	public ITask createWaitCameraIdleTask(){

		// The task reports ACTIVE while the camera moves and NORMAL once isStay is true, which
		// ends the wait.
		return new Task( null, () => isStay ? TaskSystem.RESULT.NORMAL : TaskSystem.RESULT.ACTIVE );
	}
}
