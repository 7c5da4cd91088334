/*
 * Shows a reload-shortening event as looping effects on its point. When run, a cursed player gets
 * a warning dialog and the event is broken off with no network call. Otherwise it optionally sends
 * the event's network request and queues a cut-in showing srData.m and the turn count. The cut-in
 * carries a task list that shortens reload on every card type of the current deck by that turn
 * count, plays a sound, a JOY animation and a one-shot effect.
 */
using UnityEngine;

// 再利用短縮.
public class GameMainDungeonEventShortenReload : AbstractGameMainDungeonEventEffect
{
    public GameMainDungeonEventShortenReload( DungeonEventShortenReload eveData ) : base( eveData ) { }

    protected override string startEffName{ get { return "ef_f_Reread_point/ef_f_REread_S_loop"; } } // 開始演出エフェクト名.
    protected override string loopEffName{ get { return "ef_f_Reread_point/ef_f_REread_loop"; } }    // ループエフェクト名.
    protected override string executeEffName{ get { return "ef_f_Reread_point/ef_f_Reread_start"; } } // 実行エフェクト.
    /// <summary>
    /// Null means no effect is played when the event is disabled.
    /// </summary>
    protected override string disableEffName{ get { return null; } }   // 無効演出エフェクト名.
    /// <summary>
    /// Returns a new array on each read.
    /// </summary>
    protected override string[] disableObjNames { get { return new string[]{ "ef_heal_cylinder00","ef_heal_cylinder00_B","PS_under","PS_under_ring" }; } }
    protected override Color effColor { get { return new Color(0.251f, 1.0f, 0.627f);} }


    /// <summary>
    /// Null if the base data is not a DungeonEventShortenReload, because of the as operator.
    /// </summary>
    protected DungeonEventShortenReload srData { get { return data as DungeonEventShortenReload; } }

    // 実行タスクを追加.
    // point : 実行対象のオブジェクトが乗っているポイント.
    // executeObj : 実行が終わったイベントのオブジェクトを削除する処理.
    // isNetworkRequest : 通信要求するか？
    protected override bool addExecTasks( TaskSystem.Tasks tasks, GameMainScene scene, GameMainDungeonPoint point, System.Action executeObj, bool isNetworkRequest )
    {
        GameMainPlayer pCtrl = scene.unitCtrl.playerCtrl;
        Sys.assert( !( pCtrl == null ), "player contraller is null." );

        // 呪い状態チェック.
        PlayerCharacter chara = pCtrl.chara;
        if( chara.isCondition( AbstractUnit.CONDITION.CURSE ) ){

            // 呪い状態は使用不可.
            MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
            CommonDialogSingleButtonParam dialogParam = new CommonDialogSingleButtonParam();
            dialogParam.titleLabel = masterLocale.get( LocaleDef.DUNGEON.WARNING_T ).msg;
            dialogParam.contentLabel = masterLocale.get( LocaleDef.DUNGEON.DEVELOP_CURSE ).msg;
            dialogParam.button.label = masterLocale.get( LocaleDef.COMMON.OK ).msg;
            tasks.Add( new GameMainWaitDialogTask( dialogParam, null, true, false ) );

            // Runs while the tasks are being built, so the event is broken off before the warning
            // dialog is even shown; true is still returned.
            this.executeBreak();

            return true;
        }

        // 通信.
        if( true == isNetworkRequest )
        {
            NetworkApiDungeonEventShortenReload api = new NetworkApiDungeonEventShortenReload( point.data.data );
            // Sent only when requested, and queued before the cut-in so it runs first.
            tasks.Add( new NetworkApiTask( api ));
        }

        TaskSystem.Tasks actTask = new TaskSystem.Tasks();

        // 再利用短縮.
        actTask.Add( new Task( delegate() {

            // The turn count is read when the task runs, not when it is queued.
            pCtrl.chara.curDeck.recoverReloadAllType( srData.turn );

            // 回復SE
            SingletonBaseWithGameObject<SoundManager>.getInstance().playSE( SoundDef.SE_DUNGEON.DNG_HP_RECOVERY );

        }) );

        // Added after the recovery task and before the effect, so the list runs recovery, JOY
        // animation with 0.0 delay, then the effect.
        pCtrl.addActTasks( actTask, AbstractPlayerController.FLAGED_ANIM.JOY, 0.0f );

        

        // 実行演出.
        actTask.Add( new OneShotEffectTask( PathDef.PACK_TYPE.EFFECT_BOSS_EXPLOSION,
            "ef_f_target_shot/ef_f_target_shot_bufu",
            pCtrl.obj.transform, null, 0.0f,
            effColor ) );


        // actTask goes to the cut-in with no separate add to tasks, so it runs through the cut-in;
        // the label shows the turn count as text.
        addCutInTasks( tasks, scene, ( EventCutIn cutIn ) =>
        {
            cutIn.setEventCut( srData.m, effColor, srData.turn.ToString());
        }, actTask );

        return true;
    } 
}
