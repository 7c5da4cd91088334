/*
 * Wraps a player and their character as a placeable unit, giving its own type as the generic
 * base's type argument and reporting that loading must be waited for.
 */
using UnityEngine;
using static TaskSystem;

public class RankersUnionBasePlayerUnit : AbstractRankersUnionBasePlayerUnit<RankersUnionBasePlayerUnit>, IRankersUnionBasePlayerUnit
{
	public RankersUnionBasePlayerUnit(Player player, PlayerCharacter chara, Callback onClick) : base(player, chara, onClick) { }

	public override bool isWaitLoading { get { return true; } }

	/// <summary>
	/// These explicit implementations forward to the base's same-named members and are reachable
	/// only through an IRankersUnionBasePlayerUnit reference.
	/// </summary>
	void IRankersUnionBasePlayerUnit.unload(){ unload(); }
	void IRankersUnionBasePlayerUnit.onClick(){ onClick(); }
	void IRankersUnionBasePlayerUnit.addUndispTasks(Tasks tasks, float time){ addUndispTasks(tasks, time); }

	Collider IRankersUnionBasePlayerUnit.col { get{ return col; } }
	RankersUnionBaseCharacterPlacePoint IRankersUnionBasePlayerUnit.point { get{ return point; } }
	bool IRankersUnionBasePlayerUnit.isLoaded { get{ return isLoaded; } }
}
