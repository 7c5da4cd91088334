/*
 * Represents another real player whose card was used in co-op during game main. The constructor
 * creates a named GameObject, takes the playing floor of the local player's current character, and
 * starts a small FSM. Its ENTRY state queues creation of a hidden cockpit icon and then selects
 * END. update drives the FSM until destroy is called. addCoopTasksByLog replays a card effect from
 * an assigned co-op log and unit by adding tasks to the caller's list. It clears the log and unit
 * after the replay, or at once when the input is rejected.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameMainCoopUsedRealPlayerUnit
{
    private enum STATE : int
    {
        IDLE,
        ENTRY,
        END
    }

    /// <summary>
    /// Only ENTRY has handlers; IDLE and END are mapped to null states.
    /// </summary>
    private TaskFSM _taskFsm = new TaskFSM();

    // コストの関係上、エントリは基本的に使わず動的に作る
    private RealPlayerCharacter _chara;
    private GameObject _obj;
    private CharacterDungeonFloor _floor;
    private CockpitIconRealPlayer _icon;
    protected GameMainScene _game = null;
    private MasterCard _card;
    private bool _isDestroy;
    DungeonActionLog _coopLog = null;
    GameMainRealPlayerUnit _unit = null;


    public RealPlayerCharacter chara { get { return _chara; } }
    public GameObject obj { get { return _obj; } set { _obj = value; } }
    public CockpitIconRealPlayer icon { get { return _icon; } }
    public DungeonActionLog coopLog { get { return _coopLog; } set { _coopLog = value; } }

    public GameMainRealPlayerUnit unit { get { return _unit; } set { _unit = value; } }

    public GameMainCoopUsedRealPlayerUnit(RealPlayerCharacter character, GameMainScene gameMainScene, MasterCard card) {

        // FSM初期化イベント登録
        _taskFsm.init(new Dictionary<STATE, FSMState>
        {
            {STATE.IDLE, null},
            {STATE.ENTRY, new FSMState(null, execEntry, null)},
            {STATE.END, null},
        });

        _obj = new GameObject("CoopUsedPlayer_" + character.characterCode);

        _game = gameMainScene;
        _chara = character;
        _card = card;

        var dm = DataManager.getInstance();
        // プレイヤー自身
        _floor = dm.player.getMine().getCurrentPlayerCharacter().getPlayingDungeonFloor();


        // This only sets the next state; the ENTRY work happens when update executes the FSM.
        start(STATE.ENTRY);
    }

    public void update() {

        // Once destroy has run, the FSM is no longer advanced.
        if(_isDestroy) {
            return;
        }
        _taskFsm.execute();
    }

    /// <summary>
    /// 返信予約を拭きとる
    /// アイコンから返信できなくなるので退出のタイミングで呼ぶ
    /// </summary>
    public void removeReply() {
        _floor.removeReplyTarget(chara);
        _floor.removeReplySelectedCharacter(chara);
    }

    public void destroy() {
        if(_obj != null) {
            UnityEngine.Object.Destroy(_obj);
            _obj = null;
        }

        if(_icon != null) {
            UnityEngine.Object.Destroy(_icon.gameObject);
            _icon = null;
        }

        if(_unit != null) {
            _unit.destroy();
        }
        // The flag is set last and unconditionally, so update stops even when the object and icon
        // were already null.
        _isDestroy = true;
    }

    //-----------------------------------------
    // コープのログを見て、遅延実行を予約
    //-----------------------------------------
    public bool addCoopTasksByLog(TaskSystem.Tasks tasks) {

        // A log and a unit must both be assigned; if either is missing, the other is still cleared
        // before returning false.
        if(_coopLog == null || _unit == null) {
            clearLogAndUnit();
            return false;
        }

        var coopOption = _coopLog.deltaData.getOption<DungeonActionLog.DeltaData.CoopCardOption>();
        // A log with no co-op card option, or one marked invalid, is rejected the same way.
        if(coopOption == null || coopOption.isInvalid) {
            clearLogAndUnit();
            return false;
        }

        GameMainPlayer pCtrl = _game.unitCtrl.playerCtrl;
        GameMainRealPlayer rCtrl = _game.unitCtrl.realCtrl;
        GameMainEnemy eCtrl = _game.unitCtrl.enemyCtrl;
        GameMainEliminator eliCtrl = _game.unitCtrl.eliCtrl;
        GameMainDungeon dCtrl = _game.dungeonCtrl;

        var cardDriver = DataManager.getInstance().masterCard;

        {
            // ターゲット取得
            List<ISceneUnit> targetUnits = new List<ISceneUnit>();
            // Each character code matches either the local player controller or a real player the
            // game knows; codes that match neither are skipped.
            coopOption.targetCharaCodes.ForEach((charaCode) => {

                if(pCtrl.chara.characterCode.Equals(charaCode)) {
                    // プレイヤー
                    targetUnits.Add(pCtrl);

                } else {
                    // リアルプレイヤー
                    GameMainRealPlayerUnit target = rCtrl.getRealPlayer(charaCode);
                    if(target != null) {
                        targetUnits.Add(target);
                    }
                }
            });
            // One appear id can add both an enemy and an eliminator if both controllers resolve
            // it.
            coopOption.targetEnemyAppearIds.ForEach((eAppearId) => {
                GameMainEnemyUnit targetE = eCtrl.getEnemy(eAppearId);
                GameMainEliminatorUnit targetEli = eliCtrl.getEliminator(eAppearId);
                if(targetE != null) {
                    targetUnits.Add(targetE);
                }
                if(targetEli != null) {
                    targetUnits.Add(targetEli);
                }
            });
            List<GameMainDungeonPoint> targetPoints = new List<GameMainDungeonPoint>();
            // Point ids the dungeon cannot resolve are dropped.
            coopOption.targetPointIds.ForEach((pointId) => {
                GameMainDungeonPoint point = dCtrl.getPoint(pointId);
                if(point == null) {
                    return;
                }
                targetPoints.Add(point);
            });
            var target = new CardFunc.Target(targetPoints, targetUnits, null, null);

            // カードの効果発動（通常と同じ
            MasterCard m = cardDriver.get(coopOption.cardId);
            // The card is rebuilt with uid 0 and the random values recorded in the log.
            var card = CardFactory.create(0, m, coopOption.randValues.ToArray());
            var effects = card.m.effects;
            if(effects == null) {
                clearLogAndUnit();
                return false;
            }
            // The effects run when the task list executes, not during this call; target, card and
            // option are captured now.
            tasks.Add(new Task(() => {
                effects.ForEach((effect) => {
                    var name = effect.name;
                    string[] values;
                    // Logged per-effect values override the card's own. An effect whose name is a
                    // key in effectsValues uses those strings, and any other effect uses
                    // getEffectValues.
                    if(coopOption.effectsValues.ContainsKey(name)) {
                        // 使う予定の値を抽出
                        values = coopOption.effectsValues[name].ToArray();
                    } else {
                        // ないなら通常処理.
                        values = card.getEffectValues(effect);
                    }
                    CardFunc.ExecOnlyUpdate(name, _game, _unit, target, values, card.uid);
                });
            }));
        }

        // Added after the effect task, so clearing follows the replay in list order.
        tasks.Add(new Task(() => {
            clearLogAndUnit();
        }));


        return true;
    }

    private void start(STATE s) {
        _taskFsm.setNextState(s);
    }

    private FSMSystem.ACTION execEntry(TaskFSM fsm) {
        // ENTRY runs once: END is chosen as the next state, and the icon tasks are handed to the
        // FSM.
        fsm.setNextState(STATE.END);  // やはりエントリーが一番終わるのは早い

        TaskSystem.Tasks tasks = new TaskSystem.Tasks();
        if(addEntryTasks(tasks)) {
            fsm.add(tasks);
        }
        return FSMSystem.ACTION.CONTINUE;
    }

    private bool addEntryTasks(TaskSystem.Tasks dstTasks) {
        bool iconCreated = false;

        dstTasks.Add(new Task(() => {
            _icon = null;
            // The icon arrives through a callback that configures it, hides it and sets
            // iconCreated; the check lambda below waits on that flag.
            _game.cockpitCtrl.cockpitIconCreate(GameMainCockpit.ICON_TYPE.REAL_PLAYER, (icon) => {
            
                _icon = icon.GetComponent<CockpitIconRealPlayer>();
                _icon.init(obj, chara, _game);
                // The predicate is evaluated whenever it is called, so it reflects the floor's
                // current reply selection.
                var replyInfo = new CockpitIconRealPlayer.ReplyInfo(chara, _card, () => {return _floor.isReplySelectedCharacter(chara); });
                _icon.setReplyInfo(replyInfo);
                _icon.undisp();
                iconCreated = true;
            });
        }, () => {
            if(!iconCreated) {
                return TaskSystem.RESULT.CONTINUE;
            }
            return TaskSystem.RESULT.END;
        }));


        // Always returns true, so execEntry always queues these tasks.
        return true;
    }

    /// <summary>
    /// Unlike destroy, this also sets _unit to null after destroying it.
    /// </summary>
    private void clearLogAndUnit() {
        _coopLog = null;
        if(_unit != null) {
            _unit.destroy();
            _unit = null;
        }
    }
}
