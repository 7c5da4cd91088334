/*
 * Runs the dungeon's eliminator units through a small task-driven state machine. Entering LOADING
 * rebuilds the units for the mission saved as in progress. Each addEventTasks call moves the
 * machine to UPDATE, which brings the units in line with the current mission and submission.
 * ACTION then queues each unit's process tasks and returns to IDLE. Units live in _eliminators,
 * keyed by appear ID, and are mirrored into the player's dungeon save data so a recreated unit
 * takes its saved state. Result screens, start dialogs and warnings are queued as tasks, and the
 * player's processing mission and submission uids record what has already been shown.
 */
using System.Collections.Generic;
using DungeonPointAttrDef = DungeonPointAttr.TYPE;
using ItemResultDef = Treasure.TYPE;

public class GameMainEliminator : IGameMainController, IGameMainUnitController {
    private enum SEQ {
        LOADING,
        IDLE,
        UPDATE,
        ACTION,
    }

    /// <summary>
    /// First uid handed to a family unit, restored whenever all units vanish.
    /// </summary>
    private const uint START_FAMILY_UID = 1;

    GameMainScene _scene;
    IHandle _cutInHdl;
    /// <summary>
    /// Live units keyed by the eliminator's appear ID; createUnit uses the key to skip duplicates.
    /// </summary>
    Dictionary<uint, GameMainEliminatorUnit> _eliminators = new Dictionary<uint, GameMainEliminatorUnit>();
    /// <summary>
    /// Cleared by addEventTasks and set by entryUpdate, so the event task can tell a finished
    /// update cycle from the IDLE state it starts in.
    /// </summary>
    bool _isProcessStart;
    TaskFSM _taskFsm = new TaskFSM();
    /// <summary>
    /// Next uid for a family eliminator, incremented per family member created.
    /// </summary>
    uint _familyUid = START_FAMILY_UID;

    public GameMainEliminator() {
        // IDLE has no state object, so the machine rests there until addEventTasks requests
        // UPDATE; ACTION explicitly sets IDLE again, closing the cycle.
        _taskFsm.init(new Dictionary<SEQ, FSMState> {
            {SEQ.LOADING, new FSMState(entryLoading, execWaitQToNext, null)},
            {SEQ.IDLE, null},
            {SEQ.UPDATE, new FSMState(entryUpdate, execWaitQToNext, null)},
            {SEQ.ACTION, new FSMState(entryAction, execWaitQToIdle, null)},
        });
    }

    public GameMainScene scene { get { return _scene; } }

    public void init(GameMainScene scene) {
        _scene = scene;
    }

    public void update() {
        _taskFsm.execute();
    }

    public void destroy() {
        // The cut-in handle is only set by a mission failure cut-in; it is stopped here so the
        // effect does not outlive this controller.
        var effMgr = EffectManager.getInstance();
        if (null != effMgr && null != _cutInHdl) {
            effMgr.stop(_cutInHdl);
            _cutInHdl = null;
        }

        // Destroys the units but leaves the player's saved eliminator list untouched, so the units
        // can be restored by a later load.
        foreach (var pair in _eliminators) {
            pair.Value.destroy();
        }
        _eliminators.Clear();
    }

    public bool isFinishedLoading() {
        // With no units loading counts as done; otherwise every unit must report isLoaded.
        if (0 < _eliminators.Count) {
            if (!isFinishedLoadingUnits()) {
                return false;
            }
        }

        return true;
    }

    public void onLoaded() {
    }

    /// <summary>
    /// A pointId of 0 matches every unit; any other value keeps only units standing on that point.
    /// </summary>
    public List<ISceneUnit> getUnits(uint pointId = 0) {
        var units = new List<ISceneUnit>();
        foreach (var pair in _eliminators) {
            var data = pair.Value.unit as Eliminator;
            if (0 == pointId || data.pointId == pointId) {
                units.Add(pair.Value);
            }
        }
        return units;
    }

    public GameMainEliminatorUnit getEliminator(uint appearId) {
        return (_eliminators.ContainsKey(appearId)) ? _eliminators[appearId] : null;
    }

