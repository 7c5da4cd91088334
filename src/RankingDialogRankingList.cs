/*
 * Shows every ranking as an emblem grid plus a matching list of detail cells, each with an avatar
 * icon for the current character. On each entry, a queued task rebuilds both lists when the
 * character differs from the last one shown; otherwise it only requests icons that are still
 * missing. The task then waits a few frames. The first entry deactivates background roots and
 * advances the state machine without tweens, while later entries play the opening tweens first.
 * Clicking an emblem scrolls the detail list to the same ranking.
 */
using System.Collections.Generic;
using UnityEngine;

public class RankingDialogRankingList : AbstractRankingDialogContentController {

	private const int ENTRY_INITIALIZE_WAIT_FRAME = 4;

	[SerializeField]
	private SavingObjectScrollView _emblemList = null;
	[SerializeField]
	private ScrollRankingEmblemCell _emblemCellPrefab = null;
	[SerializeField]
	private int _emblemCellCountH;
	[SerializeField]
	private int _emblemCellCountV;
	[SerializeField]
	private Vector2 _emblemOffset = Vector2.zero;
	[SerializeField]
	private SavingObjectScrollView _detailList = null;
	[SerializeField]
	private ScrollRankingDetailCell _detailCellPrefab = null;
	[SerializeField]
	private int _detailCellCountH;
	[SerializeField]
	private int _detailCellCountV;
	[SerializeField]
	private Vector2 _detailOffset = Vector2.zero;

	private System.Func<RankingSeason> _getCurRankingSeason;
	private System.Func<uint, string> _getRank;
	private System.Func<uint, string> _getPoint;
	private RankingDialog.GetAvatarIcon _getAvatarIcon;

	/// <summary>
	/// Set on the first entryFrameIn and never cleared in this class, so only the first entry puts
	/// the background to sleep.
	/// </summary>
	private bool _bOpend;
	private int _entryInitializeWaitFrame;

	/// <summary>
	/// Root names looked up with GameObject.Find, which returns only active objects, so roots that
	/// are already inactive are skipped.
	/// </summary>
	readonly string[] BACKGROUND_ROOT_TARGET = {"3D Root", "BG Root", "UI Root", "UI Root Near2d"};

	/*====================================================
	 * ローカル変数.
	 * ==================================================*/
	private List<GameObject> _listSleepObject = new List<GameObject>();

	//キャラクター変更判定用.
	private uint _prevCharacterId = uint.MaxValue;

	/*----------------------------------------------------
	 * 初期化.
	 * --------------------------------------------------*/
	public void init(
		System.Func<PlayerCharacter> getCurCharacter,
		System.Predicate<MasterRanking> onClickDetail,
		System.Func<RankingSeason> getCurRankingSeason,
		System.Func<uint, string> getRank,
		System.Func<uint, string> getPoint,
		RankingDialog.GetAvatarIcon getAvatarIcon
	) {
		// Emblem cells get this class's onClickEmblem, while detail cells get the dialog's
		// onClickDetail.
		base.init(getCurCharacter);
		this._getCurRankingSeason = getCurRankingSeason;
		this._getRank = getRank;
		this._getPoint = getPoint;
		this._getAvatarIcon = getAvatarIcon;

		this.initEmblemScrollview(onClickEmblem);
		this.initDetailScrollview(onClickDetail);
	}

	/*----------------------------------------------------
	 * @brief	背景で動いているオブジェクトを避難.
	 * --------------------------------------------------*/
	public void sleepBackGroundRunningObjects(string[] strTarget) {
		// Starts a fresh list on each call. Only objects this call actually switched off, as
		// reported by setActiveSafe, are recorded.
		if(strTarget == null || strTarget.Length == 0) {
			return;
		}

		if(this._listSleepObject.Count != 0) {
			this._listSleepObject.Clear();
		}

		//非アクティブにしたオブジェクトを保存しておく.
		foreach(string str in strTarget) {
			GameObject obj = GameObject.Find(str);
			if(setActiveSafe(obj, false)) {
				this._listSleepObject.Add(obj);
			}
		}
	}

