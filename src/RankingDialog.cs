/*
 * Shows one player's ranking standings, one character at a time, in a dialog that switches between
 * a ranking list and a ranking detail view. Both views are given callbacks at init and use them to
 * read the selected character, season, ranking id, grade, rank and point text, and avatar icons
 * from this class. Each user action builds a TaskSystem.Tasks batch of frame-out and frame-in
 * steps and adds it to _taskQ, which Update runs every frame. Most handlers do nothing while
 * _taskQ still holds tasks. _myRanks caches rank and point per ranking id: setCharacterInfo fills
 * it for the selected character, and setRank overwrites single entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// JP:ランキングダイアログ
// EN:Dialog
public class RankingDialog : AbstractDialog<RankingDialogParam>
{
	private const int CHARA_SIMPLE_INFO_VIEW_OBJ = 8;

	// JP:表示キャラクター人数
	private const uint VIEW_RANKING_CHARACTER_COUNT = 10;
	
	// JP:ランキング詳細表示
	private const uint RANKING_DETAIL_VIEW_OBJ = 4;
	
	// JP:班表示
	private const uint RANKING_GRADE_VIEW_OBJ = 1;

	// JP:未ランクだった場合の値
	private const uint LOWEST_RANK = 9999999;

	[SerializeField]
	private RankingDialogRankingList _rankingList;

	[SerializeField]
	private RankingDialogRankingDetail _rankingDetail;

	[SerializeField]
	private UIButtonCustom _leftButton;

	[SerializeField]
	private UIButtonCustom _rightButton;

	/// <summary>
	/// preStartAnim moves this object and its children onto the OVERLAY_NEAR_2D layer, the same
	/// layer the point-up condition dialog opens on.
	/// </summary>
	[SerializeField]
	private GameObject _overlayNear2D;

	/// <summary>
	/// Hidden when returning to the list or opening the ranking info dialog. Its data is set in
	/// selectRanking and through the detail view's setAvatarSkillData callback.
	/// </summary>
	[SerializeField]
	private AvatarSkillWindow _avatarSkillWindow;
	
	// JP:シーンモデル描画領域
	[SerializeField]
	private UIWidget _renderingArea;

	// JP:キャラクター名
	[SerializeField]
	private UILabel _charaName;

	// JP:ランキング回期間
	[SerializeField]
	private UILabel _rankingPeriod;

	// JP:キャラアイコン
	[SerializeField]
	private UIButtonCustom[] _charaIcons;

	/// <summary>
	/// Applied to the OVERLAY_3D camera in initDialog. _cameraRot holds Euler angles in degrees.
	/// </summary>
	[SerializeField]
	private UnityEngine.Vector3 _cameraPos = UnityEngine.Vector3.zero;

	[SerializeField]
	private UnityEngine.Vector3 _cameraRot = UnityEngine.Vector3.zero;

	// JP:現在選択しているキャラクターID
	private uint _curCharaId;

	// JP:現在選択しているランキングID
	private uint _curRankingId;

	// JP:現在表示中のGrade
	private RankingGrade _curViewGrade;

	// JP:演出用に使用するTaskQueue
	private TaskQueue _taskQ = new TaskQueue(null, null);

	// JP:順位データ
	private Hashtable _myRanks = new Hashtable();

	/// <summary>
	/// Icons are keyed by character code, ranking id and grade key. The pool is cleared in onEnd.
	/// </summary>
	private AvatarIconPool _iconPool = new AvatarIconPool();

	public void onClickReturn()
	{
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();

		// The check lambda also fills tasks. Because && short-circuits, nothing is added while
		// _taskQ is busy, and the list's frame-in is added only after the detail view accepted its
		// frame-out. The action lambda then queues the whole batch so the detail view leaves
		// before the list returns.
		UIInteractionUtils.clickCancelButtonProc(
			() => 
			_taskQ.isEmpty && 
			_rankingDetail.addFrameOutTask(tasks) && 
			_rankingList.addFrameInTask(tasks),
			() => 
			{
				if (_avatarSkillWindow.isView)
				{
					_avatarSkillWindow.dispEnd();
				}

				_taskQ.add(tasks);
			});
	}

	public void onClickPrevCharacter()
	{
		// The target id is computed before the click check. addSelectCharacterTasks refuses
		// uint.MaxValue, so that result means no switch.
		uint charaId = param.player.getPreCharacterId(_curCharaId);

		TaskSystem.Tasks tasks = new TaskSystem.Tasks();

		UIInteractionUtils.clickIconButtonProc(
			() => 
			addSelectCharacterTasks(tasks, charaId), 
			() => _taskQ.add(tasks));
	}
	
	public void onClickNextCharacter()
	{
		uint charaId = param.player.getNextCharacterId(_curCharaId);
		
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		
		UIInteractionUtils.clickIconButtonProc(
			() => 
			addSelectCharacterTasks(tasks, charaId), 
			() => _taskQ.add(tasks));
	}

	public void onClickCharacter1()
	{
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();

		// Character ids are used directly as icon indices: setCharacterInfo selects
		// _charaIcons[_curCharaId]. For example, onClickCharacter3 passes id 2, which selects the
		// third icon.
		UIInteractionUtils.clickIconButtonProc(
			() => 
			addSelectCharacterTasks(tasks, 0), 
			() => _taskQ.add(tasks));
	}
	
	public void onClickCharacter2()
	{
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		
		UIInteractionUtils.clickIconButtonProc(
			() => 
			addSelectCharacterTasks(tasks, 1), 
			() => _taskQ.add(tasks));
	}
	
	public void onClickCharacter3()
	{
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		
		UIInteractionUtils.clickIconButtonProc(
			() => 
			addSelectCharacterTasks(tasks, 2), 
			() => _taskQ.add(tasks));
	}
	
	public void onClickCharacter4()
	{
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();

		UIInteractionUtils.clickIconButtonProc(
			() => 
			addSelectCharacterTasks(tasks, 3), 
			() => _taskQ.add(tasks));
	}

	public void onClickCharacter5()
	{
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();

		UIInteractionUtils.clickIconButtonProc(
			() => 
			addSelectCharacterTasks(tasks, 4), 
			() => _taskQ.add(tasks));
	}

	// JP:セールススキル表示
	public void onClickAvatarSkill()
	{
		// The predicate is true while the window is hidden. dispStart and dispEnd are the two
		// switch actions.
		UIInteractionUtils.clickSwitchButtonProc(
			() => !_avatarSkillWindow.isView,
			_avatarSkillWindow.dispStart,
			_avatarSkillWindow.dispEnd);
	}
	
	public void onClickRankingInfo()
	{
		UIInteractionUtils.clickIconButtonProc(
			() => _taskQ.isEmpty,
			() =>
			{
					RankingPointUpConditionDialogParam param = new RankingPointUpConditionDialogParam(
						SingletonBase<DataManager>.getInstance().masterRanking.get(_curRankingId));

					// The condition dialog is queued as a task, so handlers that need an empty
					// queue do nothing while it is there.
					_taskQ.add(new GameMainWaitDialogTask(param, CameraManager.LAYER.OVERLAY_NEAR_2D));

					// JP:キャラ得意指標表示中だったらしまう
					if (_avatarSkillWindow.isView)
					{
						_avatarSkillWindow.dispEnd();
					}
			});
	}
	
	protected override IEnumerator initDialog()
	{
		Sys.assert(_rankingList != null, "rankingList is null.");
		Sys.assert(_rankingDetail != null, "rankingDetail is null.");
		Sys.assert(_leftButton != null, "leftButton is null.");
		Sys.assert(_rightButton != null, "rightButton is null.");
		Sys.assert(_overlayNear2D != null, "overlayNear2D is null.");
		Sys.assert(_avatarSkillWindow != null, "avatarSkillWindow is null.");
		Sys.assert(_renderingArea != null, "renderingArea is null.");
		Sys.assert(_charaName != null, "charaName is null.");
		Sys.assert(_rankingPeriod != null, "rankingPeriod is null.");
		Sys.assert(_charaIcons != null, "charaIcons is null.");

		// _curCharaId must be set before setCharacterInfo, which reads it and fills the _myRanks
		// cache that the getRank and getPoint callbacks read.
		Player player = param.player;

		_curCharaId = player.currentCharacterId;

		// JP:ボタン有効化
		{
			// The arrows appear only when the player has at least two enabled characters to cycle
			// through.
			bool buttonEnabled = 1 < player.getEnableCharaCount();

		    _leftButton.gameObject.SetActive(buttonEnabled);
		    _rightButton.gameObject.SetActive(buttonEnabled);
		}

		// JP:表示しているキャラクター情報の設定
		setCharacterInfo();
		initCharacterIcons();
		
		// JP:ランキングリストの初期化
		_rankingList.init(
			getCurrentCharacter,
			selectRanking,
			getCurRankingSeason,
			getRank,
			getPoint,
			getAvatarIcon
			);

		// JP:ランキング詳細表示の初期化
		_rankingDetail.init(
			getCurrentCharacter,
			getCurRankingSeason,
			getCurRankingId,
			getCurRankingGrade,
			getRank,
			setRank,
			getAvatarIcon,
			setAvatarSkillData
			);

		DataManager dm = SingletonBase<DataManager>.getInstance();

		RankingSeason season = dm.ranking.getCurrentSeason();

		// JP:ランキング期間
		MasterLocaleDriver ml = dm.masterLocale;
		
		// The period text comes from dm.ranking.getCurrentSeason(), while the views get
		// param.season through getCurRankingSeason.
		_rankingPeriod.text = UIFormat.replaceRankingHeldPeriod(
			ml.get(LocaleDef.RANKING.STRING_674).msg,
			season.startTime,
			season.endTime);

		Camera camera = SingletonBaseWithGameObject<CameraManager>.getInstance().getCamera(CameraManager.LAYER.OVERLAY_3D);
		camera.transform.position = _cameraPos;
	    camera.transform.rotation = Quaternion.Euler(_cameraRot);

	    // Fits the camera viewport to the widget, so the 3D model is drawn inside that area.
	    CameraUtils.setViewportFromUIWidget(_renderingArea, camera);

		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		_rankingList.addFrameInTask(tasks);
		// The list's opening frame-in only runs once Update starts executing the queue.
		_taskQ.add(tasks);

		// All setup runs synchronously, so the coroutine ends on its first step.
		yield break;
	}

	protected override void preStartAnim()
	{
		base.preStartAnim();
		// The overlay is moved onto the OVERLAY_NEAR_2D layer together with the subtree under it.
		_overlayNear2D.SetLayerRecursively((int)CameraManager.LAYER.OVERLAY_NEAR_2D);
	}
	
	void Update()
	{
		// Nothing queued moves forward without this call, including transitions, dialogs and
		// closing.
		_taskQ.execute();
	}

	protected override bool close(Action callback = null)
	{
		// Returns false without closing while any task is queued. After the base close, the
		// caller's callback runs first, then both views are ended.
		return _taskQ.isEmpty && 
			base.close(() => 
			           {
							callCallback(callback);
							_rankingList.end();
							_rankingDetail.end();	
					   }
				);
	}

	protected override void onEnd()
	{
		base.onEnd();

		// Stops the queue and drops pooled icons before waking the list's background objects.
		_taskQ.end();
		_iconPool.clear();

		_rankingList.wakeBackGroundRunningObjects();
	}

	private PlayerCharacter getCurrentCharacter()
	{
		return param.player.getPlayerCharacter(_curCharaId);
	}

	private RankingSeason getCurRankingSeason()
	{
		return param.season;
	}

	private uint getCurRankingId()
	{
		return _curRankingId;
	}

	private RankingGrade getCurRankingGrade()
	{
		return _curViewGrade;
	}

	private bool selectRanking(MasterRanking ranking)
	{
		//JPLOG:イベント実行中だった
		if(!_taskQ.isEmpty)
		{
			return false;
		}

		if (!_rankingList.isIdle())
		{
			return false;
		}

		if (!_rankingDetail.isIdle())
		{
			return false;
		}

		_curRankingId = ranking.rankingId;

		// JP:グレードの取得
		PlayerCharacter character = param.player.getPlayerCharacter(_curCharaId);

		// With no record for this ranking, LOWEST_RANK is used to look up the grade, so the
		// lowest grade is shown.
		uint rank = LOWEST_RANK;

		if (character.isExistRanking(_curRankingId))
		{
			rank = character.getRanking(_curRankingId).displayRank;
		}

		// With no record, RankingGrade.getByRank(param.season, 9999999) gives the grade shown.
		_curViewGrade = RankingGrade.getByRank(param.season, rank);

		MasterAvatarDriver mad = SingletonBase<DataManager>.getInstance().masterAvatar;

		// The class is looked up by ranking id and by the class grade that matches the viewed
		// grade.
		MasterClass classInfo = mad.getClass(
			_curRankingId,
			RankingGrade.getTargetClassGrade(_curViewGrade),
			1);

		_avatarSkillWindow.setData(classInfo);

		TaskSystem.Tasks tasks = new TaskSystem.Tasks();

		// The list leaves and the detail view enters in one batch, in that order.
		_rankingList.addFrameOutTask(tasks);
		_rankingDetail.addFrameInTask(tasks);

		_taskQ.add(tasks);

		return true;
	}

	private void initCharacterIcons()
	{
		Player player = param.player;

		// Icons at or beyond the enabled count are hidden. For example, with 3 enabled characters
		// and 5 icons, only indices 0 to 2 are active.
		for (int i = 0;i < _charaIcons.Length;++i)
		{
			_charaIcons[i].gameObject.SetActive(i < player.getEnableCharaCount());
		}
	}
	
	private void setCharacterInfo()
	{
		// JP:キャラクター名の設定
		_charaName.text = param.player.getPlayerCharacter(_curCharaId).name;

		// JP:アイコンの選択Toggleを設定する
	    // EN:Set the selection Toggle of the icon
		foreach (UIButtonCustom icon in _charaIcons)
		{
		    // All icons are cleared first so only the selected character's icon stays highlighted.
		    // This requires _curCharaId to be a valid icon index.
		    icon.selected = false;
		}
		
		_charaIcons[_curCharaId].selected = true;

		PlayerCharacter character = param.player.getPlayerCharacter(_curCharaId);

		Sys.assert(character != null, "character is null.");

		DataManager dm = SingletonBase<DataManager>.getInstance();

		// JP:順位取得
		foreach (MasterRanking masterRank in dm.masterRanking.getAllSortedDispId())
		{
			uint rankingId = masterRank.rankingId;
			
			// Rankings with no record stay at rank 0 and point 0. getRank shows locale text for
			// rank 0.
			uint displayRank = 0;
			uint point = 0;

			if (character.isExistRanking(rankingId))
			{
				AbstractCharacter.MyRanking ranking = character.getRanking(rankingId);

				displayRank = ranking.displayRank;
				point = ranking.point;
			}

			// Every ranking in the master table gets an entry, and each character switch replaces
			// the values.
			if (!_myRanks.ContainsKey(rankingId))
			{
				_myRanks.Add(rankingId, null);
			}

			_myRanks[rankingId] = new RankInfo(displayRank, point);
		}
	}

	private string getRank(uint rankingId)
	{
		DataManager dm = SingletonBase<DataManager>.getInstance();

		MasterLocaleDriver ml = dm.masterLocale;
		
		uint rank = 0;

		if (_myRanks.ContainsKey(rankingId))
		{
			rank = (_myRanks[rankingId] as RankInfo).rank;
		}

		// Rank 0 means unranked and shows the STRING_671 locale text. Any other rank, such as 12,
		// is shown as "12".
		return rank == 0 ? ml.get(LocaleDef.RANKING.STRING_671).msg : rank.ToString();
	}
	
	private string getPoint(uint rankingId)
	{
		uint point = 0;
		
		if (_myRanks.ContainsKey(rankingId))
		{
			point = (_myRanks[rankingId] as RankInfo).point;
		}
		
		// A missing entry shows as "0".
		return point.ToString();
	}

	private void setRank(uint rankingId, RankInfo rankInfo)
	{
		// The Hashtable indexer adds the entry if it is missing. The detail view is refreshed so
		// the new rank shows at once.
		_myRanks[rankingId] = rankInfo;

		_rankingDetail.updateView();
	}

	private bool addSelectCharacterTasks(
		TaskSystem.Tasks tasks,
		uint characterId)
	{
		// Refuses while the queue is busy or when the target id is uint.MaxValue.
		if (!_taskQ.isEmpty || (characterId == uint.MaxValue))
		{
			return false;
		}

		if (!_rankingList.addFrameOutTask(tasks)) { return false; }

	    // The switch step sits between frame-out and frame-in, so the name, icon selection and
	    // ranks change while the list is off screen.
	    tasks.Add(new Task(() => 
		                   {
								_curCharaId = characterId;
								setCharacterInfo();
		                   }));

		if (!_rankingList.addFrameInTask(tasks)) { return false; }
		
		return true;
	}

	private void getAvatarIcon(AbstractCharacter character, uint rankingId, RankingGrade grade, Action<Texture> setTex)
	{
		// One pooled icon per character, ranking and grade. For example, code C, ranking 3 and
		// grade key G give the key "C_3_G".
		string key = character.characterCode + "_" + rankingId + "_" + grade.key;

		AbstractCharacter.Avatar avatar = MasterAvatarDriver.createAvatarByRankingGrade(character.avatar, rankingId, grade);

		_iconPool.create(key, avatar, setTex);
	}
	
	private void setAvatarSkillData(MasterClass classInfo)
	{
		_avatarSkillWindow.setData(classInfo);
	}

	///////////////////////////////////////////////////
	/// nested
	///////////////////////////////////////////////////
	public class RankInfo
	{
		public uint rank;
		public uint point;

		public RankInfo(uint rank, uint point)
		{
			this.rank = rank; this.point = point;
		}
	}

	public delegate void GetAvatarIcon(AbstractCharacter character, uint rankingId, RankingGrade grade, Action<Texture> setTex);

	/// <summary>
	/// Moves an emblem in two tweened legs: first horizontally to the target's x at the start
	/// height, then vertically onto the target. It is then reparented under the header at the
	/// target's world position. Call update every frame so the queued steps run.
	/// </summary>
	private class MoveEmblem
	{
		private Transform _dialog;
		private Transform _header;
		private Transform _target;

		private TweenPositionCustom _horizontal;
		private TweenPositionCustom _vertical;

		// JP:TaskQueue
		private TaskQueue _taskQ = new TaskQueue(null, null);

		public MoveEmblem(Transform dialog, Transform header, Transform target, TweenPositionCustom horizontal, TweenPositionCustom vertical)
		{
			_dialog = dialog;
			_header = header;
			_target = target;

			_horizontal = horizontal;
			_vertical = vertical;
		}

		public void update()
		{
			_taskQ.execute();
		}

		public void move(Transform from)
		{
			// The emblem is reparented before its world position is set, so its local position is
			// measured in dialog space.
			_horizontal.transform.parent = _dialog;
			_horizontal.transform.position = from.position;
			
			// The turning point between the two legs: the target's local x, the start's local y,
			// and z = 0.
			Vector3 pos = new Vector3(_target.transform.localPosition.x, _horizontal.transform.localPosition.y, 0);

			_taskQ.add(
				new Task(() => 
				{
					_horizontal.from = _horizontal.transform.localPosition;
					_horizontal.to = pos;

					_horizontal.tweenFactor = 0f;
					_horizontal.PlayForward();
				}, 
				() =>
			(_horizontal.enabled) ? TaskSystem.RESULT.RUNNING : TaskSystem.RESULT.SUCCEED));

			_taskQ.add(
				new Task(() => 
				{
					_vertical.from = pos;
					_vertical.to = _target.transform.localPosition;
					
					_vertical.tweenFactor = 0f;
					_vertical.PlayForward();
				}, 
				() =>
				(_vertical.enabled) ? TaskSystem.RESULT.RUNNING : TaskSystem.RESULT.SUCCEED,
				() =>
				{
					// Runs after the vertical tween ends. It moves the emblem under the header and
					// snaps it onto the target.
					_vertical.transform.parent = _header;
					_vertical.transform.position = _target.transform.position;
				}));
			
			_taskQ.add(new Task(() =>
			                    {
									// Sets every from and to to the final position, so replaying
									// either tween leaves the emblem where it is.
									_horizontal.from = _horizontal.to = 
											_vertical.from = _vertical.to  = _vertical.transform.localPosition;
			                    }));
		}
	}
}
