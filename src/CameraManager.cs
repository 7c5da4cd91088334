/*
 * Loads one camera prefab per LAYER value at startup and keeps the scene-independent cameras (RT,
 * BG, SCREEN_EFFECT, SYSTEM) under this object. For each scene, adjust fills the other layers with
 * cameras already in the scene or creates them from those prefabs. init must report completion
 * before adjust, shoot or captureScreen run, because only its coroutine sets up the handles, the
 * render-target camera and the BG capture component. The class also keeps one enabled
 * AudioListener on a chosen layer and releases the prefab handles when destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// カメラ管理
/// </summary>
public class CameraManager : SingletonBaseWithGameObject<CameraManager>
{
	/// <summary>
	/// レイヤー
	/// </summary>
	public enum LAYER
	{
		/// <summary>
		/// RenderTarget専用.
		/// </summary>
		RT = 8,
		
		/// <summary>
		/// 背景
		/// </summary>
		BG = 10,

		/// <summary>
		/// 3D描画(標準)
		/// </summary>
		FAR_3D = 13,
		
		/// <summary>
		/// 2D描画(標準)
		/// </summary>
		FAR_2D = 16,

		/// <summary>
		/// 3D描画(全面)
		/// </summary>
		NEAR_3D = 19,
		
		/// <summary>
		/// 2D描画(全面)
		/// </summary>
		NEAR_2D = 22,

		/// <summary>
		/// 前に出す用。大量に有る場合は適応しない
		/// </summary>
		OVERLAY = 23,

		/// <summary>
		/// 3D描画(オーバーレイ)
		/// </summary>
		OVERLAY_3D = 24,

		/// <summary>
		/// @@ とにかく最前面
		/// </summary>
		OVERLAY_NEAR_2D = 25,

		/// <summary>
		/// スクリーン全体エフェクトレイヤー
		/// </summary>
		SCREEN_EFFECT = 26,

		/// <summary>
		/// システム用
		/// </summary>
		SYSTEM = 28,
	}

	/// <summary>
	/// Spacing between layer depths in LAYER_PARAMS, giving RT -10 and BG 10, rising in steps up to
	/// SYSTEM at 100.
	/// </summary>
	private const  float INFLATE_UNIT = 10;
	/// <summary>
	/// Keyed by the layer's int value, not the boxed enum: a Hashtable treats int 13 and
	/// LAYER.FAR_3D as different keys, so lookups must cast as initRoutine does.
	/// </summary>
	private static readonly Hashtable LAYER_PARAMS;			// key:Camera.LAYER value:LayerParam
	private static readonly HashSet<LAYER> NOT_DEPENDENT_SCENE_LAYERS;

	/// <summary>
	/// Unlike LAYER_PARAMS and _camHdls, this table is keyed by the LAYER value itself; getCamera
	/// and destroyCamera depend on that.
	/// </summary>
	private Hashtable _cams = new Hashtable();				// key: LAYER value: Camera
	/// <summary>
	/// Also keyed by the int layer value. It is filled once in initRoutine, read by createCamera
	/// and emptied after unloading in OnDestroy.
	/// </summary>
	private Hashtable _camHdls = new Hashtable();			// key: LAYER value: IHandle

	/// <summary>
	/// Set at the end of initRoutine and used directly by shoot, so shoot needs init to have
	/// finished.
	/// </summary>
	private RenderTargetCamera _rtCam;
	private CameraScreenCapture _bgCam;
	private Texture2D _cap;

	/// <summary>
	/// カメラのレイヤーパラメータ情報クラス.
	/// </summary>
	class LayerParam
	{
		private float _depth;
	    private string _prefabName;

		public LayerParam(float depth, string prefabName)
		{
			_depth = depth;
		    _prefabName = prefabName;
		}

		public float depth { get { return _depth; } }

		public string prefabName { get { return _prefabName; } }
	}

	/// <summary>
	/// レンダリングターゲット用のカメラクラス.
	/// </summary>
	class RenderTargetCamera
	{
		private Camera _cam;
		private CameraTargetAim _aim;
		private CameraShutter _shutter;

		public RenderTargetCamera(Camera cam)
		{
			// failsafe
			if (cam == null) return;

			_aim = cam.GetComponent<CameraTargetAim>();
			_shutter = cam.GetComponent<CameraShutter>();
			_cam = cam;
		}

		public Camera cam { get { return _cam; } }

		public CameraTargetAim aim { get { return _aim; } }

		public CameraShutter shutter { get { return _shutter; } }
	}

	public Texture2D cap { get { return _cap; } }

	/// <summary>
	/// 初期化
	/// </summary>
	public void init(System.Action onEnd)
	{
		// Returns at once; onEnd fires later, after every camera prefab has loaded and the
		// scene-independent cameras exist.
		StartCoroutine(initRoutine(onEnd));
	}

	/// <summary>
	/// シーンに合わせてカメラを調整.
	/// </summary>
	public void adjust(Transform cameraParent, LAYER listenLayer = LAYER.FAR_3D)
	{
		// Rebuilds _cams from the cameras currently enabled, creating missing ones under
		// cameraParent, before the listener moves to listenLayer.
		supplyLayers(cameraParent);

		// リスナーの付け直し
		attachAudioListener(listenLayer);
	}

	/// <summary>
	/// カメラの破棄(シーン依存のもの)
	/// </summary>
	public void destroySceneCameras()
	{
		// Only layers outside NOT_DEPENDENT_SCENE_LAYERS are destroyed; destroyCamera skips layers
		// with no registered camera.
		foreach (LAYER layer in System.Enum.GetValues(typeof(LAYER))) {
			if (NOT_DEPENDENT_SCENE_LAYERS.Contains(layer)) continue;

			destroyCamera(layer);
		}
	}

	/// <summary>
	/// カメラ取得
	/// </summary>
	/// <returns>The camera.</returns>
	/// <param name="layer">Layer.</param>
	public Camera getCamera(LAYER layer)
	{
		// Null when the layer was never registered, or when supplyLayers stored null for it.
		if (_cams.ContainsKey(layer) == false) return null;

		return _cams[layer] as Camera;
	}

	/// <summary>
	/// リスナーをリセット
	/// </summary>
	public void resetListener()
	{
		attachAudioListener(LAYER.BG);
	}

	/// <summary>
	/// fs指定のスクショ撮影.
	/// </summary>
	/// <param name="wh">撮る画像の大きさ</param>
	/// <param name="bgColor">背景色</param>
	/// <param name="pos">撮影カメラの位置</param>
	/// <param name="target">撮影対象</param>
	/// <param name="offset">撮影対象からの視線が外れる際の位置に加算する値</param>
	/// <param name="onShoot">コールバック関数</param>
	/// <param name="layers">撮影に含める対象カメラのレイヤー(これらのカメラを最初に決定したregionに移動させます)</param>
	public void shoot(Vector2 wh, Color bgColor, Vector3 pos,
	                  Transform target, Vector3 offset, System.Action<Texture2D> onShoot,
	                  params LAYER[] layers)
	{
		// 設定明示化のためにメンバ変数をローカル宣言
		Camera cam = _rtCam.cam;
		CameraTargetAim aim = _rtCam.aim;

		//　カメラの設定
		cam.gameObject.SetActive(true);
		cam.gameObject.transform.position = pos;
		aim.target = target;
		aim.offset = offset;
		aim.lerpSpd = float.MaxValue;
		aim.update();
		aim.lerpSpd = 0f;

		// パラメータとして渡されたカメラを初期化
		EnumBit32<LAYER> _layers = new EnumBit32<LAYER>(layers);
		// The layers are packed into a bit set whose bits, cast to int, are passed with the
		// requested size. The callback switches the RT camera off again before onShoot receives
		// the texture.
		_rtCam.shutter.shoot((int)wh.x, (int)wh.y, (int)_layers.bits, bgColor, (Texture2D t) => {
			// 初期化
			cam.gameObject.SetActive(false);
			onShoot(t);
		}, true, true);
	}

	/// <summary>
	/// 画面キャプチャ
	/// </summary>
	public void captureScreen(System.Action<Texture2D> onCreated)
	{
		// The texture is cached in _cap before onCreated runs, so cap returns it until
		// deleteCapture is called.
		_bgCam.shootScreen((Texture2D cap) => {
			// @memo cache
			this._cap = cap;

			// 通知
			onCreated(cap);
		});
	}

	/// <summary>
	/// キャプチャ情報クリア
	/// </summary>
	public void deleteCapture()
	{
		if (_cap != null) {
			// スクショは速攻で捨てる
			GameObject.Destroy(_cap);
			_cap = null;
		}
	}

	/// <summary>
	/// 指定したカメラを検索.
	/// </summary>
	public static Camera searchCamera(LAYER layer)
	{
		// Asserts that the value is a declared LAYER, then returns the first enabled camera whose
		// GameObject is on that Unity layer, or null if there is none.
		Sys.assert(System.Enum.IsDefined(typeof(LAYER), layer), "layer is invalid.");
		foreach (Camera cam in Camera.allCameras) {
			if (cam.gameObject.layer != (int)layer) continue;
			return cam;
		}
		return null;
	}

	/// <summary>
	/// 指定したカメラを検索.
	/// </summary>
	public static Camera[] searchCameras(LAYER layer)
	{
		Sys.assert(System.Enum.IsDefined(typeof(LAYER), layer), "layer is invalid.");
		List<Camera> ret = new List<Camera>();
		foreach (Camera cam in Camera.allCameras) {
			if (cam.gameObject.layer != (int)layer) continue;
			ret.Add(cam);
		}
		return ret.ToArray();
	}
	
	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	protected override void OnDestroy()
	{
		// The handles are released only while a ResourceManager still exists, but the table is
		// cleared in either case.
		var resMgr = ResourceManager.getInstance();
		if (resMgr != null) {
			IEnumerator e = _camHdls.GetEnumerator();
			while (e.MoveNext()) {
				DictionaryEntry p = (DictionaryEntry)e.Current;
				resMgr.unload(p.Value as IHandle);
			}
		}

		_camHdls.Clear();
		
		base.OnDestroy();
	}

	private IEnumerator initRoutine(System.Action onEnd)
	{
		var resMgr = ResourceManager.getInstance();
		var layers = System.Enum.GetValues(typeof(LAYER));

		// カメラの生成(リサイズで生成される物もハンドルして置く)
		foreach (LAYER layer in layers) {
			// Every LAYER value has an entry in LAYER_PARAMS, so a new LAYER value needs one there
			// too, or param here is null. Each prefab is loaded from Cameras/ plus its prefab name
			// and is keyed by the int layer.
			int l = (int)layer;
			LayerParam param = (LayerParam)LAYER_PARAMS[l];
			IHandle h = resMgr.loadAsync<GameObject>(
				PathDef.PACK_TYPE.COMMON_2ND,
				"Cameras/" + param.prefabName);
			_camHdls.Add(l, h);
		}
		
		// 念のため読み込みが一致するまで回す
		bool isLoading = true;
		// Polls every handle once per frame until all report loaded; the loop yields at least one
		// frame even when everything loaded at once.
		while (isLoading) {
			isLoading = false;
			
			// 全て読み込み終えています
			IEnumerator e = _camHdls.GetEnumerator();
			while (e.MoveNext()) {
				DictionaryEntry p = (DictionaryEntry)e.Current;
				if (resMgr.isLoaded(p.Value as IHandle)) continue;
				
				// 一個でも終わってないのが見つかったら抜けます
				isLoading = true;
				break;
			}
			
			yield return new WaitForEndOfFrame();
		}

		// シーンに依存しないカメラを生成
		foreach (LAYER layer in NOT_DEPENDENT_SCENE_LAYERS) {
			_cams.Add(layer, createCamera(layer, transform));
		}
		
		// マイクを離す
		resetListener();

		// RenderTarget用のカメラを特定しておく
		_rtCam = new RenderTargetCamera(getCamera(LAYER.RT));
		// The RT camera stays inactive until shoot switches it on for a capture.
		_rtCam.cam.gameObject.SetActive(false);

		// Csreen用Captureを取得しておく
		_bgCam = getCamera(LAYER.BG).GetComponent<CameraScreenCapture>();

		// 終了通知
		if (onEnd != null) {
			onEnd();
		}
	}

	/// <summary>
	/// カメラの生成
	/// </summary>
	private Camera createCamera(LAYER layer, Transform parent = null)
	{
		int key = (int)layer;
		// Only layers loaded in initRoutine can be created, so this must run after that coroutine
		// has registered the handles.
		Sys.assert(_camHdls.ContainsKey(key), "layer is not contains in IHandles.");

		IHandle h = _camHdls[key] as IHandle;
		var resMgr = ResourceManager.getInstance();
		GameObject res = resMgr.getResource<GameObject>(h);
		GameObject go = GameObject.Instantiate(res) as GameObject;
		go.transform.parent = parent;
		return go.GetComponent<Camera>();
	}
	
	/// <summary>
	/// カメラの破棄
	/// </summary>
	/// <param name="layer">Layer.</param>
	private void destroyCamera(LAYER layer)
	{
		Camera cam = getCamera(layer);
		if (cam == null) return;
		
		_cams.Remove(layer);
		GameObject.Destroy(cam.gameObject);
	}
	
	/// <summary>
	/// レイヤーを補う
	/// </summary>
	private void supplyLayers(Transform parent)
	{
		// 設定内容が古いかもしれない
		_cams.Clear();
				
		// レイヤー名から特定
		foreach (LAYER layer in System.Enum.GetValues(typeof(LAYER))) {
			// For each layer, the first enabled camera already on that Unity layer is used;
			// otherwise one is instantiated under parent. RT is the exception: it is never created
			// here, and its entry may stay null because its camera is kept inactive and held by
			// _rtCam.
			int l = (int)layer;
			Camera cam = null;
			
			// 作ったカメラを探す
			foreach (Camera c in Camera.allCameras) {
				if (c.gameObject.layer != l) continue;
				cam = c;
				break;
			}

			// カメラが見つからない場合は生成しておく
			if (cam == null && layer != LAYER.RT) {
				cam = createCamera(layer, parent);
			}

			// 追加しておく
			_cams.Add(layer, cam);
		}
	}
	
	/// <summary>
	/// リスナー取り付け
	/// </summary>
	private void attachAudioListener(LAYER layer)
	{
		// Among enabled cameras, only the first on the target layer gets an enabled AudioListener,
		// which is added if absent; every other camera's listener is disabled. With two cameras on
		// BG, the second one's listener is turned off.
		EnumBit32<LAYER> lis = new EnumBit32<LAYER>();
		// ついてないLayerに対して AudioListenerの設定
		foreach (Camera cam in Camera.allCameras) {
			LAYER ly = (LAYER)cam.gameObject.layer;
			AudioListener listener = cam.gameObject.GetComponent<AudioListener>();
			
			// 既ついていたら有効に
			if (ly == layer && !lis.isUp(ly)) {
				if (listener == null) {
					// 着いていないのなら追加
					cam.gameObject.AddComponent<AudioListener>();
				}
				else if (!listener.enabled) {
					// あるが、無効だったので有効に
					listener.enabled = true;
				}
				
				// LAYERを捌いた
				lis.up(ly);
			}
			else if (listener != null) {
				// 既ついてたら無効に
				listener.enabled = false;
			}
		}
	}

	/// <summary>
	/// Fills one LayerParam for each of the eleven LAYER values and marks RT, BG, SCREEN_EFFECT and
	/// SYSTEM as scene-independent. initRoutine creates those four, and destroySceneCameras leaves
	/// them.
	/// </summary>
	static CameraManager()
	{
		// 設定内容
		Hashtable ht = new Hashtable();
		ht.Add((int)LAYER.RT, new LayerParam(-1 * INFLATE_UNIT, "RtCamera"));
		ht.Add((int)LAYER.BG, new LayerParam( 1 * INFLATE_UNIT, "BgCamera"));
		ht.Add((int)LAYER.FAR_3D, new LayerParam(2 * INFLATE_UNIT, "Far3dCamera"));
		ht.Add((int)LAYER.FAR_2D, new LayerParam(3 * INFLATE_UNIT, "Far2dCamera"));
		ht.Add((int)LAYER.NEAR_3D, new LayerParam(4 * INFLATE_UNIT, "Near3dCamera"));
		ht.Add((int)LAYER.NEAR_2D, new LayerParam(5 * INFLATE_UNIT, "Near2dCamera"));
		ht.Add((int)LAYER.OVERLAY, new LayerParam(6 * INFLATE_UNIT, "OverlayCamera"));
		ht.Add((int)LAYER.OVERLAY_3D, new LayerParam(7 * INFLATE_UNIT, "Overlay3dCamera"));
		ht.Add((int)LAYER.OVERLAY_NEAR_2D, new LayerParam(8 * INFLATE_UNIT, "OverlayNear2dCamera"));
		ht.Add((int)LAYER.SCREEN_EFFECT, new LayerParam(9 * INFLATE_UNIT, "ScreenEffectCamera"));
		ht.Add((int)LAYER.SYSTEM, new LayerParam(10 * INFLATE_UNIT, "SystemCamera"));
		LAYER_PARAMS = ht;

		// シーンに依存しないレイヤー
		HashSet<LAYER> nojoin = new HashSet<LAYER>();
		nojoin.Add(LAYER.RT);
		nojoin.Add(LAYER.BG);
		nojoin.Add(LAYER.SCREEN_EFFECT);
		nojoin.Add(LAYER.SYSTEM);

		NOT_DEPENDENT_SCENE_LAYERS = nojoin;
	}
}
