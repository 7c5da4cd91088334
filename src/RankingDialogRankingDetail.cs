/*
 * Drives a ranking detail page: a header with the ranking's name, description, rank text and
 * emblem, a paged list of ranked characters, a scrolling column of grades with avatar icons, a 3D
 * avatar for the displayed grade, and a balloon relating the character's own rank to that grade.
 * init must run first; it stores the dialog's data delegates. entryFrameIn resets the shared
 * display state and queues ordered tasks on taskQ: header and grade list, a frame wait, opening
 * tweens with fsm.next, the avatar, the character list and the balloon. Grade and page buttons and
 * grade scrolling change _curDispRankingGrade or _curDispRank and re-queue the parts they affect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RankingDialogRankingDetail : AbstractRankingDialogContentController {

	/// <summary>
	/// Number of frames the first entry task keeps running after filling the grade list, before the
	/// opening tweens start. _entryInitializeWaitFrame is reset to 0 when the wait ends, so the
	/// next entry waits again.
	/// </summary>
	private const int ENTRY_INITIALIZE_WAIT_FRAME = 4;
	/// <summary>
	/// Maps an avatar gender to the animation resource given to the character model in
	/// createCreateAvatarTask. A gender missing from the table yields null through the as cast.
	/// </summary>
	private static readonly Hashtable ANIM = new Hashtable() {
		{
			AbstractMasterAvatar.GENDER.MALE,
			"p_anim_ui_male"
		}
		, {
			AbstractMasterAvatar.GENDER.FEMALE,
			"p_anim_ui_female"
		}
	};

	[SerializeField]
	private UILabel _rankingName = null;
	[SerializeField]
	private UILabel _rankingVal = null;
	[SerializeField]
	private UILabel _rankingDesc = null;
	[SerializeField]
	private ScrollRankingEmblemCell _emblem = null;
	[SerializeField]
	private SavingObjectScrollView _rankList = null;
	[SerializeField]
	private ScrollRankingCharacterSimpleCell _characterCellPrefab = null;
	[SerializeField]
	private int _characterCellCountV;
	[SerializeField]
	private Vector2 _characterCellOffset = Vector2.zero;
	[SerializeField]
	private SavingObjectScrollView _gradeList = null;
	[SerializeField]
	private ScrollRankingGradeCell _gradeCellPrefab = null;
	[SerializeField]
	private int _gradeCellCountH;
	[SerializeField]
	private int _gradeCellCountV;
	[SerializeField]
	private Vector2 _gradeCellOffset = Vector2.zero;
	/// <summary>
	/// Page size of the character list. Page starts stay at 1, 1+n, 1+2n and so on.
	/// </summary>
	[SerializeField]
	private int _dispCharacterCount;
	[SerializeField]
	private TweenersPlayer _ballonPlayer = null;
	[SerializeField]
	private UILabel _ballonLabel = null;
	[SerializeField]
	private UISprite[] _ballonSprites = null;
	[SerializeField]
	private Color _ballonCurRankColor = Color.white;
	[SerializeField]
	private Color _ballonDefalutColor = Color.white;

	/// <summary>
	/// True while the balloon is shown. updateBallonLabel uses it to hide the balloon before
	/// showing new text, and entryFrameOut uses it to decide whether to play the balloon's end
	/// tweens.
	/// </summary>
	private bool _dispBallon;
	private CharacterModel _avatar;
	private uint _curDispRank;
	/// <summary>
	/// Grade whose avatar, balloon and skill window are shown. dispGrade and the grade list
	/// searches compare it by reference.
	/// </summary>
	private RankingGrade _curDispRankingGrade;
	private uint _curDispRankingId;
	private uint _curDispJoined;

	private System.Func<RankingSeason> _getCurRankingSeason;
	private System.Func<uint> _getCurRankingId;
	private System.Func<RankingGrade> _getCurRankingGrade;
	private System.Func<uint, string> _getRank;
	private System.Action<uint, RankingDialog.RankInfo> _setRank;
	private RankingDialog.GetAvatarIcon _getAvatarIcon;
	private System.Action<MasterClass> _setAvatarSkillData;

	private RankListView _rankListView = new RankListView();
	private int _entryInitializeWaitFrame;

	/// <summary>
	/// Stores the delegates, then builds both scroll lists and the emblem. The emblem gets no click
	/// handler, only the rank text delegate.
	/// </summary>
	public void init(
		System.Func<PlayerCharacter> getCurCharacter,
		System.Func<RankingSeason> getCurRankingSeason,
		System.Func<uint> getCurRankingId,
		System.Func<RankingGrade> getCurRankingGrade,
		System.Func<uint, string> getRank,
		System.Action<uint, RankingDialog.RankInfo> setRank,
		RankingDialog.GetAvatarIcon getAvatarIcon,
		System.Action<MasterClass> setAvatarSkillData
	) {
		base.init(getCurCharacter);
		this._getCurRankingSeason = getCurRankingSeason;
		this._getCurRankingId = getCurRankingId;
		this._getCurRankingGrade = getCurRankingGrade;
		this._getRank = getRank;
		this._setRank = setRank;
		this._getAvatarIcon = getAvatarIcon;
		this._setAvatarSkillData = setAvatarSkillData;

		this.initRankList();
		this.initGradeList();
		this._emblem.init(null, getRank);
	}

	/// <summary>
	/// Scrolls the grade list to the next lower grade and shows that grade. If no cell holds that
	/// grade, the delegate returns false and nothing changes. onClickUpperGrade mirrors this toward
	/// the higher grade.
	/// </summary>
	public void onClickLowerGrade() {
		UIInteractionUtils.clickIconButtonProc(
			delegate() {
				RankingGrade lowerGrade = RankingGrade.getLower(_curDispRankingGrade);

				int idx = _gradeList.findIndex<ScrollRankingGradeCell.Data, ScrollRankingGradeCell>(
					(data) => {
						return data.rankingGrade == lowerGrade;
					}
				);
				if(idx == -1) {
					return false;
				}
				_gradeList.top(idx);

				this.dispGrade(this._curDispRankingId, lowerGrade);
				this.updateAvatarSkillWindow(this._curDispRankingId, lowerGrade);
				return true;
			}
			  , null
			  , null
			  , SoundDef.SE_COMMON.DECIDE
			  , SoundDef.SE_COMMON.CANCEL
			  , SoundDef.SE_COMMON.CANCEL
		);
	}

	public void onClickUpperGrade() {
		UIInteractionUtils.clickIconButtonProc(
			delegate() {
				RankingGrade upperGrade = RankingGrade.getUpper(_curDispRankingGrade);

				int idx = _gradeList.findIndex<ScrollRankingGradeCell.Data, ScrollRankingGradeCell>(
					(data) => {
						return data.rankingGrade == upperGrade;
					}
				);
				if(idx == -1) {
					return false;
				}
				_gradeList.top(idx);

				this.dispGrade(this._curDispRankingId, upperGrade);
				this.updateAvatarSkillWindow(this._curDispRankingId, upperGrade);
				return true;
			}
			  , null
			  , null
			  , SoundDef.SE_COMMON.DECIDE
			  , SoundDef.SE_COMMON.CANCEL
			  , SoundDef.SE_COMMON.CANCEL
		);
	}

	/// <summary>
	/// Moves one page toward larger rank numbers, and is refused while queued tasks still run. The
	/// check is done in long so that joined minus page size can go below zero without unsigned
	/// wrap. With 25 joined and pages of 10, rank 11 passes (11 &lt;= 15) and becomes 21, while
	/// rank 21 fails.
	/// </summary>
	public void onClickLowerRank() {
		UIInteractionUtils.clickIconButtonProc(
			delegate() {
				if(!base.taskQ.isEmpty) {
					return false;
				}

				if((long)this._curDispRank <= (long)this._curDispJoined - this._dispCharacterCount) {
					this._curDispRank = this._curDispRank + (uint)_dispCharacterCount;
					this.updateCharacterList();
					return true;
				}

				return false;
			}
			  , null
			  , null
			  , SoundDef.SE_COMMON.DECIDE
			  , SoundDef.SE_COMMON.CANCEL
			  , SoundDef.SE_COMMON.CANCEL
		);
	}

	/// <summary>
	/// Goes back one page. With pages of 10, rank 21 becomes 11, while rank 1 stays because 1 is
	/// not above 10; this also keeps the uint subtraction from wrapping.
	/// </summary>
	public void onClickUpperRank() {
		UIInteractionUtils.clickIconButtonProc(
			delegate() {
				if(!base.taskQ.isEmpty) {
					return false;
				}

				if(this._curDispRank > this._dispCharacterCount) {
					this._curDispRank = this._curDispRank - (uint)this._dispCharacterCount;
					this.updateCharacterList();
					return true;
				}

				return false;
			}
			  , null
			  , null
			  , SoundDef.SE_COMMON.DECIDE
			  , SoundDef.SE_COMMON.CANCEL
			  , SoundDef.SE_COMMON.CANCEL
		);
	}

	/// <summary>
	/// Releases the 3D avatar and unloads resources before the base teardown. The null check lets
	/// end run when no ResourceManager instance exists.
	/// </summary>
	public override void end() {
		this.destroyAvatar();

		ResourceManager rm = ResourceManager.getInstance();
		if(rm != null) {
			rm.unloadDelResources(false);
		}

		base.end();
	}

	/// <summary>
	/// Refreshes only the header, using the data manager's current season and appending a localized
	/// suffix to the rank text. The emblem flag is true when this ranking is the player's primary
	/// ranking.
	/// </summary>
	public void updateView() {
		DataManager dataMng = DataManager.getInstance();
		MasterLocaleDriver ml = dataMng.masterLocale;
		uint curRankingId = this._getCurRankingId();
		RankingSeason curSesson = dataMng.ranking.getCurrentSeason();
		Ranking r = curSesson.getRanking(curRankingId);
		MasterRanking mr = r.m;
		string rank = this._getRank(mr.rankingId) + ml.get(LocaleDef.RANKING.ID_7_HUNGRY).msg;
		this._rankingName.text = mr.name;
		this._rankingDesc.text = mr.desc;
		this._rankingVal.text = rank;

		this._emblem.setData(new ScrollRankingEmblemCell.Data(mr, mr.rankingId == dataMng.player.getMine().primaryRankingId));
	}

	protected override void Start() {
		base.Start();

		Sys.assert(this._rankingName != null, "rankingName is null.");
		Sys.assert(this._rankingVal != null, "rankingVal is null.");
		Sys.assert(this._rankingDesc != null, "rankingDesc is null.");
		Sys.assert(this._ballonPlayer != null, "ballonPlayer is null.");
		Sys.assert(this._ballonLabel != null, "ballonLabel is null.");
		Sys.assert(this._ballonSprites != null, "ballonSprites is null.");

		this._ballonPlayer.gameObject.SetActive(false);
	}

	/// <summary>
	/// Wires RankListView with the fetch API, season lookups, and per-character rank and point
	/// readers that return 0 when the character has no entry for the ranking. The character passed
	/// here is read once, so updateCharacterList re-sends the current one before each load.
	/// </summary>
	private void initRankList() {
		RankingDriver rankingDriver = DataManager.getInstance().ranking;

		this._rankListView.init(
			this._rankList,
			this._characterCellPrefab,
			(uint)this._characterCellCountV,
			this._characterCellOffset,
			//API.
			delegate() {
				return new NetworkApiRankingGetCurrent();
			},
			//ランキング集計データがあるか.
			delegate() {
				return rankingDriver.isExistCurrentSeason();
			},
			//ランキング集計データ.
			delegate() {
				return rankingDriver.getCurrentSeason();
			},
			//順位の取得.
			delegate (PlayerCharacter character, uint rankingId) {
				return (character.isExistRanking(rankingId))
					? character.getRanking(rankingId).displayRank
					: 0;
			},
			//ポイントの取得.
			delegate (PlayerCharacter character, uint rankingId) {
				return (character.isExistRanking(rankingId))
					? character.getRanking(rankingId).point
					: 0;
			},
			//キャラクター.
			this.getCurrentCharacter(),
			//ランクの設定.
			delegate(uint rankingId, RankingDialog.RankInfo rank) {
				this._setRank(rankingId, rank);
			}
		);
	}

	private void initGradeList() {
		this._gradeList.init<ScrollRankingGradeCell.Data, ScrollRankingGradeCell>(
			this._gradeCellPrefab.gameObject,
			(uint)(this._gradeCellCountH * this._gradeCellCountV),
			(uint)this._gradeCellCountH,
			UIScrollView.Movement.Vertical,
			(cell, i) => {
				cell.init(this._getCurRankingGrade);
			},
			true
		);
		// When a scroll settles, the grade in the centered cell becomes the displayed one and is
		// snapped to the top, and the skill window follows. dispGrade does nothing if the grade
		// did not change.
		this._gradeList.onScrollFinished = delegate() {
			List<ScrollRankingGradeCell.Data> datas = this._gradeList.getDatas<ScrollRankingGradeCell.Data, ScrollRankingGradeCell>();
			ScrollRankingGradeCell.Data data = datas[this._gradeList.centerIdx];

			this.dispGrade(this._curDispRankingId, data.rankingGrade);
			this.centerGrade(this._curDispRankingGrade);
			this.updateAvatarSkillWindow(this._curDispRankingId, this._curDispRankingGrade);
		};
	}

	protected override void entryFrameIn(FSMSystem fsm) {
		DataManager dataMng = DataManager.getInstance();
		MasterLocaleDriver ml = dataMng.masterLocale;
		PlayerCharacter character = this.getCurrentCharacter();
		RankingSeason curSeason = this._getCurRankingSeason();
		uint curRankingId = this._getCurRankingId();
		RankingGrade curRankingGrade = this._getCurRankingGrade();
		MasterRanking mr = dataMng.masterRanking.get(curRankingId);

		// Reset on every entry. The page starts at rank 1 with no participants, which stays that
		// way when the season has no data for this ranking.
		this._curDispRankingGrade = curRankingGrade;
		this._curDispRankingId = curRankingId;
		this._curDispRank = 1;
		this._curDispJoined = 0;

		this._rankListView.clear();
		this._rankListView.changeCharacer(character);
		this._rankListView.changeRanking(curRankingId);

		this._gradeList.clear();
		if(curSeason.isExistRanking(curRankingId)) {
			Ranking r = curSeason.getRanking(curRankingId);

			//表示する順位とグレードを決定する.
			this._curDispRank = 0;
			// The page is chosen to contain the character's own rank; 0 means the character is
			// unranked here.
			if(character.isExistRanking(curRankingId)) {
				this._curDispRank = character.getRanking(curRankingId).rank;
			}
			this._curDispJoined = r.joined;
			// With no participants or an unranked character, the joined count is incremented and
			// the rank is set to it, placing the page just past the last participant: with 25
			// joined, both become 26.
			if(this._curDispJoined <= 0 || this._curDispRank == 0) {
				this._curDispRank = this._curDispJoined += 1;
			}

			// Rounds the rank down to the first rank of its page. With pages of 10, rank 23 gives
			// (22 / 10) * 10 + 1 = 21; Max keeps the result at least 1.
			this._curDispRank = (uint)Mathf.Max(1, ((this._curDispRank - 1) / this._dispCharacterCount) * this._dispCharacterCount + 1);
		}

		//--------------------

		//Tween開始前に表示タスク.
		{
			// Fills the header and rebuilds the grade column. Its update step then waits
			// ENTRY_INITIALIZE_WAIT_FRAME frames so the list can lay out before the tweens task
			// that follows.
			base.taskQ.add(new Task(
				delegate() {

					string rank = this._getRank(mr.rankingId) + ml.get(LocaleDef.RANKING.ID_7_HUNGRY).msg;
					this._rankingName.text = mr.name;
					this._rankingDesc.text = mr.desc;
					this._rankingVal.text = rank;

					this._emblem.setData(new ScrollRankingEmblemCell.Data(mr, mr.rankingId == dataMng.player.getMine().primaryRankingId));

					//--------------------

					this.destroyAvatar();

					{
						// Walks grades downward from the one holding rank 1 until getLower yields
						// null, adding one cell per grade in that order. Each icon arrives later
						// through its own callback, which updates that grade's cell data and
						// repositions the list.
						RankingGrade grade = RankingGrade.getByRank(curSeason, 1);
						while(grade != null) {
							RankingGrade g = grade;
							ScrollRankingGradeCell.Data data = new ScrollRankingGradeCell.Data(curSeason, curRankingId, g);
							this._gradeList.addData<ScrollRankingGradeCell.Data>(data, this._gradeCellOffset);
							grade = RankingGrade.getLower(g);

							//バストアイコンを設定する.
							this._getAvatarIcon(character, curRankingId, g, delegate(Texture tex) {
								data.setCharacterIcon(tex);
								this._gradeList.reposition();
							});
						}
					}

					this._gradeList.resetPosition();
					this._gradeList.reposition();
					this.centerGrade(this._curDispRankingGrade);
					return;
				}

				,delegate() {
					if(++this._entryInitializeWaitFrame < ENTRY_INITIALIZE_WAIT_FRAME) {
						return TaskSystem.RESULT.RUNNING;
					}
					this._entryInitializeWaitFrame = 0;
					return TaskSystem.RESULT.END;
				}
				, null
			));
		}

		//--------------------

		//Tween開始.
		{
			base.taskQ.add(new Task(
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

		//Tween開始後に表示タスク.
		{
			//アバター.
			base.taskQ.add(this.createCreateAvatarTask(character, curRankingId, curRankingGrade));
		}

		//--------------------

		this.updateCharacterList();

		//吹き出し更新.
		this.updateBallonLabel();
	}

	/// <summary>
	/// Points RankListView at the current character and displayed ranking, then queues the tasks it
	/// builds for the page starting at _curDispRank. When addUpdateCharacterListTasks returns
	/// false, nothing is queued.
	/// </summary>
	private void updateCharacterList() {
		this._rankListView.changeCharacer(this.getCurrentCharacter());
		this._rankListView.changeRanking(this._curDispRankingId);

		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		if(!this._rankListView.addUpdateCharacterListTasks(tasks, this._curDispRank, (uint)this._dispCharacterCount)) {
			return;
		}
		base.taskQ.add(tasks);
	}

	protected override void entryDisp(FSMSystem fsm) {
		//処理なし.
	}

	/// <summary>
	/// Drops the avatar and pending icon requests, then plays the balloon's end tweens alongside
	/// the page's. The task ends once the page's tweens finish.
	/// </summary>
	protected override void entryFrameOut(FSMSystem fsm) {
		base.taskQ.add(new Task(
			delegate() {
				this.destroyAvatar();
				AvatarIconManager.getInstance().clearQueue();
				player.playEndTweenerList();
				if(this._dispBallon) {
					this._dispBallon = false;
					this._ballonPlayer.playEndTweenerList();
				}
			}
			, delegate() {
				return (player.isEndTweenerListEnded()) ? TaskSystem.RESULT.END : TaskSystem.RESULT.RUNNING;
			}
			, null
		));
	}

	protected override void entryUndisp(FSMSystem fsm) {
		ResourceManager rm = ResourceManager.getInstance();
		rm.unloadDelResources(false);
	}

	/// <summary>
	/// Returns at once when there is no avatar, so repeated calls do nothing. Otherwise it destroys
	/// and unloads the model with the default resource set and clears the field.
	/// </summary>
	private void destroyAvatar() {
		if(this._avatar == null) {
			return;
		}
		this._avatar.destroy(AvatarIconManager.DEFAULT_RESOURCES);
		this._avatar.unload(AvatarIconManager.DEFAULT_RESOURCES);
		this._avatar = null;
	}

	/// <summary>
	/// The task requests a model for the given ranking grade and stays RUNNING until the callback
	/// sets isEnd. The callback first removes any avatar stored in the meantime, so only the latest
	/// model is held. It drops the new model at once if the page has left the DISP state.
	/// </summary>
	private ITask createCreateAvatarTask(PlayerCharacter character, uint rankingId, RankingGrade rankingGrade) {
		bool isEnd = false;
		return new Task(
			delegate() {
				this.destroyAvatar();
				AbstractCharacter.Avatar avatar = MasterAvatarDriver.createAvatarByRankingGrade(character.avatar, rankingId, rankingGrade);

				CharacterModelUtils.createCharacterModel(
					character.name,
					avatar,
					AvatarIconManager.DEFAULT_RESOURCES,
					(CharacterModel model) => {
						this.destroyAvatar();

						isEnd = true;

						//表示レイヤーをUIに変更.
						GameObjectExtension.SetLayerRecursively(model.root, (int)CameraManager.LAYER.OVERLAY_3D);

						this._avatar = model;

						//実行途中で画面が閉じていたら自身を解放する.
						if(this.getCurState() != STATE.DISP) {
							this.destroyAvatar();
						}
					},
					new CharacterModel.AdditionalResourceInfo(
						ANIM[character.avatar.gender] as string,
						"w_gun_01",
						"p_circle_shadow"
					),
					false
				);
			}
			, delegate() {
				return (isEnd) ? TaskSystem.RESULT.END : TaskSystem.RESULT.RUNNING;
			}
			, null
		);
	}

	private void centerGrade(RankingGrade grade) {
		this._gradeList.top(this._gradeList.findIndex<ScrollRankingGradeCell.Data, ScrollRankingGradeCell>(
			(data) => {
				if(data == null) {
					return false;
				}
				return (data.rankingGrade == this._curDispRankingGrade);
			}
		));
	}

	/// <summary>
	/// Returning early for an unchanged grade avoids rebuilding the avatar on each scroll end. A
	/// real change queues an avatar task and refreshes the balloon.
	/// </summary>
	private void dispGrade(uint rankingId, RankingGrade grade) {
		if(this._curDispRankingGrade == grade) {
			return;
		}
		this._curDispRankingGrade = grade;

		//アバター.
		this.taskQ.add(this.createCreateAvatarTask(this.getCurrentCharacter(), this._curDispRankingId, this._curDispRankingGrade));

		//吹き出し更新.
		this.updateBallonLabel();
	}

	/// <summary>
	/// Uses the character's displayRank in the displayed ranking. With no entry, or a rank of 0,
	/// the balloon is left as it is.
	/// </summary>
	private void updateBallonLabel() {
		DataManager dataMng = DataManager.getInstance();
		MasterLocaleDriver ml = dataMng.masterLocale;
		PlayerCharacter character = this.getCurrentCharacter();

		if(!character.isExistRanking(this._curDispRankingId)) {
			return;
		}
		uint curRank = character.getRanking(this._curDispRankingId).displayRank;

		//非表示または吹き出し内容が変わる場合.
		if(curRank <= 0) {
			return;
		}

		Color ballonColor = Color.white;
		string ballonMsg = null;

		//キャラクターグレードの判定.
		{
			RankingSeason curSeason = this._getCurRankingSeason();
			// If getRankHighest of the character's grade exceeds that of the displayed grade, the
			// message gets the rank minus the displayed grade's getRankLowest: rank 150 against a
			// lowest of 100 gives 50. If the grades match, a fixed current-rank message is used.
			// Otherwise there is no message, so after any hide the balloon stays hidden.
			RankingGrade grade = RankingGrade.getByRank(curSeason, curRank);

			uint curRankingHighest = curSeason.getRankHighest(grade);
			uint dispRankingHighest = curSeason.getRankHighest(this._curDispRankingGrade);

			//今は別のグレードにいる場合.
			if(curRankingHighest > dispRankingHighest) {
				ballonColor = this._ballonDefalutColor;
				ballonMsg = string.Format(ml.get(LocaleDef.RANKING.ID_5_RANKING_SELF).msg, curRank - curSeason.getRankLowest(this._curDispRankingGrade));
			//現在のグレードの場合.
			} else if(grade == this._curDispRankingGrade) {
				ballonColor = this._ballonCurRankColor;
				ballonMsg = ml.get(LocaleDef.RANKING.ID_6_RANKING_CURRENT).msg;
			}
		}

		//--------------------

		//表示中の場合は一度非表示を挟む.
		if(this._dispBallon) {
			base.taskQ.add(new Task(
				delegate() {
					this._ballonPlayer.gameObject.SetActive(true);
					this._ballonPlayer.playEndTweenerList();
					this._dispBallon = false;
				}
				, delegate() {
					return (this._ballonPlayer.isEndTweenerListEnded()) ? TaskSystem.RESULT.END : TaskSystem.RESULT.RUNNING;
				}
				, null
			));
		}

		//表示するメッセージが無い場合.
		if(ballonMsg == null) {
			return;
		}

		base.taskQ.add(new Task(
			delegate() {
				foreach(var sprite in this._ballonSprites) {
					if(sprite == null) {
						continue;
					}
					sprite.color = ballonColor;
				}
				this._ballonLabel.text = ballonMsg;
				this._ballonPlayer.gameObject.SetActive(true);
				this._ballonPlayer.playStartTweenerList();
				this._dispBallon = true;
			}
			, delegate() {
				return (this._ballonPlayer.isStartTweenerListEnded()) ? TaskSystem.RESULT.END : TaskSystem.RESULT.RUNNING;
			}
			, null
		));
	}

	/// <summary>
	/// Looks up the class for the ranking and for the class grade derived from the ranking grade,
	/// with 1 as the last argument, and passes it to the dialog's skill window delegate.
	/// </summary>
	private void updateAvatarSkillWindow(uint rankingId, RankingGrade rankingGrade) {
		MasterAvatarDriver avatarMng = DataManager.getInstance().masterAvatar;
		MasterClass mc = avatarMng.getClass(rankingId, UIClassGrade.getClassGrade(rankingGrade), 1);

		this._setAvatarSkillData(mc);
	}
}
