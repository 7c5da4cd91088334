/*
 * Drives one treasure-box event in a dungeon: it loads the box model and its broken variant, swaps
 * or animates them when the event is disabled, and builds the task chains that run when the player
 * reaches the box. addPreTasks snapshots the character's temporary cards and sends a reward-update
 * request. addExecTasks then turns the player toward the box and queues one of three nested
 * state-machine tasks, chosen by the box type. Those tasks show dialogs, call the server and call
 * back into the outer instance through delegates to queue walking, opening, reward and walk-back
 * steps. The card snapshot taken in addPreTasks is what later lets a card reward show only the
 * cards that are new.
 */
using System.Collections.Generic;
using UnityEngine;
using Tasks = TaskSystem.Tasks;
using RESULT = TaskSystem.RESULT;

public class GameMainDungeonEventTreasureBox : AbstractGameMainDungeonEventModel
{
    protected DungeonEventTreasureBox tbData { get { return data as DungeonEventTreasureBox; } }
    /// <summary>
    /// When the box is broken and has a non-empty broken resource, both this and disableModelPath
    /// return that broken resource; otherwise this falls back to the normal resource.
    /// </summary>
    protected override string enableModelPath {
        get {
            // アクティブとなるモデルのPATH
            if (tbData.isBreaked && !string.IsNullOrEmpty(tbData.treasureBox.m.breakResource)) {
                return tbData.treasureBox.m.breakResource;
            }
            else {
                return tbData.treasureBox.m.resource;
            }
        }
    }
    /// <summary>
    /// Returns null unless the box is broken and has a broken resource.
    /// </summary>
    protected override string disableModelPath {
        get {
            // バラバラのモデルのPATH
            if (tbData.isBreaked && !string.IsNullOrEmpty(tbData.treasureBox.m.breakResource)) {
                return tbData.treasureBox.m.breakResource;
            }
            else {
                return null;
            }
        }
    }

    /// <summary>
    /// Indexed by the integer value of DungeonPoint.ModelParam.TYPE in getObjOffset, so entry i is
    /// the box offset from the point for model type i. For example, type value 1 places the box at
    /// point + (-150, 0, 150).
    /// </summary>
    private static readonly Vector3[] OBJ_POS_OFFSETS
        = new Vector3[]{ new Vector3(-50f, 0f, 50f),    new Vector3(-150f, 0f, 150f),    new Vector3(-450f, 0f, 450f) };
    /// <summary>
    /// Stand-off distance used by the locked-box approach, which stops farther from the box than
    /// DIST_FROM_OBJ.
    /// </summary>
    private const float DIST_FROM_OBJ_FAR = 200f;
    /// <summary>
    /// Stand-off distance for the final approach. With the box at (-50, 0, 50) from a player at the
    /// origin, the unit direction is about (-0.707, 0, 0.707), so the player stops near (34.9, 0,
    /// -34.9).
    /// </summary>
    private const float DIST_FROM_OBJ = 120f;
    /// <summary>
    /// Yaw in degrees returned by getObjRot and used for the effect rotation.
    /// </summary>
    private const float OBJ_ROT = 135f;

    /// <summary>
    /// UIDs of the temporary cards the character held before the reward request.
    /// addTreasureGetTasks subtracts them to find newly gained cards. This method only appends to
    /// the list.
    /// </summary>
    private List<uint> _preUidList = new List<uint>();

    public GameMainDungeonEventTreasureBox( DungeonEventTreasureBox eveData) : base(eveData)
    {
        // Keeps getObjOffset's array lookup in range, provided the enum values run contiguously
        // from zero.
        Sys.assert(OBJ_POS_OFFSETS.Length == EnumExtension.Length<DungeonPoint.ModelParam.TYPE>(), "OBJ_POS_OFFSETS count is invalid.");
    }

    /// <summary>
    /// Builds effect placement from the same offset and 135-degree yaw used for the box, with unit
    /// scale.
    /// </summary>
    public AbstractEffect.Param getObjectEffectOffset(DungeonPoint point) {
        return new AbstractEffect.Param(getObjOffset(point),new Vector3(0f,getObjRot(),0f), Vector3.one, string.Empty);
    }

    /// <summary>
    /// Starts two independent async loads: the normal model and the broken model. Each callback
    /// sets its own flag and checks the other's. Whichever finishes second sets _isLoaded and
    /// invokes onLoaded, so onLoaded fires once, after both loads complete.
    /// </summary>
    public override void load(System.Action onLoaded=null) {
        ResourceManager rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
        _modelHdl = rm.loadAsync<GameObject>( PathDef.TYPE.EFFECT, tbData.treasureBox.m.resource, delegate (GameObject go) {
            _isModelLoaded = true;
            if (_isDisableModelLoaded) {
                _isLoaded = true;
                if (onLoaded != null) { onLoaded(); }
            }
        }, ResourceManager.IMPORTANCE.MINIMUM, NetworkRequest.PRIORITY.HIGH);

        _disableModelHdl = rm.loadAsync<GameObject>(PathDef.TYPE.EFFECT, tbData.treasureBox.m.breakResource, delegate (GameObject go) {
            _isDisableModelLoaded = true;
            if (_isModelLoaded) {
                _isLoaded = true;
                if (onLoaded != null) { onLoaded(); }
            }
        }, ResourceManager.IMPORTANCE.MINIMUM, NetworkRequest.PRIORITY.HIGH);
    }


    /// <summary>
    /// An intact box keeps its current model and plays "open_loop". A broken box swaps the model's
    /// object to the preloaded broken resource.
    /// </summary>
    protected override void onDisable(Transform parent)
    {
        if (!tbData.isBreaked)
        {
            if (_model != null)
            {
                _model.playAnim("open_loop");
            }
        }
        else
        {
            // No broken-model handle means nothing to swap, so this returns quietly. A handle
            // whose resource is missing is reported as an error instead.
            if (_disableModelHdl == null) { return; }
            ResourceManager rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
            GameObject go = rm.getResource<GameObject>(_disableModelHdl);
            if (go == null)
            {
                SingletonBase<ErrorManager>.getInstance().error(ErrorManager.ERROR.PLEASE_CALL_DEVELOPER);
                return;
            }
            _model.changeObj(go);
        }
    }


