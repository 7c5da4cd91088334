using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Cockpit controller for the battle scene. It keeps the hand-card display mode, the shown card
/// pile, the formation selection and the cached risk-bet value, and it forwards player choices to
/// the BattleScene it was given in init.
/// </summary>
public class BattleCockpit : AbstractCockpitController, IBattleController
{
	/// <summary>
	/// Which hand set the cockpit shows. DISP_NONE is reached by pressing the battle or formation
	/// button again while its own set is already showing.
	/// </summary>
	public enum DISP_MODE
	{
		DISP_BATTLE_CARD,
		DISP_FORMATION_CARD,
		DISP_NONE
	}

	/// <summary>
	/// Input-gating states for the private FSM. IDLE accepts card taps and pile switches;
	/// CARD_FOCUS holds while a card is enlarged with proceed and cancel buttons shown, and only
	/// then do proceed and cancel act.
	/// </summary>
	private enum STATE
	{
		IDLE,
		CARD_FOCUS,
		DISP_ASSIST,
		DISP_REAL_ASSIST
	}

	/// <summary>
	/// Serializable pair of a button-state key and its UI button. setButtonState and
	/// instantiateSelectionIcons take arrays of these to find which button each key controls.
	/// </summary>
	[Serializable]
	public class Button : AbstractUIRoot.IButton<MasterBattleCockpitUIButtonState.BUTTON>
	{
		[SerializeField]
		private MasterBattleCockpitUIButtonState.BUTTON _key;

		[SerializeField]
		private UIButtonCustom _button;

		public MasterBattleCockpitUIButtonState.BUTTON key
		{
			get
			{
				return _key;
			}
		}

		public UIButtonCustom button
		{
			get
			{
				return _button;
			}
		}

		public Button(MasterBattleCockpitUIButtonState.BUTTON key, UIButtonCustom button)
		{
			_key = key;
			_button = button;
		}
	}

	private const int ENEMY_SKILL_NAME_FIRST_INDEX = 0;

	/// <summary>
	/// Full-screen mask that setScreenMask toggles around animations and that supplies touch-wait
	/// tasks; init asserts it is assigned.
	/// </summary>
	[SerializeField]
	private BattleScreenMaskController _battleScreenMaskCtrl;

	/// <summary>
	/// Assigned in initUiObj when the hand-card prefab is created, so every member that touches it
	/// needs prefab creation to have happened first.
	/// </summary>
	private BattleHandCardController _battleHandCtrl;

	private DescriptionController _descCtrl;

	private CockpitBottomRightObject _bottomRightObj;

	private StatusFrameController _statusFrameCtrl;

	private BattleResultWindowController _battleResultWindowCtrl;

	private CockpitReloadWindowController _reloadWindowCtrl;

	private CockpitDungeonInfoDispController _dungeonInfoDispCtrl;

	private BalloonMonsterController _balloonMonsterCtrl;

	private EnemyStatusWindowController _enemyStatusWindowCtrl;

	private CommonInfoButton _infoButton;

	private BattleBottomLeftObject _bottomLeftObject;

	private CockpitSimpleRPCListController _realPCListCtrl;

	private BattleRiskBetObject _riskBetObject;

	private BattleSkillNameObject _skillNameObject;

	private BattleObjectController _battleObjectCtrl;

	[SerializeField]
	private Button[] _buttons;

	private FSMSystem _fsm = new FSMSystem();

	/// <summary>
	/// Last risk-bet total shown on screen. updateRiskBet compares the scene's total against it to
	/// find changes, and the burst text formats it.
	/// </summary>
	private uint _riskBetValue;

	/// <summary>
	/// Enemy of the current battle, captured in exitLoading. The appear cut-in asserts it is set,
	/// and many description texts format its name.
	/// </summary>
	private Enemy _enemy;

	private BattleScene _scene;

	/// <summary>
	/// Card pile the hand currently shows (deck, class or prize). The select methods set it before
	/// queuing the change task so that the exit step passes the new pile to the scene.
	/// </summary>
	private PossessionCard.TYPE _posType;

	/// <summary>
	/// True while a frame-out of the focused card is queued and not yet finished. It keeps
	/// forcusOutCard from queuing a second frame-out; exitFrameOutFocusCard clears it.
	/// </summary>
	private bool _isFocusOut;

	/// <summary>
	/// Set true only by the completion callback passed to base.init; isFinishedLoading reports
	/// false until then.
	/// </summary>
	private bool _isInit;

	/// <summary>
	/// Formation card category shown in formation mode; selectAssist, selectParty and
	/// selectEXRanker switch it, and initEntryIdle resets it to ASSIST.
	/// </summary>
	private MasterFormationCard.FORMATION_TYPE _formationType = MasterFormationCard.FORMATION_TYPE.ASSIST;

	/// <summary>
	/// Current hand display mode. It decides which frame-in path runs on idle, which focus-out path
	/// cancel uses, and what proceed does.
	/// </summary>
	private BattleCockpit.DISP_MODE _dispMode;

	/// <summary>
	/// Formation card chosen for this turn, set through setFormationCard and cleared through
	/// unSetFormationCard.
	/// </summary>
	private FormationCard _useFormationCard;

	/// <summary>
	/// Formation data copied from the hand controller when a formation card is set;
	/// initEntryFormation reads its name, so it must be set before the formation scene state is
	/// entered.
	/// </summary>
	private FormationCard.Formation _useFormationData;

	/// <summary>
	/// Enemy's chosen action, assigned from outside through enemySelectResult. The enemy attack and
	/// enemy escape handlers read effects[0].desc, so it needs at least one effect by then.
	/// </summary>
	private BattleCard.SelectResult _enemySelectResult;

	/// <summary>
	/// Cockpit prefabs collected in onCreatedPrefab. isFinishedLoading waits for each one to load,
	/// setButtonState applies states to their buttons, and end() ends and clears them.
	/// </summary>
	private List<IBattleCockpitPrefab> _cockpitObjs = new List<IBattleCockpitPrefab>();

	/// <summary>
	/// Cleared in onStartProcess every time a card's process starts.
	/// </summary>
	private List<int> _selectedAssistHandCardList = new List<int>();

	/// <summary>
	/// Maps each dialog condition to a locale number that dispDialogCondition casts to
	/// LocaleDef.BATTLE. Any condition whose bit can be raised needs an entry here, because the
	/// looked-up value is unboxed to int.
	/// </summary>
	private static readonly Hashtable DIALOG_CONDITION_STRING_LIST = new Hashtable
	{
		{
			EnemyBattle.DISP_DIALOG_CONDITION.RISK_RELOAD_WAIT,
			724
		},
		{
			EnemyBattle.DISP_DIALOG_CONDITION.THROW_HANDCARD,
			725
		},
		{
			EnemyBattle.DISP_DIALOG_CONDITION.FORCE_SHUFFLE,
			726
		},
		{
			EnemyBattle.DISP_DIALOG_CONDITION.REMOVE_ASSIST,
			727
		}
	};

	/// <summary>
	/// Scene state to handler for state entry. It is built in the constructor because its values
	/// are delegates bound to instance methods, which a field initializer cannot reference.
	/// </summary>
	private readonly Hashtable ENTRY_SCENE_STATE_FUNCS;

	private readonly Hashtable EXIT_SCENE_STATE_FUNCS;

	private readonly Hashtable ENTRY_EVENT_CUT_STATE_FUNCS;

	private readonly Hashtable EXIT_EVENT_CUT_STATE_FUNCS;

	/// <summary>
	/// Fills the four dispatch tables. A state that is in no table is ignored by the matching on*
	/// dispatcher, so new UI reactions only need a new table entry.
	/// </summary>
	public BattleCockpit()
	{
		// Both escape outcomes share entryEscape, so the cockpit tears down the same way whether
		// the escape succeeded or failed.
		ENTRY_SCENE_STATE_FUNCS = new Hashtable
		{
			{
				BattleScene.SCENE_STATE.APPEAR_CUT_IN,
				new Action(entryAppearCutIn)
			},
			{
				BattleScene.SCENE_STATE.REALASSIST_APPEAR,
				new Action(entryRealAssistAppear)
			},
			{
				BattleScene.SCENE_STATE.TURN_START,
				new Action(entryTurnStart)
			},
			{
				BattleScene.SCENE_STATE.IDLE_PRE_PROCESS,
				new Action(entryIdlePreProcess)
			},
			{
				BattleScene.SCENE_STATE.IDLE,
				new Action(entryIdle)
			},
			{
				BattleScene.SCENE_STATE.PLAYER_ESCAPE_SUCCEED,
				new Action(entryEscape)
			},
			{
				BattleScene.SCENE_STATE.PLAYER_ESCAPE_FAILED,
				new Action(entryEscape)
			},
			{
				BattleScene.SCENE_STATE.FORMATION,
				new Action(entryFormation)
			},
			{
				BattleScene.SCENE_STATE.GAME_OVER,
				new Action(entryGameOver)
			},
			{
				BattleScene.SCENE_STATE.USE_ITEM_EFFECT,
				new Action(entryUseItemEffect)
			},
			{
				BattleScene.SCENE_STATE.RESULT,
				new Action(entryResult)
			},
			{
				BattleScene.SCENE_STATE.ENEMY_ESCAPE,
				new Action(entryEnemyEscape)
			}
		};
		// Exit handlers. LOADING_2ND is where the enemy is captured and the hand controller
		// initialised, so it must come before any idle or cut-in handling.
		EXIT_SCENE_STATE_FUNCS = new Hashtable
		{
			{
				BattleScene.SCENE_STATE.LOADING_2ND,
				new Action(exitLoading)
			},
			{
				BattleScene.SCENE_STATE.REALASSIST_APPEAR,
				new Action(exitRealAssistAppear)
			},
			{
				BattleScene.SCENE_STATE.IDLE,
				new Action(exitIdle)
			},
			{
				BattleScene.SCENE_STATE.REALASSIST_ATTACK,
				new Action(exitAssistAttack)
			},
			{
				BattleScene.SCENE_STATE.FORMATION,
				new Action(exitFormation)
			},
			{
				BattleScene.SCENE_STATE.ENEMY_DEAD,
				new Action(exitEnemyDead)
			}
		};
		// Event-cut entry handlers. PLAYER_SUBSKILL maps to an empty handler, so that event
		// changes nothing in the cockpit.
		ENTRY_EVENT_CUT_STATE_FUNCS = new Hashtable
		{
			{
				BattleScene.SCENE_STATE_EVENT.PLAYER_CONFUSION_DAMAGE,
				new Action(entryPlayerConfusionDamage)
			},
			{
				BattleScene.SCENE_STATE_EVENT.PLAYER_CONFUSION_BEHAVIOR_INCAPACITY,
				new Action(entryPlayerConfusionBehaviorIncapacity)
			},
			{
				BattleScene.SCENE_STATE_EVENT.PLAYER_BEHAVIOR_INCAPACITY,
				new Action(entryPlayerBehaviorIncapacity)
			},
			{
				BattleScene.SCENE_STATE_EVENT.PLAYER_BURST,
				new Action(entryPlayerBurst)
			},
			{
				BattleScene.SCENE_STATE_EVENT.PLAYER_EFFECT,
				new Action(entryPlayerEffect)
			},
			{
				BattleScene.SCENE_STATE_EVENT.ENEMY_COUNTER,
				new Action(entryEnemyCounter)
			},
			{
				BattleScene.SCENE_STATE_EVENT.REALASSIST_PROTECT,
				new Action(entryAssistProtect)
			},
			{
				BattleScene.SCENE_STATE_EVENT.PLAYER_SUBSKILL,
				new Action(entryPlayerSubSkill)
			},
			{
				BattleScene.SCENE_STATE_EVENT.ENEMY_CONFUSION_DAMAGE,
				new Action(entryEnemyConfusionDamage)
			},
			{
				BattleScene.SCENE_STATE_EVENT.ENEMY_CONFUSION_BEHAVIOR_INCAPACITY,
				new Action(entryEnemyConfusionBehaviorIncapacity)
			},
			{
				BattleScene.SCENE_STATE_EVENT.ENEMY_BEHAVIOR_INCAPACITY,
				new Action(entryEnemyBehaviorIncapacity)
			},
			{
				BattleScene.SCENE_STATE_EVENT.ENEMY_BURST,
				new Action(entryEnemyBurst)
			},
			{
				BattleScene.SCENE_STATE_EVENT.ENEMY_EFFECT,
				new Action(entryEnemyEffect)
			},
			{
				BattleScene.SCENE_STATE_EVENT.PLAYER_COUNTER,
				new Action(entryPlayerCounter)
			},
			{
				BattleScene.SCENE_STATE_EVENT.REALASSIST_KO,
				new Action(entryAssistKO)
			},
			{
				BattleScene.SCENE_STATE_EVENT.PLAYER_POISON_DAMAGE,
				new Action(entryPlayerPoisonDamage)
			},
			{
				BattleScene.SCENE_STATE_EVENT.ENEMY_POISON_DAMAGE,
				new Action(entryEnemyPoisonDamage)
			},
			{
				BattleScene.SCENE_STATE_EVENT.PLAYER_CALAMITY_DAMAGE,
				new Action(entryPlayerCalamityDamage)
			},
			{
				BattleScene.SCENE_STATE_EVENT.PLAYER_BONUS_ACTION,
				new Action(entryPlayerBonusAction)
			}
		};
		// Event-cut exit handlers. All three player confusion/incapacity events share
		// exitPlayerBehaviorIncapacity, and an enemy receive or miss both end in exitEnemyReceive.
		EXIT_EVENT_CUT_STATE_FUNCS = new Hashtable
		{
			{
				BattleScene.SCENE_STATE_EVENT.PLAYER_CONFUSION_DAMAGE,
				new Action(exitPlayerBehaviorIncapacity)
			},
			{
				BattleScene.SCENE_STATE_EVENT.PLAYER_CONFUSION_BEHAVIOR_INCAPACITY,
				new Action(exitPlayerBehaviorIncapacity)
			},
			{
				BattleScene.SCENE_STATE_EVENT.PLAYER_BEHAVIOR_INCAPACITY,
				new Action(exitPlayerBehaviorIncapacity)
			},
			{
				BattleScene.SCENE_STATE_EVENT.REALASSIST_PROTECT,
				new Action(exitAssistProtect)
			},
			{
				BattleScene.SCENE_STATE_EVENT.ENEMY_RECEIVE,
				new Action(exitEnemyReceive)
			},
			{
				BattleScene.SCENE_STATE_EVENT.ENEMY_MISS,
				new Action(exitEnemyReceive)
			},
			{
				BattleScene.SCENE_STATE_EVENT.ENEMY_BURST,
				new Action(exitEnemyBurst)
			},
			{
				BattleScene.SCENE_STATE_EVENT.ENEMY_EFFECT,
				new Action(exitEnemyEffect)
			},
			{
				BattleScene.SCENE_STATE_EVENT.REALASSIST_KO,
				new Action(exitAssistKO)
			}
		};
	}

