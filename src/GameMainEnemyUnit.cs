/*
 * Represents one enemy standing on a dungeon point. For a living enemy the constructor starts
 * asynchronous loads of the model, sound packs, battle BGM, effect packs and battle motion packs;
 * for a dead one it loads nothing. isLoaded turns true once the model and sound flags are all set.
 * Scene controllers then call the add*Tasks methods to queue encounter, appearance, vanish, floor
 * skill, condition and animation steps. Model visibility and the point icon are changed together
 * through updateIcon, and destroy releases every handle and registered pack that the init methods
 * took.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using static TaskSystem;

public class GameMainEnemyUnit : IDungeonPointIconInfo, ISceneUnit {
	//============================================================
	// 定数
	//============================================================
	public enum FLAGED_ANIM : int {
		SKILL = 0,
	}
	/// <summary>
	/// Degrees about the Y axis, applied in initModel after the model is placed.
	/// </summary>
	private const float OBJ_ROT = 135.0f;
	/// <summary>
	/// Indexed by (int)modelParam.type in getDefaultPos and added to the point position; types 1
	/// and 2 share one offset, and a type above 2 is out of range.
	/// </summary>
	private static readonly Vector3[] OBJ_POS_OFFSETS = new Vector3[] {
		new Vector3(-50.0f,0.0f,50.0f),
		new Vector3(-150.0f,0.0f,150.0f),
		new Vector3(-150.0f,0.0f,150.0f),
	};
	protected const int BASE_ANIM_LAYER = 0;
	protected static readonly Hashtable ANIM_FLAG_TBL = new Hashtable() {
		{FLAGED_ANIM.SKILL, "Act_skill"}
	};
	/// <summary>
	/// Full-path hash compared with the base layer's nameHash in addPlayActAnimTasks to detect the
	/// return to idle.
	/// </summary>
	protected static readonly int IDLE_ANIM_HASH = Animator.StringToHash("Base Layer.idle");
	/// <summary>
	/// Indexed by point level in getEncountSound: levels 1 and 2 share the LV1 sound, and any level
	/// of 4 or more falls back to index 0.
	/// </summary>
	protected static readonly SoundDef.SE_COMMON[] ENCOUNT_SOUNDS = new SoundDef.SE_COMMON[] {
		SoundDef.SE_COMMON.ENEMY_ENCOUNT_LV0,
		SoundDef.SE_COMMON.ENEMY_ENCOUNT_LV1,
		SoundDef.SE_COMMON.ENEMY_ENCOUNT_LV1,
		SoundDef.SE_COMMON.ENEMY_ENCOUNT_LV2,
	};

	//============================================================
	// 変数
	//============================================================
	//----------------------------------------
	// モデル
	//----------------------------------------
	private GameMainDungeonPoint _point = null;
	private Enemy _data = null;
	private AbstractGameMainEnemyFloorSkill _floorSkill = null;
	private GameObject _obj = null;
	private Animator _anim = null;
	private GameMainScene _game = null;

	//----------------------------------------
	// エフェクト
	//----------------------------------------
	private IHandle _battleEff = null;
	private bool _isBattle = false;

	//----------------------------------------
	// リソース
	//----------------------------------------
	private IHandle _modelHdl = null;
	private IHandle _animBattleEnemyMainHdl = null;
	private IHandle _animBattleEnemySubHdl = null;
	/// <summary>
	/// Filled by initEffect with the main packs first, then the sub packs.
	/// </summary>
	private List<IHandle> _effPackHdls = new List<IHandle>();

	//----------------------------------------
	// フラグ
	//----------------------------------------
	private bool _isLoadedModel = false;
	private bool _isLoadedSeMain = false;
	private bool _isLoadedSeSub = false;
	private bool _isLoadedBattleBgm = false;

	//============================================================
	// プロパティ
	//============================================================
	//----------------------------------------
	// モデル
	//----------------------------------------
	public GameMainDungeonPoint point { get {return _point;} }
	public AbstractUnit unit { get {return _data;} }
	public Enemy enemy { get {return unit as Enemy;} }
	public GameObject obj { get {return _obj;} }
	public Animator anim { get {return _anim;} }
	public CockpitIconDungeonPoint.ICON_TYPE iconType { get {return _data.m.iconType;} }
	public CockpitIconDungeonPoint.LEFT_BOTTOM_ICON leftBottomIcon { get {return CockpitIconDungeonPoint.LEFT_BOTTOM_ICON.NONE;} }
	public CockpitIconDungeonPoint.RIGHT_TOP_ICON rightTopIcon { get {return CockpitIconDungeonPoint.RIGHT_TOP_ICON.NONE;} }
	public CockpitIconDungeonPoint.CENTER_BOTTOM_ICON centerBottomIcon { get {return CockpitIconDungeonPoint.CENTER_BOTTOM_ICON.NONE;} }
	public CockpitIconDungeonPoint.FRAME_TYPE frameType { get {return CockpitIconDungeonPoint.FRAME_TYPE.NEGATIVE;} }
	/// <summary>
	/// Locale message followed by the enemy level, so level 3 gives the message plus "3".
	/// </summary>
	public string label { get {return SingletonBase<DataManager>.getInstance().masterLocale.get(LocaleDef.COMMON.SIFUDA).msg + _data.level.ToString();} }
	public bool isEnabled { get{return true;} }
	public bool buff { get {return _data.isBuff();} }
	public bool debuff { get {return _data.isDebuff();} }

	//----------------------------------------
	// リソース
	//----------------------------------------
	public bool isLoaded {
		get {
			// Effect and motion packs are not part of this check, so isLoaded can be true while
			// they are still loading.
			return _isLoadedModel && _isLoadedSeMain && _isLoadedSeSub &&
				_isLoadedBattleBgm;
		}
	}

	//============================================================
	// メソッド
	//============================================================
	public GameMainEnemyUnit(Enemy enemy, GameMainScene game) {
		Sys.assert(game != null, "Game main scene is null.");
		// The point comes from the dungeon controller by the enemy's pointId, so it must exist
		// before the unit is built.
		_point = game.dungeonCtrl.getPoint(enemy.pointId);
		_data = enemy;
		_game = game;
		// Without floor skill data _floorSkill stays null, and addFloorSkillTasks returns false.
		if (_data.floorSkill != null) {
			_floorSkill = GameMainEnemyFloorSkillFactory.create(_data.floorSkill);
		}

		if (!_data.isDead()) {
			// Once loaded, the model starts hidden and its icon undisplayed; setActive shows both
			// later.
			initModel(() => {
				_obj.SetActive(false);
				updateIcon(_obj.activeSelf);
			});
			initSound();
			initEffect();
			initAnim();
		} else {
			// Nothing is loaded for a dead enemy, so the flags are set here to keep isLoaded from
			// blocking.
			_isLoadedModel = true;
			_isLoadedSeMain = true;
			_isLoadedSeSub = true;
			_isLoadedBattleBgm = true;
			updateIcon(false);
		}
	}


	//----------------------------------------
	// 更新系
	//----------------------------------------
	public void update() {
		// !Notice!
		// 管理クラス側で更新.
	}

	public void destroy() {
		destroyModel();
		if (_floorSkill != null) {
			_floorSkill.destroy();
		}

		EffectManager effMgr = SingletonBaseWithGameObject<EffectManager>.getInstance();
		if (effMgr != null && _battleEff != null) {
			effMgr.stop(_battleEff);
			_battleEff = null;
		}

		ResourceManager resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		if (resMgr != null) {
			if (_animBattleEnemySubHdl != null) {
				resMgr.unloadPack(_animBattleEnemySubHdl);
			}
			if (_animBattleEnemyMainHdl != null) {
				resMgr.unloadPack(_animBattleEnemyMainHdl);
			}
			if (_modelHdl != null) {
				resMgr.unload(_modelHdl);
			}

			// エフェクトモデルを アンロードする順序に依存あり.
			// ガルバトロンとかでなる.
			_effPackHdls.Reverse();
			foreach (var hdl in _effPackHdls) {
				resMgr.unloadPack(hdl);
			}
			_effPackHdls.Clear();
		}

		SoundManager sndMgr = SingletonBaseWithGameObject<SoundManager>.getInstance();
		if (sndMgr != null) {
			// Unregisters the same SE postfixes that initSound registered; the voice packs are not
			// handled here.
			string postfixSub = enemy.m.fSndPostfixSub;
			if (!string.IsNullOrEmpty(postfixSub)) {
				sndMgr.unregisterPack(
					PathDef.PACK_TYPE.FIELD_ENEMY_SE, postfixSub);
			}
			string postfixMain = enemy.m.fSndPostfixMain;
			if (!string.IsNullOrEmpty(postfixMain)) {
				sndMgr.unregisterPack(
					PathDef.PACK_TYPE.FIELD_ENEMY_SE, postfixMain);
			}
		}
	}


	public void setActive(bool active) {
		// Before the model has loaded this does nothing, and the model stays hidden as the
		// constructor callback left it.
		if (_obj != null) {
			updateModelAndIcon(active);
		}
	}

	public bool addCheckAliveTasks(ITaskHolder tasks) {
		// A living enemy queues nothing and returns false; a dead one queues removal of its model
		// and icon.
		if (!_data.isDead()) {
			return false;
		}

		tasks.add(new Task(destroyModel));
		return true;
	}

	public void startBattleEff() {
		// The battle effect is emitted only once, however often this is called; the model move
		// below is guarded by _isBattle instead.
		if (_battleEff == null) {
			_battleEff = SingletonBaseWithGameObject<EffectManager>.getInstance().emitByName(
				PathDef.PACK_TYPE.FIELD_ENEMY_EFF,
				"ef_f_common_battle_00/ef_f_common_battle_00",
				_point.pointObj.transform);
		}

		// モデル出現位置補正.
		if (_obj == null || _isBattle) {
			return;
		}

		// In battle the model stands on the point position itself, without the type offset;
		// setBoolEx sets _isBattle only when the animator is active, so otherwise a later call
		// repeats this move.
		_obj.transform.localPosition = _point.data.data.pos;
		setBoolEx("isBattle", true);
	}

	public void endBattleEff() {
		if (_battleEff != null) {
			SingletonBaseWithGameObject<EffectManager>.getInstance().stopEmit(_battleEff);
			_battleEff = null;
		}
		if (_obj == null || !_isBattle) {
			return;
		}

		// Returns the model to the point position plus its type offset.
		_obj.transform.localPosition = getDefaultPos(_point.data.data);
		setBoolEx("isBattle", false);
	}

	public bool restoreBattle() {
		// Does at once what the last task of addEnemyEventTasks does, minus the camera moves, the
		// card-use counter reset and the action count; it always returns true.
		SoundManager soundManager = SingletonBaseWithGameObject<SoundManager>.getInstance();
		soundManager.pauseCurrentBGM();
		soundManager.playSE(getEncountSound());

		PlayerDungeonPlay playerDungeon = DataManager.instance.player.getMine().getCurrentPlayerCharacter().playerDungeon;
		EnemyBattle battle = playerDungeon.enemyBattle;
		battle.enemy = _data;

		// 強制で戦闘前のHPに戻す.
		_data.inBattleCharacters.Clear();
		_data.setHp(_data.hpMax);

		// 自身のプレイヤー以外で 生存しているプレイヤーはパーティに入れる.
		foreach (var u in _game.unitCtrl.realCtrl.getUnits(point.data.data.pointId)) {
			GameMainRealPlayerUnit player = u as GameMainRealPlayerUnit;
			if (player == null)	continue;
			if (player.chara.isDead()) continue;

			_data.inBattleCharacters.Add(player.chara);
		}

		return true;
	}

	/// <summary>
	/// Queues, in order: the camera moving toward the player, a wait for it to settle, a 0.5 second
	/// pause, BGM pause, the encounter sound, then the battle state setup. playerObj is captured
	/// when this is called, not when the task runs.
	/// </summary>
	public bool addEnemyEventTasks(Tasks tasks) {
		Sys.assert(tasks != null, "Tasks is null.");
		GameObject playerObj = _game.unitCtrl.playerCtrl.obj;
		Sys.assert(playerObj != null, "player model obj data is null.");

		// カメラをモデルに寄せる.
		tasks.Add(new Task(() => {
			_game.cameraCtrl.setTarget(playerObj.transform.position, GameMainCamera.CAMERA_DISTANCE_TYPE.NEAR, AbstractCameraController.Target.TYPE.LERP);
		}));
		tasks.Add(_game.cameraCtrl.createWaitCameraFixTask());
		tasks.Add(new WaitTimeTask(0.5f));

		// モデル出現.
		SoundManager sm = SingletonBaseWithGameObject<SoundManager>.getInstance();
		tasks.Add(new Task(() => {
			sm.pauseCurrentBGM();
		}));
		tasks.Add(new Task(() => {
			sm.playSE(getEncountSound());
		}));
		tasks.Add(new Task(() => {
			// The player data is looked up when this task runs, not when it is queued.
			PlayerDungeonPlay playerDungeon = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter().playerDungeon;
			EnemyBattle battle = playerDungeon.enemyBattle;
			battle.enemy = _data;
			playerDungeon.cardUseCounterInBattle.init();
			playerDungeon.actionCounterInDungeon.countUp(ActionCounter.TYPE.IN_BATTLE); // ActionCount バトル

			// 強制で戦闘前のHPに戻す.
			_data.inBattleCharacters.Clear();
			_data.setHp(_data.hpMax);

			// 自身のプレイヤー以外で 生存しているプレイヤーはパーティに入れる.
			foreach (ISceneUnit u in _game.unitCtrl.realCtrl.getUnits(point.data.data.pointId)) {
				GameMainRealPlayerUnit player = u as GameMainRealPlayerUnit;
				if (player == null)	continue;
				if (player.chara.isDead()) continue;

				_data.inBattleCharacters.Add(player.chara);
			}
		}));

		return true;
	}

	public bool addAppearTasks(Tasks tasks) {
		// The icon is shown only if the point is opened; the second task skips its sound and
		// effect when there is no model or the point is closed.
		tasks.Add(new Task(() => {
			point.updateIcon(this, _point.isOpened());
		}));

		EffectManager effMgr = SingletonBaseWithGameObject<EffectManager>.getInstance();
		SoundManager sndMgr = SingletonBaseWithGameObject<SoundManager>.getInstance();
		tasks.Add(new Task(() => {
			if (obj == null || !point.isOpened()) {
				return;
			}

			sndMgr.playSE(SoundDef.SE_DUNGEON.APPEARANCE);
			effMgr.emitByName(
				PathDef.PACK_TYPE.FIELD_ENEMY_EFF,
				"ef_f_appearnce/ef_f_appearnce",
				obj.transform);

			point.updateRealPlayerProd();
		}));

		return true;
	}

	public bool addVanishTasks(Tasks tasks) {
		// A living enemy leaves battle display first; the vanish effect plays at the model's world
		// position under the enemy root; destroy is queued last and runs in every case.
		tasks.Add(new Task(() => {
			if (_data.isDead()) {
				return;
			}

			endBattleEff();
		}));

		EffectManager effMgr = SingletonBaseWithGameObject<EffectManager>.getInstance();
		SoundManager sndMgr = SingletonBaseWithGameObject<SoundManager>.getInstance();
		tasks.Add(new Task(() => {
			if (_obj == null || !point.isOpened()) {
				return;
			}

			sndMgr.playSE(SoundDef.SE_DUNGEON.VANISH);
			var param = new AbstractEffect.Param(_obj.transform.position,
				Vector3.zero,
				Vector3.one,
				String.Empty,
				true,
				true,
				true);
			effMgr.emitByName(
				PathDef.PACK_TYPE.FIELD_ENEMY_EFF,
				"ef_f_escape_point/ef_f_escpe_use",
				_game.enemyObjRoot.transform,
				param);

			point.updateRealPlayerProd();
		}));

		tasks.Add(new Task(destroy));

		return true;
	}

	public bool addFloorSkillTasks(Tasks tasks) {
		// No floor skill runs while the enemy is in battle display.
		if (_isBattle)	return false;
		if (_floorSkill == null)	return false;

		_floorSkill.addEnemyFloorSkillTasks(tasks, _game, this);

		return true;
	}

	public bool addConditonTasks(Tasks tasks, AbstractUnit.CONDITION condition, uint[] values) {
		// The parameter is built now but applied only when the task runs.
		AbstractUnit.ConditionParam param = new AbstractUnit.ConditionParam(condition, values);
		tasks.Add(new Task(() => {
			_data.addTurnContinueEffect(param);
		}));
		return true;
	}

	public bool addActTasks(Tasks tasks, FLAGED_ANIM anim, float? time = null) {
		// The table maps the enum to the animator bool name that PlayAnimTask sets.
		if (!ANIM_FLAG_TBL.ContainsKey(anim))	return false;

		return addPlayActAnimTasks(tasks, (string)ANIM_FLAG_TBL[anim], time);
	}

	private void initModel(Action onLoaded) {
		ResourceManager resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		_modelHdl = resMgr.loadAsync<EnemyDungeonDatas>(
			PathDef.TYPE.FIELD_ENEMY, _data.m.dungeonResPath,
			(EnemyDungeonDatas edd) => {
				// On failure the error is reported and _isLoadedModel stays false; the same holds
				// when _game is null, so isLoaded never becomes true.
				if (resMgr.isFailed(_modelHdl)) {
					ErrorManager.ERROR errCode = ErrorManager.ERROR.ASSET_LOAD;
					ErrorManager errMgr = SingletonBase<ErrorManager>.getInstance();
					errMgr.error(errCode);
					return;
				}
				if (_game == null) {
					return;
				}
				Sys.assert(edd != null, "resource is null. resPath = " + _data.m.dungeonResPath);
				Vector3 defPos = getDefaultPos(_point.data.data);
				_obj = UnityEngine.Object.Instantiate(edd.model, Vector3.zero, Quaternion.identity) as GameObject;
				Sys.assert(_obj != null, "Object.Instantiate failed.");
				_obj.transform.parent = _game.enemyObjRoot.transform;
				// The final position is the point position plus the type offset plus the offset
				// from the loaded data.
				_obj.transform.localPosition = defPos + edd.offset;
				_obj.transform.SetLocalEulerAngles(0.0f, 0.0f, 0.0f);
				_obj.transform.localScale = Vector3.one * edd.modelScale;
				// オブジェクトをY軸で回転させる.
				_obj.transform.RotateAround(_obj.transform.position, Vector3.up, OBJ_ROT);
				// For example, master name "A" with appearId 2 gives "A_2".
				_obj.name = enemy.m.name + "_" + enemy.appearId.ToString();
				_obj.SetLayerRecursively(GameDefine.LAYER_INGAME_FIELD);

				_anim = _obj.GetComponent<Animator>();
				Sys.assert(_anim != null, "anim is not found.");
				_anim.applyRootMotion = false;	// ルートモーションを取らない.
				var rac = edd.controller;
				_anim.runtimeAnimatorController = rac;

				_obj.AddComponent<AnimEventReceiver>();

				// onLoaded runs before the flag is set, so the model is already hidden when
				// isLoaded first reports true.
				if (onLoaded != null) {
					onLoaded();
				}
				_isLoadedModel = true;
			}, ResourceManager.IMPORTANCE.HIGH, NetworkRequest.PRIORITY.HIGH
		);
	}

	private void destroyModel() {
		updateIcon(false);
		// Destroy takes effect at the end of the frame, and _obj is left assigned; Unity's
		// equality then reports it as null.
		GameObject.Destroy(_obj);
	}

	private void initSound() {
		SoundManager sm = SingletonBaseWithGameObject<SoundManager>.getInstance();

		MasterEnemy master = enemy.m;
		string sndPostfixM = master.fSndPostfixMain;
		string sndPostfixS = master.fSndPostfixSub;
		string battleBgmKey = master.battleBgmName;

		// Only the SE pack sets the flag; each voice pack's callback unregisters it again as soon
		// as the load reports back.
		if (!string.IsNullOrEmpty(sndPostfixM)) {
			sm.loadAndRegisterPack(PathDef.PACK_TYPE.FIELD_ENEMY_SE, sndPostfixM, (bool isSuccessed) => {
				// A failed load reports an error and leaves _isLoadedSeMain false, so isLoaded
				// stays false.
				if (!isSuccessed) {
					ErrorManager.ERROR errCode = ErrorManager.ERROR.ASSET_LOAD;
					ErrorManager errMgr = SingletonBase<ErrorManager>.getInstance();
					errMgr.error(errCode);
					return;
				}
				_isLoadedSeMain = true;
			},
			null, ResourceManager.IMPORTANCE.HIGH, NetworkRequest.PRIORITY.HIGH);

			sm.loadAndRegisterPack(PathDef.PACK_TYPE.FIELD_ENEMY_VOICE, sndPostfixM, (bool isSuccessed) => {
				sm.unregisterPack(PathDef.PACK_TYPE.FIELD_ENEMY_VOICE, sndPostfixM);
			}, null, ResourceManager.IMPORTANCE.HIGH, NetworkRequest.PRIORITY.LOW0);
		} else {
			_isLoadedSeMain = true;
		}

		if (!string.IsNullOrEmpty(sndPostfixS)) {
			sm.loadAndRegisterPack(PathDef.PACK_TYPE.FIELD_ENEMY_SE, sndPostfixS, (bool isSuccessed) => {
				if (!isSuccessed) {
					ErrorManager.ERROR errCode = ErrorManager.ERROR.ASSET_LOAD;
					ErrorManager errMgr = SingletonBase<ErrorManager>.getInstance();
					errMgr.error(errCode);
					return;
				}
				_isLoadedSeSub = true;
			},
			null, ResourceManager.IMPORTANCE.HIGH, NetworkRequest.PRIORITY.HIGH);

			sm.loadAndRegisterPack(PathDef.PACK_TYPE.FIELD_ENEMY_VOICE, sndPostfixS, (bool isSuccessed) => {
				sm.unregisterPack(PathDef.PACK_TYPE.FIELD_ENEMY_VOICE, sndPostfixS);
			}, null, ResourceManager.IMPORTANCE.HIGH, NetworkRequest.PRIORITY.LOW0);
		} else {
			_isLoadedSeSub = true;
		}

		if (!string.IsNullOrEmpty(battleBgmKey)) {
			sm.loadAndSaveBGM(
				battleBgmKey,
				null,
				(bool succeed) => {
					// The flag is set whether or not the load succeeded.
					_isLoadedBattleBgm = true;
				},
				null, ResourceManager.IMPORTANCE.HIGH, NetworkRequest.PRIORITY.HIGH
			);
		} else {
			_isLoadedBattleBgm = true;
		}
	}

	private void initEffect() {
		EffectManager effMgr = SingletonBaseWithGameObject<EffectManager>.getInstance();
		string postfixM = enemy.m.effPostfixMain;
		string postfixS = enemy.m.effPostfixSub;

		if (!string.IsNullOrEmpty(postfixM)) {
			// One postfix can yield several handles, and all of them are kept for destroy.
			List<IHandle> effPackHdlsM = effMgr.loadEnemyPacks(
				postfixM, ResourceManager.IMPORTANCE.HIGH, NetworkRequest.PRIORITY.LOW0);
			_effPackHdls.AddRange(effPackHdlsM);
		}

		if (!string.IsNullOrEmpty(postfixS)) {
			List<IHandle> effPackHdlsS = effMgr.loadEnemyPacks(
				postfixS, ResourceManager.IMPORTANCE.HIGH, NetworkRequest.PRIORITY.LOW0);
			_effPackHdls.AddRange(effPackHdlsS);
		}
	}

	private void initAnim() {
		ResourceManager resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		string postfixM = enemy.m.motionPostfixMain;
		string postfixS = enemy.m.motionPostfixSub;

		// The main motion pack is required; the sub pack loads only when a postfix is given.
		Sys.assert(!string.IsNullOrEmpty(postfixM), "enemy motion postfix main is null.");
		_animBattleEnemyMainHdl = resMgr.loadPackAsync<UnityEngine.Object>(
			PathDef.PACK_TYPE.FIELD_ENEMY_BATTLE, postfixM, null,
			ResourceManager.IMPORTANCE.HIGH, NetworkRequest.PRIORITY.LOW0);// 仕様が決まるまでログイン優先.

		if (!string.IsNullOrEmpty(postfixS)) {
			_animBattleEnemySubHdl = resMgr.loadPackAsync<UnityEngine.Object>(
				PathDef.PACK_TYPE.FIELD_ENEMY_BATTLE, postfixS, null,
				ResourceManager.IMPORTANCE.HIGH, NetworkRequest.PRIORITY.LOW0);// 仕様が決まるまでログイン優先.
		}
	}

	/**
	 * モデルポジション計算.
	 */
	private Vector3 getDefaultPos(DungeonPoint point) {
		// The position comes from _point, while the argument only supplies the model type; for
		// example, type 1 at point position (0,0,0) gives (-150,0,150).
		return (_point.data.data.pos + OBJ_POS_OFFSETS[(int)point.modelParam.type]);
	}

	/**
	 * アニメーションタスク登録.
	 */
	private bool addPlayActAnimTasks(Tasks tasks, string act, float? time) {
		// The model must be loaded, since the end checks read _anim and _obj.
		Sys.assert(_anim != null, "_model.anim is null.");

		PlayAnimTask.EndJudge eJudge = null;
		// With no time, the task never ends while the model is hidden, and it ends once the
		// animator bool is cleared and the base layer is back on idle. With a time of 1.5, it ends
		// on the first check where elapsed time is at least 1.5.
		if (time == null) {
			eJudge = (float elapsedTime) => {
				if (!_obj.activeSelf)	return false;

				AnimatorStateInfo info = _anim.GetCurrentAnimatorStateInfo(GameMainEnemyUnit.BASE_ANIM_LAYER);
				return !_anim.GetBool(act) && info.nameHash == GameMainEnemyUnit.IDLE_ANIM_HASH;
			};
		} else {
			eJudge = (float elapsedTime) => {
				return time != null && elapsedTime >= time.Value;
			};
		}

		tasks.Add(new PlayAnimTask(_anim, act, eJudge));
		return true;
	}

	/**
	 * (将来のために)アニメーションフラグ 設定.
	 */
	private void setBoolEx(string name, bool value) {
		// If the animator is missing or inactive, neither _isBattle nor the parameter changes.
		if (_anim == null || !_anim.isActiveAndEnabled) {
			return;
		}

		_isBattle = value;
		_anim.SetBool(name, value);
	}

	/**
	 * モデル見た目切り替え.
	 */
	private void updateModelAndIcon(bool enable) {
		if (_obj == null) {
			return;
		}

		_obj.SetActive(enable);
		updateIcon(enable);
	}

	/**
	 * エンカウント時ボイス取得.
	 */
	private SoundDef.SE_COMMON getEncountSound() {
		// Casting both sides to ulong lets one comparison cover every level outside the table;
		// level 3 gives LV2 and level 5 gives LV0.
		if ((ulong)_point.data.data.level >= (ulong)ENCOUNT_SOUNDS.Length) {
			return ENCOUNT_SOUNDS[0];
		} else {
			return ENCOUNT_SOUNDS[_point.data.data.level];
		}
	}


	private void updateIcon(bool isDisp) {
		// The point decides how to draw the icon and receives this unit as its info source.
		point.updateIcon(this, isDisp);
	}
}