    /// <summary>
    /// When the box is shown again while its event is no longer enabled and it is not broken, this
    /// restores the open looping animation.
    /// </summary>
    protected override void onSetDisp(bool disp)
    {
        base.onSetDisp(disp);
        if(disp && data.isEnabled == false && tbData.isBreaked == false)
        {
            model.playAnim("open_loop");
        }
    }

    /// <summary>
    /// The base pre-tasks go into a separate Tasks list that is handed to the NetworkApiTask rather
    /// than into tasks directly. Only the API task is added to the caller's list.
    /// </summary>
    protected override bool addPreTasks(Tasks tasks, GameMainScene scene, GameMainDungeonPoint point)
    {
        Tasks playerUnitTasks = new Tasks();
        base.addPreTasks(playerUnitTasks, scene, point);

        // The snapshot must be taken before the reward request so that a CARD reward can be diffed
        // against it afterwards.
        foreach (Card card in scene.unitCtrl.playerCtrl.chara.getTempCards())
        {
            _preUidList.Add(card.uid);
        }

        // 報酬更新
        NetworkApiDungeonUpdateTreasureBox api = new NetworkApiDungeonUpdateTreasureBox(point.data.data);
        tasks.Add(new NetworkApiTask( api, playerUnitTasks));
        return true;
    }
    /// <summary>
    /// Queues the look-at step first, then exactly one execution task per box type. The three
    /// LOCKED levels share one path, LOST uses LostExec, and every other type uses NormalExec.
    /// </summary>
    protected override bool addExecTasks(Tasks tasks, GameMainScene scene, GameMainDungeonPoint point, System.Action executeObj, bool isNetworkRequest)
    {
        // Only the networked path is supported. Every branch below depends on server calls for
        // rewards or forced opening.
        Sys.assert(isNetworkRequest, "treasure box is not support offline exec.");

        Vector3 objPos = point.data.data.pos + getObjOffset(point.data.data);

        scene.unitCtrl.playerCtrl.addLookAtTasks(tasks, objPos);

        switch (tbData.treasureBox.m.type)
        {
            case MasterTreasureBox.TYPE.LOCKED:
            case MasterTreasureBox.TYPE.LOCKED_LV_2:
            case MasterTreasureBox.TYPE.LOCKED_LV_3:
                // チュートリアル
                scene.tutorial.addTutorialEventTasks(tasks, TutorialDef.LOCATION.DUNGEON, TutorialDef.TIMING.TREASURE_BOX);

                // 鍵があれば使用して開く、なければショップに誘導して、ショップから戻ってきたら鍵を使用するか、強制的に開ける
                LockedExec lockedTask = new LockedExec(scene, point, executeBreak, tbData, addMoveToLockedBoxTasks, addTreasureGetTasks, addBackToPointTasks, addUseKeyOpenTasks, addOpenFailedTasks);
                // If the second treasure-box tutorial timing triggers, every button in the locked
                // dialog is enabled. Otherwise only the use-key button is allowed, and shop,
                // force-open and cancel stay disabled.
                if (scene.tutorial.isTriggerCheckTiming(TutorialDef.LOCATION.DUNGEON, TutorialDef.TIMING.TREASURE_BOX_2))
                {
                    lockedTask.setAllowed(true, true, true, true);
                }
                else
                {
                    lockedTask.setAllowed(true, false, false, false);
                }
                tasks.Add(lockedTask);
                break;
            case MasterTreasureBox.TYPE.LOST:
                // ゲートキーからチュートリアルが入るので、ここでは入れない
                // 選択肢選択 -> サーバーから報酬取る -> 報酬表示 -> 宝箱破壊
                tasks.Add(new LostExec(scene, point, executeBreak, tbData, addMoveToBoxTasks, addTreasureGetTasks, addBackToPointTasks));
                break;
            default:
                // チュートリアルのテキスト表示
                scene.tutorial.addTutorialEventTasks(tasks, TutorialDef.LOCATION.DUNGEON, TutorialDef.TIMING.TREASURE_BOX_NORMAL1);

                // 選択肢選択 -> サーバーから報酬取る -> 報酬表示 -> 宝箱破壊
                tasks.Add(new NormalExec(scene, point, executeBreak, tbData, addMoveToBoxTasks, addTreasureGetTasks, addBackToPointTasks));
                break;
        }

        return true;
    }

    /// <summary>
    /// Casts the point's model type to an array index into OBJ_POS_OFFSETS.
    /// </summary>
    protected override Vector3 getObjOffset(DungeonPoint point)
    {
        return OBJ_POS_OFFSETS[(int)point.modelParam.type];
    }

    protected override float getObjRot()
    {
        return OBJ_ROT;
    }

    /// <summary>
    /// These delegate types let the nested task classes, which have no reference to the outer
    /// instance, call its private task-building methods. Those methods use the outer model and
    /// getObjOffset.
    /// </summary>
    private delegate bool AddMoveToBoxTasks(Tasks tasks, GameMainScene scene, GameMainDungeonPoint point);

    private delegate bool AddUseKeyOpenTasks(Tasks tasks, AbstractItem keyInfo, Treasure treasure, GameMainScene scene , GameMainDungeonPoint point);
    private delegate bool AddOpenFailedTasks(Tasks tasks, GameMainScene scene, GameMainDungeonPoint point , uint beforeKeyCount , uint afterKeyCount , uint beforeKeyFragCount , uint afterKeyFragCount );
    private delegate bool AddTreasureGetTasks(Tasks tasks, Treasure treasure, GameMainScene scene, GameMainDungeonPoint point);
    private delegate bool AddBackToPointTasks(Tasks tasks, GameMainScene scene, GameMainDungeonPoint point);

    /// <summary>
    /// Shared base for the three execution tasks. It stores the event data and the three callbacks
    /// common to every path: approach, reward presentation and walk back.
    /// </summary>
    private abstract class AbstractTreasureBoxTask : AbstractGameMainDungeonEvent.AbstractEventTask
    {
        protected DungeonEventTreasureBox _tbData;

        protected AddMoveToBoxTasks _addMoveTasks;
        protected AddTreasureGetTasks _addGetTasks;
        protected AddBackToPointTasks _addBackTasks;