    /// <summary>
    /// Queues the seal loop effects first, then a task whose start requests UPDATE and which
    /// finishes once the cycle UPDATE, ACTION, IDLE has completed.
    /// </summary>
    public bool addEventTasks(ITaskHolder tasks) {
        addEffectTasks(tasks);

        _isProcessStart = false;
        tasks.add(new Task(
            () => {
                _taskFsm.setNextState(SEQ.UPDATE);
            },
            () => {
                // Checking IDLE alone would finish at once, because the state is still IDLE right
                // after setNextState; _isProcessStart is only true once entryUpdate has actually
                // run.
                var isFinished = (_taskFsm.getCurState<SEQ>() == SEQ.IDLE && _isProcessStart);
                return (isFinished) ? TaskSystem.RESULT.FINISHED : TaskSystem.RESULT.CONTINUE;
            }
        ));
        return true;
    }

    public bool isExistEliminator(uint pointId) {
        foreach (var pair in _eliminators) {
            var data = pair.Value.unit as Eliminator;
            if (null == data) {
                continue;
            }

            if (data.pointId == pointId) {
                return true;
            }
        }
        return false;
    }

    public GameMainEliminatorUnit findEliminator(uint pointId) {
        foreach (var pair in _eliminators) {
            var data = pair.Value.unit as Eliminator;
            if (null == data) {
                continue;
            }

            if (data.pointId == pointId) {
                return pair.Value;
            }
        }
        return null;
    }

    public Dictionary<uint, GameMainEliminatorUnit> getAllEliminators() {
        return _eliminators;
    }

    /// <summary>
    /// Same point filter as getUnits: 0 accepts any point, and units whose data is not an
    /// Eliminator are skipped.
    /// </summary>
    public List<GameMainEliminatorUnit> getEliminatorsWithForm(Eliminator.FORM form, uint pointId = 0) {
        var list = new List<GameMainEliminatorUnit>();

        foreach (var pair in _eliminators) {
            var eliminator = pair.Value.unit as Eliminator;
            if (null == eliminator) {
                continue;
            }

            if (eliminator.form != form) {
                continue;
            }

            if (0 != pointId && eliminator.pointId != pointId) {
                continue;
            }

            list.Add(pair.Value);
        }

        return list;
    }

    /// <summary>
    /// Each unit's blow tasks are grouped in one TaskSystem added as a single entry; units whose
    /// addBlowTasks returns false add nothing, and the method always returns true.
    /// </summary>
    public bool addBlowAllEliminatorsTasks(TaskSystem.Tasks tasks) {
        var allEliminatorsBlowTask = new TaskSystem(null, null);
        foreach (var pair in _eliminators) {
            var tmpTasks = new TaskSystem.Tasks();
            if (!pair.Value.addBlowTasks(tmpTasks)) {
                continue;
            }

            allEliminatorsBlowTask.add(tmpTasks);
        }
        tasks.Add(allEliminatorsBlowTask);

        return true;
    }

    public void updateByTurnEnd() {
        foreach (var pair in _eliminators) {
            pair.Value.updateByTurnEnd();
        }
    }

    //! 初期状態.
    void entryLoading(TaskFSM fsm) {
        // ロードを待ってから更新を開始したいので、entryで行う.
        var character = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter();
        // A zero processing mission uid means no mission was in progress, so no units are created.
        if (0 != character.playerDungeon.processingMissionUid) {
            var dungeon = SingletonBase<DataManager>.getInstance().dungeon.get(character.dungeon.dungeonId);
            var mission = dungeon.getMission(character.playerDungeon.processingMissionUid);
            createUnits(mission);
        }
    }

