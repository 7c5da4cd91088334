/*
 * Controls the local player's character on the dungeon map: it loads the model, collider and
 * cockpit icon, moves the character between points, and runs a card turn as a task-driven state
 * machine. addProcessTasks starts _fsm at EXEC_CARD, where each card effect is executed and turned
 * into movement and event tasks. The post-card and info-exchange states then handle pending
 * events, an unfinished escape, death and meetings with other players' units. Shared state lives
 * in chara.playerDungeon (the effect processor, step counts, escape flag) and in
 * _invocationEvents, whose bits are set from outside and consumed one at a time by
 * addAllEventTasks at _eventCheckPointId. A separate _taskQ, drained in update, serialises the
 * request-window UI so clicks are refused while it is busy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Acts as both the scene controller and the single unit it controls: getUnits returns only this
/// object, and most public methods build task lists for callers to run rather than acting
/// immediately.
/// </summary>
public class GameMainPlayer : AbstractPlayerController, IGameMainController, IGameMainUnitController
{
    /// <summary>
    /// Key into MOVE_SPD; addMoveTasks asserts that the chosen value has an entry there.
    /// </summary>
    public enum MOVE_TYPE
    {
        WALKING,
        RUNNING
    }

    /// <summary>
    /// Events wait as bits in _invocationEvents. addAllEventTasks handles at most one per call, in
    /// its own priority order (ELIMINATOR, FEAR, PARALYSIS, POINT_EVENT, ENEMY, HERITAGE, TRAIL,
    /// ROUTE_SELECT), not in this declaration order.
    /// </summary>
    public enum EVENT
    {
        ENEMY,                  // 敵
        HERITAGE,               // 遺産
        POINT_EVENT,            // ポイントイベント
        PARALYSIS,              // 麻痺
        ROUTE_SELECT,           // ルート選択
        ELIMINATOR,             // エリミネーター
        TRAIL,                  // 何者かの痕跡
        FEAR,                   // 恐怖
    }

    /// <summary>
    /// States of _fsm. IDLE and END are registered with a null state, so they do no work and only
    /// mark rest and finish.
    /// </summary>
    private enum SEQ
    {
        IDLE,
        EXEC_CARD,
        POST_EXEC_CARD,
        EXC_INFO,
        END,
        DEAD
    }

    /// <summary>
    /// Capsule size set on the avatar in load, together with COLLIDER_OFFSET as its centre.
    /// </summary>
    private const float COLLIDER_RADIUS = 300f;
    private const float COLLIDER_HEIGHT = 160f;

    /// <summary>
    /// The Hashtable stores boxed floats, so addMoveTasks unboxes with a (float) cast; card
    /// movement always uses RUNNING.
    /// </summary>
    private static readonly Hashtable MOVE_SPD = new Hashtable()
    {
        { MOVE_TYPE.RUNNING, 2000f },
        { MOVE_TYPE.WALKING, 300f },
    };

    /// <summary>
    /// The same array is passed to load, instantiate, setAlphaModeResource and unload, so the set
    /// that is released matches the set that was loaded.
    /// </summary>
    private static readonly CharacterModel.RESOURCE[] RESOURCES = new CharacterModel.RESOURCE[]
    {
        CharacterModel.RESOURCE.AVATAR,
        CharacterModel.RESOURCE.ANIM,
        CharacterModel.RESOURCE.L_GUN,
        CharacterModel.RESOURCE.SHADOW,
    };

    /// <summary>
    /// Buff types that get no cut-in: addConditionBuffCutInTasks returns false for them and queues
    /// nothing, not even the caller's amongTasks.
    /// </summary>
    private static readonly List<AbstractUnit.CONDITION> NOT_CUTIN_CONDITION = new List<AbstractUnit.CONDITION>()
    {
        AbstractUnit.CONDITION.TORCH,
        AbstractUnit.CONDITION.RESCUE_REQUEST,
    };

    /// <summary>
    /// Built in the constructor; addProcessTasks runs it, and pushProcTasks and the state handlers
    /// add task lists to it.
    /// </summary>
    private TaskFSM _fsm = new TaskFSM();
    private GameMainScene _scene = null;
    /// <summary>
    /// Fade durations handed to GameMainFadeAlphaTask by addAppearTasks and addVanishTasks.
    /// </summary>
    private static float APPEAR_FADE_TIME = 0.1f;
    private static float VANISH_FADE_TIME = 0.1f;
    /// <summary>
    /// Assigned only inside createPlayerIcon's creation callback, so it stays null until the
    /// cockpit has built the icon; setStopIconHpEffect checks for that.
    /// </summary>
    private CockpitIconPlayer _icon = null;
    /// <summary>
    /// Non-null while the request scroll is open; onClickRequestWindow treats a non-null value as
    /// "close instead of open".
    /// </summary>
    private CockpitIconRequestScroll _iconRequestScroll = null;
    /// <summary>
    /// Filled by createRequestWindow's creation callbacks and emptied by setRequestWindowsEndAnime.
    /// </summary>
    private List<CockpitIconRequestWindow> _iconRequestWindows = new List<CockpitIconRequestWindow>();
    private CapsuleCollider _collider = null;
    private static readonly Vector3 COLLIDER_OFFSET = new Vector3(0f, 80f, 0f);
    /// <summary>
    /// Position from the previous frame, used by updateAnimParam to derive speed; first set in
    /// load.
    /// </summary>
    private Vector3 _prevPos = Vector3.zero;
    private EnumBit32<EVENT> _invocationEvents = new EnumBit32<EVENT>();
    /// <summary>
    /// Executed once per update; while it holds any task, onClick and onClickRequestWindow reject
    /// input.
    /// </summary>
    private TaskQueue _taskQ = new TaskQueue(null, null);
    /// <summary>
    /// Set at the end of createRequestWindow and cleared by setRequestWindowsEndAnime; onClick uses
    /// it with the window count to choose between open and close.
    /// </summary>
    private bool _isRequestOpen = false;
    /// <summary>
    /// Interpolation value for the camera LERP in the info-exchange sequence.
    /// </summary>
    private const float INFO_EXCHANGE_INTERPOLATION = 100f;
    /// <summary>
    /// Point where the event handlers look for an enemy, eliminator, heritage, trail, point event
    /// or fear level. Zero means none: addEventTasks returns false on zero, and addAllEventTasks
    /// resets it to zero once no event is left.
    /// </summary>
    private uint _eventCheckPointId = 0;
    /// <summary>
    /// When set, onMovePoint turns a point's luck bonus into HP: for example luckUpValue 3 with
    /// _swapHpValue 10 gives addHp(30). exitExecCard clears it after a MOVE card.
    /// </summary>
    private bool _swapHp = false;
    private uint _swapHpValue = 0;
    /// <summary>
    /// Point recorded when an escape is resumed in execPostExecCard; zero otherwise, so the first
    /// comparison after an escape always differs from the current point.
    /// </summary>
    private uint _latestPointId = 0;
    /// <summary>
    /// Pack handle from loadPackAsync in load; destroy releases it and nulls it so a second destroy
    /// does not release it twice.
    /// </summary>
    private IHandle _hdlBattleClassMotion = null;

    /// <summary>
    /// The base controller receives the local player's data and that player's current character, so
    /// player and chara are casts of those two objects.
    /// </summary>
    public GameMainPlayer() : base( SingletonBase<DataManager>.getInstance().player.getMine(),
                                    SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter())
    {
        // The entry, execute and exit delegates are bound to this instance's methods;
        // POST_EXEC_CARD, EXC_INFO and DEAD only have an execute step.
        _fsm.init<SEQ>(new Dictionary<SEQ, FSMState>()
        {
            { SEQ.IDLE,
                null },
            { SEQ.EXEC_CARD,
                new FSMState(
                    new FSMState.TaskFSMEntry(entryExecCard),
                    new FSMState.TaskFSMExecute(execExecCard),
                    new FSMState.TaskFSMExit(exitExecCard)) },
            { SEQ.POST_EXEC_CARD,
                new FSMState(
                    null,
                    new FSMState.TaskFSMExecute(execPostExecCard),
                    null) },
            { SEQ.EXC_INFO,
                new FSMState(
                    null,
                    new FSMState.TaskFSMExecute(execExcInfo),
                    null) },
            { SEQ.END,
                null },
            { SEQ.DEAD,
                new FSMState(
                    null,
                    new FSMState.TaskFSMExecute(execDead),
                    null) },
        });
    }

    public GameMainScene scene
    {
        get { return _scene; }
    }

    public Player player
    {
        // An "as" cast, so this is null if the data is not a Player.
        get { return this.data as Player; }
    }

    public PlayerCharacter chara
    {
        get { return this.unit as PlayerCharacter; }
    }

    public Collider col
    {
        get { return _model.avatar.collider; }
    }

    public bool isRequestOpen
    {
        get { return _isRequestOpen; }
    }

    public uint eventCheckPointId
    {
        set { _eventCheckPointId = value; }
        get { return _eventCheckPointId; }
    }

    public bool swapHp
    {
        set { _swapHp = value; }
        get { return _swapHp; }
    }

    public uint swapHpValue
    {
        set { _swapHpValue = value; }
        get { return _swapHpValue; }
    }

    /// <summary>
    /// base.init runs first, and _scene is set before load because the load callback reads scene
    /// and treats a null _scene as already destroyed.
    /// </summary>
    public void init(GameMainScene scene)
    {
        base.init();
        _scene = scene;
        this.load();
    }

    public override void update()
    {
        // Animation speed is computed before the queued UI tasks run, from the position the object
        // reached since the last frame.
        base.update();
        this.updateAnimParam();

        _taskQ.execute();
    }

    /// <summary>
    /// The model can be null if loading never started; the ResourceManager instance is checked
    /// before the motion pack is released.
    /// </summary>
    public override void destroy()
    {
        base.destroy();
        if (_model != null)
        {
            _model.unload(RESOURCES);
        }

        if (SingletonBaseWithGameObject<ResourceManager>.getInstance() != null)
        {
            if (_hdlBattleClassMotion != null)
            {
                SingletonBaseWithGameObject<ResourceManager>.getInstance().unloadPack(_hdlBattleClassMotion);
                _hdlBattleClassMotion = null;
            }
        }
    }

    public override bool isFinishedLoading()
    {
        return base.isFinishedLoading();
    }

    virtual public void onLoaded()
    {
        // Registers the character on the point it starts on and redraws the condition overlay for
        // that point; it needs scene set and chara.dungeon.pointId to be valid.
        GameMainDungeonPoint playerDungeonPoint = scene.dungeonCtrl.getPoint(chara.dungeon.pointId);
        playerDungeonPoint.stepOnPlayerUnit();
        updateEffectPointWithCondition(chara.dungeon.pointId);
    }

    /// <summary>
    /// A pointId of zero means "any point". Example: with the player at point 5, getUnits(7)
    /// returns an empty list while getUnits(5) and getUnits(0) both return a list holding only this
    /// controller.
    /// </summary>
    public List<ISceneUnit> getUnits(uint pointId = 0)
    {
        List<ISceneUnit> units = new List<ISceneUnit>();
        if( pointId != 0 &&
            chara.dungeon.pointId != pointId )
        {
            return units;
        }
        units.Add( this );
        return units;
    }

    /// <summary>
    /// The effect processor is always dropped first. An escape route is only built when the enemy
    /// still exists, did not escape or die, and the player is in the middle of escaping; any other
    /// case returns with nothing queued.
    /// </summary>
    public void onEndBattle(Enemy enemy)
    {
        var playerClass = chara.playerDungeon;
        if( playerClass.effProc != null )
        {
            playerClass.deleteEffectProc();
        }
        if( enemy == null || enemy.isEscape || enemy.isDead() )
        {
            return;
        }
        if( playerClass.isBattleEscaping == false )
        {
            return;
        }

        // Builds a one-effect card selection for the escape, so the normal card flow can walk the
        // route without a real card.
        MasterCard.Effect eff = new MasterCard.Effect(0, "moveThroughAll", "escape", new string[8]);
        var effRoute = new List<MasterCard.Effect>();
        effRoute.Add(eff);
        var selResult = new AbstractCardSelect.Result();
        // Example: if createEscapeRoute gives [12, 8, 3], moveRoute and routes[0] both hold those
        // ids, and initSteps receives 3 steps.
        var moveRoute = chara.createEscapeRoute();

        selResult.effects = effRoute;
        // A fresh Result may leave moveRoute and routes null, so each list is created when missing
        // and cleared before it is filled.
        if( selResult.moveRoute == null )
        {
            selResult.moveRoute = new List<uint>();
        }
        selResult.moveRoute.Clear();
        selResult.moveRoute.AddRange(moveRoute);
        if( selResult.routes == null )
        {
            selResult.routes = new List<List<uint>>();
        }
        selResult.routes.Clear();
        selResult.routes.Add(moveRoute);

        playerClass.setCardSelectResult(selResult);
        playerClass.initSteps((uint)selResult.moveRoute.Count, true);
    }

    /// <summary>
    /// Called each time the character reaches a point, both from walking routes and from warps. The
    /// old point must be read before chara.dungeon.pointId is overwritten, or stepOutPlayerUnit
    /// would hit the new point.
    /// </summary>
    public void onMovePoint(GameMainDungeonPoint to)
    {
        uint pointId = to.data.data.pointId;
        GameMainDungeonPoint from = scene.dungeonCtrl.getPoint(chara.dungeon.pointId);
        from.stepOutPlayerUnit();

        chara.dungeon.pointId = pointId;
        GameMainDungeonPoint currentDungeonPoint = scene.dungeonCtrl.getPoint(chara.dungeon.pointId);
        currentDungeonPoint.stepOnPlayerUnit();
        scene.dungeonCtrl.updatePlayerConditionEffectOnMove( this, from.data.data.pointId, pointId );

        // A point that has not been opened yet is opened here and grants its bonus once: HP scaled
        // by _swapHpValue in swap mode, otherwise luck.
        if( to.data.isForceOpen == false )
        {
            to.forceOpen();
            if (_swapHp)
            {
                chara.addHp(to.data.data.luckUpValue * _swapHpValue);
            }
            else
            {
                chara.addLuck(to.data.data.luckUpValue);
            }
            
            SingletonBaseWithGameObject<SoundManager>.getInstance().playSE(SoundDef.SE_DUNGEON.DUNGEON_074);
        }
        if (chara.playerDungeon.isExistAvoidanceEvent(to.data.data.pointId) == true)
        {
            _icon.playEffectAvoid();
        }
        // Condition turn flags and fear damage per point only advance on ordinary moves; steps
        // taken while escaping a battle skip them.
        if(chara.playerDungeon.isBattleEscaping == false)
        {
            this.unit.tryUpConditionElapsedTurnFlg(MasterCondition.ENABLE_TRIGGER.MOVE);

            chara.updateConditionByMovePoint();
            updateConditionByMovePoint(to);
        }
    }

    /// <summary>
    /// Clearing first keeps highlights from the previous point from staying on screen when the new
    /// set is drawn.
    /// </summary>
    public void updateEffectPointWithCondition(uint currentPointId)
    {
        scene.dungeonCtrl.clearPlayerConditionEffect();
        scene.dungeonCtrl.updatePlayerConditionEffect(this, currentPointId);
    }

    /// <summary>
    /// Returns false and queues nothing for a null or empty list; addMoveByCardTasks relies on this
    /// when a warp has just emptied its list. The assert runs before that check, even for an empty
    /// list.
    /// </summary>
    public bool addMoveTasks(ITaskHolder tasks, List<GameMainEntityMoveTask.RoutePoint> moveList, MOVE_TYPE moveType)
    {
        Sys.assert(MOVE_SPD.ContainsKey(moveType), "moveType is not contains in MOVE_SPD table.");
        if( moveList == null || moveList.Count <= 0 )
        {
            return false;
        }
        var moveSpeed = (float)MOVE_SPD[moveType];
        tasks.add(new GameMainEntityMoveTask(obj, moveList, moveSpeed));
        return true;
    }

    /// <summary>
    /// Positions become RoutePoints with only pos set; posList must not be null because ForEach is
    /// called on it.
    /// </summary>
    public bool addMoveTasks(ITaskHolder tasks, List<Vector3> posList, MOVE_TYPE moveType = MOVE_TYPE.WALKING)
    {
        var moveList = new List<GameMainEntityMoveTask.RoutePoint>();
        posList.ForEach((Vector3 p) =>
        {
            moveList.Add(new GameMainEntityMoveTask.RoutePoint(){ pos = p });
        });
        
        return this.addMoveTasks(tasks, moveList, moveType);
    }

    /// <summary>
    /// Queues one run of _fsm from EXEC_CARD until it reaches END, then a second run from IDLE to
    /// IDLE that leaves the machine at rest for the next turn.
    /// </summary>
    public bool addProcessTasks(ITaskHolder tasks)
    {
        tasks.add(new ExecTaskFSMTask<SEQ>(_fsm, SEQ.EXEC_CARD, SEQ.END));
        tasks.add(new ExecTaskFSMTask<SEQ>(_fsm, SEQ.IDLE, SEQ.IDLE));
        return true;
    }

    /// <summary>
    /// Picks another player's unit and a point that unit has opened, plays the exchange scene,
    /// opens that point for this player and reports it to the server. It returns false only when
    /// realUnits is null or empty; if no unit qualifies, a failure dialog is queued and the method
    /// still returns true.
    /// </summary>
    public bool addExchangeInfoTasks(TaskSystem.Tasks tasks, List<GameMainRealPlayerUnit> realUnits)
    {
        if( realUnits == null || realUnits.Count <= 0 )
        {
            return false;
        }
        GameMainRealPlayerUnit targetUnit = null;
        uint targetPointId = 0;
        var charaCode = chara.playerDungeon.infoExchangeCharaCode;
        // Resumes a stored exchange first: the stored point must still exist and be unopened, and
        // a unit with the stored character code must be among realUnits; otherwise targetUnit
        // stays null and a new pair is chosen.
        if(charaCode != null && charaCode.Length > 0)
        {
            var pointId = chara.playerDungeon.infoExchangePointId;
            GameMainDungeonPoint exchangePoint = null;
            if(_scene.dungeonCtrl.isExistPoint(pointId))
            {
                exchangePoint = _scene.dungeonCtrl.getPoint(pointId);
            }
            if( exchangePoint != null &&
                exchangePoint.isForceOpened() == false )
            {
                foreach (var unit in realUnits)
                {
                    if(unit.chara.characterCode.Equals(charaCode) == false)
                    {
                        continue;
                    }
                    targetUnit = unit;
                    targetPointId = pointId;
                    break;
                }
            }
        }
        var isSave = false;
        var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
        if ( targetUnit == null )
        {
            // 情報交換可能ユニットを探す
            var validUnits = new List<GameMainRealPlayerUnit>();
            var playingFloor = chara.getPlayingDungeonFloor();
            // A unit qualifies on its first opened point that is on the current floor and not yet
            // open here; the break keeps a unit from being added twice.
            foreach (var unit in realUnits)
            {
                var unitPointIds = unit.chara.openedPointIds;
                foreach (uint openPointId in unitPointIds)
                {
                    if (playingFloor.isExistPoint(openPointId) == false)
                    {
                        continue;
                    }
                    // 既に開いてるポイントだった
                    if (playingFloor.getPoint(openPointId).isForceOpen)
                    {
                        continue;
                    }
                    validUnits.Add(unit);
                    break;
                }
            }
            if (validUnits.Count <= 0)
            {
                var dialogParam = new CommonDialogSingleButtonParam();
                dialogParam.titleLabel = masterLocale.get(LocaleDef.DUNGEON.dlg_info_exchange_title).msg;
                dialogParam.contentLabel = masterLocale.get(LocaleDef.DUNGEON.dlg_info_exchange_fail_msg).msg;
                dialogParam.button.label = masterLocale.get(LocaleDef.COMMON.a_decide).msg;
                tasks.add(new GameMainWaitDialogTask(dialogParam, null, true));
                return true;
            }
            // 情報交換先のユニットを決める
            targetUnit = validUnits[Random.Range(0, validUnits.Count)];
            var targetPointIds = targetUnit.chara.openedPointIds;
            var validPointIds = new List<uint>();
            // The same two checks as above are used, so the chosen unit has at least one matching
            // point and validPointIds cannot be empty.
            foreach (uint unitPointId in targetPointIds)
            {
                if (playingFloor.isExistPoint(unitPointId) == false)
                {
                    continue;
                }
                // 既に開いてるポイントだった
                if (playingFloor.getPoint(unitPointId).isForceOpen)
                {
                    continue;
                }
                validPointIds.Add(unitPointId);
            }
            targetPointId = validPointIds[Random.Range(0, validPointIds.Count)];
            // The new choice is stored in playerDungeon and isSave causes a LocalSaveTask to run
            // before the exchange scene.
            chara.playerDungeon.infoExchangeCharaCode = targetUnit.chara.characterCode;
            chara.playerDungeon.infoExchangePointId = targetPointId;
            isSave = true;
        }

        var infoExcTasks = new TaskQueue();

        // 自分と情報交換先以外の敵ユニットOFF
        infoExcTasks.add(new Task(() =>
        {
            scene.cameraCtrl.setTarget(obj.transform.position, GameMainCamera.CAMERA_DISTANCE_TYPE.CLOSE_UP);
        }));
        var processingTasks = new TaskSystem();
        var amongTasks = new TaskSystem.Tasks();
        // Every real unit on the player's point is hidden here and shown again in parallelTask
        // near the end; null entries are skipped both times.
        var toEnableUnitList = scene.unitCtrl.realCtrl.getUnits(chara.dungeon.pointId);
        foreach (GameMainRealPlayerUnit unit in toEnableUnitList)
        {
            if(unit == null)
            {
                continue;
            }
            unit.addModelAndIconEnableTasks(amongTasks, false);
        }
        processingTasks.add(amongTasks);
        infoExcTasks.add(processingTasks);
        infoExcTasks.add(new Task(() =>
        {
            scene.cameraCtrl.setTarget(obj.transform.position, GameMainCamera.CAMERA_DISTANCE_TYPE.CLOSE_UP, AbstractCameraController.Target.TYPE.LERP, INFO_EXCHANGE_INTERPOLATION);
        }));
        var dungeonProc = new TaskSystem();
        var procTaskQ = new TaskSystem.Tasks();
        targetUnit.addExchangeInfoTasks(procTaskQ);
        dungeonProc.add(procTaskQ);
        infoExcTasks.add(dungeonProc);
        infoExcTasks.add(new Task(() =>
        {
            _icon.undisp();
        }));
        // The look-at runs to completion before the start animations. Both characters' start and
        // end animations go into shared groups, with a 0.3 s wait between the groups.
        var ieTaskQ = new TaskSystem.Tasks();
        addLookAtTasks(ieTaskQ, obj.transform.position + GameMainRealPlayerUnit.INFO_EXCHANGE_OFFSET);
        infoExcTasks.add(ieTaskQ);
        var ieTaskParallelStart = new TaskSystem.Tasks();
        addActTasks(ieTaskParallelStart, AbstractPlayerController.FLAGED_ANIM.P_IESTART, 0f);
        targetUnit.addActTasks(ieTaskParallelStart, AbstractPlayerController.FLAGED_ANIM.R_IESTART, 0f);
        infoExcTasks.add(ieTaskParallelStart);
        infoExcTasks.add(new WaitTimeTask(0.3f));
        var ieTaskParallelEnd = new TaskSystem.Tasks();
        addActTasks(ieTaskParallelEnd, AbstractPlayerController.FLAGED_ANIM.P_IEEND, 0f);
        targetUnit.addActTasks(ieTaskParallelEnd, AbstractPlayerController.FLAGED_ANIM.R_IEEND);
        infoExcTasks.add(ieTaskParallelEnd);

        var rootTaskSys = new TaskSystem();
        if(isSave)
        {
            rootTaskSys.add(new LocalSaveTask());
        }

        // localapiタスク
        rootTaskSys.add(infoExcTasks);
        tasks.add(rootTaskSys);

        var dialogCommonParam = new CommonDialogSingleButtonParam();
        dialogCommonParam.titleLabel = masterLocale.get(LocaleDef.DUNGEON.dlg_info_exchange_title).msg;
        // The result text has its "<<charaname>>" placeholder replaced with the target character's
        // name.
        dialogCommonParam.contentLabel = masterLocale.get(LocaleDef.DUNGEON.dlg_info_exchange_result_msg).msg.Replace("<<charaname>>", targetUnit.chara.name);
        dialogCommonParam.button.label = masterLocale.get(LocaleDef.COMMON.a_decide).msg;
        tasks.add(new GameMainWaitDialogTask(dialogCommonParam, null, true));

        // The point is looked up now, while the tasks are being built, and captured by the camera
        // and open tasks below.
        GameMainDungeonPoint point = scene.dungeonCtrl.getPoint(targetPointId);
        tasks.add(new Task(()=>
        {
            scene.cameraCtrl.setTarget(point.closedObj.transform.position, GameMainCamera.CAMERA_DISTANCE_TYPE.NEAR, AbstractCameraController.Target.TYPE.LERP, 15f);
        }));
        tasks.add(scene.cameraCtrl.createWaitCameraFixTask());
        // Opening the shared point always adds luck here; unlike onMovePoint, swap-HP mode is not
        // applied.
        tasks.add(new Task(()=>
        {
            point.forceOpen();
            chara.addLuck(point.data.data.luckUpValue);
            SingletonBaseWithGameObject<SoundManager>.getInstance().playSE(SoundDef.SE_DUNGEON.DUNGEON_074);
        }));
        tasks.add(new WaitTimeTask(0.6f));

        var warpEndTasks = new TaskSystem.Tasks();
        warpEndTasks.add(new Task(()=>
        {
            scene.cameraCtrl.setTarget(obj.transform.position, GameMainCamera.CAMERA_DISTANCE_TYPE.MIDDLE, AbstractCameraController.Target.TYPE.LERP, 15f );
        }));
        warpEndTasks.add(scene.cameraCtrl.createWaitCameraFixTask());

        // Set by the two icon creation callbacks, which run when the cockpit has built each
        // window.
        GameObject playerIconObj = null;
        GameObject realIconObj = null;
        bool playerIconCreated = false;
        bool realIconCreated = false;
        warpEndTasks.add(new Task(()=>
        {
            _scene.cockpitCtrl.cockpitIconCreate(GameMainCockpit.ICON_TYPE.INFO_CHANGE_WINDOW_PLAYER, delegate (GameObject icon)
            {
                playerIconCreated = true;
                playerIconObj = icon;
                var playerInfoExc = playerIconObj.GetComponentInChildren<CockpitIconInfoExchange>();
                Sys.assert(playerInfoExc != null, "CockpitInfoExchange is not added.");
                playerInfoExc.init(obj, scene, null);
            });
            _scene.cockpitCtrl.cockpitIconCreate(GameMainCockpit.ICON_TYPE.INFO_CHANGE_WINDOW_REAL_PC, delegate (GameObject icon)
            {
                realIconCreated = true;
                realIconObj = icon;
                var realInfoExc = realIconObj.GetComponentInChildren<CockpitIconInfoExchange>();
                Sys.assert(realInfoExc != null, "CockpitInfoExchange is not added.");
                var resMsg = targetUnit.getRandExcInfoRes();
                realInfoExc.init(targetUnit.obj, scene, resMsg);
            });
        }));
        addActTasks(warpEndTasks, AbstractPlayerController.FLAGED_ANIM.JOY, 0f);
        targetUnit.addActTasks(warpEndTasks, AbstractPlayerController.FLAGED_ANIM.JOY);
        // With no start action, this task only polls. It finishes once both windows have been
        // created and both references compare equal to null, which Unity's == reports for
        // destroyed objects, so it waits until both windows are gone.
        warpEndTasks.add(new Task(null, () =>
        {
            if(playerIconCreated && realIconCreated)
            {
                if( playerIconObj == null && realIconObj == null)
                {
                    return TaskSystem.RESULT.FINISH;
                }
            }
            return TaskSystem.RESULT.RUNNING;
        }));
        // The target unit is hidden again after the celebration; parallelTask then shows every
        // unit on the player's point and refreshes that point's real-player display.
        targetUnit.addModelAndIconEnableTasks(warpEndTasks, false);
        warpEndTasks.add(new Task(()=>
        {
            _icon.disp();
        }));
        var taskSys = new TaskSystem();

        var parallelTask = new TaskSystem.Tasks();
        var currentPoint = _scene.dungeonCtrl.getPoint(chara.dungeon.pointId);
        parallelTask.add(new Task(()=>
        {
            currentPoint.updateRealPlayerProd();
        }));
        foreach (GameMainRealPlayerUnit unit in toEnableUnitList)
        {
            if(unit == null)
            {
                continue;
            }
            unit.addModelAndIconEnableTasks(parallelTask, true);
        }
        taskSys.add(parallelTask);

        warpEndTasks.add(taskSys);
        // webapiタスク
        var networkTask = new NetworkApiDungeonSharePoint();
        networkTask.pointId = targetPointId;
        tasks.add(new NetworkApiTask(networkTask, warpEndTasks));
        scene.tutorial.addTutorialEventTasks(tasks, TutorialDef.LOCATION.DUNGEON, TutorialDef.TIMING.INFO_EXCHANGE_FINISH);
        // The stored target is cleared only as the last task, so if the sequence stops earlier the
        // stored pair stays set and the first branch can pick it again.
        tasks.add(new Task(()=>
        {
            chara.playerDungeon.infoExchangeCharaCode = "";
            chara.playerDungeon.infoExchangePointId = 0;
        }));
        return true;
    }

    public void onClick()
    {
        // タスク実行中ならボタン叩けないように
        if ( _taskQ.isEmpty == false )
        {
            // Gives audible feedback instead of acting while queued UI work is still running.
            SingletonBaseWithGameObject<SoundManager>.getInstance().playSE(SoundDef.SE_COMMON.COMMON_ERROR);
            return;
        }
        // 開いてないならオープン
        if ( _isRequestOpen == false && _iconRequestWindows.Count <= 0 )
        {
            // When the open succeeds, createRequestWindow is added to _taskQ and so runs on a
            // later update; clicks before then are refused by the busy check.
            UIInteractionUtils.clickIconButtonProc(
                delegate() { return scene.cockpitCtrl.characterListOpen(true);},
                delegate() { _taskQ.add(new Task(createRequestWindow)); },
                null,
                SoundDef.SE_COMMON.COMMON_OK,
                SoundDef.SE_COMMON.COMMON_ERROR,
                SoundDef.SE_COMMON.COMMON_ERROR);
        }
        // 開いてたら閉じるアニメーションを再生
        else
        {
            // setRequestWindowsEndAnime always returns true, so this close path is handed a
            // success result.
            UIInteractionUtils.clickCancelButtonProc(
                delegate () { return setRequestWindowsEndAnime(); },
                delegate () { _taskQ.add(new Task());},
                null,
                SoundDef.SE_COMMON.COMMON_CANCEL,
                SoundDef.SE_COMMON.COMMON_ERROR,
                SoundDef.SE_COMMON.COMMON_ERROR);
        }
    }

    /// <summary>
    /// Returns null when busy, false when it queues closing of an open scroll, and true when it
    /// queues opening a scroll of requestType with the given title.
    /// </summary>
    public bool? onClickRequestWindow(DungeonPlay.REQUEST_TYPE requestType, string title)
    {
        if ( _taskQ.isEmpty == false )
        {
            return null;
        }
        if (_iconRequestScroll != null)
        {
            _taskQ.add(new Task(delegate() { setRequestWindowsEndAnime(); }));
            return false;
        }

        _taskQ.add(new Task(delegate {
            // The scroll reference is set in the creation callback. The polling half returns
            // RUNNING until it exists and its start tweens have ended, so the character list
            // closes only after the scroll has finished appearing.
            _scene.cockpitCtrl.cockpitIconCreate(GameMainCockpit.ICON_TYPE.REQUEST_WINDOW, delegate (GameObject icon) {
                _iconRequestScroll = icon.GetComponentInChildren<CockpitIconRequestScroll>();
                _iconRequestScroll.init(obj, scene, requestType, this, title);
            });
        }, delegate {
            if (_iconRequestScroll == null || !_iconRequestScroll.player.isStartTweenerListEnded())
            {
                return TaskSystem.RESULT.RUNNING;
            }
            return TaskSystem.RESULT.FINISH;
        }));

        _taskQ.add(new Task(delegate {
            _scene.cockpitCtrl.characterListClose(false);
        }));

        return true;
    }

    public bool addVanishTasks(ITaskHolder tasks)
    {
        // The icon is hidden before the model fades from alpha 1 to 0.
        tasks.add(new Task(()=>
        {
            _icon.gameObject.SetActive(false);
        }));
        tasks.add(new GameMainFadeAlphaTask(_model, 1f, 0f, VANISH_FADE_TIME));

        return true;
    }

    public bool addAppearTasks(ITaskHolder tasks)
    {
        // The model fades in first; the icon is then re-enabled and re-initialised, and the task
        // only finishes when the init callback sets isInit. That flag is local to each call, so
        // separate appear sequences do not share it.
        tasks.add(new GameMainFadeAlphaTask(_model, 0f, 1f, APPEAR_FADE_TIME));
        var isInit = false;
        tasks.add(new Task(()=>
        {
            _icon.gameObject.SetActive(true);
            _icon.init(obj, _scene, ()=>
            {
                isInit = true;
            });
        }, ()=>
        {
            if(isInit)
            {
                return TaskSystem.RESULT.FINISH;
            }
            return TaskSystem.RESULT.RUNNING;
        }));
        
        return true;
    }

    /// <summary>
    /// Can be called with nothing open: an empty list and a null scroll are skipped, and the flags
    /// and cockpit calls still run. It always returns true, which onClick's cancel path relies on.
    /// </summary>
    public bool setRequestWindowsEndAnime()
    {
        if (_iconRequestWindows.Count > 0)
        {
            foreach (var icon in _iconRequestWindows)
            {
                icon.end();
            }
            _iconRequestWindows.Clear();
        }
        if (_iconRequestScroll != null)
        {
            _iconRequestScroll.end();
        }
        _iconRequestScroll = null;
        _isRequestOpen = false;
        _scene.cockpitCtrl.playBottomStartTweenList();
        _scene.cockpitCtrl.frameInReplyButton();
        _scene.cockpitCtrl.characterListClose(true);

        return true;
    }

    public bool addWarpTasks(ITaskHolder tasks, GameMainDungeonPoint point)
    {
        // The step count is zeroed while the tasks are being built, not when they run, so a warp
        // ends any steps that were left.
        chara.playerDungeon.step = 0;
        tasks.add(new Task(()=>
        {
            scene.cameraCtrl.setTarget(obj.transform.position, GameMainCamera.CAMERA_DISTANCE_TYPE.NEAR);
        }));
        tasks.add(scene.cameraCtrl.createWaitCameraFixTask());

        tasks.add(new WaitTimeTask(0.5f));

        // The sound manager is fetched once here and captured by both effect tasks below.
        SoundManager soundMgr = SingletonBaseWithGameObject<SoundManager>.getInstance();

        tasks.add(new Task(()=>
        {
            soundMgr.playSE(SoundDef.SE_DUNGEON_PLAYER.DUNGEON_PLAYER_152);
            
            SingletonBaseWithGameObject<EffectManager>.getInstance().emitByName(PathDef.PACK_TYPE.EFFECT, "ef_f_warp_point/ef_f_warp_use", obj.transform);
        }));
        
        // Order: warp-out effect, 0.33 s, fade out, 1 s, camera to the destination, move to the
        // point, warp-in effect, 0.33 s, fade in.
        tasks.add(new WaitTimeTask(0.33f));
        addVanishTasks(tasks);
        tasks.add(new WaitTimeTask(1f));
        tasks.add(new Task(()=>
        {
            scene.cameraCtrl.setTarget(point.data.data.pos, GameMainCamera.CAMERA_DISTANCE_TYPE.NEAR);
        }));
        tasks.add(scene.cameraCtrl.createWaitCameraFixTask());
        addPointWarpTasks(tasks, point);
        tasks.add(new Task(()=>
        {
            soundMgr.playSE(SoundDef.SE_DUNGEON_PLAYER.DUNGEON_PLAYER_153);
            SingletonBaseWithGameObject<EffectManager>.getInstance().emitByName(PathDef.PACK_TYPE.EFFECT, "ef_f_warp_point/ef_f_warp_appear", obj.transform);
        }));
        tasks.add(new WaitTimeTask(0.33f));
        addAppearTasks(tasks);
        // When a FEAR event is already pending, addAllEventTasks will call addFearTasks later, so
        // it is not queued a second time here.
        if(isInvocateEvent(EVENT.FEAR) == false)
        {
            addFearTasks(tasks, point.data.data.pointId);
        }
        tasks.add(new Task(()=>
        {
            scene.cameraCtrl.setTarget(point.data.data.pos, GameMainCamera.CAMERA_DISTANCE_TYPE.MIDDLE);
        }));
        tasks.add(scene.cameraCtrl.createWaitCameraFixTask());
        
        return true;
    }

    public void addInvocationEvent(EVENT invocationEvent)
    {
        _invocationEvents.up(invocationEvent);
    }

    public void removeInvocationEvent(EVENT invocationEvent)
    {
        _invocationEvents.drop(invocationEvent);
    }

    public void clearInvocationEvent()
    {
        _invocationEvents.clear();
    }

    public bool isInvocateEvent(EVENT invocationEvent)
    {
        return _invocationEvents.isUp(invocationEvent);
    }

    /// <summary>
    /// True as soon as any EVENT value has its bit set; an empty set returns false.
    /// </summary>
    public bool isInvocateAnyEvent()
    {
        foreach (var evt in EnumExtension.Values<EVENT>())
        {
            if (isInvocateEvent(evt) == false)
            {
                continue;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Wraps the cut-in and the restart of the buff display in one TaskQueue added to tasks.
    /// replaceParam and buff.dungeonDesc are passed to setCutInInfo, and amongTasks is handed to
    /// the cut-in helper.
    /// </summary>
    public bool addConditionBuffCutInTasks(TaskSystem.Tasks tasks, AbstractUnit.ConditionParam buff, string replaceParam, Color effColor, TaskSystem.Tasks amongTasks)
    {
        if (NOT_CUTIN_CONDITION.Contains(buff.type))
        {
            return false;
        }
        TaskQueue tsQ = new TaskQueue();
        var tsAmong = new TaskSystem.Tasks();
        addBuffConditionCutInTasks(tsAmong, delegate (AbstractConditionCutIn cutInObj) {
            var cutIn = cutInObj.GetComponent<CockpitConditionCutIn>();
            Sys.assert(cutIn != null, "buffCutIn is null.");
            cutIn.setCutInInfo(buff, effColor, scene.cockpitCtrl.conditionButtonBuff, buff.dungeonDesc, replaceParam);
        }, amongTasks);

        tsAmong.add(new Task(() =>
        {
            scene.cockpitCtrl.onBuff();
            scene.cockpitCtrl.setStopUpdateBuff(false);
        }));
        tsQ.add(tsAmong);
        tasks.add(tsQ);
        return true;
    }
    /// <summary>
    /// Same structure as the buff version but with no excluded types, so it always queues the
    /// cut-in and returns true.
    /// </summary>
    public bool addConditionDebuffCutInTasks(ITaskHolder tasks, AbstractUnit.ConditionParam debuff, string replaceParam, Color effColor, TaskSystem.Tasks amongTasks)
    {
        TaskQueue tsQ = new TaskQueue();
        var tsAmong = new TaskSystem.Tasks();
        addDebuffConditionCutInTasks(tsAmong, delegate (AbstractConditionCutIn cutInObj) {
            var cutIn = cutInObj.GetComponent<CockpitConditionCutIn>();
            Sys.assert(cutIn != null, "debuffCutIn is null.");
            cutIn.setCutInInfo(debuff, effColor, scene.cockpitCtrl.conditionButtonDebuff, debuff.dungeonDesc, replaceParam);
        }, amongTasks);

        tsAmong.add(new Task(() =>
        {
            scene.cockpitCtrl.onDebuff();
            scene.cockpitCtrl.setStopUpdateDebuff(false);
        }));
        tsQ.add(tsAmong);
        tasks.add(tsQ);
        return true;
    }

    public bool addConditionCureCutInTasks(
        ITaskHolder tasks,
        List<AbstractUnit.AbstractTurnContinueEffectParam> debuffParams,
        uint cureTurn,
        Color effColor,
        TaskSystem.Tasks amongTasks)
    {
        TaskQueue tsQ = new TaskQueue();
        var tsAmong = new TaskSystem.Tasks();

        // 減らす状態異常情報を作成しておく
        var count = debuffParams.Count;
        var deltaParams = new AbstractUnit.ConditionDelta[count];
        for( int i = 0; i < count; ++i )
        {
            var debuff = debuffParams[i];
            int willDecTurn = -(int)cureTurn;
            AbstractUnit.ConditionDelta delta = new AbstractUnit.ConditionDelta(
                debuff, willDecTurn);
            deltaParams[i] = delta;
        }
        // The argument types select the private overload that takes a cut-in setup delegate, so
        // this is not a recursive call.
        var ret = addConditionCureCutInTasks(tsAmong, delegate (AbstractConditionCutIn cutIn) {
            var cureCutIn = cutIn as CockpitConditionCureCutIn;
            Sys.assert(cureCutIn != null, "cutIn is not CockpitConditionCureCutIn.");
            cureCutIn.setCutInInfo(deltaParams, effColor, scene.cockpitCtrl.conditionButtonDebuff);
        }, amongTasks);

        tsAmong.add(new Task(() =>
        {
            scene.cockpitCtrl.onDebuff();
            scene.cockpitCtrl.setStopUpdateDebuff(false);
        }));
        tsQ.add(tsAmong);
        tasks.add(tsQ);
        return ret;

    }

    /// <summary>
    /// Returns false without queuing anything once the death animation has already played.
    /// Otherwise the base kill tasks are collected in ts and either queued directly or, when a
    /// cause-of-death condition is set, run inside a death cut-in.
    /// </summary>
    public override bool addKillTasks(ITaskHolder tasks, bool playAnim = true)
    {
        if( isAlreadyAnimDead() )
        {
            return false;
        }

        var ts = new TaskSystem.Tasks();
        base.addKillTasks(ts, playAnim);

        if(chara.causeOfDeathCondition != AbstractUnit.CONDITION.NONE)
        {
            // Condition updates are paused around the cut-in, and the cause of death is removed
            // after it has been shown.
            tasks.add(new Task(()=>
            {
                _scene.cockpitCtrl.setStopUpdateCondition(true);
            }));
            GameMainSceneUtils.addCutInTasks<DeadConditionCutIn>(tasks, _scene, "DeadConditionCutIn", (DeadConditionCutIn cutIn)=>
            {
                cutIn.setIconInfo(chara.causeOfDeathCondition);
            }, ts);
            tasks.add(new Task(()=>
            {
                _scene.cockpitCtrl.setStopUpdateCondition(false);
                chara.removeCauseOfDeathCondition();
            }));
        }
        else
        {
            tasks.add(ts);
        }
        return true;

    }

    public void setStopIconHpEffect(bool stop)
    {
        // Does nothing until createPlayerIcon's callback has assigned the icon.
        if (_icon == null) { return; }
        _icon.stopHpEffect = stop;
    }

    virtual protected void load()
    {
        // Loading is asynchronous, and the callback sets everything up only once resources are
        // ready. _isLoaded is set last, after every step in it has run.
        _model.load(RESOURCES, () =>
        {
            // すでに破棄されていた (async読み込みの待ち時間に遷移したとか何とか)
            if (_scene == null || _model == null) { return; }

            _model.instantiate(RESOURCES);
            _model.setAlphaModeResource(RESOURCES);
            RuntimeAnimatorController animInstance = _model.getInstance(CharacterModel.RESOURCE.ANIM) as RuntimeAnimatorController;
            GameObject gunInstance = _model.getInstance(CharacterModel.RESOURCE.L_GUN) as GameObject;
            GameObject shadowInstance = _model.getInstance(CharacterModel.RESOURCE.SHADOW) as GameObject;
            Sys.assert(_model.root != null, "root is null.");
            Sys.assert(_model.avatar != null, "avatar is null.");
            Sys.assert(_model.anim != null, "anim is null.");
            Sys.assert(animInstance != null, "animInstance is null.");
            Sys.assert(gunInstance != null, "gunInstance is null.");
            Sys.assert(shadowInstance != null, "shadowInstance is null.");

            // The character starts at its current point's position under playerObjRoot, turned 180
            // degrees about Y.
            var currentPoint = scene.dungeonCtrl.getPoint(chara.dungeon.pointId);
            obj.transform.parent = scene.playerObjRoot.transform;
            obj.transform.localPosition = currentPoint.data.data.pos;
            obj.transform.localEulerAngles = new Vector3(0, 180, 0);

            _model.anim.runtimeAnimatorController = animInstance;
            _model.anim.SetBool("Gender_male", chara.avatar.gender == AbstractMasterAvatar.GENDER.MALE);

            // The gun follows the "WPN_R" bone, and the shadow sits under the avatar while
            // _shadowAttachObj points at "Hips"; a missing bone trips the asserts.
            gunInstance.transform.parent = obj.transform.FindRecursively("WPN_R");
            Sys.assert(gunInstance.transform.parent != null, "parent is null.");
            gunInstance.transform.localPosition = Vector3.zero;
            gunInstance.transform.localEulerAngles = Vector3.zero;

            shadowInstance.transform.parent = _model.avatar.transform;
            shadowInstance.transform.localPosition = Vector3.zero;
            shadowInstance.transform.localEulerAngles = SHADOW_ROT_OFFSET;
            _shadow = shadowInstance;
            _shadowAttachObj = obj.transform.FindRecursively("Hips");
            Sys.assert(_shadowAttachObj != null, "shadowAttachObj is null.");

            // The capsule is added to the avatar with the file's offset and sizes.
            _collider = _model.avatar.AddComponent<CapsuleCollider>();
            _collider.center = COLLIDER_OFFSET;
            _collider.radius = COLLIDER_RADIUS;
            _collider.height = COLLIDER_HEIGHT;

            // Seeding _prevPos keeps the first updateAnimParam from measuring a jump from
            // Vector3.zero as speed.
            _prevPos = obj.transform.position;

            // アイコンもロード
            this.createPlayerIcon();

            var resourceMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();
            var charaClass = chara.avatar.classInfo;
            // The motion pack for the character's class is loaded by its motionPostfix; the handle
            // is kept for destroy.
            _hdlBattleClassMotion = resourceMgr.loadPackAsync<Object>(PathDef.PACK_TYPE.BATTLE_CLASS_MOTION, charaClass.motionPostfix);

            _isLoaded = true;
        });
    }

    /// <summary>
    /// The icon reference exists only after the cockpit calls back, so _icon is null between this
    /// call and that callback.
    /// </summary>
    private void createPlayerIcon()
    {
        _scene.cockpitCtrl.cockpitIconCreate(GameMainCockpit.ICON_TYPE.PLAYER, delegate (GameObject icon)
        {
            _icon = icon.GetComponentInChildren<CockpitIconPlayer>();
            Sys.assert(_icon != null, "CockpitIconPlayer is not added.");
            _icon.init(obj, scene, null);
        });
    }

    /// <summary>
    /// Always creates one window from the REQUEST_WINDOW_INFO icon with requstType MAP. A second
    /// window from the REQUEST_WINDOW_MAP icon with requstType DEBUFF is created only when the
    /// character is dying, has a debuff for which isRequestEnabled is true, or
    /// isTmpDebuffAttrTolerance returns true.
    /// </summary>
    private void createRequestWindow()
    {
        _scene.cockpitCtrl.cockpitIconCreate(GameMainCockpit.ICON_TYPE.REQUEST_WINDOW_INFO, delegate (GameObject icon) {
            var iconController = icon.GetComponentInChildren<CockpitIconRequestWindow>();
            iconController.requstType = DungeonPlay.REQUEST_TYPE.MAP;
            iconController.isActive = true;
            iconController.init(obj, scene, this);

            _iconRequestWindows.Add(iconController);
        });

        var debuffParams = new List<AbstractUnit.ConditionParam>();
        chara.getDebuffConditionParams(null).ForEach(delegate(AbstractUnit.ConditionParam param)
        {
            if(AbstractUnit.isRequestEnabled(param.type) ==false )
            {
                return;
            }
            debuffParams.Add(param);
        });
        if (chara.isDying() || debuffParams.Count > 0 || chara.isTmpDebuffAttrTolerance())
        {
            _scene.cockpitCtrl.cockpitIconCreate(GameMainCockpit.ICON_TYPE.REQUEST_WINDOW_MAP, delegate (GameObject icon) {
                var iconController = icon.GetComponentInChildren<CockpitIconRequestWindow>();
                iconController.requstType = DungeonPlay.REQUEST_TYPE.DEBUFF;
                iconController.isActive = true;
                iconController.init(obj, scene, this);

                _iconRequestWindows.Add(iconController);
            });
        }
        // The flag is set right away, while the windows are added to _iconRequestWindows only when
        // their callbacks run.
        _isRequestOpen = true;
    }

    private void setRequestIconTouchEnabled(bool enabled)
    {
        // Only windows already in the list are affected; windows whose creation callback has not
        // run yet are missed.
        foreach (var icon in _iconRequestWindows)
        {
            icon.setIconTouchEnabled(enabled);
        }
    }

    private void updateAnimParam()
    {
        if (obj != null && _model != null && _model.anim != null && obj.activeSelf == true)
        {
            // SpeedSquared is squared distance divided by frame time: moving 20 units in 0.02 s
            // gives 400 / 0.02 = 20000. SpeedY is vertical distance per second.
            _model.anim.SetFloat("SpeedSquared", ((obj.transform.position - _prevPos).sqrMagnitude / Time.deltaTime));
            _model.anim.SetFloat("SpeedY", (obj.transform.position.y - _prevPos.y) / Time.deltaTime);
            // While the object is inactive, _prevPos is not updated, so it still holds the last
            // position seen while active.
            _prevPos = obj.transform.position;
        }
    }

    // エフェクト表示
    private void entryExecCard(TaskFSM fsm)
    {
        // With no card selection the state enters without tasks. Otherwise the effect processor is
        // created first, before the escape and no-card returns, so execExecCard finds it in every
        // case past this point.
        var selResult = chara.playerDungeon.cardSelectResult;
        if (selResult == null)
        {
            return;
        }

        var tasks = new TaskSystem.Tasks();
        chara.playerDungeon.createEffectProc(selResult);

        tasks.add(new Task(()=>
        {
            _scene.cockpitCtrl.setStopUpdateCondition(true);
        }));

        if (chara.playerDungeon.isBattleEscaping)
        {
            return;
        }
        var card = chara.playerDungeon.effProc.card;
        if (card == null)
        {
            return;
        }
        {
            tasks.add(new Task(()=>
            {
                chara.playerDungeon.setPlayerConditionSnapShot(chara);
            }));
        }
        // A zero count means this card type has not been counted yet this turn; createCardUseApi
        // increments it on success, so turn flags and the SOLO/COOP card-use request happen only
        // on the first use.
        if (chara.playerDungeon.cardUseCountInTurn[card.m.type] == 0)
        {
            // Condition updates are allowed again around the turn-flag task and paused again after
            // it.
            tasks.add(new Task(()=>
            {
                _scene.cockpitCtrl.setStopUpdateCondition(false);
            }));
            tasks.add(new Task(()=>
            {
                // カード使った
                unit.tryUpConditionElapsedTurnFlg(MasterCondition.ENABLE_TRIGGER.START_ACTION);
                // 移動カードの場合は前進時に経過ターン数更新
                if(card.m.type == MasterCard.TYPE.MOVE)
                {
                    unit.updateConditionByTurn(MasterCondition.ELAPSED_TURN_TRIGGER.START_ACTION);
                }
            }));
            tasks.add(new Task(()=>
            {
                _scene.cockpitCtrl.setStopUpdateCondition(true);
            }));
            var playerTaskCur = new TaskSystem.Tasks();
            switch (card.m.type)
            {
                case MasterCard.TYPE.MOVE:
                    break;
                case MasterCard.TYPE.SOLO:
                case MasterCard.TYPE.COOP:
                    // For SOLO and COOP cards the pre-process tasks are handed to the card-use
                    // request, followed by a local save. MOVE cards send their card-use request
                    // later, from addMoveConnectTasks.
                    addPreNotMoveProccessTasks(playerTaskCur, scene, chara.playerDungeon.effProc.target, card.m);

                    //カード発動直前
                    var tutorialTasks = new TaskSystem.Tasks();
                    scene.tutorial.addTutorialEventTasks(tutorialTasks, TutorialDef.LOCATION.DUNGEON, TutorialDef.TIMING.CARD_PRE_EXEC);
                    tasks.AddRange(tutorialTasks);

                    var cardUseApi = createCardUseApi(card, selResult);
                    tasks.add(new NetworkApiTask(cardUseApi, playerTaskCur));
                    tasks.add(new LocalSaveTask());
                    break;
                default:
                    break;
            }
        }

        fsm.add(tasks);
    }

    private FSMSystem.ACTION execExecCard(TaskFSM fsm)
    {
        // Without an effect processor or a current effect there is nothing to run, so the machine
        // goes straight to END.
        if (chara.playerDungeon.effProc == null)
        {
            fsm.setNextState(SEQ.END);
            return FSMSystem.ACTION.KEEP;
        }
        var eff = chara.playerDungeon.effProc.getCurrentEffect();
        if (eff == null)
        {
            fsm.setNextState(SEQ.END);
            return FSMSystem.ACTION.KEEP;
        }

        var tasks = new TaskSystem.Tasks();
        var card = chara.playerDungeon.effProc.card;
        // An escape runs without a real card, so the uid passed to CardFunc.Exec is 0.
        var cardUid = card != null ? card.uid : 0;
        var ret = CardFunc.Exec(eff.name, tasks, scene, this, chara.playerDungeon.effProc.target, chara.playerDungeon.effProc.values, cardUid);

        // Card movement and the resulting event tasks are queued after the effect's own tasks, and
        // the overlay is redrawn for the current point.
        addMoveByCardTasks(tasks);
        chara.playerDungeon.cardUseCounterInDungeon.countUp(eff.name);
        updateEffectPointWithCondition(chara.dungeon.pointId);
        fsm.add(tasks);

        // The && short-circuits, so moveNextEffect is only called once the current effect reports
        // END; until then the same effect stays current. After the last effect, escapes, card-less
        // effects and MOVE cards call next, while other card types go directly to END.
        if (ret == CardFunc.RESULT.END && chara.playerDungeon.effProc.moveNextEffect() == false)
        {
            if (chara.playerDungeon.isBattleEscaping )
            {
                fsm.next();
            }
            else if (card == null)
            {
                fsm.next();
            }
            else if (chara.playerDungeon.effProc.card.m.type != MasterCard.TYPE.MOVE)
            {
                fsm.setNextState(SEQ.END);
            }
            else
            {
                fsm.next();
            }
        }
        return FSMSystem.ACTION.KEEP;
    }

    private void exitExecCard(TaskFSM fsm)
    {
        // Without an effect processor, leaving the state changes nothing.
        if(chara.playerDungeon.effProc == null)
        {
            return;
        }

        // 逃げる実行中のとき
        if( chara.playerDungeon.isBattleEscaping )
        {
            // まだステップ数が残っているなら、次の移動を待つ
            if (chara.playerDungeon.step != 0)
            {
                return;
            }
            chara.playerDungeon.isBattleEscaping = false;
            chara.playerDungeon.usedStep = 0;
            chara.playerDungeon.step = 0;
            chara.playerDungeon.deleteEffectProc();
            return;
        }

        var card = chara.playerDungeon.effProc.card;
        if(card == null)
        {
            // A card-less effect ends the remaining steps and drops the processor.
            chara.playerDungeon.step = 0;
            chara.playerDungeon.deleteEffectProc();
            return;
        }
        var playerClass = chara.playerDungeon;
        playerClass.cardUseCounterInDungeon.countUp(card.m);
        // A MOVE card keeps its processor, which execPostExecCard drops later, and ends swap-HP
        // mode; any other card type drops the processor here.
        if (card.m.type == MasterCard.TYPE.MOVE)
        {
            if (_swapHp)
            {
                _swapHp = false;
            }
        }
        else
        {
            chara.playerDungeon.deleteEffectProc();
        }
    }

    private FSMSystem.ACTION execPostExecCard(TaskFSM fsm)
    {
        // 死んでたら移動しねえ
        var tasks = new TaskSystem.Tasks();
        var procQ = new TaskQueue();
        // While alive, pending events are handled one per pass without leaving the state. For
        // example, with FEAR and TRAIL pending, the first pass runs FEAR, the second runs TRAIL,
        // and the third continues below.
        if (chara.isDead() == false)
        {
            if( isInvocateAnyEvent() )
            {
                addAllEventTasks(tasks);
                fsm.add(tasks);
                return FSMSystem.ACTION.KEEP;
            }

            // バトルから逃げていた場合は続く
            if (chara.playerDungeon.step != 0)
            {
                // 現在いるポイント(スタート)と次のポイントが変わった = 逃走実行中に別ポイントでイベント起きて移動中断、続き
                if (_latestPointId != chara.dungeon.pointId)
                {
                    chara.playerDungeon.deleteEffectProc();
                    _latestPointId = chara.dungeon.pointId;
                    _fsm.setNextState(SEQ.EXEC_CARD);
                    return FSMSystem.ACTION.KEEP;
                }
                chara.playerDungeon.step = 0;
            }
            // A dead character skips the camera and look-at tasks and goes to DEAD; in both cases
            // the processor is dropped, condition updates resume, and a local save is queued.
            _latestPointId = 0;
            // カメラをトレースオン
            procQ.add(new Task(() =>
            {
                GameMainSceneUtils.setCameraTargetPlayer(_scene, GameMainCamera.CAMERA_DISTANCE_TYPE.MIDDLE);
            }));

            var waiter = new TaskSystem.Tasks();
            addLookAtTasks(waiter, scene.cameraCtrl.camera.transform.position);
            procQ.add(waiter);
            fsm.next();
        }
        else
        {
            fsm.setNextState(SEQ.DEAD);
        }
        
        chara.playerDungeon.deleteEffectProc();

        _scene.cockpitCtrl.setStopUpdateCondition(false);
        var res = new TaskSystem();
        res.add(procQ);
        res.add(new LocalSaveTask());
        tasks.add(res);
        fsm.add(tasks);
        return FSMSystem.ACTION.KEEP;
    }

    private FSMSystem.ACTION execExcInfo(TaskFSM fsm)
    {
        // Advances first, so the state is left whether or not an exchange happens.
        fsm.next();
        var pointId = chara.playerDungeon.pointId;
        var entities = scene.unitCtrl.realCtrl.getUnits(pointId);
        var entitiesExistOtherPlayer = new List<GameMainRealPlayerUnit>();
        // Only living units that are GameMainRealPlayerUnit instances on the character's point are
        // passed on; with none, no tasks are added.
        foreach( var entity in entities )
        {
            if( entity.unit.isDead() )
            {
                continue;
            }
            var unit = entity as GameMainRealPlayerUnit;
            if(unit == null)
            {
                continue;
            }
            entitiesExistOtherPlayer.Add(unit);
        }
        if(entitiesExistOtherPlayer.Count <= 0)
        {
            return FSMSystem.ACTION.KEEP;
        }

        var tasks = new TaskSystem.Tasks();
        addExchangeInfoTasks(tasks, entitiesExistOtherPlayer);
        fsm.add(tasks);
        return FSMSystem.ACTION.KEEP;
    }

    private FSMSystem.ACTION execDead(TaskFSM fsm)
    {
        // Pending events are cleared so none fire after the death tasks.
        fsm.setNextState(SEQ.END);

        var tasks = new TaskSystem.Tasks();
        addKillTasks(tasks, true);
        fsm.add(tasks);
        clearInvocationEvent();
        return FSMSystem.ACTION.KEEP;
    }

    private bool addEliminatorTasks(TaskSystem.Tasks tasks)
    {
        // The eliminator, enemy and heritage lookups all use _eventCheckPointId and return false
        // when nothing is found there.
        var eliminator = scene.unitCtrl.eliCtrl.findEliminator(_eventCheckPointId);
        if (eliminator == null)
        {
            return false;
        }
        return eliminator.addEliminatorEventTasks(tasks);
    }

    private bool addEnemyTasks(TaskSystem.Tasks tasks)
    {
        var enemy = scene.unitCtrl.enemyCtrl.findEnemy(_eventCheckPointId);
        if (enemy == null)
        {
            return false;
        }
        return enemy.addEnemyEventTasks(tasks);
    }

    private bool addHeritageTasks(TaskSystem.Tasks tasks)
    {
        var heritage = _scene.heritageCtrl.getHeritage(_eventCheckPointId);
        if (heritage == null)
        {
            return false;
        }

        return heritage.addHeritageEventTasks(tasks);
    }

    private bool addEventTasks(TaskSystem.Tasks tasks)
    {
        // Returns false for no check point, a point without an event, or a missing event parameter
        // or script.
        if(_eventCheckPointId == 0)
        {
            return false;
        }
        var point = _scene.dungeonCtrl.getPoint(_eventCheckPointId);
        if(point.data.isExistsEvent == false)
        {
            return false;
        }
        var eventParam = point.data.eve;
        if(eventParam == null)
        {
            return false;
        }
        var eventScript = point.eve;
        if(eventScript == null)
        {
            return false;
        }

        // OPTIIONタイプは任意実行。ただし、ステップ実行中ならば。
        if (eventParam.m.stopType == AbstractMasterDungeonEvent.STOP_TYPE.OPTION && chara.playerDungeon.step != 0)
        {
            var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
            var dialog = new CommonDialogDoubleButtonParam();
            dialog.titleLabel = eventParam.m.name;
            dialog.contentLabel = masterLocale.get(LocaleDef.DUNGEON.dungeon_event_dialog_msg).msg;
            dialog.rightButton.label = masterLocale.get(LocaleDef.COMMON.a_execute).msg;
            dialog.leftButton.label = masterLocale.get(LocaleDef.COMMON.a_cancel).msg;
            // The choice arrives after this method has returned, so the execute branch pushes its
            // tasks onto _fsm directly. Choosing cancel queues nothing.
            tasks.add(new GameMainDoubleButtonDialogTask(dialog, delegate(GameMainDoubleButtonDialogTask.BUTTON selectedButton)
            {
                if (selectedButton == GameMainDoubleButtonDialogTask.BUTTON.RIGHT)
                {
                    var ts = new TaskSystem.Tasks();
                    ts.add(new Task(()=>
                    {
                        // Running the event ends the steps that were left.
                        chara.playerDungeon.step = 0;
                    }));
                    eventScript.addExecuteTasks(ts, _scene, point, true);
                    pushProcTasks(ts);
                }
                return;
            }));
            return true;
        }
        return eventScript.addExecuteTasks(tasks, _scene, point, true);
    }

    private bool addRouteSelectTasks(TaskSystem.Tasks tasks)
    {
        var taskQ = new TaskQueue();
        // Whether the character is dead is checked when the task runs, not when it is built. Only
        // then are camera input, route selection and the input lock appended to the same queue, so
        // they run after this task.
        taskQ.add(new Task(()=>
        {
            if( chara.isDead() )
            {
                return;
            }

            taskQ.add(new Task(()=>
            {
                _scene.cameraCtrl.isAllowedInput = true;
            }));
            taskQ.add(new GameMainRouteSelectTask(_scene, chara.playerDungeon.effProc.target.routes,  chara.playerDungeon.effProc.target.moveRoute));
            taskQ.add(new Task(()=>
            {
                _scene.cameraCtrl.isAllowedInput = false;
            }));
        }));
        tasks.add(taskQ);
        return true;
    }

    private bool addFearTasks(ITaskHolder tasks, uint pointId = 0)
    {
        // A pointId of zero falls back to _eventCheckPointId; addWarpTasks passes the warp
        // destination instead.
        var checkPointId = _eventCheckPointId;
        if(pointId != 0)
        {
            checkPointId = pointId;
        }
        var point = _scene.dungeonCtrl.getPoint(checkPointId);
        var fearLv = point.data.data.level;
        var fearDamage = point.data.data.getFearDamage(chara.level, chara.hpMax);
        
        // Positive damage adds the FEAR condition with the point's level, plays the damage
        // animation and shows a debuff cut-in with the damage number. Otherwise an existing FEAR
        // condition is removed behind a cure cut-in, and if there is none nothing is queued. It
        // always returns true.
        if(fearDamage > 0)
        {
            AbstractUnit.ConditionParam param = new AbstractUnit.ConditionParam(AbstractUnit.CONDITION.FEAR, new uint[]{fearLv, 1000}, 0);
            var setStateTasks = new TaskSystem.Tasks();
            setStateTasks.add(new Task(()=>
            {
                SingletonBaseWithGameObject<SoundManager>.getInstance().playSE(SoundDef.SE_COMMON.COMMON_041);
            }));
            setStateTasks.add(new Task(()=>
            {
                chara.addTurnContinueEffect(param);
                chara.subHp(fearDamage);
                chara.setCauseOfDeathCondition(AbstractUnit.CONDITION.FEAR);
            }));
            scene.unitCtrl.playerCtrl.addActTasks(setStateTasks, AbstractPlayerController.FLAGED_ANIM.DAMAGE);
            setStateTasks.add(new WaitTimeTask(0.5f));
            addConditionDebuffCutInTasks(tasks, param, fearDamage.ToString(), Color.white, setStateTasks);
        }
        else
        {
            // ダメージ受けないなら恐怖状態に出来る状態にしておく
            if(chara.isCondition(AbstractUnit.CONDITION.FEAR))
            {
                var fear = chara.getConditionParam(AbstractUnit.CONDITION.FEAR);
                List<AbstractUnit.AbstractTurnContinueEffectParam> deltaParams = new List<AbstractUnit.AbstractTurnContinueEffectParam>();
                deltaParams.Add(fear);
                var setStateTasks = new TaskSystem.Tasks();
                setStateTasks.add(new Task(()=>
                {
                    chara.removeCondition(AbstractUnit.CONDITION.FEAR);
                }));
                addConditionCureCutInTasks(tasks, deltaParams, 1000, Color.white, setStateTasks);
            }
        }
        
        return true;
    }

    private bool addParalysisTasks(TaskSystem.Tasks tasks)
    {
        // The paralysis colour is applied while the IMMOTILE animation plays and reset afterwards;
        // the dialog then ends any steps left.
        tasks.add(new Task(()=>
        {
            setColorDelegate(()=>
            {
                return (Color)BattleEffectSupporter.EFFECT_CONDITION_COLOR_TABLE[AbstractUnit.CONDITION.PARALYSIS];
            });
        }));
        addActTasks(tasks, AbstractPlayerController.FLAGED_ANIM.IMMOTILE);
        tasks.add(new Task(()=>
        {
            removeMakingEffects();
        }));
        tasks.add(new Task(()=>
        {
            if (_model != null)
            {
                _model.initSetColorDelegate();
            }
        }));
        var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
        var dialog = new CommonDialogSingleButtonParam();
        dialog.titleLabel = masterLocale.get(LocaleDef.CONDITION.execution_paralysis).msg;
        dialog.contentLabel = masterLocale.get(LocaleDef.CONDITION.execution_paralysis_description).msg;
        dialog.button.label = masterLocale.get(LocaleDef.COMMON.a_decide).msg;
        
        tasks.add(new GameMainWaitDialogTask(dialog, null, true));
        tasks.add(new Task(()=>
        {
            chara.playerDungeon.step = 0;
        }));
        return true;
    }

    private bool addTrailTasks(TaskSystem.Tasks tasks)
    {
        var point = _scene.dungeonCtrl.getPoint(_eventCheckPointId);
        // Returns false when the point has no trail. Otherwise the TRAIL attribute is removed
        // after the JOY animation, so a trail is found only once.
        if (point.data.isTrail == false)
        {
            return false;
        }
        tasks.add(new Task(()=>
        {
            SingletonBaseWithGameObject<SoundManager>.getInstance().playSE(SoundDef.SE_DUNGEON.DUNGEON_083);
        }));
        addActTasks(tasks, AbstractPlayerController.FLAGED_ANIM.JOY);
        tasks.add(new Task(()=>
        {
            point.removeAttr(DungeonPointAttr.TYPE.TRAIL);
        }));
        return true;
    }

    private void pushProcTasks(TaskSystem.Tasks tasks)
    {
        // Adds tasks straight to the running state machine; used from callbacks that fire after
        // the task list has been handed on.
        _fsm.add(tasks);
    }

    private bool addMoveByCardTasks(TaskSystem.Tasks tasks)
    {
        // With no move targets only the event tasks are added; addAllEventTasks runs in both
        // cases.
        if (chara.playerDungeon.effProc != null && chara.playerDungeon.effProc.movePointIds.Count > 0)
        {
            var pointIds = new List<uint>(chara.playerDungeon.effProc.movePointIds);

            // 逃げた道筋を記録
            if (chara.playerDungeon.isBattleEscaping == false)
            {
                // The route is recorded only for ordinary moves, starting from the current point.
                chara.setEscapeRoute(chara.dungeon.pointId, pointIds);
            }

            // 移動前移動後のカードのイベントが起こるポイントが固まっていて移動できない状態
            var conditionEffectPointIds = new List<uint>();
            // The overlay covers the starting point and every target for the whole move and is
            // cleared by the last task in moveTask.
            conditionEffectPointIds.Add(chara.dungeon.pointId);
            conditionEffectPointIds.AddRange(pointIds);
            scene.dungeonCtrl.setEffectPointsWithConditionOnMove(this, conditionEffectPointIds);

            // 移動する前にカメラのターゲットを自キャラにする。
            var moveTask = new TaskQueue();
            moveTask.add(new Task(()=>
            {
                GameMainSceneUtils.followCameraPlayer(_scene, GameMainCamera.CAMERA_DISTANCE_TYPE.MIDDLE);
            }));

            // 常闇マインドの混乱ダイアログ
            if (chara.playerDungeon.cardSelectResult.isConfuse)
            {
                var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
                var dialogParam = new CommonDialogSingleButtonParam();
                dialogParam.titleLabel = masterLocale.get(LocaleDef.COMMON.c_black_mind).msg;
                dialogParam.contentLabel = masterLocale.get(LocaleDef.CONDITION.c_rand_move_description).msg;
                dialogParam.button.label = masterLocale.get(LocaleDef.COMMON.a_decide).msg;
                moveTask.add(new GameMainWaitDialogTask(dialogParam, null, true));
            }

            // 移動タスクを積む
            var moveList = new List<GameMainEntityMoveTask.RoutePoint>();
            var from = _scene.dungeonCtrl.getPoint(chara.dungeon.pointId);
            // 移動するポイントごとにタスクを生成して、連続移動に必要なタスクも生成しておく
            foreach (var pointId in pointIds)
            {
                var toPoint = _scene.dungeonCtrl.getPoint(pointId);
                var oneRoute = GameMainDungeonPoint.createOnePointRoute(from, toPoint, delegate ()
                {
                    onMovePoint(toPoint);
                });
                // 今回の移動先が連続移動じゃないとき
                if (oneRoute.Count <= 0)
                {
                    // 今あるのを移動してワープするタスクを生成する。
                    addMoveTasks(moveTask, moveList, MOVE_TYPE.RUNNING);
                    addWarpTasks(moveTask, toPoint);
                    // 変数の中身はクリアしておく
                    moveList.Clear();
                }
                else
                {
                    // 移動リストが出現したので追加しとく
                    moveList.AddRange(oneRoute);
                }
                // The next hop starts from the previous destination, even after a warp.
                from = toPoint;
            }
            // Runs any collected route that no warp has flushed; this is a no-op when the list is
            // empty.
            addMoveTasks(moveTask, moveList, MOVE_TYPE.RUNNING);
            
            moveTask.add(new Task(()=>
            {
                scene.dungeonCtrl.clearEffectPointsWithConditionOnMove();
            }));
            addMoveConnectTasks(tasks, moveTask);
        }
        addAllEventTasks(tasks);
        return true;
    }

    private bool addMoveConnectTasks(TaskSystem.Tasks tasks, TaskQueue parallelTasks)
    {
        NetworkApiCardUse moveCardUse = null;
        // The card-use request is added only the first time a MOVE card is used in the turn and
        // only when a card exists; it then goes first in the API list, before the move request.
        if (chara.playerDungeon.cardUseCountInTurn[MasterCard.TYPE.MOVE] == 0)
        {
            var selResult = chara.playerDungeon.cardSelectResult;
            var eff = chara.playerDungeon.effProc.card;
            if (eff != null)
            {
                moveCardUse = createCardUseApi(eff, selResult);
            }
        }

        // While the request is pending, step and usedStep hold the last connected values, and
        // success restores the current ones as the new baseline. Example: connected 5/0 and
        // current 3/2 give 5/0 during the request, then 3/2 for both the values and prevConnect.
        var tmpStep = chara.playerDungeon.step;
        var tmpUsedStep = chara.playerDungeon.usedStep;
        chara.playerDungeon.step = chara.playerDungeon.prevConnectStep;
        chara.playerDungeon.usedStep = chara.playerDungeon.prevConnectUsedStep;
        // 移動をApi側に投げる
        var moveApi = new NetworkApiDungeonMove();
        moveApi.pointIds = chara.playerDungeon.effProc.movePointIds;
        moveApi.isEscape = chara.playerDungeon.isBattleEscaping;
        moveApi.successConnectCallback = delegate (NetworkRequest req, NetworkResponse res)
        {
            chara.playerDungeon.step = tmpStep;
            chara.playerDungeon.usedStep = tmpUsedStep;
            chara.playerDungeon.prevConnectStep = tmpStep;
            chara.playerDungeon.prevConnectUsedStep = tmpUsedStep;
            chara.playerDungeon.actionCounterInDungeon.commitTmpCount(ActionCounter.TYPE.MOVE_STEP);
        };
        if (moveCardUse == null)
        {
            GameMainSceneUtils.addNetworkApiAndLocalSaveTasks(tasks, moveApi, parallelTasks);
        }
        else
        {
            var apiList = new List<AbstractNetworkApi>();
            apiList.Add(moveCardUse);
            apiList.Add(moveApi);
            GameMainSceneUtils.addNetworkApiAndLocalSaveTasks(tasks, apiList, parallelTasks);
        }
        return true;
    }

    // EVENTタイプイベントの発火(ここに来るときはすでに、コネクション終わってる、ステップ切り詰めてる)
    private bool addAllEventTasks(TaskSystem.Tasks tasks)
    {
        // Handles the highest-priority pending event, drops its bit even if its handler added
        // nothing, and returns. Only when no bit is set are the events cleared and
        // _eventCheckPointId reset; it always returns true.
        if (isInvocateEvent(EVENT.ELIMINATOR))
        {
            addEliminatorTasks(tasks);
            _invocationEvents.drop(EVENT.ELIMINATOR);
            return true;
        }
        if(isInvocateEvent(EVENT.FEAR))
        {
            addFearTasks(tasks);
            _invocationEvents.drop(EVENT.FEAR);
            return true;
        }
        else if (isInvocateEvent(EVENT.PARALYSIS))
        {
            addParalysisTasks(tasks);
            _invocationEvents.drop(EVENT.PARALYSIS);
            return true;
        }
        else if (isInvocateEvent(EVENT.POINT_EVENT))
        {
            // 入ったポイントのイベント
            addEventTasks(tasks);
            _invocationEvents.drop(EVENT.POINT_EVENT);
            return true;
        }
        else if (isInvocateEvent(EVENT.ENEMY))
        {
            // 移動ポイントの他のプレイヤーのキャラクターを見つける
            addEnemyTasks(tasks);
            _invocationEvents.drop(EVENT.ENEMY);
            return true;
        }
        else if (isInvocateEvent(EVENT.HERITAGE))
        {
            // 移動ポイントに遺産を見つける
            addHeritageTasks(tasks);
            _invocationEvents.drop(EVENT.HERITAGE);
            return true;
        }
        else if (isInvocateEvent(EVENT.TRAIL))
        {
            // 移動ポイントに誰かの痕跡を見つける
            addTrailTasks(tasks);
            _invocationEvents.drop(EVENT.TRAIL);
            return true;
        }
        else if (isInvocateEvent(EVENT.ROUTE_SELECT))
        {
            // 現在いるポイントが入る道を選ぶ
            addRouteSelectTasks(tasks);
            _invocationEvents.drop(EVENT.ROUTE_SELECT);
            return true;
        }
        // 他は全部処理したから最後に来たときにFSMから消す。
        clearInvocationEvent();
        _eventCheckPointId = 0;
        return true;
    }

    /// <summary>
    /// The three cut-in helpers differ only in the prefab name; preEmit configures the cut-in and
    /// amongTasks is passed through to addCutInTasks.
    /// </summary>
    private bool addDebuffConditionCutInTasks(ITaskHolder tasks,
                                              System.Action<AbstractConditionCutIn> preEmit,
                                              TaskSystem.Tasks amongTasks)
    {

        return GameMainSceneUtils.addCutInTasks(tasks, scene, "ConditionCutInDebuff", preEmit, amongTasks);
    }

    private bool addBuffConditionCutInTasks(ITaskHolder tasks,
                                            System.Action<AbstractConditionCutIn> preEmit,
                                            TaskSystem.Tasks amongTasks)
    {
        return GameMainSceneUtils.addCutInTasks(tasks, scene, "ConditionCutInBuff", preEmit, amongTasks);
    }

    private bool addConditionCureCutInTasks(ITaskHolder tasks,
                                            System.Action<AbstractConditionCutIn> preEmit,
                                            TaskSystem.Tasks amongTasks)
    {
        return GameMainSceneUtils.addCutInTasks(tasks, scene, "ConditionDecreaseCutIn", preEmit, amongTasks);
    }

    /// <summary>
    /// Called for each point reached on an ordinary move. While the character is afraid, that
    /// point's fear damage is subtracted and recorded as the cause of death; the condition itself
    /// is not changed.
    /// </summary>
    private void updateConditionByMovePoint(GameMainDungeonPoint point)
    {
        if(chara.isCondition(AbstractUnit.CONDITION.FEAR))
        {
            var fearDamage = point.data.data.getFearDamage(chara.level, chara.hpMax);
            if(fearDamage > 0)
            {
                chara.subHp(fearDamage);
                chara.setCauseOfDeathCondition(AbstractUnit.CONDITION.FEAR);
            }
        }
    }

    private bool addPointWarpTasks(ITaskHolder tasks, GameMainDungeonPoint point)
    {
        // onMovePoint updates point state before the object is placed at the point's local
        // position under playerObjRoot, and the character then turns toward the camera.
        tasks.add(new Task(()=>
        {
            onMovePoint(point);
            obj.transform.parent = _scene.playerObjRoot.transform;
            obj.transform.localPosition = point.data.data.pos;
        }));
        addLookAtTasks(tasks, scene.cameraCtrl.camera.transform.position);
        return true;
    }

    /// <summary>
    /// The card's slot is found while the request is being built and thrown away only after
    /// success. A MOVE card also marks the move card-use connection state.
    /// </summary>
    private NetworkApiCardUse createCardUseApi(Card card, AbstractCardSelect.Result selectResult)
    {
        var posCard = chara.findPosCard(card);

        var res = new NetworkApiCardUse();
        res.card = card;
        res.target = chara.playerDungeon.effProc.target;
        res.groupNo = selectResult.groupNo;
        res.successConnectCallback = delegate (NetworkRequest req, NetworkResponse response)
        {
            if (card.m.type == MasterCard.TYPE.MOVE)
            {
                chara.playerDungeon.setAlreadyConnect(PlayerDungeonPlay.SCENE_CONNECT_STATE.MOVE_CARD_USE);
            }

            if (posCard != null)
            {
                chara.throwCard(posCard, true);
            }

            // 持続ターンのあるカードは一回分の木表示をもう打ち止めにする。
            if (!card.m.continuous)
            {
                chara.playerDungeon.incCardUseCountInTurn(card.m.type);
            }
        };
        return res;
    }
}