        public AbstractTreasureBoxTask( GameMainScene s, GameMainDungeonPoint p, System.Action eb, DungeonEventTreasureBox tb
                                        , AddMoveToBoxTasks addMoveTasks, AddTreasureGetTasks addGetTasks, AddBackToPointTasks addBackTasks)
                                        :base(s, p, eb)
        {
            _tbData = tb;
            _addMoveTasks = addMoveTasks;
            _addGetTasks = addGetTasks;
            _addBackTasks = addBackTasks;
        }
    }

    /// <summary>
    /// Runs the locked-box flow as a small state machine. CHECK_KEY shows a three-button dialog.
    /// The button callbacks choose USE_KEY_OPEN, SHOP_DIALOG, TRY_OPEN or BREAK. TRY_OPEN then
    /// branches to OPEN_FAILED or OPEN_SUCCEEDED. Each exec method returns NONE, so transitions
    /// happen only through setNextState, either directly or from callbacks.
    /// </summary>
    private class LockedExec : AbstractTreasureBoxTask
    {
        private enum SEQ
        {
            CHECK_KEY = 0,
            USE_KEY_OPEN,
            SHOP_DIALOG,
            TRY_OPEN,
            OPEN_FAILED,
            OPEN_SUCCEEDED,
            BREAK,
            END,
        }

        AddUseKeyOpenTasks _addUseKeyOpenTasks;
        AddOpenFailedTasks _addOpenFailedTasks;
        AbstractItem _keyInfo;
        /// <summary>
        /// Key and fragment counts recorded in execCheckKey. execOpenFailed compares them with the
        /// counts after a forced open.
        /// </summary>
        uint _keyCount;
        uint _keyFragmentCount;

        /// <summary>
        /// Each of these gates one dialog button. setAllowed overwrites all four together.
        /// </summary>
        bool _allowedUseKeyOpen = true;
        bool _allowedShop = true;
        bool _allowedTryOpen = true;
        bool _allowedCancel = true;

        public LockedExec(GameMainScene s, GameMainDungeonPoint p, System.Action eb, DungeonEventTreasureBox tb
            , AddMoveToBoxTasks addMoveTasks, AddTreasureGetTasks addGetTasks, AddBackToPointTasks addBackTasks, AddUseKeyOpenTasks addUseKeyOpenTasks, AddOpenFailedTasks addOpenFailedTasks) : base(s, p, eb, tb, addMoveTasks, addGetTasks, addBackTasks)
        {
            // BREAK has only an entry action, entryBreak, which comes from the base event task.
            // END maps to null and is the state update treats as completion.
            _taskFsm.init<SEQ>(
                new Dictionary<SEQ, FSMState>() {
                    {SEQ.CHECK_KEY,     new FSMState(null, new FSMState.TaskFSMExecute(execCheckKey))},
                    {SEQ.USE_KEY_OPEN,  new FSMState(null, new FSMState.TaskFSMExecute(execUseKeyOpen))},
                    {SEQ.SHOP_DIALOG,   new FSMState(null, new FSMState.TaskFSMExecute(execShopDialog))},
                    {SEQ.TRY_OPEN,      new FSMState(null, new FSMState.TaskFSMExecute(execTryOpen))},
                    {SEQ.OPEN_FAILED,   new FSMState(null, new FSMState.TaskFSMExecute(execOpenFailed))},
                    {SEQ.OPEN_SUCCEEDED,new FSMState(null, new FSMState.TaskFSMExecute(execOpenSucceeded))},
                    {SEQ.BREAK,         new FSMState(new FSMState.TaskFSMEntry(entryBreak), null)},
                    {SEQ.END,           null},
                });

            _addUseKeyOpenTasks = addUseKeyOpenTasks;
            _addOpenFailedTasks = addOpenFailedTasks;
        }
        /// <summary>
        /// Advances the state machine once per call and reports SUCCEEDED as soon as the current
        /// state is END.
        /// </summary>
        public override RESULT update()
        {
            _taskFsm.execute();
            SEQ curSeq = _taskFsm.getCurState<SEQ>();

            if (curSeq == SEQ.END) { return RESULT.SUCCEEDED; }
            return RESULT.CONTINUE;
        }

        public void setAllowed(bool allowedUseKeyOpen , bool allowedShop , bool allowedTryOpen , bool allowedCancel)
        {
            _allowedUseKeyOpen = allowedUseKeyOpen;
            _allowedShop = allowedShop;
            _allowedTryOpen = allowedTryOpen;
            _allowedCancel = allowedCancel;
        }

