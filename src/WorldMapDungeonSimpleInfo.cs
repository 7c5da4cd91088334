/*
 * Shows the basic info panel for a selected world-map dungeon icon. viewInfo and disable each
 * build one sequence of tasks and hand it to a task queue that Update runs frame by frame. A
 * sequence plays the frame's open or close tweens and fills the labels, buttons, description and
 * icon. _isView changes only in the tween-finished callbacks registered in Start, so it shows the
 * last finished animation, not the last request. Calls made while the queue still holds work are
 * refused with false, so only one open, close or swap sequence runs at a time.
 */
using System;
using UnityEngine;

/// <summary>
/// ワールドマップのダンジョンアイコン(WorldMapUIIconDungeon)を選択した際
/// 基本情報を表示する処理
/// </summary>
public class WorldMapDungeonSimpleInfo : MonoBehaviour
{
	//////////////////////////////////////////////////////////////////////////
	// serialize property.
	//////////////////////////////////////////////////////////////////////////
	[SerializeField] private UILabel				_dungeonName			= null;
	[SerializeField] private UILabel				_dungeonSubName			= null;
	[SerializeField] private TweenersPlayer			_tweenersPlayer			= null;
	[SerializeField] private UITexture				_iconTexture			= null;
	[SerializeField] private UIWidget				_iconTextureSizeMax		= null;
	[SerializeField] private UILabel				_decideLeftLabel		= null;
	[SerializeField] private UIButtonCustom			_decideLeftButton		= null;
	[SerializeField] private UILabel				_decideRightLabel		= null;
	[SerializeField] private UIButtonCustom			_decideRightButton		= null;
	[SerializeField] private DungeonInfoView		_dungeonInfoView		= null;
	[SerializeField] private UIScrollView			_scrollview				= null;
	[SerializeField] private UISprite				_iconDummy				= null;


	//////////////////////////////////////////////////////////////////////////
	// property.
	//////////////////////////////////////////////////////////////////////////
	public bool isView
	{
		get
		{
			return _isView;
		}
	}


	//////////////////////////////////////////////////////////////////////////
	// field.
	//////////////////////////////////////////////////////////////////////////
	private bool _isView	= false;
	/// <summary>
	/// Pause in seconds after the close tweens end and before the new dungeon's info is applied,
	/// when switching from one shown dungeon to another.
	/// </summary>
	private float _waitSec	= 0.125f;

	/// <summary>
	/// Predicate on a dungeon id that picks the hero-dungeon button rules and labels in
	/// setBaseInfo. setBaseInfo calls it directly, so init must supply it before the first
	/// viewInfo.
	/// </summary>
	private Func<uint,     bool> _isHeroDungeon	= null;
	/// <summary>
	/// May be null; setting it to null skips the tutorial open and close notifications.
	/// </summary>
	private Action<TutorialDef.TIMING> _addTiming	= null;

	/// <summary>
	/// Holds at most one pending sequence, because viewInfo and disable only add to it when it is
	/// empty.
	/// </summary>
	private TaskQueue _taskQ = new TaskQueue();


	//////////////////////////////////////////////////////////////////////////
	// implement.
	//////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// 初期化.
	/// </summary>
	public void init(Func<uint, bool> isHeroDungeon, Action<TutorialDef.TIMING> addTiming)
	{
		_isHeroDungeon = isHeroDungeon;
		_addTiming     = addTiming;
	}
	
	/// <summary>
	/// 基本情報を表示.
	/// </summary>
	public bool viewInfo(WorldMapUIIconDungeon icon, ITask preTask = null, ITask postTask = null)
	{
		// Busy: nothing is queued, and the caller gets false so it can retry later.
		if(_taskQ.isEmpty == false){
			return false;
		}

		TaskSystem.Tasks tasks = new TaskSystem.Tasks();

		if(preTask != null){
			tasks.Add(preTask);
		}

		// When the panel is closed, the content is set at once and only the open tweens are
		// queued. When it is open, the sequence is close, wait, swap content, then open again.
		if(_isView == false){
			setBaseInfo(icon);

			// The queue was just checked empty and nothing has been added to it yet, so this check
			// repeats the same condition.
			if(addFrameInTasks(tasks) == false){
				return false;
			}
		}else{
			if(addFrameOutTasks(tasks) == false){
				return false;
			}

			tasks.Add(new WaitTimeTask(_waitSec));

			// Doing the swap inside a task delays it until the close tweens and the wait are done,
			// so the old dungeon's text stays in the frame while it leaves.
			tasks.Add(new Task(
				() => {
					setBaseInfo(icon);
				}
			));

			if(addFrameInTasks(tasks) == false){
				return false;
			}
		}

		if(postTask != null){
			tasks.Add(postTask);
		}

		// Pre-task, frame tasks and post-task are queued together as one unit.
		_taskQ.add(tasks);

		return true;
	}

