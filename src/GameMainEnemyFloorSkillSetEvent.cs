/*
 * Places dungeon events on points for an enemy floor skill, as tasks queued before the scene is
 * entered. A range above zero searches nearby points, keeps a random number of free same-level
 * points, and sends them to the server. It then queues camera, animation and per-point placement
 * tasks inside a cut-in. A range of zero places one event on the enemy's own point. Both paths end
 * in setNewEvent, which resolves a condition spec from the event id, builds the event and attaches
 * it to the point.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameMainEnemyFloorSkillSetEvent : AbstractGameMainEnemyFloorSkill {
	public GameMainEnemyFloorSkillSetEvent( EnemyFloorSkillSetEvent data ) : base( data ) { }
	public EnemyFloorSkillSetEvent seData { get { return _data as EnemyFloorSkillSetEvent; } }

	//--------------------------------------------------------------------------------------
	//シーン入場前イベント

	// 床スキルによるタスク
	public override bool addEnemyFloorSkillTasks( TaskSystem.Tasks tasks, GameMainScene scene, GameMainEnemyUnit eUnit ) {
		EnemyFloorSkillSetEvent tmpSeData = seData;
		// Returning false tells the caller that nothing was queued, so an inactive skill or a dead
		// enemy adds no tasks.
		if( !tmpSeData.isActive() || eUnit.enemy.isDead() ) return false;

		// タイプによって処理を切り替え
		bool isEnable = false;
		if( tmpSeData.range > 0 ) {
			// 指定範囲にイベント設置
			isEnable = addSetTypeAreaTasks( tasks, scene, eUnit );
		}
		else {
			// 自分の場所にイベント設置
			isEnable = addSetTypeOwnTasks( tasks, scene, eUnit );
		}

		return isEnable;
	}

	bool addSetTypeOwnTasks( TaskSystem.Tasks tasks, GameMainScene scene, GameMainEnemyUnit eUnit ) {
		Enemy enemy = eUnit.enemy;

		// 設置するポイントを取得
		GameMainDungeonPoint point = scene.dungeonCtrl.getPoint( enemy.pointId );
		// An occupied point is never overwritten; this is checked when the task is built, not when
		// it runs.
		if( point.data.eve != null ) return false;

		tasks.Add( new Task(
			delegate() {
				setNewEvent( point );
			},
			null,
			null
		) );

		return true;
	}
	bool addSetTypeAreaTasks( TaskSystem.Tasks tasks, GameMainScene scene, GameMainEnemyUnit eUnit ) {
		Enemy enemy = eUnit.enemy;
		EnemyFloorSkillSetEvent tmpSeData = seData;


		// ダンジョン上の指定位置を取得
		List<uint> levelPoints = new List<uint>();
		List<uint> ignorePointIds = new List<uint>();
		List<uint> ignoreStairIds = new List<uint>();

		List<uint> removePointIds = new List<uint>();
		removePointIds.Add( enemy.pointId );
		scene.dungeonCtrl.searchArea(
			enemy.pointId,
			tmpSeData.range,
			removePointIds,
			out levelPoints, out ignorePointIds, out ignoreStairIds,
			delegate ( GameMainDungeonPoint p, uint s ) {
				return p.data.isLocked;
			}
		);

		// 対象のポイントを抽出
		GameMainDungeonPoint ownPoint = scene.dungeonCtrl.getPoint( enemy.pointId );
		List<GameMainDungeonPoint> setPoints = new List<GameMainDungeonPoint>();
		foreach( uint pointId in levelPoints ) {
			GameMainDungeonPoint p = scene.dungeonCtrl.getPoint( pointId );

			// ゴール判定
			if( p.isGoal ) continue;

			// 設置条件判定
			if( p.data.eve != null ) continue;

			// 設置レベル判定
			if( p.data.data.level != ownPoint.data.data.level ) continue;

			// 最終的に設置ポイントとして追加
			setPoints.Add( p );
		}

		// With no candidates, the method returns before any network, camera or usedFloorSkill side
		// effect happens.
		if( setPoints.Count <= 0 ) return false;

		// 最大設置数に満るまでランダムなポイントを削除
		int max = UnityEngine.Random.Range( (int) tmpSeData.setEventNumMin, (int) tmpSeData.setEventNumMax + 1 );
		while( setPoints.Count > max ) {
			int size = setPoints.Count;
			setPoints.RemoveAt( UnityEngine.Random.Range( 0, size ) );
		}

		// 通信
		tasks.Add( new NetworkApiTask(
			new NetworkApiEnemyFloorSkillSetEvent( enemy.appearId, tmpSeData.m.skillId, setPoints )
		) );

		//カメラ対象をボスに設定
		tasks.Add( new Task(
			delegate() {
				scene.cameraCtrl.setTarget( scene.dungeonCtrl.getPoint( enemy.pointId ).openedObj.transform.position, GameMainCamera.CAMERA_DISTANCE_TYPE.NEAR );
			},
			null,
			null
		));
		tasks.Add( scene.cameraCtrl.createWaitCameraFixTask() );

		// パッシブアビリティ
		enemy.usedFloorSkill = true;
		ownPoint.onUseEnemyFloorSkill();

		// タスク生成
		TaskSystem.Tasks setTasks = new TaskSystem.Tasks();

		// 自分が動いているっぽく見せる
		eUnit.addActTasks( setTasks, GameMainEnemyUnit.FLAGED_ANIM.SKILL );


		//カメラ対象をイベント予告地点に変更
		setTasks.Add( new Task(
			delegate (){
				scene.cameraCtrl.setTarget( ownPoint.pointObj.transform.position, GameMainCamera.CAMERA_DISTANCE_TYPE.FAR );
			},
			null,
			null
		));
		setTasks.Add( scene.cameraCtrl.createWaitCameraFixTask() );


		// 設置
		SoundManager soundMgr = SingletonBaseWithGameObject<SoundManager>.getInstance();
		foreach( GameMainDungeonPoint point in setPoints ) {
			// A per-iteration copy, so each delegate works on its own point.
			GameMainDungeonPoint tempPoint = point;

			setTasks.Add( new Task(
				delegate() {
					// The point is checked again at run time, because it may have gained an event
					// after the candidates were filtered.
					if( tempPoint.data.eve != null ) return;

					// 設置演出
					soundMgr.playSE( SoundDef.SE_DUNGEON.EVENT_PAIN_SETTING );

					// 設置
					setNewEvent( tempPoint );
				},
				null,
				null
			) );
		}

		setTasks.Add( new WaitTimeTask( 0.5f) );
		//カットインのタスクを構築
		addCutInTasks(tasks, scene, (cutIn) => cutIn.setEventCut(tmpSeData.m), setTasks);

		return true;
	}

	/// <summary>
	/// Looks up eventId in the buff table first and then in the debuff table. A buff entry is cast
	/// through int to a condition, while a debuff entry supplies its condition field. If neither
	/// table yields a spec, no event is placed.
	/// </summary>
	void setNewEvent( GameMainDungeonPoint point ) {
		EnemyFloorSkillSetEvent tmpSeData = seData;

		// イベント設置条件
		MasterConditionSpec.ConditionSpecDetail spec = null;
		if ( DungeonEventBuff.EVENT.ContainsKey( tmpSeData.eventId ) ) {
			var eventBuff = (AbstractUnit.CONDITION)(int)DungeonEventBuff.EVENT[ tmpSeData.eventId ];
			spec = SingletonBase<DataManager>.getInstance().masterConditionSpec.get(
					tmpSeData.conditionGroupId, eventBuff, tmpSeData.conditionNo );
		} else	if ( GameMainDungeonEventDebuff.EVENT.ContainsKey( tmpSeData.eventId ) ) {
			var eventDebuff = (GameMainDungeonEventDebuff.EventDetail)GameMainDungeonEventDebuff.EVENT[ tmpSeData.eventId ];
			spec = SingletonBase<DataManager>.getInstance().masterConditionSpec.get(
					tmpSeData.conditionGroupId, eventDebuff.condition, tmpSeData.conditionNo );
		}

		if ( spec == null ) return;

		AbstractMasterDungeonEvent param = SingletonBase<DataManager>.getInstance().masterDungeonEvent.get( (uint)tmpSeData.eventId );

		// ダンジョンイベント取得
		AbstractDungeonEvent e = DungeonEventFactory.create( param, spec.values );
		// The spec is packed into a dictionary under the keys "condition" and "values", and
		// updateFromEventParam reads it from there.
		Dictionary<string, object> newEvent = new Dictionary<string, object>();
		newEvent.Add( "condition", spec.kind );
		List<object> values = new List<object>();
		// Each uint value is stored as a boxed long, so 5u becomes 5L.
		foreach( uint val in spec.values ) {
			values.Add( (long)val );
		}
		newEvent.Add( "values", values );
		e.updateFromEventParam( newEvent );

		// イベント設置
		point.setNewEvent( e, tmpSeData.limit );
	}
}