    //! 更新待機中.
    void entryUpdate(TaskFSM fsm) {
        var updateEliminatorsTasks = new TaskSystem.Tasks();

        // Marks that this cycle has begun, which is what lets the task from addEventTasks finish
        // on the next IDLE.
        _isProcessStart = true;

        //! エリミネータの更新.
        foreach (var pair in _eliminators) {
            pair.Value.updateByTurn();
        }

        var character = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter();
        var firstMission = character.getPlayingDungeon().getCurrentMission();
        // With no current mission, or one already cleared or failed, all units vanish, the
        // encounter result is queued, and the processing uids and warning flag reset so the next
        // mission starts fresh.
        if (null == firstMission ||
            firstMission.state == AbstractMission.STATE.CLEAR ||
            firstMission.state == AbstractMission.STATE.FAILED) {
            addVanishEliminatorTasks(updateEliminatorsTasks);
            addEncounterMissionResultTasks(updateEliminatorsTasks);
            character.playerDungeon.processingMissionUid = 0;
            character.playerDungeon.processingSubMissionUid = 0;
            character.playerDungeon.isDispWarning = false;
            fsm.add(updateEliminatorsTasks);
            return;
        }
        var firstSubMission = firstMission.getCurrentSubMission();
        if (null != firstSubMission) {
            // A submission that is no longer in progress ends its units. The mission uid stays
            // recorded so units are not recreated for the same mission, while the submission uid
            // resets so the next submission shows its start message.
            if (firstSubMission.state != AbstractMission.STATE.PROGRESS) {
                addVanishEliminatorTasks(updateEliminatorsTasks);
                addEncounterMissionResultTasks(updateEliminatorsTasks);
                character.playerDungeon.processingMissionUid = firstMission.uid;
                character.playerDungeon.processingSubMissionUid = 0;
                fsm.add(updateEliminatorsTasks);
                return;
            }
        }

        //! ミッションに応じたエリミネータの再生成.
        if (character.playerDungeon.processingMissionUid != firstMission.uid) {
            addVanishEliminatorTasks(updateEliminatorsTasks);
            addEncounterMissionResultTasks(updateEliminatorsTasks);
            createUnits(firstMission);
            character.playerDungeon.processingMissionUid = firstMission.uid;
            character.playerDungeon.processingSubMissionUid = 0;
            addWaitLoadingTasks(updateEliminatorsTasks);
        }

        var eliminatorsNoticed = new List<GameMainEliminatorUnit>();
        var eliminatorsNoNotice = new List<GameMainEliminatorUnit>();
        // Units allowing notice go to the warning list. NOTICE-form units that do not allow it get
        // their update tasks now and count toward the start message check.
        foreach (var pair in _eliminators) {
            var unit = pair.Value;
            var data = unit.data;
            if (unit.enableNotice()) {
                eliminatorsNoticed.Add(unit);
            } else if (data.form == Eliminator.FORM.NOTICE) {
                unit.addUpdateTasks(updateEliminatorsTasks, firstSubMission);
                eliminatorsNoNotice.Add(unit);
            }
        }
        if (0 < eliminatorsNoticed.Count) {
            // isDispWarning limits the warning sound and screen effect to once until a mission or
            // submission ends and clears the flag.
            if (!character.playerDungeon.isDispWarning) {
                character.playerDungeon.isDispWarning = true;
                // 警告音.
                updateEliminatorsTasks.Add(new Task(() => {
                    SoundManager.getInstance().playSE(SoundDef.SE_COMMON.TACTICS_POINT_ERROR);
                }));
                updateEliminatorsTasks.Add(new ScreenEffectTask(PathDef.PACK_TYPE.EN_DUNGEON_EFFECT, "Warning", _scene.eliObjRoot.transform));
            }
            foreach (var unit in eliminatorsNoticed) {
                unit.addUpdateTasks(updateEliminatorsTasks, firstSubMission);
            }
        }

        // ミッション開始メッセージ.
        if (null != firstSubMission &&
            character.playerDungeon.processingSubMissionUid != firstSubMission.uid &&
            0 < eliminatorsNoNotice.Count) {
            character.playerDungeon.processingSubMissionUid = firstSubMission.uid;
            addUpdateEliminatorTasks(updateEliminatorsTasks, firstSubMission);

            // Hero dungeons get the trail clearing and update tasks but no mission start dialog.
            if (!SingletonBase<DataManager>.getInstance().masterDungeonRequire.isHeroDungeon(character.dungeon.dungeonId)) {
                addSubMissionDialogTasks(updateEliminatorsTasks, firstMission, firstSubMission);
            }

            // Enables the result screens: addSubMissionResultTasks shows nothing until a start has
            // been flagged here.
            character.playerDungeon.isDispStartMission = true;
        }

        fsm.add(updateEliminatorsTasks);
    }