	/// <summary>
	/// 表示破棄.
	/// </summary>
	public bool disable()
	{
		// An opening tween still in progress leaves _isView false, so a disable call made mid-open
		// returns false instead of queueing a close.
		if((_isView      != true ) ||
		   (_taskQ.isEmpty != true )){
			return false;
		}

		TaskSystem.Tasks tasks = new TaskSystem.Tasks();

		if(addFrameOutTasks(tasks) == false){
			return false;
		}

		_taskQ.add(tasks);

		return true;
	}


	//////////////////////////////////////////////////////////////////////////
	// callback.
	//////////////////////////////////////////////////////////////////////////
	private void Start()
	{
		// not null.
		Sys.assert(_dungeonName		  != null, "dungeonName is null.");
		Sys.assert(_dungeonSubName	  != null, "dungeonSubName is null.");
		Sys.assert(_tweenersPlayer	  != null, "tweenersPlayer is null.");
		Sys.assert(_iconTexture		  != null, "iconTexture is null.");
		Sys.assert(_iconTextureSizeMax!= null, "iconTextureSizeMax is null.");
		Sys.assert(_decideLeftLabel	  != null, "decideSoloButton is null.");
		Sys.assert(_decideLeftButton  != null, "decideSoloButton is null.");
		Sys.assert(_decideRightLabel  != null, "decideCoopButton is null.");
		Sys.assert(_decideRightButton != null, "decideCoopButton is null.");
		Sys.assert(_scrollview		  != null, "scrollview is null.");
		Sys.assert(_dungeonInfoView	  != null, "dungeonInfoView is null.");
		Sys.assert(_iconDummy		  != null, "iconDummy is null.");

		// isView becomes true only once the open animation has finished, not when it starts.
		_tweenersPlayer.onStartTweenerFinished.Add(
			new EventDelegate(() => {
				_isView = true;
			})
		);

		_tweenersPlayer.onEndTweenerFinished.Add(
			new EventDelegate(() => {
				_isView = false;
			})
		);
	}

	private void Update()
	{
		// Advances the queued sequence; nothing runs while the component is not updating.
		_taskQ.execute();
	}


	//////////////////////////////////////////////////////////////////////////
	// private.
	//////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// 枠が入るタスクを積む.
	/// </summary>
	private bool addFrameInTasks(TaskSystem.Tasks tasks)
	{
		if(_taskQ.isEmpty == false){
			return false;
		}

		// The first lambda starts the open tweens and notifies the tutorial. The second returns
		// RUNNING until those tweens have ended, then SUCCESS. The third marks the scroll view's
		// panel dirty.
		tasks.Add(new Task(
			() => {
				_tweenersPlayer.playStartTweenerList();

				// チュートリアルタイミング通知.
				if(_addTiming != null){
					_addTiming(TutorialDef.TIMING.WORLDMAP_DUNGEON_INFO_OPEN);
				}
			},
			() => {
				// 再生終了.
				if(_tweenersPlayer.isStartTweenerListEnded() == true){
					return TaskSystem.RESULT.SUCCESS;
				}

				return TaskSystem.RESULT.RUNNING;
			},
			() => {
				_scrollview.panel.SetDirty();
			}
		));

		return true;
	}

