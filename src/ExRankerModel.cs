/*
 * Turns one master ex-ranker entry into a scene character. load fetches its model data
 * asynchronously into _data, and createModel then builds a named root that holds the scaled model
 * with its animator controller and event receiver; createModel needs load to have completed.
 * createShadow attaches a shadow once loadShadow has set its handle, unload releases both handles,
 * and destroy removes the created objects. startAlphaMode replaces each renderer's materials with
 * copies, switching listed shaders to a transparent one and caching the originals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * @brief 英雄ワールド向けのモデルに処理を集約したクラス
 */
public class ExRankerModel : AbstractCharacterModel {

	//! モデルを保持しているpathの先頭
	const string MODEL_PATH = "s/";

	//! ルートのオブジェクト名プレフィックス
	const string EX_RANKER_NAME_PREFIX = "ExRanker_";

	//! 影表示用に足下から下げて表示する距離[m]
	const float SHADOW_FLOOR_OFFSET = 1.0f;

	//! アルファ表示時に必要なシェーダをindexに持つキー
	static readonly Hashtable ALPHA_MODE_SHADERS = new Hashtable() {
		{"OMEGA/UnlitVertexColor",                   "Shaders/OMEGA/UnlitTransparentVertexColorEvent"},
		{"OMEGA/UnlitTransparentVertexColorChara4",  "Shaders/OMEGA/UnlitTransparentVertexColorEvent"},
		{"OMEGA/UnlitTransparentVertexColorChara5",  "Shaders/OMEGA/UnlitTransparentVertexColorEvent"},
		{"OMEGA/UnlitTransparentVertexColorChara6",  "Shaders/OMEGA/UnlitTransparentVertexColorEvent"},
	};

	//! マスタデータ
	MasterExRanker _exRanker = null;

	//! ゲームオブジェクト
	GameObject _obj = null;

	//! アニメータ
	Animator _objAnim = null;

	//! exランカークラスのデータ
	ExRankerModelData _data = null;

	//! モデルデータハンドル
	IHandle _modelHdl = null;

	//! 影オブジェクトのハンドル
	IHandle _shadowHdl = null;

	//! constructor
	public ExRankerModel( MasterExRanker exRanker ) {
		_exRanker = exRanker;
	}

	//! ルートのトランスフォーム
	protected override Transform target {
		get { return root.transform; }
	}

	//! アニメータへのアクセサ
	public Animator anim {
		get { return _objAnim; }
	}

	//! exランカークラスの実態へのアクセサ
	public GameObject obj {
		get { return _obj; }
	}

	//! マスタデータへのアクセサ
	public MasterExRanker m {
		get { return _exRanker; }
	}

	//! exランカークラスのデータへのアクセサ
	public ExRankerModelData data {
		get { return _data; }
	}

	/**
	 * @brief アセットの読み込みを開始する
	 * @param onLoaded 読み込み完了時のコールバック
	 */
	public void load(Action onLoaded = null) {
		// リソースを読み込む
		ResourceManager rm = ResourceManager.getInstance();
		// _modelHdl is set as soon as the request starts, while _data is only set inside the
		// callback, so createModel must wait for onLoaded.
		_modelHdl = rm.loadAsync<ExRankerModelData>(PathDef.TYPE.RESOURCES_EX_RANKER_MODEL, _exRanker.modelDataName, (data) => {
			// リソースの取得は問題ないか
			Sys.assert(data != null, "resource is null. resPath = " + _exRanker.modelDataName);

			_data = data;

			if (onLoaded != null) {
				onLoaded();
			}
		});
	}

	/**
	 * @brief 影モデル読み込みを開始する
	 * @param onLoaded 読み込み完了時のコールバック
	 */
	public void loadShadow(Action onLoaded = null) {
		ResourceManager rm = ResourceManager.getInstance();
		const string SHADOW_RES_NAME = "p_circle_shadow";
		// Only the handle is kept; createShadow later fetches the loaded object through it, so a
		// null _shadowHdl means no shadow can be made.
		_shadowHdl = rm.loadAsync<GameObject>(PathDef.TYPE.RESOURCES_SHADOW, SHADOW_RES_NAME, (GameObject go) => {
			Sys.assert(go != null, "resource is null. resPath = " + SHADOW_RES_NAME);

			if (onLoaded != null) {
				onLoaded();
			}
		});
	}