        /// <summary>
        /// Builds the lock dialog from the current inventory each time it is entered, so returning
        /// here from the shop or a sealed warning shows fresh counts. The right button depends on
        /// the key count: use key when it is above zero, otherwise go to the shop.
        /// </summary>
        private FSMSystem.ACTION execCheckKey(TaskFSM fsm)
        {
            GameMainPlayer pCtrl = scene.unitCtrl.playerCtrl;
            Sys.assert(pCtrl != null, "player controller is null.");

            _keyInfo = pCtrl.player.getItemCurrentCharacter(ItemID.TBOX_KEY);
            MasterLocaleDriver m = SingletonBase<DataManager>.getInstance().masterLocale;

            CommonDialogThreeButtonParam param = new CommonDialogThreeButtonParam();

            param.titleLabel = m.get(LocaleDef.TREASURE_BOX.TT787).msg;

            AbstractItem keyFragment = pCtrl.player.getItemCurrentCharacter(ItemID.TBOX_KEY_FRAGMENT);

            // Without a fragment item, _keyFragmentCount keeps its previous value, which is zero
            // on first entry.
            if (keyFragment != null)
            {
                _keyFragmentCount = keyFragment.count;
            }

            if (_keyInfo != null && _keyInfo.count > 0)
            {
                // _keyCount is updated only on this branch. With no usable key it keeps its
                // previous value.
                _keyCount = _keyInfo.count;
                param.contentLabel = string.Format(m.get(LocaleDef.ITEM.TT1176).msg, _keyInfo.m.name, _keyInfo.count);
                param.rightButton.enabled = _allowedUseKeyOpen;
                param.rightButton.label = m.get(LocaleDef.TREASURE_BOX.TT788).msg;
                param.rightButton.callback = delegate ()
                {
                    SingletonBaseWithGameObject<NewTutorialManager>.getInstance().setEndWaitButton();
                    fsm.setNextState(SEQ.USE_KEY_OPEN);
                };
            }
            else
            {
                // When the character has no key item at all, the key name comes from the item
                // master so the message can still name it.
                string keyName = _keyInfo != null ? _keyInfo.m.name : SingletonBase<DataManager>.getInstance().masterItem.get(ItemID.TBOX_KEY).name;
                param.contentLabel = string.Format(m.get(LocaleDef.ITEM.TT1177).msg, keyName);
                param.rightButton.enabled = _allowedShop;
                param.rightButton.label = m.get(LocaleDef.ITEM.TT1178).msg;
                param.rightButton.callback = delegate ()
                {
                    fsm.setNextState(SEQ.SHOP_DIALOG);
                };
            }
            param.leftButton.enabled = _allowedCancel;
            param.leftButton.label = m.get(LocaleDef.COMMON.TM8).msg;
            param.leftButton.callback = delegate ()
            {
                fsm.setNextState(SEQ.BREAK);
            };

            param.centerButton.enabled = _allowedTryOpen;
            param.centerButton.label = m.get(LocaleDef.TREASURE_BOX.TT789).msg;
            param.centerButton.callback = delegate ()
            {
                fsm.setNextState(SEQ.TRY_OPEN);
            };

            Tasks waitDialogTask = new Tasks();

            // The loop sound effect is queued ahead of the dialog wait. The dialog's own close
            // callback is empty because each button callback sets the next state.
            waitDialogTask.Add(new Task(delegate ()
           {
               SoundManagerExtension.playSE(SingletonBaseWithGameObject<SoundManager>.getInstance(), SoundDef.SE_DUNGEON.TBOX_LOOP);
           }));
            waitDialogTask.Add(new GameMainWaitDialogTask(param,delegate() { } ) );

            fsm.add(waitDialogTask);

            return FSMSystem.ACTION.NONE;
        }

        /// <summary>
        /// The attempt counter goes up before the sealed-item check, so a blocked attempt is still
        /// counted. A sealed character sees a warning and returns to CHECK_KEY. Otherwise the
        /// approach, key-use and walk-back tasks are queued in that order. The reward is always the
        /// first entry in treasures.
        /// </summary>
        private FSMSystem.ACTION execUseKeyOpen(TaskFSM fsm)
        {
            Sys.assert(_keyInfo != null, "player do not have key.");

            Player p = SingletonBase<DataManager>.getInstance().player.getMine();

            SingletonBase<DataManager>.getInstance().player.getMine().countUpTotalLockedTreasureTry();

            PlayerCharacter pc = p.getCurrentPlayerCharacter();

            if (pc.isCondition(AbstractUnit.CONDITION.SEAL_ITEM))
            {
                MasterLocaleDriver m = SingletonBase<DataManager>.getInstance().masterLocale;
                CommonDialogSingleButtonParam param = new CommonDialogSingleButtonParam();
                param.titleLabel = m.get(LocaleDef.COMMON.TS21).msg;
                param.contentLabel = m.get(LocaleDef.ITEM.TT1185).msg;
                param.button.label = m.get(LocaleDef.COMMON.TS63).msg;
                param.button.callback = delegate ()
                {
                    fsm.setNextState(SEQ.CHECK_KEY);
                };
                fsm.add(new GameMainWaitDialogTask(param));
                return FSMSystem.ACTION.NONE;
            }

            Tasks useKeyOpenTask = new Tasks();

            // For LockedExec, _addMoveTasks is addMoveToLockedBoxTasks, which stops at the far
            // distance. addUseKeyOpenTasks then walks on to the near distance.
            _addMoveTasks(useKeyOpenTask, scene, point);

            _addUseKeyOpenTasks(useKeyOpenTask, _keyInfo, _tbData.treasureBox.treasures[0], scene, point);

            _addBackTasks(useKeyOpenTask, scene, point);

            fsm.add(useKeyOpenTask);

            fsm.setNextState(SEQ.END);

            return FSMSystem.ACTION.NONE;
        }

        /// <summary>
        /// Applies the same sealed-item check as the key path. The shop opens non-billing with the
        /// key and key fragment, and closing it returns to CHECK_KEY so the dialog is rebuilt with
        /// the new inventory.
        /// </summary>
        private FSMSystem.ACTION execShopDialog(TaskFSM fsm)
        {
            Player p = SingletonBase<DataManager>.getInstance().player.getMine();
            PlayerCharacter pc = p.getCurrentPlayerCharacter();

            if (pc.isCondition(AbstractUnit.CONDITION.SEAL_ITEM))
            {
                MasterLocaleDriver m = SingletonBase<DataManager>.getInstance().masterLocale;
                CommonDialogSingleButtonParam param = new CommonDialogSingleButtonParam();
                param.titleLabel = m.get(LocaleDef.COMMON.TS21).msg;
                param.contentLabel = m.get(LocaleDef.ITEM.TT1185).msg;
                param.button.label = m.get(LocaleDef.COMMON.TS63).msg;
                param.button.callback = delegate ()
                {
                    fsm.setNextState(SEQ.CHECK_KEY);
                };
                fsm.add(new GameMainWaitDialogTask(param));
                return FSMSystem.ACTION.NONE;
            }

            ShopDialogParam shopParam = new ShopDialogParam(0, ItemID.TBOX_KEY, ItemID.TBOX_KEY_FRAGMENT, ShopDialog.TYPE.NON_BILLING);
            shopParam.onEnd = delegate ()
            {
                fsm.setNextState(SEQ.CHECK_KEY);
            };
            fsm.add(new GameMainWaitDialogTask(shopParam));

            return FSMSystem.ACTION.NONE;
        }

