/*
 * Builds and drives the scene side of one dungeon point: a root object, a DungeonPointModel, a box
 * collider, attribute effects, an event model, icons and goal visuals. The constructor starts an
 * asynchronous chain that sets _isLoaded once the event model is ready. The caller then calls
 * onLoaded, which sets _isEnabled; before that, update and updateModel do nothing. Later state
 * changes (real players, torches, darkness, enemies, eliminators, temporary opening) all end in
 * updateModel. updateModel decides whether the point is open and shows or hides everything
 * attached to it. Static helpers classify points and build a route between two connected points.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// メインシーンのダンジョンポイント.
/// </summary>
public class GameMainDungeonPoint
{
	/// <summary>
	/// Extra height that createPointModel adds above the closed model's renderer bounds.
	/// setColHeight instead sets an absolute height: 500 gives center.y 250 and size.y 500, so the
	/// box spans y 0 to 500 relative to the root.
	/// </summary>
	public const int COL_HEIGHT_DEFAULT = 250;
	public const int COL_HEIGHT_TARGETING = 500;
	/// <summary>
	/// Animator layer whose normalizedTime updateOpenEffect reads to decide whether the open effect
	/// is still playing.
	/// </summary>
	private const int BASE_ANIM_LAYER = 0;

	/// <summary>
	/// Magenta tint applied to both the looping seal effect and the seal-break effect on a goal
	/// point.
	/// </summary>
	private static readonly Color SEAL_EFFECT_COLOR = new Color(1f, 0f, 1f);


	/// <summary>
	/// Maps an attribute to a one-shot effect that addRemoveAttrEffectTasks queues when that
	/// attribute is removed.
	/// </summary>
	private static readonly Hashtable REMOVE_ATTR_EFFECTS = new Hashtable()
	{
		{ DungeonPointAttr.TYPE.LOCKED, "ef_f_pc_doordest_00" },
	};

	/// <summary>
	/// Attributes with a standing effect that emitAttrEffect falls back to. The bool marks effects
	/// whose active state follows isOpened, and setActiveAttrEffects toggles only those.
	/// </summary>
	private static readonly Hashtable ATTR_EFFECTS = new Hashtable()
	{
		{ DungeonPointAttr.TYPE.TRAIL, new AttrEffect("ef_f_lost_article/ef_f_lost_article", true) }
	};

	/// <summary>
	/// Tints per lock level. In addRemoveAttrEffectTasks an attribute not listed here uses white;
	/// in emitAttrEffect it is not recolored at all.
	/// </summary>
	private static readonly Hashtable ATTR_EFFECT_COLORS = new Hashtable()
	{
		{ DungeonPointAttr.TYPE.LOCK_LV_1, new Color(0f, 1f, 0f) },     // ロックレベル1（緑）
		{ DungeonPointAttr.TYPE.LOCK_LV_2, new Color(1f, 1f, 0f) },     // ロックレベル2（黄）
		{ DungeonPointAttr.TYPE.LOCK_LV_3, new Color(1f, 0f, 0f) },     // ロックレベル3（赤）
		{ DungeonPointAttr.TYPE.LOCK_LV_4, new Color(1f, 1f, 1f) },     // ロックレベル4（白）
		{ DungeonPointAttr.TYPE.LOCK_LV_5, new Color(1f, 1f, 1f) },     // ロックレベル5（白）
	};

	private GameMainScene _scene;
	private CharacterDungeonPoint _data;
	/// <summary>
	/// Set only in the completion callback of the load chain and read through isFinishedLoading.
	/// </summary>
	private bool _isLoaded;
	/// <summary>
	/// Set only by onLoaded. It gates update and updateModel, so no visibility change happens
	/// before loading is confirmed.
	/// </summary>
	private bool _isEnabled;

	/// <summary>
	/// Goal settings stored by initGoal; addIcon passes the required flags and the top-floor flag
	/// on to the goal link when the point icon is first built.
	/// </summary>
	private bool _isGoal;
	private bool _isRequired;
	private bool _isRequireReleased;
	private bool _isTopFloor;

	// オブジェクト.
	private GameObject _pointObj;
	/// <summary>
	/// Assigned only after the model has instantiated and a renderer was found.
	/// addRemoveAttrEffectTasks treats null here as a point that is not ready.
	/// </summary>
	private BoxCollider _pointCol;
	/// <summary>
	/// createPointModel assigns the same object to _root and _pointObj.
	/// </summary>
	private GameObject _root;
	private DungeonPointModel _model;

	// イベント.
	private AbstractGameMainDungeonEvent _eve;
	/// <summary>
	/// Non-null while a SELECT_POINT icon exists; it is assigned inside the icon creation callback.
	/// </summary>
	private CockpitIconSelectPoint _targetingIcon;

	// ポイント開放エフェクト.
	private GameObject _openEffObj;				// ポイント開放エフェクトオブジェクト.
	/// <summary>
	/// createOpenEffect captures both arrays, and updateOpenEffect polls them to decide when to
	/// destroy the effect.
	/// </summary>
	private ParticleSystem[] _openEffParticles;	// ポイント開放エフェクトパーティクル.
	private Animator[] _openEffAnims;			// ポイント開放エフェクトアニメーター.

	/// <summary>
	/// Single icon that collects every IDungeonPointIconInfo added through updateIcon; addIcon
	/// creates it lazily.
	/// </summary>
	private CockpitIconDungeonPoint _icon;						// ポイントアイコン.

	// ゴールポイントのオブジェクト.
	private GameObject _goalObj;
	private GameMainDungeonLink _goalLink;						// ゴールがつながっているリンク.
	/// <summary>
	/// Handle of the looping seal effect; initGoal sets it only for a required, unreleased goal.
	/// releaseRequiredGoal returns early while it is null and does not clear it.
	/// </summary>
	private IHandle _requiredGoalEffHdl;						// ゴールに行くのに必要な条件を達成してるか.

	/// <summary>
	/// Kept as a list, so a code added twice needs two delRealPlayer calls. Any entry makes the
	/// point limit-open.
	/// </summary>
	private List<string> _realPlayerCodes = new List<string>();	// 滞在中のプレーヤーのキャラのコード.

	private bool _isExistsPlayer;								// プレイヤーユニットがいるか.

	/// <summary>
	/// Darkness blocks every force-open reason and the data limit-open flag. It does not block
	/// torches, real players or an enemy floor skill.
	/// </summary>
	private bool _isDarknessByPlayer;							// プレイヤーのスキルで暗闇を発生しているか

	private bool _isTorchByPlayer;								// プレイヤーのスキルで灯り
	/// <summary>
	/// A set, so repeated setTorchByReal calls for one code count once. Any entry lights the point
	/// through isTorch.
	/// </summary>
	private HashSet<string> _torchByReal = new HashSet<string>();	// 本物プレイヤーのスキルで灯り
	/// <summary>
	/// Effect handle per attribute that is currently emitting. An existing entry prevents a second
	/// emit for that attribute.
	/// </summary>
	private Hashtable _attrHdls = new Hashtable();
	/// <summary>
	/// Filled in the constructor for lock attributes the point already holds. emitAttrEffect tries
	/// these before ATTR_EFFECTS.
	/// </summary>
	private Hashtable _specialAttrEff = new Hashtable();
	/// <summary>
	/// End-effect path per registered lock attribute. addRemoveAttrEffectTasks queues it right
	/// after stopping that attribute's loop.
	/// </summary>
	private Hashtable _specialAttrRemoveEff = new Hashtable();

	/// <summary>
	/// Opens the point unless it is dark. While set, setDarknessByPlayer is ignored; darkness set
	/// earlier still wins, because isForceOpenedByData checks darkness first.
	/// </summary>
	private bool _tmpForceOpen;

	/// <summary>
	/// Handle of the asynchronous goal flag load; destroy unloads it.
	/// </summary>
	private IHandle _lastGoalHdl;

	/// <summary>
	/// データを取得する.
	/// </summary>
	public CharacterDungeonPoint data { get { return _data; } }

	/// <summary>
	/// ポイントオブジェクトを取得する.
	/// </summary>
	public GameObject pointObj { get { return _pointObj; } }

	/// <summary>
	/// 開いた状態のモデルを取得する.
	/// </summary>
	public GameObject openedObj { get { return _model != null ? _model.openedObj : null; } }

	/// <summary>
	/// 閉じた状態のモデルを取得する.
	/// </summary>
	public GameObject closedObj { get { return _model != null ? _model.closedObj : null; } }

	/// <summary>
	/// 開いた状態のモデルの全てのレンダラを取得する.
	/// </summary>
	public MeshRenderer[] openedObjRenders { get { return _model != null ? _model.openedRenderers : null; } }

	/// <summary>
	/// 閉じた状態のモデルの全てのレンダラを取得する.
	/// </summary>
	public MeshRenderer[] closedObjRenders { get { return _model != null ? _model.closedRenderers : null; } }

	/// <summary>
	/// 床オブジェクトを取得する.
	/// </summary>
	public GameObject floorObj { get { return _model != null ? _model.floorObj : null; } }

	/// <summary>
	/// ポイントオブジェクトの当たり判定を取得する.
	/// </summary>
	public BoxCollider col { get { return _pointCol; } }

	public bool isGoal { get { return _isGoal; } }

	/// <summary>
	/// Counts list entries, duplicates included.
	/// </summary>
	public int realPlayerCount { get { return _realPlayerCodes.Count; } }

	public DungeonPointModel.PlayerUnitPos excInfoPos { get { return _model != null ? _model.excInfoPos : null; } }

	public AbstractGameMainDungeonEvent eve { get { return _eve; } }

	private bool isDarkness { get { return _isDarknessByPlayer; } }

	private bool isTorch
	{
		// Lit by the player's own skill or by any real player's torch.
		get { return _isTorchByPlayer || _torchByReal.Count > 0; }
	}

	/// <summary>
	/// Darkness is checked first, so a dark point is never force-opened, even when data, an opening
	/// eliminator or tmpForceOpen asks for it.
	/// </summary>
	private bool isForceOpenedByData
	{
		get
		{
			if (isDarkness)
			{
				return false;
			}
			if (_data.isForceOpen)
			{
				return true;
			}
			// An eliminator on this point opens it only when its data says so.
			GameMainEliminatorUnit eli = _scene.unitCtrl.eliCtrl.findEliminator(_data.data.pointId);
			if (eli != null && eli.data.isOpenPoint)
			{
				return true;
			}
			if (_tmpForceOpen)
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Torches, real players and enemies that used a floor skill are checked before darkness, so
	/// they open even a dark point. Only the data limit-open flag is blocked by darkness. Example:
	/// dark point with one real player gives true; dark point with only data limit-open gives
	/// false.
	/// </summary>
	private bool isLimitOpenedByData
	{
		get
		{
			if (isTorch)
			{
				return true;
			}
			if (realPlayerCount > 0)
			{
				return true;
			}
			List<GameMainEnemyUnit> enemys = _scene.unitCtrl.enemyCtrl.findEnemys(_data.data.pointId, true);
			foreach (var enemy in enemys)
			{
				if (enemy != null && enemy.enemy.usedFloorSkill)
				{
					return true;
				}
			}
			if (isDarkness)
			{
				return false;
			}
			if (_data.isLimitOpen)
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Resource name of a standing effect, plus whether its active state should follow isOpened.
	/// </summary>
	private class AttrEffect
	{
		private string _effName = string.Empty;
		private bool _isSyncActive;

		public AttrEffect( string effName, bool isSyncActive )
		{
			this._effName = effName;
			this._isSyncActive = isSyncActive;
		}

		public string effName { get { return _effName; } }

		public bool isSyncActive { get { return _isSyncActive; } }
	}

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public GameMainDungeonPoint( GameMainScene scene, CharacterDungeonPoint point )
	{
		Sys.assert( scene != null, "scene is null." );
		Sys.assert( point != null, "point is null." );

		_scene = scene;
		_data = point;

		// ロック状態の特殊エフェクトを登録.
		foreach( DungeonPointAttr.TYPE attr in DungeonPointAttr.LOCK_ATTR )
		{
			// Only lock attributes held when the point is built get these entries. Lock attributes
			// added later through addAttr are not registered here.
			if( !_data.isUpAttr( attr ) )
			{
				continue;
			}

			_specialAttrEff.Add( attr, new AttrEffect( _data.data.modelParam.requiredEffLoopResPath, false ) );
			_specialAttrRemoveEff.Add( attr, _data.data.modelParam.requiredEffEndResPath );
		}

		// Starts the asynchronous model load; the point is not usable until onLoaded.
		createPointModel();
	}

	/// <summary>
	/// 現在地から指定地点までのルートを作成する.
	/// </summary>
	public static List<GameMainEntityMoveTask.RoutePoint> createOnePointRoute( GameMainDungeonPoint from, GameMainDungeonPoint to,
		Action onMovePoint = null )
	{
		// Finds the connection of from whose linked point is to. It returns that link's crank
		// positions oriented toward to, then to's position carrying onMovePoint. If no connection
		// reaches to, the list is empty and onMovePoint is never attached.
		List<GameMainEntityMoveTask.RoutePoint> routePoints = new List<GameMainEntityMoveTask.RoutePoint>();

		// 経由するダンジョンリンクのデータ.
		DungeonLink link = null;
		CharacterDungeonPoint toPoint = to.data;
		uint toPointId = toPoint.data.pointId;

		// Connections without a linked point or leading elsewhere return false; a match stores its
		// link and returns true.
		from.data.data.forEachConnections( connection =>
			{
				// ダンジョンポイントがない場合はスルー.
				if( connection.linkedPoint == null )
				{
					return false;
				}

				// 経由するポイントのIDじゃない場合はスルー.
				if( connection.linkedPoint.pointId != toPointId )
				{
					return false;
				}

				// 経由するダンジョンリンクのデータを格納.
				link = connection.link;

				return true;
			});

		if( link == null )
		{
			return routePoints;
		}

		// 曲がり角取得.
		Vector3[] points = link.crankPosList;
		if( points != null )
		{
			// 配列を取る.
			Vector3[] temps = new Vector3[points.Length];
			// Copying first means the reversal below leaves the link's own array untouched.
			points.CopyTo( temps, 0 );
			// The code treats crank positions as ordered from the link's fromPointId end.
			// Travelling toward that end flips them, e.g. [A,B,C] becomes [C,B,A].
			if( link.fromPointId == toPointId )
			{
				// 逆から通る時は逆順にする.
				Array.Reverse( temps );
			}

			// リストに変換.
			foreach( var p in temps )
			{
				routePoints.Add( new GameMainEntityMoveTask.RoutePoint() { pos = p } );
			}
		}

		// 最後のポイント追加.
		routePoints.Add( new GameMainEntityMoveTask.RoutePoint()
			{
				pos = toPoint.data.pos,
				callback = onMovePoint
			} );

		return routePoints;
	}

	/// <summary>
	/// Null point or data counts as empty. Any event makes the point non-empty; otherwise it is
	/// empty unless it is the goal.
	/// </summary>
	public static bool isEmpty( GameMainDungeonPoint point )
	{
		if( point == null )
		{
			return true;
		}
		
		var charPoint = point.data;
		if( charPoint == null )
		{
			return true;
		}

		if( charPoint.isExistsEvent )
		{
			return false;
		}

		return !point.isGoal;
	}

	/// <summary>
	/// True only when the point has an event whose master id is in the buff bit set; every missing
	/// piece yields false.
	/// </summary>
	public static bool isBuff( GameMainDungeonPoint point )
	{
		if( point == null )
		{
			return false;
		}

		var charPoint = point.data;
		if( charPoint == null || !charPoint.isExistsEvent )
		{
			return false;
		}

		var eve = charPoint.eve;
		if( eve == null )
		{
			return false;
		}

		var mst = eve.m;
		if( mst == null )
		{
			return false;
		}

		return AbstractMasterDungeonEvent.BUFF_ID_BITS.isUp( mst.eventId );
	}

	/// <summary>
	/// Same chain as isBuff, but tested against the trap id bits.
	/// </summary>
	public static bool isDebuff( GameMainDungeonPoint point )
	{
		if( point == null )
		{
			return false;
		}

		var charPoint = point.data;
		if( charPoint == null || !charPoint.isExistsEvent )
		{
			return false;
		}

		var eve = charPoint.eve;
		if( eve == null )
		{
			return false;
		}

		var mst = eve.m;
		if( mst == null )
		{
			return false;
		}

		return AbstractMasterDungeonEvent.TRAP_ID_BITS.isUp( mst.eventId );
	}

	/// <summary>
	/// A point reporting a treasure is asserted to hold a DungeonEventTreasureBox event. The result
	/// is true only when that box and its master exist and the master is not locked.
	/// </summary>
	public static bool isUnlockedTreasure( GameMainDungeonPoint point )
	{
		if( point == null )
		{
			return false;
		}

		var charPoint = point.data;
		if( charPoint == null || !charPoint.isExistsTreasure )
		{
			return false;
		}

		var treasureEve = point.data.eve as DungeonEventTreasureBox;
		Sys.assert( treasureEve != null, "Treasure event cast failed in isUnlockedTreasure." );

		TreasureBox treasure = treasureEve.treasureBox;
		if( treasure == null )
		{
			return false;
		}

		MasterTreasureBox master = treasure.m;
		if( master == null )
		{
			return false;
		}

		return !master.isLocked;
	}

	/// <summary>
	/// 更新.
	/// </summary>
	public void update()
	{
		// Nothing runs before onLoaded; after it, update only polls the open effect.
		if( _isEnabled == false )
		{
			return;
		}

		updateOpenEffect();
	}

	/// <summary>
	/// 破棄.
	/// </summary>
	public void destroy()
	{
		// Teardown order: the event model without its end animation, then the point model
		// (destroy, then unload), then the goal flag load, then effect handles.
		destroyEventModel( false );

		if( _model != null )
		{
			_model.destroy();
			_model.unload();
			_model = null;
		}

		ResourceManager resMng = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		if( resMng != null && _lastGoalHdl != null )
		{
			resMng.unload( _lastGoalHdl );
			_lastGoalHdl = null;
		}

		EffectManager effectMng = SingletonBaseWithGameObject<EffectManager>.getInstance();
		if( effectMng == null )
		{
			// アプリケーション終了時はnullになりえます.
			return;
		}

		// Seal loop and attribute effects are stopped only when the effect manager still exists.
		if( _requiredGoalEffHdl != null )
		{
			effectMng.stop( _requiredGoalEffHdl );
			_requiredGoalEffHdl = null;
		}

		foreach( IHandle hdl in _attrHdls.Values )
		{
			effectMng.stop( hdl );
		}

		_attrHdls.Clear();
	}

	public bool isFinishedLoading()
	{
		return _isLoaded;
	}

	/// <summary>
	/// Enables the point, disables the event if its data is disabled, and runs the first
	/// updateModel that can take effect.
	/// </summary>
	public void onLoaded()
	{
		_isEnabled = true;

		// 無効状態ならイベントを無効にする.
		if( _eve != null && !_eve.data.isEnabled )
		{
			_eve.disable();
		}

		// 表示を更新する.
		updateModel();
	}

	/// <summary>
	/// Does nothing unless a connection of this point is a goal link. Otherwise it marks the point
	/// as the goal and uses the link's first object as the goal object. On the top floor it loads a
	/// flag under that object's "end" child.
	/// </summary>
	public void initGoal( bool isRequired, bool isRequireReleased, bool isTopFloor )
	{
		_goalLink = findGoalLink();
		if( _goalLink == null )
		{
			return;
		}

		ResourceManager resourceMng = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		EffectManager effectMng = SingletonBaseWithGameObject<EffectManager>.getInstance();

		_isGoal = true;
		_isRequired = isRequired;
		_isRequireReleased = isRequireReleased;
		_isTopFloor = isTopFloor;
		_goalObj = _goalLink.objs.First();

		// ゴールが最上階なら、旗を表示する
		if( isTopFloor )
		{
			Transform goalFlagParent = _goalObj.transform.FindChild( "end" );
			if( goalFlagParent != null )
			{
				_lastGoalHdl = resourceMng.loadAsync<GameObject>(
					PathDef.TYPE.EFFECT,
					"sto_000_05_00",
					( prefab ) =>
					{
						// Unity's null check is also true for a destroyed Transform, so a flag
						// that finishes loading after teardown is dropped.
						if( goalFlagParent == null )
						{
							// 破棄済み.
							return;
						}
						GameObject modelObj = GameObject.Instantiate( prefab ) as GameObject;
						modelObj.SetLayerRecursively( GameDefine.LAYER_DUNGEON_POINT );
						modelObj.transform.SetParent( goalFlagParent, false );
					} );
			}
		}

		// 要求達成がされてなければ、達成が必要になるエフェクトを表示.
		if( isRequired &&
			isRequireReleased == false )
		{
			// 旗にエフェクト.
			_requiredGoalEffHdl = EffectManagerExtension.emitByName(
				effectMng,
				PathDef.PACK_TYPE.EFFECT_DUNGEON,
				_data.data.modelParam.requiredEffLoopResPath,
				openedObj.transform,
				( eff ) =>
				{
					eff.setColor( SEAL_EFFECT_COLOR );
				} );

			// 鎖にエフェクト.
			_goalLink.createRequiredGoalEffect();
		}
	}

	/// <summary>
	/// Stops emitting the seal loop and, only if the point is open now, plays the break sound and
	/// end effect. The link's chain effect is told to stop, with the open state passed along.
	/// </summary>
	public void releaseRequiredGoal()
	{
		if( _isGoal == false
			|| _requiredGoalEffHdl == null )
		{
			return;
		}

		GameMainDungeonLink goalLink = findGoalLink();
		if( goalLink == null )
		{
			return;
		}

		EffectManager effectMng = SingletonBaseWithGameObject<EffectManager>.getInstance();
		SoundManager soundMng = SingletonBaseWithGameObject<SoundManager>.getInstance();

		// stopEmit leaves the handle set, so a second call passes the guard again.
		effectMng.stopEmit( _requiredGoalEffHdl );

		if( this.isOpened() )
		{
			// 必須条件解除音.
			soundMng.playSE( SoundDef.SE_DUNGEON.BREAK_SEAL );

			EffectManagerExtension.emitByName(
				effectMng,
				PathDef.PACK_TYPE.EFFECT_DUNGEON,
				_data.data.modelParam.requiredEffEndResPath,
				openedObj.transform,
				( eff ) =>
				{
					eff.setColor( SEAL_EFFECT_COLOR );
				} );
		}

		goalLink.stopRequiredGoalEffect( isOpened() );
	}


	/// <summary>
	/// Matches the event model to _data.eve. With no model yet it creates one; when the model's
	/// data differs from _data.eve it clears and recreates; when data has no event it destroys the
	/// model. onFinished runs after the model refresh, or at once when nothing changed.
	/// </summary>
	public void refreshEvent( bool playCreateAnim, bool playEndAnim, Action onFinished )
	{
		Action safeOnFinished = () =>
		{
			if( onFinished != null )
			{
				onFinished();
			}
		};

		Action refreshModelAndFinished = () =>
		{
			updateModel();
			safeOnFinished();
		};

		if( _data.isExistsEvent )
		{
			if( _eve == null )
			{
				// Here onFinished waits for the asynchronous event load to complete.
				createEventModel( playCreateAnim, refreshModelAndFinished );
				return;
			}
			else if( _eve.data != _data.eve )
			{
				// イベントが変わってる場合は、イベントのモデルを作り直す.
				clearEvent( playEndAnim, 0 );

				createEventModel( playCreateAnim, refreshModelAndFinished );
				return;
			}
		}
		else if( _eve != null )
		{
			// 居なくなっているので、破棄する.
			clearEvent( playEndAnim, 0 );

			refreshModelAndFinished();
			return;
		}

		// 何も変化ない場合は即終了.
		safeOnFinished();
	}

	/// <summary>
	/// イベント削除.
	/// playEndAnim : 終了演出を再生させるか.
	/// limitOpenTime : モデルを解放しておく時間
	/// </summary>
	public void clearEvent( bool playEndAnim = true, float limitOpenTime = 1f )
	{
		// The icon is removed while _eve still exists, because destroyEventModel nulls it. Then
		// the model is destroyed, data is cleared, and the point is limit-opened.
		if( _eve != null )
		{
			updateIcon( _eve.data, false );
		}

		destroyEventModel( playEndAnim );

		_data.clearEvent();

		// With limitOpenTime 0 the end time is now, so stored data changes only if its end time is
		// not later than now.
		limitOpen( limitOpenTime, false );
	}

	/// <summary>
	/// ゴールポイントに繋がってるリンクの、ゴールアイコンを消去
	/// </summary>
	public void removeLinkIcon()
	{
		updateIcon( _goalLink, false );
	}

	/// <summary>
	/// イベント停止.
	/// </summary>
	public void disableEvent()
	{
		if( _eve == null )
		{
			return;
		}

		_eve.disable();
	}

	/// <summary>
	/// ダンジョンイベントを上書きする.
	/// eventId : イベントID.
	/// time : 有効時間.
	/// eventValues : クライアント全対応できた仕様にしたかったので、指定の順番の値を割り当ててください.
	///  | イベントID | 引数 |
	///  | NORMAL           | 
	///  | TREASURE_BOX     | [宝箱ID] |
	///  | ADRUSH_GIFT      | [消化数][効果時間][宝箱ID] |
	///  | ADRUSH_GIFTBOX   | [効果量][効果時間][宝箱ID] |
	///  | ADRUSH_GIFTCODE  | [効果量][効果時間][宝箱ID] |
	///  | MERCENARY        | [効果量][効果時間] |
	///  | ENEMY_TRAFFIC    | |
	///  | ENEMY_STRONG     | [見つかる確率] |
	///  | ENEMY_SPAWN      | [出る数][和Exp][和JP] |
	///  | ENEMY_BOSS       | [和Exp][和JP] |
	///  | ENEMY_SP_BOSS    | [和Exp][和JP] |
	///  | ESCAPE_MODE      | [イベント発生率] [HP減少率] [集魔値減少率] [無くなる確率] |
	///  | ESCAPE_MODE_SELCT| [イベント発生率] [HP減少率] [集魔値減少率] [無くなる確率] |
	///  | ESCAPE_MODE_ONLY_EXIT | [イベント発生率] [HP減少率] [集魔値減少率] [無くなる確率] |
	///  | ENEMY_REDUCE     | [敵発生確率] |
	///  | CHRONO_SCAR      | [出現数] |
	/// </summary>
	public void setNewEvent( AbstractMasterDungeonEvent.EVENT_ID eventId, uint time, List<uint> eventValues )
	{
		// データ生成.
		var mstEvent = SingletonBase<DataManager>.getInstance().masterDungeonEvent.get( ( uint )eventId );
		// eventValues must follow the per-event order listed above; the factory receives them as
		// an array.
		AbstractDungeonEvent ev = DungeonEventFactory.create( mstEvent, eventValues.ToArray() );

		setNewEvent( ev, time );
	}

	/// <summary>
	/// A null event is ignored. Otherwise the time limit is set, the old icon and model are
	/// removed, the new model is created with its start effect, and a nonzero time opens the point
	/// for that many seconds.
	/// </summary>
	public void setNewEvent( AbstractDungeonEvent dungeonEvent, uint time )
	{
		if( dungeonEvent == null )
		{
			return;
		}

		dungeonEvent.setTimeLimit( time );

		// 既存のイベントモデルは破棄する.
		if( _eve != null )
		{
			updateIcon( _eve.data, false );
			destroyEventModel();
		}

		// データセット.
		_data.setEvent( dungeonEvent );

		// 生成.
		createEventModel( true , null);

		// time秒だけ開く
		if( time != 0 )
		{
			limitOpen( time );
		}
	}

	/// <summary>
	/// ポイントの当たり判定の高さを設定.
	/// </summary>
	public void setColHeight( int height )
	{
		// Only the y center and height change; x and z keep the values set when the collider was
		// built.
		Vector3 center = _pointCol.center;
		center.y = height * 0.5f;
		_pointCol.center = center;
		Vector3 size = _pointCol.size;
		size.y = height;
		_pointCol.size = size;
	}

	/// <summary>
	/// 強制的に開かせる.
	/// </summary>
	public void forceOpen()
	{
		// Returns early once data is force-open, so the open effect is not replayed.
		if( _data.isForceOpen )
		{
			return;
		}

		_data.isForceOpen = true;

		createOpenEffect();
		updateModel();
	}

	/// <summary>
	/// 限定的に開く.
	/// </summary>
	public void limitOpen( float openTime, bool emitEffect = false )
	{
		// openTime is cut to whole seconds (1.9 gives 1 s). The stored end time only moves later
		// or stays equal; an earlier end leaves data and model untouched.
		DateTime endTime = SingletonBaseWithGameObject<TimeManager>.getInstance().now() + new System.TimeSpan( 0, 0, ( int )openTime );
		if( _data.limitOpenEndTime <= endTime )
		{
			_data.setLimitTime( endTime );
			updateModel();
		}

		// The share effect is independent of whether the window was extended.
		if( emitEffect )
		{
			EffectManager effectMng = SingletonBaseWithGameObject<EffectManager>.getInstance();
			EffectManagerExtension.emitByName(
				effectMng,
				PathDef.PACK_TYPE.EFFECT_DUNGEON,
				"ef_f_Wotw/ef_f_searh_share",
				_pointObj.transform
			);
		}
	}

	/// <summary>
	/// ターゲッティングエフェクトの有効・無効を設定.
	/// </summary>
	public void setEnabledTargetingEffect( bool isEnabled, Action<uint> selectPoint = null )
	{
		// Enabling while an icon exists, or disabling while none exists, does nothing. Tapping the
		// icon reports this point's id to selectPoint when one was given.
		if( isEnabled )
		{
			if( _targetingIcon != null )
			{
				return;
			}

			_scene.cockpitCtrl.cockpitIconCreate( GameMainCockpit.ICON_TYPE.SELECT_POINT, ( icon ) =>
				{
					_targetingIcon = icon.GetComponent<CockpitIconSelectPoint>();
					_targetingIcon.init( _scene, _pointObj, () =>
						{
							if( selectPoint == null )
							{
								return;
							}
							selectPoint( _data.data.pointId );
						}, _data.data.tag );
				} );
		}
		else
		{
			if( _targetingIcon == null )
			{
				return;
			}
			_targetingIcon.end();
			_targetingIcon = null;
		}
	}

	/// <summary>
	/// 開いているか.
	/// </summary>
	public bool isOpened()
	{
		// The limit part reads the model's state, so it reflects the last state updateModel
		// applied rather than the raw data.
		return isForceOpenedByData || isLimitOpened();
	}

	public bool isForceOpened()
	{
		return isForceOpenedByData;
	}

	/// <summary>
	/// 限定的に開いているか.
	/// </summary>
	public bool isLimitOpened()
	{
		return _model != null && _model.isLimitOpened;
	}

	/// <summary>
	/// プロが必要か
	/// </summary>
	public bool isNeedFoundPro()
	{
		// True until data is force-open or doneFoundPro has marked the point found by a real PC.
		return !_data.isForceOpen && !_data.isFoundByRealPC;
	}

	public void doneFoundPro()
	{
		_data.isFoundByRealPC = true;
	}

	/// <summary>
	/// プレーヤーユニットが入ってきた時の処理.
	/// </summary>
	public void stepOnPlayerUnit()
	{
		// With an eliminator on the point the flag is still recorded, but the real-player
		// presentation is not refreshed.
		_isExistsPlayer = true;

		if( _scene.unitCtrl.eliCtrl.isExistEliminator( _data.data.pointId ) )
		{
			return;
		}

		updateRealPlayerProd();
	}

	public void stepOutPlayerUnit()
	{
		_isExistsPlayer = false;

		if( _scene.unitCtrl.eliCtrl.isExistEliminator( _data.data.pointId ) )
		{
			return;
		}

		updateRealPlayerProd();
	}

	/// <summary>
	/// このポイントに立っている本物プレイヤーの設定.
	/// </summary>
	public void addRealPlayer( string code )
	{
		// Each add or remove refreshes the model, since real players limit-open the point.
		_realPlayerCodes.Add( code );
		updateModel();
	}

	/// <summary>
	/// このポイントに立っている本物プレイヤーの設定.
	/// </summary>
	public void delRealPlayer( string code )
	{
		_realPlayerCodes.Remove( code );
		updateModel();
	}

	/// <summary>
	/// 本物プレイヤー演出の更新.
	/// </summary>
	public void updateRealPlayerProd()
	{
		// Does nothing until the model exists; otherwise it refreshes visibility before
		// positioning players.
		if( _model == null )
		{
			return;
		}

		updateModel();

		GameMainEnemyUnit enemy = _scene.unitCtrl.enemyCtrl.findEnemy( data.data.pointId, true );

		// 敵が生きていて、Pが立っていなければバトル演出.
		if( enemy != null
			&& enemy.enemy.isCondition( AbstractUnit.CONDITION.FAINT ) == false
			&& _isExistsPlayer == false
			&& _realPlayerCodes.Count > 0 )
		{
			enemy.startBattleEff();
			_scene.unitCtrl.realCtrl.startBattle( _realPlayerCodes );
		}
		else
		{
			if( enemy != null )
			{
				enemy.endBattleEff();
			}
			// プレイヤーの立ち位置を調整する.
			int playerPosIndex = _isExistsPlayer ? 1 : 0;
			_scene.unitCtrl.realCtrl.setPoses( _realPlayerCodes, _model.playerPoses, playerPosIndex );
		}

	}

	/// <summary>
	/// 敵から退避していくループに切り替える
	/// </summary>
	public void refugeRealPlayerProd()
	{
		if( _model == null )
		{
			return;
		}

		updateModel();

		GameMainEnemyUnit enemy = _scene.unitCtrl.enemyCtrl.findEnemy( data.data.pointId, true );

		// バトル演出を切る.
		if( enemy != null )
		{
			enemy.endBattleEff();
		}

		// Refuge poses always start at index 0, whether or not the player unit is present.
		_scene.unitCtrl.realCtrl.setPoses( _realPlayerCodes, _model.playerRefugePoses, 0 );
	}

	/// <summary>
	/// ポイントの状態に関わる定数再生用のタスクを追加.
	/// </summary>
	public bool addRemoveAttrEffectTasks( TaskSystem.Tasks tasks, params DungeonPointAttr.TYPE[] attrs )
	{
		// ロックポイントが生成できていない場合は、処理しない.
		if( _pointCol == null )
		{
			// The collider exists only after instantiation, so before that this queues nothing and
			// returns false.
			return false;
		}

		// For a registered lock attribute it queues a stop of the loop, then the end effect. For
		// attributes in REMOVE_ATTR_EFFECTS it also queues the removal effect. Each uses the
		// attribute's tint, or white.
		foreach( var attr in attrs )
		{
			// エフェクトの色がある場合は利用する.
			Color effColor = Color.white;
			if( ATTR_EFFECT_COLORS.ContainsKey( attr ) )
			{
				effColor = ( Color )ATTR_EFFECT_COLORS[attr];
			}

			if( _specialAttrRemoveEff.ContainsKey( attr ) == true )
			{
				//ひとまず特例の特定コードを用いる
				string removeEffResPath = _specialAttrRemoveEff[attr] as string;
				// The loop is stopped inside a task, so it ends when the task list reaches it,
				// just before the end effect, not immediately.
				tasks.Add( new Task(
					new Task.TaskInit( () => { stopAttrEffect( attr ); } )
				) );
				tasks.Add( new OneShotEffectTask(
					PathDef.PACK_TYPE.EFFECT_DUNGEON, 
					removeEffResPath,
					_pointObj.transform,
					null, 
					0f,
					effColor ) );
			}

			if( REMOVE_ATTR_EFFECTS.ContainsKey( attr ) )
			{
				// 消滅時の演出を追加.
				string removeEffName = ( string )REMOVE_ATTR_EFFECTS[attr];

				OneShotEffectTask task = new OneShotEffectTask(
					PathDef.PACK_TYPE.EFFECT_DUNGEON,
					removeEffName,
					_pointObj.transform,
					null, 
					0f,
					effColor );

				tasks.Add( task );
			}
		}

		return true;
	}

	/// <summary>
	/// ポイント状態を追加.
	/// </summary>
	public void addAttr( params DungeonPointAttr.TYPE[] attrs )
	{
		// ポイントの状態を追加.
		_data.addAttr( attrs );

		// エフェクト・アイコンも追加したら.
		foreach( var attr in attrs )
		{
			// Data is updated first. Each attribute then gets an effect if none is emitting, and
			// an icon if it needs one, whether or not the point is open.
			emitAttrEffect( attr );
			addAttrIcon( attr );
		}
	}

	/// <summary>
	/// ポイント状態を除去.
	/// </summary>
	public void removeAttr( params DungeonPointAttr.TYPE[] attrs )
	{
		// ポイントの状態を除去.
		_data.removeAttr( attrs );

		// エフェクト・アイコンも除去したら.
		foreach( var attr in attrs )
		{
			// Stopping removes the handle entry, so a later addAttr can emit the effect again.
			stopAttrEffect( attr );
			removeAttrIcon( attr );
		}
	}

	/// <summary>
	/// 絵画のイベント値の入れ替え.
	/// </summary>
	public void reduceEvent( uint incidence, uint effectTime )
	{
		if( !_data.isExistsEvent )
		{
			return;
		}

		// Only an incidence at least equal to the current one replaces it, together with
		// effectTime. With a current value of 30, 20 is ignored, while 30 or 50 replace it.
		if( _data.eve.extParam.incidence > incidence )
		{
			return;
		}
		_data.eve.setExtParam( incidence, effectTime );
	}

	public GameMainDungeonLink findGoalLink()
	{
		GameMainDungeonLink link = null;
		// Maps the goal connection's link id to the scene link; null when no connection is a goal
		// link.
		_data.data.forEachConnections( ( connection ) =>
			{
				if( connection.link.isGoal == false )
				{
					return false;
				}

				link = _scene.dungeonCtrl.getLink( connection.link.linkId );
				return true;
			} );

		return link;
	}

	public GameMainDungeonPoint findGoalPoint()
	{
		GameMainDungeonLink link = findGoalLink();
		// Resolves the scene point registered at the goal link's fromPointId.
		return link == null ? null : _scene.dungeonCtrl.getPoint( link.data.fromPointId );
	}

	/// <summary>
	/// アイコン管理.
	/// </summary>
	public void updateIcon( IDungeonPointIconInfo dungeonIconInfo, bool enable )
	{
		if( enable )
		{
			addIcon( dungeonIconInfo );
		}
		else
		{
			removeIcon( dungeonIconInfo );
		}
	}

	/// <summary>
	/// プレイヤーが生み出した真っ暗状態を消す
	/// </summary>
	public void clearDarknessByPlayer()
	{
		if( _isDarknessByPlayer )
		{
			_isDarknessByPlayer = false;
			updateModel();
		}
	}

	public void clearTorchByPlayer()
	{
		if( _isTorchByPlayer )
		{
			_isTorchByPlayer = false;
			updateModel();
		}
	}

	/// <summary>
	/// プレイヤー、またはプレイヤーの能力でダンジョンポイントを真っ暗にする
	/// </summary>
	public void setDarknessByPlayer()
	{
		// Ignored while tmpForceOpen is set; a point that is already dark skips the redundant
		// refresh.
		if( _tmpForceOpen )
		{
			return;
		}

		if( !_isDarknessByPlayer )
		{
			_isDarknessByPlayer = true;
			updateModel();
		}
	}

	public void setTorchByPlayer()
	{
		if( !_isTorchByPlayer )
		{
			_isTorchByPlayer = true;
			updateModel();
		}
	}

	public void updateModelByEliminator()
	{
		updateModel();
	}

	public void setTorchByReal(string characterCode)
	{
		// Duplicate codes return without refreshing the model.
		if( _torchByReal.Contains( characterCode ) )
		{
			return;
		}

		_torchByReal.Add( characterCode );
		updateModel();
	}

	public void removeTorchByReal(string characterCode)
	{
		if( !_torchByReal.Contains( characterCode ) )
		{
			return;
		}

		_torchByReal.Remove( characterCode );
		updateModel();
	}

	public void onUseEnemyFloorSkill()
	{
		updateModel();
	}

	public void setActiveAttrEffects( bool active )
	{
		EffectManager effMng = SingletonBaseWithGameObject<EffectManager>.getInstance();


		// Copies the handle table into a typed dictionary before iterating. Only attributes whose
		// ATTR_EFFECTS entry is marked isSyncActive are toggled; special lock effects are left
		// alone.
		Dictionary<DungeonPointAttr.TYPE, IHandle> dic = _attrHdls.ToDictionary<DungeonPointAttr.TYPE, IHandle>();

		foreach( KeyValuePair<DungeonPointAttr.TYPE,IHandle> pair in dic )
		{
			DungeonPointAttr.TYPE attr = pair.Key;

			if( !ATTR_EFFECTS.ContainsKey( attr ) )
			{
				continue;
			}

			var eff = ATTR_EFFECTS[attr] as AttrEffect;

			if( !eff.isSyncActive )
			{
				continue;
			}

			IHandle hdl = pair.Value;
			if( hdl == null )
			{
				continue;
			}

			AbstractEffect effect = effMng.getEffect( hdl );
			if( effect == null )
			{
				return;
			}

			effect.gameObject.SetActive( active );
		}
	}

	public void setActiveRequiredGoalEff( bool active )
	{
		if( _requiredGoalEffHdl == null )
		{
			return;
		}

		// Does nothing if the effect manager no longer knows the handle.
		AbstractEffect eff = SingletonBaseWithGameObject<EffectManager>.getInstance().getEffect( _requiredGoalEffHdl );
		if( eff == null )
		{
			return;
		}

		eff.gameObject.SetActive( active );
	}

	/// <summary>
	/// ダンジョンポイントアイコンのボタン有効フラグを設定.
	/// </summary>
	public void setDungeonPointIconButtonEnabled( bool isEnabled )
	{
		// Before addIcon has created the icon, this setting is ignored.
		if( _icon != null )
		{
			_icon.setButtonEnable( isEnabled );
		}
	}

	public void dispIcon()
	{
		if( _icon == null )
		{
			return;
		}

		_icon.disp();
	}

	public void undispIcon()
	{
		if( _icon == null )
		{
			return;
		}

		_icon.undisp();
	}

	public void tmpForceOpen( bool forceOpen )
	{
		_tmpForceOpen = forceOpen;
		updateModel();
	}

	public void onEnemyAppeard()
	{
		updateModel();
	}

	/// <summary>
	/// ダンジョンポイントモデルの作成.
	/// </summary>
	private void createPointModel()
	{
		// Clears _isLoaded, places a root under the dungeon root at the point's position, then
		// loads the model asynchronously. On load failure it reports DUNGEON_DATA_INVALID and
		// _isLoaded stays false.
		_isLoaded = false;

		_root = new GameObject( "Point_" + _data.data.pointId );
		_root.transform.SetParent( _scene.dungeonObjRoot.transform, false );
		_root.transform.localPosition = _data.data.pos;
		_root.SetLayerRecursively( GameDefine.LAYER_DUNGEON_POINT );
		_pointObj = _root;
		_model = new DungeonPointModel();
		_model.load( _data.data.modelParam, ( isSuccessed ) =>
			{
				if( isSuccessed == false )
				{
					SingletonBase<ErrorManager>.getInstance().error( ErrorManager.ERROR.DUNGEON_DATA_INVALID, null );
					return;
				}
				// A point torn down before the load returns skips instantiation.
				if( _scene == null )
				{
					return;
				}

				_model.instantiate( _root.transform, () =>
					{
						// 当たり判定生成.
						var col = _root.AddComponent<BoxCollider>();
						// The collider is sized from the closed model's first child renderer.
						// Returning here leaves _pointCol null, and effects, the event, icons and
						// _isLoaded are never set up.
						var baseRenderer = _model.closedObj.GetComponentInChildren<Renderer>();
						if( baseRenderer == null )
						{
							// 不具合発生中.
							return;
						}
						// Example: bounds center y 5 with size y 40 spans -15 to 25. Adding 125 to
						// the center and 250 to the size gives center 130, size 290, spanning -15
						// to 275, so the bottom stays and the top rises by 250.
						Vector3 pos = baseRenderer.bounds.center - _root.transform.localPosition;
						Vector3 size = baseRenderer.bounds.size;
						pos.y += COL_HEIGHT_DEFAULT * 0.5f;
						size.y += COL_HEIGHT_DEFAULT;
						col.center = pos;
						col.size = size;
						_pointCol = col;

						// Every attribute the point already holds gets its effect here.
						foreach( DungeonPointAttr.TYPE attr in EnumExtension.Values<DungeonPointAttr.TYPE>() )
						{
							if( !_data.isUpAttr( attr ) )
							{
								continue;
							}
							emitAttrEffect( attr );
						}

						// The point counts as loaded only when the event model finishes, or at
						// once if there is no event.
						createEventModel( false, () =>
						{
							// ロード完了.
							_isLoaded = true;
						});

						// 必要ならアイコンを生成する.
						initAttrIcon();
					} );
			} );
	}

	/// <summary>
	/// ダンジョンイベントのモデルを生成.
	/// </summary>
	private void createEventModel( bool playStartEffect, Action onFinished = null )
	{
		Action safeOnFinished = () =>
		{
			if( onFinished != null )
			{
				onFinished();
			}
		};

		// With no data event, or no model from the factory, onFinished runs at once.
		AbstractDungeonEvent dungeonEvent = _data.eve;
		if( dungeonEvent == null )
		{
			safeOnFinished();
			return;
		}

		// Callers must destroy any existing event model first.
		Sys.assert( _eve == null, "event instance is already exists. point id : " + _data.data.pointId );

		_eve = GameMainDungeonEventFactory.create( dungeonEvent );
		if( _eve == null )
		{
			safeOnFinished();
			return;
		}

		_eve.load( () =>
			{
				// ロード後.
				if( _data == null || _root == null )
				{
					// 作成前に破棄されてたら処理しない.
					safeOnFinished();
					return;
				}

				// 生成.
				_eve.create( _data.data, playStartEffect, _root.transform );

				// アイコンをExistの段階で表示しないやつがあったので、ここでdispする.
				updateIcon( _eve.data, isOpened() );

				safeOnFinished();
			} );
	}

	private void destroyEventModel( bool playEndAnim = true )
	{
		if( _eve == null )
		{
			return;
		}

		// _eve is nulled after delete, so createEventModel's assertion passes on the next
		// creation.
		_eve.delete( playEndAnim );

		_eve = null;
	}

	private void createOpenEffect()
	{
		// 生成.
		destroyOpenEffect();

		// Any previous open effect is destroyed first. The resource must already be loaded, since
		// tryGetResource is used; if it is absent, no effect is shown.
		ResourceManager resMng = SingletonBaseWithGameObject<ResourceManager>.getInstance();

		// リソース取得.
		GameObject resObj;
		if( resMng.tryGetResource( PathDef.PACK_TYPE.EFFECT_DUNGEON, _data.data.modelParam.closedEffEndResPath, out resObj ) == false )
		{
			return;
		}

		// 生成.
		_openEffObj = GameObject.Instantiate( resObj ) as GameObject;
		// Setting transform.parent keeps world placement, so the local position is reset to sit on
		// the point.
		_openEffObj.transform.parent = _pointObj.transform;
		_openEffObj.transform.localPosition = Vector3.zero;
		_openEffObj.SetLayerRecursively( GameDefine.LAYER_DUNGEON_POINT );

		// コンポーネント.
		_openEffParticles = _openEffObj.GetComponentsInChildren<ParticleSystem>();
		_openEffAnims = _openEffObj.GetComponentsInChildren<Animator>();
	}

	private void destroyOpenEffect()
	{
		if( _openEffObj == null )
		{
			return;
		}

		UnityEngine.Object.Destroy( _openEffObj );

		_openEffObj = null;
		_openEffParticles = null;
		_openEffAnims = null;
	}

	/// <summary>
	/// Polled each frame from update. The effect is destroyed once no particle system is alive and
	/// every animator's base layer has reached normalizedTime 1. Destroyed (null) entries are
	/// skipped; a value of 0.6 keeps it alive.
	/// </summary>
	private void updateOpenEffect()
	{
		if( _openEffObj == null )
		{
			return;
		}

		// パーティクルが1つでもエミット中なら再生を続ける.
		foreach( var particle in _openEffParticles )
		{
			if( particle == null )
			{
				continue;
			}

			if( particle.IsAlive() )
			{
				return;
			}
		}

		// アニメーションが1つでも再生中なら再生を続ける.
		foreach( var anim in _openEffAnims )
		{
			if( anim == null )
			{
				continue;
			}

			AnimatorStateInfo animState = anim.GetCurrentAnimatorStateInfo( BASE_ANIM_LAYER );

			if( animState.normalizedTime < 1.0f )
			{
				return;
			}
		}

		// パーティクル・アニメーションが再生されなくなったので、エフェクト削除.
		destroyOpenEffect();
	}

	/// <summary>
	/// モデルの状態を構造に合わせて更新.
	/// </summary>
	private void updateModel()
	{
		// Central refresh. When neither opening source applies, it hides the event, its icon, one
		// enemy, the eliminator, synced attribute effects and goal visuals, and closes the model
		// with the wave color. Otherwise it shows them all and then picks how to open.
		bool hasAlivedEnemy = false;

		if( _isEnabled == false )
		{
			return;
		}

		// This runs before the model check and on closed points too: a gjReceiver on this point is
		// hidden while the point is dark.
		if( _scene.gjReceiver != null && _scene.gjReceiver.point.data.data.pointId == _data.data.pointId )
		{
			_scene.gjReceiver.setDisp( !isDarkness );
		}

		if( _model == null )
		{
			return;
		}

		// Both properties are read once, so enemy and eliminator lookups below see a consistent
		// decision.
		bool isForceOpen = isForceOpenedByData;
		bool isLimitOpen = isLimitOpenedByData;
		List<GameMainEnemyUnit> enemys = _scene.unitCtrl.enemyCtrl.findEnemys( _data.data.pointId, true );
		GameMainEliminatorUnit eliminator = _scene.unitCtrl.eliCtrl.findEliminator( _data.data.pointId );

		if( isForceOpen == false && isLimitOpen == false )
		{
			if( _eve != null )
			{
				_eve.setDisp( false );
				updateIcon( _data.eve, false );
			}

			_model.close( _data.data.waveColor );
			// The break means only the first non-null enemy in the list is toggled.
			foreach( var enemy in enemys )
			{
				if( enemy != null )
				{
					enemy.setActive( false );
					break;
				}
			}
			if( eliminator != null )
			{
				eliminator.setDispModel( false );
			}

			setActiveAttrEffects( false );

			if( _isGoal )
			{
				if( _goalObj != null )
				{
					_goalObj.SetActive( false );
				}
				if( _goalLink != null )
				{
					_goalLink.setActiveRequiredGoalEff( false );
					updateIcon( _goalLink, false );
				}
				setActiveRequiredGoalEff( false );
			}

			return;
		}

		if( _isGoal )
		{
			if( _goalObj != null )
			{
				_goalObj.SetActive( true );
			}
			if( _goalLink != null )
			{
				_goalLink.setActiveRequiredGoalEff( true );

				// デスマのエスケープ発生になっていた時に特殊表示が欲しいのでここにコードを書く.
				if( _data.isExistsEvent && _data.eve.m.eventId == AbstractMasterDungeonEvent.EVENT_ID.ESCAPE_MODE_ONLY_EXIT )
				{
					updateIcon( _goalLink, false );
				}
				else
				{
					updateIcon( _goalLink, true );
				}
			}
			setActiveRequiredGoalEff( true );
		}
		if( _eve != null )
		{
			_eve.setDisp( true );
			updateIcon( _data.eve, true );
		}
		foreach( var enemy in enemys )
		{
			if( enemy != null )
			{
				enemy.setActive( true );
				break;
			}
		}
		if( eliminator != null )
		{
			eliminator.setDispModel( true );
		}

		setActiveAttrEffects( true );

		// 強制的に開く.
		if( isForceOpen )
		{
			_model.open();
			return;
		}

		// 敵が床スキルを使ってたら開ける.
		hasAlivedEnemy = false;
		foreach( var enemy in enemys )
		{
			if( enemy != null )
			{
				if( enemy.enemy.usedFloorSkill == true )
				{
					hasAlivedEnemy = true;
					break;
				}
			}
		}
		if( hasAlivedEnemy )
		{
			// Floor skill, torch and real players all limit-open at rate 1; data limit-open uses
			// the rate taken from data.
			_model.limitOpen( 1f );
			return;
		}

		//　限定的に開く.
		if( isTorch )
		{
			_model.limitOpen( 1f );
			return;
		}

		// プレイヤーが滞在しているなら開ける.
		if( realPlayerCount > 0 )
		{
			_model.limitOpen( 1f );
			return;
		}

		// 限定的に開いているか.
		if( _data.isLimitOpen )
		{
			_model.limitOpen( _data.getLimitOpenRate() );
			return;
		}
	}

	/// <summary>
	/// ポイントにアイコンを追加.
	/// </summary>
	private void addIcon( IDungeonPointIconInfo dungeonIconInfo )
	{
		if( dungeonIconInfo == null )
		{
			return;
		}

		// The first info whose type is not NONE creates the shared icon; a NONE info arriving
		// while no icon exists is dropped. In the creation callback, goal coloring is applied
		// through the goal link before init and the first add.
		if( _icon == null && _pointObj != null )
		{
			// 生成してないのでOKなら生成.
			if( dungeonIconInfo.iconType == CockpitIconDungeonPoint.ICON_TYPE.NONE )
			{
				return;
			}

			_scene.cockpitCtrl.cockpitIconCreate( GameMainCockpit.ICON_TYPE.DUNGEON_POINT, ( icon ) =>
				{
					_icon = icon.GetComponent<CockpitIconDungeonPoint>();
					Sys.assert( _icon != null, "Please add CockpitIconDungeonPoint component." );

					// ゴールポイントの場合は初期化時に色指定して差し上げる
					GameMainDungeonLink goalLink = findGoalLink();

					if( goalLink != null )
					{
						goalLink.initGoalIcon( _icon, _isRequired, _isRequireReleased, _isTopFloor );
					}

					_icon.init( _pointObj, _data, _scene, _data.data.modelParam.type );
					_icon.add( dungeonIconInfo );
				} );
		}
		else
		{
			// 生成中なので、追加.
			_icon.add( dungeonIconInfo );
		}
	}

	/// <summary>
	/// ポイントからアイコンを除去.
	/// </summary>
	private void removeIcon( IDungeonPointIconInfo dungeonIconInfo )
	{
		// dungeonIconInfoがnullは処理しない.
		if( dungeonIconInfo == null )
		{
			return;
		}

		// Before the icon exists there is nothing to remove, so the call is ignored.
		if( _icon == null )
		{
			return;
		}

		_icon.remove( dungeonIconInfo );
	}

	/// <summary>
	/// エフェクトを出してみる.
	/// </summary>
	private void emitAttrEffect( DungeonPointAttr.TYPE attr )
	{
		// The special lock effect is tried first. A static standing effect is emitted only if
		// nothing is emitting for that attribute yet, so each attribute has at most one handle.
		if( _attrHdls.ContainsKey( attr ) == false )
		{
			if( this._specialAttrEff.ContainsKey( attr ) == true )
			{
				AttrEffect attrEff = _specialAttrEff[attr] as AttrEffect;
				emitAttrEffect( attr, attrEff );
			}
		}

		// エフェクトを出してなければ、処理を行う.
		if( _attrHdls.ContainsKey( attr ) == false )
		{

			// 常時エフェクトが定義されてたら.
			if( ATTR_EFFECTS.ContainsKey( attr ) )
			{
				AttrEffect attrEffect = ATTR_EFFECTS[attr] as AttrEffect;
				emitAttrEffect( attr, attrEffect );
			}
		}
	}

	private void emitAttrEffect( DungeonPointAttr.TYPE attr, AttrEffect attrEffect )
	{
		// 常時エフェクトが定義されてたら.
		IHandle eff = EffectManagerExtension .emitByName( SingletonBaseWithGameObject<EffectManager>.getInstance(),
			PathDef.PACK_TYPE.EFFECT_DUNGEON,
			attrEffect.effName,
			pointObj.transform,	
			( AbstractEffect flawEff ) =>
			{
				// エフェクトの色がある場合は利用する.
				if( ATTR_EFFECT_COLORS.ContainsKey( attr ) )
				{
					var effectColor = ( Color )ATTR_EFFECT_COLORS[attr];
					flawEff.setColor( effectColor );
				}

				// ポイントの状態に合わせて表示状態を変更するか？
				if( attrEffect.isSyncActive == true )
				{
					// A synced effect starts active only if the point is open when the effect is
					// created.
					flawEff.gameObject.SetActive( isOpened() );
				}
			} );

		// Hashtable.Add throws on an existing key, which is why callers check _attrHdls before
		// emitting.
		_attrHdls.Add( attr, eff );
	}

	/// <summary>
	/// ロック演出を止める.
	/// </summary>
	private void stopAttrEffect( DungeonPointAttr.TYPE attr )
	{
		// A null handle is still removed from the table.
		if( _attrHdls.ContainsKey( attr ) )
		{
			IHandle hdl = _attrHdls[attr] as IHandle;
			if( hdl != null )
			{
				SingletonBaseWithGameObject<EffectManager>.getInstance().stop( hdl );
			}
			_attrHdls.Remove( attr );
		}
	}

	private void initAttrIcon()
	{
		foreach( DungeonPointAttr.TYPE attr in EnumExtension.Values<DungeonPointAttr.TYPE>() )
		{
			// ポイントが保持してない.
			if( !_data.attrBits.isUp( attr ) )
			{
				continue;
			}

			// 開いてない時にアイコン表示しようとしてたら処理しない.
			if( !_data.isForceOpen && !_data.isLimitOpen && !DungeonPointAttr.isForceDispIcon( attr ) )
			{
				continue;
			}

			// アイコン生成.
			addAttrIcon( attr );
		}
	}

	private void addAttrIcon( DungeonPointAttr.TYPE attr )
	{
		// Attributes without an icon are skipped, so add and remove stay symmetric.
		if( DungeonPointAttr.isNeedIcon( attr ) == false )
		{
			return;
		}

		addIcon( new DungeonPointAttr( attr ) );
	}

	private void removeAttrIcon( DungeonPointAttr.TYPE attr )
	{
		if( DungeonPointAttr.isNeedIcon( attr ) == false )
		{
			return;
		}

		removeIcon( new DungeonPointAttr( attr ) );
	}
}