    //! アクション待機中.
    void entryAction(TaskFSM fsm) {
        var processEliminatorsTasks = new TaskSystem.Tasks();
        foreach (var pair in _eliminators) {
            pair.Value.addProcessTasks(processEliminatorsTasks);
        }

        fsm.add(processEliminatorsTasks);
    }

    /// <summary>
    /// Used by LOADING and UPDATE to advance with fsm.next(), while ACTION uses execWaitQToIdle to
    /// return to IDLE explicitly.
    /// </summary>
    FSMSystem.ACTION execWaitQToNext(TaskFSM fsm) {
        fsm.next();
        return FSMSystem.ACTION.CONTINUE;
    }

    FSMSystem.ACTION execWaitQToIdle(TaskFSM fsm) {
        fsm.setNextState(SEQ.IDLE);
        return FSMSystem.ACTION.CONTINUE;
    }

    /// <summary>
    /// Results come from the encounter mission and submission uids stored on the player, not from
    /// the units, so they are queued even after vanish has cleared the units.
    /// </summary>
    bool addEncounterMissionResultTasks(TaskSystem.Tasks tasks) {
        var character = _scene.unitCtrl.playerCtrl.chara;
        if (0 != character.playerDungeon.encounterMissionUid) {
            var mission = character.getPlayingDungeon().getMission(character.playerDungeon.encounterMissionUid);
            if (null != mission) {
                return addSubMissionResultTasks(tasks, mission, mission.findSubMission(character.playerDungeon.encounterSubMissionUid));
            }
        }
        return false;
    }

    /// <summary>
    /// Only the mission's base eliminator is created directly; its family members come from
    /// createUnit's recursion.
    /// </summary>
    void createUnits(Mission mission) {
        if (null == mission) {
            return;
        }
        var baseEliminator = mission.eliminator;
        createUnit(baseEliminator);
    }