        /// <summary>
        /// Counts the attempt, requests a forced open, then queues a task that picks the next state
        /// from isBreaked. A broken box leads to OPEN_FAILED; an intact box leads to OPEN_SUCCEEDED
        /// with its reward.
        /// </summary>
        private FSMSystem.ACTION execTryOpen(TaskFSM fsm)
        {
            SingletonBase<DataManager>.getInstance().player.getMine().countUpTotalLockedTreasureTry();
            NetworkApiDungeonEventLockedTreasureBoxForceOpen api = new NetworkApiDungeonEventLockedTreasureBoxForceOpen(point.data.data);

            fsm.add(new NetworkApiTask(api));

            fsm.add(new Task(delegate () {
                if (_tbData.isBreaked)
                {
                    fsm.setNextState(SEQ.OPEN_FAILED);
                }
                else
                {
                    fsm.setNextState(SEQ.OPEN_SUCCEEDED);
                }
            }));

            return FSMSystem.ACTION.NONE;
        }

        /// <summary>
        /// Reads the key and fragment counts after the forced open, using zero for an absent item.
        /// It passes them with the values captured in execCheckKey, so addOpenFailedTasks can tell
        /// whether keys, fragments or neither changed.
        /// </summary>
        private FSMSystem.ACTION execOpenFailed(TaskFSM fsm)
        {
            GameMainPlayer pCtrl = scene.unitCtrl.playerCtrl;
            Sys.assert(pCtrl != null, "player controller is null.");

            AbstractItem keyInfo = pCtrl.player.getItemCurrentCharacter(ItemID.TBOX_KEY);

            uint afterKeyCount = 0;

            if (keyInfo != null)
            {
                afterKeyCount = keyInfo.count;
            }

            AbstractItem keyFragment = pCtrl.player.getItemCurrentCharacter(ItemID.TBOX_KEY_FRAGMENT);

            uint afterKeyFragmentCount = 0;

            if (keyFragment != null)
            {
                afterKeyFragmentCount = keyFragment.count;
            }

            Tasks openFailedTask = new Tasks();

            _addOpenFailedTasks(openFailedTask, scene, point,_keyCount , afterKeyCount , _keyFragmentCount , afterKeyFragmentCount);

            fsm.add(openFailedTask);

            fsm.setNextState(SEQ.END);
            return FSMSystem.ACTION.NONE;
        }

        /// <summary>
        /// The forced-open success path: approach at the locked-box distance, present the first
        /// treasure, then walk back.
        /// </summary>
        private FSMSystem.ACTION execOpenSucceeded(TaskFSM fsm)
        {
            Tasks tasks = new Tasks();

            _addMoveTasks(tasks, scene, point);

            _addGetTasks(tasks, _tbData.treasureBox.treasures[0], scene, point);

            _addBackTasks(tasks, scene, point);

            fsm.add(tasks);

            fsm.setNextState(SEQ.END);

            return FSMSystem.ACTION.NONE;
        }
    }

    /// <summary>
    /// Runs the normal-box flow. SELECT_DIALOG lets the player pick a reward or cancel. GET_ITEM
    /// requests and presents the pick. BREAK handles cancelling. CHECK_LOST is an extra entry state
    /// used by LostExec.
    /// </summary>
    private class NormalExec : AbstractTreasureBoxTask
    {
        protected enum SEQ
        {
            SELECT_DIALOG = 0,
            GET_ITEM,
            BREAK,
            END,
            CHECK_LOST,
        }

        private Treasure _selectedItem;
        /// <summary>
        /// Starts as CANCEL. execGetItem asserts it was replaced by a real selection before it
        /// runs.
        /// </summary>
        private TreasureBoxDialog.SELECTED_TYPE _selectedType = TreasureBoxDialog.SELECTED_TYPE.CANCEL;

        public NormalExec(GameMainScene s, GameMainDungeonPoint p, System.Action eb, DungeonEventTreasureBox tb 
                        , AddMoveToBoxTasks addMoveTasks, AddTreasureGetTasks addGetTasks, AddBackToPointTasks addBackTasks) : base(s, p, eb, tb, addMoveTasks, addGetTasks, addBackTasks)
        {
            _taskFsm.init<SEQ>(
                new Dictionary<SEQ, FSMState>() {
                    {SEQ.SELECT_DIALOG, new FSMState(null, new FSMState.TaskFSMExecute(execSelectDialog))},
                    {SEQ.GET_ITEM,      new FSMState(null, new FSMState.TaskFSMExecute(execGetItem))},
                    {SEQ.BREAK,         new FSMState(new FSMState.TaskFSMEntry(entryBreak), null)},
                    {SEQ.END,           null},
                    {SEQ.CHECK_LOST,    new FSMState(null,new FSMState.TaskFSMExecute(execCheckLost))},
                }
            );
        }

        /// <summary>
        /// Same completion rule as LockedExec: it finishes once the machine reaches END.
        /// </summary>
        public override RESULT update()
        {
            _taskFsm.execute();
            SEQ curSeq = _taskFsm.getCurState<SEQ>();

            if (curSeq == SEQ.END) { return RESULT.SUCCEEDED; }

            return RESULT.CONTINUE;
        }

        /// <summary>
        /// Opens the box only if the player's current lost-series id for this dungeon equals the
        /// box's seriesId. On a mismatch it shows a message naming the required level, runs the
        /// mismatch tutorial and goes to BREAK.
        /// </summary>
        protected FSMSystem.ACTION execCheckLost(TaskFSM fsm)
        {
            GameMainPlayer p = scene.unitCtrl.playerCtrl;
            Sys.assert(p != null, "player controller is null.");
            uint lostSeriesId = p.player.getCurrentLostSeriesId(p.chara.dungeon.dungeonId);

            if(lostSeriesId == _tbData.seriesId)
            {
                fsm.setNextState(SEQ.SELECT_DIALOG);
            }
            else
            {
                MasterLocaleDriver m = SingletonBase<DataManager>.getInstance().masterLocale;
                string tmpl = m.get(LocaleDef.DUNGEON.TT555).msg;

                uint series = scene.dungeonCtrl.dungeon.m.getSeriesLevel(lostSeriesId);
                // LEVEL_NAME is indexed directly by the series level that the dungeon master
                // returns for the player's current series.
                string level = DungeonPoint.LEVEL_NAME[series];
                string msg = UIFormat.replaceTreasureBoxLostNotOpenMsg(tmpl, level);

                CommonDialogSingleButtonParam param = new CommonDialogSingleButtonParam();
                param.titleLabel = m.get(LocaleDef.COMMON.TS21).msg;
                param.contentLabel = msg;
                param.button.label = m.get(LocaleDef.COMMON.TS63).msg;
                fsm.add(new GameMainWaitDialogTask(param));

                // チュートリアル
                Tasks tutTask = new Tasks();
                scene.tutorial.addTutorialEventTasks(tutTask, TutorialDef.LOCATION.DUNGEON, TutorialDef.TIMING.SERIETS_TREASURE_BOX_UNMATCH);

                fsm.add(tutTask);

                fsm.setNextState(SEQ.BREAK);
            }
            return FSMSystem.ACTION.NONE;
        }

