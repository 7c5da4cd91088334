/*
 * Grid cell that shows one ranking's medium-size image and ready-made rank text. A click passes
 * the ranking id to the callback given in init; in the result dialog, that scrolls the detail list
 * to the ranking.
 */
using UnityEngine;

public class RankingResultEmblemCell : AbstractScrollObject<RankingResultEmblemCell.Data>
{
	/// <summary>
	/// The rank text arrives already formatted, for example digits plus a suffix or a not-ranked
	/// message.
	/// </summary>
	public class Data
	{
		private MasterRanking _mr;

		private string _rank = string.Empty;

		public MasterRanking mr => _mr;

		public string rank => _rank;

		public Data(MasterRanking mr, string rank)
		{
			_mr = mr;
			_rank = rank;
		}
	}

	[SerializeField]
	private RankingImage2D _rankingImage;

	[SerializeField]
	private UILabel _rank;

	private System.Func<uint, bool> _selectRanking;

	public void init(System.Func<uint, bool> selectRanking)
	{
		_selectRanking = selectRanking;
	}

	public void onClick()
	{
		UIInteractionUtils.clickIconButtonProc(() => _selectRanking(data.mr.rankingId));
	}

	protected override void Start()
	{
		base.Start();
		Sys.assert(_rankingImage != null, "rankingImage is null.");
		Sys.assert(_rank != null, "rank is null.");
	}

	protected override void updateView()
	{
		// Both widgets are rewritten on every refresh.
		_rankingImage.set(data.mr, AbstractRankingImage.TYPE.MIDDLE);
		_rank.text = data.rank;
	}
}
