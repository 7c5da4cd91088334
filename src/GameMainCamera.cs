/*
 * Main game camera built on AbstractCameraController. It maps four named distance levels to fixed
 * distances, fixes the viewing rotation, clamps movement to a square area and keeps a far and a
 * near camera object. init must run with the scene, and setCameraObj must supply both objects
 * before the camera properties are read. The positioning calls turn a distance level into a number
 * and pass it to the base controller.
 */
using UnityEngine;

public class GameMainCamera : AbstractCameraController, IGameMainController
{
	public const int CAMERA_DISTANCE_MIN = 1500;
	public const int CAMERA_DISTANCE_MAX = 25000;

	public enum CAMERA_DISTANCE_TYPE
	{
		CLOSE_UP,	// 文末 最前衛
		NEAR,		// 手前 掛け合い
		MIDDLE,		// 中距離 通常時中間
		FAR,		// 遠距離 通常時
	}
	
	/// <summary>
	/// Indexed by CAMERA_DISTANCE_TYPE, so its order must match the enum: CLOSE_UP 1500, NEAR 3500,
	/// MIDDLE 6000, FAR 15000. All four lie within the 1500 to 25000 range.
	/// </summary>
	private static readonly int[] CAMERA_DISTANCE_LIST = new int[]{
		CAMERA_DISTANCE_MIN,
		3500,
		6000,
		15000
	};
	
	/// <summary>
	/// Rotates 40 degrees about X and -35 degrees about Y with no Z rotation; init passes it to the
	/// base controller.
	/// </summary>
	public static readonly Quaternion CAMERA_ROTATION = Quaternion.Euler( new Vector3( 40, -35, 0 ) );
	
	private enum CAMERA_TYPE
	{
		FAR,
		NEAR,
	}
	
	private GameMainScene _scene;

	public GameMainScene scene { get { return _scene; } }
	public Camera farCamera { get { return _cameraObjs[ (int)CAMERA_TYPE.FAR ].camera; } }
	public Camera nearCamera { get { return _cameraObjs[ (int)CAMERA_TYPE.NEAR ].camera; } }
	
	/// <summary>
	/// The base controller treats the far camera as its camera.
	/// </summary>
	public override Camera camera { get { return farCamera; } }

	/// <summary>
	/// Limits movement to a square from -40000 to 40000 on X and Z; init applies it.
	/// </summary>
	private const float LIMIT_MIN_X = -40000;
	private const float LIMIT_MAX_X = 40000;
	private const float LIMIT_MIN_Z = -40000;
	private const float LIMIT_MAX_Z = 40000;
	
	protected override int cameraDistanceMin { get { return CAMERA_DISTANCE_MIN; } }
	protected override int cameraDistanceMax { get { return CAMERA_DISTANCE_MAX; } }

	public GameMainCamera() {
		// Checks at construction that every enum value has a table entry.
		Sys.assert( EnumExtension.Length<CAMERA_DISTANCE_TYPE>() == CAMERA_DISTANCE_LIST.Length, "CAMERA_DISTANCE_LIST.Length is invalid." );
	}
	
	/// <summary>
	/// Example: getDist(MIDDLE) casts to index 2 and returns 6000. The assert catches integers cast
	/// to the enum that name no value.
	/// </summary>
	public static int getDist( CAMERA_DISTANCE_TYPE type ) {
		Sys.assert( System.Enum.IsDefined( typeof( CAMERA_DISTANCE_TYPE ), type ), "targetDistanceType is invalid." );
		return CAMERA_DISTANCE_LIST[ (int)type ];
	}
	
	public void init( GameMainScene scene ) {
		_scene = scene;
		base.init( CAMERA_ROTATION );
		setLimit( new Limit( LIMIT_MIN_X, LIMIT_MAX_X, LIMIT_MIN_Z, LIMIT_MAX_Z ) );
	}
	
	/// <summary>
	/// Reports loading as finished at once; onLoaded has nothing to do.
	/// </summary>
	public bool isFinishedLoading() {
		return true;
	}
	public void onLoaded() {
	}
	
	public void setCameraObj( GameObject farCameraObj, GameObject nearCameraObj ) {
		Sys.assert( farCameraObj != null, "game far camera obj is null." );
		Sys.assert( nearCameraObj != null, "game near camera obj is null." );
		Sys.assert( farCameraObj.camera != null, "game far camera component is null." );
		Sys.assert( nearCameraObj.camera != null, "game near camera component is null." );
		
		// The array size comes from CAMERA_TYPE. Slots 0 and 1 match FAR and NEAR, which farCamera
		// and nearCamera read.
		_cameraObjs = new GameObject[EnumExtension.Length<CAMERA_TYPE>()];
		_cameraObjs[0] = farCameraObj;
		_cameraObjs[1] = nearCameraObj;
	}
	
	public void setAttitude( Vector3 targetPos, CAMERA_DISTANCE_TYPE targetDistanceType ) {
		Sys.assert( System.Enum.IsDefined( typeof( CAMERA_DISTANCE_TYPE ), targetDistanceType ), "targetDistanceType is invalid." );
		base.setAttitude( targetPos, CAMERA_DISTANCE_LIST[ (int)targetDistanceType ] );
	}
	
	public void followTarget( GameObject targetGameObject, Vector3 targetGameObjectOffset, CAMERA_DISTANCE_TYPE targetDistanceType, Target.TYPE interpolationType = Target.TYPE.LERP, float? interpolation = null ) {
		Sys.assert( System.Enum.IsDefined( typeof( CAMERA_DISTANCE_TYPE ), targetDistanceType ), "targetDistanceType is invalid." );
		base.followTarget( targetGameObject, targetGameObjectOffset, CAMERA_DISTANCE_LIST[ (int)targetDistanceType ], interpolationType, interpolation );
	}
	
	/// <summary>
	/// Works like the offset overload with Vector3.zero, so the camera tracks the object's own
	/// position.
	/// </summary>
	public void followTarget( GameObject targetGameObject, CAMERA_DISTANCE_TYPE targetDistanceType, Target.TYPE interpolationType = Target.TYPE.LERP, float? interpolation = null ) {
		Sys.assert( System.Enum.IsDefined( typeof( CAMERA_DISTANCE_TYPE ), targetDistanceType ), "targetDistanceType is invalid." );
		base.followTarget( targetGameObject, Vector3.zero, CAMERA_DISTANCE_LIST[ (int)targetDistanceType ], interpolationType, interpolation );
	}

	public void setTarget( Vector3 targetPos, CAMERA_DISTANCE_TYPE targetDistanceType, Target.TYPE interpolationType = Target.TYPE.LERP, float? interpolation = null ) {
		Sys.assert( System.Enum.IsDefined( typeof( CAMERA_DISTANCE_TYPE ), targetDistanceType ), "targetDistanceType is invalid." );
		base.setTarget( targetPos, CAMERA_DISTANCE_LIST[ (int)targetDistanceType ], interpolationType, interpolation );
	}
}
