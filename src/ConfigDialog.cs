/*
 * Runs the sound and option settings dialog. The three sliders change SoundManager volumes live
 * while they are dragged, and the volumes read on opening are kept so a cancel can put them back.
 * Decide queues a confirmation dialog whose OK adds a second task batch. That batch pulls the
 * player's Uuid, applies the slider volumes, writes the skip toggle into the Uuid, pushes it and
 * then closes. Cancel closes at once when no volume differs from the snapshot; otherwise it queues
 * a confirmation whose OK restores the snapshot and closes. All dialogs and saves run through one
 * TaskQueue that Update drives each frame, and a non-empty queue blocks further decide or cancel
 * requests.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// ダイアログパラメータのクラス
/// </summary>
public class ConfigDialogParam : AbstractDialogParam {
	// ディフォルトコンストラクタ
	public ConfigDialogParam() {
	}
}

/// <summary>
/// コンフィグダイアログのクラス
/// </summary>
public class ConfigDialog : AbstractDialog<ConfigDialogParam> {
	//=========================================================================
	// インスペクタで設定するフィールド.
	//=========================================================================
	[SerializeField] private GameObject _dialogObj;			// オブジェクト

	/// <summary>
	/// Slider values are pushed to SoundManager on every change and are read again by
	/// setCurrentVolumes when the settings are applied.
	/// </summary>
	[SerializeField] private UISlider _bgmSlider;			// BGMスライダー
	[SerializeField] private UISlider _seSlider;			// SEスライダー
	[SerializeField] private UISlider _voiceSlider;			// ボイススライダー

	/// <summary>
	/// Each thumb that carries a TweenersPlayer gets a press handler in initDialog; null entries
	/// and thumbs without one are skipped.
	/// </summary>
	[SerializeField] private EventNotificationButton[] _thumbs;	// つまみ
	/// <summary>
	/// Its enabled state is the inverse of the Uuid skip flag: enabled means the real-device effect
	/// is not skipped.
	/// </summary>
	[SerializeField] private ToggleButtons _skipRealPcEffectButton;	// 実機効果スキップ
	//=========================================================================

	//=========================================================================
	// フィールド.
	//=========================================================================
	private float _defaultVolumeBGM = 0;					// 元のボリュームBGM
	/// <summary>
	/// Together with the BGM field, these hold the volumes read when the dialog opened; isDiff
	/// compares against them and setDefaultVolumes restores them on a confirmed cancel.
	/// </summary>
	private float _defaultVolumeSE = 0;						// 元のボリュームSE
	private float _defaultVolumeVoice = 0;					// 元のボリュームボイス

	// タスクキュー
	private TaskQueue _taskQ = new TaskQueue();
	//=========================================================================

	//=========================================================================
	// コールバック.

	/// <summary>
	/// 決定ボタンを押したときのコールバック
	/// </summary>
	public void onClickDecide() {
		// decide's result is handed to the shared button handler, so a refused decide (closed or
		// busy) reports false.
		UIInteractionUtils.clickDecideButtonProc(
			() => {
				return decide();
			}
		);
	}

	/// <summary>
	/// 設定を保存
	/// </summary>
	public bool decide() {
		if(this.closed) {
			return false;
		}

		TaskSystem.Tasks tasks = new TaskSystem.Tasks();

		// Fails when the queue still holds work, so repeated presses cannot stack several
		// confirmation dialogs.
		if(!addDecideConfirmTasks(tasks)) {
			return false;
		}

		_taskQ.add(tasks);

		return true;
	}

	/// <summary>
	/// BGMの音量調整中呼び出される関数.
	/// </summary>
	public void onChangeBGMVolume() {
		SoundManager mgr = SingletonBaseWithGameObject<SoundManager>.getInstance();

		// Applied immediately as a live preview; nothing is saved until the decide confirmation is
		// accepted.
		mgr.setBGMVol(_bgmSlider.value);
	}

	/// <summary>
	/// SEの音量調整中呼び出される関数.
	/// </summary>
	public void onChangeSEVolume() {
		SoundManager mgr = SingletonBaseWithGameObject<SoundManager>.getInstance();

		mgr.setSEVol(_seSlider.value);
	}

	/// <summary>
	/// ボイスの音量調整中呼び出される関数.
	/// </summary>
	public void onChangeVoiceVolume() {
		SoundManager mgr = SingletonBaseWithGameObject<SoundManager>.getInstance();

		mgr.setVoiceVol(_voiceSlider.value);
	}

	/// <summary>
	/// キャンセルボタンを押したときのコールバック
	/// </summary>
	public override void onClickClose() {
		UIInteractionUtils.clickCloseButtonProc(
			() => {
				// A non-empty queue means a confirmation or save is still running, so the cancel
				// is refused.
				if(this.closed || !_taskQ.isEmpty) {
					return false;
				}

				TaskSystem.Tasks tasks = new TaskSystem.Tasks();

				// Only the three volumes are compared. A changed skip toggle alone closes without
				// confirmation and is not written, because setSkipRealPcEffect runs only from
				// applyAll.
				if(isDiff()) {
					if(!addCancelTasks(tasks)) {
						return false;
					}
					_taskQ.add(tasks);

				} else {
					close();
				}

				return true;
			}
		);
	}

	/// <summary>
	/// 実機効果スキップを有効にする.
	/// </summary>
	public void setSkipRealPcEffectEnabled() {
		UIInteractionUtils.clickIconButtonProc(
			() => {
				return setSkipRealPcEffectEnable(true);
			}
		);
	}

	/// <summary>
	/// 実機効果スキップを無効にする.
	/// </summary>
	public void setSkipRealPcEffectDisabled() {
		UIInteractionUtils.clickIconButtonProc(
			() => {
				return setSkipRealPcEffectEnable(false);
			}
		);
	}

	//=========================================================================

	//=========================================================================
	// 処理.

	/// <summary>
	/// ダイアログの初期化
	/// </summary>
	protected override IEnumerator initDialog() {
		Sys.assert(_bgmSlider != null, "bgmSlider is null.");
		Sys.assert(_seSlider != null, "seSlider is null.");
		Sys.assert(_voiceSlider != null, "voiceSlider is null.");
		Sys.assert(_thumbs != null, "thumbs is null.");
		Sys.assert(_skipRealPcEffectButton != null, "skipRealPcEffectEnabled is null.");

		// Pressing a thumb plays its start tweeners and releasing it plays its end tweeners.
		Array.ForEach(_thumbs,
			thumb => {
				if(thumb == null) {
					return;
				}

				TweenersPlayer tp = thumb.GetComponent<TweenersPlayer>();
				if(tp == null) {
					return;
				}

				thumb.onPress.Add(
					(b) => {
						if(b) {
							tp.playStartTweenerList();
						} else {
							tp.playEndTweenerList();
						}
					}
				);
			}
		);

		// サウンド設定
		SoundManager sMgr = SingletonBaseWithGameObject<SoundManager>.getInstance();

		// The snapshot is taken before the sliders are set, so later slider-driven volume changes
		// can be detected and undone.
		_defaultVolumeBGM = sMgr.volumeBGM;
		_defaultVolumeSE = sMgr.volumeSE;
		_defaultVolumeVoice = sMgr.volumeVo;

		_bgmSlider.value = _defaultVolumeBGM;
		_seSlider.value = _defaultVolumeSE;
		_voiceSlider.value = _defaultVolumeVoice;

		// UUID設定
		Uuid uuid = SingletonBase<DataManager>.getInstance().uuid.uuid;
		// The toggle shows the inverse of the stored flag. If REAL_PC_EVENT is skipped (true), the
		// disabled button is selected, and saving writes !enabled back, giving true again.
		setSkipRealPcEffectEnable(!uuid.isSkip(Uuid.SKIP_OPTIONS.REAL_PC_EVENT));

		// preStartAnim hides the content object, and it is made visible again only once the
		// dialog's opening tween finishes.
		player.onStartTweenerFinished.Add(
			new EventDelegate(
				() => {
					_dialogObj.SetActive(true);
				}
			)
		);

		yield break;
	}

	/// <summary>
	/// ダイアログ開始前.
	/// </summary>
	protected override void preStartAnim() {
		base.preStartAnim();

		if(_dialogObj.activeInHierarchy) {
			_dialogObj.SetActive(false);
		}
	}

	/// <summary>
	/// Update処理.
	/// </summary>
	private void Update() {
		_taskQ.execute();
	}

	//=========================================================================

	//=========================================================================
	// ダイアログを閉じる処理関係.

	/// <summary>
	/// 初めに行った設定から差分があるかどうか
	/// </summary>
	/// <returns>処理結果</returns>
	private bool isDiff() {
		SoundManager sMgr = SingletonBaseWithGameObject<SoundManager>.getInstance();

		// This is an exact float comparison; the first volume that differs returns true, e.g. BGM
		// 0.5 at open and 0.6 now.
		if(sMgr.volumeBGM != _defaultVolumeBGM) {
			return true;
		}

		if(sMgr.volumeSE != _defaultVolumeSE) {
			return true;
		}

		if(sMgr.volumeVo != _defaultVolumeVoice) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// 決定時の確認ダイアログタスクの追加
	/// </summary>
	private bool addDecideConfirmTasks(TaskSystem.Tasks tasks) {
		if(!_taskQ.isEmpty) {
			return false;
		}

		DataManager dm = SingletonBase<DataManager>.getInstance();
		MasterLocaleDriver ml = dm.masterLocale;

		CommonDialogDoubleButtonParam param = new CommonDialogDoubleButtonParam();
		param.titleLabel = ml.get(LocaleDef.COMMON.ConfirmConfig).msg;
		param.contentLabel = ml.get(LocaleDef.COMMON.SaveConfigSetting).msg;
		param.leftButton.label = ml.get(LocaleDef.COMMON.Button_Cancel).msg;
		param.rightButton.label = ml.get(LocaleDef.COMMON.Button_OK).msg;
		// Runs only when OK is chosen; it queues a separate batch holding the pull, apply, push
		// and close steps.
		param.rightButton.callback = () => {
			TaskSystem.Tasks secondTasks = new TaskSystem.Tasks();

			addDecideTasks(secondTasks);

			_taskQ.add(secondTasks);
		};

		tasks.Add(
			new GameMainWaitDialogTask(
				param
			)
		);

		return true;
	}

	/// <summary>
	/// 決定時のタスクの追加
	/// </summary>
	private bool addDecideTasks(TaskSystem.Tasks tasks) {
		// applyAll is passed as the callback, so the close task is added only after the pull,
		// apply and push tasks.
		if(!addSaveTasks(tasks, applyAll)) {
			return false;
		}

		tasks.Add(
			new Task(
				() => {
					close();
				}
			)
		);

		return true;
	}

	/// <summary>
	/// キャンセル時のタスクの追加
	/// </summary>
	private bool addCancelTasks(TaskSystem.Tasks tasks) {
		DataManager dm = SingletonBase<DataManager>.getInstance();
		MasterLocaleDriver ml = dm.masterLocale;

		CommonDialogDoubleButtonParam param = new CommonDialogDoubleButtonParam();
		param.titleLabel = ml.get(LocaleDef.COMMON.ConfirmCancelConfig).msg;
		param.contentLabel = ml.get(LocaleDef.COMMON.CancelConfigSetting).msg;
		param.leftButton.label = ml.get(LocaleDef.COMMON.Button_Cancel).msg;
		param.rightButton.label = ml.get(LocaleDef.COMMON.Button_OK).msg;
		param.rightButton.callback = () => {
			// Volumes are restored before closing because the sliders had already changed
			// SoundManager live.
			setDefaultVolumes();
			close();
		};

		tasks.Add(
			new GameMainWaitDialogTask(
				param
			)
		);

		return true;
	}

	/// <summary>
	/// UUIDを引くタスクを追加
	/// </summary>
	private bool addPullUuidTasks(TaskSystem.Tasks tasks) {
		// This local flag is captured by both lambdas; each call creates its own flag, so separate
		// batches do not share completion state.
		bool isEnd = false;

		// UUID引き
		DataManager dm = SingletonBase<DataManager>.getInstance();

		tasks.Add(
			new Task(
				() => {
					dm.pullUuid(
						() => {
							isEnd = true;
						}
					);
				},
				() => {
					// The task keeps reporting LOOP until pullUuid's completion callback sets the
					// flag, then reports ENABLE.
					return (isEnd) ? TaskSystem.RESULT.ENABLE : TaskSystem.RESULT.LOOP;
				}
			)
		);

		return true;
	}

	/// <summary>
	/// UUIDをプッシュするタスクを追加
	/// </summary>
	private bool addPushUuidTasks(TaskSystem.Tasks tasks) {
		bool isEnd = false;

		// UUID送信
		DataManager dm = SingletonBase<DataManager>.getInstance();

		tasks.Add(
			new Task(
				() => {
					// Uses the same completion pattern as the pull task, waiting on
					// pushAndFlushUuid's callback.
					dm.pushAndFlushUuid(
						() => {
							isEnd = true;
						}
					);
				},
				() => {
					return (isEnd) ? TaskSystem.RESULT.ENABLE : TaskSystem.RESULT.LOOP;
				}
			)
		);

		return true;
	}

	/// <summary>
	/// ダイアログタスクの追加.
	/// </summary>
	/// <param name="tasks">タスク</param>
	private bool addSaveTasks(TaskSystem.Tasks tasks, System.Action applyCB) {
		// A null apply callback adds no tasks and reports failure.
		if(applyCB == null) {
			return false;
		}

		// uuidを一度引く
		if(!addPullUuidTasks(tasks)) {
			return false;
		}

		// 設定保存.
		tasks.Add(
			new Task(
				() => {
					applyCB();
				}
			)
		);

		// 設定した設定をpushする
		if(!addPushUuidTasks(tasks)) {
			return false;
		}
	
		return true;
	}

	/// <summary>
	/// サウンド設定
	/// </summary>
	/// <param name="volBgm">BGM音量</param>
	/// <param name="volSe">SE音量</param>
	/// <param name="volVoice">ボイス音量</param>
	private void setVolumes(float volBgm, float volSe, float volVoice) {
		SoundManager sMgr = SingletonBaseWithGameObject<SoundManager>.getInstance();

		sMgr.setBGMVol(volBgm);
		sMgr.setSEVol(volSe);
		sMgr.setVoiceVol(volVoice);
	}

	/// <summary>
	/// スライダの値を保存する（一時保存）
	/// </summary>
	private void setCurrentVolumes() {
		// Makes SoundManager match the slider positions at save time.
		setVolumes(_bgmSlider.value, _seSlider.value, _voiceSlider.value);
	}

	/// <summary>
	/// デフォルトのボリュームを設定する
	/// </summary>
	private void setDefaultVolumes() {
		setVolumes(_defaultVolumeBGM, _defaultVolumeSE, _defaultVolumeVoice);
	}

	/// <summary>
	/// 実機効果スキップを設定する.
	/// </summary>
	private void setSkipRealPcEffect() {
		Uuid uuid = SingletonBase<DataManager>.getInstance().uuid.uuid;

		// Stores the inverse of the toggle: with the enabled button selected, skip is written as
		// false.
		uuid.setSkip(Uuid.SKIP_OPTIONS.REAL_PC_EVENT, !_skipRealPcEffectButton.enabled);
	}

	/// <summary>
	/// 実機効果スキップする/しないを設定する.
	/// </summary>
	/// <param name="enabled">スキップする:true　スキップしない:false.</param>
	private bool setSkipRealPcEffectEnable(bool enabled) {
		// Returns false only when the toggle is not assigned; the button handlers pass this result
		// on.
		if(_skipRealPcEffectButton == null) {
			return false;
		}

		_skipRealPcEffectButton.setEnabled(enabled);

		return true;
	}

	/// <summary>
	/// すべての設定を適用する
	/// </summary>
	private void applyAll() {
		setCurrentVolumes();
		setSkipRealPcEffect();
	}
	//=========================================================================

	//=========================================================================
	// グローバルなクラス.

	/// <summary>
	/// 切り替えボタンのクラス.
	/// </summary>
	[Serializable]
	private class ToggleButtons {
		#region INSPECTOR
		[SerializeField] private UIButtonCustom _buttonEnabled;		// 有効にする.
		[SerializeField] private UIButtonCustom _buttonDisabled;	// 無効にする.
		#endregion//INSPECTOR

		/// <summary>
		/// 有効かどうか
		/// </summary>
		public bool enabled {
			get {
				// Reads only the enabled button; setEnabled keeps the disabled button as its
				// opposite.
				return _buttonEnabled.selected;
			}
		}

		/// <summary>
		/// ボタンの文言を有効/無効にする.
		/// </summary>
		/// <param name="enabled">有効が無効か</param>
		public void setEnabled(bool enabled) {
			// Both buttons are always set together, so exactly one of them is selected after this
			// call.
			_buttonEnabled.selected = enabled;
			_buttonDisabled.selected = !enabled;
		}
	}
	//=========================================================================
}
