/// <summary>
/// Passes the ranking master record whose conditions the dialog lists.
/// </summary>
public class RankingPointUpConditionDialogParam : AbstractDialogParam
{
	private MasterRanking _ranking;

	public MasterRanking ranking => _ranking;

	public RankingPointUpConditionDialogParam(MasterRanking ranking)
	{
		_ranking = ranking;
	}
}