	/*----------------------------------------------------
	 * @brief	避難していたオブジェクトをもとに戻す.
	 * --------------------------------------------------*/
	public void wakeBackGroundRunningObjects() {
		// Reactivates exactly the recorded objects and empties the list, so a second call does
		// nothing.
		foreach(GameObject obj in this._listSleepObject) {
			setActiveSafe(obj, true);
		}
		this._listSleepObject.Clear();
	}

	/*====================================================
	 * MonoBehaviour.
	 * ==================================================*/

	protected override void Start() {
		Sys.assert(this._emblemList != null, "emblemList is null.");
		Sys.assert(this._emblemCellPrefab != null, "emblemCellPrefab is null.");
		Sys.assert(this._detailList != null, "detailList is null.");
		Sys.assert(this._detailCellPrefab != null, "detailCellPrefab is null.");
	}

	/*====================================================
	 * ローカル関数.
	 * ==================================================*/
	private void initEmblemScrollview(System.Predicate<MasterRanking> onClick) {
		// Pool of H times V cells laid out in H columns; each cell gets the click handler and the
		// rank text delegate.
		this._emblemList.init<ScrollRankingEmblemCell.Data, ScrollRankingEmblemCell>(
			this._emblemCellPrefab.gameObject,
			(uint)(this._emblemCellCountH * this._emblemCellCountV),
			(uint)this._emblemCellCountH,
			UIScrollView.Movement.Vertical,
			(cell, i) => {
				cell.init(onClick, this._getRank);
			},
			true
		);
}

	private void initDetailScrollview(System.Predicate<MasterRanking> onClick) {
		this._detailList.init<ScrollRankingDetailCell.Data, ScrollRankingDetailCell>(
			this._detailCellPrefab.gameObject,
			(uint)(this._detailCellCountH * this._detailCellCountV),
			(uint)this._detailCellCountH,
			UIScrollView.Movement.Vertical,
			(cell, i) => {
				cell.init(onClick, this._getRank, this._getPoint);
			},
			true
		);
	}

	protected override void entryFrameIn(FSMSystem fsm) {
		DataManager dataMng = DataManager.getInstance();
		MasterRankingDriver mrMng = dataMng.masterRanking;
		PlayerCharacter character = this.getCurrentCharacter();
		RankingSeason season = this._getCurRankingSeason();

		//キャラクターが同じ場合はアイコンだけ更新して終了.
		base.taskQ.add(new Task(
			delegate() {
				//キャラクター切替時は作り直す.
				if(character.characterId != this._prevCharacterId) {
					// Both lists are filled in the same loop and order, so an index in one matches
					// the other, which onClickEmblem relies on.
					this._emblemList.clear();
					this._detailList.clear();
					foreach(MasterRanking mr in mrMng.getAllSortedDispId()) {
						var ranking = mr;
						ScrollRankingDetailCell.Data detailData = new ScrollRankingDetailCell.Data(season, ranking);
						this._emblemList.addData<ScrollRankingEmblemCell.Data>(
							new ScrollRankingEmblemCell.Data(ranking, ranking.rankingId == dataMng.player.getMine().primaryRankingId),
							this._emblemOffset);
						this._detailList.addData<ScrollRankingDetailCell.Data>(
							detailData,
							this._detailOffset);	//バストアイコン.

						this.getAvatarIcon(character, detailData);
					}
					this._emblemList.resetPosition();
					this._detailList.resetPosition();
				}
				//Datasのアイコンを更新する.
				else {
					SavingObjectScrollView.IScrollViewController<ScrollRankingDetailCell.Data, ScrollRankingDetailCell> dataCtrl
					= this._detailList.getCtrl<ScrollRankingDetailCell.Data, ScrollRankingDetailCell>();

					//バストアイコン.
					dataCtrl.forEachDatas((data) => {
						// Only cells whose icon has not arrived yet are requested again.
						if(data == null) {
							return;
						}
						if(data.charaIcon != null) {
							return;
						}
						this.getAvatarIcon(character, data);
					});
				}

				this._emblemList.reposition();
				this._detailList.reposition();

				//次回判定用.
				this._prevCharacterId = character.characterId;
		}

		, delegate() {
			// Counts frames after the build. After ENTRY_INITIALIZE_WAIT_FRAME calls, it resets
			// the counter and ends the task.
			if(++this._entryInitializeWaitFrame < ENTRY_INITIALIZE_WAIT_FRAME) {
				return TaskSystem.RESULT.RUNNING;
			}
			this._entryInitializeWaitFrame = 0;
			return TaskSystem.RESULT.END;
		}
		, null
		));

		//--------------------
		if(!this._bOpend) {
			this._bOpend = true;

			//最初の出現は、何も見せないように待つ.
			taskQ.add(new Task(
				delegate() {
					this.sleepBackGroundRunningObjects(BACKGROUND_ROOT_TARGET);
					fsm.next();
				}
				, null
				, null
			));
		} else {
			taskQ.add(new Task(
				delegate() {
					player.playStartTweenerList();
				}
				, delegate() {
					return (player.isStartTweenerListEnded()) ? TaskSystem.RESULT.END : TaskSystem.RESULT.RUNNING;
				}
				, delegate() {
					fsm.next();
				}
			));
		}
	}

