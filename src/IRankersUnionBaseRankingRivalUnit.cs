/// <summary>
/// Ranking rival unit that exposes its character and ranking id.
/// </summary>
public interface IRankersUnionBaseRankingRivalUnit
{
	AbstractCharacter character { get; }
	uint rankingId { get; }
}
