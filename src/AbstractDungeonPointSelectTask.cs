/*
 * Runs one dungeon point-selection step as a task that a subclass completes by naming the
 * selectable points, the targets and what happens on selection. init styles the floor: enabled
 * points glow, every other point and its links go dark, and tap targeting is set up either on the
 * target points or, for target links, through cockpit icons. update first runs the queued camera
 * tasks and then the state machine, and it finishes once the machine reaches END. A screen tap or
 * an icon tap leads to selectPoint, which stores the id and moves to CONFIRM; that state hands the
 * id to onSelected and moves to END. end removes the tap callback and the targeting effects, then
 * returns every point and link to the default style and collision height.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractDungeonPointSelectTask : ITask {
	protected FSMSystem _fsm = new FSMSystem(); // ステートマシン
	protected TaskQueue _taskQ = new TaskQueue(); // タスクキュー
	protected GameMainScene _scene = null; // シーン
	protected List<uint> _enablePointIds = null; // 選択可能なポイントID
	protected List<uint> _targetPointIds = null; // ポイント選択でターゲティングするポイントID
	protected List<uint> _targetLinkIds = null; // ポイント選択でALTERNATIVEな文脈の時にターゲティングするリンクID
	protected MasterDungeonCard.Select _select = null; // 予約されたセレクト
	protected IHandle _tapCBHdl = null; // タップハンドラー
	protected uint _selectedPointId = 0; // 選択したポイントID
	protected uint _selectedLinkId = 0; // 選択したリンクID
	/// <summary>
	/// When set before init, init returns at once, so no lists, styles, effects or tap handler are
	/// set up.
	/// </summary>
	protected bool _skipSelect = false; // selectを飛ばす場合（全体攻撃で何かがビジーなときは飛ばしてほしい）
	
	/// <summary>
	/// FSMのシーケンス
	/// </summary>
	protected enum SEQ {
		SELECT, // 画面をタップ待ち
		CONFIRM, // 確認待ち
		SECOND_CONFIRM, // 確認２待ち
		END // 終了
	}
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="scene">シーン</param>
	public AbstractDungeonPointSelectTask(GameMainScene scene) {
		Sys.assert(scene != null, "scene is null.");
		
		_scene = scene;
		
		// ステートマシンに処理を登録
		_fsm.init<SEQ>(new Dictionary<SEQ, FSMState> {
			{SEQ.SELECT, new FSMState(entrySelect, null, exitSelect)},
			{SEQ.CONFIRM, new FSMState(entryConfirm, null, null)},
			{SEQ.SECOND_CONFIRM, new FSMState(entrySecondConfirm, null, null)},
			{SEQ.END, null}
		});	
	}
	
	/// <summary>
	/// 選択モードを取得する
	/// </summary>
	public MasterDungeonCard.Select select {
		get {
			return _select;
		}
	}
		
	/// <summary>
	/// 選択を飛ばすかどうか
	/// </summary>
	public bool skipSelect {
		set {
			_skipSelect = value;
		}
		get {
			return _skipSelect;
		}
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	public virtual void init() {
		if(skipSelect) {
			return;
		}
		
		Player player = SingletonBase<DataManager>.getInstance().player.getMine();
		
		// 選択可能なポイント・リンクを取得
		_enablePointIds = getEnablePointIds();
		_targetPointIds = getTargetPointIds();
		_targetLinkIds = getTargetLinkIds();
	
		Sys.assert(_enablePointIds != null, "EnablePointIds is null.");
		// A null point list together with a non-null link list marks the ALTERNATIVE (link)
		// context, so at least one of the two lists must be given.
		Sys.assert(_targetPointIds != null || _targetLinkIds != null, "TargetPointIds and TargetLinkIds are null.");
		
		// 非選択可能なポイントID・リンクIDを取得
		var disablePointIds = new List<uint>();
		var dungeon = player.getCurrentPlayerCharacter().getPlayingDungeonFloor();
		// Every floor point not in the enabled list becomes disabled. For example, floor points
		// {1,2,3,4,5} with enabled {2,3} give disabled {1,4,5}.
		foreach(var point in dungeon.getAllPoints()) {
			if(!_enablePointIds.Contains(point.data.pointId)) {
				disablePointIds.Add(point.data.pointId);		
			}
		}
		
		var disableLinkIds = new List<uint>();
		// The links returned for the disabled points are collected so they can be darkened
		// together with those points.
		foreach(var l in dungeon.data.getLinksByPoints(disablePointIds).Values) {
			disableLinkIds.Add(l.linkId);
		}

		// ポイント、リンクの見た目を、ターゲティング可能、非設定に
		_scene.dungeonCtrl.setPointStyle(_enablePointIds.ToArray(), GameMainDungeon.STYLE.EFFECT);
		_scene.dungeonCtrl.setPointStyle(disablePointIds.ToArray(), GameMainDungeon.STYLE.DARKNESS);
		_scene.dungeonCtrl.setLinkStyle(disableLinkIds.ToArray(), GameMainDungeon.STYLE.DARKNESS);
		
		// ポイント選択によるターゲティング：ALTERNATIVE以外の文脈
		if(_targetPointIds != null) {
			
			// punctiformObjの上にいる場合にとれないので
			if(_targetLinkIds == null) {
				// Point targeting effects are registered only when there are no link targets; in
				// the link context the selection comes from link icons or onTap.
				_targetPointIds.ForEach(pointId => _scene.dungeonCtrl.getPoint(pointId).setEnabledTargetingEffect(true, selectPoint));
			}
			
			// punctiformObjのあたり判定を少しだけ上にあげる
			uint[] ids = _targetPointIds.ToArray();
			// Raises the collision height of the target points to 500; end resets every point to
			// 250.
			_scene.dungeonCtrl.setPointColHeight(ids, 500);
		}
	
		// リンクまたはポイント選択によるターゲティング：ALTERNATIVEな文脈の時のみ
		if(_targetLinkIds != null) {
			// Each link is oriented against the player's current point, and the point selected
			// through a link is always the end away from it.
			uint curPointId = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter().dungeon.pointId;
			GameMainDungeonPoint curPoint = _scene.dungeonCtrl.getPoint(curPointId);
			GameMainDungeonPoint toPoint = null;
			
			Vector3 toPos = new Vector3();
			GameObject obj = null;
			_targetLinkIds.ForEach(linkId => {
				GameMainDungeonLink link = _scene.dungeonCtrl.getLink(linkId);
				
				uint pointId = 0;
				// 矢印を接続してるポイントに向ける、という旨の処理
				// リンクの矢印の座標を利用すると、クランクのリンクは、次のリンク（矢印以外の側）になっちゃうので注意
				if(link.data.crankPosList != null && 0 < link.data.crankPosList.Length){
					// クランクから出てくる矢印以外のパーツは、ポイント号玉の向きに影響を受けないので注意
					//	それなのでfindとかで向きを変えたりしないでください。要望があるので！
					if(link.data.toPointId == curPointId) { // 向きに応じて処理を分ける
						toPos = link.data.crankPosList[ link.data.crankPosList.Length - 1 ];
						pointId = link.data.fromPointId;
					}else{
						toPos = link.data.crankPosList[ 0 ];
						pointId = link.data.toPointId;
					}
				}else{
					// For a straight link, the direction and the selected id come from whichever
					// endpoint is not the current point.
					if(link.data.fromPointId == curPointId) {
						toPoint = _scene.dungeonCtrl.getPoint(link.data.toPointId);
					} else if(link.data.toPointId == curPointId) {
						toPoint = _scene.dungeonCtrl.getPoint(link.data.fromPointId);
					} else {
						// nop
					}
					toPos = toPoint.data.data.pos;
					pointId = toPoint.data.data.pointId;
				}
				

				// The icon callback may run later, so it reads copies of obj and toPos taken for
				// this link.
				obj = link.objs.First();
				// These per-link copies are what the icon callback captures, because obj and toPos
				// are shared across all iterations of the loop.
				var linkObj = obj;
				var linkToPos = toPos;
				// リンクの配置方向を考慮して、ターゲティングするidコンを変える
				var prefabType = getTargetingPrefabType(curPoint.data.data.pos, toPos);
				_scene.cockpitCtrl.cockpitIconCreate(prefabType, icon => {
					
					// ポイントのオフセットを差し引き（ポイントだと提灯地震の位置が少しズレて見えるので）
					var offset = getPointOffset(curPoint.data.data, linkToPos);
					// The icon is placed relative to the link object at the current point's
					// position, shifted by the model's side offset.
					var localPos = (curPoint.data.data.pos - linkObj.transform.position) + offset;
					
					// ターゲティング開始、TAP時の処理を登録
					link.setEnabledTargetingEffect(true, linkObj, icon, localPos, () => selectPoint(pointId));
				});
			});
		}
		
		
		// 画面タップ時のハンドラー登録
		_tapCBHdl = SingletonBaseWithGameObject<InputReceiver>.getInstance().addCB(InputReceiver.TYPE.SINGLE_TAP, onTap);
	}
		
	/// <summary>
	/// 每フレーム実行
	/// </summary>
	/// <returns>タスク結果</returns>
	public virtual TaskSystem.RESULT update() {
		// Camera tasks queued by entrySelect are processed here every frame, before the state
		// machine runs.
		_taskQ.execute();
		_fsm.execute();
		
		// FINISH is returned on the first update in which the machine is in END, which happens
		// after a confirm entry sets it.
		if(_fsm.getCurState<SEQ>() == SEQ.END) {
			return TaskSystem.RESULT.FINISH;
		}
		
		return TaskSystem.RESULT.RUNNING;
	}
		
	/// <summary>
	/// 終了処理
	/// </summary>
	public virtual void end() {
		
		SingletonBaseWithGameObject<InputReceiver>.getInstance().rmCB(_tapCBHdl);
		_tapCBHdl = null;
		
		// ターゲティングエフェクトを元に戻す
		if(_targetPointIds != null) {
			 _targetPointIds.ForEach(pointId => _scene.dungeonCtrl.getPoint(pointId).setEnabledTargetingEffect(false, null));
		}
		
		// リンクをタッピングのやつを消します
		if (_targetLinkIds != null)
		{
			uint curPointId = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter().dungeon.pointId;
			GameObject obj = null;
			_targetLinkIds.ForEach(linkId => {
			    GameMainDungeonLink link = _scene.dungeonCtrl.getLink(linkId);

                // If the current point is the link's from-point, the first link object is used; if
                // it is the to-point, the last one is used. Otherwise obj keeps its previous
                // value.
                if(link.data.fromPointId == curPointId) {
		            obj = link.objs.First();
                }else if(link.data.toPointId == curPointId) {
		            obj = link.objs.Last();
                }

                link.setEnabledTargetingEffect(false, obj, _scene.dungeonObjRoot, Vector3.zero, null);
			});
		}
		
		// とりあえず全体を通常に戻しておく
		DungeonFloor dungeon = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter().getPlayingDungeonFloor().data;
		Dictionary<uint, DungeonPoint> dungeonPoints = dungeon.getAllPoints();
		Dictionary<uint, DungeonLink>  dungeonLinks  = dungeon.getAllLinks();
		
		uint[] pointIds = new uint[dungeonPoints.Keys.Count];
		uint[] linkIds  = new uint[dungeonLinks.Keys.Count];
		
		dungeonPoints.Keys.CopyTo(pointIds, 0);
		dungeonLinks.Keys.CopyTo(linkIds, 0);
		
		_scene.dungeonCtrl.setPointStyle(pointIds, GameMainDungeon.STYLE.DEFAULT);
		_scene.dungeonCtrl.setLinkStyle(linkIds, GameMainDungeon.STYLE.DEFAULT);
		
		// ポイントのあたり判定を元に戻す
		_scene.dungeonCtrl.setPointColHeight(pointIds, 250);

		// タスクキュー終了処理
		_taskQ.end();
	} 
	
	/// <summary>
	/// ターゲティングするポイントをサブクラスで設定する
	/// </summary>
	public virtual List<uint> getTargetPointIds() {
		return null;
	}
	
	/// <summary>
	/// ターゲティングするリンクをサブクラスで設定する
	/// </summary>
	public virtual List<uint> getTargetLinkIds() {
		return null;
	}
	
	/// <summary>
	/// ポイント選択させる
	/// </summary>
	/// <param name="fsm">ステートマシン</param>
	protected virtual void entrySelect(FSMSystem fsm) {
		
		// カメラをポイントがうまく映るようにする
		if(_targetPointIds != null && _targetPointIds.Count > 0) {
			// The target points replace the hit-test point list, while the link ids are appended;
			// exitSelect clears both lists.
			_scene.dungeonCtrl.hitTestPointIdList.Clear();
			_scene.dungeonCtrl.hitTestPointIdList.AddRange(_targetPointIds);		
		}
		
		if(_targetLinkIds != null && _targetLinkIds.Count > 0) {
			_scene.dungeonCtrl.hitTestLinkIdList.AddRange(_targetLinkIds);
		}

		// If there are no target points, the hit-test and camera framing fall back to all enabled
		// points.
		if(_scene.dungeonCtrl.hitTestPointIdList.Count == 0) {
			_scene.dungeonCtrl.hitTestPointIdList.AddRange(_enablePointIds);
		}
		

		var floor = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter().getPlayingDungeonFloor();
		Vector3[] vecs = null;
		int num = 0;
		
		if(_targetPointIds != null && _targetPointIds.Count > 0) {
			num = _targetPointIds.Count;
			if(num > 0) {
				vecs = new Vector3[num];
				int i = 0;
				_targetPointIds.ForEach((pointId) => {
					var point = floor.getPoint(pointId);
					vecs[i++] = point.data.pos;
				});
			}
		}else {
			num = _enablePointIds.Count;
			if(num > 0) {
				vecs = new Vector3[num];
				int i = 0;
				_enablePointIds.ForEach((pointId) => {
					var point = floor.getPoint(pointId);
					vecs[i++] = point.data.pos;
				});
			}
		}

		// The camera aims at the center of the collected point positions; if there are none, it
		// keeps its current follow position.
		Vector3 camLookPos = (vecs != null ? vecs.Center() : _scene.cameraCtrl.followPos);
		
		// The camera move and the wait for it to settle are queued, so they run over later frames
		// inside update.
		_taskQ.add(new Task(() => {
			_scene.cameraCtrl.setTarget(camLookPos, GameMainCamera.CAMERA_DISTANCE_TYPE.FAR, AbstractCameraController.Target.TYPE.LERP);
		}));
		
		_taskQ.add(_scene.cameraCtrl.createWaitCameraFixTask());
		
		/////////////////////////////////////////////////////////////////////
		// ポイント選択時チュートリアル実行処理追加
		// 画面タップ待ち
		SingletonBaseWithGameObject<NewTutorialManager>.getInstance().execTutorial(NewTutorialDef.TIMING.TAP_WAIT, null);
	}
	
	/// <summary>
	/// ポイント選択終了後処理
	/// </summary>
	/// <param name="fsm">ステートマシン</param>
	protected virtual void exitSelect(FSMSystem fsm) {

		// 選択したポイントがちゃんと見えるようなカメラ制御をする
		if(_selectedPointId != 0) {
			var point = _scene.dungeonCtrl.getPoint(_selectedPointId);
			var camera = _scene.cameraCtrl;
			camera.setTarget(point.data.data.pos, GameMainCamera.CAMERA_DISTANCE_TYPE.MIDDLE, AbstractCameraController.Target.TYPE.LERP);
			
			camera.createWaitCameraFixTask();
		}
		
		_scene.dungeonCtrl.hitTestPointIdList.Clear();
		_scene.dungeonCtrl.hitTestLinkIdList.Clear();
	}
	
	/// <summary>
	/// ポイント確認
	/// </summary>
	/// <param name="fsm">ステートマシン</param>
	protected virtual void entryConfirm(FSMSystem fsm) {
		// 選択時の処理
		onSelected(
			new List<uint>{ _selectedPointId }
		);
		
		// finishへ遷移
		_fsm.setState<SEQ>(SEQ.END);
	}
	
	/// <summary>
	/// 2回目のポイント確認
	/// </summary>
	/// <param name="fsm">ステートマシン</param>
	protected virtual void entrySecondConfirm(FSMSystem fsm) {
		// 選択時の処理
		onSelected(
			new List<uint>{ _selectedPointId }
		);
		
		// finishへ遷移
		_fsm.setState<SEQ>(SEQ.END);
	}
	
	/// <summary>
	/// 選択可能なポイントの取得
	/// </summary>
	/// <returns>ポイントのIDリスト</returns>
	public abstract List<uint> getEnablePointIds();
	
	/// <summary>
	/// ポイント選択
	/// </summary>
	/// <param name="selectedPointIds">選択したポイントのIDリスト</param>
	/// <returns>選択の結果</returns>
	public abstract AbstractCardSelect.Result onSelected(List<uint> selectedPointIds);

	/// <summary>
	/// タップ時の処理
	/// </summary>
	/// <param name="arg"></param>
	protected virtual void onTap(object arg) {
		// ポイント選択中以外なら何もしない
		if(_fsm.getCurState<SEQ>() != SEQ.SELECT) {
			return;
		}
		var curPointId = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter().dungeon.pointId;

		// ポイントをタップしたか調べる
		uint pointId = 0;
		// A link hit takes priority over a point hit. It maps to the endpoint opposite the current
		// point, and a link not touching the current point leaves the id at 0.
		uint linkId = _scene.dungeonCtrl.hitTestLink((InputReceiver.TouchArg)arg);
		if(linkId != 0) {
			var link = _scene.dungeonCtrl.getLink(linkId);
			if(link.data.toPointId == curPointId) {
				pointId = link.data.fromPointId;
			}else if(link.data.fromPointId == curPointId) {
				pointId = link.data.toPointId;
			}
		}else {
			pointId = _scene.dungeonCtrl.hitTestPoint((InputReceiver.TouchArg)arg);
		}
		selectPoint(pointId);
	}
	
	/// <summary>
	/// ポイントを選択する
	/// </summary>
	/// <param name="pointId">ポイントID</param>
	void selectPoint(uint pointId) {
		// ポイントをタップしたか調べる
		if(pointId != 0) {
			_selectedPointId = pointId;
			_fsm.setState<SEQ>(SEQ.CONFIRM);
			
			// ポイントが選択されたのでSE開始
			SoundManagerExtension.playSE(SingletonBaseWithGameObject<SoundManager>.getInstance(), SoundDef.SE_DUNGEON.SELECT);
		}
	}
	
	/// <summary>
	/// ユーザー選択を飛ばして結果を返す
	/// </summary>
	/// <param name="fsm">ステートマシン</param>
	protected void skipUserSelect(FSMSystem fsm) {
		// 選択時の処理
		onSelected(
			new List<uint>{ SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter().dungeon.pointId }
		);
		
		// finishへ遷移
		_fsm.setState<SEQ>(SEQ.END); 
	}
    GameMainCockpit.ICON_TYPE getTargetingPrefabType(Vector3 fromPos, Vector3 toPos)
    {
		// Ties go to the z branch. Example: from (0,0,0) to (-5,0,2) gives |dx|=5 > |dz|=2 and
		// from.x > to.x, so the result is CFT_LU.
		if (Mathf.Abs(toPos.x - fromPos.x) > Mathf.Abs(toPos.z - fromPos.z)) {
            return fromPos.x > toPos.x ? GameMainCockpit.ICON_TYPE.CFT_LU : GameMainCockpit.ICON_TYPE.CFT_RD;
        }
		return fromPos.z > toPos.z ? GameMainCockpit.ICON_TYPE.CFT_LD : GameMainCockpit.ICON_TYPE.CFT_RU;
    }

	
	Vector3 getPointOffset(DungeonPoint point, Vector3 toPos)
    {
		Vector3 fromPos = point.pos;
		Vector3 offset = Vector3.zero;
		
		DungeonPoint.ModelParam.DIRECTION prefabDirect = DungeonPoint.ModelParam.DIRECTION.TOP;
		// Looks up the per-direction offset distances for this point's model type; each entry is
		// read as a float.
		var pointTable = (Hashtable)DungeonPoint.ModelParam.OFFSET_TO_LINK[point.modelParam.type];

		// The side is chosen the same way as in getTargetingPrefabType. Example: toPos at a larger
		// z with |dz| ≥ |dx| selects TOP and adds table[TOP] to offset.z.
		if ( Mathf.Abs( toPos.x - fromPos.x ) > Mathf.Abs( toPos.z - fromPos.z ) ){
            if ( fromPos.x > toPos.x ){
                prefabDirect = DungeonPoint.ModelParam.DIRECTION.LEFT;
                offset.x -= (float)pointTable[prefabDirect];

            }else{
                prefabDirect = DungeonPoint.ModelParam.DIRECTION.RIGHT;
                offset.x += (float)pointTable[prefabDirect];
            }
        }else{
            if ( fromPos.z > toPos.z ){
                prefabDirect = DungeonPoint.ModelParam.DIRECTION.BOTTOM;
                offset.z -= (float)pointTable[prefabDirect];
            }else{
                prefabDirect = DungeonPoint.ModelParam.DIRECTION.TOP;
                offset.z += (float)pointTable[prefabDirect];
            }
        }

        return offset;
    }
}
