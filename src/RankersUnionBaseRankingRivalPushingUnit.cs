/*
 * Has the same body as RankersUnionBaseRankingRivalOtherUnit; the separate type gives the rival
 * base a distinct type argument. Its interface members all forward to the base, so any change in
 * behaviour belongs there.
 */
using UnityEngine;
using static TaskSystem;

public class RankersUnionBaseRankingRivalPushingUnit : AbstractRankersUnionBaseRankingRivalUnit<RankersUnionBaseRankingRivalPushingUnit>, IRankersUnionBasePlayerUnit, IRankersUnionBaseRankingRivalUnit
{
	public RankersUnionBaseRankingRivalPushingUnit(AbstractPlayer player, AbstractCharacter character, RankingSeason season, uint rankingId, Callback onClick) : base(player, character, season, rankingId, onClick) { }

	void IRankersUnionBasePlayerUnit.unload(){ unload(); }
	void IRankersUnionBasePlayerUnit.onClick(){ onClick(); }
	void IRankersUnionBasePlayerUnit.addUndispTasks(Tasks tasks, float time){ addUndispTasks(tasks, time); }

	Collider IRankersUnionBasePlayerUnit.col { get{ return col; } }
	RankersUnionBaseCharacterPlacePoint IRankersUnionBasePlayerUnit.point { get{ return point; } }
	bool IRankersUnionBasePlayerUnit.isLoaded { get{ return isLoaded; } }

	/// <summary>
	/// Forwards the rival data from the base, which is reachable only through an
	/// IRankersUnionBaseRankingRivalUnit reference.
	/// </summary>
	AbstractCharacter IRankersUnionBaseRankingRivalUnit.character { get{ return character; } }
	uint IRankersUnionBaseRankingRivalUnit.rankingId { get{ return rankingId; } }
}
