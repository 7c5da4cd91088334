/*
 * Shows warning dialogs before moving to a dungeon or the world map, one for each condition found
 * at init: hit points at or below half, an empty current deck, and no master medal while medal
 * receiving is enabled. Each warning state's entry queues a two-button dialog only if its
 * condition bit is up and it has labels; its execute step runs the queue and moves the state
 * machine on once the queue is empty. The cancel button on any dialog calls exit, ending the task
 * without success, while entering END sets success and exits. end() then calls the success
 * callback only when successful, and force-ends the queue.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// セクション移動の警告.
/// </summary>
public class MoveSectionWarningTask : ITask {
	//--------------------------------------------------------------
	public enum MOVE_TO {
		DUNGEON,
		WORLD_MAP,
	}

	/// <summary>
	/// Title and body text for one warning dialog, chosen per destination by initLabels.
	/// </summary>
	public class Labels {
		private string _title = string.Empty;
		private string _content = string.Empty;

		public Labels( string title, string content )
		{
			_title = title;
			_content = content;
		}

		public string title { get { return _title; } }
		public string content { get { return _content; } }
	}

	/// <summary>
	/// Also used as the bit index into _dispEnabled.
	/// </summary>
	private enum STATE {
		LOW_HP,
		DECK_EMPTY,
		HAVENT_MASTER_MEDAL,
		END,
	}

	//--------------------------------------------------------------
	private Player _player = null;
	private PlayerCharacter _character = null;
	private MOVE_TO _moveTo;

	private bool _isEnd = false;
	private bool _isSuccess = false;
	
	private FSMSystem _fsm = new FSMSystem();
	private System.Action _successCB = null;
	private TaskQueue _taskQ = new TaskQueue();
	/// <summary>
	/// One bit per warning state, raised by initConditions. A state whose bit is down queues
	/// nothing, so its execute step advances immediately.
	/// </summary>
	private EnumBit32<STATE> _dispEnabled = new EnumBit32<STATE>();
	private Dictionary<STATE, Labels> _labels = new Dictionary<STATE, Labels>();

	//--------------------------------------------------------------
	public MoveSectionWarningTask(
		Player player
		,PlayerCharacter character
		,MOVE_TO moveTo
		,System.Action successCB
		)
	{
		_fsm.init<STATE>(
			new Dictionary<STATE, FSMState>()
			{
				{ STATE.LOW_HP,
					new FSMState(
						entryDispDialogWithHp
						,executeTaskQ
						,null
						)
				},
				{ STATE.DECK_EMPTY,
					new FSMState(
						entryDispDialog
						,executeTaskQ
						,null
						)
				},
				{ STATE.HAVENT_MASTER_MEDAL,
					new FSMState(
						entryDispDialog
						,executeTaskQ
						,null
						)
				},
				{ STATE.END,
					new FSMState(
						entryEnd
						,null
						,null
						)
				},

			});

		_player = player;
		_character = character;
		_moveTo = moveTo;
		_successCB = successCB;
	}

	//--------------------------------------------------------------
	public void init()
	{
		initLabels();
		initConditions();
	}

	public TaskSystem.RESULT update()
	{
		// Checked before the state machine runs, so after a cancel or END the machine is not
		// executed again.
		if( _isEnd ) {
			return TaskSystem.RESULT.SUCCESS;
		}

		_fsm.execute();

		return TaskSystem.RESULT.RUNNING;
	}

	public void end()
	{
		// Runs only when END was reached; a cancel leaves _isSuccess false, so the callback is
		// skipped.
		if( _isSuccess && _successCB != null ) _successCB();
		_taskQ.forceEnd();
	}

	//--------------------------------------------------------------
	private void entryDispDialog( FSMSystem fsm )
	{
		STATE state = fsm.getCurState<STATE>();
		if( !isEnabled(state) ) return;

		if( !_labels.ContainsKey(state) ) return;

		Labels ls = _labels[state];
		MasterLocaleDriver ml = DataManager.instance.masterLocale;

		CommonDialogDoubleButtonParam dialog = new CommonDialogDoubleButtonParam(); 
		dialog.titleLabel = ls.title;
		dialog.contentLabel = ls.content;
		dialog.leftButton.label = ml.get( LocaleDef.COMMON.CANCEL ).msg;
		// Only the left button gets a callback, so cancel is the only button that ends the whole
		// task from here.
		dialog.leftButton.callback = exit;
		dialog.rightButton.label = ml.get( LocaleDef.COMMON.GO ).msg;

		_taskQ.add(
			new GameMainWaitDialogTask( dialog, null, true )
		);
	}

	private void entryDispDialogWithHp( FSMSystem fsm )
	{
		STATE state = fsm.getCurState<STATE>();
		if( !isEnabled(state) ) return;

		if( !_labels.ContainsKey(state) ) return;

		Labels ls = _labels[state];
		MasterLocaleDriver ml = DataManager.instance.masterLocale;

		// Differs from entryDispDialog only in using a dialog that also shows the character's HP,
		// and in building the dialog task with its defaults.
		CommonDialogCharacterHpDoubleButtonParam dialog = new CommonDialogCharacterHpDoubleButtonParam();
		dialog.character = _character;
		dialog.titleLabel = ls.title;
		dialog.contentLabel = ls.content;
		dialog.leftButton.label = ml.get( LocaleDef.COMMON.CANCEL ).msg;
		dialog.leftButton.callback = exit;
		dialog.rightButton.label = ml.get( LocaleDef.COMMON.GO ).msg;

		_taskQ.add(
			new GameMainWaitDialogTask( dialog )
		);
	}

	/// <summary>
	/// Reaching END means no warning was cancelled.
	/// </summary>
	private void entryEnd( FSMSystem fsm )
	{
		_isSuccess = true;
		exit();
	}

	/// <summary>
	/// Returns RUNNING while a dialog is still queued. Once the queue is empty (the dialog
	/// finished, or none was queued), it calls fsm.next and returns NEXT.
	/// </summary>
	private FSMSystem.ACTION executeTaskQ( FSMSystem fsm )
	{
		_taskQ.execute();
		if( !_taskQ.isEmpty ) {
			return FSMSystem.ACTION.RUNNING;
		}

		fsm.next();
		return FSMSystem.ACTION.NEXT;
	}

	private void exit()
	{
		_isEnd = true;
	}

	private bool isEnabled( STATE state )
	{
		return _dispEnabled.isUp(state);
	}

	private void initLabels()
	{
		MasterLocaleDriver ml = DataManager.instance.masterLocale;

		// Any other destination leaves _labels empty, so every warning entry returns without a
		// dialog.
		switch( _moveTo ) {
			case MOVE_TO.DUNGEON: initLabelsToDungeon( ml ); break;
			case MOVE_TO.WORLD_MAP: initLabelsToWorldMap( ml ); break;
		}
	}

	private void initLabelsToDungeon( MasterLocaleDriver ml )
	{
		// Dictionary.Add throws on a duplicate key, so init must run only once per instance.
		_labels.Add( STATE.LOW_HP,
			new Labels(
				ml.get( LocaleDef.WORLD_MAP.MOVE_WARNING_001 ).msg,
				ml.get( LocaleDef.WORLD_MAP.MOVE_WARNING_001_DESC  ).msg	
			));

		_labels.Add( STATE.DECK_EMPTY,
			new Labels(
				ml.get( LocaleDef.WORLD_MAP.MOVE_WARNING_AID_EMPTY ).msg,
				ml.get( LocaleDef.WORLD_MAP.MOVE_WARNING_EMPTY  ).msg	
			));

		_labels.Add( STATE.HAVENT_MASTER_MEDAL,
			new Labels(
					ml.get( LocaleDef.WORLD_MAP.MOVE_WARNING_MEDAL_001 ).msg,
					ml.get( LocaleDef.WORLD_MAP.MOVE_WARNING_MEDAL_001_DESC ).msg	
				));
	}

	private void initLabelsToWorldMap( MasterLocaleDriver ml )
	{
		_labels.Add( STATE.LOW_HP,
			new Labels(
				ml.get( LocaleDef.RANKERS_UNION_BASE.MOVE_WARNING_001 ).msg,
				ml.get( LocaleDef.RANKERS_UNION_BASE.MOVE_WARNING_001_DESC  ).msg	
			));

		_labels.Add( STATE.DECK_EMPTY,
			new Labels(
				ml.get( LocaleDef.RANKERS_UNION_BASE.MOVE_WARNING_AID_EMPTY ).msg,
				ml.get( LocaleDef.RANKERS_UNION_BASE.MOVE_WARNING_EMPTY  ).msg	
			));

		_labels.Add( STATE.HAVENT_MASTER_MEDAL,
			new Labels(
					ml.get( LocaleDef.RANKERS_UNION_BASE.MOVE_WARNING_MEDAL_001 ).msg,
					ml.get( LocaleDef.RANKERS_UNION_BASE.MOVE_WARNING_MEDAL_001_DESC ).msg	
				));
	}

	private void initConditions()
	{
		initConditionLowHp();
		initConditionDeckEmpty();
		initConditionHaventMasterMedal();
	}

	private void initConditionLowHp()
	{
		const float DECLECT_HP_RATE = 0.5f;

		// Example: hpMax 100 gives a threshold of 50; hp 50 raises LOW_HP, while hp 51 does not.
		float detectHp = (float)_character.hpMax * DECLECT_HP_RATE;
		if( (float)_character.hp > detectHp ) return;

		_dispEnabled.up( STATE.LOW_HP );
	}

	private void initConditionDeckEmpty()
	{
		if( _character.curDeck.cardCount > 0 ) return;

		_dispEnabled.up( STATE.DECK_EMPTY );
	}

	private void initConditionHaventMasterMedal()
	{
		bool haveMasterMedal = _player.haveMasterMedal();
		bool enabledMasterMedalRequire = _player.isEnabledMedalReceive;

		// The medal warning needs both conditions: no master medal held, and medal receiving
		// enabled.
		if( haveMasterMedal ) return;
		if( !enabledMasterMedalRequire ) return;

		_dispEnabled.up( STATE.HAVENT_MASTER_MEDAL );
	}
}
