/*
 * Shows one ranking's header for a character (image, name, description, point, rank) and a paged
 * last-season leaderboard below it. Pages hold _dispCount ranks and start at _baseRank. The lower
 * and higher buttons shift the page by one page. RankListView builds the tasks that fill each
 * page, and Update runs them from _taskQ. The opening page is the one containing the character's
 * rank. The info button queues the point-up-condition dialog on the overlay layer.
 */
using System.Collections;
using UnityEngine;

public class RankingResultListDialog : AbstractDialog<RankingResultListDialogParam>
{
	[SerializeField]
	private RankingImage2D _rankingImage;

	[SerializeField]
	private UILabel _name;

	[SerializeField]
	private UILabel _desc;

	[SerializeField]
	private UILabel _point;

	[SerializeField]
	private UILabel _rank;

	/// <summary>
	/// Ranks per page.
	/// </summary>
	[SerializeField]
	private int _dispCount = 10;

	[SerializeField]
	private Vector2 _offset = Vector2.zero;

	[SerializeField]
	private SavingObjectScrollView _scrollview;

	[SerializeField]
	private int _cellCount;

	[SerializeField]
	private ScrollRankingCharacterSimpleCell _cellPrefab;

	private TaskQueue _taskQ = new TaskQueue();

	/// <summary>
	/// First rank on the current page, starting at 1. With a page of 10, it takes the values 1, 11,
	/// 21 and so on.
	/// </summary>
	private uint _baseRank;

	/// <summary>
	/// Number of participants in the last season's ranking. It is 0 when there is none, and
	/// initDialog can raise it by one.
	/// </summary>
	private uint _curDispJoined;

	private RankListView _rankListView = new RankListView();

	public void onClickLower()
	{
		UIInteractionUtils.clickDecideButtonProc(delegate
		{
			if (!_taskQ.isEmpty)
			{
				return false;
			}
			RankingSeason lastSeason = SingletonBase<DataManager>.getInstance().ranking.getLastSeason();
			// The operands promote to long, so a count below one page gives a negative limit and
			// no next page. For example, with joined 35 and page 10, base 21 moves to 31, but base
			// 31 stays put.
			if (lastSeason.isExistRanking(param.mr.rankingId) && _baseRank <= _curDispJoined - _dispCount)
			{
				uint num = _baseRank + (uint)_dispCount;
				dispRanking(num);
				return true;
			}
			return false;
		});
	}

	public void onClickHighter()
	{
		UIInteractionUtils.clickDecideButtonProc(delegate
		{
			if (!_taskQ.isEmpty)
			{
				return false;
			}
			// For example, base 21 moves to 11 and base 11 moves to 1. Base 1 cannot move up.
			if ((long)_baseRank > _dispCount)
			{
				uint num = _baseRank - (uint)_dispCount;
				dispRanking(num);
				return true;
			}
			return false;
		});
	}

	public void onClickRankingInfo()
	{
		// The first delegate only admits the click when no task is pending.
		UIInteractionUtils.clickDecideButtonProc(() => _taskQ.isEmpty, delegate
		{
			MasterRanking ranking = SingletonBase<DataManager>.getInstance().masterRanking.get(param.mr.rankingId);
			_taskQ.add(new GameMainWaitDialogTask(new RankingPointUpConditionDialogParam(ranking), CameraManager.LAYER.OVERLAY));
		});
	}

	protected override void onEnd()
	{
		base.onEnd();
		// Stops any page load or child-dialog task still pending when the dialog ends.
		_taskQ.forceEnd();
	}

	protected override IEnumerator initDialog()
	{
		Sys.assert(_rankingImage != null, "rankingImage is null.");
		Sys.assert(_name != null, "name is null.");
		Sys.assert(_desc != null, "desc is null.");
		Sys.assert(_point != null, "point is null.");
		Sys.assert(_rank != null, "rank is null.");
		Sys.assert(_scrollview != null, "scrollview is null.");
		Sys.assert(_cellPrefab != null, "cellPrefab is null.");
		// The header uses the character's fixed result for this ranking, or 0s when there is none.
		setRankingInfo(param.mr, param.getDispRank(), param.getPoint());
		initScrollview();
		_curDispJoined = 0u;
		RankingDriver ranking = SingletonBase<DataManager>.getInstance().ranking;
		if (ranking.isExistLastSeason() && ranking.getLastSeason().isExistRanking(param.mr.rankingId))
		{
			_curDispJoined = ranking.getLastSeason().getRanking(param.mr.rankingId).joined;
		}
		uint rank = param.getRawRank();
		if (_curDispJoined <= 0 || rank == 0)
		{
			// With no participants or no raw rank, the list opens just past the last participant,
			// and _curDispJoined also grows by one. For example, joined 0 gives rank 1.
			rank = (_curDispJoined += 1u);
		}
		// Rounds down to the first rank of its page. With page 10, rank 23 gives 21, and rank 36
		// gives 31.
		rank = (uint)Mathf.Max(1f, (float)((long)(rank - 1) / _dispCount * _dispCount + 1));
		dispRanking(rank);
		yield break;
	}

	private void Update()
	{
		_taskQ.execute();
	}

	private void setRankingInfo(MasterRanking mr, uint rank, uint point)
	{
		_rankingImage.set(mr, AbstractRankingImage.TYPE.LARGE);
		_name.text = mr.name;
		_desc.text = mr.desc;
		_point.text = point.ToString();
		_rank.text = ((rank != 0) ? rank.ToString() : SingletonBase<DataManager>.getInstance().masterLocale.get(LocaleDef.RANKING.RANK_NOT_RANKIN).msg);
	}

	private void initScrollview()
	{
		RankingDriver ranking = SingletonBase<DataManager>.getInstance().ranking;
		// The list is given a factory for the fixed-ranking request, accessors for the last
		// season, and readers that return a character's display rank or point for a ranking,
		// falling back to 0 when it has no fixed result.
		_rankListView.init(_scrollview, _cellPrefab, (uint)_cellCount, _offset, () => new NetworkApiRankingGetFixed(), () => ranking.isExistLastSeason(), () => ranking.getLastSeason(), (PlayerCharacter character, uint rankingId) => character.isExistFixedRanking(rankingId) ? character.getFixedRanking(rankingId).displayRank : 0u, (PlayerCharacter character, uint rankingId) => character.isExistFixedRanking(rankingId) ? character.getFixedRanking(rankingId).point : 0u, param.character);
		_rankListView.changeRanking(param.mr.rankingId);
		_scrollview.reposition();
	}

	private void dispRanking(uint baseRank)
	{
		// Clamps 0 to the first rank.
		if (baseRank == 0)
		{
			baseRank = 1u;
		}
		_baseRank = baseRank;
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		// _baseRank updates in any case, but tasks are queued only when the list view accepts the
		// request.
		if (_rankListView.addUpdateCharacterListTasks(tasks, _baseRank, (uint)_dispCount))
		{
			_taskQ.add(tasks);
		}
	}

	/// <summary>
	/// Ignores rankingId and always returns the not-ranked text.
	/// </summary>
	private string getLowestRank(uint rankingId)
	{
		DataManager instance = SingletonBase<DataManager>.getInstance();
		MasterLocaleDriver masterLocale = instance.masterLocale;
		return masterLocale.get(LocaleDef.RANKING.RANK_NOT_RANKIN).msg;
	}
}
