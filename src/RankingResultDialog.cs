/*
 * Shows one player character's results across all rankings, in two linked scroll views: a grid of
 * rank emblems and a detail list. Arrow buttons and the character icons switch characters. A
 * switch queues tasks: the out-animation plays, the lists are rebuilt, four frames pass, then the
 * in-animation plays. Update runs the queue, and while it holds anything, further switches,
 * opening a ranking's list and closing the dialog are all refused. Clicking an emblem scrolls the
 * detail list to that ranking. Clicking a detail row queues a result-list dialog for it. Avatar
 * icons come from a pool that is cleared when the dialog ends.
 */
using System.Collections;
using UnityEngine;

public class RankingResultDialog : AbstractDialog<RankingResultDialogParam>
{
	/// <summary>
	/// Number of frames the in-transition waits after the lists are rebuilt before the in-animation
	/// starts.
	/// </summary>
	private const int ENTRY_INITIALIZE_WAIT_FRAME = 4;

	[SerializeField]
	private UILabel _charaName;

	[SerializeField]
	private UIButtonCustom _leftButton;

	[SerializeField]
	private UIButtonCustom _rightButton;

	/// <summary>
	/// Index i stands for character id i. selectCharacter always touches the first five entries, so
	/// the array needs at least five.
	/// </summary>
	[SerializeField]
	private UIButtonCustom[] _characterIcons;

	[SerializeField]
	private TweenersPlayer _anim;

	[SerializeField]
	private Vector2 _emblemCellOffset = Vector2.zero;

	[SerializeField]
	private SavingObjectScrollView _emblemScrollview;

	/// <summary>
	/// The emblem view creates W times H cells, with W cells per row.
	/// </summary>
	[SerializeField]
	private int _emblemCellCountW;

	[SerializeField]
	private int _emblemCellCountH;

	[SerializeField]
	private Vector2 _detailCellOffset = Vector2.zero;

	[SerializeField]
	private SavingObjectScrollView _detailScrollview;

	[SerializeField]
	private int _detailCellCount;

	[SerializeField]
	private RankingResultEmblemCell _emblemCellPrefab;

	[SerializeField]
	private RankingResultDetailCell _detailCellPrefab;

	/// <summary>
	/// Textures are keyed "characterCode_rankingId" (see getKey).
	/// </summary>
	private AvatarIconPool _iconPool = new AvatarIconPool();

	/// <summary>
	/// uint.MaxValue is the "no character" value. initDialog replaces it, and changeCharacter
	/// treats it as "no neighbour".
	/// </summary>
	private uint _curCharaId = uint.MaxValue;

	/// <summary>
	/// Runs one step per frame in Update. A non-empty queue is the busy flag checked by every
	/// action.
	/// </summary>
	private TaskQueue _taskQ = new TaskQueue();

	public void onClickPrevCharacter()
	{
		// The player's lookup is passed uncalled. changeCharacter applies it to the current id.
		UIInteractionUtils.clickDecideButtonProc(() => changeCharacter(param.player.getPreCharacterId));
	}

	public void onClickNextCharacter()
	{
		UIInteractionUtils.clickDecideButtonProc(() => changeCharacter(param.player.getNextCharacterId));
	}

	public void onClickCharacter1()
	{
		// Icon buttons 1 to 5 map to character ids 0 to 4.
		onClickCharacterIconProc(0u);
	}

	public void onClickCharacter2()
	{
		onClickCharacterIconProc(1u);
	}

	public void onClickCharacter3()
	{
		onClickCharacterIconProc(2u);
	}

	public void onClickCharacter4()
	{
		onClickCharacterIconProc(3u);
	}

	public void onClickCharacter5()
	{
		onClickCharacterIconProc(4u);
	}

	protected override void onEnd()
	{
		base.onEnd();
		// Releases the pooled avatar textures once the dialog has ended.
		_iconPool.clear();
	}