	/// <summary>
	/// Key used by setCockpitButtonEnabled to read this cockpit's stored UI button state from the
	/// player.
	/// </summary>
	public override AbstractMasterUIButtonStateBase.TYPE uiType
	{
		get
		{
			return AbstractMasterUIButtonStateBase.TYPE.BTLCOCKPIT;
		}
	}

	public BattleScene scene
	{
		get
		{
			return _scene;
		}
	}

	/// <summary>
	/// Goes through the hand controller, so it needs the hand-card prefab to exist.
	/// </summary>
	public BattleCard classCard
	{
		get
		{
			return _battleHandCtrl.getClassCard();
		}
	}

	public FormationCard useFormationCard
	{
		get
		{
			return _useFormationCard;
		}
		set
		{
			_useFormationCard = value;
		}
	}

	public FormationCard.Formation useFormationData
	{
		get
		{
			return _useFormationData;
		}
		set
		{
			_useFormationData = value;
		}
	}

	public uint riskBetValue
	{
		get
		{
			return _riskBetValue;
		}
		set
		{
			_riskBetValue = value;
		}
	}

	public BattleCard.SelectResult enemySelectResult
	{
		get
		{
			return _enemySelectResult;
		}
		set
		{
			_enemySelectResult = value;
		}
	}

	public GameObject conditionButtonBuff
	{
		get
		{
			return _statusFrameCtrl.conditionButtonBuff;
		}
	}

	public GameObject conditionButtonDebuff
	{
		get
		{
			return _statusFrameCtrl.conditionButtonDebuff;
		}
	}

	public BalloonMonsterController balloonMonsterCtrl
	{
		get
		{
			return _balloonMonsterCtrl;
		}
	}

	/// <summary>
	/// True while the risk-bet object's GameObject is active, meaning it has been framed in and not
	/// hidden.
	/// </summary>
	public bool isDispRiskBet
	{
		get
		{
			return _riskBetObject.gameObject.activeSelf;
		}
	}

	public MasterFormationCard.FORMATION_TYPE formationType
	{
		get
		{
			return _formationType;
		}
	}

	/// <summary>
	/// Dispatches a scene state entry; states without an entry fall through with no effect.
	/// </summary>
	public void onEntrySceneState(BattleScene.SCENE_STATE state)
	{
		if (ENTRY_SCENE_STATE_FUNCS != null && ENTRY_SCENE_STATE_FUNCS.ContainsKey(state))
		{
			((Action)ENTRY_SCENE_STATE_FUNCS[state])();
		}
	}

	/// <summary>
	/// Same lookup as entry, against the exit table.
	/// </summary>
	public void onExitSceneState(BattleScene.SCENE_STATE state)
	{
		if (EXIT_SCENE_STATE_FUNCS != null && EXIT_SCENE_STATE_FUNCS.ContainsKey(state))
		{
			((Action)EXIT_SCENE_STATE_FUNCS[state])();
		}
	}

	/// <summary>
	/// Event-cut counterpart of onEntrySceneState.
	/// </summary>
	public void onEntryEventCutState(BattleScene.SCENE_STATE_EVENT state)
	{
		if (ENTRY_EVENT_CUT_STATE_FUNCS != null && ENTRY_EVENT_CUT_STATE_FUNCS.ContainsKey(state))
		{
			((Action)ENTRY_EVENT_CUT_STATE_FUNCS[state])();
		}
	}

	/// <summary>
	/// Event-cut exit dispatch; only the listed events do anything.
	/// </summary>
	public void onExitEventCutState(BattleScene.SCENE_STATE_EVENT state)
	{
		if (EXIT_EVENT_CUT_STATE_FUNCS != null && EXIT_EVENT_CUT_STATE_FUNCS.ContainsKey(state))
		{
			((Action)EXIT_EVENT_CUT_STATE_FUNCS[state])();
		}
	}

	/// <summary>
	/// Pulls the focused card out and hides the description when an assist starts.
	/// </summary>
	public void onStartAssist()
	{
		initEntryAssistAttack();
	}

	/// <summary>
	/// Clears _isInit before base.init so that loading polls stay false until the base completion
	/// callback sets it. It reads _reloadWindowCtrl right after base.init, so that controller must
	/// already have been assigned through onCreatedPrefab by then.
	/// </summary>
	public void init(BattleScene scene)
	{
		_isInit = false;
		Sys.assert(scene != null, "Battle Scene is null.");
		Sys.assert(_battleScreenMaskCtrl != null, "Battle Screen Mask Controller is null.");
		Sys.assert(_buttons != null, "buttons is null.");
		base.init(delegate
		{
			_isInit = true;
		});
		_scene = scene;
		initFsmSystem();
		_reloadWindowCtrl.isBattle = true;
		// Reload-window usability rule: a null card counts as usable, otherwise the card's own
		// isEffective against this scene decides, filling the given list.
		_reloadWindowCtrl.isUsable = ((Card card, List<string> list) => (card == null) ? true : card.isEffective(scene, list));
		initStatusFrameCtrl();
	}

	/// <summary>
	/// Per-frame tick: FSM first, then the task queue, then the risk-bet poll, which runs only
	/// while the scene reports idle.
	/// </summary>
	public void update()
	{
		_fsm.execute();
		_taskQ.execute();
		if (scene.isIdle)
		{
			updateRiskBet();
		}
	}

	/// <summary>
	/// Syncs the risk-bet display with the scene total. If the cached value was zero the object is
	/// hidden, so it frames in before the text animates. For example, cached 0 and total 30 frame
	/// in and show 30; a later change from 30 to 50 only animates the text. Because the value is a
	/// uint, &lt;= 0 means exactly zero.
	/// </summary>
	public void updateRiskBet()
	{
		EnemyBattle enemyBattle = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter().playerDungeon.enemyBattle;
		if (enemyBattle.totalRiskBet != _riskBetValue)
		{
			if (_riskBetValue <= 0)
			{
				_riskBetObject.frameInRiskBetObject();
			}
			_riskBetValue = enemyBattle.totalRiskBet;
			_riskBetObject.setTextRiskBetValueWithAnim(_riskBetValue.ToString());
		}
	}

	public void destroy()
	{
		end();
	}

	/// <summary>
	/// Ends each cockpit prefab, then clears the list before base.end, so a repeated end call does
	/// not end them again.
	/// </summary>
	public override void end()
	{
		foreach (IBattleCockpitPrefab cockpitObj in _cockpitObjs)
		{
			cockpitObj.end();
		}
		_cockpitObjs.Clear();
		base.end();
	}

