/*
 * Plays a cockpit cut-in for one or more buffs or debuffs, flying one small icon per effect along
 * a shared cubic Bezier toward a target object. setCutInInfo must run first: it creates an
 * IconAnimInfo per effect, staggers their start times, fills the labels and records the target
 * position. emit then starts each icon's tweeners. When an icon's wait tweens finish, the state
 * machine enters ICON_ANIM: entering builds the curve, each frame moves every icon until all
 * arrive, and leaving snaps them to the end and plays their end tweens. An end-tween callback then
 * switches to END, which plays the cut-in's own end tweener list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//============================================================
/**
 *  コックピットの状態異常のカットイン演出.
 */
//============================================================
public class CockpitConditionCutIn : AbstractConditionCutIn {
    // ステート.
    enum STATE {
        /// <summary>
        /// START is registered in Awake with no state object, so the machine does nothing until a
        /// wait-tween callback switches it to ICON_ANIM.
        /// </summary>
        START = 0,
        ICON_ANIM,          // アイコンアニメーション中.
        ICON_FADE_OUT,      // アイコンフェードアウト中
        END
    }

    /// <summary>
    /// Per-icon flight state: its own elapsed time and speed range against the curve shared by all
    /// icons, plus the icon's TweenersPlayer, whose completion callbacks drive the outer state
    /// machine.
    /// </summary>
    private class IconAnimInfo{
        /// <summary>
        /// Seconds into the flight. It starts negative for staggered icons, so such an icon is held
        /// at curve parameter 0 until the time rises past zero.
        /// </summary>
        private float _curTime;
        private ConditionDialogSmallCatIcon _icon;
        private TweenersPlayer _iconPlayer;
        private float _startSpeed;
        private float _endSpeed;
        private Bezier _curve;

        /// <summary>
        /// Stays true until startAnimation runs, then false until executeAnimation reaches curve
        /// parameter 1.
        /// </summary>
        private bool _isAnimEnd = true;



        //============================================================
        /**
         *  コンストラクタ.
         */
        //============================================================
        public IconAnimInfo(ConditionDialogSmallCatIcon icon, AbstractUnit.AbstractTurnContinueEffectParam turnContinueEffect) {
            _icon = icon;
            _iconPlayer = _icon.GetComponent<TweenersPlayer>();
            // The icon prefab must carry a TweenersPlayer, because startAnimation and
            // exitAnimation call it without a check.
            Sys.assert(_iconPlayer != null, "icon TweenersPlayer not added. name : " + _icon.name);

            //----------
            // パラメータ設定.
            //----------
            ConditionDialogSmallCatIcon.IconData iconData = new ConditionDialogSmallCatIcon.IconData(
                true,
                turnContinueEffect
            );
            _icon.setData(iconData);
        }

        //============================================================
        /**
         *  カーブ設定.
         */
        //============================================================
        public void setCurve(Bezier curve) {
            _curve = curve;
        }



        //============================================================
        /**
         *  アニメーション開始.
         *  @param startSpeed       始めの速さ.
         *  @param endSpeed         終わりの速さ.
         *  @param onWaitFinished   待機終了時の処理.
         *  @param onEndFinished    終了時の処理.
         */
        //============================================================
        public void startAnimation(float startSpeed, float endSpeed, EventDelegate.Callback onWaitFinished ,EventDelegate.Callback onEndFinished) {
            _startSpeed = startSpeed;
            _endSpeed = endSpeed;

            // emit passes callbacks here that switch the cut-in's state machine: the wait
            // completion switches it to ICON_ANIM and the end completion to END.
            _iconPlayer.onWaitTweenerFinished.Add(new EventDelegate(onWaitFinished));
            _iconPlayer.onEndTweenerFinished.Add(new EventDelegate(onEndFinished));
            _iconPlayer.playStartTweenerList();
            _isAnimEnd = false;
        }

        //============================================================
        /**
         *  アニメーション更新
         */
        //============================================================
        public void executeAnimation() {
            // Time accumulates from the possibly negative staggered start.
            _curTime += Time.deltaTime;

            //----------
            // カーブスピードの算出
            //----------
            float curTime = (_curTime > 0 ? _curTime : 0);
            // Speed changes linearly from _startSpeed at time 0 to _endSpeed at time 1 and keeps
            // extrapolating beyond that. Time is clamped at 0, so an icon still waiting uses
            // parameter 0 instead of a negative one.
            float curve_speed = (_endSpeed - _startSpeed) * curTime + _startSpeed;
            // 移動しきる.(Bezier.cs より)
            float t = curTime * curve_speed;
            // The curve parameter is elapsed time times current speed and is capped at 1 on
            // arrival. Example: start 1, end 3, time 0.5 gives speed 2 and t = 1, so the icon
            // finishes at that moment.
            if(t >= 1.0f){
                t = 1.0f;
                _isAnimEnd = true;
            }

            // 移動.
            Vector4 pos = _curve.getPoint(t);
            // The Vector4 from getPoint converts implicitly to a Vector3 position, dropping w.
            _icon.gameObject.transform.position = pos;
        }

