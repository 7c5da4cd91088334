/*
 * Turns dungeon event data into game-side event objects, and builds and switches the 3D model
 * shown at one dungeon point. The factory picks a game event class from the master event id and
 * passes the data, cast to the matching data subclass, to its constructor. DungeonPointModel first
 * loads two model prefabs and two effect prefabs through ResourceManager (load). It then clones
 * the opened and closed prefabs under a parent and scans the opened clone's named child transforms
 * to build unit positions, refuge positions, the objects hidden while limit-opened and a floor
 * object (instantiate), and emits the looping close effect. open, limitOpen and close then switch
 * which objects are active and record the state; destroy removes the instances, and unload
 * releases the handles still held.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityObject = UnityEngine.Object;

public static class GameMainDungeonEventFactory
{
    //ダンジョンイベントデータからゲームのイベント型を生成
    public static AbstractGameMainDungeonEvent create(AbstractDungeonEvent eveData)
    {
        // A null argument returns null before the master data `m` is read.
        if(eveData == null) return null;
    
        AbstractGameMainDungeonEvent eve = null;

        //各イベント型へインスタンス
        switch(eveData.m.eventId)
        {
            case AbstractMasterDungeonEvent.EVENT_ID.TREASURE_BOX:
                // `as` yields null when the data object is not of the expected subclass, so each
                // constructor can receive null for a mismatched record.
                eve = new GameMainDungeonEventTreasureBox(eveData as DungeonEventTreasureBox);
                break;
            case AbstractMasterDungeonEvent.EVENT_ID.HEAL_AREA:
                eve = new GameMainDungeonEventHealArea(eveData as DungeonEventHealArea);
                break;
            case AbstractMasterDungeonEvent.EVENT_ID.LUCK_UP:
                eve = new GameMainDungeonEventLuckUpArea(eveData as DungeonEventLuckUpArea);
                break;
            case AbstractMasterDungeonEvent.EVENT_ID.LUCK_DOWN:
                eve = new GameMainDungeonEventLuckDownArea(eveData as DungeonEventLuckDownArea);
                break;
            case AbstractMasterDungeonEvent.EVENT_ID.ENEMY:
                eve = new GameMainDungeonEventEnemy(eveData as DungeonEventEnemy);
                break;
            case AbstractMasterDungeonEvent.EVENT_ID.WEAK_TRAP:
            // Every trap and seal id in this group shares one debuff wrapper, so their data must
            // all be DungeonEventDebuff.
            case AbstractMasterDungeonEvent.EVENT_ID.FRACTURE_TRAP:
            case AbstractMasterDungeonEvent.EVENT_ID.POISON_TRAP:
            case AbstractMasterDungeonEvent.EVENT_ID.DISEASE_TRAP:
            case AbstractMasterDungeonEvent.EVENT_ID.JAM_TRAP:
            case AbstractMasterDungeonEvent.EVENT_ID.PARALYSIS_TRAP:
            case AbstractMasterDungeonEvent.EVENT_ID.FAINT_TRAP:
            case AbstractMasterDungeonEvent.EVENT_ID.DARKNESS_TRAP:
            case AbstractMasterDungeonEvent.EVENT_ID.CONFUSION_TRAP:
            case AbstractMasterDungeonEvent.EVENT_ID.CURSE_TRAP:
            case AbstractMasterDungeonEvent.EVENT_ID.CONSTRAINT_TRAP:
            case AbstractMasterDungeonEvent.EVENT_ID.LESSER_GOOD_LUCK_TRAP:
            case AbstractMasterDungeonEvent.EVENT_ID.BAD_LUCK_TRAP:
            case AbstractMasterDungeonEvent.EVENT_ID.CALAMITY_TRAP:
            case AbstractMasterDungeonEvent.EVENT_ID.AROUND_HEAVEN_TRAP:
            case AbstractMasterDungeonEvent.EVENT_ID.SEAL_ITEM:
            case AbstractMasterDungeonEvent.EVENT_ID.SEAL_ASSIST:
            case AbstractMasterDungeonEvent.EVENT_ID.SEAL_RELOAD:
            case AbstractMasterDungeonEvent.EVENT_ID.SEAL_EXIT:
            case AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_FIRE:
            case AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_ICE:
            case AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_THUNDER:
            case AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_EARTH:
            case AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_WIND:
                eve = new GameMainDungeonEventDebuff(eveData as DungeonEventDebuff);
                break;
            case AbstractMasterDungeonEvent.EVENT_ID.CURE:
                eve = new GameMainDungeonEventCure(eveData as DungeonEventCure);
                break;
            case AbstractMasterDungeonEvent.EVENT_ID.EXIT:
                eve = new GameMainDungeonEventExit(eveData as DungeonEventExit);
                break;
            case AbstractMasterDungeonEvent.EVENT_ID.RANDOM:
                eve = new GameMainDungeonEventRandom(eveData as DungeonEventRandom);
                break;
            case AbstractMasterDungeonEvent.EVENT_ID.SURVEY:
                eve = new GameMainDungeonEventSurvey(eveData as DungeonEventSurvey);
                break;
            case AbstractMasterDungeonEvent.EVENT_ID.MEETING_POINT:
                eve = new GameMainDungeonEventMeetingPoint(eveData as DungeonEventMeetingPoint);
                break;
            case AbstractMasterDungeonEvent.EVENT_ID.HEAL_HP_TURN:
            // These healing, bonus and resistance ids share the buff wrapper and expect
            // DungeonEventBuff data.
            case AbstractMasterDungeonEvent.EVENT_ID.HEAL_HP_MOVE:
            case AbstractMasterDungeonEvent.EVENT_ID.BONUS_LUCK:
            case AbstractMasterDungeonEvent.EVENT_ID.BONUS_ATTR:
            case AbstractMasterDungeonEvent.EVENT_ID.BONUS_BURST:
            case AbstractMasterDungeonEvent.EVENT_ID.UP_CRITICAL:
            case AbstractMasterDungeonEvent.EVENT_ID.UP_GRANT_DEBUFF:
            case AbstractMasterDungeonEvent.EVENT_ID.AVOIDANCE_RELOAD:
            case AbstractMasterDungeonEvent.EVENT_ID.AVOIDANCE_DEBUFF:
            case AbstractMasterDungeonEvent.EVENT_ID.ENEMY_BURST:
            case AbstractMasterDungeonEvent.EVENT_ID.DOWN_DAMAGE:
            case AbstractMasterDungeonEvent.EVENT_ID.BUFF_RANDOM:
                eve = new GameMainDungeonEventBuff(eveData as DungeonEventBuff);
                break;
            case AbstractMasterDungeonEvent.EVENT_ID.CANDLE_EVNENT:
                eve = new GameMainDungeonEventCandle(eveData as DungeonEventCandle);
                break;
            case AbstractMasterDungeonEvent.EVENT_ID.ESCAPE_MODE_ONLY_EXIT:
                eve = new GameMainDungeonEventEscapeModeOnlyExit(eveData as DungeonEventEscapeModeOnlyExit);
                break;
            case AbstractMasterDungeonEvent.EVENT_ID.SHORTEN_RELOAD:
                eve = new GameMainDungeonEventShortenReload(eveData as DungeonEventShortenReload);
                break;
            case AbstractMasterDungeonEvent.EVENT_ID.WEAK_ATTR_FIRE:
            case AbstractMasterDungeonEvent.EVENT_ID.WEAK_ATTR_ICE:
            case AbstractMasterDungeonEvent.EVENT_ID.WEAK_ATTR_THUNDER:
            case AbstractMasterDungeonEvent.EVENT_ID.WEAK_ATTR_EARTH:
            case AbstractMasterDungeonEvent.EVENT_ID.WEAK_ATTR_WIND:
                eve = new GameMainDungeonEventAttrWeak(eveData as DungeonEventAttrWeak);
                break;
            case AbstractMasterDungeonEvent.EVENT_ID.HP_DOWN:
                eve = new GameMainDungeonEventHpDownArea(eveData as DungeonEventHpDownArea);
                break;
            //対応すべきイベントがない
            default:
                // Ids with no case return null, so callers must handle a null event.
                return null;
        }

        return eve;
    }
}

/// <summary>
/// Opened and closed PointObjs are created by load, cloned by instantiate and switched by open,
/// limitOpen and close; the scanned position arrays exist only between instantiate and destroy.
/// </summary>
public class DungeonPointModel
{
	public GameObject openedObj {
		// Null before load or after destroy; even after load, obj stays null until instantiate has
		// cloned the prefab.
		get { return(_openedObj != null) ? _openedObj.obj : null; }
	}

	public GameObject closedObj {
		get { return(_closedObj != null) ? _closedObj.obj : null; }
	}

	public MeshRenderer[] openedRenderers {
		// Mesh renderers gathered from the opened clone at instantiate time, or null if it was
		// never cloned.
		get { return(_openedObj != null) ? _openedObj.renderers : null; }
	}

	public MeshRenderer[] closedRenderers {
		get { return(_closedObj != null) ? _closedObj.renderers : null; }
	}

	public PlayerUnitPos[] playerPoses {
		get { return _playerPoses; }
	}

    public PlayerUnitRefugePos[] playerRefugePoses
    {
        get { return _playerRefugePoses; }
    }

	public GameObject floorObj {
		get { return _floorObj; }
	}

	public bool isLimitOpened {
		// True only between a successful limitOpen and the next open or close.
		get { return state == STATE.LIMIT_OPEN; }
	}

    /// <summary>
    /// Returns slot 1, the first named position found under the opened clone; it is null if no
    /// transform matched for that slot.
    /// </summary>
    public PlayerUnitPos excInfoPos {
        get {
            Sys.assert(_playerPoses != null, "player poses is null.");
            Sys.assert(_playerPoses.Length >= INFO_EXCHANGE_POS_INDEX, "InfoExchange pos is invalid.");
			return _playerPoses[INFO_EXCHANGE_POS_INDEX];
        }
    }

	private STATE state {
		get { return _state; }
	}

	/// <summary>
	/// Slot 0 is the clone root itself, standing. Slots 1 to 9 look up "c_position_FF_NN" with NN =
	/// i-1, trying each FORM in enum order and keeping the first match. For example, i=3 tries
	/// "c_position_00_02" and then "c_position_01_02". A slot with no match stays null.
	/// </summary>
	public static PlayerUnitPos[] createUnitPoses(Transform root)
	{
		Sys.assert(root != null, "root transform is null.");

		var poses = new PlayerUnitPos[PLAYER_UNIT_POS_COUNT];

		// 0番目は常に立ち.
		poses[0] = new PlayerUnitPos(root, PlayerUnitPos.FORM.STANDING);

		// 2～9番目は形態に依って名前が異なる.
		for(var i=1; i<PLAYER_UNIT_POS_COUNT; ++i) {
			Transform findTrans = null;
			foreach(PlayerUnitPos.FORM frm in System.Enum.GetValues(typeof(PlayerUnitPos.FORM))) {
				var objName = PlayerUnitPos.getObjName(i-1, frm);
				findTrans = root.FindRecursively(objName);
				if(findTrans != null) {
					poses[i] = new PlayerUnitPos(findTrans, frm);
					break;
				}
			}
		}
		return poses;
    }

    /// <summary>
    /// Each of the 9 slots uses its own index directly and tries the forms FIRST, SECOND and THIRD
    /// in order. For example, i=0 tries "refuge_position_01_00", then "_02_00", then "_03_00". The
    /// first transform found fixes the slot's form, and unmatched slots stay null.
    /// </summary>
    public static PlayerUnitRefugePos[] createUnitRefugePoses(Transform root)
    {
        Sys.assert(root != null, "root transform is null.");

        var poses = new PlayerUnitRefugePos[PLAYER_UNIT_REFUGE_POS_COUNT];

        for (var i = 0; i < PLAYER_UNIT_REFUGE_POS_COUNT; ++i)
        {
            Transform findTrans = null;
            foreach (PlayerUnitRefugePos.FORM frm in System.Enum.GetValues(typeof(PlayerUnitRefugePos.FORM)))
            {
                var objName = PlayerUnitRefugePos.getObjName(i, frm);
                findTrans = root.FindRecursively(objName);
                if (findTrans != null)
                {
                    poses[i] = new PlayerUnitRefugePos(findTrans, frm);
                    break;
                }
            }
        }
        return poses;
    }

    public static GameObject[] createLimitOpenUndisps(Transform root)
    {
        Sys.assert(root != null, "root transform is null.");

        var objs = new List<GameObject>();
        
        // Enumerating a Transform visits only its direct children, so "h_" objects nested deeper
        // are not collected.
        foreach(Transform t in root)
        {
            if (t.name.StartsWith("h_")) objs.Add(t.gameObject);
        }

        return objs.ToArray();
    }

    public static GameObject findFloorObj(Transform root)
    {
        Sys.assert(root != null, "root transform is null.");

        // Depth-first search that also checks the root itself. It returns the first object whose
        // name starts with "floor_", or null when none exists.
        if (root.name.StartsWith("floor_")) return root.gameObject;
        foreach(Transform t in root)
        {
            var o = findFloorObj(t);
            if (o != null) return o;
        }
        return null;
    }

	public void load(DungeonPoint.ModelParam modelParam, System.Action<bool> onLoaded = null)
	{
		Sys.assert(modelParam != null, "model param is null.");

		// Releases any handles from an earlier load before new ones are requested.
		unload();

		ResourceManager resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();

		// 読み込みタスク列.
		var loadTasks = new List<System.Action<System.Action>>();
		// Every completion callback shares this flag; any failed load sets it false and nothing
		// sets it back, so onLoaded gets true only if all four loads report success.
		bool succeeded = true;

		// オープンモデル読み込み.
		loadTasks.Add((System.Action onLoadedOne) => {
			// The PointObj wraps the handle returned by loadAsync, and the callback later checks
			// that handle through _openedObj.
			_openedObj = new PointObj(resMgr.loadAsync<GameObject>(PathDef.TYPE.Objects, modelParam.openedResPath, (GameObject prefab) => {
				if(_openedObj == null || resMgr.isFailed(_openedObj.hdl)) {
					succeeded = false;
				}
				onLoadedOne();
			}));
		});

		// クローズモデル読み込み.
		loadTasks.Add((System.Action onLoadedOne) => {
			_closedObj = new PointObj(resMgr.loadAsync<GameObject>(PathDef.TYPE.Objects, modelParam.closedResPath, (GameObject prefab) => {
				if(_closedObj == null || resMgr.isFailed(_closedObj.hdl)) {
					succeeded = false;
				}
				onLoadedOne();
			}));
		});

		// クローズエフェクト(ループ)読み込み.
		loadTasks.Add((System.Action onLoadedOne) => {
			// Effect prefabs come from the Generated pack, while the two models come from Objects.
			_closeEffPrefHdl = resMgr.loadAsync<GameObject>(PathDef.PACK_TYPE.Generated, modelParam.closedEffLoopResPath, (GameObject prefab) => {
				if(resMgr.isFailed(_closeEffPrefHdl)) {
					succeeded = false;
				}
				onLoadedOne();
			});
		});
		
        //動きを封じる常時光エフェクト
        loadTasks.Add((System.Action onLoadedOne) =>
        {
            _limitOpenHdl = resMgr.loadAsync<GameObject>(PathDef.PACK_TYPE.Generated, modelParam.limitOpenedEffResPath, (GameObject prefab) =>
            {
                if (resMgr.isFailed(_limitOpenHdl))
                {
                    succeeded = false;
                }
                onLoadedOne();
            });
        });

        // 読み込み終了.
        System.Action onAllLoaded = () => {
			// onLoaded is optional; without it the result is discarded.
			if(onLoaded != null) onLoaded(succeeded);
		};
		MultipleAction loader = new MultipleAction();
		loader.execute(loadTasks, onAllLoaded, null);
	}

	/// <summary>
	/// Releases the two effect prefab handles and the two model handles. Nothing is released when
	/// no ResourceManager instance exists, and the fields then keep their values. Instantiated
	/// clones are not destroyed here; that is destroy's job.
	/// </summary>
	public void unload()
	{
		ResourceManager resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		if(resMgr != null) {
			// 動きを封じる常時光エフェクト リソース破棄.
			if(_limitOpenHdl != null) {
				resMgr.unload(_limitOpenHdl);
				_limitOpenHdl = null;
			}

			// クローズエフェクト(ループ) リソース破棄.
			if(_closeEffPrefHdl != null) {
				resMgr.unload(_closeEffPrefHdl);
				_closeEffPrefHdl = null;
			}

			// クローズド割れた卵.
			if (_closedObj != null) {
				var p = _closedObj.hdl;
				// The field is cleared before unload runs, so the PointObj is no longer reachable
				// when its handle is released.
				_closedObj = null;
				resMgr.unload(p);
			}

			// オープン状態丸ごとモデル.
			if (_openedObj != null) {
				var p = _openedObj.hdl;
				_openedObj = null;
				resMgr.unload(p);
			}
		}
	}

	public void instantiate(Transform parent, System.Action onEnd)
	{
		// Both model handles must exist; otherwise onEnd runs at once and no positions are built.
		if(_openedObj == null || _closedObj == null) {
			if(onEnd != null) onEnd();
			return;
		}

		// オープンとクローズの２オブジェクトを生成する.
		//デフォルトの開いた状態を生成
		_openedObj.instansiate(parent);
		var openedObjTrans = _openedObj.obj.transform;
		// 各オブジェクトをインスタンス化して位置情報を取得しておく.
		_playerPoses = DungeonPointModel.createUnitPoses(openedObjTrans);
        _playerRefugePoses = DungeonPointModel.createUnitRefugePoses(openedObjTrans);
        //動きを封じるときに非表示にするオブジェクト
        _limitOpenUndisps = DungeonPointModel.createLimitOpenUndisps(openedObjTrans);
		//床描画ON/OFF機能用の床オブジェクトも取得しておく.
		_floorObj = DungeonPointModel.findFloorObj(openedObjTrans);

        ResourceManager resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();

        if(_limitOpenHdl != null)
        {
            var o = resMgr.getResource<GameObject>(_limitOpenHdl);
            if(o != null)
            {
                var eve = UnityObject.Instantiate(o) as GameObject;
                Sys.assert(eve != null, "limit open effect instantiate failed.");
                // Passing false to SetParent keeps the prefab's local placement relative to the
                // opened model.
                eve.transform.SetParent(_openedObj.obj.transform, false);
                _limitOpenObj = eve;
            }
            else Sys.err("limit open effect load is failed yet.");
        }

        // ループ用クローズエフェクト生成.
        _closedObj.instansiate(parent);
        EffectManager effMgr = SingletonBaseWithGameObject<EffectManager>.getInstance();
		var initTasks = new List<System.Action<System.Action>>();
		// The close effect task is queued only when its prefab handle exists. With an empty task
		// list, _closeEff stays null and close() will refuse to run.
		if(_closeEffPrefHdl != null) {
			initTasks.Add((System.Action onEndOne) => {
				GameObject eveObj = resMgr.getResource<GameObject>(_closeEffPrefHdl);
				// The emit callback stores the effect component, then signals this task done so
				// the queue can call onEnd.
				_closeEffHdl = effMgr.emit(eveObj, _closedObj.obj.transform, (AbstractEffect go) => {
					_closeEff = go.GetComponent<AbstractEffect>();
					Sys.assert(_closeEff != null, "close wave effect is not implement AbstractEffect.");
					onEndOne();
				}, null);
			});
		}

		QueueAction initializer = new QueueAction();
		initializer.execute(initTasks, onEnd);
	}

	/// <summary>
	/// Stops the looping effect, destroys the clones and clears the scanned arrays. Each
	/// PointObj.destroy also unloads its model handle, while the two effect prefab handles stay
	/// held until unload.
	/// </summary>
	public void destroy()
	{
		if(_closeEffHdl != null) {
			_closeEff = null;
			EffectManager effMgr = SingletonBaseWithGameObject<EffectManager>.getInstance();
			if(effMgr != null) {
				effMgr.stop(_closeEffHdl);
			}
			_closeEffHdl = null;
		}

		// インスタンス済みオブジェクト2つを破棄.
		if (_closedObj != null) { _closedObj.destroy(); _closedObj = null; }
        if (_limitOpenObj != null)
        {
            UnityObject.Destroy(_limitOpenObj);
            _limitOpenObj = null;
        }
        _limitOpenUndisps = null;
		_playerPoses = null;
        _playerRefugePoses = null;
		if (_openedObj != null) { _openedObj.destroy(); _openedObj = null; }
	}

	// オープン状態にする.
	public void open()
	{
		if(_openedObj == null || _closedObj == null) return;

		// Returns early only when already OPEN, so switching from LIMIT_OPEN still runs.
		if(state == STATE.OPEN) return;
		
		// オープン状態丸ごとモデルを有効にして kurazu_open オブジェクトを無効にする.
		_openedObj.obj.SetActive(true);
		_closedObj.obj.SetActive(false);

        // 閉じる波エフェクトは非表示化.
        if(_closeEff != null) _closeEff.nodisp();
        if(_limitOpenObj != null) _limitOpenObj.SetActive(false);
        if(_limitOpenUndisps != null)
        {
            // Re-shows the "h_" children that limitOpen hid.
            foreach (var o in _limitOpenUndisps) o.SetActive(true);
        }

        _state = STATE.OPEN;
	}

    //動きを封じる状態にする
    public void limitOpen(float rate)
    {
        if (_openedObj == null || _closedObj == null) return;

        // Needs the cloned limit effect; without it the state never becomes LIMIT_OPEN.
        if (_limitOpenObj == null) return;
        
        _openedObj.obj.SetActive(true);
        _closedObj.obj.SetActive(false);
        
        if (_closeEff != null) _closeEff.nodisp();
        // A rate of 0 or below hides the glow effect, but the point is still marked LIMIT_OPEN and
        // the "h_" children are still hidden.
        _limitOpenObj.SetActive(rate > 0f);

        if(_limitOpenUndisps != null)
        {
            foreach (var o in _limitOpenUndisps) o.SetActive(false);
        }

        _state = STATE.LIMIT_OPEN;
    }

    // クローズ状態にする.
    public void close(Color waveColor)
	{
		if(_openedObj == null || _closedObj == null) return;

		// Needs the emitted close effect. Returning when already CLOSE means a second close with a
		// new color does not update the wave color.
		if(_closeEff == null || state == STATE.CLOSE) return;

		// クローズ状態丸ごとモデルを無効にして kurazu_open オブジェクトを有効にする.
		_openedObj.obj.SetActive(false);
		_closedObj.obj.SetActive(true);

		// 繰り返し波エフェクト表示開始.
        if(_limitOpenObj != null) _limitOpenObj.SetActive(false);
        _closeEff.disp();
		_closeEff.setColor(waveColor);

		_state = STATE.CLOSE;
	}

	//--------------------
	// work.
	private class PointObj
	{
		public PointObj(IHandle prefabHandle)
		{
			_hdl = prefabHandle;
		}

		public IHandle hdl {
			get { return _hdl; }
		}

		public GameObject obj {
			get { return _obj; }
		}
		
		public MeshRenderer[] renderers {
			get { return _renderers; }
		}

		/// <summary>
		/// Does nothing when the handle or its loaded resource is missing, so obj can stay null
		/// after this call.
		/// </summary>
		public void instansiate(Transform parent)
		{
            if (_hdl == null) return;

            ResourceManager resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();
            var originObj = resMgr.getResource<GameObject>(_hdl);
            if (originObj == null) return;

            var newObj = UnityObject.Instantiate(originObj) as GameObject;
            Sys.assert(newObj != null, "Object.Instantiate failed. name : " + originObj.name);
            newObj.transform.SetParent(parent, false);
            // The layer is applied to the whole clone hierarchy, not only to its root.
            newObj.SetLayerRecursively(GameDefine.LAYER_INGAME_FIELD);
            _obj = newObj;

            _renderers = newObj.GetComponentsInChildren<MeshRenderer>();
		}

		/// <summary>
		/// Destroys the clone and also unloads the handle. The handle field is not cleared, so the
		/// caller drops the PointObj afterwards.
		/// </summary>
		public void destroy()
		{
			_renderers = null;
			if (_obj != null) {
				UnityObject.Destroy(_obj);
				_obj = null;
			}
            ResourceManager resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();
            if (resMgr != null && _hdl != null)
            {
                resMgr.unload(_hdl);
            }
		}

		private IHandle _hdl;
		private GameObject _obj;
		private MeshRenderer[] _renderers;
	}

    public class PlayerUnitPos : IPlayerPos
    {
		public enum FORM
		{
			STANDING,
			SITTING,
		};

		/// <summary>
		/// Maps each form to an animation name; anim looks up the current form here.
		/// </summary>
		public Dictionary<FORM, string> FORM_ANIM = new Dictionary<FORM, string> {
		{ FORM.STANDING, "Act_idle" },
		{ FORM.SITTING, "Act_sit" },
	};

		public PlayerUnitPos(Transform t, FORM f)
		{
			_trans = t;
			_form = f;
		}

		public Transform trans {
			get { return _trans; }
		}

		public FORM form {
			get { return _form; }
		}

		public string anim {
			get { return FORM_ANIM[_form]; }
		}

		/// <summary>
		/// Two-digit, zero-padded form number, then position index. For example, SITTING at index 4
		/// gives "c_position_01_04".
		/// </summary>
		public static string getObjName(int posIndex, FORM form)
		{
			return "c_position_"
			+ string.Format("{0:D2}", (int)form)
			+ "_"
				+ string.Format("{0:D2}", posIndex);
		}

		private Transform _trans;
		private FORM _form;
	}

    public class PlayerUnitRefugePos : IPlayerPos
    {
        public enum FORM
        {
            FIRST,
            SECOND,
            THIRD,
        };

        /// <summary>
        /// One refuge animation per form; anim indexes this by _form.
        /// </summary>
        public Dictionary<FORM, string> FORM_ANIM = new Dictionary<FORM, string>
        {
            { FORM.FIRST, "Act_refuge01" },
            { FORM.SECOND, "Act_refuge02" },
            { FORM.THIRD, "Act_refuge03" },
        };

        public PlayerUnitRefugePos(Transform t, FORM f)
        {
            _trans = t;
            _form = f;
        }

        public Transform trans
        {
            get { return _trans; }
        }

        public FORM form
        {
            get { return _form; }
        }

        public string anim
        {
            get { return FORM_ANIM[_form]; }
        }

        /// <summary>
        /// Unlike getObjName for unit positions, the form number starts at 1. For example, THIRD at
        /// index 2 gives "refuge_position_03_02".
        /// </summary>
        public static string getObjName(int posIndex, FORM form)
        {
            return "refuge_position_"
            + string.Format("{0:D2}", (int)form + 1)
            + "_"
                + string.Format("{0:D2}", posIndex);
        }

        private Transform _trans;
        private FORM _form;
    }

    /// <summary>
    /// Shared view so both kinds of position expose a transform and an animation name.
    /// </summary>
    public interface IPlayerPos
    {
        Transform trans { get; }
        string anim { get; }
    }

    private enum STATE
	{
		/// <summary>
		/// Initial value; the guards in open and close do not treat it as either state, so the
		/// first call of each always runs.
		/// </summary>
		INIT,
		OPEN,
		LIMIT_OPEN,
        CLOSE,
    }

	private PointObj _openedObj = null;
	private PointObj _closedObj = null;
	private AbstractEffect _closeEff = null;
	private IHandle _closeEffHdl = null;
	private IHandle _closeEffPrefHdl = null;
    private IHandle _limitOpenHdl = null;
    private GameObject _limitOpenObj = null;
    private GameObject[] _limitOpenUndisps = null;
    private PlayerUnitPos[] _playerPoses = null;
    private PlayerUnitRefugePos[] _playerRefugePoses = null;
    private GameObject _floorObj = null;
	private STATE _state = STATE.INIT;

	/// <summary>
	/// The root plus 9 named positions, matching the loop bounds in createUnitPoses.
	/// </summary>
	private const int PLAYER_UNIT_POS_COUNT = 10;
    private const int PLAYER_UNIT_REFUGE_POS_COUNT = 9;
    /// <summary>
    /// Slot 1 of the unit positions, the one looked up with name index 00.
    /// </summary>
    private const int INFO_EXCHANGE_POS_INDEX = 1;
}
