/*
 * Abstract battle controller for a character whose model is put together from one fixed set of
 * resources: avatar, animation, left gun, right gun and shadow. The constructor builds the model
 * descriptor, and init starts an asynchronous load. The load callback sets a lock-guarded flag,
 * and isLoaded combines that flag with the base controller's own state. createModel then
 * instantiates the resources, places the root under a parent, attaches the guns and the shadow to
 * bones, and hooks up the animation event receiver. destroy removes the instances and then unloads
 * the same resource set, while the condition methods forward to the unit.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// アバターキャラクターのコントローラー
/// </summary>
public abstract class AbstractBattleAvatarUnitController : AbstractBattleUnitController
{
	/// <summary>
	/// Taking this lock in both onModelLoaded and isFinishedLoading keeps the write and the read of
	/// _isLoaded from interleaving.
	/// </summary>
	readonly object _lock = new object();
	AbstractPlayer _player;
	AbstractCharacter _chara;
	CharacterModel _model;
	bool _isLoaded;
	
	public AbstractBattleAvatarUnitController(AbstractPlayer player, AbstractCharacter chara)
	{
		_player = player;
		_chara = chara;
		Sys.assert(_chara != null, "_chara is null.");

		// addResInfo is virtual and is read here in the base constructor, so a subclass override
		// runs before the subclass constructor body and must not rely on fields that body sets.
		_model = new CharacterModel(_chara.name, _chara.avatar, addResInfo); //ここに追加用のリソースを入れて初期化を行っておくと楽
	}
	
	/// <summary>
	/// The same array goes to load, instantiate, destroy and unload, so a resource added here takes
	/// part in every stage of the model's life.
	/// </summary>
	static readonly CharacterModel.RESOURCE[] RESOURCES = new CharacterModel.RESOURCE[]
	{
		CharacterModel.RESOURCE.AVATAR,
		CharacterModel.RESOURCE.ANIM,
		CharacterModel.RESOURCE.L_GUN,
		CharacterModel.RESOURCE.R_GUN,
		CharacterModel.RESOURCE.SHADOW,
	};

	//
	// Property
	//
	public override AbstractUnit unit { // プレイヤーキャラクター（Model）
		get { return _chara; }
	}
	public override GameObject obj
	{
		get { return _model.avatar; }
	}
	public override GameObject root
	{
		get { return _model.root; }
	}
	public override Animator anim
	{
		get { return _model.anim; }
	}
	public override AnimEventReceiver bodyReceiver
	{
		get { return _model.animReceiver; }
	}
	public override bool isLoaded
	{
		// True only when the base controller reports loaded and the load callback has already set
		// _isLoaded.
		get { return base.isLoaded && isFinishedLoading();  }
	}
	public CharacterModel model
	{
		get { return _model; }
	}
	protected AbstractPlayer data
	{
		get { return _player; }
	}
	
	/// <summary>
	/// 追加でロードしたいリソース定義。各自オーバーライド可能
	/// </summary>
	protected virtual CharacterModel.AdditionalResourceInfo addResInfo
	{
		get { return null; }
	}

	//
	// Method
	//
	public override void init(BattleScene scene)
	{
		base.init(scene);
		// createModel instantiates what this starts loading, so callers should wait for isLoaded
		// before creating the model.
		load();
	}
	
	public override void update()
	{
		base.update();
		_model.updateEyeBlink();	
	}
	
	public override void destroy()
	{
		base.destroy();
		destroyModel();
		// Instances are destroyed first, and only then are their resources released.
		_model.unload(RESOURCES);
	}

	public void createModel(Transform parent, Vector3 pos, Vector3 rot, Vector3 scale)
	{
		Sys.assert(unit != null, "unit is null.");
		Sys.assert(_model != null, "_model is null.");
		
		_model.instantiate(RESOURCES);
		Sys.assert(_model.avatar != null, "avatar is null.");
		Sys.assert(_model.root != null, "root is null.");
		Sys.assert(_model.anim != null, "anim is null.");
		cachePause();

		//基本リソース
		_model.root.transform.parent = parent;
		_model.root.transform.localPosition = pos;
		_model.root.transform.localEulerAngles = rot;
		_model.root.transform.localScale = scale;
		_model.anim.cullingMode = AnimatorCullingMode.AlwaysAnimate; //オブジェクトが画面から消えてもアニメを進行させる

		//武器モデルアタッチ
		attachResource(CharacterModel.RESOURCE.L_GUN, obj.transform.FindRecursively("WPN_L"));
		// The right gun goes under the WPN_R bone, which is shrunk to zero just below.
		Transform rGunParent = obj.transform.FindRecursively("WPN_R"); // R_GUNは親が非表示になったら連動して消す
		attachResource(CharacterModel.RESOURCE.R_GUN, rGunParent);
		// A zero scale on WPN_R hides the right gun underneath it, while the left gun keeps its
		// bone's scale.
		rGunParent.localScale = Vector3.zero;
		
		//影モデルアタッチ
		GameObject shadowInstance = _model.getInstance(CharacterModel.RESOURCE.SHADOW) as GameObject;
		// The shadow is first parented to the avatar at a fixed rotation offset, and attachShadow
		// then binds it to the Hips bone.
		shadowInstance.transform.parent = _model.avatar.transform;
		shadowInstance.transform.localPosition = Vector3.zero;
		shadowInstance.transform.localEulerAngles = SHADOW_ROT_OFFSET;
		Transform shadowAttachObj = obj.transform.FindRecursively("Hips");
		Sys.assert( shadowAttachObj != null, "shadowAttachObj is null.");
		attachShadow(shadowInstance, shadowAttachObj);
		
		// エフェクト用AnimEventReceiver設定
		Sys.assert(_model.animReceiver != null, "model animation Receiver is null.");
		_model.animReceiver.worldRoot = scene.effectObjRoot;
		_model.animReceiver.setColorDelegate(getEffectColor);

		_model.anim.cullingMode = AnimatorCullingMode.AlwaysAnimate;

		 // アニメコールバックテーブル作成＆セット
		Dictionary<string, System.Action> cbTable = createAnimEventCBTable();
		// Each event name in the table is registered with its callback on the body receiver.
		foreach (KeyValuePair<string, System.Action> elem in cbTable)
			_model.animReceiver.addCB( elem.Key, elem.Value );
	}
	
	void attachResource(CharacterModel.RESOURCE res, Transform parent)
	{
		GameObject instance = _model.getInstance(res) as GameObject;
		Sys.assert(instance != null, "gunInstance is null.");
		// Passing a null parent throws here. The local transform is then reset so the instance
		// sits exactly on the bone at unit scale.
		instance.transform.parent = parent.transform;
		Sys.assert(instance.transform.parent != null, "parent is null.");
		instance.transform.localPosition = Vector3.zero;
		instance.transform.localEulerAngles = Vector3.zero;
		instance.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// モデル、武器、シャドウ、アニメーション等すべて破棄
	/// </summary>
	public void destroyModel()
	{
		_model.destroy(RESOURCES);
	}
	
	/// <summary>
	/// ダンジョン終了
	/// </summary>
	public void exitDungeon()
	{
		clearConditions();
		// Conditions are cleared before the cast, and the unit must be a PlayerCharacter.
		PlayerCharacter chara = unit as PlayerCharacter;
		Sys.assert(chara != null, "invalid unit");
		chara.exitDungeon();
	}
	
	/// <summary>
	/// デバフの残りターン数を更新する
	/// </summary>
	public void updateDebuffConditionByTurn(AbstractUnit.CONDITION condition, uint turn)
	{
		// Does nothing if the unit does not currently have this condition.
		if (!unit.conditions.ContainsKey(condition))
			return;

		AbstractUnit.ConditionParam param = unit.conditions[condition];
		// The uint is cast to int, so a value above int.MaxValue wraps to a negative count.
		param.addTurn((int)turn);

		// Once the parameter reports its turns are used up, the condition is removed as a
		// one-element array through removeCondition.
		if (param.isEndTurn)
			removeCondition(param.type);
	}

	/// <summary>
	/// 時間で切れる異常系ステータスの残りターン数を自然に減らす処理
	/// <param name="trigger">ターン進行タイミング。ターン開始時のみ動くもの、ターン終了時のみ動くもの、などがある</param>
	/// </summary>
	public void updateConditionByTurn(MasterCondition.ELAPSED_TURN_TRIGGER trigger)
	{
		unit.updateConditionByTurn(trigger);
	}
	
	/// <summary>
	/// ステータスについて任意のステータスを解除する。
	/// <param name="condition">ユニットのコンディション</param>
	/// </summary>
	public void removeCondition(AbstractUnit.CONDITION condition)
	{
		unit.removeCondition(new AbstractUnit.CONDITION[] { condition });
	}

	/// <summary>
	/// ステータスについてステータスをクリアする。
	/// </summary>
	public void clearConditions()
	{
		unit.clearConditions();
	}

	//
	// Internal
	//
	protected virtual void onModelLoaded()
	{
		// An override must call this base method, or isLoaded never becomes true.
		lock (_lock)
		{
			_isLoaded = true;
		}
	}
	
	void load()
	{
		_model.load(RESOURCES, onModelLoaded);
	}
	
	bool isFinishedLoading()
	{
		lock (_lock)
		{
			return _isLoaded;
		}
	}
}