        //============================================================
        /**
         *  アニメーション終了処理
         */
        //============================================================
        public void exitAnimation(){
            // Snapping to parameter 1 puts the icon at the end even when the state was left early,
            // as executeAnimIcon does when both speeds are zero or below.
            _icon.transform.position = _curve.getPoint(1.0f);
            _iconPlayer.playEndTweenerList();
        }



        /// <summary>
        /// setCutInInfo writes this to stagger the icons.
        /// </summary>
        public float curTime {
            get {
                return _curTime;
            }
            set {
                _curTime = value;
            }
        }

        public bool isAnimEnd {
            get {
                return _isAnimEnd;
            }
        }
    }

    /// <summary>
    /// The two via points are the middle control points of the Bezier. Start asserts that both are
    /// assigned, and entryAnimIcon reads them without a check.
    /// </summary>
    [SerializeField]
    private GameObject _viaPoint1;

    [SerializeField]
    private GameObject _viaPoint2;

    // 最初のスピード.
    [SerializeField]
    private float _startSpeed;

    // 終わりのスピード.
    [SerializeField]
    private float _endSpeed;

    // アイコンの距離差.
    [SerializeField]
    private float _iconsDelay;




    /// <summary>
    /// Update executes this machine every frame. Its states are registered in Awake and switched by
    /// the tween callbacks set up in emit.
    /// </summary>
    private FSMSystem _state = new FSMSystem();

    /// <summary>
    /// Built on entering ICON_ANIM and handed to every IconAnimInfo, so all icons follow the same
    /// path.
    /// </summary>
    private Bezier _curve;

    /// <summary>
    /// The target's world position, captured by setCutInInfo and used as the curve's last point.
    /// </summary>
    private Vector3 _endPos = new Vector3();

    /// <summary>
    /// One entry per effect passed to setCutInInfo; it stays null until that runs.
    /// </summary>
    private IconAnimInfo[] _iconInfos;





    //============================================================
    /**
     *  状態異常の情報を設定する.
     *  @param turnContinueEffect バフ、デバフのパラメータ.
     *  @param color                    テキストの色.
     *  @param target                   [0.3] 昔の引数.
     *  @param desc                     テキストの説明.
     *  @param replaceParam             テキストの説明の置換文字列.
     */
    //============================================================
    public void setCutInInfo(AbstractUnit.AbstractTurnContinueEffectParam turnContinueEffect, Color color, GameObject target, string desc = null, string replaceParam = null) {
        // Wraps the single effect in a one-element array and takes isBuff from the effect, so the
        // array overload's single-effect label branch runs.
        setCutInInfo(
            new AbstractUnit.AbstractTurnContinueEffectParam[]{turnContinueEffect},
            turnContinueEffect.isBuff,
            color,
            target,
            desc,
            replaceParam
        );
    }

    public void setCutInInfo(AbstractUnit.AbstractTurnContinueEffectParam[] turnContinueEffects, bool isBuff, Color color, GameObject target, string desc = null, string replaceParam = null) {
        Sys.assert(turnContinueEffects != null, "turnContinueEffects is null.");
        Sys.assert(turnContinueEffects.Length > 0, "Do not have enough length of turnContinueEffects.");

        //----------
        // 初期化
        //----------
        int length = turnContinueEffects.Length;
        // Replaces any icon set from an earlier call.
        _iconInfos = new IconAnimInfo[length];

        //----------
        // アイコン生成.
        //----------
        ConditionDialogSmallCatIcon[] icons = createIcons(icon, length);
        // パラメータに応じてアイコンを作る.
        for (int i = 0; i < length; i++) {
            _iconInfos[i] = new IconAnimInfo(icons[i], turnContinueEffects[i]);
            // Icon i starts at -i × _iconsDelay seconds. With a delay of 0.2, the third icon
            // starts at -0.4 and waits 0.4 seconds at the curve start before moving.
            _iconInfos[i].curTime = -i * _iconsDelay;
        }
        // 色設定
        labelTop.color = color;
        labelUnder.color = color;
        line.color = color;

        // 説明文.
        if(length <= 1){
            // 現行通りの処理.
            AbstractUnit.AbstractTurnContinueEffectParam effParam = turnContinueEffects[ 0 ];
            // For one effect, the top label is the effect name and the bottom label is desc if
            // given, otherwise the icon's own description. The <<p>> placeholder is then replaced
            // in either text when replaceParam is given.
            labelTop.text = effParam.name;
            if ( desc == null ) {
                labelUnder.text = icon.getDesc();
            } else {
                labelUnder.text = desc;
            }
            if ( replaceParam != null ) {
                labelUnder.text = labelUnder.text.Replace( "<<p>>", replaceParam );
            }
        } else {
            // 単一でない場合の処理
            var loc = SingletonBase<DataManager>.getInstance().masterLocale;
            // For several effects, fixed locale texts chosen by isBuff fill both labels, and desc
            // and replaceParam are not used.
            if(isBuff){
                labelTop.text =
                    loc.get(LocaleDef.CONDITION.CUT_IN_COMPOSITE_CONDITION_BUFF_TOP).msg;
                labelUnder.text =
                    loc.get(LocaleDef.CONDITION.CUT_IN_COMPOSITE_CONDITION_BUFF_UNDER).msg;
            }else{
                labelTop.text =
                    loc.get(LocaleDef.CONDITION.CUT_IN_COMPOSITE_CONDITION_CARE_DEBUFF_TOP).msg;
                labelUnder.text =
                    loc.get(LocaleDef.CONDITION.CUT_IN_COMPOSITE_CONDITION_CARE_DEBUFF_UNDER).msg;
            }
        }

        // 変数設定.
        _endPos = target.transform.position;
    }





