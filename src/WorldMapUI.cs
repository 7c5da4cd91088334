/*
 * Drives the world-map screen. It pans and zooms the map layers, keeps dungeon icons and
 * off-screen arrow markers in step with the view, and turns button, gesture and banner input into
 * work on one shared task queue. Update runs that queue each frame, and most click handlers ignore
 * input while it still holds tasks, so the queue also acts as a busy lock. Drag and pinch
 * callbacks set a speed vector that Update applies through offsetWorld, which clamps the position
 * against bounds grown by addContinent and the zoom set by scaleWorld. Dungeon entry goes through
 * selectDungeon, an optional warning task, then a recursive chain of floor-select and clan ID
 * dialogs driven by PreDungeonEntryDialogParam flags, before the scene is asked to move. init must
 * run before the bounds and on-screen checks give real results, and end releases gesture
 * callbacks, loaded prefabs, icons and child UI objects.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class WorldMapUI : AbstractUIRoot
{
	public override AbstractMasterUIButtonStateBase.TYPE uiType { get { return AbstractMasterUIButtonStateBase.TYPE.WorldMap; } }

	/// <summary>
	/// Pairs a button-state key with the button it controls; arrays of these are handed to the base
	/// class's setButtonState and instantiateSelectionIcons.
	/// </summary>
	[Serializable]
	public class Button : IButton<MasterWorldMapUIButtonState.BUTTON>
	{
		[SerializeField]
		private MasterWorldMapUIButtonState.BUTTON _key;
		[SerializeField]
		private UIButtonCustom _button;

		public MasterWorldMapUIButtonState.BUTTON key { get { return _key; } }
		public UIButtonCustom button { get { return _button; } }
	}

	[Serializable]
	private class NewNotificationIcon
	{
		[SerializeField]
		private GameObject _newObj = null;
		[SerializeField]
		private UILabel _newCount = null;

		/// <summary>
		/// Shows the badge only for a count of one or more, but the label text is written even when
		/// the count is zero and the badge is hidden.
		/// </summary>
		public void setNewNotification(int newCount)
		{
			_newObj.SetActive(0 < newCount);
			_newCount.text = newCount.ToString();
		}
	}

	[SerializeField]
	private UIPanel _uiRootPanel = null;	// 広域マップでユーザが見える範囲のサイズ

	[SerializeField]
	private WorldMapScene _worldMapScene = null;
	[SerializeField]
	private Transform _mapRoot = null;
	[SerializeField]
	private Transform _dungeonIconRoot = null;
	[SerializeField]
	private Transform _arrowIconRoot = null;
	[SerializeField]
	private Transform _effectRoot = null;
	[SerializeField]
	private GameObject[] _uiObjs = null;
	[SerializeField]
	private Button[] _buttons = null;

	/// <summary>
	/// Zoom levels that onClickScale cycles through.
	/// </summary>
	[SerializeField]
	private float[] _magnifySteps = null;

	/// <summary>
	/// Delay before each already-appeared dungeon icon is created, plus the pauses before a release
	/// dialog and before the camera returns after all release notifications.
	/// </summary>
	[SerializeField]
	private float _iconAppearInterval = 0.5f;
	[SerializeField]
	private float _releaseBeforeWaitDialog = 0.5f;
	[SerializeField]
	private float _releaseAfterWait = 1.0f;

	/// <summary>
	/// Zoom limits used by scaleWorld; the constants are only the defaults of these serialized
	/// fields, so values set in the scene take effect instead.
	/// </summary>
	[SerializeField]
	private float _worldScaleMin = WORLD_SCALE_MIN;
	[SerializeField]
	private float _worldScaleMax = WORLD_SCALE_MAX;
	[SerializeField]
	private float _worldScale = 1.0f;
	/// <summary>
	/// Pan offset restored by addContinent and targeted by the camera return after release
	/// notifications.
	/// </summary>
	[SerializeField]
	private Vector3 _worldOffsetIni = Vector3.zero;
	/// <summary>
	/// Current clamped pan offset; only offsetWorld writes it.
	/// </summary>
	private Vector3 _worldOffsetPos = Vector3.zero;
	/// <summary>
	/// Per-frame pan velocity set by drag and pinch, applied in Update and decayed there by
	/// friction.
	/// </summary>
	private Vector3 _worldOffsetSpd = Vector3.zero;

	/// <summary>
	/// Press state comes from the PRESS gesture; the drag flag is set by the drag and pinch
	/// callbacks and cleared by Update once applied.
	/// </summary>
	private bool _isPress = false;
	private bool _isDrag = false;

	/// <summary>
	/// Handles of the registered gesture callbacks, kept so end can remove them.
	/// </summary>
	private List<IHandle> _gesHdls = new List<IHandle>();
	/// <summary>
	/// Dungeon icons keyed by dungeon id; addCreateDungeonIconTasks reuses an existing entry, so an
	/// id never gets a second icon there.
	/// </summary>
	private Dictionary<uint, WorldMapUIIconDungeon> _dungeonIcons = new Dictionary<uint, WorldMapUIIconDungeon>();
	/// <summary>
	/// Arrow marker for each dungeon icon that is open, enabled and fully outside the visible
	/// panel.
	/// </summary>
	private Dictionary<WorldMapUIIconDungeon, WorldMapUIIconArrow> _arrows = new Dictionary<WorldMapUIIconDungeon, WorldMapUIIconArrow>();
	private WorldMapUIIconDungeon _curSelectedDungeon = null;

	/// <summary>
	/// Bounding box of all added continents in map space; it starts as an empty rect at the origin,
	/// so the origin always stays inside it.
	/// </summary>
	private Rect _worldSize = new Rect();

	private const float WORLD_SCALE_MIN = 0.6f;
	private const float WORLD_SCALE_MAX = 2.0f;
	/// <summary>
	/// Each continent counts as a 1024 by 768 area centred on its local position when the bounds
	/// are grown.
	/// </summary>
	private const float WORLD_MAP_WIDTH_MAX = 1024.0f;
	private const float WORLD_MAP_HEIGHT_MAX = 768.0f;

	/// <summary>
	/// Turns the pinch length rate into a zoom step, so a rate of 0.04 changes the scale by 0.1.
	/// </summary>
	private const float PINCH_CORRECTION_VALUE = 2.5f;

	private const int DUNGEON_START_FLOOR = 1;
	private const string DUNGEON_ICON_PREFAB_NAME = "IconDungeon";

	private GameObject _arrowIconPrefab = null;
	private IHandle _dungeonIconHdl = null;
	private IHandle _arrowIconHdl = null;
	private float _uiRootWidthHalf = 0f;
	private float _uiRootHeightHalf = 0f;
	private Func<uint, bool> _isHeroDungeon = null;

	/// <summary>
	/// Shared work queue run in Update; the public handlers check isEmpty to ignore input while
	/// earlier work is still running.
	/// </summary>
	private TaskQueue _taskQ = new TaskQueue();
	private WorldMapUIRightObject _rightObject = null;
	private WorldMapUITopRightObject _topRightObject = null;
	private WorldMapUITopLeftObject _topLeftObject = null;
	private BannerWindow _bannerWindow = null;

	private List<IWorldMapUIObject> _uiObjects = new List<IWorldMapUIObject>();

	/// <summary>
	/// Gates banner taps only; changed from outside through setClickable.
	/// </summary>
	private bool _isClickable = false;

	/// <summary>
	/// Friction rate per second and the cap on the per-frame damping factor used in Update.
	/// </summary>
	private const float MOVE_FRICTION = 10;
	private const float MOVE_FRICTION_MAX = 1;

	public Dictionary<uint, WorldMapUIIconDungeon> dungeonIcons
	{
		get
		{
			return this._dungeonIcons;
		}
	}

	public UIPanel uiRootPanel
	{
		get
		{
			return this._uiRootPanel;
		}
	}

	/// <summary>
	/// Allowed range for the pan offset: the map bounds are negated and scaled, then pulled in by
	/// half the visible panel so a map edge cannot cross the panel edge. Negating reverses min and
	/// max, so the initializer assigns them crosswise. Example: one continent at the origin (bounds
	/// -512..512), scale 1, panel width 800 gives computed values 112 and -112, so offset x is kept
	/// within -112..112.
	/// </summary>
	private Rect mapRect
	{
		get
		{
			float xMin = -this._worldSize.xMin * _worldScale - _uiRootWidthHalf;
			float xMax = -this._worldSize.xMax * _worldScale + _uiRootWidthHalf;
			float yMin = -this._worldSize.yMin * _worldScale - _uiRootHeightHalf;
			float yMax = -this._worldSize.yMax *  _worldScale + _uiRootHeightHalf;
			return new Rect() { xMin = xMax, xMax = xMin, yMin = yMax, yMax = yMin };
		}
	}

	/// <summary>
	/// True while the shared queue holds work, the same condition the handlers here use to refuse
	/// input.
	/// </summary>
	public bool hasTasks
	{
		get
		{
			return !_taskQ.isEmpty;
		}
	}

	/// <summary>
	/// Stores the hero-dungeon predicate used by the decide handlers and the right-hand panel, then
	/// caches half the panel size for mapRect, screenInDecision and arrow placement; until this
	/// runs those halves are zero.
	/// </summary>
	public void init(Func<uint, bool> isHeroDungeon)
	{
		_isHeroDungeon = isHeroDungeon;
		base.init();

		Sys.assert(_uiRootPanel != null, "uiRootPanel is null.");
		Sys.assert(_worldMapScene != null, "worldMapScene is null.");
		Sys.assert(_dungeonIconRoot != null, "iconRoot is null.");

		_uiRootWidthHalf = _uiRootPanel.width * 0.5f;
		_uiRootHeightHalf = _uiRootPanel.height * 0.5f;
	}

	/// <summary>
	/// Registration is deferred into the queue, so the callbacks start only when Update reaches
	/// this task; their handles are collected for removal in end.
	/// </summary>
	public void addInitGestureCBTasks()
	{
		_taskQ.add(new Task(() =>
		{
			InputReceiver ir = SingletonBaseWithGameObject<InputReceiver>.getInstance();
			_gesHdls.Add(ir.addCB(InputReceiver.TYPE.PRESS, this.onPress));
			_gesHdls.Add(ir.addCB(InputReceiver.TYPE.PINCH, this.onChangePinch));
			_gesHdls.Add(ir.addCB(InputReceiver.TYPE.SINGLE_DRAG, this.onDrag));
			_gesHdls.Add(ir.addCB(InputReceiver.TYPE.SINGLE_TAP, this.onTap));
		}));
	}

	public override void end()
	{
		base.end();

		// The queue is stopped first so no pending task runs against objects torn down below.
		_taskQ.forceEnd();

		InputReceiver ir = SingletonBaseWithGameObject<InputReceiver>.getInstance();
		if (ir != null)
		{
			// Callbacks are removed in reverse order of registration.
			_gesHdls.Reverse();
			_gesHdls.ForEach(h => ir.rmCB(h));
			_gesHdls.Clear();
		}
		ResourceManager rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		if (rm != null)
		{
			if (_dungeonIconHdl != null)
			{
				rm.unload(_dungeonIconHdl);
				_dungeonIconHdl = null;
			}
			if (_arrowIconHdl != null)
			{
				rm.unload(_arrowIconHdl);
				_arrowIconHdl = null;
			}
		}
		// Iterates a copy of the keys and rechecks each one, so entries removed while icons are
		// being ended, such as through destroyDungeonIcon, do not break the loop.
		var dungeonIds = new List<uint>(_dungeonIcons.Keys);
		foreach (uint id in dungeonIds)
		{
			if (!_dungeonIcons.ContainsKey(id))
			{
				continue;
			}
			var icon = _dungeonIcons[id];
			icon.forceEnd();
		}
		_dungeonIcons.Clear();

		foreach(IWorldMapUIObject wui in _uiObjects)
		{
			wui.end();
		}
		_uiObjects.Clear();
	}

	/// <summary>
	/// Grows _worldSize by the continent's area, then re-applies the initial offset and current
	/// scale so the clamp range and layer transforms follow the new bounds; any pan the user made
	/// is reset to _worldOffsetIni. Example: a continent at x 1000 pushes xMax to at least 1512.
	/// </summary>
	public void addContinent(WorldMapContinent continent)
	{
		continent.transform.SetParentKeepingLocalWithoutLayer(_mapRoot);

		Vector3 p = continent.transform.localPosition;
		_worldSize.xMin = Mathf.Min(_worldSize.xMin, p.x - WORLD_MAP_WIDTH_MAX * 0.5f);
		_worldSize.xMax = Mathf.Max(_worldSize.xMax, p.x + WORLD_MAP_WIDTH_MAX * 0.5f);
		_worldSize.yMin = Mathf.Min(_worldSize.yMin, p.y - WORLD_MAP_HEIGHT_MAX * 0.5f);
		_worldSize.yMax = Mathf.Max(_worldSize.yMax, p.y + WORLD_MAP_HEIGHT_MAX * 0.5f);
		offsetWorld(_worldOffsetIni);
		scaleWorld(_worldScale);
	}

	public void addFog(WorldMapFog fog)
	{
		// Fog is placed under the effect root, so it pans and scales with the map in offsetWorld
		// and scaleWorld.
		fog.transform.SetParentKeepingLocalWithoutLayer(_effectRoot);
	}

	public bool onClickUnionBaseIcon()
	{
		if (!_taskQ.isEmpty)
		{
			return false;
		}

		return _worldMapScene.moveToUnionBase();
	}

	/// <summary>
	/// Handed to every icon as its select callback. Returns true when the info panel or a tutorial
	/// message is shown, false when input is ignored or the same icon is deselected, and null when
	/// the panel refuses to show the info.
	/// </summary>
	public bool? selectDungeonIcon(WorldMapUIIconDungeon select)
	{
		if (!_taskQ.isEmpty)
		{
			return false;
		}
		if(select == null || select.texture == null)
		{
			return false;
		}

		// 初心者ダンジョンへの冒険開始直後ならスキル詳細を含むダイアログを出す
		if(select.dungeon.m.dungeonId == TutorialEventTask.TRAINING_DUNGEON_ID)
		{
			var tm = SingletonBase<TutorialManager>.getInstance();
			// The training dungeon gets message 01 while the first explanation is complete and the
			// second is not, otherwise message 02 once the player's tutorial has ended; with
			// neither, the value stays 0 and the normal selection below runs.
			var firstExplanationTutorialMessage = 0u;
			if(tm.isCompleteTutorial(TutorialDef.ID.FIRST_DUNGEON_EXPLANATION) && !tm.isCompleteTutorial(TutorialDef.ID.FIRST_DUNGEON_EXPLANATION_2))
			{
				firstExplanationTutorialMessage = TutorialEventTask.TRAINING_DUNGEON_MESSAGE_01;
			}
			else if(SingletonBase<DataManager>.getInstance().player.getMine().playerTutorialState.isTutorialEnd)
			{
				firstExplanationTutorialMessage = TutorialEventTask.TRAINING_DUNGEON_MESSAGE_02;
			}

			if(firstExplanationTutorialMessage != 0)
			{
				if(_taskQ.isEmpty)
				{
					TaskSystem.Tasks tasks = new TaskSystem.Tasks();
					tm.addDispTutorialMessageTask(tasks, firstExplanationTutorialMessage);
					_taskQ.add(tasks);
					return true;
				}
				else
				{
					return null;
				}
			}
		}

		// Tapping the selected icon again closes the panel; because of the short-circuit, disable
		// is only called for that same icon, and if it returns false the code falls through and
		// shows the info again.
		if (_curSelectedDungeon == select &&
			_rightObject.disable())
		{
			_curSelectedDungeon = null;
			return false;
		}
		SingletonBaseWithGameObject<NewTutorialManager>.getInstance().setEndWaitButton();

		// ダンジョン詳細表示（前処理
		var taskBeforeView = new Task(() =>
		{
			_worldMapScene.onPreDungeonSimpleInfoView(select);
		});
	
		// ダンジョン詳細表示（後処理
		var taskAfterView = new Task(() =>
		{
			_worldMapScene.onPostDungeonSimpleInfoView(select);
		});

		// The selection is recorded only when the panel accepts the request; the two tasks let the
		// scene act before and after the info display.
		if (_rightObject.viewInfo(select, taskBeforeView, taskAfterView))
		{
			_curSelectedDungeon = select;
			return true;
		}
		return null;
	}
	public void onClickDungeonSimpleInfoClose()
	{
		UIInteractionUtils.clickCloseButtonProc(
			() =>
			{
				return _rightObject.disable();
			},
			null,
			null,
			SoundDef.SE_COMMON.DECIDE,
			SoundDef.SE_COMMON.CANCEL,
			SoundDef.SE_COMMON.CANCEL);
	}

	public void onClickWorldMap()
	{
		_rightObject.disable();
	}

	/// <summary>
	/// Needs a selected dungeon. For a hero dungeon that is not enabled it queues an error dialog
	/// and still returns true, since the click was handled; otherwise entry starts with the default
	/// arguments, which means floor 0 with the floor-select dialog and the pre-move warning.
	/// </summary>
	public bool onClickDecideDungeonLeft()
	{
		Dungeon dungeon = this._curSelectedDungeon.dungeon;
		if (!_taskQ.isEmpty	|| !dungeon.isAppear)
		{
			return false;
		}

		uint dungeonId = dungeon.m.dungeonId;
		if (_isHeroDungeon(dungeonId))
		{
			if (!this._curSelectedDungeon.characterDungeon.isEnabled)
			{
				//冒険不可のキャラです
				var param = new CommonDialogSingleButtonParam();
				var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
				param.titleLabel = masterLocale.get(LocaleDef.COMMON.SE_ERROR).msg;
				param.contentLabel = masterLocale.get(LocaleDef.WORLD_MAP.ADVENTURE_NOT_YET_CONTINUE).msg;
				param.button.label = masterLocale.get(LocaleDef.COMMON.IDENTIFY).msg;
				_taskQ.add(new GameMainWaitDialogTask(param, null, true, false));
				return true;
			}
			selectDungeon(dungeonId, dungeon.appearId);
		}
		else
		{
			// 初クリアからの交流クエストを編成確定で中断しようとした場合は中断できないようにする
			SingletonBaseWithGameObject<NewTutorialManager>.getInstance().setEndWaitButton();
			selectDungeon(dungeonId, dungeon.appearId);
		}

		return true;
	}

	/// <summary>
	/// Hero dungeons enter floor 1 directly with isViewing set, skipping the floor dialog and the
	/// move warning, but only if the invitation is accepted; other dungeons start an invite entry
	/// that selects a floor and then shows the clan ID.
	/// </summary>
	public bool onClickDecideDungeonRight()
	{
		Dungeon dungeon = this._curSelectedDungeon.dungeon;
		if (!_taskQ.isEmpty	|| !dungeon.isAppear)
		{
			return false;
		}
		uint dungeonId = dungeon.m.dungeonId;
		if (_isHeroDungeon(dungeonId))
		{
			if (!this._curSelectedDungeon.characterDungeon.isAccepted)
			{
				//招待受諾不可
				var param = new CommonDialogSingleButtonParam();
				var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
				param.titleLabel = masterLocale.get(LocaleDef.COMMON.SE_ERROR).msg;
				param.contentLabel = masterLocale.get(LocaleDef.WORLD_MAP.ADVENTURE_NOT_YET_CONTINUE).msg;
				param.button.label = masterLocale.get(LocaleDef.COMMON.IDENTIFY).msg;
				_taskQ.add(new GameMainWaitDialogTask(param, null, true, false));
				return false;
			}
			selectDungeon(dungeonId, dungeon.appearId, 1, false, false, false, false, true);
		}
		else
		{
			_worldMapScene.onClickInviteButton();
			selectDungeon(dungeonId, dungeon.appearId, 0, true, true, true, false, false);
		}

		return true;
	}

	/// <summary>
	/// Cycles the zoom: picks the first entry, in array order, above the current scale, and wraps
	/// to the first entry when none is larger. With steps [1, 1.5, 2], a scale of 1.5 becomes 2 and
	/// a scale of 2 becomes 1. A null array counts as handled with no change.
	/// </summary>
	public bool onClickScale()
	{
		if (!this._taskQ.isEmpty)
		{
			return false;
		}
		if (this._magnifySteps == null)
		{
			return true;
		}
		int stepCount = this._magnifySteps.Length;
		for (int i = 0; i < stepCount; i++)
		{
			float step = this._magnifySteps[i];
			if (step > this._worldScale)
			{
				this.scaleWorld(step);
				return true;
			}
		}
		if (0 < stepCount)
		{
			this.scaleWorld(this._magnifySteps[0]);
		}
		return true;
	}

	public bool onClickGiftBox()
	{
		if (!_taskQ.isEmpty)
		{
			return false;
		}
		var gifts = SingletonBase<DataManager>.getInstance().player.getMine().getGifts();
		// Sorts gifts newest first by sent time; the task after the dialog refreshes the badge
		// once the dialog task has finished.
		gifts.Sort((a, b) => DateTime.Compare(b.sentTime, a.sentTime));
		var param = new GiftBoxDialogParam(gifts);
		param.addEntryCallback(GiftBoxDialog.DISP_STATE.AVATAR_LIST, this._worldMapScene.addOpenAvatarListTask);
		_taskQ.add(new GameMainWaitDialogTask(param));
		_taskQ.add(new Task(() =>
		{
			_topRightObject.setGiftNewNotification();
		}));
		return true;
	}

	public bool onClickNotice()
	{
		if (!_taskQ.isEmpty)
		{
			return false;
		}
		_taskQ.add(new GameMainWaitDialogTask(new NoticeListDialogParam()));
		_taskQ.add(new Task(() =>
		{
			_topRightObject.setNoticeNewNotification();
		}));
		return true;
	}

	public bool onClickInputClanId()
	{
		if (!_taskQ.isEmpty)
		{
			return false;
		}
		// Starts the invite-code path: no dungeon yet, no floor select, and the clan ID input
		// step; the ids are filled in later from the invite.
		selectDungeon(0, 0, 0, true, false, false, true);
		return true;
	}

	/// <summary>
	/// Queues one sub-queue per notification, then a pause and a pan back to _worldOffsetIni; an
	/// empty list queues nothing, not even the pan back. Each sub-queue looks its icon up only when
	/// it runs, so icons created by earlier tasks are found.
	/// </summary>
	public void addDungeonRequireCompNotifyTask(List<ReleaseNotfy> notifies)
	{
		if (notifies.Count <= 0)
		{
			return;
		}

		notifies.ForEach((notify) =>
		{
			var task = notify.task;
			var mDungeon = notify.dungeon.m;
			var taskQ = new TaskQueue();
			WorldMapUIIconDungeon icon = null;

			taskQ.add(new Task(() =>
			{
				uint dungeonId = mDungeon.dungeonId;
				if (_dungeonIcons.ContainsKey(dungeonId))
				{
					icon = _dungeonIcons[dungeonId];
				}
				// Without an icon, only the notification's own dialog task is run.
				if (icon == null) //なぜか見つかならいよ。。
				{
					taskQ.add(task);
					return;
				}
				// The target is clamped up front because offsetWorld clamps every step, and a
				// target outside the range could never come within MoveCameraTask's stop distance.
				Vector3 pos = calcLimitPos(mapRect.center - mDungeon.prefabPos);

				taskQ.add(new MoveCameraTask(pos, () => _worldOffsetPos, offsetWorld));

				// Starts the release animation and waits until the icon stops reporting it as
				// playing; a null icon ends the wait at once.
				taskQ.add(new Task(() => {
					icon.startReleaseAnim();
				}, () =>
				{
					if (icon == null)
					{
						return TaskSystem.RESULT.SUCCEED;
					}
					return (icon.isPlayReleaseStartAnim) ? TaskSystem.RESULT.RUNNING : TaskSystem.RESULT.SUCCEED;
				}
				));

				// These steps are appended to the same sub-queue while its first task runs, so
				// they follow it in order.
				taskQ.add(new WaitTimeTask(_releaseBeforeWaitDialog));

				taskQ.add(task);
			}));

			_taskQ.add(taskQ);
		});

		_taskQ.add(new WaitTimeTask(_releaseAfterWait));

		_taskQ.add(new MoveCameraTask(_worldOffsetIni, () => _worldOffsetPos, offsetWorld));
	}

	/// <summary>
	/// Returns true when the entity overlaps the visible panel on both axes, using half its size
	/// times its parent's scale as the margin. Example: panel half-width 400, entity x 430, half
	/// entity width 40: 430 - 40 = 390 is not above 400, so it still counts as on screen.
	/// </summary>
	public bool screenInDecision(AbstractWorldMapEntity entity)
	{
		Vector3 pos = entity.pos;

		float WIDTH_HALF = this._uiRootWidthHalf;
		float HEIGHT_HALF = this._uiRootHeightHalf;

		// NOTE : 子のScaleは親に依存するので、親のScaleは間接的に反映されているので再度掛ける必要は無し
		if (check(pos.x, entity.width * 0.5f * entity.transform.parent.localScale.x, -WIDTH_HALF, WIDTH_HALF))
		{
			return false;
		}
		if (check(pos.y, entity.height * 0.5f * entity.transform.parent.localScale.y, -HEIGHT_HALF, HEIGHT_HALF))
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Showing the UI also queues the ranking result flow when one is due, and re-initialises the
	/// character selector with this class's select and icon-init callbacks.
	/// </summary>
	public void setUiDisp(bool enabled)
	{
		if (enabled)
		{
			dispRankingResult();
		}
		for (int i = 0; i < this._uiObjs.Length; i++)
		{
			this._uiObjs[i].SetActive(enabled);
		}
		if (_topLeftObject != null)
		{
			_topLeftObject.setUiDisp(enabled);
			if (enabled)
			{
				_topLeftObject.setCharacterPlace();
				_topLeftObject.commonDialogCharaSelect.init(selectCharacter, initCharacterIcon);
			}
		}
		if (null != this._topRightObject)
		{
			this._topRightObject.setUiDisp(enabled);
		}

		if(_bannerWindow != null)
		{
			if(enabled)
			{
				_bannerWindow.frameIn();
			}
			else
			{
				_bannerWindow.frameOut();
			}
		}
	}

	/// <summary>
	/// Appends tasks that load the shared icon prefab once and create this dungeon's icon, or reuse
	/// the one already stored under its id, then pass it to createdIconCallback. Dungeons that have
	/// already appeared get a wait of _iconAppearInterval first, which staggers their icons when
	/// several are queued.
	/// </summary>
	public void addCreateDungeonIconTasks(TaskSystem.Tasks tasks, Dungeon dungeon, Action<WorldMapUIIconDungeon> createdIconCallback)
	{
		WorldMapUIIconDungeon.UIIconDungeonCallbacks callbacks = new WorldMapUIIconDungeon.UIIconDungeonCallbacks(
			this.selectDungeonIcon, this.updateArrowIcon, this.destroyDungeonIcon);

		if (dungeon.isAppear)
		{
			tasks.Add(new WaitTimeTask(_iconAppearInterval));
		}

		addLoadDungeonIconTasks(tasks, (prefab) =>
		{
			WorldMapUIIconDungeon icon = null;

			if (!_dungeonIcons.ContainsKey(dungeon.m.dungeonId))
			{
				GameObject go = Instantiate(prefab) as GameObject;

				icon = go.GetComponent<WorldMapUIIconDungeon>();
				icon.init(callbacks, _dungeonIconRoot.transform, dungeon);
				_dungeonIcons.Add(dungeon.m.dungeonId, icon);
			}
			else
			{
				icon = _dungeonIcons[dungeon.m.dungeonId];
			}

			createdIconCallback(icon);
		});
	}

	public void setNewNotificationCounts()
	{
		// Does nothing until the top-right object has been created.
		if(_topRightObject == null)
		{
			return;
		}
		_topRightObject.setGiftNewNotification();
		_topRightObject.setNoticeNewNotification();
	}

	/// <summary>
	/// Applies the state to this root's own buttons and to the buttons of every registered child UI
	/// object; null data is ignored.
	/// </summary>
	public override void setButtonState(AbstractMasterUIButtonStateBase data)
	{
		if(data == null)
		{
			return;
		}
		MasterWorldMapUIButtonState wuiData = data as MasterWorldMapUIButtonState;
		setButtonState(wuiData, _buttons);

		foreach(IWorldMapUIObject wui in _uiObjects)
		{
			setButtonState(wuiData, wui.buttons);
		}
	}

	public override void setButtonSelectionIcon(AbstractMasterUIButtonStateBase data, Action<CommonSelectionTargetIcon> onEnd)
	{
		instantiateSelectionIcons(data as MasterWorldMapUIButtonState, _buttons, onEnd);

		foreach(IWorldMapUIObject wui in _uiObjects)
		{
			instantiateSelectionIcons(data as MasterWorldMapUIButtonState, wui.buttons, onEnd);
		}
	}

	/// <summary>
	/// Returns false while the scene is moving. Choosing the current character only refreshes the
	/// header; a character still inside a dungeon needs confirmation; any other character is
	/// switched at once.
	/// </summary>
	public bool selectCharacter(CommonDialogCharacterSelectIcon selectIcon, Action<uint> selectResult)
	{
		if (_worldMapScene.isMovingScene)
		{
			return false;
		}

		Player player = SingletonBase<DataManager>.getInstance().player.getMine();
		// This branch runs even while the queue is busy, since it changes no saved state.
		if (selectIcon.characterId == player.currentCharacterId)
		{
			_topLeftObject.setCharaIcon(selectIcon.charaIcon);
			_topLeftObject.setCharaName(player.getCurrentPlayerCharacter().dispCharaId.ToString());
			selectResult(selectIcon.characterId);
			return true;
		}

		if (!_taskQ.isEmpty)
		{
			return false;
		}

		var character = player.getCharacter(selectIcon.characterId);
		// A nonzero dungeon id means the character is still inside a dungeon, so confirming moves
		// straight back into it.
		if (character.dungeon.dungeonId != 0)
		{
			CommonDialogDoubleButtonParam param = new CommonDialogDoubleButtonParam();
			var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
			param.titleLabel = masterLocale.get(LocaleDef.COMMON.CHANGE_IP).msg;
			param.contentLabel = string.Format(masterLocale.get(LocaleDef.COMMON.CHANGE_CHARACTER_WARNING_2).msg, character.name, SingletonBase<DataManager>.getInstance().masterDungeon.get(character.dungeon.dungeonId).name);
			param.rightButton.label = masterLocale.get(LocaleDef.COMMON.MOVE_TO_AD).msg;
			param.rightButton.callback = () =>
			{
				// change character
				// タイムの関係で先にキャラを変更しておくしかない
				// このまま進行してAPIリクエストに失敗すると悲惨なことになるので、GameMainWaitDialogTaskを使わずにLocalSaveTask使って保存する
				DungeonPlay cDungeon = character.dungeon;
				player.setCurrentCharacterId(selectIcon.characterId);
				_taskQ.add(new LocalSaveTask());

				_taskQ.add(new Task(() =>
				{
					SoundManagerExtension.playSE(SingletonBaseWithGameObject<SoundManager>.getInstance(), SoundDef.SE_WORLDMAP.GO_NEXT_DUNGEON);
					_worldMapScene.moveToDungeon(cDungeon.dungeonId, cDungeon.floorId, cDungeon.appearId, cDungeon.isInvite, false, false, false);
					selectResult(selectIcon.characterId);
				}));
			};
			param.leftButton.label = masterLocale.get(LocaleDef.COMMON.BACK).msg;
			_taskQ.add(new GameMainWaitDialogTask(param, null, true, false));
			return true;
		}
		else
		{
			// Switching updates the header, reports the id, saves locally, then refreshes the icon
			// displays and any open info panel for the new character.
			_topLeftObject.setCharaIcon(selectIcon.charaIcon);
			_topLeftObject.setCharaName(character.dispCharaId.ToString());
			selectResult(selectIcon.characterId);

			player.setCurrentCharacterId(selectIcon.characterId);

			_taskQ.add(new LocalSaveTask());

			// 提示ダンジョン表示を更新する
			updateDungeonIcon();

			// 表示中のダンジョン詳細表示を更新する
			if (this._rightObject.isViewSimpleInfo)
			{
				// ダンジョン詳細表示（前処理
				var taskBeforeView = new Task(() =>
				{
					_worldMapScene.onPreDungeonSimpleInfoView(_curSelectedDungeon);
				});

				// ダンジョン詳細表示（後処理
				var taskAfterView = new Task(() =>
				{
					_worldMapScene.onPostDungeonSimpleInfoView(_curSelectedDungeon);
				});
				this._rightObject.viewInfo(_curSelectedDungeon, taskBeforeView, taskAfterView);
			}

			return true;
		}
	}

	/// <summary>
	/// Only the current character's icon triggers a selection, which takes selectCharacter's first
	/// branch and fills the header; the result callback does nothing.
	/// </summary>
	public void initCharacterIcon(CommonDialogCharacterSelectIcon selectIcon)
	{
		uint currentCharaId = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter().characterId;
		if (selectIcon.characterId == currentCharaId)
		{
			selectCharacter(selectIcon, (uint id) => { });
		}
	}

	/// <summary>
	/// For a DungeonId target, attaches a tutorial target icon to the dungeon icon whose id matches
	/// value1, placed from value2; a value that fails to parse trips the assert and leaves the id
	/// 0. Other targets go to the base class.
	/// </summary>
	public override void setTargetPointIcon(string targetPoint, string value1, string value2)
	{
		if (targetPoint == "DungeonId")
		{
			uint dungeonId = 0;
			bool isParsed = uint.TryParse(value1, out dungeonId);
			Sys.assert(isParsed, "value is invalid (dungeonId). " + value1);

			foreach (var item in _dungeonIcons)
			{
				if (item.Key != dungeonId)
				{
					continue;
				}
				var parent = item.Value;
				var icon = instantiateTargetIcon();
				if (icon == null)
				{
					continue;
				}
				Vector3 position = Vector3.zero;
				Vector3 angle = Vector3.zero;
				Vector3 scale = Vector3.zero;
				getTargetPointIconLocation(value2, out position, out angle, out scale);

				icon.init(parent.transform);
				icon.setTransform(position, angle, scale);
				_tutorialDisps.Add(icon);
			}
		}
		else
		{
			base.setTargetPointIcon(targetPoint, value1, value2);
		}
	}

	/// <summary>
	/// Banner taps run their tasks only after setClickable(true) and while the queue is idle; the
	/// delegate returns whether the tasks were accepted.
	/// </summary>
	public void initBanner()
	{
		_bannerWindow.init
		(
			SingletonBase<DataManager>.getInstance().banner.getAll().ToValueArray(),
			(tasks) =>
			{
				if(!_isClickable)
				{
					return false;
				}
				if(!_taskQ.isEmpty)
				{
					return false;
				}
				_taskQ.add(tasks);
				return true;
			},
			new BannerWindow.TypeCommonUtil()
		);
	}

	/// <summary>
	/// Queues a one-button dialog with the collaboration message when one is enabled; the receive
	/// parameters are cleared as soon as the dialog is queued, not after it is shown.
	/// </summary>
	public void dispCollaboInfo()
	{
		DataManager dm = SingletonBase<DataManager>.getInstance();
		Player player = dm.player.getMine();
		if(player == null)
		{
			return;
		}
		Collabo collabo = player.collabo;
		if(collabo == null)
		{
			return;
		}
		if(!collabo.isEnabled)
		{
			return;
		}

		var param = new CommonDialogSingleButtonParam();
		param.titleLabel = collabo.receiveTitle;
		param.contentLabel = collabo.receiveMessage;
		param.button.label = SingletonBase<DataManager>.getInstance().masterLocale.get(LocaleDef.COMMON.IDENTIFY).msg;
		_taskQ.add(new GameMainWaitDialogTask(param, null, true, false));
		collabo.clearReceiveParam();
	}

	public void setClickable(bool isClickable)
	{
		_isClickable = isClickable;
	}

	/// <summary>
	/// Returns false and adds nothing when the player holds no more cards than the limit. Otherwise
	/// the check appends an error dialog and a sale dialog listing every card, each flagged if it
	/// is in a deck, to one sub-queue. The sale dialog's callback runs the check again, which
	/// appends another round while the count still exceeds the limit. Example: 105 cards with a
	/// limit of 100 gives an excess of 5 in the message.
	/// </summary>
	public bool addConfirmPossessionCardCountTasks(TaskSystem.Tasks tasks, Player player)
	{
		TaskQueue taskQ = new TaskQueue();
		// Declared before it is assigned so the lambda can call itself from the sale dialog
		// callback.
		Func<bool> check = null;
		check = () =>
		{
			List<Card> cards = player.cards;
			int cardCount    = cards.Count;
			uint cardMax     = player.cardPossessionCountMax;
			int overCount    = cardCount - (int)cardMax;
			if (overCount <= 0)
			{
				return false;
			}

			//「現在保有しているカード数が最大数を{0}枚超過しているため、{0}枚のカードを売却する必要があります」
			var masterLocale    = SingletonBase<DataManager>.getInstance().masterLocale;
			var param           = new CommonDialogSingleButtonParam();
			param.titleLabel    = masterLocale.get(LocaleDef.COMMON.SE_ERROR).msg;
			param.contentLabel	= UIFormat.replaceCount(masterLocale.get(LocaleDef.WORLD_MAP.CARD_POSSESSION_NUM_WARNING).msg, (uint)overCount);
			param.button.label  = masterLocale.get(LocaleDef.COMMON.IDENTIFY).msg;
			taskQ.add(new GameMainWaitDialogTask(param, null, true, false));

			//売却ダイアログへ
			var deckedCardUids	  = player.getAllDeckCardUids(null);
			CardSaleDialogParam saleDialogParam = new CardSaleDialogParam(() =>
			{
				//再度判定
				check();
			});
			cards.ForEach((card) =>
			{
				bool isDecked					= deckedCardUids.Contains(card.uid);
				ScrollSaleCardIcon.SaleCard c	= new ScrollSaleCardIcon.SaleCard(card, isDecked);
				saleDialogParam.cards.Add(c);
			});
			taskQ.add(new GameMainWaitDialogTask(saleDialogParam));
			return true;
		};

		if (!check())
		{
			return false;
		}
		tasks.Add(taskQ);
		return true;
	}

	/// <summary>
	/// Verifies the scene references and queues the arrow prefab load. The task completes as soon
	/// as the load is requested, and addArrow creates no arrows until the load callback has stored
	/// the prefab.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		Sys.assert(_uiRootPanel != null, "uiRootPanel is null.");
		Sys.assert(_worldMapScene != null, "worldMapScene is null.");
		Sys.assert(_mapRoot != null, "mapRoot is null.");
		Sys.assert(_dungeonIconRoot != null, "dungeonIconRoot is null.");
		Sys.assert(_arrowIconRoot != null, "arrowIconRoot is null.");
		Sys.assert(_effectRoot != null, "effectRoot is null.");

		var resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		bool isEndArrow = false;
		_taskQ.add(new Task(()=> {
			isEndArrow = false;
			_arrowIconHdl = resMgr.loadAsync<GameObject>(PathDef.PACK_TYPE.UI, "IconArrow",
					(prefab) =>
					{
						Sys.assert(prefab != null, "Load failed prefab");
						_arrowIconPrefab = resMgr.getResource<GameObject>(_arrowIconHdl);
						Sys.assert(_arrowIconHdl != null, "failed get component");
					});
			isEndArrow = true;
		}, ()=>{
			return isEndArrow ? TaskSystem.RESULT.SUCCEED : TaskSystem.RESULT.RUNNING;
		}));
	}

	/// <summary>
	/// Runs the queue, then applies panning. When not pressed, or when a drag arrived this frame,
	/// the speed is added to the offset; if the finger is still down the speed is then cleared, so
	/// a held drag moves the map exactly by each delta, while speed left when not pressed keeps
	/// moving the map and decays.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		_taskQ.execute();

		if (!_isPress || _isDrag)
		{
			offsetWorld(_worldOffsetPos + _worldOffsetSpd);
			if (_isDrag && _isPress)
			{
				_worldOffsetSpd = Vector3.zero;
			}
			_isDrag = false;
		}
		// Damping factor is 1 minus 10 times the frame time, floored at zero: about 0.83 per frame
		// at 60 fps, and a frame of 0.1 seconds or longer stops the motion.
		_worldOffsetSpd *= (1.0f - Mathf.Clamp(MOVE_FRICTION * Time.deltaTime, 0.0f, MOVE_FRICTION_MAX));
	}

	private void Destroy()
	{
		end();
	}

	private void hideAllInfoWindow()
	{
		_rightObject.disable();
	}

	/// <summary>
	/// Refreshes only icons whose dungeon exists for the current character.
	/// </summary>
	private void updateDungeonIcon()
	{
		var player = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter();
		foreach(var icon in _dungeonIcons.Values)
		{
			Dungeon dungeon = icon.dungeon;
			if (!player.isExistCharacterDungeon(dungeon.m.dungeonId))
			{
				continue;
			}
			icon.updateIconDisp(player.getCharacterDungeon(dungeon.m.dungeonId));
		}
	}

	private void onPress(object arg)
	{
		this._isPress = ((InputReceiver.PressArg)arg).press;
	}

	/// <summary>
	/// Any tap on the map closes the info panel if it was open, clears the selection and plays the
	/// decide sound.
	/// </summary>
	private void onTap(object arg)
	{
		if (_rightObject.disable())
		{
			_curSelectedDungeon = null;
			SoundManagerExtension.playSE(SingletonBaseWithGameObject<SoundManager>.getInstance(), SoundDef.SE_COMMON.DECIDE);
		}
	}

	/// <summary>
	/// Ignored while the queue is busy. The delta is scaled to a 1136 by 640 reference screen, so
	/// on a screen 2272 pixels wide a 10-pixel drag becomes 5.
	/// </summary>
	private void onDrag(object arg)
	{
		if (!_taskQ.isEmpty)
		{
			return;
		}
		var dragArg = (InputReceiver.DragArg)arg;
		Vector3 delta = dragArg.delta;
		delta.x = delta.x * 1136f / Screen.width;
		delta.y = delta.y * 640f / Screen.height;
		_worldOffsetSpd = delta;
		this._isDrag = true;
	}

	/// <summary>
	/// Zooms by the pinch step, then shifts the pan so the area under the pinch centre follows the
	/// fingers, subtracting the centre's distance from screen centre times the step. Example: a
	/// step of 0.1 with the centre 100 pixels right of screen centre removes 10 from delta.x before
	/// scaling to the reference screen.
	/// </summary>
	private void onChangePinch(object arg)
	{
		if (!_taskQ.isEmpty)
		{
			return;
		}
		var pinchArg = (InputReceiver.PinchArg)arg;
		float per = pinchArg.deltaLenRate * PINCH_CORRECTION_VALUE;
		this.scaleWorld(this._worldScale + per);
		Vector2 delta = pinchArg.delta;
		Vector2 SCREEN_CENTER = FixedUIRootScale.SCREEN_CENTER;
		delta -= (pinchArg.center - SCREEN_CENTER) * per;
		delta.x = delta.x * 1136f / Screen.width;
		delta.y = delta.y * 640f / Screen.height;
		this._worldOffsetSpd = delta;
		this._isDrag = true;
	}

	/// <summary>
	/// Also the icons' arrow callback. Icons that are not open or not enabled never keep an arrow;
	/// otherwise an arrow exists only while the icon is fully outside the panel.
	/// </summary>
	private void updateArrowIcon(WorldMapUIIconDungeon icon)
	{
		if (!icon.isOpned || !icon.isEnabled)
		{
			removeArrow(icon);
			return;
		}
		if (screenInDecision(icon))
		{
			removeArrow(icon);
		}
		else
		{
			addArrow(icon);
		}
	}

	private void destroyDungeonIcon(WorldMapUIIconDungeon icon)
	{
		uint dungeonId = icon.dungeon.m.dungeonId;
		if(_dungeonIcons.ContainsKey(dungeonId))
		{
			_dungeonIcons.Remove(dungeonId);
		}
		if(_arrows.ContainsKey(icon))
		{
			_arrows.Remove(icon);
		}
	}

	/// <summary>
	/// True when a span centred on val with half-size offset lies entirely below min or entirely
	/// above max.
	/// </summary>
	private bool check(float val, float offset, float min, float max)
	{
		if (val + offset < min)
		{
			return true;
		}
		if (val - offset > max)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Creates at most one arrow per icon, and none before the arrow prefab has loaded; the rect
	/// given to the arrow starts at the panel's top-left corner and is shrunk by the arrow's own
	/// size.
	/// </summary>
	private void addArrow(WorldMapUIIconDungeon dungeonIcon)
	{
		if (_arrows.ContainsKey(dungeonIcon))
		{
			return;
		}
		if (_arrowIconPrefab == null)
		{
			return;
		}

		GameObject arrowGo = Instantiate(_arrowIconPrefab) as GameObject;

		WorldMapUIIconArrow arrow = arrowGo.GetComponent<WorldMapUIIconArrow>();
		arrow.init(_arrowIconRoot, dungeonIcon, new Rect(-_uiRootWidthHalf, _uiRootHeightHalf, _uiRootPanel.width - arrow.width, _uiRootPanel.height - arrow.height));
		_arrows.Add(dungeonIcon, arrow);
	}

	private void removeArrow(WorldMapUIIconDungeon dungeonIcon)
	{
		if (!_arrows.ContainsKey(dungeonIcon))
		{
			return;
		}
		WorldMapUIIconArrow arrow = _arrows[dungeonIcon];
		_arrows.Remove(dungeonIcon);

		UnityEngine.Object.Destroy(arrow.gameObject);
	}

	/// <summary>
	/// Clamps the offset and moves the map, icon and effect roots together, then re-evaluates every
	/// icon's arrow because the set of visible icons may have changed.
	/// </summary>
	private void offsetWorld(Vector3 offset)
	{
		Vector3 pos = calcLimitPos(offset);
		this._mapRoot.transform.localPosition = pos;
		this._dungeonIconRoot.transform.localPosition = pos;
		this._effectRoot.transform.localPosition = pos;
		foreach (var icon in _dungeonIcons.Values)
		{
			updateArrowIcon(icon);
		}
		_worldOffsetPos = pos;
	}

	/// <summary>
	/// Clamps x and y independently into mapRect; z passes through unchanged.
	/// </summary>
	private Vector3 calcLimitPos(Vector3 pos)
	{
		Rect mapRect = this.mapRect;
		if (pos.x < mapRect.xMin)
		{
			pos.x = mapRect.xMin;
		}
		else if (pos.x > mapRect.xMax)
		{
			pos.x = mapRect.xMax;
		}
		if (pos.y < mapRect.yMin)
		{
			pos.y = mapRect.yMin;
		}
		else if (pos.y > mapRect.yMax)
		{
			pos.y = mapRect.yMax;
		}
		return pos;
	}

	private void scaleWorld(float scale)
	{
		// Non-positive scales are ignored; others are clamped into the zoom limits.
		if (scale <= 0.0f)
		{
			return;
		}

		// clamp zoom range.
		if (scale < _worldScaleMin)
		{
			scale = _worldScaleMin;
		}
		else
		{
            if(_worldScaleMax < scale)
            {
                scale = _worldScaleMax;
            }
		}

		Vector3 s = new Vector3(scale, scale, scale);
		_mapRoot.transform.localScale = s;
		_dungeonIconRoot.transform.localScale = s;
        _effectRoot.transform.localScale = s;


		// Icons are counter-scaled to keep their on-screen size: at a map scale of 2 they get 0.5.
		float iconScale = 1.0f / scale;
		foreach (var icon in _dungeonIcons.Values)
		{
			icon.zoom(iconScale);
			updateArrowIcon(icon);
		}

		// The scale is stored before the offset call, so the clamp uses the new zoom. Example:
		// going from 1 to 2 turns an offset of (100, 50) into (200, 100), keeping the point at
		// screen centre in place.
		float lastWorldScale = scale / _worldScale; // 前回と今回の拡大率の比率
		this._worldScale = scale;

		offsetWorld(_worldOffsetPos * lastWorldScale); // 比率で移動量合わす
	}

	/// <summary>
	/// Queues the re-challenge dialog for the selected dungeon; only the floor id picked there is
	/// passed on.
	/// </summary>
	private void dispSelectDungeonFloor(Action<uint> decideDungeonFloor)
	{
		Player player = SingletonBase<DataManager>.getInstance().player.getMine();
		PlayerCharacter chara = player.getCurrentPlayerCharacter();
		CharacterDungeon dungeon = this._curSelectedDungeon.characterDungeon;

		_taskQ.add(new GameMainWaitDialogTask(new DungeonReChallengeDialogParam(chara, dungeon, (uint dungeonId, uint floorId) =>
		{
			decideDungeonFloor(floorId);
		})));
	}

	private void dispWarningLowHpDialog(PlayerCharacter character, Action rightButtonCB)
	{
		var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		var param = new CommonDialogCharacterHpDoubleButtonParam();
		param.character = character;
		param.titleLabel = masterLocale.get(LocaleDef.WORLD_MAP.DUNGEON_INVITE_TITLE_1).msg;
		param.contentLabel = masterLocale.get(LocaleDef.WORLD_MAP.DUNGEON_INVITE_DETAIL_1).msg;
		param.leftButton.label = masterLocale.get(LocaleDef.COMMON.BACK).msg;
		param.rightButton.label = masterLocale.get(LocaleDef.COMMON.MOVE_TO_AD).msg;
		param.rightButton.callback = rightButtonCB;
		_taskQ.add(new GameMainWaitDialogTask(param));
	}
	private void dispWarningDeckEmptyDialog(Action rightButtonCB)
	{
		var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		var param = new CommonDialogDoubleButtonParam();
		param.titleLabel = masterLocale.get(LocaleDef.WORLD_MAP.DUNGEON_INVITE_TITLE_2).msg;
		param.contentLabel = masterLocale.get(LocaleDef.WORLD_MAP.DUNGEON_INVITE_DETAIL_2).msg;
		param.leftButton.label = masterLocale.get(LocaleDef.COMMON.BACK).msg;
		param.rightButton.label = masterLocale.get(LocaleDef.COMMON.MOVE_TO_AD).msg;
		param.rightButton.callback = rightButtonCB;
		_taskQ.add(new GameMainWaitDialogTask(param, null, true, false));
	}
	private void dispWarningHaventMasterMedal(Action rightButtonCB)
	{
		var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		var param = new CommonDialogDoubleButtonParam();
		param.titleLabel = masterLocale.get(LocaleDef.WORLD_MAP.DUNGEON_INVITE_TITLE_3).msg;
		param.contentLabel = masterLocale.get(LocaleDef.WORLD_MAP.DUNGEON_INVITE_DETAIL_3).msg;
		param.leftButton.label = masterLocale.get(LocaleDef.COMMON.BACK).msg;
		param.rightButton.label = masterLocale.get(LocaleDef.COMMON.MOVE_TO_AD).msg;
		param.rightButton.callback = rightButtonCB;
		_taskQ.add(new GameMainWaitDialogTask(param, null, true, false));
	}

	/// <summary>
	/// Queues three steps in order: the cut-in, whose task waits until the effect object exists and
	/// then appends the effect itself to the same sub-queue; the result dialog; and a group that
	/// marks the season as viewed, saves locally and shows a closing dialog.
	/// </summary>
	private void dispRankingResult()
	{
		if (!dispRankingResultEnabled())
		{
			return;
		}
		DataManager dm = SingletonBase<DataManager>.getInstance();
		RankingDriver rd = dm.ranking;
		MasterLocaleDriver masterLocale = dm.masterLocale;

		if (!rd.isExistLastSeason())
		{
			return;
		}

		RankingSeason season = rd.getLastSeason();

		// カットイン演出
		{
			bool createdScreenEffect = false;
			TaskQueue screenEffectTaskQ = new TaskQueue();
			screenEffectTaskQ.add(new Task(() =>
			{
				SingletonBaseWithGameObject<EffectManager>.getInstance().emitScreen(PathDef.PACK_TYPE.UI, "PublishRanking", null,
					go =>
					{
						createdScreenEffect = true;
						var effect = go.GetComponent<RankingResultCutIn>();
						effect.init(season);
						screenEffectTaskQ.add(effect);
					}, null);
			}, ()=>
			{
				return createdScreenEffect ? TaskSystem.RESULT.SUCCEED : TaskSystem.RESULT.RUNNING;
			}));
			_taskQ.add(screenEffectTaskQ);
		}

		// 確定値の表示
		{
			Player player				= SingletonBase<DataManager>.getInstance().player.getMine();
			PlayerCharacter playerChara = player.getCurrentPlayerCharacter();
			RankingResultDialogParam param = new RankingResultDialogParam(player, playerChara);
			_taskQ.add(new GameMainWaitDialogTask(param));
		}

		// このダイアログ表示後はランキング結果をもう見る必要がないので、結果は見たよのフラグを立てておく
		{
			TaskSystem tasks = new TaskSystem();

			TaskQueue taskQ = new TaskQueue();
			taskQ.add(new Task(() =>
			{
				rd.getLastSeason().upResultViewedFlag();
			}));
			taskQ.add(new LocalSaveTask());
			tasks.add(taskQ);

			var param = new CommonDialogSingleButtonParam();
			param.titleLabel	= masterLocale.get(LocaleDef.RANKING.RANK_RESULT_TITLE).msg;
			param.contentLabel	= masterLocale.get(LocaleDef.RANKING.RANK_RESULT_DETAIL).msg;
			param.button.label	= masterLocale.get(LocaleDef.COMMON.IDENTIFY).msg;
			tasks.add(new GameMainWaitDialogTask(param, null, true, false));

			_taskQ.add(tasks);
		}
	}
	/// <summary>
	/// A result is due only when a last season exists, is fixed and has not been viewed, and the
	/// current character's fixed points across all master rankings sum to more than zero.
	/// </summary>
	private bool dispRankingResultEnabled()
	{
		DataManager dm = SingletonBase<DataManager>.getInstance();
		RankingDriver rd = dm.ranking;
		if (!rd.isExistLastSeason())
		{
			return false;
		}
		// 結果が確定している
		RankingSeason season	= rd.getLastSeason();
		if (!season.isFixed)
		{
			return false;
		}
		// まだ結果を見てない
		if (season.isResultViewed)
		{
			return false;
		}
		// ポイント表示が一つ以上出る
		Player player = dm.player.getMine();
		PlayerCharacter playerChara = player.getCurrentPlayerCharacter();
		uint point = 0;
		foreach (MasterRanking mRanking in dm.masterRanking.getAllSortedDispId())
		{
			if (!playerChara.isExistFixedRanking(mRanking.rankingId))
			{
				continue;
			}
			AbstractCharacter.MyRanking status = playerChara.getFixedRanking(mRanking.rankingId);
			point += status.point;
		}
		if (point == 0)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Unless isViewing is set, the entry flow waits behind a pre-move warning task and continues
	/// from its callback.
	/// </summary>
	private void selectDungeon(uint dungeonId, uint appearId, uint floorId = 0, bool invite = false, bool isFloorSelect = true, bool dispClanId = false, bool inputClanId = false, bool isViewing = false)
	{
		var player = SingletonBase<DataManager>.getInstance().player.getMine();
		var character = player.getCurrentPlayerCharacter();
		var param = new PreDungeonEntryDialogParam(dungeonId, floorId, appearId, invite, isFloorSelect, dispClanId, inputClanId);
		if(!isViewing)
		{
			// ダンジョン入場前警告ダイアログ
			_taskQ.add(new MoveSectionWarningTask(player, character, MoveSectionWarningTask.MOVE_TO.DUNGEON, () => { dispDungeonEntryWorning(character, param); }));
		}
		else
		{
			dispDungeonEntryWorning(character, param);
		}
	}
	/// <summary>
	/// Works through the pending steps one at a time: each dialog's callback clears its flag and
	/// calls this method again, so the order is floor select, clan ID display, clan ID input, then
	/// the move. The clan ID steps also mark the param connected, which is passed to moveToDungeon.
	/// </summary>
	private void dispDungeonEntryWorning(PlayerCharacter character, PreDungeonEntryDialogParam param)
	{
		if (param.isFloorSelect)
		{
			dispSelectDungeonFloor( (floorId) =>
			{
				param.setFloorId(floorId);
				param.passFloorSelect();
				dispDungeonEntryWorning(character, param);
			});
		}
		else if (param.dispClanId)
		{
			dispConfirmClanId(param, () =>
			{
				param.passDispClanId();
				param.passConnection();
				dispDungeonEntryWorning(character, param);
			});
		}
		else if (param.inputClanId)
		{
			dispInputClanId(param, () =>
			{
				param.passInputClanId();
				param.passConnection();
				dispDungeonEntryWorning(character, param);
			});
		}
		else
		{
			SoundManagerExtension.playSE(SingletonBaseWithGameObject<SoundManager>.getInstance(), SoundDef.SE_WORLDMAP.GO_NEXT_DUNGEON);
			_worldMapScene.moveToDungeon(param.dungeonId, param.floorId, param.appearId, param.invite, param.connected, true, false);
		}
	}

	/// <summary>
	/// Prepares the move to the game main, calls the dungeon entry API with invite set, then shows
	/// the invite code stored on the current character's dungeon in a dialog whose button continues
	/// the entry chain. The appear id comes from the dungeon data, not from the param.
	/// </summary>
	private void dispConfirmClanId(PreDungeonEntryDialogParam param, Action rightButtonCB)
	{
		_taskQ.add(new Task(()=>{
			SingletonBaseWithGameObject<SectionManager>.getInstance().initMoveToGameMain(_worldMapScene, param.dungeonId, false, true);
		}));
		TaskQueue taskQ = new TaskQueue();

		NetworkApiDungeonEntry diEntApi = new NetworkApiDungeonEntry();
		diEntApi.dungeonId = param.dungeonId;
		diEntApi.floorId = param.floorId;
		diEntApi.appearId = SingletonBase<DataManager>.getInstance().dungeon.get(param.dungeonId).appearId;
		diEntApi.invite = true;
		taskQ.add(new NetworkApiTask(diEntApi));
		taskQ.add(new Task (() =>
		{
			// クランIDの最後の文字だけ別表示にしたいので、お誘いコードはSystem.Stringにしてラベルに入れる
			// Playerに依存したくないので、引数で渡す
			var player = SingletonBase<DataManager>.getInstance().player;
			var character = player.getMine().getCurrentPlayerCharacter();
			var playDungeon = character.dungeon;

			var dialogParam = new CommonDialogSingleButtonParam();
			dialogParam.contentLabel = playDungeon.inviteCode;
			dialogParam.button.callback = () =>
			{
				rightButtonCB();
			};

			// The dialog task is appended to the same sub-queue from inside its running task, so
			// it runs after the API call.
			taskQ.add(new GameMainWaitDialogTask(
				(createCB, hdls, onCreated) =>
				{
					dialogParam.onEnd = createCB(dialogParam.onEnd);
					SingletonBaseWithGameObject<OverlayManager>.getInstance().createConfirmClanIdDialog(dialogParam, hdls, (dlg) =>
					{
						onCreated(dlg);
					});
				}
				, CameraManager.LAYER.OVERLAY )
			);
		}));
		_taskQ.add(taskQ);
	}

	/// <summary>
	/// Shows the invite-code input dialog with 10 as the character count; the entered text goes to
	/// inputConfirmInviteCode.
	/// </summary>
	private void dispInputClanId(PreDungeonEntryDialogParam param, Action rightButtonCB)
	{
		int charaNum = 10;
		var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		var dialogParam = new InputDialogParam(masterLocale.get(LocaleDef.WORLD_MAP.INVITATION_CLAN_ID_SUGGEST_TITLE).msg
			, masterLocale.get(LocaleDef.WORLD_MAP.INVITATION_CLAN_ID_SUGGEST_DETAIL).msg, string.Empty, charaNum, 1
			, (inviteCode) => { inputConfirmInviteCode(param, inviteCode,rightButtonCB); }, null); //「クランIDの入力画面」表示
		_taskQ.add(new GameMainWaitDialogTask(
			(createCB, hdls, onCreated) =>
			{
				dialogParam.onEnd = createCB(dialogParam.onEnd);
				SingletonBaseWithGameObject<OverlayManager>.getInstance().createInputClanIdDIalog(dialogParam, hdls, (d) =>
				{
					onCreated(d);
				});
			}
			, CameraManager.LAYER.OVERLAY));
	}

	/// <summary>
	/// An empty code shows an error and then reopens the input dialog. Otherwise the invite-detail
	/// API runs, and only on success is the inviting character looked up and the result dialog
	/// shown; after a failed lookup nothing more is queued.
	/// </summary>
	private void inputConfirmInviteCode(PreDungeonEntryDialogParam param, string inviteCode,Action rightButtonCB)
	{
		var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		if (String.IsNullOrEmpty(inviteCode))
		{
			var p = new CommonDialogSingleButtonParam();
			p.titleLabel = masterLocale.get(LocaleDef.COMMON.SE_ERROR).msg;
			p.contentLabel = masterLocale.get(LocaleDef.WORLD_MAP.INVITATION_CLAN_ID_NONE).msg;
			p.button.label = masterLocale.get(LocaleDef.COMMON.IDENTIFY).msg;
			_taskQ.add(new GameMainWaitDialogTask(p, null, true, false)); //「クランIDを入力してください」表示
			_taskQ.add(new Task (() => 
			{
				dispInputClanId(param, rightButtonCB);
			}));
			return;
		}

		bool isValid = false;
		NetworkApiDungeonGetInviteDetail diGetInvApi = new NetworkApiDungeonGetInviteDetail();
		diGetInvApi.inviteCode = inviteCode;
		diGetInvApi.successConnectCallback = (req, res) =>
		{
			isValid = true;
		};
		_taskQ.add(new NetworkApiTask(diGetInvApi));
		_taskQ.add(new Task(() =>
		{
			if (!isValid)
			{
				return;
			}

			// Inviteデータの構築(お誘いを受けた、クランIDからの通信専用)
			var player = SingletonBase<DataManager>.getInstance().player;
			PlayerCharacter character = player.getMine().getCurrentPlayerCharacter();
			string invCharaCode = character.dungeonInviteCharacterCode;
			var inviteChara = player.get(invCharaCode).findCharacterByCode(invCharaCode);

			// 受け取った情報から dungeonIdとfloorIdを残して、	お誘い受けの専用APIを呼ぶ
			// お誘い受けの専用APIが終わったら、finish
			ClanIdResultDialogParam resultParam = new ClanIdResultDialogParam(inviteChara
				, () =>
				{
					var dungeon = inviteChara.dungeon;
					NetworkApiDungeonEntryFromInvite diEntInvApi = new NetworkApiDungeonEntryFromInvite();
					diEntInvApi.inviteCode = inviteCode;
					diEntInvApi.successConnectCallback = (req, res) =>
					{
						// The ids from the inviter's dungeon are copied into the param only after
						// the entry-from-invite call succeeds, and the follow-up runs as a newly
						// queued task.
						_taskQ.add(new Task(() =>
						{
							param.setDungeonId(dungeon.dungeonId);
							param.setFloorId(dungeon.floorId);
							param.setAppearId(dungeon.appearId);
							rightButtonCB();
						}));
					};
					_taskQ.add(new Task(() =>
					{
						// 分割前画面に戻るために「SESSION_START」の頭からスタートする
						SingletonBaseWithGameObject<SectionManager>.getInstance().initMoveToGameMain(_worldMapScene, dungeon.dungeonId, false, true);
					}));
					_taskQ.add(new NetworkApiTask(diEntInvApi));
				});
			GameMainWaitDialogTask task = new GameMainWaitDialogTask(resultParam);
			_taskQ.add(task);
		}));
	}

	/// <summary>
	/// Loads the shared dungeon icon prefab only on first use; when the handle already exists the
	/// task reports success at once. The last delegate then passes the prefab held by the handle to
	/// onEnd.
	/// </summary>
	private void addLoadDungeonIconTasks(TaskSystem.Tasks tasks, Action<GameObject> onEnd)
	{
		bool isEnd = true;
		var rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		tasks.Add(new Task(() =>
		{
			if (_dungeonIconHdl == null)
			{
				isEnd = false;
				_dungeonIconHdl = rm.loadAsync<GameObject>(PathDef.PACK_TYPE.UI, DUNGEON_ICON_PREFAB_NAME,
				(p) =>
				{
					Sys.assert(p != null, "prefab is null. " + DUNGEON_ICON_PREFAB_NAME);
					isEnd = true;
				});
			}
		}, () =>
		{
			return isEnd ? TaskSystem.RESULT.SUCCEED : TaskSystem.RESULT.RUNNING;
		},
		() =>
		{
			if (onEnd == null)
			{
				return;
			}
			onEnd(rm.getResource<GameObject>(_dungeonIconHdl));
		}
	));
	}

	/// <summary>
	/// Child UI prefabs are registered from a coroutine so their init calls, which take scene
	/// members, run only after the scene reports it is initialised.
	/// </summary>
	protected override void onCreatedPrefab(PrefabCreateParam prefabParam, AbstractPrefab go)
	{
		StartCoroutine(_onCreatedPrefab(prefabParam, go));
	}

	/// <summary>
	/// Each created prefab is added to _uiObjects if it implements the UI object interface, and is
	/// also stored in whichever role field its type matches.
	/// </summary>
	IEnumerator _onCreatedPrefab(PrefabCreateParam prefabParam, AbstractPrefab go)
	{
		while(!_worldMapScene.isInit)
		{
			yield return null;
		}

		IWorldMapUIObject uiObj = go as IWorldMapUIObject;
		if(uiObj != null)
		{
			_uiObjects.Add(uiObj);
		}

		WorldMapUIRightObject rightObject = go as WorldMapUIRightObject;
		if(rightObject != null)
		{
			_rightObject = rightObject;
			_rightObject.init(this, _isHeroDungeon, _worldMapScene.addTiming);
		}

		WorldMapUITopRightObject topRightObject = go as WorldMapUITopRightObject;
		if(topRightObject != null)
		{
			_topRightObject = topRightObject;
			_topRightObject.init(this);
		}

		WorldMapUITopLeftObject topLeftObject = go as WorldMapUITopLeftObject;
		if (topLeftObject != null)
		{
			_topLeftObject = topLeftObject;
			_topLeftObject.init(this);
		}

		BannerWindow bannerWindow = go as BannerWindow;
		initBannerWindow(bannerWindow);
	}

	private void initBannerWindow(BannerWindow bannerWindow)
	{
		if(bannerWindow == null)
		{
			return;
		}
		_bannerWindow = bannerWindow;
	}

	/// <summary>
	/// Eases the pan offset toward a target: each frame covers 5 times the frame time of the
	/// remaining distance, for example 10% at 0.02 seconds, until within 1 unit, and end snaps to
	/// the exact target.
	/// </summary>
	private class MoveCameraTask : ITask
	{
		private const float LERP_BY_SEC = 5;
		private Func<Vector3> _getOffset;
		private Action<Vector3> _setOffset;
		private Vector3 _targetOffset = Vector3.zero;

		public MoveCameraTask(Vector3 targetOffset, Func<Vector3> getOffsetWorldMap, Action<Vector3> setOffsetWorldMap)
		{
			_getOffset = getOffsetWorldMap;
			_setOffset = setOffsetWorldMap;
			_targetOffset = targetOffset;
		}

		public void init()
		{
		}

		public TaskSystem.RESULT update()
		{
			var mpos = Vector3.Lerp(_getOffset(), _targetOffset, LERP_BY_SEC * Time.deltaTime);
			if ((mpos - _targetOffset).sqrMagnitude > 1.0f)
			{
				//まだ真のターゲットじゃないよ
				_setOffset(mpos);
				return TaskSystem.RESULT.RUNNING;
			}
			return TaskSystem.RESULT.SUCCEED;
		}

		public void end()
		{
			//true end
			_setOffset(_targetOffset);
		}
	}

	/// <summary>
	/// Pairs a dungeon whose release is announced with the dialog task shown after its icon's
	/// release animation.
	/// </summary>
	public class ReleaseNotfy
	{
		private GameMainWaitDialogTask _task;
		private Dungeon _dungeon;

		public ReleaseNotfy(GameMainWaitDialogTask task, Dungeon dungeon)
		{
			_task = task;
			_dungeon = dungeon;
		}

		public GameMainWaitDialogTask task
		{
			get { return _task; }
		}
		public Dungeon dungeon
		{
			get { return _dungeon; }
		}
	}

	/// <summary>
	/// Carries an entry request through the dialog chain; the pass methods clear the three step
	/// flags as each dialog completes, and connected is set once a clan ID step has run.
	/// </summary>
	private class PreDungeonEntryDialogParam
	{
		private uint _dungeonId;
		private uint _floorId;
		private uint _appearId;
		private bool _invite;
		private bool _connected;

		private bool _isFloorSelect;
		private bool _dispClanId;
		private bool _inputClanId;

		public PreDungeonEntryDialogParam(uint dungeonId, uint floorId, uint appearId, bool invite, bool isFloorSelect, bool dispClanId, bool inputClanId)
		{
			_dungeonId = dungeonId;
			_floorId = floorId;
			_appearId = appearId;
			_invite = invite;
			_isFloorSelect = isFloorSelect;
			_dispClanId = dispClanId;
			_inputClanId = inputClanId;
		}

		public uint dungeonId { get { return _dungeonId; } }
		public uint floorId { get { return _floorId; } }
		public uint appearId { get { return _appearId; } }
		public bool invite { get { return _invite; } }
		public bool connected { get { return _connected; } }

		public bool isFloorSelect { get { return _isFloorSelect; } }
		public bool dispClanId { get { return _dispClanId; } }
		public bool inputClanId { get { return _inputClanId; } }

		public void passFloorSelect()
		{
			_isFloorSelect = false;
		}

		public void passDispClanId()
		{
			_dispClanId = false;
		}

		public void passInputClanId()
		{
			_inputClanId = false;
		}

		public void passConnection()
		{
			_connected = true;
		}

		public void setDungeonId(uint dungeonId) { _dungeonId = dungeonId; }
		public void setFloorId(uint floorId) { _floorId = floorId; }
		public void setAppearId(uint appearId) { _appearId = appearId; }
	}
}