        /// <summary>
        /// The dialog callback decides the next state. A non-cancel choice stores the type and
        /// treasure and moves to GET_ITEM; a cancel goes to BREAK.
        /// </summary>
        protected FSMSystem.ACTION execSelectDialog(TaskFSM fsm)
        {
            GameMainPlayer p = scene.unitCtrl.playerCtrl;
            Sys.assert(p != null, "player controller is null.");
            
            //宝箱ダイアログ表示
            Tasks waitDialogTask = new Tasks();
            waitDialogTask.Add(new GameMainTreasureBoxDialogTask(_tbData.treasureBox, delegate (TreasureBoxDialog.SELECTED_TYPE selectedType, Treasure treasureItem) {
                if (selectedType != TreasureBoxDialog.SELECTED_TYPE.CANCEL)
                {
                    _selectedType = selectedType;
                    _selectedItem = treasureItem;
                    fsm.setNextState(SEQ.GET_ITEM);
                }
                else
                {
                    fsm.setNextState(SEQ.BREAK);
                }
            }));

            fsm.add(waitDialogTask);

            return FSMSystem.ACTION.NONE;
        }

        /// <summary>
        /// The reward request and a TaskQueue holding the approach move are both added to one
        /// TaskSystem. That TaskSystem goes into animTask before the reward presentation and
        /// walk-back steps, and the tutorial tasks are queued separately ahead of all of it.
        /// </summary>
        protected FSMSystem.ACTION execGetItem(TaskFSM fsm)
        {
            // 決めた報酬を対戦サーバーに送ると同時に、宝箱アニメ再生、戻りモーション開始
            // 対戦サーバーから帰ってきたら報酬表示
            Sys.assert(_selectedType != TreasureBoxDialog.SELECTED_TYPE.CANCEL, "treasure not selected.");

            Tasks initTask = new Tasks();
            scene.tutorial.addTutorialEventTasks(initTask, TutorialDef.LOCATION.DUNGEON, TutorialDef.TIMING.TREASURE_BOX_GET);
            fsm.add(initTask);

            Tasks animTask = new Tasks();
            // 報酬取得
            TaskSystem gettingTasks = new TaskSystem();
            NetworkApiDungeonEventTreasureBox api = new NetworkApiDungeonEventTreasureBox(point.data.data, _selectedType);
            gettingTasks.add(new NetworkApiTask(api));

            TaskQueue q = new TaskQueue();
            Tasks td = new Tasks();

            _addMoveTasks(td, scene, point);
           
            q.add(td); // この処理は後

            gettingTasks.add(q);
            animTask.Add(gettingTasks);

            _addGetTasks(animTask, _selectedItem, scene, point);

            _addBackTasks(animTask, scene, point);

            fsm.add(animTask);

            fsm.setNextState(SEQ.END);

            return FSMSystem.ACTION.NONE;
        }
    }

    /// <summary>
    /// Same as NormalExec except that the constructor moves the machine straight to CHECK_LOST, so
    /// the series check always runs before the selection dialog.
    /// </summary>
    private class LostExec : NormalExec
    {
        public LostExec(GameMainScene s, GameMainDungeonPoint p, System.Action eb, DungeonEventTreasureBox tb
            , AddMoveToBoxTasks addMoveTasks, AddTreasureGetTasks addGetTasks, AddBackToPointTasks addBackTasks)
            : base(s, p, eb, tb, addMoveTasks, addGetTasks, addBackTasks)
        {
            // アイテムがスコアクリスタルなので、専用の経路を使う
            _taskFsm.setNextState(SEQ.CHECK_LOST);
        }
    }
    /// <summary>
    /// Computes the stop point from the player's position at the moment the tasks are built. It
    /// lies on the line toward the box, DIST_FROM_OBJ short of it. If the player already stands on
    /// the box position, the direction normalizes to zero and the stop point is the box itself.
    /// </summary>
    private bool addMoveToBoxTasks(Tasks tasks, GameMainScene scene, GameMainDungeonPoint point)
    {
        GameMainPlayer pCtrl = scene.unitCtrl.playerCtrl;
        Sys.assert(pCtrl != null, "player controller is null.");

        Vector3 objPos = point.data.data.pos + getObjOffset(point.data.data);

        Vector3 startPos = pCtrl.obj.transform.position;

        Vector3 vToObj = (objPos - startPos).normalized;

        Vector3 endPos = objPos - vToObj * DIST_FROM_OBJ;

        addMoveTasks(tasks, scene, point, startPos, endPos);

        return true;
    }

    /// <summary>
    /// Identical to addMoveToBoxTasks except that it stops DIST_FROM_OBJ_FAR (200) from the box.
    /// </summary>
    private bool addMoveToLockedBoxTasks(Tasks tasks, GameMainScene scene, GameMainDungeonPoint point)
    {
        GameMainPlayer pCtrl = scene.unitCtrl.playerCtrl;
        Sys.assert(pCtrl != null, "player controller is null.");

        Vector3 objPos = point.data.data.pos + getObjOffset(point.data.data);

        Vector3 startPos = pCtrl.obj.transform.position;

        Vector3 vToObj = (objPos - startPos).normalized;

        Vector3 endPos = objPos - vToObj * DIST_FROM_OBJ_FAR;

        addMoveTasks(tasks, scene, point, startPos, endPos);

        return true;
    }