	protected override IEnumerator initDialog()
	{
		Sys.assert(_charaName != null, "charaName is null.");
		Sys.assert(_leftButton != null, "leftButton is null.");
		Sys.assert(_rightButton != null, "rightButton is null.");
		Sys.assert(_anim != null, "anim is null.");
		Sys.assert(_characterIcons != null, "characterIcon is null.");
		Sys.assert(_emblemScrollview != null, "emblemScrollview is null.");
		Sys.assert(_detailScrollview != null, "rankingScrollview is null.");
		Sys.assert(_emblemCellPrefab != null, "emblemCellPrefab is null.");
		Sys.assert(_detailCellPrefab != null, "detailCellPrefab is null.");
		// Every emblem cell's click is wired to dispTopRanking.
		_emblemScrollview.init<RankingResultEmblemCell.Data, RankingResultEmblemCell>(_emblemCellPrefab.gameObject, (uint)(_emblemCellCountH * _emblemCellCountW), (uint)_emblemCellCountW, UIScrollView.Movement.Vertical, delegate(RankingResultEmblemCell cell, int _)
		{
			cell.init(dispTopRanking);
		});
		// The detail list is a single column, and each row's click is wired to selectRanking.
		_detailScrollview.init<RankingResultDetailCell.Data, RankingResultDetailCell>(_detailCellPrefab.gameObject, (uint)_detailCellCount, 1u, UIScrollView.Movement.Vertical, delegate(RankingResultDetailCell cell, int _)
		{
			cell.init(selectRanking);
		});
		Player player = param.player;
		_curCharaId = param.character.characterId;
		for (int i = 0; i < _characterIcons.Length; i++)
		{
			Sys.assert(_characterIcons[i] != null, "character icon is null.");
			// Only icons for the player's enabled characters are shown.
			_characterIcons[i].gameObject.SetActive(player.getCharacter((uint)i).enabled);
		}
		// The first fill happens immediately, with no out/in animation.
		selectCharacter(_curCharaId);
		// The arrows appear only when there are at least two enabled characters to cycle between.
		bool buttonEnabled = player.getEnableCharaCount() > 1;
		_leftButton.gameObject.SetActive(buttonEnabled);
		_rightButton.gameObject.SetActive(buttonEnabled);
		yield break;
	}

	private void Update()
	{
		_taskQ.execute();
	}

	/// <summary>
	/// Returns false when there is no neighbouring character or the queue is busy. Returns true
	/// once the switch tasks are queued. The result goes back to clickDecideButtonProc.
	/// </summary>
	private bool changeCharacter(System.Func<uint, uint> getCharaId)
	{
		Sys.assert(getCharaId != null, "getCharaId is null.");
		uint num = getCharaId(_curCharaId);
		if (num == uint.MaxValue)
		{
			return false;
		}
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		if (!addChangeCharacterTasks(tasks, num))
		{
			return false;
		}
		_taskQ.add(tasks);
		return true;
	}

	/// <summary>
	/// Rebuilds both lists for a character: one emblem and one detail row per ranking, in display
	/// order. Each row also requests an avatar icon for it.
	/// </summary>
	private void selectCharacter(uint characterId)
	{
		_curCharaId = characterId;
		DataManager instance = SingletonBase<DataManager>.getInstance();
		PlayerCharacter playerCharacter = instance.player.getMine().getPlayerCharacter(characterId);
		MasterRankingDriver masterRanking = instance.masterRanking;
		MasterLocaleDriver masterLocale = instance.masterLocale;
		RankingSeason lastSeason = instance.ranking.getLastSeason();
		_charaName.text = playerCharacter.name;
		for (int i = 0; i < 5; i++)
		{
			// Marks only the icon whose index equals characterId as selected.
			_characterIcons[i].selected = ((int)characterId == i);
		}
		_emblemScrollview.clear();
		_detailScrollview.clear();
		for (int j = 0; j < masterRanking.getAllSortedDispId().Count; j++)
		{
			MasterRanking ranking = masterRanking.getAllSortedDispId()[j];
			uint point = 0u;
			uint displayRank = 0u;
			// Without a fixed result, point and displayRank stay 0, and 0 means "not ranked in".
			if (playerCharacter.isExistFixedRanking(ranking.rankingId))
			{
				AbstractCharacter.MyRanking fixedRanking = playerCharacter.getFixedRanking(ranking.rankingId);
				point = fixedRanking.point;
				displayRank = fixedRanking.displayRank;
			}
			// For example, displayRank 0 gives the not-ranked text, and the grade comes from
			// getByRank(lastSeason, 0). displayRank 12 gives "12".
			RankingResultDetailCell.Data data = new RankingResultDetailCell.Data(ranking, point, getDispRank(displayRank), RankingGrade.getByRank(lastSeason, displayRank));
			// The emblem label is the rank text plus the localized number suffix.
			_emblemScrollview.addData(new RankingResultEmblemCell.Data(ranking, (getDispRank(displayRank) ?? "") + masterLocale.get(LocaleDef.RANKING.NUMBER_CHAR).msg), _emblemCellOffset);
			_detailScrollview.addData(data, _detailCellOffset);
			string key = getKey(playerCharacter, ranking);
			AbstractCharacter.Avatar avatar = MasterAvatarDriver.createAvatarByRank(playerCharacter.avatar, lastSeason, ranking.rankingId, displayRank);
			// The callback captures this iteration's data, so each texture lands on its own row.
			// The reposition then refreshes the visible cells.
			_iconPool.create(key, avatar, delegate(Texture tex)
			{
				if (data != null)
				{
					data.charaIcon = tex;
					_detailScrollview.reposition();
				}
			});
		}
		// After a rebuild, both views return to their start and lay out their new cells.
		_emblemScrollview.resetPosition();
		_emblemScrollview.reposition();
		_detailScrollview.resetPosition();
		_detailScrollview.reposition();
	}

