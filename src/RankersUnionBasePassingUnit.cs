/*
 * A passer-by character in the base: a player unit that never waits for loading. Each explicit
 * IRankersUnionBasePlayerUnit member forwards to the inherited member of the same name.
 */
using UnityEngine;

/** プレイヤーインスタンス 通行者 */
public class RankersUnionBasePassingUnit : AbstractRankersUnionBasePlayerUnit<RankersUnionBasePassingUnit>, IRankersUnionBasePlayerUnit{

/** 初期化 */
	public RankersUnionBasePassingUnit( AbstractPlayer player, AbstractCharacter chara, Callback onClick ) : base( player, chara, onClick ){
	}



/** accessor */
	// ロード待ち状態か
	public override bool isWaitLoading{
		get{
			return false;
		}
	}
	#region interface IRankersUnionBasePlayerUnit
	void IRankersUnionBasePlayerUnit.unload()
	{
		// The simple name resolves to the inherited public unload, not to this explicit
		// implementation, so there is no recursion.
		unload();
	}
	void IRankersUnionBasePlayerUnit.onClick()
	{
		onClick();
	}
	void IRankersUnionBasePlayerUnit.addUndispTasks( TaskSystem.Tasks tasks, float time )
	{
		addUndispTasks( tasks, time );
	}
	Collider IRankersUnionBasePlayerUnit.col
	{
		get{
			return col;
		}
	}
	RankersUnionBaseCharacterPlacePoint IRankersUnionBasePlayerUnit.point
	{
		get{
			return point;
		}
	}
	bool IRankersUnionBasePlayerUnit.isLoaded
	{
		get{
			return isLoaded;
		}
	}
	#endregion
}