	/// <summary>
	/// Ready only when the base init callback has run, the UI resources are loaded, and every
	/// collected cockpit prefab reports isLoaded; an empty prefab list passes that last check.
	/// </summary>
	public bool isFinishedLoading()
	{
		if (!_isInit)
		{
			return false;
		}
		if (!isLoadedUiResources)
		{
			return false;
		}
		using (List<IBattleCockpitPrefab>.Enumerator enumerator = _cockpitObjs.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				if (!enumerator.Current.isLoaded)
				{
					return false;
				}
			}
		}
		return true;
	}

	public void onLoaded()
	{
		// Hooks the hand-card controller's callbacks to this cockpit. The inline predicate lets
		// cards be handled only when the FSM is not in CARD_FOCUS, and the usability predicate
		// matches the reload window's.
		_battleHandCtrl.setHandCardsDelegate(onClickSkillCard, dispCardDesc, unDispCardDesc, initUsedBurstCard, setScreenMask, () => !(_fsm.getCurState<STATE>() == STATE.CARD_FOCUS), onClickFormationCard, onLongPressCard, (Card card, List<string> list) => (card == null) ? true : card.isEffective(scene, list));
	}

	/// <summary>
	/// Adds the battle-specific bottom UI pieces to the base start tweens.
	/// </summary>
	public override void playBottomStartTweenList()
	{
		base.playBottomStartTweenList();
		_battleHandCtrl.frameInAllObject();
		_bottomRightObj.frameIn();
		_infoButton.frameIn();
		_reloadWindowCtrl.frameIn();
		_realPCListCtrl.frameIn();
	}

	/// <summary>
	/// Mirror of the start tweens; used when a card is focused and when leaving battle.
	/// </summary>
	public override void playBottomEndTweenList()
	{
		base.playBottomEndTweenList();
		_battleHandCtrl.frameOutAllObject();
		_bottomLeftObject.frameOutOllObject();
		_bottomRightObj.frameOut();
		_infoButton.frameOut();
		_reloadWindowCtrl.frameOut();
		_realPCListCtrl.frameOut();
	}

	/// <summary>
	/// Needs _enemy to be set. It queues a blocking treasure dialog over the enemy's drop, passing
	/// whether the item tutorial is complete, and routes the player's pick to onEndTreasureDialog.
	/// </summary>
	public void dispTreasureDialog()
	{
		EnemyDrop drop = _enemy.drop;
		PlayerTutorialState playerTutorialState = scene.playerCtrl.player.playerTutorialState;
		bool isCompleted = TutorialUtils.isCompletedItemTutorial(playerTutorialState);
		_taskQ.add(new GameMainWaitDialogTask(new TreasureBoxDialogParam(TreasureBoxDialog.DIALOG_TYPE.BATTLE, drop.treasures, onEndTreasureDialog, null, false, _scene.onUseItemAfterBattle, isCompleted)));
	}

	/// <summary>
	/// Toggles the formation hand. redisplaying is true when nothing is shown, so the frame-in
	/// skips framing out the current cards. For example, from battle cards, one press sets
	/// formation mode with redisplaying false, which frames out the battle cards and buttons first;
	/// a second press sets DISP_NONE and only frames out. Returns false, changing nothing, while
	/// tasks are pending.
	/// </summary>
	public bool selectFormationButton()
	{
		if (!_taskQ.isEmpty)
		{
			return false;
		}
		bool redisplaying = _dispMode == DISP_MODE.DISP_NONE;
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		SingletonBaseWithGameObject<NewTutorialManager>.getInstance().setEndWaitButton();
		_battleHandCtrl.ctlShuffleButtonDisp(true);
		if (_dispMode != DISP_MODE.DISP_FORMATION_CARD)
		{
			_dispMode = DISP_MODE.DISP_FORMATION_CARD;
			addFrameInHandCtrlTasks(tasks, DISP_MODE.DISP_FORMATION_CARD, redisplaying);
		}
		else
		{
			_dispMode = DISP_MODE.DISP_NONE;
			addFrameOutHandCtrlTasks(tasks, DISP_MODE.DISP_FORMATION_CARD);
		}
		setCockpitButtonEnabled();
		_taskQ.add(tasks);
		return true;
	}

	public bool selectEscapeButton()
	{
		if (!_taskQ.isEmpty)
		{
			return false;
		}
		// The scene decides whether the escape succeeds; the cockpit reacts later through the
		// escape scene states.
		_scene.onEscape();
		return true;
	}

	/// <summary>
	/// Asks for confirmation with a two-button dialog. Only the execute button queues the shuffle
	/// task; cancel just closes the dialog.
	/// </summary>
	public bool selectShuffleButton()
	{
		if (!_taskQ.isEmpty)
		{
			return false;
		}
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		CommonDialogDoubleButtonParam commonDialogDoubleButtonParam = new CommonDialogDoubleButtonParam();
		commonDialogDoubleButtonParam.titleLabel = masterLocale.get(LocaleDef.COMMON.DIALOG_CAPTION_TITLE_SHUFFLE_BATTLE).msg;
		commonDialogDoubleButtonParam.contentLabel = masterLocale.get(LocaleDef.COMMON.ASK_BATTLECARD_SHUFFLE).msg;
		commonDialogDoubleButtonParam.leftButton.label = masterLocale.get(LocaleDef.COMMON.LABEL_CANCEL).msg;
		commonDialogDoubleButtonParam.rightButton.label = masterLocale.get(LocaleDef.COMMON.EXECUTION).msg;
		commonDialogDoubleButtonParam.rightButton.callback = delegate
		{
			_taskQ.add(new Task(initShuffleCards, executeShuffleCards, exitShuffleCards));
		};
		_taskQ.add(new GameMainWaitDialogTask(commonDialogDoubleButtonParam));
		return true;
	}

	/// <summary>
	/// Returns null when the input is refused (queue busy or FSM not IDLE). Otherwise it returns
	/// the negation of opened as read right after the toggle task is queued.
	/// </summary>
	public override bool? selectOpenReloadwindow()
	{
		if (!_taskQ.isEmpty)
		{
			return null;
		}
		if (_fsm.getCurState<STATE>() != STATE.IDLE)
		{
			return null;
		}
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		// Colliders stay off while the window animates and come back only once isStartFramin
		// reports false, so the window cannot be tapped mid-animation.
		tasks.Add(new Task(delegate
		{
			_reloadWindowCtrl.setObjsCollider(false);
			_reloadWindowCtrl.switchOpen();
		}, delegate
		{
			if (_reloadWindowCtrl.isStartFramin())
			{
				return TaskSystem.RESULT.RUNNING;
			}
			_reloadWindowCtrl.setObjsCollider(true);
			return TaskSystem.RESULT.SUCCEED;
		}));
		_taskQ.add(tasks);
		return !_reloadWindowCtrl.opened;
	}

	/// <summary>
	/// Acts only in CARD_FOCUS with no hand-card task running. Battle cards run the proceed task
	/// unless the tutorial's assist check refuses; formation cards run the set task plus tutorial
	/// tasks. The button refresh is queued after these.
	/// </summary>
	public bool selectProceedButton()
	{
		if (!_taskQ.isEmpty)
		{
			return false;
		}
		if (_fsm.getCurState<STATE>() != STATE.CARD_FOCUS)
		{
			return false;
		}
		if (_battleHandCtrl.isHandCardsExecuteTask())
		{
			return false;
		}
		SingletonBaseWithGameObject<NewTutorialManager>.getInstance().setEndWaitButton();
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		switch (_dispMode)
		{
		case DISP_MODE.DISP_BATTLE_CARD:
		{
			// A false tutorial check cancels the proceed, and nothing is queued.
			if (!scene.tutorial.isAssistCheckTiming(TutorialDef.LOCATION.BATTLE, TutorialDef.TIMING.RAID_ASSIST))
			{
				return false;
			}
			_taskQ.add(new Task(initProceed, executeProceed, exitProceed));
			break;
		}
		case DISP_MODE.DISP_FORMATION_CARD:
			_taskQ.add(new Task(initFormationSet, executeFormationSet, exitFormationSet));
			scene.tutorial.addTutorialEventTasks(tasks, TutorialDef.LOCATION.BATTLE, TutorialDef.TIMING.NORMAL_ATTACK);
			break;
		default:
			// DISP_NONE is not expected while a card is focused; after the assert the button
			// refresh is still queued.
			Sys.assert(false, "DISP MODE is NONE.");
			break;
		}
		tasks.Add(new Task(delegate
		{
			setCockpitButtonEnabled();
		}));
		_taskQ.add(tasks);
		return true;
	}

	/// <summary>
	/// Clears the skill label, then runs the focus-out that matches the current mode; each
	/// focus-out returns the FSM to IDLE when it finishes.
	/// </summary>
	public bool selectCancelButton()
	{
		if (!_taskQ.isEmpty)
		{
			return false;
		}
		if (_fsm.getCurState<STATE>() != STATE.CARD_FOCUS)
		{
			return false;
		}
		if (_battleHandCtrl.isHandCardsExecuteTask())
		{
			return false;
		}
		_skillNameObject.deleteLabelSkillName();
		if (_dispMode == DISP_MODE.DISP_BATTLE_CARD)
		{
			_taskQ.add(new Task(initFocusOut, executeFocusOut, exitFocusOut));
		}
		else
		{
			_taskQ.add(new Task(initFocusOutFormation, executeFocusOutFormation, exitFocusOutFormation));
		}
		return true;
	}

	/// <summary>
	/// Same toggle as selectFormationButton, for battle cards. When switching in, the shuffle
	/// button's second argument is false while SEAL_RELOAD is active.
	/// </summary>
	public bool selectBattleButton()
	{
		if (!_taskQ.isEmpty)
		{
			return false;
		}
		bool redisplaying = _dispMode == DISP_MODE.DISP_NONE;
		SingletonBaseWithGameObject<NewTutorialManager>.getInstance().setEndWaitButton();
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		if (_dispMode != DISP_MODE.DISP_BATTLE_CARD)
		{
			_dispMode = DISP_MODE.DISP_BATTLE_CARD;
			_battleHandCtrl.ctlShuffleButtonDisp(true, !scene.playerCtrl.unit.isCondition(AbstractUnit.CONDITION.SEAL_RELOAD));
			addFrameInHandCtrlTasks(tasks, DISP_MODE.DISP_BATTLE_CARD, redisplaying);
		}
		else
		{
			_dispMode = DISP_MODE.DISP_NONE;
			_battleHandCtrl.ctlShuffleButtonDisp(true);
			addFrameOutHandCtrlTasks(tasks, DISP_MODE.DISP_BATTLE_CARD);
		}
		setCockpitButtonEnabled();
		_taskQ.add(tasks);
		return true;
	}

	/// <summary>
	/// Switches the hand to the deck pile. It refuses outside IDLE, while tasks are pending, or
	/// when the deck is already shown, so the same pile is never reloaded.
	/// </summary>
	public bool selectDeck()
	{
		if (_fsm.getCurState<STATE>() != STATE.IDLE)
		{
			return false;
		}
		if (!_taskQ.isEmpty)
		{
			return false;
		}
		if (_posType == PossessionCard.TYPE.DECK)
		{
			return false;
		}
		_posType = PossessionCard.TYPE.DECK;
		_taskQ.add(new Task(initChangeCardsPosType, executeChangeCardsPosType, exitChangeCardsPosType));
		return true;
	}

	/// <summary>
	/// Class-pile version of selectDeck, with the same guards.
	/// </summary>
	public bool selectClass()
	{
		if (_fsm.getCurState<STATE>() != STATE.IDLE)
		{
			return false;
		}
		if (!_taskQ.isEmpty)
		{
			return false;
		}
		if (_posType == PossessionCard.TYPE.CLASS)
		{
			return false;
		}
		_posType = PossessionCard.TYPE.CLASS;
		_taskQ.add(new Task(initChangeCardsPosType, executeChangeCardsPosType, exitChangeCardsPosType));
		return true;
	}

	/// <summary>
	/// Prize-pile version of selectDeck, with the same guards.
	/// </summary>
	public bool selectPrize()
	{
		if (_fsm.getCurState<STATE>() != STATE.IDLE)
		{
			return false;
		}
		if (!_taskQ.isEmpty)
		{
			return false;
		}
		if (_posType == PossessionCard.TYPE.PRIZE)
		{
			return false;
		}
		_posType = PossessionCard.TYPE.PRIZE;
		_taskQ.add(new Task(initChangeCardsPosType, executeChangeCardsPosType, exitChangeCardsPosType));
		return true;
	}

	/// <summary>
	/// Switches formation cards to ASSIST; refuses when that type is already shown or tasks are
	/// pending. It does not check the FSM state.
	/// </summary>
	public bool selectAssist()
	{
		if (!_taskQ.isEmpty)
		{
			return false;
		}
		if (_formationType == MasterFormationCard.FORMATION_TYPE.ASSIST)
		{
			return false;
		}
		_formationType = MasterFormationCard.FORMATION_TYPE.ASSIST;
		_taskQ.add(new Task(initChangeCardsFormation, executeChangeCardsFormation, exitChangeCardsFormation));
		return true;
	}

	/// <summary>
	/// PARTY version of selectAssist.
	/// </summary>
	public bool selectParty()
	{
		if (!_taskQ.isEmpty)
		{
			return false;
		}
		if (_formationType == MasterFormationCard.FORMATION_TYPE.PARTY)
		{
			return false;
		}
		_formationType = MasterFormationCard.FORMATION_TYPE.PARTY;
		_taskQ.add(new Task(initChangeCardsFormation, executeChangeCardsFormation, exitChangeCardsFormation));
		return true;
	}

	/// <summary>
	/// EXRANKER version of selectAssist.
	/// </summary>
	public bool selectEXRanker()
	{
		if (!_taskQ.isEmpty)
		{
			return false;
		}
		if (_formationType == MasterFormationCard.FORMATION_TYPE.EXRANKER)
		{
			return false;
		}
		_formationType = MasterFormationCard.FORMATION_TYPE.EXRANKER;
		_taskQ.add(new Task(initChangeCardsFormation, executeChangeCardsFormation, exitChangeCardsFormation));
		return true;
	}

	/// <summary>
	/// In IDLE, focuses the tapped card, shows its name and queues the focus-in; the FSM moves to
	/// CARD_FOCUS only when that animation ends. It is ignored while hand-card tasks run.
	/// </summary>
	public void onClickSkillCard(int index)
	{
		if (!_taskQ.isEmpty)
		{
			return;
		}
		if (_battleHandCtrl.isHandCardsExecuteTask())
		{
			return;
		}
		if (_fsm.getCurState<STATE>() == STATE.IDLE)
		{
			SingletonBaseWithGameObject<NewTutorialManager>.getInstance().setEndWaitButton();
			_battleHandCtrl.setFocusCardIndex(index);
			PossessionCard focusCard = _battleHandCtrl.getFocusCard();
			_skillNameObject.setLabelSkillName(focusCard.data.m.name);
			_taskQ.add(new Task(initFocusIn, executeFocusIn, exitFocusIn));
		}
	}

	/// <summary>
	/// Toggles the burst description. Tapping a different card, or any card while the description
	/// is hidden, shows it for that card; tapping the shown card again hides it.
	/// </summary>
	public void dispCardDesc(int index)
	{
		if (!_taskQ.isEmpty)
		{
			return;
		}
		if (_fsm.getCurState<STATE>() != STATE.IDLE)
		{
			return;
		}
		if (_battleHandCtrl.isHideDesc() || _battleHandCtrl.focusCardIndex != index)
		{
			_battleHandCtrl.setFocusCardIndex(index);
			_taskQ.add(new Task(initBurstDescIn, executeBurstDescIn, exitBurstDescIn));
		}
		else
		{
			_taskQ.add(new Task(initBurstDescOut, executeBurstDescOut, exitBurstDescOut));
		}
	}

	/// <summary>
	/// Hides an open description in IDLE. Unlike dispCardDesc it does not wait for an empty task
	/// queue.
	/// </summary>
	public void unDispCardDesc()
	{
		if (_fsm.getCurState<STATE>() != STATE.IDLE)
		{
			return;
		}
		if (!_battleHandCtrl.isHideDesc())
		{
			_taskQ.add(new Task(initBurstDescOut, executeBurstDescOut, exitBurstDescOut));
		}
	}

	public void dispBalloonMonster(bool isEnabled = false)
	{
		_balloonMonsterCtrl.dispBalloonMonster(isEnabled);
	}

	public void undispBalloonMonster()
	{
		_balloonMonsterCtrl.undispBalloonMonster();
	}

	/// <summary>
	/// Tapping a formation card that already carries the formation icon unsets it with a sound;
	/// otherwise the card is focused and the proceed/cancel flow opens.
	/// </summary>
	public void onClickFormationCard(int index)
	{
		if (!_taskQ.isEmpty)
		{
			return;
		}
		if (_battleHandCtrl.isHandCardsExecuteTask())
		{
			return;
		}
		if (_fsm.getCurState<STATE>() == STATE.IDLE)
		{
			_battleHandCtrl.setFocusCardIndex(index);
			if (!_battleHandCtrl.isSetFormationIcon())
			{
				SingletonBaseWithGameObject<NewTutorialManager>.getInstance().setEndWaitButton();
				_taskQ.add(new Task(initFocusInFormation, executeFocusInFormation, exitFocusInFormation));
			}
			else
			{
				_taskQ.add(new Task(delegate
				{
					SingletonBaseWithGameObject<SoundManager>.getInstance().playSE(SoundDef.SE_COMMON.SE_POP_ASSIST);
					formationCardUnSet();
				}));
			}
		}
	}

	/// <summary>
	/// Masks the screen only for items that have a battle cut name; postUseItem lifts the mask
	/// under the same condition.
	/// </summary>
	public void preUseItem(AbstractItem item)
	{
		if (!string.IsNullOrEmpty(item.m.battleCutName))
		{
			setScreenMask(true);
		}
	}

	public void postUseItem(AbstractItem item)
	{
		if (!string.IsNullOrEmpty(item.m.battleCutName))
		{
			setScreenMask(false);
		}
	}

	/// <summary>
	/// Builds the item dialog so that every use goes through scene.onUseItem with a count of 1. The
	/// mask is lifted before the dialog's own callback runs. If the base cannot add the dialog
	/// tasks it returns false and changes nothing else.
	/// </summary>
	public override bool dispItemDialog(EnumBit32<MasterItem.EFFECT_TYPE> dispEffectTypes = null)
	{
		ItemDialogParam dialogParam = new ItemDialogParam(null, dispEffectTypes, PERMIT_ITEM_EFFECT_TYPE, null, null);
		dialogParam.callUse = delegate(AbstractItem item, Action<AbstractData, uint, Action> callback)
		{
			preUseItem(item);
			scene.onUseItem(item, 1u, delegate(AbstractData data, uint count, Action onEnd)
			{
				postUseItem(item);
				callback?.Invoke(data, count, onEnd);
			});
		};
		dialogParam.useItemConnect = false;
		dialogParam.playingSeOnUse = true;
		dialogParam.onEnd = onEndItemDialog;
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		if (!addDispItemDialogTasks(tasks, dialogParam))
		{
			return false;
		}
		_taskQ.add(tasks);
		// The shuffle button is enabled only with no SEAL_RELOAD and with a hand set shown.
		_battleHandCtrl.ctlShuffleButtonDisp(true, !scene.playerCtrl.unit.isCondition(AbstractUnit.CONDITION.SEAL_RELOAD) && _dispMode != DISP_MODE.DISP_NONE);
		setCockpitButtonEnabled();
		return true;
	}

	/// <summary>
	/// Tells the scene first, then clears balloon, description and focused card for the action
	/// sequence.
	/// </summary>
	public void onStartProcess(PossessionCard card)
	{
		_scene.onStartProcess(card);
		_balloonMonsterCtrl.undispBalloonMonster();
		_descCtrl.undispDescription();
		forcusOutCard();
		_selectedAssistHandCardList.Clear();
	}

	/// <summary>
	/// The formation data is read from the hand controller after the icon is set, so it follows the
	/// card at forcusCardIndex.
	/// </summary>
	public void setFormationCard(FormationCard card, int forcusCardIndex, MasterFormationCard.FORMATION_TYPE type)
	{
		_battleHandCtrl.setFormationIcon(forcusCardIndex);
		_useFormationCard = card;
		_useFormationData = _battleHandCtrl.useFormationData;
	}

	public void unSetFormationCard()
	{
		_battleHandCtrl.unSetFormationIcon();
		_useFormationCard = null;
		_useFormationData = null;
	}

	public void onShuffle()
	{
		_scene.onShuffle(_posType);
	}

	public void onChangePosType()
	{
		_scene.onChangePosType(_posType);
	}

	public void frameInProceedButton()
	{
		_battleObjectCtrl.frameInProceedButton();
		_bottomLeftObject.frameInCancelButton();
	}

	public void frameOutProceedButton()
	{
		_battleObjectCtrl.frameOutProceedButton();
		_bottomLeftObject.frameOutCancelButton();
	}

	public void setRiskBetValue(uint riskBetValue)
	{
		_riskBetObject.setTextRiskBetValueWithAnim(riskBetValue.ToString());
	}

	public void onDebuff()
	{
		_statusFrameCtrl.onDebuff();
	}

	public void onBuff()
	{
		_statusFrameCtrl.onBuff();
	}

	public void framInRiskBetObject()
	{
		_riskBetObject.frameInRiskBetObject();
	}

	public void framOutRiskBetObject()
	{
		_riskBetObject.frameOutRiskBetObject();
	}

	public override void setButtonState(AbstractMasterUIButtonStateBase data)
	{
		MasterBattleCockpitUIButtonState masterBattleCockpitUIButtonState = data as MasterBattleCockpitUIButtonState;
		setButtonState<MasterBattleCockpitUIButtonState.BUTTON, MasterBattleCockpitUIButtonState, Button>(masterBattleCockpitUIButtonState, _buttons);
		foreach (IBattleCockpitPrefab cockpitObj in _cockpitObjs)
		{
			setButtonState<MasterBattleCockpitUIButtonState.BUTTON, MasterBattleCockpitUIButtonState, Button>(masterBattleCockpitUIButtonState, cockpitObj.battleCockpitButtons);
		}
	}

	public override void setButtonSelectionIcon(AbstractMasterUIButtonStateBase data, Action<CommonSelectionTargetIcon> onEnd)
	{
		instantiateSelectionIcons<MasterBattleCockpitUIButtonState.BUTTON, MasterBattleCockpitUIButtonState, Button>(data as MasterBattleCockpitUIButtonState, _buttons, onEnd);
	}

	/// <summary>
	/// Walks every dialog condition in enum order and queues one OK dialog for each raised bit. It
	/// then resets the bits, so each dialog appears only once.
	/// </summary>
	public void dispDialogCondition()
	{
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		EnemyBattle enemyBattle = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter().playerDungeon.enemyBattle;
		EnemyBattle.DISP_DIALOG_CONDITION[] values = (EnemyBattle.DISP_DIALOG_CONDITION[])Enum.GetValues(typeof(EnemyBattle.DISP_DIALOG_CONDITION));
		foreach (EnemyBattle.DISP_DIALOG_CONDITION condition in values)
		{
			if (enemyBattle.dispDialogBits.isUp(condition))
			{
				CommonDialogSingleButtonParam commonDialogSingleButtonParam = new CommonDialogSingleButtonParam();
				commonDialogSingleButtonParam.titleLabel = masterLocale.get(LocaleDef.COMMON.DIALOG_CAPTION_TITLE).msg;
				commonDialogSingleButtonParam.button.label = masterLocale.get(LocaleDef.COMMON.LABEL_OK).msg;
				commonDialogSingleButtonParam.contentLabel = masterLocale.get((LocaleDef.BATTLE)(int)DIALOG_CONDITION_STRING_LIST[condition]).msg;
				commonDialogSingleButtonParam.button.label = masterLocale.get(LocaleDef.COMMON.LABEL_OK).msg;
				_taskQ.add(new GameMainWaitDialogTask(commonDialogSingleButtonParam));
			}
		}
		enemyBattle.initDispDialogCondition();
	}

	public void setLevelLabel()
	{
		_statusFrameCtrl.setLevelLabel();
	}

	public void setScreenMask(bool isActive)
	{
		_battleScreenMaskCtrl.setScreenMaskActive(isActive);
	}

	public void switchFormationHandCard(uint formationCardId, int index)
	{
		_battleHandCtrl.switchFormationHandCard(formationCardId, index);
	}

	/// <summary>
	/// Lets other code append a wait-for-touch on the battle mask to its own task list.
	/// </summary>
	public void addWaitTouchMaskTasks(TaskSystem.Tasks tasks)
	{
		Task item = _battleScreenMaskCtrl.createTouchWaitTask();
		tasks.Add(item);
	}

	/// <summary>
	/// Runs after the second loading stage: captures the enemy, enables the dungeon time and floor
	/// displays, hides everything, and gives the hand controller the description controller.
	/// </summary>
	private void exitLoading()
	{
		_enemy = scene.enemyBattle.enemy;
		_dungeonInfoDispCtrl.dungeonTimeCtrl.enabled = true;
		_dungeonInfoDispCtrl.dungeonFloorCtrl.enabled = true;
		frameOutAll();
		_balloonMonsterCtrl.gameObject.SetActive(value: false);
		_battleHandCtrl.init(_descCtrl);
	}

	/// <summary>
	/// Three queued steps: show the enemy info, wait for a touch on the mask, then end the cut-in,
	/// which tells the scene the appearance is done.
	/// </summary>
	private void entryAppearCutIn()
	{
		_taskQ.add(new Task(initEntryAppearCutIn));
		_taskQ.add(_battleScreenMaskCtrl.createTouchWaitTask());
		_taskQ.add(new Task(endCutIn));
	}

	/// <summary>
	/// Hides the description and enemy window while a real assist appears; the target icon returns
	/// on exit.
	/// </summary>
	private void entryRealAssistAppear()
	{
		_descCtrl.undispDescription();
		_enemyStatusWindowCtrl.setWindowActive(false);
		_enemyStatusWindowCtrl.setIconTargetActive(false);
	}

	private void exitRealAssistAppear()
	{
		_enemyStatusWindowCtrl.setIconTargetActive(true);
	}

	private void entryTurnStart()
	{
		_taskQ.add(new Task(initEntryTurnStart));
	}

	private void entryIdlePreProcess()
	{
		_taskQ.add(new Task(initEntryIdlePreProcess));
	}

	private void entryIdle()
	{
		_taskQ.add(new Task(initEntryIdle));
	}

	private void exitIdle()
	{
		_taskQ.add(new Task(initExitIdle));
	}

	private void entryPlayerConfusionDamage()
	{
		_taskQ.add(new Task(initEntryPlayerConfusionDamage));
	}

	private void entryPlayerConfusionBehaviorIncapacity()
	{
		_taskQ.add(new Task(initEntryPlayerConfusionBehaviorIncapacity));
	}

	private void entryPlayerBehaviorIncapacity()
	{
		_taskQ.add(new Task(initEntryPlayerBehaviorIncapacity));
	}

	/// <summary>
	/// Shared by the three player incapacity events: pulls the focused card out, hides risk bet and
	/// description.
	/// </summary>
	private void exitPlayerBehaviorIncapacity()
	{
		forcusOutCard();
		_riskBetObject.frameOutRiskBetObject();
		_descCtrl.undispDescription();
	}

	private void entryPlayerBurst()
	{
		_taskQ.add(new Task(initEntryPlayerBurst));
	}

	private void entryPlayerEffect()
	{
		_taskQ.add(new Task(initEntryPlayerAttack));
	}

	private void entryEnemyCounter()
	{
		_taskQ.add(new Task(initEntryEnemyCounter));
	}

	private void entryAssistProtect()
	{
		_taskQ.add(new Task(initEntryAssistProtect));
	}

	private void exitAssistProtect()
	{
		_taskQ.add(new Task(initExitAssistProtect));
	}

	private void entryEscape()
	{
		_taskQ.add(new Task(initEntryEscape));
	}

	private void entryEnemyEscape()
	{
		_taskQ.add(new Task(initEntryEnemyEscape));
	}

	private void entryAssistKO()
	{
		_taskQ.add(new Task(initEntryAssistKO));
	}

	private void exitAssistKO()
	{
		_taskQ.add(new Task(initExitAssistKO));
	}

	/// <summary>
	/// Shared by enemy receive and miss, so the focused card leaves after the hit resolves either
	/// way.
	/// </summary>
	private void exitEnemyReceive()
	{
		forcusOutCard();
	}

	/// <summary>
	/// Shows the class battle card's name as the skill label for the bonus action.
	/// </summary>
	private void entryPlayerBonusAction()
	{
		_skillNameObject.setLabelSkillName(_scene.playerCtrl.classBattleCard.m.name);
		_skillNameObject.frameInSkillName();
	}

	private void entryPlayerSubSkill()
	{
	}

	private void entryEnemyConfusionDamage()
	{
		_taskQ.add(new Task(initEntryEnemyConfusionDamage));
	}

	private void entryEnemyConfusionBehaviorIncapacity()
	{
		_taskQ.add(new Task(initEntryEnemyConfusionBehaviorIncapacity));
	}

	private void entryEnemyBehaviorIncapacity()
	{
		_taskQ.add(new Task(initEntryEnemyBehaviorIncapacity));
	}

	private void entryEnemyBurst()
	{
		_taskQ.add(new Task(initEntryEnemyBurst));
	}

	private void exitEnemyBurst()
	{
		_taskQ.add(new Task(initExitEnemyBurst));
	}

	private void entryFormation()
	{
		_taskQ.add(new Task(initEntryFormation));
	}

	private void exitFormation()
	{
		_taskQ.add(new Task(initExitFormation));
	}

	/// <summary>
	/// A focus index of -1 means no card is focused, so there is nothing to frame out.
	/// </summary>
	private void exitEnemyDead()
	{
		if (_battleHandCtrl.focusCardIndex == -1)
		{
			return;
		}
		_taskQ.add(new Task(initExitEnemyDead));
	}

	private void exitAssistAttack()
	{
		_taskQ.add(new Task(initExitAssistAttack));
	}

	private void entryResult()
	{
		_taskQ.add(new Task(initEntryResult));
	}

	private void entryGameOver()
	{
		_taskQ.add(new Task(initEntryGameOver));
	}

	private void entryUseItemEffect()
	{
		_taskQ.add(new Task(initEntryUseItemEffect));
	}

	private void entryEnemyEffect()
	{
		_taskQ.add(new Task(initEntryEnemyAttack));
	}

	private void exitEnemyEffect()
	{
		_taskQ.add(new Task(initExitEnemyAttack));
	}

	private void entryPlayerCounter()
	{
		_taskQ.add(new Task(initEntryPlayerCounter));
	}

	private void entryPlayerPoisonDamage()
	{
		_taskQ.add(new Task(initEntryPlayerPoisonDamage));
	}

	private void entryEnemyPoisonDamage()
	{
		_taskQ.add(new Task(initEntryEnemyPoisonDamage));
	}

	private void entryPlayerCalamityDamage()
	{
		_taskQ.add(new Task(initEntryPlayerCalamityDamage));
	}

	/// <summary>
	/// Card info opens on long press only when the queue is idle and battle cards are shown.
	/// </summary>
	private void onLongPressCard(Card card, MasterClass.GRADE? grade)
	{
		if (_taskQ.isEmpty && _dispMode == DISP_MODE.DISP_BATTLE_CARD)
		{
			viewCardInfo(card, grade);
		}
	}

	/// <summary>
	/// Registers the four states with no FSMState behaviour, so the FSM only records the current
	/// state for the input handlers to check.
	/// </summary>
	private void initFsmSystem()
	{
		FSMSystem fsm = _fsm;
		fsm.init(new Dictionary<STATE, FSMState>
		{
			{
				STATE.IDLE,
				null
			},
			{
				STATE.CARD_FOCUS,
				null
			},
			{
				STATE.DISP_ASSIST,
				null
			},
			{
				STATE.DISP_REAL_ASSIST,
				null
			}
		});
		_fsm.setState(STATE.IDLE);
	}

	private void initEntryAppearCutIn()
	{
		// The appear cut-in needs the enemy captured in exitLoading.
		Sys.assert(_enemy != null, "enemy is null.");
		_balloonMonsterCtrl.setEnemy(_enemy);
		playTopStartTweenList();
		_enemyStatusWindowCtrl.setEnemy(_enemy);
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		string content = string.Format(masterLocale.get(LocaleDef.BATTLE.BURST_ADVANCE).msg, _enemy.m.name);
		_descCtrl.dispDescription(content);
		_enemyStatusWindowCtrl.dispEnemyStatusWindow();
	}

	private void endCutIn()
	{
		scene.endAppear();
		_descCtrl.undispDescription();
		_enemyStatusWindowCtrl.undispEnemyStatusWindow();
	}

	private void initEntryTurnStart()
	{
		formationCardUnSet();
	}

	/// <summary>
	/// Clears last turn's formation choice and forces battle-card mode, so the next idle entry
	/// shows battle cards.
	/// </summary>
	private void initEntryIdlePreProcess()
	{
		_battleHandCtrl.initAllFormationCards();
		formationCardUnSet();
		SingletonBaseWithGameObject<NewTutorialManager>.getInstance().execTutorial(NewTutorialDef.TIMING.BATTLE_START_ALL_CARD);
		_dispMode = DISP_MODE.DISP_BATTLE_CARD;
	}

	/// <summary>
	/// Rebuilds the idle cockpit: mask on, real-player list initialised once per enemy, condition
	/// dialogs queued, bottom UI framed in, then the hand set for the current mode loaded and
	/// framed in, then the balloon. The risk bet and buttons are refreshed at the end.
	/// </summary>
	private void initEntryIdle()
	{
		_balloonMonsterCtrl.setEnemy(_enemy);
		setScreenMask(true);
		// clearIsInit in exitProceed makes this run again on the next idle.
		if (!_realPCListCtrl.isInit)
		{
			_realPCListCtrl.enemy = _enemy;
			_realPCListCtrl.init();
		}
		_statusFrameCtrl.setConditionBittpmEnable(true);
		dispDialogCondition();
		_taskQ.add(new Task(delegate
		{
			_bottomRightObj.frameIn();
			_infoButton.frameIn();
			_battleHandCtrl.frameInAllObject();
			playBottomStartTweenList();
		}));
		// Passes whether the FSM is outside IDLE.
		_battleHandCtrl.ctlChangeFormationTypeButtonDisp(_fsm.getCurState<STATE>() != STATE.IDLE);
		if (_dispMode == DISP_MODE.DISP_BATTLE_CARD)
		{
			_taskQ.add(new Task(initUpdateCardsInfo, executeUpdateCardsInfo, exitUpdateCardsInfo));
			_taskQ.add(new Task(initFrameInCards, executeFrameInCards, exitFrameInCards));
			_battleHandCtrl.updatePrizeNum();
		}
		else
		{
			_taskQ.add(new Task(initFrameInFormationCards, executeFrameInFormationCards, exitFrameInFormationCards));
			_battleHandCtrl.updateFormationNum();
		}
		_battleHandCtrl.frameInButtons(_dispMode);
		_battleHandCtrl.fadeInLabels(_dispMode);
		_taskQ.add(new Task(delegate
		{
			dispBalloonMonster(true);
		}));
		_posType = PossessionCard.TYPE.DECK;
		selectDeck();
		_formationType = MasterFormationCard.FORMATION_TYPE.ASSIST;
		selectAssist();
		// Takes the total without animation. It frames in only when it is non-zero, and gives
		// updateRiskBet its starting value.
		_riskBetValue = scene.enemyBattle.totalRiskBet;
		_riskBetObject.setTextRiskBetValue(_riskBetValue.ToString());
		if (_riskBetValue > 0)
		{
			_riskBetObject.frameInRiskBetObject();
		}
		_descCtrl.undispDescription();
		_enemyStatusWindowCtrl.undispEnemyStatusWindow();
		_battleHandCtrl.ctlShuffleButtonDisp(true, !scene.playerCtrl.unit.isCondition(AbstractUnit.CONDITION.SEAL_RELOAD));
		setCockpitButtonEnabled();
	}

	private void initExitIdle()
	{
		undispBalloonMonster();
	}

	private void initEntryPlayerConfusionDamage()
	{
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		string arg = string.Format(masterLocale.get(LocaleDef.COMMON.STATE_KIND).msg, AbstractUnit.getConditionName(AbstractUnit.CONDITION.CONFUSION));
		string content = string.Format(masterLocale.get(LocaleDef.BATTLE.UNIT_SICK).msg, arg);
		_descCtrl.dispDescription(content);
	}

	private void initEntryPlayerConfusionBehaviorIncapacity()
	{
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		string arg = string.Format(masterLocale.get(LocaleDef.COMMON.STATE_KIND).msg, AbstractUnit.getConditionName(AbstractUnit.CONDITION.CONFUSION));
		string content = string.Format(masterLocale.get(LocaleDef.BATTLE.CANT_MOVE_USER_SICK).msg, arg);
		_descCtrl.dispDescription(content);
	}

	/// <summary>
	/// Faint is checked first; any other incapacity uses the paralysis wording.
	/// </summary>
	private void initEntryPlayerBehaviorIncapacity()
	{
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		string empty = string.Empty;
		string content = string.Empty;
		if (scene.playerCtrl.unit.isCondition(AbstractUnit.CONDITION.FAINT))
		{
			empty = string.Format(masterLocale.get(LocaleDef.COMMON.STATE_KIND).msg, AbstractUnit.getConditionName(AbstractUnit.CONDITION.FAINT));
			content = string.Format(masterLocale.get(LocaleDef.BATTLE.CANT_MOVE).msg, empty);
			_descCtrl.dispDescription(content);
		}
		else
		{
			empty = string.Format(masterLocale.get(LocaleDef.COMMON.STATE_KIND).msg, AbstractUnit.getConditionName(AbstractUnit.CONDITION.PARALYSIS));
			content = string.Format(masterLocale.get(LocaleDef.BATTLE.USER_CANT_MOVE_BY_COND).msg, empty);
			_descCtrl.dispDescription(content);
		}
	}

	private void initEntryPlayerBurst()
	{
		setScreenMask(true);
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		// Formats the cached risk-bet value, not a fresh read from the scene.
		string content = string.Format(masterLocale.get(LocaleDef.BATTLE.BURST_RETURN_RISK_CHARGE).msg, _riskBetValue);
		_descCtrl.setDescription(content);
	}

	/// <summary>
	/// With a risk bet on screen, the skill name frames in as the callback after the risk bet
	/// leaves; with none, it frames in at once.
	/// </summary>
	private void initEntryPlayerAttack()
	{
		setScreenMask(true);
		if (_riskBetValue > 0)
		{
			_riskBetObject.frameOutRiskBetObject(_skillNameObject.frameInSkillName);
		}
		else
		{
			_skillNameObject.frameInSkillName();
		}
	}

	/// <summary>
	/// Only the first damaged unit is named; an empty array shows nothing.
	/// </summary>
	private void initEntryAssistProtect()
	{
		string[] damageUnitNames = _scene.assistCtrl.getDamageUnitNames();
		if (damageUnitNames.Length > 0)
		{
			MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
			string content = string.Format(masterLocale.get(LocaleDef.BATTLE.RAID_ASSIST_REDUCING_DAMAGE).msg, damageUnitNames[0]);
			_descCtrl.dispDescription(content);
		}
	}

	private void initExitAssistProtect()
	{
		_descCtrl.undispDescription();
	}

	private void initEntryEscape()
	{
		formationCardUnSet(isSetSCMask: true);
		playBottomEndTweenList();
		_skillNameObject.deleteLabelSkillName();
		_enemyStatusWindowCtrl.undispEnemyStatusWindow();
		_riskBetObject.frameOutRiskBetObject();
		_descCtrl.undispDescription();
		_battleHandCtrl.fadeOutLabels(DISP_MODE.DISP_BATTLE_CARD);
		_battleHandCtrl.fadeOutLabels(DISP_MODE.DISP_FORMATION_CARD);
		_battleHandCtrl.initChangeCardsPosType();
	}

	/// <summary>
	/// Uses the enemy action's first effect text as the label. When frameOutRiskBetObject returns
	/// false, the skill name is framed in right here.
	/// </summary>
	private void initEntryEnemyEscape()
	{
		forcusOutCard();
		_skillNameObject.setLabelSkillName(_enemySelectResult.effects[0].desc);
		bool flag = _riskBetObject.frameOutRiskBetObject();
		if (!flag)
		{
			_battleObjectCtrl.frameInSkillName();
			_skillNameObject.frameInSkillName();
		}
		_descCtrl.undispDescription();
		frameOutAll();
		_battleHandCtrl.initChangeCardsPosType();
	}

	private void initEntryAssistKO()
	{
		string[] damageUnitNames = _scene.assistCtrl.getDamageUnitNames();
		if (damageUnitNames.Length > 0)
		{
			MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
			string content = string.Format(masterLocale.get(LocaleDef.BATTLE.RAID_ASSIST_PLAYED_DEAD).msg, damageUnitNames[0]);
			_descCtrl.dispDescription(content);
		}
	}

	private void initExitAssistKO()
	{
		_descCtrl.undispDescription();
	}

	/// <summary>
	/// The amount comes from the enemy's ENEMY_BURST condition parameter, or 0 when that condition
	/// is absent, and is shown with animation.
	/// </summary>
	private void initEntryEnemyBurst()
	{
		_riskBetObject.frameInRiskBetObject();
		uint num = 0u;
		if (_scene.enemyCtrl.enemy.isCondition(AbstractUnit.CONDITION.ENEMY_BURST))
		{
			AbstractUnit.ConditionParam conditionParam = _scene.enemyCtrl.enemy.getConditionParam(AbstractUnit.CONDITION.ENEMY_BURST);
			num = conditionParam.enemyBurstRiskBet;
		}
		_riskBetObject.setTextRiskBetValueWithAnim(num.ToString());
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		string content = string.Format(masterLocale.get(LocaleDef.BATTLE.ENEMY_BURST_CHARGE).msg, _enemy.m.name);
		_descCtrl.dispDescription(content);
	}

	/// <summary>
	/// Same return-value rule as in initEntryEnemyEscape.
	/// </summary>
	private void initExitEnemyBurst()
	{
		bool flag = _riskBetObject.frameOutRiskBetObject();
		if (!flag)
		{
			_battleObjectCtrl.frameInSkillName();
			_skillNameObject.frameInSkillName();
		}
	}

	/// <summary>
	/// Needs _useFormationData set, as setFormationCard does.
	/// </summary>
	private void initEntryFormation()
	{
		_descCtrl.undispDescription();
		_skillNameObject.setLabelSkillName(_useFormationData.m.name);
		_skillNameObject.frameInSkillName();
	}

	private void initExitFormation()
	{
		_skillNameObject.deleteLabelSkillName();
	}

	private void initEntryEnemyConfusionDamage()
	{
		forcusOutCard();
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		string arg = string.Format(masterLocale.get(LocaleDef.COMMON.STATE_KIND).msg, AbstractUnit.getConditionName(AbstractUnit.CONDITION.CONFUSION));
		string content = string.Format(masterLocale.get(LocaleDef.BATTLE.ENEMY_UNIT_SICK).msg, _enemy.m.name, arg);
		_descCtrl.dispDescription(content);
	}

	private void initEntryEnemyConfusionBehaviorIncapacity()
	{
		forcusOutCard();
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		string arg = string.Format(masterLocale.get(LocaleDef.COMMON.STATE_KIND).msg, AbstractUnit.getConditionName(AbstractUnit.CONDITION.CONFUSION));
		string content = string.Format(masterLocale.get(LocaleDef.BATTLE.ENEMY_CANT_MOVE_UNIT_SICK).msg, _enemy.m.name, arg);
		_descCtrl.dispDescription(content);
	}

	private void initEntryEnemyBehaviorIncapacity()
	{
		forcusOutCard();
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		string empty = string.Empty;
		string content = string.Empty;
		if (scene.enemyCtrl.unit.isCondition(AbstractUnit.CONDITION.FAINT))
		{
			empty = string.Format(masterLocale.get(LocaleDef.COMMON.STATE_KIND).msg, AbstractUnit.getConditionName(AbstractUnit.CONDITION.FAINT));
			content = string.Format(masterLocale.get(LocaleDef.BATTLE.ENEMY_CANT_MOVE).msg, _enemy.m.name, empty);
			_descCtrl.dispDescription(content);
		}
		else
		{
			empty = string.Format(masterLocale.get(LocaleDef.COMMON.STATE_KIND).msg, AbstractUnit.getConditionName(AbstractUnit.CONDITION.PARALYSIS));
			content = string.Format(masterLocale.get(LocaleDef.BATTLE.ENEMY_CANT_MOVE_BY_COND).msg, _enemy.m.name, empty);
			_descCtrl.dispDescription(content);
		}
	}

	/// <summary>
	/// Needs enemySelectResult with at least one effect.
	/// </summary>
	private void initEntryEnemyAttack()
	{
		forcusOutCard();
		_skillNameObject.setLabelSkillName(_enemySelectResult.effects[0].desc);
		_skillNameObject.frameInSkillName();
		_descCtrl.undispDescription();
	}

	private void initEntryPlayerCounter()
	{
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		_skillNameObject.setLabelSkillName(masterLocale.get(LocaleDef.BATTLE.RESPONSE).msg);
		_skillNameObject.frameInSkillName();
	}

	private void initExitEnemyAttack()
	{
		_balloonMonsterCtrl.undispBalloonMonster();
	}

	private void initEntryEnemyCounter()
	{
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		// A master counter-attack name wins; an empty or null one falls back to the generic
		// response text.
		string text = scene.enemyCtrl.enemy.m.counterAttackName;
		if (string.IsNullOrEmpty(text))
		{
			text = masterLocale.get(LocaleDef.BATTLE.RESPONSE).msg;
		}
		_skillNameObject.setLabelSkillName(text);
		_skillNameObject.frameInSkillName();
	}

	/// <summary>
	/// Queues the frame-out directly, without forcusOutCard's checks, and marks it pending.
	/// </summary>
	private void initExitEnemyDead()
	{
		_taskQ.add(new Task(initFrameOutFocusCard, executeFrameOutFocusCard, exitFrameOutFocusCard));
		_isFocusOut = true;
		_descCtrl.undispDescription();
	}

	private void initEntryAssistAttack()
	{
		forcusOutCard();
		_descCtrl.undispDescription();
	}

	private void initEntryPlayerPoisonDamage()
	{
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		string arg = string.Format(masterLocale.get(LocaleDef.COMMON.STATE_KIND).msg, AbstractUnit.getConditionName(AbstractUnit.CONDITION.POISON));
		string content = string.Format(masterLocale.get(LocaleDef.BATTLE.AFLICTED_POISON).msg, arg);
		_descCtrl.dispDescription(content);
	}

	private void initEntryEnemyPoisonDamage()
	{
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		string arg = string.Format(masterLocale.get(LocaleDef.COMMON.STATE_KIND).msg, AbstractUnit.getConditionName(AbstractUnit.CONDITION.POISON));
		string content = string.Format(masterLocale.get(LocaleDef.BATTLE.ENEMY_AFLICTED_POISON).msg, _enemy.m.name, arg);
		_descCtrl.dispDescription(content);
	}

	private void initEntryPlayerCalamityDamage()
	{
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		string arg = string.Format(masterLocale.get(LocaleDef.COMMON.STATE_KIND).msg, AbstractUnit.getConditionName(AbstractUnit.CONDITION.CALAMITY));
		string content = string.Format(masterLocale.get(LocaleDef.BATTLE.AFLICTED_CALAMITY).msg, arg);
		_descCtrl.dispDescription(content);
	}

	private void initExitAssistAttack()
	{
	}

	private void initEntryResult()
	{
		_descCtrl.undispDescription();
		_battleResultWindowCtrl.setBattleResult(_enemy, scene.battle.fixedItemDrop);
		_battleResultWindowCtrl.dispBattleResultWindow();
	}

	private void initEntryGameOver()
	{
		_enemyStatusWindowCtrl.undispEnemyStatusWindow();
		_descCtrl.undispDescription();
	}

	private void initEntryUseItemEffect()
	{
		_battleHandCtrl.initChangeCardsPosType();
		playBottomEndTweenList();
		_enemyStatusWindowCtrl.undispEnemyStatusWindow();
		_riskBetObject.frameOutRiskBetObject();
		_battleHandCtrl.fadeOutLabels(DISP_MODE.DISP_BATTLE_CARD);
		_battleHandCtrl.fadeOutLabels(DISP_MODE.DISP_FORMATION_CARD);
		_descCtrl.undispDescription();
	}

	/// <summary>
	/// Requests card data for the current pile; executeUpdateCardsInfo polls until the main
	/// textures are loaded.
	/// </summary>
	private void initUpdateCardsInfo()
	{
		_battleHandCtrl.updateCardInfo(_posType, _enemy);
	}

	private TaskSystem.RESULT executeUpdateCardsInfo()
	{
		bool flag = _battleHandCtrl.onLoadedMainTex();
		return flag ? TaskSystem.RESULT.SUCCEED : TaskSystem.RESULT.RUNNING;
	}

	private void exitUpdateCardsInfo()
	{
	}

	/// <summary>
	/// Masked until the cards finish entering; the exit step also fires the proceed tutorial.
	/// </summary>
	private void initFrameInCards()
	{
		setScreenMask(true);
		_battleHandCtrl.initFrameInCards();
	}

	private TaskSystem.RESULT executeFrameInCards()
	{
		bool flag = _battleHandCtrl.isEndFrameInCards();
		return flag ? TaskSystem.RESULT.SUCCEED : TaskSystem.RESULT.RUNNING;
	}

	private void exitFrameInCards()
	{
		setScreenMask(false);
		SingletonBaseWithGameObject<NewTutorialManager>.getInstance().execTutorial(NewTutorialDef.TIMING.BATTLE_START_PROCEED);
	}

	/// <summary>
	/// Shuffle starts with the cards framing out; executeShuffleCards waits for that before
	/// exitShuffleCards does the real shuffle.
	/// </summary>
	private void initShuffleCards()
	{
		setScreenMask(true);
		_battleHandCtrl.initShuffleCards();
	}

	private void initFrameInFormationCards()
	{
		setScreenMask(true);
		SingletonBaseWithGameObject<NewTutorialManager>.getInstance().execTutorial(NewTutorialDef.TIMING.BATTLE_START_ASSIST_CARD);
		// Keeps the earlier formation pick only when it belongs to the type now shown. For
		// example, an ASSIST card picked at index 2 shows no icon after switching to PARTY (index
		// -1), and shows again at 2 after switching back to ASSIST.
		int index = (_formationType == _battleHandCtrl.selectFormationCardType) ? _battleHandCtrl.selectFormationCardIndex : (-1);
		_battleHandCtrl.initFrameInFormationCards(_formationType);
		_battleHandCtrl.setFormationIcon(index);
	}

	private TaskSystem.RESULT executeFrameInFormationCards()
	{
		bool flag = _battleHandCtrl.isEndFrameInCards();
		return flag ? TaskSystem.RESULT.SUCCEED : TaskSystem.RESULT.RUNNING;
	}

	private void exitFrameInFormationCards()
	{
		setScreenMask(false);
		_battleHandCtrl.allHalfRotationCylinder();
	}

	private TaskSystem.RESULT executeShuffleCards()
	{
		if (!_battleHandCtrl.isEndFrameOutCards())
		{
			return TaskSystem.RESULT.RUNNING;
		}
		return TaskSystem.RESULT.SUCCEED;
	}

	/// <summary>
	/// The scene shuffles only after the old cards are off screen, then the new cards load and
	/// frame in as two more queued tasks.
	/// </summary>
	private void exitShuffleCards()
	{
		onShuffle();
		_battleHandCtrl.exitShuffleCards();
		setScreenMask(false);
		_battleHandCtrl.executeReloadIcon();
		_taskQ.add(new Task(initUpdateCardsInfo, executeUpdateCardsInfo, exitUpdateCardsInfo));
		_taskQ.add(new Task(initFrameInCards, executeFrameInCards, exitFrameInCards));
	}

	private void initChangeCardsPosType()
	{
		setScreenMask(true);
		_battleHandCtrl.initChangeCardsPosType();
		_descCtrl.undispDescription();
		_battleHandCtrl.setSelectColors();
	}

	private TaskSystem.RESULT executeChangeCardsPosType()
	{
		if (!_battleHandCtrl.isEndFrameOutCards())
		{
			return TaskSystem.RESULT.RUNNING;
		}
		return TaskSystem.RESULT.SUCCEED;
	}

	/// <summary>
	/// Same pattern for pile changes: scene update after frame-out, then reload and frame-in.
	/// </summary>
	private void exitChangeCardsPosType()
	{
		onChangePosType();
		setScreenMask(false);
		_taskQ.add(new Task(initUpdateCardsInfo, executeUpdateCardsInfo, exitUpdateCardsInfo));
		_taskQ.add(new Task(initFrameInCards, executeFrameInCards, exitFrameInCards));
	}

	/// <summary>
	/// Reuses the pile-change frame-out; no scene call is needed before the formation cards frame
	/// back in.
	/// </summary>
	private void initChangeCardsFormation()
	{
		setScreenMask(true);
		_battleHandCtrl.initChangeCardsPosType();
	}

	private TaskSystem.RESULT executeChangeCardsFormation()
	{
		if (!_battleHandCtrl.isEndFrameOutCards())
		{
			return TaskSystem.RESULT.RUNNING;
		}
		return TaskSystem.RESULT.SUCCEED;
	}

	private void exitChangeCardsFormation()
	{
		setScreenMask(false);
		_taskQ.add(new Task(initFrameInFormationCards, executeFrameInFormationCards, exitFrameInFormationCards));
	}

	/// <summary>
	/// Hides bottom UI and condition buttons, labels the proceed button, and starts the card focus
	/// animation.
	/// </summary>
	private void initFocusIn()
	{
		setScreenMask(true);
		_statusFrameCtrl.setConditionBittpmEnable(false);
		playBottomEndTweenList();
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		_battleObjectCtrl.setLabelProceedButton(masterLocale.get(LocaleDef.BATTLE.UI_01).msg);
		_battleObjectCtrl.frameInProceedButton();
		_bottomLeftObject.frameInCancelButton();
		_battleHandCtrl.frameOutButtons(_dispMode);
		_battleHandCtrl.initFocusIn();
		SingletonBaseWithGameObject<SoundManager>.getInstance().playSE(SoundDef.SE_COMMON.SE_POP);
	}

	private TaskSystem.RESULT executeFocusIn()
	{
		if (!_battleHandCtrl.isEndFocusInCards())
		{
			return TaskSystem.RESULT.RUNNING;
		}
		return TaskSystem.RESULT.SUCCEED;
	}

	/// <summary>
	/// Moving to CARD_FOCUS only here keeps proceed and cancel refused until the focus animation
	/// ends.
	/// </summary>
	private void exitFocusIn()
	{
		setScreenMask(false);
		_dispMode = DISP_MODE.DISP_BATTLE_CARD;
		_fsm.setState(STATE.CARD_FOCUS);
	}

	private void initBurstDescIn()
	{
		setScreenMask(true);
		_statusFrameCtrl.setConditionBittpmEnable(false);
		_battleHandCtrl.initCardDescIn();
	}

	private TaskSystem.RESULT executeBurstDescIn()
	{
		if (!_battleHandCtrl.isEndFrameInDesc())
		{
			return TaskSystem.RESULT.RUNNING;
		}
		return TaskSystem.RESULT.SUCCEED;
	}

	private void exitBurstDescIn()
	{
		setScreenMask(false);
	}

	private void initFocusOut()
	{
		setScreenMask(true);
		playBottomStartTweenList();
		_battleObjectCtrl.frameOutProceedButton();
		_bottomLeftObject.frameOutCancelButton();
		_battleHandCtrl.initFocusOut();
		_battleHandCtrl.fadeInLabels(_dispMode);
		_battleHandCtrl.frameInButtons(_dispMode);
	}

	private TaskSystem.RESULT executeFocusOut()
	{
		if (!_battleHandCtrl.isEndFocusOutCards())
		{
			return TaskSystem.RESULT.RUNNING;
		}
		return TaskSystem.RESULT.SUCCEED;
	}

	/// <summary>
	/// Back to IDLE only after the cards return, with condition buttons and taps re-enabled.
	/// </summary>
	private void exitFocusOut()
	{
		setScreenMask(false);
		_battleHandCtrl.exitFocusOut();
		_statusFrameCtrl.setConditionBittpmEnable(true);
		_skillNameObject.deleteLabelSkillName();
		_fsm.setState(STATE.IDLE);
	}

	private void initBurstDescOut()
	{
		setScreenMask(true);
		_battleHandCtrl.initCardDescOut();
	}

	private TaskSystem.RESULT executeBurstDescOut()
	{
		if (!_battleHandCtrl.descController.isEndFrameOut())
		{
			return TaskSystem.RESULT.RUNNING;
		}
		return TaskSystem.RESULT.SUCCEED;
	}

	/// <summary>
	/// Shares exitFocusOut on the hand controller with the card focus-out.
	/// </summary>
	private void exitBurstDescOut()
	{
		setScreenMask(false);
		_battleHandCtrl.exitFocusOut();
		_statusFrameCtrl.setConditionBittpmEnable(true);
	}

	/// <summary>
	/// Formation counterpart of initFocusIn; it also builds the assist card list shown in the
	/// scroll on exit.
	/// </summary>
	private void initFocusInFormation()
	{
		setScreenMask(true);
		playBottomEndTweenList();
		_statusFrameCtrl.setConditionBittpmEnable(false);
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		_battleObjectCtrl.setLabelProceedButton(masterLocale.get(LocaleDef.BATTLE.UI_02).msg);
		_battleObjectCtrl.frameInProceedButton();
		_bottomLeftObject.frameInCancelButton();
		_battleHandCtrl.initFocusInFormation();
		_battleHandCtrl.createAssistCardList();
		SingletonBaseWithGameObject<SoundManager>.getInstance().playSE(SoundDef.SE_COMMON.SE_POP);
	}

	private TaskSystem.RESULT executeFocusInFormation()
	{
		if (!_battleHandCtrl.isEndFocusInCards())
		{
			return TaskSystem.RESULT.RUNNING;
		}
		return TaskSystem.RESULT.SUCCEED;
	}

	private void exitFocusInFormation()
	{
		setScreenMask(false);
		_battleHandCtrl.dispAssistCardScroll(true);
		_dispMode = DISP_MODE.DISP_FORMATION_CARD;
		_fsm.setState(STATE.CARD_FOCUS);
	}

	/// <summary>
	/// Cancel path for formation focus; it fires the cancel tutorial and hides the assist scroll.
	/// </summary>
	private void initFocusOutFormation()
	{
		setScreenMask(true);
		SingletonBaseWithGameObject<NewTutorialManager>.getInstance().execTutorial(NewTutorialDef.TIMING.BATTLE_CANCEL_ASSIST_CARD);
		playBottomStartTweenList();
		_battleObjectCtrl.frameOutProceedButton();
		_bottomLeftObject.frameOutCancelButton();
		_battleHandCtrl.initFocusOutFormation();
		_battleHandCtrl.dispAssistCardScroll(false);
		_battleHandCtrl.fadeInLabels(_dispMode);
		SingletonBaseWithGameObject<SoundManager>.getInstance().playSE(SoundDef.SE_COMMON.SE_POP_REMOVE);
	}

	private TaskSystem.RESULT executeFocusOutFormation()
	{
		if (!_battleHandCtrl.isEndFocusOutCards())
		{
			return TaskSystem.RESULT.RUNNING;
		}
		return TaskSystem.RESULT.SUCCEED;
	}

	private void exitFocusOutFormation()
	{
		setScreenMask(false);
		_battleHandCtrl.exitFocusOut();
		_statusFrameCtrl.setConditionBittpmEnable(true);
		_fsm.setState(STATE.IDLE);
	}

	/// <summary>
	/// Stops earlier sound effects first so that the pop is not layered over them.
	/// </summary>
	private void initProceed()
	{
		SingletonBaseWithGameObject<SoundManager>.getInstance().stopAllSE();
		SingletonBaseWithGameObject<SoundManager>.getInstance().playSE(SoundDef.SE_COMMON.SE_POP);
		setScreenMask(true);
		_statusFrameCtrl.setConditionBittpmEnable(false);
		_battleObjectCtrl.frameOutProceedButton();
		_bottomLeftObject.frameOutCancelButton();
		_battleHandCtrl.initProceed();
	}

	private TaskSystem.RESULT executeProceed()
	{
		if (!_battleHandCtrl.isEndFrameOutNotFocusCards())
		{
			return TaskSystem.RESULT.RUNNING;
		}
		return TaskSystem.RESULT.SUCCEED;
	}

	/// <summary>
	/// Hands the focused card to the scene before returning to IDLE. Clearing the real-player
	/// list's init flag lets initEntryIdle rebuild it next turn.
	/// </summary>
	private void exitProceed()
	{
		onStartProcess(_battleHandCtrl.getFocusCard());
		_realPCListCtrl.clearIsInit();
		_fsm.setState(STATE.IDLE);
		setScreenMask(false);
	}

	/// <summary>
	/// Stores the focused index and the current type as the chosen formation before the focus-out,
	/// so exitFormationSet can read them back.
	/// </summary>
	private void initFormationSet()
	{
		SingletonBaseWithGameObject<SoundManager>.getInstance().playSE(SoundDef.SE_COMMON.SE_POP);
		setScreenMask(true);
		_battleHandCtrl.setFormationCardIndex(_battleHandCtrl.focusCardIndex);
		_battleHandCtrl.setFormationCardType(_formationType);
		_skillNameObject.deleteLabelSkillName();
		playBottomStartTweenList();
		_battleObjectCtrl.frameOutProceedButton();
		_bottomLeftObject.frameOutCancelButton();
		_battleHandCtrl.initFocusOutFormation();
		_battleHandCtrl.dispAssistCardScroll(false);
		_battleHandCtrl.fadeInLabels(_dispMode);
	}

	private TaskSystem.RESULT executeFormationSet()
	{
		if (!_battleHandCtrl.isEndFrameOutNotFocusCards())
		{
			return TaskSystem.RESULT.RUNNING;
		}
		return TaskSystem.RESULT.SUCCEED;
	}

	/// <summary>
	/// Commits the choice through setFormationCard with the focused index and plays the
	/// confirmation sound.
	/// </summary>
	private void exitFormationSet()
	{
		_fsm.setState(STATE.IDLE);
		setScreenMask(false);
		_statusFrameCtrl.setConditionBittpmEnable(true);
		SingletonBaseWithGameObject<SoundManager>.getInstance().playSE(SoundDef.SE_BATTLE_PLAYER.SE_648_POP);
		setFormationCard(_battleHandCtrl.getUseFormationCard(), _battleHandCtrl.focusCardIndex, _formationType);
		_battleHandCtrl.exitFocusOut();
	}

	/// <summary>
	/// Default false also lifts the mask; escape passes true to keep it on. Index -1 marks no
	/// formation card chosen.
	/// </summary>
	private void formationCardUnSet(bool isSetSCMask = false)
	{
		setScreenMask(isSetSCMask);
		unSetFormationCard();
		_battleHandCtrl.setFormationCardIndex(-1);
	}

	private void initFrameOutFocusCard()
	{
		_battleHandCtrl.initFrameOutFocusCard();
	}

	private TaskSystem.RESULT executeFrameOutFocusCard()
	{
		if (!_battleHandCtrl.isEndFrameOutFocusCard())
		{
			return TaskSystem.RESULT.RUNNING;
		}
		return TaskSystem.RESULT.SUCCEED;
	}

	private void exitFrameOutFocusCard()
	{
		_battleHandCtrl.exitFrameOutFocusCard();
		_isFocusOut = false;
	}

	/// <summary>
	/// Builds two tasks. The first frames out the current cards (unless redisplaying) and the other
	/// mode's buttons, waits, then tells the scene the pile. The second loads and frames in the
	/// requested set by calling the matching init/execute/exit helpers directly. Always returns
	/// true.
	/// </summary>
	private bool addFrameInHandCtrlTasks(TaskSystem.Tasks tasks, DISP_MODE mode, bool redisplaying)
	{
		tasks.Add(new Task(delegate
		{
			setScreenMask(true);
			if (!redisplaying)
			{
				_battleHandCtrl.initChangeCardsPosType();
				// Picks the opposite mode, whose buttons are the ones leaving.
				_battleHandCtrl.frameOutButtons((mode == DISP_MODE.DISP_BATTLE_CARD) ? DISP_MODE.DISP_FORMATION_CARD : DISP_MODE.DISP_BATTLE_CARD);
			}
			_battleHandCtrl.fadeOutLabels(mode);
			_battleHandCtrl.frameInButtons(mode);
		}, delegate
		{
			if (!_battleHandCtrl.isEndFrameOutCards())
			{
				return TaskSystem.RESULT.RUNNING;
			}
			return TaskSystem.RESULT.SUCCEED;
		}, delegate
		{
			onChangePosType();
			setScreenMask(false);
		}));
		tasks.Add(new Task(delegate
		{
			if (mode == DISP_MODE.DISP_BATTLE_CARD)
			{
				initUpdateCardsInfo();
				initFrameInCards();
				_battleHandCtrl.updatePrizeNum();
			}
			else
			{
				initFrameInFormationCards();
				_battleHandCtrl.updateFormationNum();
			}
			_battleHandCtrl.fadeInLabels(mode);
		}, delegate
		{
			if (mode == DISP_MODE.DISP_BATTLE_CARD)
			{
				return executeFrameInCards();
			}
			return executeFrameInFormationCards();
		}, delegate
		{
			if (mode == DISP_MODE.DISP_BATTLE_CARD)
			{
				exitFrameInCards();
			}
			else
			{
				exitFrameInFormationCards();
			}
		}));
		return true;
	}

	/// <summary>
	/// One task: frame out cards, buttons and labels of the given mode, wait for the cards, then
	/// lift the mask.
	/// </summary>
	private bool addFrameOutHandCtrlTasks(TaskSystem.Tasks tasks, DISP_MODE mode)
	{
		tasks.Add(new Task(delegate
		{
			setScreenMask(true);
			_battleHandCtrl.initChangeCardsPosType();
			_battleHandCtrl.frameOutButtons(mode);
			_battleHandCtrl.fadeOutLabels(mode);
		}, delegate
		{
			if (!_battleHandCtrl.isEndFrameOutCards())
			{
				return TaskSystem.RESULT.RUNNING;
			}
			return TaskSystem.RESULT.SUCCEED;
		}, delegate
		{
			setScreenMask(false);
		}));
		return true;
	}

	/// <summary>
	/// Hides every cockpit piece, used after loading and on enemy escape.
	/// </summary>
	private void frameOutAll()
	{
		playEndTweenList();
		_enemyStatusWindowCtrl.undispEnemyStatusWindow();
		_infoButton.frameOut();
		_bottomRightObj.frameOut();
		_riskBetObject.frameOutRiskBetObject();
		_bottomLeftObject.frameOutOllObject();
		_battleHandCtrl.frameOutAllObject();
		_descCtrl.undispDescription();
	}

	/// <summary>
	/// A cancelled treasure dialog passes a null treasure to the scene.
	/// </summary>
	private void onEndTreasureDialog(TreasureBoxDialog.SELECTED_TYPE type, Treasure treasure)
	{
		_scene.onEnd(type, (type == TreasureBoxDialog.SELECTED_TYPE.CANCEL) ? null : treasure);
	}

	/// <summary>
	/// Applies a burst card through the scene, then refreshes buttons and card info. The class
	/// grade is passed only for the class pile, and the refresh uses the card's own pile type.
	/// </summary>
	private void initUsedBurstCard(PossessionCard card)
	{
		_scene.onUseBurstCard(card, _posType);
		PlayerCharacter playerCharacter = _scene.playerCtrl.unit as PlayerCharacter;
		_battleHandCtrl.ctlShuffleButtonDisp(true, !playerCharacter.isCondition(AbstractUnit.CONDITION.SEAL_RELOAD));
		setCockpitButtonEnabled();
		MasterClass.GRADE? grade = null;
		if (_posType == PossessionCard.TYPE.CLASS)
		{
			grade = playerCharacter.avatar.classInfo.grade;
		}
		_battleHandCtrl.updateCardInfo(card.posType, _enemy, grade);
		unDispCardDesc();
		_battleHandCtrl.setSelectColors();
		_battleHandCtrl.updatePrizeNum();
	}

	/// <summary>
	/// true plays start tweens and false plays end tweens, both from current values; null entries
	/// are skipped.
	/// </summary>
	protected void setButtonFrameInOut(bool inOut, TweenersPlayer[] tweenersPlayers)
	{
		Sys.assert(tweenersPlayers != null, "TweenersPlayers is null.");
		if (inOut)
		{
			for (int i = 0; i < tweenersPlayers.Length; i++)
			{
				if (!(tweenersPlayers[i] == null))
				{
					tweenersPlayers[i].playStartTweenerListWithCurrentValue();
				}
			}
			return;
		}
		for (int j = 0; j < tweenersPlayers.Length; j++)
		{
			if (!(tweenersPlayers[j] == null))
			{
				tweenersPlayers[j].playEndTweenerListWithCurrentValue();
			}
		}
	}

	/// <summary>
	/// Sets every button's GameObject active state; unlike setButtonFrameInOut it does not skip
	/// null entries.
	/// </summary>
	protected void setButtonsDisp(bool active, UIButtonCustom[] buttons)
	{
		Sys.assert(buttons != null, "buttons is null.");
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].gameObject.SetActive(active);
		}
	}

	/// <summary>
	/// Queues at most one focused-card frame-out, and only when the hand controller reports a
	/// frame-out is possible.
	/// </summary>
	private void forcusOutCard()
	{
		if (_battleHandCtrl.isEnableFocusCard() && !_isFocusOut)
		{
			_taskQ.add(new Task(initFrameOutFocusCard, executeFrameOutFocusCard, exitFrameOutFocusCard));
			_isFocusOut = true;
		}
	}

	/// <summary>
	/// Enables assist and exit buttons unless sealed, and the item button unless SEAL_ITEM, then
	/// applies the player's stored UI state for this cockpit.
	/// </summary>
	private void setCockpitButtonEnabled()
	{
		_battleHandCtrl.setButtonEnabled(true, !scene.playerCtrl.unit.isCondition(AbstractUnit.CONDITION.SEAL_ASSIST), !scene.playerCtrl.unit.isCondition(AbstractUnit.CONDITION.SEAL_EXIT));
		_bottomRightObj.setItemButtonEnabled(!scene.playerCtrl.unit.isCondition(AbstractUnit.CONDITION.SEAL_ITEM));
		uint uiState = scene.playerCtrl.player.playerUIState.getUIState(uiType);
		setButtonState(uiState);
	}

	/// <summary>
	/// Each created prefab is offered to every initUiObj overload. The as-casts give null for
	/// non-matching types and each overload ignores null, so only the matching controller field is
	/// assigned.
	/// </summary>
	protected override void onCreatedPrefab(PrefabCreateParam prefabInfo, AbstractPrefab go)
	{
		IBattleCockpitPrefab item;
		if ((item = (go as IBattleCockpitPrefab)) != null)
		{
			_cockpitObjs.Add(item);
		}
		AbstractPrefabParam prefabParam = prefabInfo.prefabParam;
		initUiObj(prefabParam, go as DescriptionController);
		initUiObj(prefabParam, go as CockpitBottomRightObject);
		initUiObj(prefabParam, go as StatusFrameController);
		initUiObj(prefabParam, go as BattleResultWindowController);
		initUiObj(prefabParam, go as CockpitReloadWindowController);
		initUiObj(prefabParam, go as CockpitDungeonInfoDispController);
		initUiObj(prefabParam, go as BalloonMonsterController);
		initUiObj(prefabParam, go as EnemyStatusWindowController);
		initUiObj(prefabParam, go as BattleHandCardController);
		initUiObj(prefabParam, go as CommonInfoButton);
		initUiObj(prefabParam, go as BattleBottomLeftObject);
		initUiObj(prefabParam, go as CockpitSimpleRPCListController);
		initUiObj(prefabParam, go as BattleRiskBetObject);
		initUiObj(prefabParam, go as BattleSkillNameObject);
		initUiObj(prefabParam, go as BattleObjectController);
	}

	/// <summary>
	/// Each overload keeps the controller and passes it the prefab parameters; some also pass this
	/// cockpit through init. The == null check uses Unity's object comparison.
	/// </summary>
	private void initUiObj(AbstractPrefabParam prefabParam, DescriptionController descCtrl)
	{
		if (!(descCtrl == null))
		{
			_descCtrl = descCtrl;
			_descCtrl.setParam(prefabParam);
		}
	}

	private void initUiObj(AbstractPrefabParam prefabParam, CockpitBottomRightObject bottomRightObj)
	{
		if (!(bottomRightObj == null))
		{
			_bottomRightObj = bottomRightObj;
			_bottomRightObj.setParam(prefabParam);
			_bottomRightObj.init(this);
		}
	}

	private void initUiObj(AbstractPrefabParam prefabParam, StatusFrameController statusFrameCtrl)
	{
		if (!(statusFrameCtrl == null))
		{
			_statusFrameCtrl = statusFrameCtrl;
			_statusFrameCtrl.setParam(prefabParam);
		}
	}

	private void initUiObj(AbstractPrefabParam prefabParam, BattleResultWindowController battleResultController)
	{
		if (!(battleResultController == null))
		{
			_battleResultWindowCtrl = battleResultController;
			_battleResultWindowCtrl.init(this);
		}
	}

	private void initUiObj(AbstractPrefabParam prefabParam, CockpitReloadWindowController reloadWindow)
	{
		if (!(reloadWindow == null))
		{
			_reloadWindowCtrl = reloadWindow;
			_reloadWindowCtrl.setParam(prefabParam);
		}
	}

	private void initUiObj(AbstractPrefabParam prefabParam, CockpitDungeonInfoDispController dungeonInfoDisp)
	{
		if (!(dungeonInfoDisp == null))
		{
			_dungeonInfoDispCtrl = dungeonInfoDisp;
			_dungeonInfoDispCtrl.setParam(prefabParam);
		}
	}

	private void initUiObj(AbstractPrefabParam prefabParam, BalloonMonsterController balloonMonster)
	{
		if (!(balloonMonster == null))
		{
			_balloonMonsterCtrl = balloonMonster;
			_balloonMonsterCtrl.setParam(prefabParam);
		}
	}

	private void initUiObj(AbstractPrefabParam prefabParam, EnemyStatusWindowController enemyStatus)
	{
		if (!(enemyStatus == null))
		{
			_enemyStatusWindowCtrl = enemyStatus;
			_enemyStatusWindowCtrl.setParam(prefabParam);
		}
	}

	private void initUiObj(AbstractPrefabParam prefabParam, CommonInfoButton infoButton)
	{
		if (!(infoButton == null))
		{
			_infoButton = infoButton;
			_infoButton.setParam(prefabParam);
			_infoButton.init(this);
		}
	}

	private void initUiObj(AbstractPrefabParam prefabParam, BattleHandCardController handCardCtrl)
	{
		if (!(handCardCtrl == null))
		{
			_battleHandCtrl = handCardCtrl;
			_battleHandCtrl.setParam(prefabParam);
			_battleHandCtrl.init(this);
		}
	}

	private void initUiObj(AbstractPrefabParam prefabParam, BattleBottomLeftObject bottomLeftObject)
	{
		if (!(bottomLeftObject == null))
		{
			_bottomLeftObject = bottomLeftObject;
			_bottomLeftObject.setParam(prefabParam);
			_bottomLeftObject.init(this);
		}
	}

	private void initUiObj(AbstractPrefabParam prefabParam, CockpitSimpleRPCListController realPCList)
	{
		if (!(realPCList == null))
		{
			_realPCListCtrl = realPCList;
			_realPCListCtrl.setParam(prefabParam);
		}
	}

	private void initUiObj(AbstractPrefabParam prefabParam, BattleRiskBetObject riskBetObject)
	{
		if (!(riskBetObject == null))
		{
			_riskBetObject = riskBetObject;
			_riskBetObject.setParam(prefabParam);
		}
	}

	private void initUiObj(AbstractPrefabParam prefabParam, BattleSkillNameObject skillNameObject)
	{
		if (!(skillNameObject == null))
		{
			_skillNameObject = skillNameObject;
			_skillNameObject.setParam(prefabParam);
		}
	}

	private void initUiObj(AbstractPrefabParam prefabParam, BattleObjectController objectController)
	{
		if (!(objectController == null))
		{
			_battleObjectCtrl = objectController;
			_battleObjectCtrl.setParam(prefabParam);
			_battleObjectCtrl.init(this);
		}
	}

	/// <summary>
	/// Safe to call before the status frame prefab exists; it is then skipped.
	/// </summary>
	private void initStatusFrameCtrl()
	{
		if (!(_statusFrameCtrl == null))
		{
			_statusFrameCtrl.initByCurrentCharacter();
		}
	}

	/// <summary>
	/// Refreshes the shown set after the item dialog closes; DISP_NONE refreshes nothing.
	/// </summary>
	private void onEndItemDialog()
	{
		switch (_dispMode)
		{
		case DISP_MODE.DISP_BATTLE_CARD:
		{
			// The grade is supplied only when the class pile is shown, as in initUsedBurstCard.
			MasterClass.GRADE? grade = null;
			if (_posType == PossessionCard.TYPE.CLASS)
			{
				PlayerCharacter playerCharacter = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter();
				grade = playerCharacter.avatar.classInfo.grade;
			}
			_battleHandCtrl.updateCardInfo(_posType, _enemy, grade);
			break;
		}
		case DISP_MODE.DISP_FORMATION_CARD:
			_battleHandCtrl.setFormationCardType(_formationType);
			break;
		}
	}
}