	/// <summary>
	/// 枠が出るタスクを積む.
	/// </summary>
	private bool addFrameOutTasks(TaskSystem.Tasks tasks)
	{
		if(_taskQ.isEmpty == false){
			return false;
		}

		// Same pattern as addFrameInTasks, using the end tweens and the close timing. It has no
		// third lambda.
		tasks.Add(new Task(
			() => {
				_tweenersPlayer.playEndTweenerList();

				// チュートリアルタイミング通知.
				if(_addTiming != null){
					_addTiming(TutorialDef.TIMING.WORLDMAP_DUNGEON_INFO_CLOSE);
				}
			},
			() => {
				// 再生終了.
				if(_tweenersPlayer.isEndTweenerListEnded() == true){
					return TaskSystem.RESULT.SUCCESS;
				}

				return TaskSystem.RESULT.RUNNING;
			}
		));

		return true;
	}

	/// <summary>
	/// 枠情報設定.
	/// </summary>
	private void setBaseInfo(WorldMapUIIconDungeon icon)
	{
		// ローカライズ.
		MasterLocaleDriver localeDriver = SingletonBase<DataManager>.getInstance().masterLocale;

		// キャラクターダンジョン.
		CharacterDungeon cd = icon.characterDungeon;
		
		// ダンジョンマスター.
		MasterDungeon md = cd.m;

		// 公開状態.
		bool isOpen = icon.dungeon.isAppear;

		// 選択可能状態.
		bool isSelectable = isOpen && cd.isEnabled;

		// 特殊ダンジョン.
		bool isHeroDungeon = _isHeroDungeon(md.dungeonId);

		// ボタンのラベル.
		LocaleDef.WORLD_MAP leftButtonLocaleId  = LocaleDef.WORLD_MAP.DECIDE_SOLO_BUTTON;
		LocaleDef.WORLD_MAP rightButtonLocaleId = LocaleDef.WORLD_MAP.DECIDE_COOP_BUTTON;

		// For a hero dungeon, left needs cd.isEnabled and right needs it false, so the two buttons
		// are never enabled together. Right also needs the dungeon to be accepted.
		if(isHeroDungeon == true){
			// ボタンの活性状態を設定.
			_decideLeftButton.isEnabled  = isOpen && cd.isEnabled;
			_decideRightButton.isEnabled = isOpen && cd.isAccepted && (cd.isEnabled == false);

			// ボタンのラベルを差し替え.
			leftButtonLocaleId  = LocaleDef.WORLD_MAP.DECIDE_HERODUNGEON_LEFT;
			rightButtonLocaleId = LocaleDef.WORLD_MAP.DECIDE_HERODUNGEON_RIGHT;

		}
		// 通常ダンジョン.
		else{
			// ボタンの活性状態を設定.
			_decideLeftButton.isEnabled  = isSelectable;
			// For a normal dungeon, the right (co-op label) button stays disabled for the training
			// dungeon id even when the dungeon is selectable.
			_decideRightButton.isEnabled = isSelectable && (md.dungeonId != TutorialEventTask.TRAINING_DUNGEON_ID);
		}

		_decideLeftLabel.text  = localeDriver.get(leftButtonLocaleId).msg;
		_decideRightLabel.text = localeDriver.get(rightButtonLocaleId).msg;


		// 名称.
		_dungeonName.text     = isOpen ? md.name    : md.preName;
		_dungeonSubName.text  = isOpen ? md.subName : md.preSubName;

		// 説明文.
		_dungeonInfoView.setData(icon.dungeon, isOpen == true ? md.desc : md.preDesc);

		// アイコン.
		_iconTexture.mainTexture	= icon.texture;
		// The texture is first sized to the image's own pixel size, so the scale below is applied
		// to that size.
		_iconTexture.height			= icon.imageHeight;
		_iconTexture.width			= icon.imageWidth;

		// 最大サイズに合わせてリサイズする
		float sizeRatioH = (float)_iconTextureSizeMax.height / (float)icon.imageHeight;
		float sizeRatioW = (float)_iconTextureSizeMax.width / (float)icon.imageWidth;

		// 画像が長方形の時は比率の小さい方をとる
		var sizeRatio = Mathf.Min(sizeRatioH, sizeRatioW);
		_iconTexture.transform.SetLocalScale(sizeRatio, sizeRatio, 1f);
	}
}
