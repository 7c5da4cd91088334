using System;
using UnityEngine;

/// <summary>
/// ダンジョンイベント.
/// 集合ポイント.
/// </summary>
public class GameMainDungeonEventMeetingPoint : AbstractGameMainDungeonEventEffect
{
	/// <summary>
    /// コンストラクタ.
    /// </summary>
    public GameMainDungeonEventMeetingPoint( DungeonEventMeetingPoint eveData ) : base( eveData ){
    }

	/// <summary>
	/// エリアスタート時のエフェクト名.
	/// </summary>
	protected override string startEffName{ get{ return "ef_f_meeting_point/ef_f_meeting_S_loop"; } }

	/// <summary>
	/// エリアループエフェクト名.
	/// </summary>
	protected override string loopEffName{ get{ return "ef_f_meeting_point/ef_f_meeting_loop"; } }

	/// <summary>
	/// エリア実行時のエフェクト名.
	/// </summary>
	protected override string executeEffName{ get{ return null; } }

	/// <summary>
	/// エリアOFF時のエフェクト名.
	/// </summary>
	protected override string disableEffName{ get{ return null; } }

	/// <summary>
	/// OFF時に非表示にするオブジェクト名.
	/// </summary>
	protected override string[] disableObjNames
	{ get{ return new string[]{ "ef_heal_cylinder00", "ef_heal_cylinder00_B", "PS_under", "PS_under_ring" }; } }	

	/// <summary>
	/// エフェクトの色.
	/// </summary>
	protected override Color effColor{ get{ return new Color( 0.090f, 0.133f, 1.0f ); } }

	/// <summary>
	/// 事前に実行するタスクを追加.
	/// </summary>
	protected override bool addPreTasks
	(
		TaskSystem.Tasks tasks,
		GameMainScene scene,
		GameMainDungeonPoint point
	)
	{
		// 集合ポイントは自ら移動しないと発生しない.
		executeBreak();
		// A meeting point never starts by itself from the pre step; it is stopped here and false
		// is returned, so it only marks a spot the player must walk to.
		return false;
	}

	/// <summary>
	/// 実行タスクを追加.
	/// </summary>
	protected override bool addExecTasks
	(
		TaskSystem.Tasks tasks,
		GameMainScene scene,
		GameMainDungeonPoint point,
		System.Action executeObj,
		bool isNetworkRequest
	)
	{
		// No tasks are ever queued on execute; the point has no effect beyond its area visuals.
		return false;
	}
}
