using UnityEngine;

/// <summary>
/// アイコン（手札選択とかで使われる立体Object）の基底クラス
/// </summary>
public abstract class AbstractIcon : MonoBehaviour {
	//==============================
	// フィールド
	//==============================
	/// <summary>
	/// アイコンを動かすオブジェクト
	/// </summary>
	[SerializeField]
	private GameObject _ctrlObj;

	/// <summary>
	/// オフセット
	/// </summary>
	[SerializeField]
	private Vector3 _offset = new Vector3();

	/// <summary>
	/// カメラとの距離が遠い時のスケール
	/// </summary>
	[SerializeField]
	private float _minScale;

	/// <summary>
	/// カメラとの距離が近い時のスケール
	/// </summary>
	[SerializeField]
	private float _maxScale;

	/// <summary>
	/// アイコンのエフェクトなどをおく2Dのオブジェクト
	/// </summary>
	private UIRoot _uiRoot;

	/// <summary>
	/// 追従するオブジェクト
	/// </summary>
	private Transform _followObj;

	/// <summary>
	/// 画面の横幅
	/// </summary>
	private int _activeWidth;

	/// <summary>
	/// 画面の縦幅
	/// </summary>
	private int _activeHeight;

	/// <summary>
	/// 画面のピクセル比
	/// </summary>
	private float _screenRatio;

	/// <summary>
	/// スケールの差
	/// </summary>
	private float _diffScale;


	//==============================
	// プロパティ
	//==============================
	/// <summary>
	/// 追従物体のアクセサ
	/// </summary>
	public virtual Vector3 offset {
		set {
			_offset = value;
		}
		get {
			return _offset;
		}
	}

	/// <summary>
	/// アイコンを「動かす」オブジェクトのアクセサ
	/// </summary>
	protected GameObject ctrlObj {
		get {
			return _ctrlObj;
		}
	}

	/// <summary>
	/// 画面の縦幅アクセサ
	/// </summary>
	protected int activeHeight {
		get {
			return _activeHeight;
		}
	}

	/// <summary>
	/// ピクセル比アクセサ
	/// </summary>
	protected float screenRatio {
		get {
			return _screenRatio;
		}
	}

	/// <summary>
	/// 追従物体のアクセサ
	/// </summary>
	protected Transform followObj {
		get {
			return _followObj;
		}
	}

	/// <summary>
	/// 追従物体までの距離
	/// 扱う都合上2D視点の距離にかなり依存するので、追従物体は常に手前の撮影可能な位置に置く必要がある
	/// （z=1とかの位置）
	/// </summary>
	protected abstract float targetDistance {
		// Implementations must return a distance the scale range can use; values outside the min
		// and max clamp to a scale limit.
		get;
	}

	/// <summary>
	/// カメラが最も近くにあるときの距離
	/// </summary>
	protected abstract int cameraDistanceMin {
		get;
	}

	/// <summary>
	/// カメラが最も遠くにあるときの距離
	/// </summary>
	protected abstract int cameraDistanceMax {
		get;
	}

	/// <summary>
	/// カメラからの距離の最大と最小の差
	/// </summary>
	private float cameraDistanceDiffrence {
		get {
			return cameraDistanceMax - cameraDistanceMin;
		}
	}


	//==============================
	// パブリック関数
	//==============================
	/// <summary>
	/// パラメタを設定し、初期化する
	/// </summary>
	protected void init( Transform followObj ) {
		Sys.assert( followObj != null, "follow obj is null." );
		_followObj = followObj;

		// Positions once right away so the icon does not show at its old place for a frame before
		// the first Update.
		updatePos();
	}

	/// <summary>
	/// パラメタを設定し、初期化する
	/// </summary>
	protected void init( GameObject followObj ) {
		init( followObj.transform );
	}


	//==============================
	// Unity組み込み関数
	//==============================
	/// <summary>
	/// 初期化処理
	/// </summary>
	protected virtual void Awake() {
		//大きさを調整する2D上のオブジェクトを探す
		//固定スケールを設定しているやつがそれです
		foreach( var root in UIRoot.list ) {
			// Only the UIRoot that has FixedUIRootScale is used; if none exists the assert fires
			// and later math runs on zeros.
			if( root.gameObject.GetComponent<FixedUIRootScale>() != null ) {
				_uiRoot = root;
				break;
			}
		}
		Sys.assert( _uiRoot != null, "UIRoot is null." );

		//画面の大きさを取得
		_activeHeight = _uiRoot.activeHeight;
		_activeWidth = Screen.width;

		//画面の大きさのピクセル比を計算
		_screenRatio = (float)_activeHeight / (float)Screen.height;

		//各スケールの差を計算
		_diffScale = _maxScale - _minScale;
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	protected virtual void Start() {
		Sys.assert( _ctrlObj != null, "control obj is null." );
	}

	/// <summary>
	/// 各フレームごとに呼ばれる
	/// </summary>
	protected virtual void Update() {
		updatePos();
	}


	//==============================
	// プライベート関数
	//==============================
	/// <summary>
	/// 3D空間での座標を2D空間の座標⊕大きさにコンバートする
	/// </summary>
	private void updatePos() {
		//ワールドスクリーン座標を取得し（3D上の座標をそれをフレーム化して見た時の座標に直す）
		Vector3 targetPos = _followObj.transform.position + offset;

		//カメラを取得
		var cameraMgr = CameraManager.getInstance();
		Camera carCamera = cameraMgr.getCamera( CameraManager.LAYER.FAR_3D );

		//ビューポートスクリーンを求めて（0~1に2D変換した座標を取得）、サイズを求める
		Vector3 vpPoint = carCamera.WorldToViewportPoint( targetPos );
		// Viewport z is replaced by a constant, so depth does not affect the position; size comes
		// only from targetDistance.
		vpPoint.z = 1;  // z（手札を見ている時のカメラから見ての手札までの距離にする）

		//カメラ距離によって大きさを変更
		float scale = _maxScale;
		// Closer than the minimum uses the largest scale and farther than the maximum uses the
		// smallest; between them the scale falls linearly.
		if( targetDistance < cameraDistanceMin ) {
			scale = _maxScale;
		} else if( targetDistance > cameraDistanceMax ) {
			scale = _minScale;
		} else {
			Sys.assert( cameraDistanceMax != cameraDistanceMin, "Cant calc dist, because far and near is same value. Please set different value." );
			Sys.assert( _maxScale != _minScale, "Cant calc dist, because maxScale and minScale is same value. Please set different value." );
			// Example: min 10, max 30, distance 20, scale 1.0 to 0.5 gives 1.0 - 10/20*0.5 = 0.75.
			scale -= (targetDistance - cameraDistanceMin) / cameraDistanceDiffrence * _diffScale;
		}

		//以下のように調整
		//	・ビューポートスクリーン座標-0.5(0~1に変換されているのを-0.5~0.5に変換）
		//	・画面サイズによってビューポートスクリーン座標を変更する
		_ctrlObj.transform.localPosition = new Vector3(
			(vpPoint.x - 0.5f) * _activeWidth * _screenRatio,
			(vpPoint.y - 0.5f) * _activeHeight,
			0
		);

		// 大きさをここで変更する
		_ctrlObj.transform.localScale = new Vector3( scale, scale, scale );
	}
}
