/*
 * Runs the ranking board screen. It passes back, left and right navigation to the scene object. It
 * creates name icons that follow character avatars, with a check mark when the character's ranking
 * is the one the player has already received. It runs the master medal flow as groups of dialog
 * tasks on a queue, and Update advances that queue every frame. init must supply the
 * received-ranking delegate before any icon is created or any character is selected. The left and
 * right button references exist only after their prefabs have passed through onCreatedPrefab.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class RankingBoardUI : AbstractUIRoot
{
	public override AbstractMasterUIButtonStateBase.TYPE uiType { get { return AbstractMasterUIButtonStateBase.TYPE.RANKING_BOARD; } }

// フィールド -------------------------------------------------------

	private const uint RANK_TOP = 1;					// 一位のランキングID
	private const int CELL_COUNT = 5;					// キャラを配置する場所の数

	[SerializeField]
	private RankingBoardScene _scene = null;			// レイアウト情報
	[SerializeField]
	private GameObject _iconRoot = null;				// アイコンのルート
	[SerializeField]
	Button[] _buttons = null;							// ボタン

	/// <summary>
	/// Returns the ranking ID whose medal the player currently holds. selectCharacter reads 0 as
	/// "none received yet" and any other value as the medal to exchange.
	/// </summary>
	private Func<uint> _getReceivedRankingId = null;	// 獲得済みランキングIDを取得するデリゲート

	/// <summary>
	/// Holds queued dialog task groups, which Update executes every frame. Character clicks are
	/// only offered while it is empty, so a second selection cannot start while dialogs are still
	/// pending.
	/// </summary>
	private TaskQueue _taskQ = new TaskQueue(null, null);
	/// <summary>
	/// Every created prefab that implements IRankingBoardUIObject is appended here by
	/// onCreatedPrefab.
	/// </summary>
	private List<IRankingBoardUIObject> _uiObjs = new List<IRankingBoardUIObject>();

	/// <summary>
	/// Stays null until onCreatedPrefab sees the matching button prefab, so setButtonDisp must not
	/// run before both buttons exist.
	/// </summary>
	private RankingBoardUIRightButton _rightButton = null;
	private RankingBoardUILeftButton _leftButton = null;

// プロパティ -------------------------------------------------------

// メソッド -------------------------------------------------------

	public void	init(Func<uint> getReceivedRankingId)
	{
		// The base class is initialised first, then the delegate is stored. createIcon and
		// selectCharacter both call the delegate.
		base.init();

		_getReceivedRankingId = getReceivedRankingId;
	}

	public override void end()
	{
		base.end();

		// Ending the queue here stops dialog tasks that are still pending from running after the
		// UI has ended.
		_taskQ.end();
	}

	public bool moveToRankersUnionBase()
	{
		// Each move method returns the scene's result. The button click handlers hand that bool to
		// the shared click helper.
		return _scene.moveToRankersUnionBase();
	}

	public bool moveLeft()
	{
		return _scene.moveLeft();
	}

	public bool moveRight()
	{
		return _scene.moveRight();
	}

	public void setButtonDisp(bool dispLeft, bool dispRight)
	{
		// Both button fields must already be set by onCreatedPrefab, or this dereferences null.
		_leftButton.setButtonDisp(dispLeft);
		_rightButton.setButtonDisp(dispRight);
	}

	public RankingBoardUIIcon createIcon(RankingBoardCharacter character, GameObject avatar, GameObject iconPrefab)
	{
		var obj = Instantiate(iconPrefab) as GameObject;
		// Passing false as worldPositionStays keeps the prefab's local layout under the icon root
		// instead of its world placement.
		obj.transform.SetParent(_iconRoot.transform, false);
		var icon = obj.GetComponent<RankingBoardUIIcon>();

		// The check mark shows when the IDs match. For example, a received ID of 3 with a
		// character ranking of 3 shows the check, while a ranking of 4 hides it.
		icon.init(character.character, avatar, character.ranking.rankingId == _getReceivedRankingId());

		return icon;
	}

	public void onClickCharacter(RankingBoardCharacter charaCtrl) {
		// Hands the shared click helper the queue-empty test and the selection call, with the tab
		// sound. While any dialog task is queued, _taskQ.isEmpty is false.
		UIInteractionUtils.clickIconButtonProc(
			() => _taskQ.isEmpty,
			() => selectCharacter(charaCtrl),
			null,
			SoundDef.SE_COMMON.TAB_BUTTON,
			SoundDef.SE_COMMON.INVALID,
			SoundDef.SE_COMMON.INVALID
		);
	}

	/// <summary>
	/// Returns true only when a receive or exchange confirmation was queued. It returns false when
	/// no delegate is set, when no medal item matches the ranking, or when medal receipt is
	/// disabled; in that last case a notice dialog is still queued.
	/// </summary>
	public bool	selectCharacter(RankingBoardCharacter charaCtrl)
	{
		if (_getReceivedRankingId == null) { return false; }

		// Looks up the master medal item whose ranking-ID effect parameter equals this character's
		// ranking.
		var targetItem = findMasterMedal(charaCtrl.ranking.rankingId);
		if (targetItem == null) { return false; }

		TaskSystem.Tasks taskSys = new TaskSystem.Tasks();

		// マスターメダルをもらったことがある場合
		if (!DataManager.getInstance().player.getMine().isEnabledMedalReceive)
		{
			// Only the notice dialog is queued, and no receive or exchange step follows.
			addMasterMedalReceivedDialogTasks(taskSys);
			_taskQ.add(taskSys);
			return false;
		}

		// まだマスターメダルをもらっていない場合
		if (_getReceivedRankingId() == 0)
		{
			// Only the OK callback builds the second group, which holds the scene's receive tasks
			// followed by the obtained-medal dialog. It enqueues that group when OK is pressed, so
			// it runs after the confirmation. Cancel passes null and queues nothing more.
			addGetMasterMedalConfirmDialogTasks(taskSys, targetItem.itemId, charaCtrl,
				() =>
				{
					TaskSystem.Tasks subTaskSys = new TaskSystem.Tasks();
					_scene.addReceiveMasterMedalTasks(subTaskSys, charaCtrl.ranking);
					addGetMasterMedalDialogTasks(subTaskSys, charaCtrl.character, targetItem);
					_taskQ.add(subTaskSys);
				},
				null
			);
		}
		// つけ変える場合
		else
		{
			// This branch is taken when the received ID is nonzero. It mirrors the receive branch
			// but uses the scene's exchange tasks, so the held medal is swapped for this ranking's
			// medal.
			addExchangeMAsterMedalConfirmDialogTasks(taskSys, targetItem.itemId, charaCtrl,
				() =>
				{
					TaskSystem.Tasks subTaskSys = new TaskSystem.Tasks();
					_scene.addExchangeMasterMedalTasks(subTaskSys, charaCtrl.ranking);
					addGetMasterMedalDialogTasks(subTaskSys, charaCtrl.character, targetItem);
					_taskQ.add(subTaskSys);
				},
				null
			);
		}

		// The confirmation group is queued here. The follow-up group enters the queue only from
		// inside the OK callback.
		_taskQ.add(taskSys);

		return true;
	}

	// ボタンの状態をセットする
	public override void setButtonState(AbstractMasterUIButtonStateBase data)
	{
		// Casts the generic state to the ranking board's state type and applies it to the
		// serialized _buttons by key.
		setButtonState<MasterRankingBoardUIButtonState.BUTTON, MasterRankingBoardUIButtonState, Button>(
			data as MasterRankingBoardUIButtonState, _buttons
		);
	}
	
	public override void setButtonSelectionIcon(AbstractMasterUIButtonStateBase data, Action<CommonSelectionTargetIcon> onEnd)
	{
		// Same cast as setButtonState; onEnd is passed through to the selection icon creation.
		instantiateSelectionIcons<MasterRankingBoardUIButtonState.BUTTON, MasterRankingBoardUIButtonState, Button>(
			data as MasterRankingBoardUIButtonState, _buttons, onEnd
		);
	}

	public override void	onCreatedPrefab(AbstractPrefab obj)
	{
		// 生成されたオブジェクトのが特殊だった時の処理
		var uiObj = obj as IRankingBoardUIObject;
		// Any ranking board UI object is recorded, whatever its concrete type.
		if (uiObj != null) { _uiObjs.Add(uiObj); }

		// Each as-cast yields null for other types, and both overloads ignore null, so only a
		// right or left button updates its field. A later button of the same type replaces an
		// earlier one.
		initUiObj(obj as RankingBoardUIRightButton);
		initUiObj(obj as RankingBoardUILeftButton);
	}

	protected override void Start(){
		base.Start();

		Sys.assert(_scene != null, "scene is null.");
		Sys.assert(_iconRoot != null, "iconRoot is null.");
	}

	protected override void Update(){
		// The base update runs first; then the task queue advances one step each frame.
		base.Update();

		// タスクキューを処理
		_taskQ.execute();
	}

	/// <summary>
	/// Builds a two-button confirmation. The body format receives the ranking name as {0} and the
	/// character name as {1}. The right button runs okCB and the left button runs noCB.
	/// </summary>
	private void addGetMasterMedalConfirmDialogTasks(TaskSystem.Tasks tasks, uint itemId, RankingBoardCharacter charaCtrl, Action okCB, Action noCB)
	{
		var masterLoc = DataManager.getInstance().masterLocale;
		var dialogParam = new GetMasterMedalConfirmDialogParam(itemId);

		dialogParam.titleLabel = masterLoc.get(LocaleDef.RANKING_BOARD.M0380).msg;

		dialogParam.contentLabel = string.Format
		(
			masterLoc.get(LocaleDef.RANKING_BOARD.M0381).msg,
			charaCtrl.ranking.name,
			charaCtrl.character.name
		);

		dialogParam.rightButton.label = masterLoc.get(LocaleDef.COMMON.M0126).msg;
		dialogParam.rightButton.callback = okCB;

		dialogParam.leftButton.label = masterLoc.get(LocaleDef.COMMON.M0062).msg;
		dialogParam.leftButton.callback = noCB;

		tasks.Add(new GameMainWaitDialogTask(dialogParam));
	}

	/// <summary>
	/// Same dialog layout as the receive confirmation, but with the exchange title and body text.
	/// </summary>
	private void addExchangeMAsterMedalConfirmDialogTasks(TaskSystem.Tasks tasks, uint itemId, RankingBoardCharacter charaCtrl, Action okCB, Action noCB)
	{
		var masterLoc = DataManager.getInstance().masterLocale;
		var dialogParam = new GetMasterMedalConfirmDialogParam(itemId);

		dialogParam.titleLabel = masterLoc.get(LocaleDef.RANKING_BOARD.M0382).msg;

		dialogParam.contentLabel = string.Format
		(
			masterLoc.get(LocaleDef.RANKING_BOARD.M0383).msg,
			charaCtrl.ranking.name,
			charaCtrl.character.name
		);

		dialogParam.rightButton.label = masterLoc.get(LocaleDef.COMMON.M0126).msg;
		dialogParam.rightButton.callback = okCB;

		dialogParam.leftButton.label = masterLoc.get(LocaleDef.COMMON.M0062).msg;
		dialogParam.leftButton.callback = noCB;

		tasks.Add(new GameMainWaitDialogTask(dialogParam));
	}

	/// <summary>
	/// Builds the obtained-item dialog that shows this medal item.
	/// </summary>
	private	void	addGetMasterMedalDialogTasks(TaskSystem.Tasks tasks, AbstractCharacter character, MasterItem item)
	{
		var locale = DataManager.getInstance().masterLocale;
		var dialogParam = new TreasureGetDialogParam();

		var treasure = new Treasure();
		treasure.setTreasure(Treasure.TYPE.ITEM, item.itemId, Treasure.RANK.C, 1, 0);
		dialogParam.treasure = treasure;

		dialogParam.titleLabel = locale.get(LocaleDef.RANKING_BOARD.M0386).msg;

		// The medal's ranking-ID effect parameter selects a master ranking entry. Its name is
		// joined directly to the character name, with no separator, to form the body text.
		var chara = DataManager.getInstance().masterRanking.get((uint)item.effectParams[(int)MasterItem.EFFECT_PARAM_IDX.MASTER_MEDAL_RANKING_ID]);

		dialogParam.contentLabel = chara.name + character.name;

		dialogParam.button.label = locale.get(LocaleDef.COMMON.M0063).msg;

		tasks.Add(new GameMainWaitDialogTask(dialogParam));
	}

	private	void	addMasterMedalReceivedDialogTasks(TaskSystem.Tasks tasks)
	{
		// A single-button notice that tells the player a master medal can no longer be received.
		var dialogParam = new CommonDialogSingleButtonParam();
		var locale = DataManager.getInstance().masterLocale;

		dialogParam.titleLabel = locale.get(LocaleDef.RANKING_BOARD.M0387).msg;

		dialogParam.contentLabel = locale.get(LocaleDef.RANKING_BOARD.M0388).msg;

		dialogParam.button.label = locale.get(LocaleDef.COMMON.M0063).msg;

		tasks.Add(new GameMainWaitDialogTask(dialogParam, null, true, false));
	}
	
	/// <summary>
	/// The two overloads let onCreatedPrefab pass the result of an as-cast straight in; a null from
	/// a failed cast leaves the field unchanged.
	/// </summary>
	private void	initUiObj(RankingBoardUIRightButton rightButton)
	{
		if (rightButton == null) { return; }

		_rightButton = rightButton;
	}

	private void initUiObj(RankingBoardUILeftButton leftButton)
	{
		if (leftButton == null) { return; }

		_leftButton = leftButton;
	}

	private MasterItem	findMasterMedal(uint rankingId)
	{
		// Scans every master medal item in turn. The first item whose ranking-ID parameter matches
		// wins, so a duplicate later in the list is never chosen. The method returns null when
		// none match.
		var items = DataManager.getInstance().masterItem.findEffType(MasterItem.EFFECT_TYPE.MASTER_MEDAL);

		foreach (var item in items)
		{
			if (item.effectParams[(int)MasterItem.EFFECT_PARAM_IDX.MASTER_MEDAL_RANKING_ID] != rankingId) { continue; }

			return item;
		}

		return null;
	}

// クラス -------------------------------------------------------

	[System.Serializable]
	private class Button : AbstractUIRoot.IButton<MasterRankingBoardUIButtonState.BUTTON>
	{
		/// <summary>
		/// Pairs a button-state key with its UIButtonCustom in the inspector, so setButtonState can
		/// find each button by key.
		/// </summary>
		public MasterRankingBoardUIButtonState.BUTTON key { get { return _key; } }
		[SerializeField]
		private MasterRankingBoardUIButtonState.BUTTON _key = default(MasterRankingBoardUIButtonState.BUTTON);

		public UIButtonCustom button { get { return _button; } }
		[SerializeField]
		private UIButtonCustom _button = null;
	}
}