    //============================================================
    /**
     *  表示開始処理
     *  @param onFinished 終了時に呼び出す処理.
     */
    //============================================================
    public override void emit(Action onFinished = null) {
        base.emit(onFinished);

        // アニメーション開始
        if(_iconInfos != null){
            // Every icon gets its own pair of callbacks, so with several icons setState is called
            // once per icon for each of ICON_ANIM and END.
            foreach(IconAnimInfo info in _iconInfos){
                info.startAnimation(
                    _startSpeed,
                    _endSpeed,

                    // 移動開始.
                    new EventDelegate.Callback(() => {
                        _state.setState(STATE.ICON_ANIM);
                    }),

                    // 移動終了.
                    new EventDelegate.Callback(() => {
                        _state.setState(STATE.END);
                    })
                );
            }
        }
    }





    //============================================================
    /**
     *  狀態初期化処理。
     */
    //============================================================
    protected virtual void Awake() {
        // 状況初期化.
        _state.init(new Dictionary<STATE, FSMState>
        {
            // 始め。特に処理なし。
            { STATE.START        , null },

            // アイコンアニメーション中.
            { STATE.ICON_ANIM    , new FSMState(
                new FSMState.FSMEntry(entryAnimIcon),
                new FSMState.FSMExecute(executeAnimIcon),
                new FSMState.FSMExit(exitAnimIcon)
            )},

            // アイコンフェードアウト中.
            { STATE.ICON_FADE_OUT, null },
            { STATE.END          , new FSMState(
                new FSMState.FSMEntry(entryExit),
                null,
                null
                )
            }
        });
    }

    //============================================================
    /**
     *  初期化処理
     */
    //============================================================
    protected virtual void Start() {
        // The via points must be assigned in the inspector, because entryAnimIcon builds the curve
        // from them.
        Sys.assert(_viaPoint1 != null, "viaPoint1 is null.");
        Sys.assert(_viaPoint2 != null, "viaPoint2 is null.");
    }

    //============================================================
    /**
     *  毎フレーム更新処理.
     */
    //============================================================
    void Update() {
        // Runs the current state's execute step, which only ICON_ANIM defines.
        _state.execute();
    }





    //============================================================
    // アニメーション関連
    //============================================================
    //------------------------------------------------------------
    /**
     *  アイコンアニメーション開始処理.
     */
    //------------------------------------------------------------
    private void entryAnimIcon(FSMSystem fsm) {
        // カーブ作成.
        _curve = new Bezier(
            icon.gameObject.transform.position,
            _viaPoint1.transform.position,
            _viaPoint2.transform.position,
            _endPos
        );

        // アニメーションカーブの設定.
        if(_iconInfos != null){
            // All icons share this single curve: it runs from the cut-in icon's current position,
            // through the two via points, to the target.
            foreach(IconAnimInfo info in _iconInfos){
                info.setCurve(_curve);
            }
        }
    }

    //------------------------------------------------------------
    /**
     *  アイコンアニメーション処理.
     */
    //------------------------------------------------------------
    private FSMSystem.ACTION executeAnimIcon(FSMSystem fsm) {
        // With both speeds zero or below, the state is left at once without moving any icon, and
        // exitAnimIcon then places them all at the curve end.
        if(_endSpeed <= 0.0f && _startSpeed <= 0.0f){
            // 速度が0以下なら次へ.
            fsm.next();
            return FSMSystem.ACTION.NEXT;
        }

        // The state ends only when every icon has reached parameter 1, so the last, most delayed
        // icon sets the duration.
        int ended = 0;
        foreach(IconAnimInfo info in _iconInfos){
            info.executeAnimation();
            if(info.isAnimEnd){
                ended++;
            }
        }

        // アニメーション終了.
        if( ended >= _iconInfos.Length){
            fsm.next();
            return FSMSystem.ACTION.NEXT;
        }

        // Reached without calling fsm.next while any icon is still short of parameter 1.
        return FSMSystem.ACTION.END;
    }

    //------------------------------------------------------------
    /**
     *  アイコンアニメーション終了処理.
     */
    //------------------------------------------------------------
    private void exitAnimIcon(FSMSystem fsm) {
        // Places each icon at the curve end and starts its end tweens; the completion callback set
        // in emit then switches to END.
        foreach(IconAnimInfo info in _iconInfos){
            info.exitAnimation();
        }
    }

    //------------------------------------------------------------
    /**
     *  終了時の処理
     */
    //------------------------------------------------------------
    private void entryExit(FSMSystem fsm) {
        // Runs once an icon's end tweens have finished and switched the machine to END.
        player.playEndTweenerList();
    }
}
