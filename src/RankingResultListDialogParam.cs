/// <summary>
/// Carries the ranking and the character for the result list. Three getters read that character's
/// fixed result for the ranking: the display rank for the header, the raw rank for choosing the
/// opening page, and the point. Each returns 0 when the character has no fixed result there.
/// </summary>
public class RankingResultListDialogParam : AbstractDialogParam
{
	private MasterRanking _mr;

	private PlayerCharacter _character;

	public MasterRanking mr => _mr;

	public PlayerCharacter character => _character;

	public RankingResultListDialogParam(MasterRanking mr, PlayerCharacter character)
	{
		_mr = mr;
		_character = character;
	}

	public uint getDispRank()
	{
		uint rankingId = mr.rankingId;
		if (!_character.isExistFixedRanking(rankingId))
		{
			return 0u;
		}
		return _character.getFixedRanking(rankingId).displayRank;
	}

	public uint getRawRank()
	{
		uint rankingId = mr.rankingId;
		if (!_character.isExistFixedRanking(rankingId))
		{
			return 0u;
		}
		return _character.getFixedRanking(rankingId).rank;
	}

	public uint getPoint()
	{
		uint rankingId = mr.rankingId;
		if (!_character.isExistFixedRanking(rankingId))
		{
			return 0u;
		}
		return _character.getFixedRanking(rankingId).point;
	}
}