	protected override void entryDisp(FSMSystem fsm) {
		//処理なし.
	}

	protected override void entryFrameOut(FSMSystem fsm) {
		base.taskQ.add(new Task(
			delegate() {
				// Pending icon requests are dropped before the closing tweens play; the task ends
				// when the tweens finish.
				AvatarIconManager.getInstance().clearQueue();
				player.playEndTweenerList();
			}
			, delegate() {
				return (player.isEndTweenerListEnded()) ? TaskSystem.RESULT.END : TaskSystem.RESULT.RUNNING;
			}
			, null
		));
	}

	protected override void entryUndisp(FSMSystem fsm) {
		//処理なし.
	}

	/// <summary>
	/// Applies the emblem's index to the detail list, which works because both lists hold the
	/// rankings in the same order. Returns false when no emblem has that ranking id.
	/// </summary>
	private bool onClickEmblem(MasterRanking ranking) {
		int idx = this._emblemList.findIndex<ScrollRankingEmblemCell.Data, ScrollRankingEmblemCell>(
			(data) => {
				return (data.ranking.rankingId == ranking.rankingId);
			}
		);

		if(idx == -1) {
			return false;
		}

		this._detailList.top(idx);

		return true;
	}

	/*----------------------------------------------------
	 * 必要な時だけオブジェクトをActiveState切り替える.
	 * --------------------------------------------------*/
	private bool setActiveSafe(GameObject o, bool flag) {
		// Unity's bool conversion treats null and destroyed objects as false. The method returns
		// true only when it actually changed the active state.
		if(o && o.activeSelf != flag) {
			o.SetActive(flag);
			return true;
		}

		return false;
	}

	private void getAvatarIcon(
		PlayerCharacter character,
		ScrollRankingDetailCell.Data data
	) {
		uint rankingId = data.ranking.rankingId;
		uint rank = uint.MaxValue;
		if(character.isExistRanking(rankingId)) {
			AbstractCharacter.MyRanking r = character.getRanking(rankingId);
			rank = r.displayRank;
		}
		// A character with no ranking here gets the lowest grade for the icon.
		RankingGrade grade = RankingGrade.getByRank(data.season, rank);

		//バストアイコンを設定する.
		this._getAvatarIcon(character, rankingId, grade,
			delegate(Texture tex) {
				// The icon arrives later, so the callback rechecks the data and repositions the
				// detail list because the cell's content changed.
				if(data == null) {
					return;
				}
				data.setCharaIcon(tex);
				this._detailList.reposition();
			}
		);
	}
}
