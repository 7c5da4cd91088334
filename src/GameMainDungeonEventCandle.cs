/*
 * Candle dungeon point that is only a lamp effect: it queues no pre or execute tasks, and its null
 * execute and disable names mean onExecute emits nothing while onDisable hides named children of
 * the loop effect and tints it white.
 */
using System;
using UnityEngine;

//****************************************************
// おてんとー(ロウソクダンジョンポイント)本体
////****************************************************
public class GameMainDungeonEventCandle : AbstractGameMainDungeonEventEffect
{
	public GameMainDungeonEventCandle ( DungeonEventCandle eveData )
		: base( eveData )
	{
	}

	// モデルの角度が違うため、位置を補正する
	private static readonly Vector3[] CANDLE_OBJ_POS_OFFSETS = new Vector3[]{ new Vector3( -50, 50, 50 ), new Vector3( -150, 50, 150 ), new Vector3( -150, 50, 150 ) };

	protected override string startEffName { get { return "ef_f_Lamp/ef_f_Lamp_S_loop"; } }
	protected override string loopEffName { get { return "ef_f_Lamp/ef_f_Lamp_loop"; } }
	protected override string executeEffName { get { return null; } }
	protected override string disableEffName { get { return null; } }
	protected override string[] disableObjNames { get { return new string[]{ "ef_heal_cylinder00", "ef_heal_cylinder00_B", "PS_under", "PS_under_ring" }; } }

	protected override Color effColor { get { return Color.white; } }

	protected override bool addPreTasks ( TaskSystem.Tasks tasks, GameMainScene scene, GameMainDungeonPoint point )
	{
		// executeBreak is called at once and false is returned, so this point queues no pre tasks.
		executeBreak();
		
		return false;
	}

	protected override bool addExecTasks ( TaskSystem.Tasks tasks, GameMainScene scene, GameMainDungeonPoint point, Action executeObj, bool isNetworkRequest )
	{
		return false;
	}

	protected override Vector3 getObjOffset ( DungeonPoint point )
	{
		// The model type is cast to an index into the three offsets, so only types 0 to 2 are in
		// range.
		return CANDLE_OBJ_POS_OFFSETS[ ( int )point.modelParam.type ];
	}
}