    void createUnit(Eliminator eliminator) {
        if (null == eliminator) {
            return;
        }

        var character = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter();
        var dungeonPlay = character.playerDungeon;
        var savedEliminators = dungeonPlay.saveEliminators;

        // An appear ID already present is ignored, so repeated calls for the same mission do not
        // duplicate units.
        if (!_eliminators.ContainsKey(eliminator.appearId)) {
            //! アクションが保存されていたらセーブデータに合わせる.
            if (savedEliminators.ContainsKey(eliminator.appearId)) {
                // A serialize and deserialize round trip copies the saved local state, such as
                // stored actions, onto the fresh eliminator before its unit is built.
                var serialized = new Dictionary<string, object>();
                savedEliminators[eliminator.appearId].serializeLocalSave(serialized);
                eliminator.deserializeLocalSave(serialized);
            }

            // NOTE: 同じIDのエリミネータが存在しないならば、新規登場なのでユニットを生成する.
            var unit = new GameMainEliminatorUnit(eliminator, _scene);
            _eliminators.Add(eliminator.appearId, unit);
            dungeonPlay.addSaveEliminator(eliminator);

            // 取り巻き系エリミネータを登場させる.
            if (!eliminator.isFamily) {
                MasterEnemyDriver meDriver = DataManager.getInstance().masterEnemy;
                var familyIds = eliminator.mEliminator.familyIds;
                foreach (var familyId in familyIds) {
                    var mEliminator = meDriver.get(familyId) as MasterEliminator;
                    if (null != mEliminator) {
                        var family = new Eliminator(_familyUid, mEliminator);
                        _familyUid++;
                        family.parentAppearId = eliminator.appearId;
                        createUnit(family);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A null submission adds nothing and returns false. Otherwise it queues the pre-encounter
    /// tutorial, the start sound and effect, and a dialog that waits on the mission info plus one
    /// queued navigator message.
    /// </summary>
    bool addSubMissionDialogTasks(TaskSystem.Tasks tasks, Mission mission, SubMission subMission) {
        if (null == subMission) {
            return false;
        }

        _scene.tutorial.addTutorialEventTasks(tasks, TutorialDef.LOCATION.GAME_MAIN, TutorialDef.TIMING.ENCOUNTER_ELIMINATOR_BEFORE);

        tasks.Add(new Task(() => {
            SoundManager.getInstance().playSE(SoundDef.SE_COMMON.TACTICS_START);
        }));
        tasks.Add(new ScreenEffectTask(PathDef.PACK_TYPE.EN_DUNGEON_EFFECT, "MissionStart", _scene.eliObjRoot.transform));

        var param = new MissionDialogParam(mission, subMission);
        var data = DataManager.getInstance();
        var locale = data.masterLocale;
        var rankerData = data.masterExRanker.get(3);
        var messageParam = new MessageWindowParam();
        var messageData = new MessageParam();
        messageData.contentString = locale.get(LocaleDef.ELIMINATOR.advice_first).msg;
        messageData.name = rankerData.name;
        messageData.faceSpriteName = "ex_03_navi_00";
        messageData.voice = "eliz/eliz_106.akb";
        messageParam.messageParamQueue.Enqueue(messageData);
        tasks.Add(new GameMainWaitDialogTask(param, messageParam));
        return true;
    }

    bool addSubMissionResultTasks(TaskSystem.Tasks tasks, Mission mission, SubMission subMission) {
        if (null == subMission) {
            return false;
        }

        var character = _scene.unitCtrl.playerCtrl.chara;
        // Result screens only follow a start message, and the flag is cleared below once an exit
        // request is queued, so each start yields at most one result.
        if (!character.playerDungeon.isDispStartMission) {
            return false;
        }

        // This BGM task is queued before the state check, so it stays in the list even when NONE
        // or PROGRESS returns false.
        tasks.Add(new Task(() => {
            _scene.playBgmByEliminator();
        }));

        NetworkApiDungeonExitMission networkApiDungeonExitMission = null;
        switch (subMission.state) {
            case AbstractMission.STATE.NONE:
            case AbstractMission.STATE.PROGRESS:
                return false;

            case AbstractMission.STATE.CLEAR:
                //! ミッションクリアタスク.
                if (!SingletonBase<DataManager>.getInstance().masterDungeonRequire.isHeroDungeon(character.dungeon.dungeonId)) {
                    addMissionClearTasks(tasks, mission, subMission);

                    var rewardCount = DataManager.getInstance().masterMission.getRewardCount(mission.m.missionId, subMission.m.subMissionId);
                    // The reward notice appears only for a submission with rewards and when
                    // isEntryEncounterMission is false.
                    if (0 < rewardCount && !character.playerDungeon.isEntryEncounterMission) {
                        var locale = SingletonBase<DataManager>.getInstance().masterLocale;
                        var param = new CommonDialogSingleButtonParam();
                        param.titleLabel = locale.get(LocaleDef.ELIMINATOR.msg_reward_title).msg;
                        param.contentLabel = locale.get(LocaleDef.ELIMINATOR.msg_reward_get).msg;
                        param.button.label = locale.get(LocaleDef.COMMON.result_confirm_item_result_ok).msg;
                        tasks.Add(new GameMainWaitDialogTask(param, null, true));
                    }
                }
                networkApiDungeonExitMission = new NetworkApiDungeonExitMission();
                break;

            case AbstractMission.STATE.FAILED:
                //! ミッション失敗タスク.
                addMissionFailedTasks(tasks, subMission);
                networkApiDungeonExitMission = new NetworkApiDungeonExitMission();
                break;

            default:
                Sys.assert(false, "unknown sub mission state.");
                break;
        }

        if (null != networkApiDungeonExitMission) {
            tasks.Add(new NetworkApiTask(networkApiDungeonExitMission));
            character.playerDungeon.isDispStartMission = false;
        }
        return true;
    }

    /// <summary>
    /// Queues the failure cut-in with the submission's failure text and a wait of 0.1 × 17 = 1.7
    /// inside it. The handle callback stores the cut-in in _cutInHdl so destroy can stop it.
    /// </summary>
    bool addMissionFailedTasks(TaskSystem.Tasks tasks, SubMission subMission) {
        var failTasks = tasks;

        var cutInName = "MissionFailure";
        System.Action<MissionFailureCutIn> initializer = (cutIn) => cutIn.setDesc(subMission.m.failedDesc);
        var waitDictTasks = new TaskSystem.Tasks();
        waitDictTasks.Add(new WaitTimeTask(0.1f * 17f, null));
        GameMainSceneUtils.addCutInTasks(failTasks, _scene, cutInName,
            initializer,
            waitDictTasks,
            null,
            (hdl) => _cutInHdl = hdl
        );
        return true;
    }

    bool addMissionClearTasks(TaskSystem.Tasks tasks, Mission mission, SubMission subMission) {
        tasks.Add(new Task(() => {
            SoundManager.getInstance().playSE(SoundDef.SE_COMMON.TACTICS_MISSION_COMPLETE);
        }));
        tasks.Add(new ScreenEffectTask(PathDef.PACK_TYPE.EN_DUNGEON_EFFECT, "MissionClearTop", _scene.eliObjRoot.transform));

        var data = DataManager.getInstance();
        var subMissionDetail = data.masterMission.getSubMission(mission.m.missionId, subMission.m.subMissionId);

        // The top ranker dialog appears only when the submission has at least one top ranker.
        if (0 < subMission.topRankers.Count) {
            var param = new MissionClearTopRankerDialogParam(subMission);
            tasks.Add(new GameMainWaitDialogTask(param));
        }

        var num = 0;
        var rewardDetail = data.masterMission.getMissionRewardDetail(subMissionDetail.rewardDetailId);
        // The reward row is chosen from the player's encounter submission reward value; a
        // resulting ID of 0 means no bonus dialog.
        var rewardId = rewardDetail.getRewardId(_scene.unitCtrl.playerCtrl.chara.playerDungeon.encounterSubMissionRewardValue);
        if (0 != rewardId) {
            var rewardDetailSub = data.masterMission.getMissionReward(rewardId);
            // Counts the reward slots, at most five, up to the first slot whose type is NONE and
            // whose id and count are both 0. Slots set, set, empty give num 2. A slot with type
            // NONE but a nonzero id still counts.
            for (uint index = 0; index < 5; ++index) {
                if (ItemResultDef.NONE == rewardDetailSub.rewardTypes[index] &&
                    0 == rewardDetailSub.rewardIds[index] &&
                    0 == rewardDetailSub.rewardCounts[index]) {
                    break;
                }
                ++num;
            }
        }
        if (0 < num) {
            var param = new MissionClearBonusDialogParam(mission, subMission);
            tasks.Add(new GameMainWaitDialogTask(param));
        }

        return true;
    }

    /// <summary>
    /// Vanish tasks are built from the current units before the dictionary is cleared. The saved
    /// eliminator list is cleared and family uids restart at 1, so a later createUnit starts clean.
    /// </summary>
    bool addVanishEliminatorTasks(TaskSystem.Tasks tasks) {
        foreach (var pair in _eliminators) {
            pair.Value.addVanishTasks(tasks);
        }
        _eliminators.Clear();
        _scene.unitCtrl.playerCtrl.chara.playerDungeon.clearSaveEliminators();
        _familyUid = START_FAMILY_UID;

        return true;
    }

    bool addUpdateEliminatorTasks(TaskSystem.Tasks tasks, SubMission subMission) {
        // Trail marks are removed from every dungeon point before the units queue their appearance
        // updates.
        _scene.dungeonCtrl.actAllPoints((point)=>{
            point.removeAttr(DungeonPointAttrDef.TRAIL);
        });
        // 出現可能エリミネータ出現登場エフェクトを再生.
        foreach (var pair in _eliminators) {
            pair.Value.addUpdateTasks(tasks, subMission);
        }
        return true;
    }

    bool addEffectTasks(ITaskHolder tasks) {
        // 封印済みのエフェクト.
        foreach (var pair in _eliminators) {
            pair.Value.addSealEffectLoopTasks(tasks);
        }

        return true;
    }

    bool addWaitLoadingTasks(TaskSystem.Tasks tasks) {
        // No start action; the task polls each frame and finishes once every unit reports
        // isLoaded, at once if there are none.
        tasks.Add(new Task(null, ()=>{
            if (!isFinishedLoadingUnits()) {
                return TaskSystem.RESULT.CONTINUE;
            }

            return TaskSystem.RESULT.FINISHED;
        }));
        return true;
    }

    bool isFinishedLoadingUnits() {
        foreach (var pair in _eliminators) {
            if (!pair.Value.isLoaded) {
                return false;
            }
        }
        return true;
    }
}
