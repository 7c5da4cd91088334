/*
 * Drives the cockpit's reply button and reply-charge gauge from the current dungeon floor's reply
 * target list and reply selected list. Update ticks a TaskFSM that cycles DISABLED, ENTRY, IDLE,
 * EXIT and back, depending on whether the floor has any reply targets. ENTRY and EXIT each queue
 * one task that plays the frame in or out. While entering, idle or exiting,
 * updateReplyableRealPlayerCount compares both list counts with cached values and changes labels
 * and the gauge only when a count moved. The onStart/onEnd charge and process calls set flags that
 * pick which labels change and whether the gauge follows the counts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CockpitReplyChargerController : AbstractPrefab {
	/// <summary>
	/// DISABLED waits for reply targets and IDLE waits for them to run out. ENTRY and EXIT each
	/// last a single tick: they queue the frame tween and then move on.
	/// </summary>
	private enum STATE {
		DISABLED,
		IDLE,
		ENTRY,
		EXIT,

	}

	/// <summary>
	/// Read-only holder for a GameObject, its character and an optional removal callback.
	/// removeReply is null unless the caller passed one, so it must be checked before it is
	/// invoked.
	/// </summary>
	public class ReplyExecTarget {
		private AbstractCharacter _chara;
		private GameObject _obj;
		private Action _removeReply;

		public ReplyExecTarget(GameObject obj,
				AbstractCharacter chara,
				Action removeReply = null) {
			_chara = chara;
			_obj = obj;
			_removeReply = removeReply;
		}

		public AbstractCharacter chara {
			get { return _chara; }
		}

		public GameObject obj {
			get { return _obj; }
		}

		public Action removeReply {
			get { return _removeReply; }
		}
	}

	[SerializeField]
	protected TweenersPlayer _replyButtonFrameInTp;
	[SerializeField]
	private UILabel _buttonReplyableCountLabel;
	[SerializeField]
	private UILabel _buttonReplyableCountEffectLabel;
	[SerializeField]
	private UILabel _gaugeReplyableCountLabel;
	[SerializeField]
	private UILabel _gaugeReplySelectedCountLabel;
	[SerializeField]
	private UILabel _gaugeReplySelectedCountEffectLabel;
	[SerializeField]
	private TweenersPlayer _frameInOutTp;
	[SerializeField]
	private TweenersPlayer[] _gaugeEntryStartTps;
	[SerializeField]
	private TweenersPlayer[] _gaugeEntryEndTps;
	[SerializeField]
	private TweenersPlayer _pressTp;
	[SerializeField]
	private TweenersPlayer _gaugeTp;
	[SerializeField]
	private TweenersPlayer _buttonLabelTp;
	[SerializeField]
	private TweenScale _gaugeTc;
	[SerializeField]
	private TweenScale _gaugeFrameOutTc;
	[SerializeField]
	private TweenersPlayer _gaugeFullTp;
	[SerializeField]
	private UILabel[] _searchingActiveLabels;
	[SerializeField]
	private UILabel[] _lockFinishActiveLabels;
	[SerializeField]
	private TweenersPlayer _lockFinishLabelEffectTp;

	private TaskFSM _taskFsm = new TaskFSM();
	private CharacterDungeonFloor _floor;
	/// <summary>
	/// The last target and selected counts seen by updateReplyableRealPlayerCount, so it only acts
	/// on a change. Both start at 0, so a floor with no targets and no selections causes no update
	/// on the first tick.
	/// </summary>
	private int _replyableRealPlayerCount = 0;
	private int _replySelectedRealPlayerCount = 0;
	private bool _isReplyCharging = false;
	private bool _isReplyProcessing = false;
	/// <summary>
	/// Starts false, so setLabelSearching does nothing, and the labels keep their authored state,
	/// until setLabelLockFinished has run once.
	/// </summary>
	private bool _isSetLabelLockFinish = false;
	private bool _isDispReplyButton = false;
	private CockpitReplyChargerControllerParam _param = null;

	private void Awake() {
		// Starts disabled, so Start and Update run only after something else sets enabled to true.
		enabled = false;
	}

	private void Start() {
		Sys.assert(_buttonReplyableCountLabel != null, "_buttonReplyableCountLabel is null.");
		Sys.assert(_buttonReplyableCountEffectLabel != null, "_buttonReplyableCountEffectLabel is null.");
		Sys.assert(_gaugeReplyableCountLabel != null, "_gaugeReplyableCountLabel is null.");
		Sys.assert(_gaugeReplySelectedCountLabel != null, "_gaugeReplySelectedCountLabel is null.");
		Sys.assert(_gaugeReplySelectedCountEffectLabel != null, "_gaugeReplySelectedCountEffectLabel is null.");
		Sys.assert(_frameInOutTp != null, "_frameInOutTp is null.");
		Sys.assert(_gaugeEntryStartTps != null, "_gaugeEntryStartTps is null.");
		Sys.assert(_gaugeEntryEndTps != null, "_gaugeEntryEndTps is null.");
		Sys.assert(_pressTp != null, "_pressTp is null.");
		Sys.assert(_gaugeTp != null, "_gaugeTp is null.");
		Sys.assert(_buttonLabelTp != null, "_buttonLabelTp is null.");
		Sys.assert(_gaugeTc != null, "_gaugeTc is null.");
		Sys.assert(_gaugeFrameOutTc != null, "_gaugeFrameOutTc is null.");
		Sys.assert(_gaugeFullTp != null, "_gaugeFullTp is null.");
		Sys.assert(_searchingActiveLabels != null, "_searchingActiveLabels is null.");
		Sys.assert(_lockFinishActiveLabels != null, "_lockFinishActiveLabels is null.");
		Sys.assert(_lockFinishLabelEffectTp != null, "_lockFinishLabelEffectTp is null.");

		// Each state gets only its per-tick handler below. The two null slots around each handler
		// are left empty.
		_taskFsm.init(new Dictionary<STATE, FSMState>() {
			{STATE.DISABLED, new FSMState(null,
					execDisabled,
					null)},
			{STATE.IDLE, new FSMState(null,
					execIdle,
					null)},
			{STATE.ENTRY, new FSMState(null,
					execEntry,
					null)},
			{STATE.EXIT, new FSMState(null,
					execExit,
					null)},
		});

		// The floor is read once here and used by every later count lookup, so the player's
		// current character must already be on a dungeon floor when Start runs.
		_floor = SingletonBase<DataManager>
				.getInstance()
				.player
				.getMine()
				.getCurrentPlayerCharacter()
				.getPlayingDungeonFloor();
		Sys.assert(_floor != null, "_floor is null.");

		// Plays the end lists of the frame and of the gauge-entry start players, so the widget
		// begins from its out pose.
		_frameInOutTp.playEndTweenerList();
		foreach (TweenersPlayer tp in _gaugeEntryStartTps) {
			tp.playEndTweenerList();
		}
	}

	private void Update() {
		_taskFsm.execute();
	}

	public void onStartReplyCharge() {
		if (_isReplyCharging) {
			return;
		}
		_isReplyCharging = true;

		// Resets the charge display: searching labels, an empty gauge (x scale 0) and fresh
		// counts. Zeroing the cached selected count makes the next tick update the gauge if
		// anything is already selected. Example: 3 targets with 0 selected matches the cache, so
		// the gauge stays at 0. With 1 selected, the gauge tweens to 1/3.
		setLabelSearching();
		_gaugeTc.value = new Vector3(0.0f, 1.0f, 1.0f);
		_gaugeReplyableCountLabel.text = _floor.replyTargetCharacters.Count.ToString();
		_gaugeReplySelectedCountLabel.text = _floor.replySelectedCharacters.Count.ToString();
		_replySelectedRealPlayerCount = 0;
		foreach (TweenersPlayer tp in _gaugeEntryEndTps) {
			tp.playEndTweenerList();
		}
		foreach (TweenersPlayer tp in _gaugeEntryStartTps) {
			tp.playStartTweenerList();
		}
	}

	public void onEndReplyCharge() {
		if (!_isReplyCharging) {
			return;
		}
		// Only clears the flag, so the gauge keeps its last value but stops following the counts.
		_isReplyCharging = false;
	}

	public void onStartReplyProcess() {
		if (_isReplyProcessing) {
			return;
		}
		_isReplyProcessing = true;

		// While processing, updateReplyableRealPlayerCount writes counts straight into both button
		// labels and plays no label effect.
		setLabelLockFinished();
	}

	public void onEndReplyProcess() {
		if (!_isReplyProcessing) {
			return;
		}
		_isReplyProcessing = false;

		// The frame-out tween starts from the gauge's current scale so it doesn't jump, and then
		// the entry start players are swapped for the end players.
		_gaugeFrameOutTc.from = _gaugeTc.value;
		foreach (TweenersPlayer tp in _gaugeEntryStartTps) {
			tp.playEndTweenerList();
		}
		foreach (TweenersPlayer tp in _gaugeEntryEndTps) {
			tp.playStartTweenerList();
		}
	}

	/// <summary>
	/// Accepted only in IDLE and only when both of the frame's lists have finished. Relies on
	/// setParam having already stored a param with a scene.
	/// </summary>
	public bool onPressButton() {
		if (_taskFsm.getCurState<STATE>() != STATE.IDLE) {
			return false;
		}

		if (!_frameInOutTp.isStartTweenerListEnded()
				|| !_frameInOutTp.isEndTweenerListEnded()) {
			return false;
		}

		_frameInOutTp.stopWaitTweenerList();
		_pressTp.playWaitTweenerList();
		_param.scene.onEndReplyCharge();
		return true;
	}

	/// <summary>
	/// Undoes the press: it stops the press loop and restarts the frame loop. Unlike onPressButton,
	/// it does not check whether the frame tweens have finished.
	/// </summary>
	public bool onClickButton() {
		if (_taskFsm.getCurState<STATE>() != STATE.IDLE) {
			return false;
		}

		_pressTp.stopWaitTweenerList();
		_frameInOutTp.playWaitTweenerList();
		return true;
	}

	/// <summary>
	/// Copies the current target count into the button's main label. Outside processing,
	/// updateReplyableRealPlayerCount only writes the effect label.
	/// </summary>
	public void onReplyableCountEffectFinished() {
		_buttonReplyableCountLabel.text = _floor.replyTargetCharacters.Count.ToString();
	}

	/// <summary>
	/// Copies the current selected count into the gauge's main label.
	/// updateReplyableRealPlayerCount only writes the selected effect label.
	/// </summary>
	public void onReplySelectedCountEffectFinished() {
		_gaugeReplySelectedCountLabel.text = _floor.replySelectedCharacters.Count.ToString();
	}

	public void frameOut() {
		_frameInOutTp.playEndTweenerList();
	}

	public void entry() {
		// The display flag keeps the button's frame-in from replaying while it is already shown.
		if (_floor.replyTargetCharacters.Count > 0
				&& !_isDispReplyButton) {
			_replyButtonFrameInTp.playStartTweenerList();
			_isDispReplyButton = true;
		}
	}

	public void exit() {
		if (_isDispReplyButton) {
			_replyButtonFrameInTp.playEndTweenerList();
			_isDispReplyButton = false;
		}
	}

	public override void setParam(AbstractPrefabParam prefabParam) {
		var param = prefabParam as CockpitReplyChargerControllerParam;
		// Params of any other type are ignored and the previously stored _param is kept.
		if (param == null) {
			return;
		}
		_param = param;
	}

	/// <summary>
	/// True only when every end player has both lists finished. An empty array also gives true.
	/// </summary>
	public bool isEndGaugeEntryEnd() {
		foreach (TweenersPlayer tp in _gaugeEntryEndTps) {
			if (!tp.isStartTweenerListEnded() || !tp.isEndTweenerListEnded()) {
				return false;
			}
		}
		return true;
	}

	public bool isEndGaugeEntryStart() {
		foreach (TweenersPlayer tp in _gaugeEntryStartTps) {
			if (!tp.isStartTweenerListEnded() || !tp.isEndTweenerListEnded()) {
				return false;
			}
		}
		return true;
	}

	private FSMSystem.ACTION execDisabled(TaskFSM fsm) {
		// Counts are not refreshed here, so the labels keep their last values while disabled.
		if (_floor.replyTargetCharacters.Count > 0) {
			fsm.setNextState(STATE.ENTRY);
		}
		return FSMSystem.ACTION.NONE;
	}

	private FSMSystem.ACTION execIdle(TaskFSM fsm) {
		// Counts are refreshed before the check, so the labels reflect the drop to zero before
		// EXIT runs.
		updateReplyableRealPlayerCount();
		if (_floor.replyTargetCharacters.Count <= 0) {
			fsm.setNextState(STATE.EXIT);
		}
		return FSMSystem.ACTION.NONE;
	}

	private FSMSystem.ACTION execEntry(TaskFSM fsm) {
		updateReplyableRealPlayerCount();
		// Moves straight on to IDLE and hands the frame-in task to the FSM, so ENTRY never lasts
		// more than one tick.
		fsm.setNextState(STATE.IDLE);
		var tasks = new TaskSystem.Tasks();
		addEntryTasks(tasks);
		tasks.ForEach(task => {
			fsm.add(task);
		});
		return FSMSystem.ACTION.NONE;
	}

	private FSMSystem.ACTION execExit(TaskFSM fsm) {
		updateReplyableRealPlayerCount();
		// Same pattern as execEntry: go back to DISABLED after queuing the frame-out task.
		fsm.setNextState(STATE.DISABLED);
		var tasks = new TaskSystem.Tasks();
		addExitTasks(tasks);
		tasks.ForEach(task => {
			fsm.add(task);
		});
		return FSMSystem.ACTION.NONE;
	}

	private bool addEntryTasks(TaskSystem.Tasks tasks) {
		tasks.Add(new Task(
			init: delegate {
				_frameInOutTp.playStartTweenerList();
			}
		));
		return true;
	}

	private bool addExitTasks(TaskSystem.Tasks tasks) {
		tasks.Add(new Task(
			init: delegate {
				_frameInOutTp.playEndTweenerList();
				return;
			}
		));
		return true;
	}

	private void updateReplyableRealPlayerCount() {
		int replyableCount = _floor.replyTargetCharacters.Count;
		int replySelectedCount = _floor.replySelectedCharacters.Count;
		if (replyableCount == _replyableRealPlayerCount
				&& replySelectedCount == _replySelectedRealPlayerCount) {
			return;
		}
		// Outside processing, the new counts go to the effect labels and the gauge target label.
		// The button effect tween plays only when the target count changed, not when only the
		// selected count did.
		if (!_isReplyProcessing) {
			_buttonReplyableCountEffectLabel.text = replyableCount.ToString();
			_gaugeReplyableCountLabel.text = replyableCount.ToString();
			_gaugeReplySelectedCountEffectLabel.text = replySelectedCount.ToString();
			if (replyableCount != _replyableRealPlayerCount) {
				_buttonLabelTp.playWaitTweenerList();
			}
		} else {
			_buttonReplyableCountLabel.text = replyableCount.ToString();
			_buttonReplyableCountEffectLabel.text = replyableCount.ToString();
		}

		// Gauge x scale is selected/targets clamped to 0..1, for example 2 of 4 gives 0.5. Zero
		// targets give 0.
		if (_isReplyCharging) {
			float value = 0.0f;
			if (replyableCount > 0) {
				value = Mathf.Clamp(
						(float)replySelectedCount / (float)replyableCount,
						0.0f, 1.0f);
			}
			// The tween starts from the current scale so a mid-tween change continues smoothly.
			_gaugeTc.from = _gaugeTc.value;
			_gaugeTc.to = new Vector3(value, 1.0f, 1.0f);
			_gaugeTp.playWaitTweenerList();
			// A full gauge plays the full effect and switches to the lock-finished labels. With 0
			// targets and 0 selected the counts are equal, so this branch runs as well.
			if (replyableCount == replySelectedCount) {
				_gaugeFullTp.playWaitTweenerList();
				setLabelLockFinished();
			} else {
				_gaugeFullTp.stopWaitTweenerList();
			}
		}

		// The caches are updated whether or not charging is on, so changes made while not charging
		// are not replayed later.
		_replyableRealPlayerCount = replyableCount;
		_replySelectedRealPlayerCount = replySelectedCount;
	}

	private void setLabelSearching() {
		// Does nothing unless the lock-finished labels are currently shown.
		if (!_isSetLabelLockFinish) {
			return;
		}
		_isSetLabelLockFinish = false;
		foreach (UILabel label in _searchingActiveLabels) {
			label.gameObject.SetActive(true);
		}
		foreach (UILabel label in _lockFinishActiveLabels) {
			label.gameObject.SetActive(false);
		}
		_lockFinishLabelEffectTp.stopWaitTweenerList();
	}

	private void setLabelLockFinished() {
		// Does nothing when already switched, so the lock-finished effect starts only once per
		// switch.
		if (_isSetLabelLockFinish) {
			return;
		}
		_isSetLabelLockFinish = true;
		foreach (UILabel label in _searchingActiveLabels) {
			label.gameObject.SetActive(false);
		}
		foreach (UILabel label in _lockFinishActiveLabels) {
			label.gameObject.SetActive(true);
		}
		_lockFinishLabelEffectTp.playWaitTweenerList();
	}
}
