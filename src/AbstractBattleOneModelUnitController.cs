/*
 * Battle controller for a unit built from a single prefab instance. createModel places that
 * instance under a parent, adds an AnimEventReceiver to it, records the root, model and animator,
 * and starts an asynchronous shadow load. isLoaded stays false until the shadow callback has
 * created the shadow. The callback attaches the shadow to the first named bone it finds, falling
 * back to the model itself. In both the normal case and the destroyed-model case, it queues a task
 * that releases the load handle.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 1つのモデルのみ保有しているユニット用
/// </summary>
public abstract class AbstractBattleOneModelUnitController : AbstractBattleUnitController
{
	GameObject _root;
	GameObject _obj;
	GameObject _shadow;
	Animator _anim;
	AnimEventReceiver _bodyReceiver;

	//
	// Property
	//
	public override GameObject obj	{ get { return _obj; } }
	public override Animator anim { get { return _anim; } }
	public override GameObject root { get { return _root; } }
	public override AnimEventReceiver bodyReceiver { get { return _bodyReceiver; } }
	/// <summary>
	/// _shadow is assigned only inside the asynchronous load callback, so this stays false until
	/// that callback has run.
	/// </summary>
	public override bool isLoaded { get { return base.isLoaded && _shadow != null; } }
	
	//
	// Method
	//
	public override void init(BattleScene scene)
	{
		base.init(scene);
	}
	
	public override void update()
	{
		base.update();
	}

	public override void destroy()
	{
		base.destroy();
		destroyModel();
	}

	public void createModel
		(GameObject prefab, Transform parent, string[] shadowPointObjectNames,
		 Vector3 pos, Vector3 rot, Vector3 scale, Vector3 shadowScale)
	{
		// モデル生成
		GameObject modelObj = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity ) as GameObject;
		Sys.assert(modelObj != null, prefab.name + " Instantiate failed.");
		modelObj.transform.parent = parent;
		modelObj.transform.localPosition = pos;
		modelObj.transform.localEulerAngles = rot;	
		modelObj.transform.localScale = scale;
		
		// 影モデル生成
		var resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		// Declared before assignment so the callback below can capture the handle it releases.
		IHandle shadowReqHandle = null;
		shadowReqHandle = resMgr.loadAsync<GameObject>(
			PathDef.TYPE.COMMON_PREFAB_BATTLE_SHADOW, "p_circle_shadow",
			(GameObject shadowPrefab) => {
				Sys.assert(shadowPrefab != null, "prefab is null.");
				// The model may have been destroyed before the load finished
				if (modelObj == null)
				{
					// The handle is released through a queued task, not directly inside the
					// callback.
					addTasks(new ITask[]{
						new Task(()=>{
							    resMgr.unload(shadowReqHandle);
						}, null, null)
					});
					return;
				}
				_shadow = Object.Instantiate(shadowPrefab) as GameObject;
				_shadow.transform.parent = modelObj.transform;
				_shadow.transform.localPosition = Vector3.zero;
				_shadow.transform.localEulerAngles = SHADOW_ROT_OFFSET;
				// Vector3.Scale multiplies component by component; for example, a prefab scale of
				// (1,1,1) with a shadowScale of (2,1,2) gives (2,1,2).
				_shadow.transform.localScale = Vector3.Scale(_shadow.transform.localScale, shadowScale);

				// 影の装着位置を探す
				Transform shadowPointObject = null;
				// Names are tried in order and the first match wins. An empty array goes straight
				// to the fallback.
				foreach (string name in shadowPointObjectNames)
				{
					shadowPointObject = modelObj.transform.FindRecursively(name);
					if (shadowPointObject != null) break;
				}
				if (shadowPointObject == null) // 影の装着位置シークに失敗したら親オブジェクトで代用
				{
					shadowPointObject = modelObj.transform;
				}
				attachShadow(_shadow, shadowPointObject);

				addTasks(new ITask[]{
					new Task(()=>{
						    resMgr.unload(shadowReqHandle);
					}, null, null)
				});
		});
		
		// モデルの制御に必要なコンポーネントを追加
		Animator animator = modelObj.GetComponent<Animator>();
		Sys.assert(animator != null, "animator is not found.");

		animator.cullingMode = AnimatorCullingMode.AlwaysAnimate; //オブジェクトが画面から消えてもアニメを進行させる
		_bodyReceiver = modelObj.AddComponent<AnimEventReceiver>();
		_bodyReceiver.worldRoot = scene.effectObjRoot;
		_bodyReceiver.setColorDelegate(getEffectColor);

		// 最後に登録
		_root = parent.gameObject;
		_obj = modelObj;
		_anim = animator;

		cachePause();

		// アニメコールバックテーブル作成＆セット
		Dictionary<string, System.Action> cbTable = createAnimEventCBTable();
		foreach (KeyValuePair<string, System.Action> elem in cbTable)
			_bodyReceiver.addCB( elem.Key, elem.Value );
	}

	/// <summary>
	/// モデル、シャドウ、アニメーション等すべて破棄
	/// </summary>
	public void destroyModel()
	{
		// モデル破棄
		if (_root != null)
		{
			Object.Destroy(_root);
			_root = null;
		}
		if (_obj != null)
		{
			Object.Destroy(_obj);
			_obj = null;
		}
		if (_anim != null)
		{
			Object.Destroy(_anim);
			_anim = null;
		}

		// The shadow is destroyed, and then the base controller's dettachShadow is called.
		Object.Destroy(_shadow);
		dettachShadow();
	}
}
