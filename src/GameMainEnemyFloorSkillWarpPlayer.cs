/*
 * Warps the first targeted player to a random free point near them, for an enemy floor skill, as
 * tasks queued before the scene is entered. A point within WARP_RANGE of the target is kept only
 * if it is not a goal, has no enabled event, holds no enemy or eliminator units, is not the
 * target's own point and lies on the target's level. The chosen point is sent to the server, then
 * camera, animation and warp tasks are passed with the cut-in. A static flag shared by every
 * instance blocks a second warp until the last queued task clears it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameMainEnemyFloorSkillWarpPlayer : AbstractGameMainEnemyFloorSkill {
	/// <summary>
	/// Search radius around the target, separate from wpData.range, which selects the targets.
	/// </summary>
	public uint WARP_RANGE = 20;

	public GameMainEnemyFloorSkillWarpPlayer( EnemyFloorSkillWarpPlayer data ) : base( data ) { }
	public EnemyFloorSkillWarpPlayer wpData { get { return _data as EnemyFloorSkillWarpPlayer; } }

	/// <summary>
	/// Static, so a warp queued by any enemy blocks all the others until the reset task runs.
	/// </summary>
	static bool _alreadyUsed = false;

	//--------------------------------------------------------------------------------------
	//シーン入場前イベント

	// 床スキルによるタスク
	public override bool addEnemyFloorSkillTasks( TaskSystem.Tasks tasks, GameMainScene scene, GameMainEnemyUnit eUnit ) {
		Enemy enemy = eUnit.enemy;
		EnemyFloorSkillWarpPlayer tmpWpData = wpData;

		// 無効なら終了
		if( !tmpWpData.isActive() || enemy.isDead() || _alreadyUsed ) return false;

		// 入場データを取得
		List<ISceneUnit> targets = tmpWpData.getTargetsWithCheckActive( scene, enemy, tmpWpData.range );
		// Only the first target is used, and it must be a living GameMainPlayer.
		if( targets == null ) return false;

		// ターゲットは最初の一体のみ取得
		GameMainPlayer target = targets.First() as GameMainPlayer;
		if( target == null ) return false;
		if( target.chara.isDead() ) return false;

		// ワープ地点 ---------------------------------------------------------

		GameMainDungeon dungeon = scene.dungeonCtrl;

		List<uint> levelPoints;
		List<uint> ignorePointIds;
		List<uint> ignoreStairIds;
		dungeon.searchArea(
			target.chara.dungeon.pointId, WARP_RANGE,
			null,
			out levelPoints, out ignorePointIds, out ignoreStairIds,
			delegate ( GameMainDungeonPoint p, uint s ) {
				return p.data.isLocked;
			}
		);

		// 対象のポイントを抽出
		List<GameMainDungeonPoint> setPoints = new List<GameMainDungeonPoint>();
		foreach( uint pointId in levelPoints ) {
			GameMainDungeonPoint p = dungeon.getPoint( pointId );

			// ゴール判定
			if( p.isGoal ) continue;

			// 設置条件判定
			if( p.data.eve != null && p.data.eve.isEnabled ) continue;

			// 敵ユニットチェック
			if( scene.unitCtrl.getUnits( GameMainUnit.TYPE.ENEMY, p.data.data.pointId ).Count > 0 ) continue;

			// 合流ユニットチェック
			if( scene.unitCtrl.getUnits( GameMainUnit.TYPE.ELIMINATOR, p.data.data.pointId ).Count > 0 ) continue;

			// ターゲット判定
			if( target.chara.dungeon.pointId == p.data.data.pointId ) continue;

			// 設置レベル判定
			uint stageLevel = scene.dungeonCtrl.getPoint( target.chara.dungeon.pointId ).data.data.level;
			if( stageLevel != p.data.data.level ) continue;

			// 最終的に設置ポイントとして追加
			setPoints.Add( p );
		}

		if( setPoints.Count <= 0 ) return false;

		//有効化
		_alreadyUsed = true;


		// ワープ先決定
		int index = UnityEngine.Random.Range( 0, setPoints.Count );
		GameMainDungeonPoint point = setPoints[ index ];

		// 通信
		tasks.Add( new NetworkApiTask(
			new NetworkApiEnemyFloorSkillWarpPlayer( enemy.appearId, tmpWpData.m.skillId, point.data.data )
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

		// 設置済み表示
		GameMainDungeonPoint ownPoint = scene.dungeonCtrl.getPoint( enemy.pointId );
		ownPoint.onUseEnemyFloorSkill();

		// タスク生成
		TaskSystem.Tasks setTasks = new TaskSystem.Tasks();
		// 自分が動いているっぽく見せる
		eUnit.addActTasks( setTasks, GameMainEnemyUnit.FLAGED_ANIM.SKILL );

		// The warp runs after the enemy's skill animation within the same set.
		target.addWarpTasks( setTasks, point );

		//カットインのタスクを構築
		addCutInTasks(tasks, scene, cutIn => cutIn.setEventCut(tmpWpData.m), setTasks);

		// The reset is the last task queued, so the flag stays set while the cut-in and warp play.
		tasks.Add( new Task(
			() => _alreadyUsed = false,
			null,
			null
		));


		return true;
	}
}