	/**
	 * @brief アセットの読み込みを解除する
	 */
	public void unload() {
		var rm = ResourceManager.getInstance();

		// Each handle is nulled after release, so a second unload skips it and createShadow
		// returns null afterward.
		if (_modelHdl!= null) {
			rm.unload( _modelHdl );
			_modelHdl = null;
		}
		if (_shadowHdl != null) {
			rm.unload(_shadowHdl);
			_shadowHdl = null;
		}
	}



	/**
	 * @brief モデルの生成
	 * @params controller アニメーションに割り振るコントローラ(指定がない場合は RudimentaryData から取得)
	 */
	public void createModel(Transform parent = null, RuntimeAnimatorController controller = null) {
		var oRoot = new GameObject();

		if( parent != null ) {
			oRoot.transform.parent = parent;
		}

		oRoot.name = EX_RANKER_NAME_PREFIX + _exRanker.name;

		oRoot.transform.localPosition	= Vector3.zero;
		oRoot.transform.localEulerAngles	= Vector3.zero;

		// The model is instantiated at the origin and only then parented, so its local position
		// and rotation are zeroed explicitly; a prefab scale of 1 with modelScale 1.5 ends at 1.5
		// on each axis.
		var oChara = UnityEngine.Object.Instantiate( _data.model, Vector3.zero, Quaternion.identity ) as GameObject;
		Sys.assert( oChara != null, "Object.Instantiate failed." );

		oChara.transform.parent = oRoot.transform;

		oChara.transform.localPosition = Vector3.zero;
		oChara.transform.localEulerAngles = Vector3.zero;
		oChara.transform.localScale *= _data.modelScale;

		// The layer is set on the root after the model is attached, so the model's whole hierarchy
		// ends up on the character layer too.
		oRoot.SetLayerRecursively( (int)EnvironmentSetupData.IMAGE_LAYER.CHARACTER );

		var charaAnim  = oChara.GetComponent<Animator>();
		Sys.assert( charaAnim != null, "animator is not found." );

		// A passed controller takes priority; otherwise the controller from the loaded model data
		// is used.
		charaAnim.runtimeAnimatorController = controller == null ? _data.controller : controller;

		oChara.AddComponent<AnimEventReceiver>();

		_root = oRoot;
		_obj = oChara;
		_objAnim = charaAnim;
	}

	/**
	 * @brief モデルの影用オブジェクトを生成
	 */
	public GameObject createShadow() {
		// Returns null when loadShadow was never called or unload cleared the handle, or when
		// createModel has not yet produced obj.
		if( _shadowHdl == null ) {
			return null;
		}
		if( obj == null ) {
			return null;
		}

		var rm = ResourceManager.getInstance();

		var original = rm.getResource<GameObject>( _shadowHdl );
		var newObj = UnityEngine.Object.Instantiate( original ) as GameObject;

		newObj.transform.SetParentKeepingLocalWithoutLayer(obj.transform);
		// The shadow copy is attached under the model, keeping its local transform, and then its
		// local Y is set to SHADOW_FLOOR_OFFSET, 1.0.
		newObj.transform.SetLocalPosY(SHADOW_FLOOR_OFFSET);

		return newObj;
	}

	/**
	 * @brief ゲームオブジェクトの破棄
	 * @attention Monobehaviorを継承したクラスでアニメーションを差し替える場合は注意
	 */
	public override void destroy() {
		UnityEngine.Object.Destroy( _root );
		UnityEngine.Object.Destroy( _obj );
		UnityEngine.Object.Destroy( _objAnim );
	}

	//! アルフア率を切り替える時のMaterialの置き換え
	public override void startAlphaMode() {
		if (_aModeCaches != null) {
			endAlphaMode();
		}

		var list = new List<AlphaModeCache>();
		foreach (var rend in obj.GetComponentsInChildren<Renderer>()) {
			var mats = rend.materials;
			list.Add(new AlphaModeCache(rend, mats));

			var newMats = new Material[mats.Length];
			for (int i=0; i<mats.Length; i++) {
				var newMat = new Material(mats[i]);
				var shaderName = newMat.shader.name;
				// Only shaders listed in ALPHA_MODE_SHADERS are switched to their mapped
				// transparent shader; others keep their shader on the copied material.
				if (ALPHA_MODE_SHADERS.ContainsKey(shaderName)) {
					Shader newShader;
					ResourceManager.getInstance().tryGetResource(PathDef.PACK_TYPE.RESOURCES, ALPHA_MODE_SHADERS[shaderName] as string, out newShader);
					newMat.shader = newShader;
				}
				newMats[i] = newMat;
			}

			rend.materials = newMats;
		}

		_aModeCaches = list.ToArray();
	}
}