    /// <summary>
    /// Queues the presentation of a reward. It counts a found treasure, plays a short check action,
    /// triggers the open animation and subtracts the treasure's needed luck, then waits one second.
    /// A queued task then builds one dialog per found content.
    /// </summary>
    private bool addTreasureGetTasks(Tasks tasks, Treasure treasure, GameMainScene scene, GameMainDungeonPoint point)
    {
        GameMainPlayer pCtrl = scene.unitCtrl.playerCtrl;
        Sys.assert(pCtrl != null, "player controller is null.");

        pCtrl.chara.playerDungeon.actionCounterInDungeon.countUp(ActionCounter.TYPE.FIND_TREASURE);

        pCtrl.addActTasks(tasks, AbstractPlayerController.FLAGED_ANIM.CHECK, 0.5f);

        tasks.Add(new Task(delegate ()
        {
            model.setAnimTrigger("Act_open");
            pCtrl.chara.subLuck(treasure.needLuck);
        }));

        tasks.Add(new WaitTimeTask(1f));

        TaskQueue taskQ = new TaskQueue();
        // The contents are looked up inside the queued task, so they reflect the character's
        // temporary data when it runs, not when this method is called. The reward dialogs are
        // appended to the same queue from within that task.
        taskQ.add(new Task( delegate ()
        {
            List<IFoundTreasureContent> foundTContents = new List<IFoundTreasureContent>();
            Player p = pCtrl.player;

            PlayerCharacter plC = p.getCurrentPlayerCharacter();
            switch (treasure.item.treasureType)
            {
                case Treasure.TYPE.CARD:
                    // New cards are all current temporary UIDs minus those in _preUidList that
                    // still exist. For example, pre {10, 11} and now {10, 11, 12} yields only card
                    // 12.
                    List<uint> addUids = new List<uint>();

                    foreach (Card cardInfo in plC.getTempCards())
                    {
                        addUids.Add(cardInfo.uid);
                    }
                    foreach (uint preUid in _preUidList)
                    {
                        if (plC.isExistTempCard(preUid))
                        {
                            addUids.Remove(preUid);
                        }
                    }
                    foreach (uint addUid in addUids)
                    {
                        Card cardInfo = plC.getTempCard(addUid);
                        foundTContents.Add(new PossessionCard(cardInfo, PossessionCard.TYPE.PRIZE));
                    }
                    break;
                case Treasure.TYPE.ITEM:
                    foundTContents.Add(plC.getTempItem(((MasterItem)treasure.item).itemId));
                    break;
                case Treasure.TYPE.LOST_SERIES:
                case Treasure.TYPE.LOST_ENEMY:
                    foundTContents.Add(plC.getTempLost(((IMasterLost)treasure.item).lostId));
                    break;
                case Treasure.TYPE.MONEY:
                    foundTContents.Add(new FoundMoney(new Money(treasure.count)));
                    break;
                case Treasure.TYPE.STONE:
                    foundTContents.Add(new FoundStone(new Stone(treasure.count)));
                    break;
            }
            // Treasure types with no case above add no content, so no dialog is shown for them.
            foreach(IFoundTreasureContent ftc in foundTContents) { 
                MasterLocaleDriver m = SingletonBase<DataManager>.getInstance().masterLocale;

                FoundTreasureGetDialogParam foundedParam = new FoundTreasureGetDialogParam();
                foundedParam.titleLabel = m.get(LocaleDef.TREASURE.TT746).msg;
                foundedParam.contentLabel = UIFormat.replaceItemName(m.get(LocaleDef.TREASURE.TT747).msg, treasure.item.name);

                // Money and stone dialogs prefix the amount from the found content's price to the
                // localized text.
                if( ftc.treasureType == Treasure.TYPE.MONEY || ftc.treasureType == Treasure.TYPE.STONE)
                {
                    foundedParam.contentLabel = ftc.treasure.price + foundedParam.contentLabel;
                }

                foundedParam.button.label = m.get(LocaleDef.COMMON.TS63).msg;
                foundedParam.foundTreasure = ftc;
                foundedParam.onClose = delegate ()
                {
                    SingletonBaseWithGameObject<NewTutorialManager>.getInstance().setEndWaitButton();
                };
                taskQ.add(new GameMainWaitDialogTask(foundedParam));
            }
        }, null, null));
        tasks.Add(taskQ);

        return true;
    }

    /// <summary>
    /// Builds a two-point path from where the player stands when the tasks are built back to the
    /// dungeon point's position.
    /// </summary>
    private bool addBackToPointTasks( Tasks tasks, GameMainScene scene, GameMainDungeonPoint point)
    {
        GameMainPlayer pCtrl = scene.unitCtrl.playerCtrl;
        Sys.assert(pCtrl != null, "player controller is null.");

        List<Vector3> points = new List<Vector3>() { pCtrl.obj.transform.position, point.data.data.pos };

        pCtrl.addMoveTasks(tasks, points);

        return true;
    }