	private bool dispTopRanking(uint rankingId)
	{
		// Finds the detail row whose ranking id matches and scrolls it to the top. The
		// null-conditional skips empty entries. It always reports true.
		_detailScrollview.top(_detailScrollview.findIndex<RankingResultDetailCell.Data, RankingResultDetailCell>((RankingResultDetailCell.Data data) => data?.mr.rankingId == rankingId));
		return true;
	}

	private bool selectRanking(uint rankingId)
	{
		// Refused while a switch or another dialog task is pending.
		if (!_taskQ.isEmpty)
		{
			return false;
		}
		DataManager instance = SingletonBase<DataManager>.getInstance();
		MasterRanking ranking = instance.masterRanking.get(rankingId);
		PlayerCharacter character = instance.player.getMine().getPlayerCharacter(_curCharaId);
		// The list dialog is queued, so it runs through Update and keeps the queue busy until its
		// task completes.
		_taskQ.add(new GameMainWaitDialogTask(new RankingResultListDialogParam(ranking, character)));
		return true;
	}

	private string getDispRank(uint rank)
	{
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		// Rank 0 gives the localized not-ranked text. Any other rank gives its digits, so 7 gives
		// "7".
		if (rank == 0)
		{
			return masterLocale.get(LocaleDef.RANKING.RANK_NOT_RANKIN).msg;
		}
		return rank.ToString();
	}

	private string getKey(PlayerCharacter character, MasterRanking ranking)
	{
		// For example, characterCode 12 and rankingId 3 give "12_3", which stays unique per
		// character and ranking.
		return character.characterCode + "_" + ranking.rankingId;
	}

	private bool addFrameInTasks(TaskSystem.Tasks tasks)
	{
		if (!_taskQ.isEmpty)
		{
			return false;
		}
		// A fresh counter for each task list. The first task returns CONTINUE on its first three
		// runs and SUCCESS on the fourth.
		int entryInitWaitFrame = 0;
		tasks.Add(new Task(null, delegate
		{
			entryInitWaitFrame++;
			return (entryInitWaitFrame >= ENTRY_INITIALIZE_WAIT_FRAME) ? TaskSystem.RESULT.SUCCESS : TaskSystem.RESULT.CONTINUE;
		}));
		// The second task starts the in-animation and finishes when it ends.
		tasks.Add(new Task(delegate
		{
			_anim.playStartTweenerList();
		}, () => _anim.isStartTweenerListEnded() ? TaskSystem.RESULT.SUCCESS : TaskSystem.RESULT.CONTINUE));
		return true;
	}

	private bool addFrameOutTasks(TaskSystem.Tasks tasks)
	{
		if (!_taskQ.isEmpty)
		{
			return false;
		}
		// Starts the out-animation and finishes when it ends.
		tasks.Add(new Task(delegate
		{
			_anim.playEndTweenerList();
		}, () => _anim.isEndTweenerListEnded() ? TaskSystem.RESULT.SUCCESS : TaskSystem.RESULT.CONTINUE));
		return true;
	}

	private void onClickCharacterIconProc(uint characterId)
	{
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		// addChangeCharacterTasks fills the task list, and its result is handed to
		// clickIconButtonProc. The second delegate puts the filled list on the queue.
		UIInteractionUtils.clickIconButtonProc(() => addChangeCharacterTasks(tasks, characterId), delegate
		{
			_taskQ.add(tasks);
		});
	}

	/// <summary>
	/// The order is: out-animation, then the rebuild through selectCharacter, then the frame wait
	/// and in-animation. The lists therefore change while the frame is hidden. Returns false when
	/// the queue is busy.
	/// </summary>
	private bool addChangeCharacterTasks(TaskSystem.Tasks tasks, uint characterId)
	{
		if (!_taskQ.isEmpty)
		{
			return false;
		}
		if (!addFrameOutTasks(tasks))
		{
			return false;
		}
		tasks.Add(new Task(delegate
		{
			selectCharacter(characterId);
		}));
		if (!addFrameInTasks(tasks))
		{
			return false;
		}
		return true;
	}

	protected override bool close(System.Action callback = null)
	{
		// Closing is refused during a transition or while a queued dialog task is pending.
		if (!_taskQ.isEmpty)
		{
			return false;
		}
		return base.close(callback);
	}
}
