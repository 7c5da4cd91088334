/*
 * Fills a vertical ranking scroll view for one character and one ranking id, taking the API
 * object, the season and rank and point lookups from delegates passed to init.
 * addUpdateCharacterListTasks queues a network fetch, then a task that rebuilds the rows from the
 * current season's ranking, adds the character's own row when it is unranked, and centres on that
 * row. changeCharacer and changeRanking set the state that these tasks and each cell's rank
 * callback read, so the ranking used is whichever id changeRanking last stored.
 */
using UnityEngine;
using static TaskSystem;

public class RankListView
{
	/// <summary>
	/// The caller supplies the API object, the season and the per-character rank and point values;
	/// this class only arranges the rows.
	/// </summary>
	public delegate AbstractNetworkApiRankingGet	GetApi();
	public delegate bool							IsExistSeason();
	public delegate RankingSeason					GetSeason();
	public delegate uint							GetRank(PlayerCharacter character, uint rankingId);
	public delegate uint							GetPoint(PlayerCharacter character, uint rankingId);
	/// <summary>
	/// Optional; when set, it receives the character's own display rank and point if the character
	/// appears among the fetched rows.
	/// </summary>
	public delegate void							SetRank(uint rankingId, RankingDialog.RankInfo rankInfo);
	
	private SavingObjectScrollView						_scrollview;
	/// <summary>
	/// Passed with every row added to the scroll view.
	/// </summary>
	private Vector2										_offset = Vector2.zero;
	private GetApi										_getApi;
	private IsExistSeason								_isExistSeason;
	private GetSeason									_getSeason;
	private GetRank										_getRank;
	private GetPoint									_getPoint;
	private SetRank										_setRank;
	private PlayerCharacter								_character;
	private uint										_rankingId;
	
	public void init
	(
		SavingObjectScrollView			scrollview,
		ScrollRankingCharacterSimpleCell cellPrefab,
		uint							cellCount,
		Vector2							offset,
		GetApi							getApi,
		IsExistSeason					isExistSeason,
		GetSeason						getSeason,
		GetRank							getRank,
		GetPoint						getPoint,
		PlayerCharacter					character,
		SetRank							setRank = null
	)
	{
		_scrollview		= scrollview;
		_offset			= offset;
		_getApi			= getApi;
		_isExistSeason	= isExistSeason;
		_getSeason		= getSeason;
		_getRank		= getRank;
		_getPoint		= getPoint;
		_setRank		= setRank;
		// Cell callbacks read _character when they are invoked, not when they are created, so
		// storing the character after the scroll view is set up still reaches them.
		initScrollview(cellPrefab, cellCount);
		changeCharacer(character);
	}
	
	public void changeCharacer(PlayerCharacter character)
	{
		_character = character;
	}
	
	public void changeRanking(uint rankingId)
	{
		_rankingId = rankingId;
	}
	
	public bool addUpdateCharacterListTasks(TaskSystem.Tasks tasks, uint startRank, uint dispCount)
	{
		TaskQueue apiTaskQ = new TaskQueue();
		
		// For example, startRank 1 and dispCount 50 give endRank 51; the API range and the
		// unranked check below both use this value.
		uint endRank = startRank + dispCount;
		
		var api = _getApi();
		api.ranking	= DataManager.getInstance().masterRanking.get(_rankingId);
		api.startRank = startRank;
		api.endRank = endRank;
		// The rebuild task is queued after the fetch task in the same queue.
		apiTaskQ.add(new NetworkApiTask(api));
		
		apiTaskQ.add(new Task(
			() =>
			{
				// If no season exists or the season lacks this ranking, nothing is cleared and the
				// old rows stay.
				if(_isExistSeason())
				{
					RankingSeason season = _getSeason();
					if(season.isExistRanking(_rankingId))
					{
						Ranking ranking	= season.getRanking(_rankingId);
						var ranks = ranking.getRanks(startRank, dispCount);
						
						clear();
						
						ranks.ForEach(rank =>
						{
							// Null entries in the returned ranks are skipped and produce no row.
							if(rank == null)
							{
								return;
							}
							
							addData(new ScrollRankingCharacterSimpleCell.Data(_rankingId, rank.characterCode, rank.characterName, rank.displayRank, rank.point));
							
							// Reports the character's own rank only when a callback was given and
							// the character codes match.
							if(_setRank != null && rank.characterCode == _character.characterCode)
							{
								_setRank(_rankingId, new RankingDialog.RankInfo(rank.displayRank, rank.point));
							}
						});
						
						// When the range reaches past the joined count and the character has zero
						// points, an extra row with display rank 0 is added. For example, ranks 1
						// to 50 give endRank 51, and 50 > 30 joined.
						if(endRank - 1 > ranking.joined && _getPoint(_character, _rankingId) == 0)
						{
							addData(new ScrollRankingCharacterSimpleCell.Data(_rankingId, _character.characterCode, _character.name, 0, _getPoint(_character, _rankingId)));
						}
						
						// A DummyData row is always appended last, after the real rows.
						addData(new ScrollRankingCharacterSimpleCell.DummyData());
						
						// The position is reset and the layout rebuilt before searching for the
						// character's row to centre on.
						resetPosition();
						reposition();
						
						// findIndex returns -1 when the character has no row, and then the view is
						// not centred.
						int idx = _scrollview.findIndex<ScrollRankingCharacterSimpleCell.IData, ScrollRankingCharacterSimpleCell>(a => a.characterCode == _character.characterCode);
						if(idx != -1)
						{
							center(idx);
						}
					}
				}
			}
		));
		
		tasks.Add(apiTaskQ);
		
		// Always returns true; the work happens later, when the caller runs the queued tasks.
		return true;
	}
	
	public void clear()
	{
		_scrollview.clear();
	}
	
	private void initScrollview(ScrollRankingCharacterSimpleCell cellPrefab, uint cellCount)
	{
		// Sets up a vertical list of cellCount cells. Each cell gets a closure that asks _getRank
		// for the current character and ranking id when called, so later change calls affect
		// existing cells.
		_scrollview.init<ScrollRankingCharacterSimpleCell.IData, ScrollRankingCharacterSimpleCell>(cellPrefab.gameObject, cellCount, 1, UIScrollView.Movement.Vertical, (cell, i) =>
		{
			cell.init(() => { return _getRank(_character, _rankingId); });
		}, true);
	}
	
	private void addData(ScrollRankingCharacterSimpleCell.IData data)
	{
		_scrollview.addData(data, _offset);
	}
	
	private void reposition()
	{
		_scrollview.reposition();
	}
	
	private void resetPosition()
	{
		_scrollview.resetPosition();
	}
	
	private void center(int idx)
	{
		_scrollview.center(idx);
	}
}
