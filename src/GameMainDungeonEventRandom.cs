/*
 * Runs a roulette-style dungeon event that places a stone model at its point and, when stepped on,
 * queues one Exec task. Exec is a small state machine. CHECK waits 0.6 s, starts the roulette
 * sound and shows the roulette dialog, which is built with a network API for this point and a
 * preset winning index. Start moves to EXEC. Cancel stops the sound, calls the event's
 * executeBreak and ends. EXEC shows the prize message and then queues tasks for the won master
 * event: another dungeon event, a card's effects over an area, or a handler from the ORG_EVENT
 * table. The roulette sound handle is shared across both states and cleared by whichever path
 * stops it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// ランダム.
public class GameMainDungeonEventRandom : AbstractGameMainDungeonEventModel
{
    public GameMainDungeonEventRandom( DungeonEventRandom eveData ) : base( eveData ){ }

    private const float OBJ_ROT = 135.0f;
    /// <summary>
    /// Indexed by the cast point.modelParam.type in getObjOffset, so that type must be 0 to 2;
    /// entries 1 and 2 are the same offset.
    /// </summary>
    private static readonly Vector3[] OBJ_POS_OFFSETS =
    {
        new Vector3( -50.0f, 0.0f, 50.0f ),
        new Vector3( -150.0f, 0.0f, 150.0f ),
        new Vector3( -150.0f, 0.0f, 150.0f ),
    };
    /// <summary>
    /// Local offset for the explosion effect in addHpDamageTasks, 100 units up the Y axis from the
    /// player's transform.
    /// </summary>
    private static readonly Vector3 EXPLOSION_EFFECT_OFFSET = new Vector3( 0.0f, 100.0f, 0.0f );

    // 有効なモデルのリソース名.
    protected override string enableModelPath
    {
        get { return "sto_000_02_00"; }
    }

    // 無効なモデルのリソース名.
    protected override string disableModelPath
    {
        get { return "sto_000_02_01"; }
    }

    // ポイントに対するオブジェクトのオフセット位置.
    protected override Vector3 getObjOffset(DungeonPoint point)
    {
        // A type value outside 0..2 throws IndexOutOfRangeException instead of falling back to a
        // default offset.
        return OBJ_POS_OFFSETS[(int)point.modelParam.type];
    }

    // ポイントに対するオブジェクトの回転角度.
    protected override float getObjRot()
    {
        return OBJ_ROT;
    }

    /// <summary>
    /// Uses the as operator, so this is null when the base data is some other event type.
    /// </summary>
    private DungeonEventRandom rndData { get { return data as DungeonEventRandom; } }

    // 実行タスクを追加.
    // point : 実行対象のオブジェクトが乗っているポイント.
    // executeObj : 実行が終わったイベントのオブジェクトを削除する処理.
    // isNetworkRequest : 通信要求するか？
    protected override bool addExecTasks( TaskSystem.Tasks tasks, GameMainScene scene, GameMainDungeonPoint point, System.Action executeObj, bool isNetworkRequest )
    {
        // The roulette's outcome comes through the dialog's network API, so this event asserts
        // that a network request is allowed.
        Sys.assert( isNetworkRequest, "random event is not support offline exec." );

        // チュートリアル通知.
        scene.tutorial.addTiming( TutorialDef.LOCATION.ROULETTE, TutorialDef.TIMING.STOCK );

        // executeBreak is passed as Exec's cancel action, so cancelling the roulette runs it;
        // executeObj goes to the base task unchanged.
        tasks.Add( new Exec( scene, point, executeObj, this.rndData, this.executeBreak ) );
        return true;
    } 

    // 実行後のオリジナルイベントタスク処理.
    delegate bool AddOriginalEventTasks( TaskSystem.Tasks tasks, GameMainScene scene, GameMainDungeonPoint point, uint[] values );

    //-------------------------------------
    private class Exec : AbstractEventTask
    {
        private enum SEQ
        {
            CHECK, // 当選通知演出
            EXEC,  // 演出および各イベント処理
            END    // 終了
        }

        /// <summary>
        /// Values are compared with the master event id when its type is ORIGINAL_EVENT; NONE has
        /// no entry in ADD_ORG_EVENT_TASKS, so it queues no result tasks.
        /// </summary>
        private enum ORG_EVENT
        {
            NONE  = 0,

            HP_DAMAGE   = 1, // 固定ダメージ付与
            GET_MONEY   = 2, // コインゲット.
            GET_CARD    = 3, // カードゲット.
            GET_ITEM    = 4, // アイテムゲット.
            WARP_EVENT  = 5, // 異なるワープポイントにワープ
            LUCK_MAX_UP = 6  // 運の値の最大値アップ.
        }

        // オリジナルイベント実行タスク追加メソッド情報.
        private static readonly Hashtable ADD_ORG_EVENT_TASKS = new Hashtable()
                                                                {
                                                                    { ORG_EVENT.HP_DAMAGE,   (AddOriginalEventTasks)addHpDamageTasks   },
                                                                    { ORG_EVENT.GET_MONEY,   (AddOriginalEventTasks)addGetMoneyTasks   },
                                                                    { ORG_EVENT.GET_CARD,    (AddOriginalEventTasks)addGetCardTasks    },
                                                                    { ORG_EVENT.GET_ITEM,    (AddOriginalEventTasks)addGetItemTasks    },
                                                                    { ORG_EVENT.WARP_EVENT,  (AddOriginalEventTasks)addWarpEventTasks  },
                                                                    { ORG_EVENT.LUCK_MAX_UP, (AddOriginalEventTasks)addLuckMaxUpTasks  }
                                                                };
        private DungeonEventRandom _rndData;
        private System.Action _onCancel;

        // コンストラクタ.
        public Exec( GameMainScene s, GameMainDungeonPoint p, System.Action eb, DungeonEventRandom rndData, System.Action onCancel ) : base( s, p, eb )
        {
            // The cancel callback calls _onCancel without a null check, so it is required here.
            Sys.assert( null != onCancel, "onCancel is null." );
            // END maps to no state object; update turns reaching END into TaskSystem.RESULT.END.
            _taskFsm.init<SEQ>( new Dictionary<SEQ, FSMState>
                                {
                                    { SEQ.CHECK,  new FSMState( null, execCheck, null ) },
                                    { SEQ.EXEC,   new FSMState( null, execExec,  null ) },
                                    { SEQ.END, null }
                                } );

            _rndData = rndData;
            _onCancel = onCancel;
        }

        /// <summary>
        /// Roulette sound handle, set by the sound task queued in execCheck and stopped and set
        /// back to null by either the cancel path or execExec.
        /// </summary>
        private IHandle _hdl;
        //-----------------------------------
        // 更新.
        public override TaskSystem.RESULT update()
        {
            // Runs the current state first, so a change to END made in this tick ends the task in
            // the same update.
            _taskFsm.execute();

            SEQ state = _taskFsm.getCurState<SEQ>();

            if( state == SEQ.END )
                return TaskSystem.RESULT.END;

            return TaskSystem.RESULT.RUNNING;
        }

        //-----------------------------------
        // 演出前段階処理
        private FSMSystem.ACTION execCheck( TaskFSM fsm )
        {
            // Queued in order: a 0.6 s wait, the roulette sound, then the dialog. The dialog's
            // buttons pick the next state.
            fsm.add( new ITask[] {
                new WaitTimeTask( 0.6f )
            });

            // ダイアログパラメーターを作成.
            MonolithRouletteDialogParam dialogParam = new MonolithRouletteDialogParam();
            dialogParam.eventList     = _rndData.events;
            dialogParam.eventsParams  = _rndData.eventsParams;
            // Passes the preset result index to the dialog, so the roulette is told which entry to
            // land on.
            dialogParam.decideEventIndex = _rndData.fixedEventIdx;
            dialogParam.onClickStartCB = delegate() {
                // 演出へ.
                fsm.setNextState( SEQ.EXEC );
            };
            dialogParam.onClickCancelCB = delegate() {
                // ルーレットの音を止める.
                if( null != _hdl ){
                    fsm.add( new Task(
                        delegate() {
                            SingletonBaseWithGameObject<SoundManager>.getInstance().stop( _hdl );
                            _hdl = null;
                        })
                    );
                }


                // キャンセル通知へ
                fsm.add( new Task(
                             delegate() {
                                 // This is the outer event's executeBreak passed through
                                 // addExecTasks.
                                 this._onCancel();
                             }) );
                // 終了へ.
                fsm.setNextState( SEQ.END );
            };

            // ダイアログパラメータを設定.
            dialogParam.api = new NetworkApiDungeonEventRandom( point.data.data );

            // SEを再生.
            fsm.add( new Task(
                delegate() {
                    _hdl = SingletonBaseWithGameObject<SoundManager>.getInstance().playSE( SoundDef.SE_DUNGEON.DNG_INTERRUPTION_ROULETTE );
                })
            );

            //-----
            fsm.add( new GameMainWaitDialogTask( dialogParam ) );

            // NONE keeps the state active; only the dialog callbacks move it to EXEC or END.
            return FSMSystem.ACTION.NONE;
        }

        // 演出処理.
        private FSMSystem.ACTION execExec( TaskFSM fsm )
        {
            GameMainPlayer pCtrl = this.scene.unitCtrl.playerCtrl;
            Sys.assert( !( pCtrl == null ), "player contraller is null." );

            MasterDungeonRandomEvent masterEvent = _rndData.randomEvent;

            // 当選したイベント通知表示.
            MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
            LocaleDef.DUNGEON title, message;
            // When the player has DISEASE and the won master event has id 2, a different message
            // is shown; the title is the same in both branches.
            if( pCtrl.chara.isCondition( AbstractUnit.CONDITION.DISEASE ) && masterEvent.id == 2 )
            {
                title = LocaleDef.DUNGEON.GACHA_HIT;
                message = LocaleDef.DUNGEON.GACHA_EVENT_AILMENT_MESSAGE;
            }
            else
            {
                title = LocaleDef.DUNGEON.GACHA_HIT;
                message = LocaleDef.DUNGEON.GACHA_HIT_MESSAGE;
            }

            // ダイアログパラメーターを作成.
            CommonDialogSingleButtonParam dialogParam = new CommonDialogSingleButtonParam();
            dialogParam.titleLabel = masterLocale.get( title ).msg;
            // The message's <<effectname>> placeholder is replaced with the master event's
            // dispValue.
            dialogParam.contentLabel = masterLocale.get( message ).msg.Replace( "<<effectname>>", masterEvent.dispValue );
            dialogParam.button.label = masterLocale.get( LocaleDef.COMMON.OK ).msg;

            fsm.add( new GameMainWaitDialogTask( dialogParam,
                                                 null,
                                                 true,
                                                 false
                                               ) );
            fsm.add( new WaitTimeTask( 0.5f ) );

            // Gathers the result tasks, then adds them to the FSM as one unit after the message
            // dialog and the 0.5 s wait.
            TaskSystem.Tasks ts = new TaskSystem.Tasks();
            switch( masterEvent.type )
            {
            case MasterDungeonRandomEvent.TYPE.DUNGEON_EVENT:
                {
                    // DUNGEON_EVENT runs the fixed event's own exec tasks, built by the factory
                    // and called with its network request flag set to false.
                    Sys.assert( !System.Object.ReferenceEquals( null, _rndData.fixedEvent ), "random event not fixed." );
                    AbstractGameMainDungeonEvent evt = GameMainDungeonEventFactory.create( _rndData.fixedEvent );
                    evt.addOnlyExecTasks( ts, scene, point, false );
                }
                break;

            case MasterDungeonRandomEvent.TYPE.COOP_CARD:
                {
                    Sys.assert( !System.Object.ReferenceEquals( null, _rndData.fixedCard ), "random event card not fixed." );
                    List< ISceneUnit > targetUnits = new List< ISceneUnit >();
                    targetUnits.Add( pCtrl );

                    // values[0] is passed as the search area, so the card targets the points it
                    // reaches plus the current point, with only the player as target unit.
                    CardFunc.Target target = new CardFunc.Target( getPointList( scene, point, masterEvent.values[0] ),
                                                                  targetUnits,
                                                                  null,
                                                                  null
                                                                );
                    addCoopTasks( ts, scene, _rndData.fixedCard, target );
                } break;

            case MasterDungeonRandomEvent.TYPE.ORIGINAL_EVENT:
                {
                    // The master id is cast straight to ORG_EVENT. Ids with no table entry queue
                    // nothing, and a handler's false result, such as a warp with no target, is
                    // ignored here.
                    ORG_EVENT id = (ORG_EVENT)masterEvent.id;
                    if( true == ADD_ORG_EVENT_TASKS.ContainsKey( id ))
                    {
                        AddOriginalEventTasks addTasksMethod = (AddOriginalEventTasks)ADD_ORG_EVENT_TASKS[ id ];
                        addTasksMethod( ts, scene, point, masterEvent.values );
                    }
                }
                break;
            }

            fsm.add( ts );

            // ルーレットの音を止める.
            if( null != _hdl ){
                fsm.add( new Task(
                    delegate() {
                        SingletonBaseWithGameObject<SoundManager>.getInstance().stop( _hdl );
                        _hdl = null;
                    })
                );
            }

            // チュートリアル通知.
            scene.tutorial.addTiming( TutorialDef.LOCATION.ROULETTE, TutorialDef.TIMING.STOCK );

            // すぐに実行.
            fsm.next();

            return FSMSystem.ACTION.NONE;
        }

        /// <summary>
        /// Returns the target points for a card effect. With area 0 only the current point is
        /// returned. Otherwise it returns the points searchArea reaches from this point, treating
        /// locked points as not passable, with the current point added last.
        /// </summary>
        private List<GameMainDungeonPoint>  getPointList( GameMainScene scene, GameMainDungeonPoint point, uint area )
        {
            List<GameMainDungeonPoint> pointList  = new List<GameMainDungeonPoint>();
            List<uint> moveToList = new List<uint>();
            List<uint> ignoreDropList = new List<uint>();
            List<uint> nonMovePointIds = new List<uint>();

            // Passed to searchArea empty, so no points are excluded beforehand.
            List<uint> IgnorePointIds = new List<uint>();

            if( 0 < area )
            {
                scene.dungeonCtrl.searchArea( point.data.data.pointId,
                                              area,
                                              IgnorePointIds,
                                              out moveToList,        // 届く移動ポイントリスト.
                                              out ignoreDropList,    // 無視した分岐ドロップ.
                                              out nonMovePointIds,   // 無視して届かなかったポイントのID.
                                              ( GameMainDungeonPoint p, uint s ) => p.data.isLocked // このポイントは通行できない.
                                            );

                foreach( uint pointId in moveToList )
                {
                    pointList.Add( scene.dungeonCtrl.getPoint( pointId ) );
                }
            }

            pointList.Add( point );

            return pointList;
        }

        /// <summary>
        /// Returns false and queues nothing when the card has no effects; the caller ignores the
        /// return value.
        /// </summary>
        private bool addCoopTasks( TaskSystem.Tasks tasks, GameMainScene scene, MasterCard card, CardFunc.Target target )
        {
            if( null == card.effects )
                return false;

            CoopCard coop = new CoopCard( card.cardId, card );

            tasks.Add( new Task(
                delegate() {
                    // The effects list is read when the task runs, not when it is queued; each
                    // effect runs by name with values from the CoopCard wrapper and a final
                    // argument of 0.
                    for( int i = 0 ; i < card.effects.Count ;i++ )
                    {
                        MasterCard.Effect effect = card.effects[ i ];

                        // 直接更新系のカード効果/ブロック移動効果を実行.
                        string effectName = effect.name;

                        CardFunc.ExecOnlyUpdate( effectName,
                                                    scene,
                                                    scene.unitCtrl.playerCtrl,
                                                    target,
                                                    coop.getEffectValues( effect ),
                                                    0 );
                    }
                } )
           );

            // Gives the card effects 0.5 s before the next queued task starts.
            tasks.Add( new WaitTimeTask( 0.5f ) );

            return true;
        }

        //-----------------------------------
        // ＨＰダメージ付与タスク設定.
        private static bool addHpDamageTasks( TaskSystem.Tasks tasks, GameMainScene scene, GameMainDungeonPoint point, uint[] values )
        {
            GameMainPlayer pCtrl = scene.unitCtrl.playerCtrl;

            uint damagePer = values[0];
            Sys.assert( damagePer != 0, "[addHpDamage] damage value is invalid." );
            // Damage is a percentage of max HP, rounded up: hpMax 250 at 10 gives 25, and hpMax
            // 255 at 10 gives 25.5, which becomes 26. It is computed when the tasks are built,
            // from hpMax at that moment.
            uint dmg = (uint)Mathf.CeilToInt( (float)( pCtrl.chara.hpMax * damagePer ) * 0.01f );

            tasks.Add( new Task(
                delegate() {
                    pCtrl.chara.subHp( dmg );
                }
            ) );


            tasks.Add(
                new Task( delegate() {
                              // The explosion is attached to the player's transform with
                              // EXPLOSION_EFFECT_OFFSET as its position offset.
                              SingletonBaseWithGameObject<EffectManager>.getInstance().emitByName(
                                  PathDef.PACK_TYPE.EFFECT_BOSS_EXPLOSION,
                                  "ef_f_trasure_box/ef_f_T_box_explosion",
                                  pCtrl.obj.transform,
                                  null,
                                  null,
                                  new AbstractEffect.Param(
                                      EXPLOSION_EFFECT_OFFSET,
                                      Vector3.zero,
                                      Vector3.one,
                                      string.Empty,
                                      true,
                                      true,
                                      true,
                                      false,
                                      false
                                    )
                                );
                          } )
            );

            // The damage animation is queued after the HP loss and the effect.
            pCtrl.addActTasks( tasks, AbstractPlayerController.FLAGED_ANIM.DAMAGE );

            return true;
        }

        // アイテム獲得タスク設定.
        private static bool addGetItemTasks( TaskSystem.Tasks tasks, GameMainScene scene, GameMainDungeonPoint point, uint[] values )
        {

            uint    itemId = values[0];
            Sys.assert( itemId != 0, "[addGetItem] item is invalid." );

            Treasure treasure = new Treasure();
            // An item prize is always one unit at rank C; getTreasureTasks only queues the dialog.
            treasure.setTreasure( Treasure.TYPE.ITEM, itemId, Treasure.RANK.C, 1, 0 );

            return getTreasureTasks( tasks, point, treasure );
        }

        // カード獲得タスク設定.
        private static bool addGetCardTasks( TaskSystem.Tasks tasks, GameMainScene scene, GameMainDungeonPoint point, uint[] values )
        {
            uint    cardId = values[0];
            Sys.assert( cardId != 0, "[addGetCard] card is invalid." );

            Treasure treasure = new Treasure();
            treasure.setTreasure( Treasure.TYPE.CARD, cardId, Treasure.RANK.C, 1, 0 );

            return getTreasureTasks( tasks, point, treasure );
        }

        // コイン獲得タスク設定.
        private static bool addGetMoneyTasks( TaskSystem.Tasks tasks, GameMainScene scene, GameMainDungeonPoint point, uint[] values )
        {
            uint    coin = values[0];
            Sys.assert( coin != 0, "[addGetCoin] coin is invalid." );

            Treasure treasure = new Treasure();
            // For money the id is 0 and values[0] is the amount.
            treasure.setTreasure( Treasure.TYPE.MONEY, 0, Treasure.RANK.C, coin, 0 );

            return getTreasureTasks( tasks, point, treasure );
        }

        // お宝獲得タスク設定.
        private static bool getTreasureTasks( TaskSystem.Tasks tasks, GameMainDungeonPoint point, Treasure treasure )
        {
            MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;

            // パラメータを作る
            TreasureGetDialogParam param = new TreasureGetDialogParam();
            param.titleLabel = masterLocale.get( LocaleDef.DUNGEON.GET_TREASURE ).msg;
            param.contentLabel = UIFormat.replaceItemName( masterLocale.get( LocaleDef.DUNGEON.GET_TREASURE_MESSAGE ).msg,
                                                           treasure.item.name );
            param.button.label = masterLocale.get( LocaleDef.COMMON.OK ).msg;
            param.treasure = treasure;
            tasks.Add( new GameMainWaitDialogTask( param ) );

            return true;
        }

        // ワープイベントタスク設定.
        private static bool addWarpEventTasks( TaskSystem.Tasks tasks, GameMainScene scene, GameMainDungeonPoint point, uint[] values )
        {
            GameMainPlayer player = scene.unitCtrl.playerCtrl;

            // ワープ先のポイントを取得.
            List<GameMainDungeonPoint> targetPointIds = new List<GameMainDungeonPoint>();
            scene.dungeonCtrl.actAllPoints(
                delegate( GameMainDungeonPoint p )
            {
                if( null != p.data.eve && p.data.eve.isEnabled ){
                    // 有効がついているイベント.
                    return;
                }

                if( 0 < scene.unitCtrl.getUnits( GameMainUnit.TYPE.ENEMY,      p.data.data.pointId ).Count ||
                    0 < scene.unitCtrl.getUnits( GameMainUnit.TYPE.ELIMINATOR, p.data.data.pointId ).Count ){
                    // 敵がいる.
                    return;
                }

                if( player.chara.dungeon.pointId == p.data.data.pointId )
                {
                    // プレイヤーが乗っている.
                    return;
                }

                // Looked up again for every candidate point, using the player's current point id.
                uint levelOfMyPoint = scene.dungeonCtrl.getPoint( player.chara.dungeon.pointId ).data.data.level;
                if( levelOfMyPoint != p.data.data.level )
                {
                    // 現在いるレベルと異なる.
                    return;
                }

                targetPointIds.Add( p );
            } );

            if( targetPointIds.Count <= 0 )
            {
                // ワープポイントがない.
                return false;
            }

            // Random.Range with int arguments excludes the maximum, so the index is always a valid
            // position in the list.
            int index = Random.Range( 0, targetPointIds.Count );
            GameMainDungeonPoint warpPoint = targetPointIds[ index ];

            // ワープ.
            player.addWarpTasks( tasks, warpPoint );
            return true;
        }

        // 運の値の最大値アップタスク設定.
        private static bool addLuckMaxUpTasks( TaskSystem.Tasks tasks, GameMainScene scene, GameMainDungeonPoint point, uint[] values )
        {
            GameMainPlayer player = scene.unitCtrl.playerCtrl;

            uint    luck = values[0];
            Sys.assert( luck != 0, "[addLuckMaxUp] luck is invalid." );

            tasks.Add( new Task(
                delegate()
            {
                player.chara.addLuckMax( luck );
                player.chara.addLuck( luck, false, false );
            }));

            player.addActTasks( tasks, AbstractPlayerController.FLAGED_ANIM.JOY );
            return true;
        }
    }
}
