/*
 * Plays the sequence shown after a player gets losts from an enemy. The dialog reveals the newly
 * got losts of one series cell by cell, then shows the completion reward if the series is
 * complete, waits for a tap, and opens the reward card dialog. The state machine and the task
 * queue both run in Update. Taps on the mask skip the reveal, end the tap wait or close the
 * dialog, depending on the state. Both buttons stay disabled until the reward step ends, either at
 * once or through the card dialog's end callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


//--------------------------------------------------------
// ロストアーカイブ(敵から入手)
// パーツ表示　→　コンプ表示　→　報酬カード表示
//--------------------------------------------------------
public class LostArchiveDialogEnemy : AbstractDialog<LostArchiveDialogEnemyParam>
{
	private enum STATE
	{
		PRE_START,
		START,
		DISP_PIECE,
		DISP_COMP,
		TAP_WAIT,
		DISP_REWORD,
		END
	}

	/// <summary>
	/// Number of cells the reveal walks through; reaching it ends the piece display.
	/// </summary>
	const int NOISE_CELL_INDEX_MAX = 4;

	[SerializeField]
	UILabel									_labelLostName = null;			// ロストシリーズ名
	[SerializeField]
	UILabel									_labelCompLost = null;			// パーツ数
	[SerializeField]
	LostArchivePanel				_lostIconMain = null;				// ロストアイコン
	[SerializeField]
	float										_startDelay = 0f;						// イベント開始までの時間
	[SerializeField]
	float										_interval = 0f;						// ロスト出現毎の時間
	[SerializeField]
	float										_compInterval = 0f;				// コンプまでの間
	[SerializeField]
	UILabel									_rewardName = null;					// 報酬名
	[SerializeField]
	UILabel									_labelCount = null;					// カウント
	[SerializeField]
	TweenersPlayer					_rewardGetTpl = null;				// 報酬獲得　パターン
	[SerializeField]
	TweenersPlayer					_compLabelTpl = null;				// ロストシリーズパーツ表示パターン
	[SerializeField]
	Transform								_treasureIconParent = null;	// ロストシリーズアイテム
	[SerializeField]
	TreasureIcon						_treasureIconPrefab = null;	// ロストシリーズアイテム
	[SerializeField]
	UIButtonCustom					_rewardDetail = null;				// 報酬詳細ボタン
	[SerializeField]
	UIButtonCustom					_buttonClose = null;				// 閉じるボタン

	TreasureIcon						_treasureIcon = null;
	FSMSystem								_state = new FSMSystem();

	Treasure								_rewardData = null;
	List<MasterSeriesLost>	_seriesLosts = new List<MasterSeriesLost>();	// ロストシリーズ内のロスト取得状況

	TaskQueue								_taskQ = new TaskQueue();

	/// <summary>
	/// Time spent in START, compared with _startDelay.
	/// </summary>
	float										_animCnt = 0f;
	/// <summary>
	/// Time since the last reveal, compared with _interval and later with _compInterval;
	/// releaseLost resets it.
	/// </summary>
	float										_intervalCnt = 0;
	/// <summary>
	/// _curIndex and _curDispIndex go up together in both branches of releaseLost, so they stay
	/// equal.
	/// </summary>
	uint										_curIndex = 0;								// ロストライブを取得したかどうかのカウント
	uint										_curDispIndex = 0;						// ロスト表示のカウント
	LostSeries							_series = null;
	/// <summary>
	/// Set by the first reveal, so the START loop stops once one new lost is shown.
	/// </summary>
	bool										_isStartDisp = false;
	bool										_isEndGetDialog = false;			// 入手ダイアログ終了したかのフラグ
	bool										_tapWait = false;						// タップ待ちフラグ

	/// <summary>
	/// Polled in PRE_START; the sequence starts only once it returns false.
	/// </summary>
	Func<bool>							_checkSceneRunTask;

	//---------------------------------------------------------------------

	public void onClickRewardButton()
	{
		// The button acts only while the task queue is empty, so no second info dialog can be
		// queued behind a running one.
		UIInteractionUtils.clickIconButtonProc(
			() => { return _taskQ.isEmpty; },
			() =>
			{
				// Cards open the card info dialog with the item cast to MasterCard; every other
				// type opens the generic treasure info dialog.
				if(_rewardData.item.treasureType == Treasure.TYPE.CARD)
				{
					_taskQ.add(
						new GameMainWaitDialogTask(
							new MasterCardInfoDialogParam(_rewardData.item as MasterCard)
						)
					);
				}
				else
				{
					_taskQ.add(
						new GameMainWaitDialogTask(
							new TreasureInfoDialogParam(_rewardData.item)
						)
					);
				}
			},
			null,
			SoundDef.SE_COMMON.TAP_COMMAND,
			SoundDef.SE_COMMON.WINDOW_CLOSE,
			SoundDef.SE_COMMON.WINDOW_CLOSE
		);
	}

	//-------------------------------------------------------------
	// ダイアログ終了
	//-------------------------------------------------------------
	protected override void onEnd()
	{
		base.onEnd();
		_lostIconMain.resetIcon();
		// Runs the tutorial for this timing after the dialog has ended.
		SingletonBaseWithGameObject<NewTutorialManager>.getInstance().execTutorial(NewTutorialDef.TIMING.EVENT_GET_ALL_IMAGE_ENEMY);
	}

	public void onClickMask()
	{
		// Once the reward step is done, a tap closes the dialog. Before that, a tap either
		// releases the tap wait or skips the reveal. In PRE_START, DISP_COMP and DISP_REWORD it
		// does nothing.
		if(_isEndGetDialog)
		{
			onClickClose();
		}
		else
		{
			if(_state.curState == (int)STATE.TAP_WAIT)
			{
				_tapWait = true;
			}
			else if(_state.curState == (int)STATE.DISP_PIECE ||
							_state.curState == (int)STATE.START)
			{
				skipPieceDisp();
			}
		}
	}

	//------------------------------------------------------
	void Awake()
	{
		Sys.assert(_treasureIconParent != null, "treasureIconParent is null.");
		Sys.assert(_treasureIconPrefab != null, "treasureIconPrefab is null.");

		// The reward icon is made once per dialog object; SetParent with false keeps the prefab's
		// local layout under the parent.
		GameObject obj = UnityEngine.Object.Instantiate(_treasureIconPrefab.gameObject) as GameObject;
		obj.transform.SetParent(_treasureIconParent, false);

		_treasureIcon = obj.GetComponent<TreasureIcon>();
		Sys.assert(_treasureIcon != null, "treasureIcon is null.");
	}

	protected override IEnumerator initDialog()
	{
		Sys.assert(_labelLostName != null, "label LostName is null.");
		Sys.assert(_labelCompLost != null, "_label CompLost is null.");
		Sys.assert(_lostIconMain != null, "lost Icon Main is null.");
		Sys.assert(_rewardName != null, "reward Name is null.");
		Sys.assert(_rewardGetTpl != null, "reward GetTpl is null.");
		Sys.assert(_compLabelTpl != null, "_comp LabelTpl is null.");
		Sys.assert(_rewardDetail != null, "reward Detail is null.");
		Sys.assert(_labelCount != null, "label Count is null.");
		Sys.assert(_buttonClose != null, "buttonClose is null.");

		Player player = SingletonBase<DataManager>.getInstance().player.getMine();
		MasterLostDriver ml = SingletonBase<DataManager>.getInstance().masterLost;

		MasterLostDriver lostDriver = SingletonBase<DataManager>.getInstance().masterLost;
		MasterSeries series = lostDriver.getSeries(param.seriesId);
		List<MasterSeriesLost> seriesLostList = ml.getLostWithSeries(series.seriesId);

		// ロストシリーズ名
		string lostName = seriesLostList[0].name;
		lostName = lostName.Substring(0, lostName.Length - 1);
		_labelLostName.text = lostName;

		// シリーズ名
		_labelCompLost.text = series.name;

		_checkSceneRunTask = param.checkRunSceneTask;

		// ロストアイコン生成
		_lostIconMain.playNoise();
		_lostIconMain.setCursolActive(false);
		_lostIconMain.setLineBoxActive(true);
		// The icon is built from the newly got losts in param.lostList, so the reveal can uncover
		// them.
		_lostIconMain.setIcon(param.seriesId, true, param.lostList);

		_seriesLosts = ml.getLostWithSeries(series.seriesId);

		// ロストアーカイブの仕様を変更
		// シリーズ内ランダムではなく、獲得番号順に表示
		// ソートを行う
		_seriesLosts.Sort((MasterSeriesLost a, MasterSeriesLost b) =>
		{
			// Sorting ascending by lostId makes cell order match index order in releaseLost.
			return (int)(a.lostId - b.lostId);
		});


		// 報酬情報
		_rewardData = new Treasure();
		// The reward shown is built from the series' reward type, id and count.
		_rewardData = Gift.exchangeGiftToTreasure(series.rewardType, series.rewardId, series.rewardNum);
		_rewardName.text = _rewardData.item.name;
		_labelCount.text = "×" + series.rewardNum.ToString();
		_series = player.getLostSeries(series.seriesId);

		// 最初は非表示で
		_rewardGetTpl.gameObject.SetActive(false);
		// 魔法カードにするとサムネイルとなり、
		// 他のテクスチャとサイズが変わってしまうので
		// 魔法カードでサイズ変更を行わないようにする
		_treasureIcon.set(_rewardData.item, AbstractTreasureImage.IMAGE_SIZE.SMALL);

		disbleButtons();

		_state.init<STATE>(new Dictionary<STATE, FSMState>
		{
			{ STATE.PRE_START, new FSMState(null, executePreStart, null) },
			{ STATE.START, new FSMState(null, executeStart, null) },
			{ STATE.DISP_PIECE, new FSMState(null, executeDispPiece, null) },
			{ STATE.DISP_COMP, new FSMState(null, executeDispComp, null) },
			{ STATE.TAP_WAIT, new FSMState(null, executeTapWait, null) },
			{ STATE.DISP_REWORD, new FSMState(null, executeDispReward, null) },
			{ STATE.END, new FSMState(entryEnd, null, null) }
		});

		// ここのタイミングにしているのは、暗転が戻り、
		// 次のダイアログまで、空白の時間があり、
		// 少し間をもたせたいため
		// チュートリアル
		(SingletonBaseWithGameObject<NewTutorialManager>.getInstance()).execTutorial(NewTutorialDef.TIMING.EVENT_GET);

		// The state is set through the queue, so the machine starts in the first Update after init
		// and not during initDialog.
		_taskQ.add(
			new Task(
				() => { _state.setState(STATE.PRE_START); }
			)
		);
		yield break;
	}

	void Update()
	{
		// The state step runs before queued tasks, so a task added by a state is run in the same
		// frame.
		_state.execute();
		_taskQ.execute();
	}

	//-----------------------------------------------------
	// 前開始
	//-----------------------------------------------------
	FSMSystem.ACTION executePreStart(FSMSystem fsm)
	{
		// Waits while the caller reports scene work still running.
		if(!_checkSceneRunTask())
		{
			fsm.next();
			return FSMSystem.ACTION.RETURN_DOWN_FRAME;
		}

		return FSMSystem.ACTION.RETURN_CURRENT_FRAME;
	}

	//-----------------------------------------------------
	// 開始
	//-----------------------------------------------------
	FSMSystem.ACTION executeStart(FSMSystem fsm)
	{
		_animCnt += Time.deltaTime;

		if(_animCnt > _startDelay)
		{
			// Calls releaseLost until one lost is revealed, so the first new lost shows right
			// after the delay without waiting for _interval.
			while(!_isStartDisp)
			{
				releaseLost();
			}
			fsm.next();
			return FSMSystem.ACTION.RETURN_DOWN_FRAME;
		}

		return FSMSystem.ACTION.RETURN_CURRENT_FRAME;
	}

	//-----------------------------------------------------
	// パーツ表示処理
	//-----------------------------------------------------
	FSMSystem.ACTION executeDispPiece(FSMSystem fsm)
	{
		_intervalCnt += Time.deltaTime;

		// 表示
		if(_intervalCnt > _interval)
		{
			// releaseLost keeps the timer when it skips a lost that is not new, so the next frame
			// tries the next cell at once. Only real reveals wait another interval.
			if(releaseLost())
			{
				fsm.next();
				return FSMSystem.ACTION.RETURN_DOWN_FRAME;
			}
			return FSMSystem.ACTION.RETURN_CURRENT_FRAME;
		}
		return FSMSystem.ACTION.RETURN_CURRENT_FRAME;
	}

	//-----------------------------------------------------
	// コンプ表示処理
	//-----------------------------------------------------
	FSMSystem.ACTION executeDispComp(FSMSystem fsm)
	{
		// Incomplete series skip the completion effects.
		if(!_series.isCompleted)
		{
			fsm.next();
			return FSMSystem.ACTION.RETURN_DOWN_FRAME;
		}

		_intervalCnt += Time.deltaTime;
		// _intervalCnt was reset by the last releaseLost, so this counts from the end of the
		// reveal; after a skip it keeps whatever time had built up.
		if(_intervalCnt > _compInterval)
		{
			// 報酬獲得　演出
			SingletonBaseWithGameObject<SoundManager>.getInstance().playSE(SoundDef.SE_COMMON.EXTEND_LIMIT_NUM);
			_rewardGetTpl.gameObject.SetActive(true);
			_rewardGetTpl.playStartTweenerList();

			// ロストカーソル再表示
			_lostIconMain.setCursolActive(true);
			// ロストプレート、ネームプレートセカンドアニメーション表示
			_lostIconMain.releaseNoiseSecondAll();
			_compLabelTpl.playStartTweenerList();

			fsm.next();
			return FSMSystem.ACTION.RETURN_DOWN_FRAME;
		}

		return FSMSystem.ACTION.RETURN_CURRENT_FRAME;
	}

	//-----------------------------------------------------
	// タップ待ち
	//-----------------------------------------------------
	FSMSystem.ACTION executeTapWait(FSMSystem fsm)
	{
		if(_tapWait)
		{
			fsm.next();
			return FSMSystem.ACTION.RETURN_DOWN_FRAME;
		}
		return FSMSystem.ACTION.RETURN_CURRENT_FRAME;
	}

	//-----------------------------------------------------
	// 報酬表示
	//-----------------------------------------------------
	FSMSystem.ACTION executeDispReward(FSMSystem fsm)
	{
		// Incomplete series, or a repeat visit after the reward, end the sequence at once and
		// enable the buttons. Otherwise the reward card dialog is queued, and the buttons wait for
		// its end callback.
		if(!_series.isCompleted || _isEndGetDialog)
		{
			_isEndGetDialog = true;
			enableButtons();
			fsm.next();
			return FSMSystem.ACTION.RETURN_DOWN_FRAME;
		}
		else
		{
			// コンプ報酬はカード入手演出へ
			if(_series.isCompleted)
			{
				LostArchiveGetCardParam param = new LostArchiveGetCardParam(_rewardData);
				// コールバック設定
				param.onEnd = () =>
				{
					_isEndGetDialog = true;
					enableButtons();
				};
				_taskQ.add(
					new GameMainWaitDialogTask(param)
				);

				fsm.next();
				return FSMSystem.ACTION.RETURN_DOWN_FRAME;
			}
		}
		return FSMSystem.ACTION.RETURN_CURRENT_FRAME;
	}

	//-----------------------------------------------------
	// 終了
	//-----------------------------------------------------
	void entryEnd(FSMSystem fsm)
	{
	}

	//-------------------------------------------------------------------
	// スキップ処理
	//-------------------------------------------------------------------
	void skipPieceDisp()
	{
		// ロストパーツカーソルを再表示
		_lostIconMain.resetIcon();
		// Rebuilds the icon with no new-lost list, showing the cells without the reveal, then
		// jumps to DISP_COMP so the completion check still runs.
		_lostIconMain.setIcon(param.seriesId, true, null);
		// 獲得前のパーツのカーソルは非表示
		_lostIconMain.setCursolActiveAloneAll(false);

		_state.setState(STATE.DISP_COMP);
	}

	//-------------------------------------------------------------------
	// 新規取得したロストかどうかを判定
	//-------------------------------------------------------------------
	bool isNewLost(uint lostId)
	{
		// A lost counts as new when its id is in the param's list.
		return (param.lostList.Find(tmp => tmp.m.lostId == lostId) != null);
	}

	//-------------------------------------------------------------------
	// ロスト表示処理
	//-------------------------------------------------------------------
	bool releaseLost()
	{
		// Example with sorted ids 10, 11, 12, 13, of which 11 and 13 are new. The START loop skips
		// index 0 and reveals cell 1. DISP_PIECE then skips index 2 and, in the next frame,
		// reveals cell 3. After one more interval, index 4 equals the maximum: the last cursor is
		// hidden and the method returns true.
		if(_curIndex == NOISE_CELL_INDEX_MAX)
		{
			if(_curDispIndex > 0)
			{
				_lostIconMain.setCursolActiveAlone(_curDispIndex - 1, false);
			}
			_intervalCnt = 0f;
			return true;
		}

		// 所持しているロストでなければ飛ばす
		if(!isNewLost(_seriesLosts[(int)_curIndex].lostId))
		{
			if(_curDispIndex > 0)
			{
				_lostIconMain.setCursolActiveAlone(_curDispIndex - 1, false);
			}
			_curIndex++;
			_curDispIndex++;
			return false;
		}

		_curIndex++;
		_intervalCnt = 0f;

		SingletonBaseWithGameObject<SoundManager>.getInstance().playSE(SoundDef.SE_COMMON.RESULT_UP);

		// 現在のカーソルを表示
		_lostIconMain.setCursolActiveAlone(_curDispIndex, true);
		// ロストセルを表示
		_lostIconMain.rereaseNoiseFirst(_curDispIndex);
		// 前のセルの枠を非表示
		if(_curDispIndex > 0)
		{
			_lostIconMain.setCursolActiveAlone(_curDispIndex - 1, false);
		}

		_isStartDisp = true;
		_curDispIndex++;
		return false;
	}

	//--------------------------------------------------
	void enableButtons()
	{
		// Both the button script and its collider are switched, so the buttons neither react nor
		// catch taps.
		_rewardDetail.enabled = true;
		_buttonClose.enabled = true;
		_rewardDetail.collider.enabled = true;
		_buttonClose.collider.enabled = true;
	}

	void disbleButtons()
	{
		_rewardDetail.enabled = false;
		_buttonClose.enabled = false;
		_rewardDetail.collider.enabled = false;
		_buttonClose.collider.enabled = false;
	}
}
