/*
 * Represents a ranking rival built from a player, a character, a season and a ranking id on the
 * shared rival base. It exposes the base's members through both the unit and rival interfaces, so
 * callers can handle it alongside other units.
 */
using UnityEngine;
using static TaskSystem;

public class RankersUnionBaseRankingRivalOtherUnit : AbstractRankersUnionBaseRankingRivalUnit<RankersUnionBaseRankingRivalOtherUnit>, IRankersUnionBasePlayerUnit, IRankersUnionBaseRankingRivalUnit
{
	public RankersUnionBaseRankingRivalOtherUnit(AbstractPlayer player, AbstractCharacter character, RankingSeason season, uint rankingId, Callback onClick) : base(player, character, season, rankingId, onClick) { }

	void IRankersUnionBasePlayerUnit.unload(){ unload(); }
	void IRankersUnionBasePlayerUnit.onClick(){ onClick(); }
	void IRankersUnionBasePlayerUnit.addUndispTasks(Tasks tasks, float time){ addUndispTasks(tasks, time); }

	Collider IRankersUnionBasePlayerUnit.col { get{ return col; } }
	RankersUnionBaseCharacterPlacePoint IRankersUnionBasePlayerUnit.point { get{ return point; } }
	bool IRankersUnionBasePlayerUnit.isLoaded { get{ return isLoaded; } }

	/// <summary>
	/// Forwards to the base members, which are visible here only through an
	/// IRankersUnionBaseRankingRivalUnit reference.
	/// </summary>
	AbstractCharacter IRankersUnionBaseRankingRivalUnit.character { get{ return character; } }
	uint IRankersUnionBaseRankingRivalUnit.rankingId { get{ return rankingId; } }
}