    /// <summary>
    /// Queues the key-consuming request as a first-treasure selection, then the key's own effect at
    /// the box model. Next comes a move from the far stop point to the near one, followed by the
    /// standard reward presentation.
    /// </summary>
    private bool addUseKeyOpenTasks(Tasks tasks , AbstractItem keyInfo , Treasure treasure, GameMainScene scene, GameMainDungeonPoint point)
    {
        // 鍵の消費通信
        NetworkApiDungeonEventTreasureBox api = new NetworkApiDungeonEventTreasureBox(point.data.data, TreasureBoxDialog.SELECTED_TYPE.FIRST_TREASURE);
        tasks.Add(new NetworkApiTask(api));

        // 演出

        keyInfo.addDirection(tasks, scene,model.obj.transform);

        GameMainPlayer pCtrl = scene.unitCtrl.playerCtrl;

        Sys.assert(pCtrl != null, "player controller is null.");

        Vector3 objPos = point.data.data.pos + getObjOffset(point.data.data);

        Vector3 startPos = pCtrl.obj.transform.position;

        Vector3 vToObj = (objPos - startPos).normalized;

        // Recomputed from the same starting position as addMoveToLockedBoxTasks when both are
        // built in the same call, so this move begins where that approach ended.
        Vector3 endPos = objPos - vToObj * DIST_FROM_OBJ_FAR;

        Vector3 centerPos = objPos - vToObj * DIST_FROM_OBJ;

        addMoveTasks(tasks, scene, point, endPos, centerPos);

        // アイテム表示、

        addTreasureGetTasks(tasks, treasure, scene, point);

        return true;
    }
    /// <summary>
    /// Queues the failure sequence: broken sound and disable(), the explosion effect, and a
    /// no-reward dialog. It then adds one inventory message. Unchanged keys and fragments give the
    /// fragment-not-gained message. More keys than before give the key-completed message. Any other
    /// case gives the fragments-gained message.
    /// </summary>
    private bool addOpenFailedTasks(Tasks tasks, GameMainScene scene, GameMainDungeonPoint point , uint beforeKeyCount , uint afterKeyCount , uint beforeKeyFragCount , uint afterKeyFragCount)
    {
        GameMainPlayer pCtrl = scene.unitCtrl.playerCtrl;
        Sys.assert(pCtrl != null, "player controller is null.");

        tasks.Add(new Task(delegate ()
        {
            SoundManagerExtension.playSE(SingletonBaseWithGameObject<SoundManager>.getInstance(), SoundDef.SE_DUNGEON.TBOX_BROKEN);
            disable();
        }));

        tasks.Add(new OneShotEffectTask(PathDef.PACK_TYPE.UNIT, "ef_f_trasure_box/ef_f_T_box_explosion", model.root.transform));
        MasterLocaleDriver m = SingletonBase<DataManager>.getInstance().masterLocale;

        // 報酬なしダイアログを挟む
        CommonDialogSingleButtonParam dialogParam = new CommonDialogSingleButtonParam();
        dialogParam.titleLabel = m.get(LocaleDef.TREASURE_BOX.TT790).msg;
        dialogParam.contentLabel = m.get(LocaleDef.TREASURE_BOX.TT791).msg;
        dialogParam.button.label = m.get(LocaleDef.COMMON.TS63).msg;
        tasks.Add(new GameMainWaitDialogTask(dialogParam));

        //所持数データを取ってくる
        MasterItemDriver mItem = SingletonBase<DataManager>.getInstance().masterItem;
        MasterItem keyFragment = mItem.get(ItemID.TBOX_KEY_FRAGMENT);

        // Both counts must be unchanged for the nothing-gained message. A change in either one
        // falls through to the branches below.
        if(beforeKeyCount == afterKeyCount && beforeKeyFragCount == afterKeyFragCount)
        {
            CommonDialogSingleButtonParam mesParam = new CommonDialogSingleButtonParam();
            mesParam.titleLabel = m.get(LocaleDef.COMMON.TT21).msg;
            mesParam.contentLabel = UIFormat.replaceFragmentNotGetMsg(m.get(LocaleDef.DUNGEON.TT536).msg, keyFragment.name) ;
            mesParam.button.label = m.get(LocaleDef.COMMON.TS63).msg;
            tasks.Add(new GameMainWaitDialogTask(mesParam));
        }
        else if(beforeKeyCount < afterKeyCount)
        {
            MasterItem key = mItem.get(ItemID.TBOX_KEY);
            AbstractItem keyItem = pCtrl.player.getItem(key.itemId);
            ItemTreasureFragment fragmentsItem = pCtrl.player.getItem(keyFragment.itemId) as ItemTreasureFragment;

            Sys.assert(keyItem != null, "can not get key. key is null.");
            Sys.assert(keyItem.count != 0, "can not get key.");
            
            CommonDialogSingleButtonParam mesParam = new CommonDialogSingleButtonParam();
            mesParam.titleLabel = m.get(LocaleDef.COMMON.TT21).msg;

            string tmpl = m.get(LocaleDef.DUNGEON.TT538).msg;

            // The last argument converts both totals into fragment units, using effectParams[0] as
            // the multiplier per key. With multiplier 5, one key and three fragments before (8)
            // and two keys and zero fragments after (10), it reports 2.
            mesParam.contentLabel = UIFormat.replaceFragmentCompMsg(tmpl, keyFragment.name, keyFragment.effectParams[0].ToString(), key.name,
                                                                    beforeKeyCount.ToString(), afterKeyCount.ToString()
                                                                    , beforeKeyFragCount, afterKeyFragCount
                                                                    , (((afterKeyCount * (uint)keyFragment.effectParams[0]) + afterKeyFragCount) - ((beforeKeyCount * (uint)keyFragment.effectParams[0]) + beforeKeyFragCount)));
        mesParam.button.label = m.get(LocaleDef.COMMON.TS63).msg;
            tasks.Add(new GameMainWaitDialogTask(mesParam));
        }
        else
        {
            ItemTreasureFragment fragmentsItem = pCtrl.player.getItem(keyFragment.itemId) as ItemTreasureFragment;

            Sys.assert(fragmentsItem != null, "can not get fragment. fragment is null.");
            Sys.assert(fragmentsItem.count != 0, "can not get fragment.");

            CommonDialogSingleButtonParam mesParam = new CommonDialogSingleButtonParam();
            mesParam.titleLabel = m.get(LocaleDef.COMMON.TT21).msg;

            string tmpl = m.get(LocaleDef.DUNGEON.TT537).msg;
            // The gained amount is the plain fragment difference. For example, 2 before and 5
            // after reports 3.
            mesParam.contentLabel = UIFormat.replaceFragmentGetMsg(tmpl, m.get(LocaleDef.DUNGEON.TT540).msg, keyFragment.name
                                                                    , beforeKeyFragCount.ToString(), afterKeyFragCount.ToString()
                                                                    , (afterKeyFragCount - beforeKeyFragCount));
            mesParam.button.label = m.get(LocaleDef.COMMON.TS63).msg;
            tasks.Add(new GameMainWaitDialogTask(mesParam));
        }

        return true;
    }
    /// <summary>
    /// Walks the player along the two given points, then turns them to face the box. The box
    /// position is derived from the point's offset, independently of the move endpoints.
    /// </summary>
    private bool addMoveTasks(Tasks tasks ,GameMainScene scene, GameMainDungeonPoint point, Vector3 startPos , Vector3 targetPos)
    {
        GameMainPlayer pCtrl = scene.unitCtrl.playerCtrl;
        Sys.assert(pCtrl != null, "player controller is null.");

        Vector3 objPos = point.data.data.pos + getObjOffset(point.data.data);

        List<Vector3> points = new List<Vector3>() { startPos, targetPos };

        pCtrl.addMoveTasks(tasks, points);

        //移動完了時に宝箱を向く
        pCtrl.addLookAtTasks(tasks, objPos);

        return true;
    }
}
