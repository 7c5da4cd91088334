/*
 * Base for one card slot in the hand. Awake instantiates a card display prefab under a parent,
 * then updateCardInfo pushes a possessed card, grade and constraint into that display, colouring
 * and locking it by an injected usability check. The TweenersPlayer fields hold the tween sets a
 * controller drives for frame and focus animations. A private task queue, stepped every Update,
 * runs work such as the unusable-card dialog; while it is non-empty isExecuteTask reports true and
 * addTasks refuses new work unless forced. init must supply the check before updateCardInfo or
 * isUsable runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//----------------------------------------------------------------------------
/// <summary>
/// 手札カード基底クラス
/// </summary>
//----------------------------------------------------------------------------
public abstract class AbstractHandCard : MonoBehaviour
{
    //////////////////////////////////////////////////////////////////////////////////////////////
    // 定数系
    ////////////////////////////////////////////////////////////////////////////////////////////// 
    public const int INVALID_INDEX = -1;

    //////////////////////////////////////////////////////////////////////////////////////////////
    // 変数系
    ////////////////////////////////////////////////////////////////////////////////////////////// 
    // カード用のTweenersPlayer
    // 全フレームIn／Out
    [SerializeField]
    protected TweenersPlayer _frameInOutPlayer = null;
    // フォーカスIn／Out
    [SerializeField]
    protected TweenersPlayer _focusAnimPlayer = null;
    // 非フォーカスIn／Out
    [SerializeField]
    protected TweenersPlayer _notFocusAnimPlayer = null;
    // フォーカス時枠（＋α）演出Out
    [SerializeField]
    protected TweenersPlayer _focusFrameOutPlayer = null;
    // 非フォーカス時枠（＋α）演出Out
    [SerializeField]
    protected TweenersPlayer _notFocusFrameOutPlayer = null;
    
    // あたり判定用
    [SerializeField]
    protected BoxCollider _boxCollider = null;

    // カードの親
    [SerializeField]
    private Transform _cardObjParent = null;

    // カードプレハブ (60番)（FaceIDより取得）
    [SerializeField]
    private CardObject _cardObjPrefab = null;

    // カード表示用
    protected CardObject _commonCardObj = null;

    // 置換などで変化する持ち方
    protected MasterCard.TYPE _type = MasterCard.TYPE.MOVE;

    // 表示しているカード情報
    protected PossessionCard _card = null;

    // 表示しているグレード
    private Nullable<MasterClass.GRADE> _grade = null;

    // 使用可能か判定する処理
    private Func<Card, List<string>, bool> _isUsable;

    // 使用可能時のカードの表示用色
    [SerializeField]
    protected Color _canUseColor = Color.white;

    // 使用不可時のカードの表示用色
    [SerializeField]
    protected Color _cantUseColor = Color.red;

    // 自身のカードの位置
    protected int _index = INVALID_INDEX;

    // タスクキュー
    // @note タスクを行っている最中は操作などを受け付けないよ
    private TaskQueue _taskQ = new TaskQueue();

    // 使用前提で表示する文言群
    private List<string> _noEffectStrings = new List<string>();



    //////////////////////////////////////////////////////////////////////////////////////////////
    // プロパティ群
    ////////////////////////////////////////////////////////////////////////////////////////////// 
    // カード情報
    public PossessionCard card
    {
        get { return this._card; }
        set { this._card = value; }
    }

    // Typeセット
    public MasterCard.TYPE type
    {
        get { return this._type; }
        set { this._type = value; }
    }

    // 全フレームInOut
    public TweenersPlayer frameInOutPlayer { get { return this._frameInOutPlayer; } }
    // フォーカスInOut
    public TweenersPlayer focusAnimPlayer { get { return this._focusAnimPlayer; } }
    // 非フォーカスInOut
    public TweenersPlayer notFocusAnimPlayer { get { return this._notFocusAnimPlayer; } }
    // フォーカスFrameInOut
    public TweenersPlayer focusFrameOutPlayer { get { return this._focusFrameOutPlayer; } }
    // 非フォーカスFrameInOut
    public TweenersPlayer notFocusFrameOutPlayer { get { return this._notFocusFrameOutPlayer; } }
    // あたり判定オブジェクト
    public BoxCollider boxCollider { get { return this._boxCollider; } }

    // カード位置
    public int index
    {
        get { return this._index; }
        set { this._index = value; }
    }

    // 枠のグレード
    protected Nullable<MasterClass.GRADE> grade { get { return this._grade; } }

    //////////////////////////////////////////////////////////////////////////////////////////////
    // 外部クラス用
    ////////////////////////////////////////////////////////////////////////////////////////////// 

    // 初期化
    public void init(Func<Card, List<string>, bool> isUsable)
    {
        // Stores the check used by updateCardInfo and isUsable: it receives the card data (null
        // for an empty slot) and a list it may fill with messages, and returns whether the card
        // can be used.
        this._isUsable = isUsable;
    }

    // 押下時
    public virtual void onClick()
    {
    }

    // 長押し時
    public virtual void onLongPress()
    {
    }

    // カード設定
    public virtual void updateCardInfo(MasterCard.TYPE type, PossessionCard card, bool isConstraint, Nullable<MasterClass.GRADE> grade)
    {
        // 設定しとく
        this._type = type;
        this._card = card;
        this._grade = grade;

        // カード枠を標準化
        this._commonCardObj.updateCardInfo(card, grade);

        // Cardクラスの情報だけ取得しておく
        bool isNull = (this._card != null);
        // isNull is true when a card is present; for an empty slot cardData stays null and is
        // still passed to the usability check.
        Card cardData = isNull ? this._card.data : null;

        // 使用可能な条件を満たしているか
        List<string> noEffectStrings = new List<string>();
        // The local isUsable holds the negated check, so it is true when the card cannot be used;
        // that case picks _cantUseColor and locks the card.
        bool isUsable = (!this._isUsable(cardData, noEffectStrings));

        // カードの色とロック状態にする
        this._commonCardObj.setCardColor(isUsable ? this._cantUseColor : this._canUseColor);
        // A slot is locked when it is past the hand limit (isConstraint) or fails the check; only
        // the first collected message is shown, and an empty list shows string.Empty.
        this._commonCardObj.setLock(isConstraint || isUsable);

        // 制約情報を入れる
        this._commonCardObj.setConstraint(isConstraint);

        // 使用制限のある文言を表示
        this._commonCardObj.setNoEffectString(noEffectStrings.Count > 0 ? noEffectStrings[0] : string.Empty);
    }

    public virtual bool onLoadedMainTex()
    {
        // The controller polls this for every slot that has a card to decide when all main
        // textures are ready.
        return this._commonCardObj.onLoaded;
    }

    // 再生中かどうか
    public bool isExecuteTask()
    {
        // タスクキュー空でない場合
        return (!this._taskQ.isEmpty);
    }
    
    //////////////////////////////////////////////////////////////////////////////////////////////
    // Unityイベント群
    ////////////////////////////////////////////////////////////////////////////////////////////// 
    protected virtual void Awake()
    {
        Sys.assert(this._cardObjParent != null, "cardObjParent is null.");
        Sys.assert(this._cardObjPrefab != null, "cardObjPrefab is null.");

        // 生成して親子付けして位置・サイズ修正
        GameObject obj = UnityEngine.Object.Instantiate(this._cardObjPrefab.gameObject) as GameObject;
        // Passing false keeps the prefab's local position, rotation and scale relative to the new
        // parent instead of keeping its world transform.
        obj.transform.SetParent(this._cardObjParent, false);

        // カードオブジェクト分類
        this._commonCardObj = obj.GetComponent<CardObject>();
        // The prefab must carry a CardObject; every later display call goes through
        // _commonCardObj, so Awake has to run before updateCardInfo.
        Sys.assert(this._commonCardObj != null, "commonCardObj is null.");
    }
    
    protected virtual void Start()
    {
    }
    

    protected virtual void Update()
    {
        // Steps the queued tasks once per frame; this drains the queue that isExecuteTask and
        // addTasks look at.
        this._taskQ.execute();
    }


    //////////////////////////////////////////////////////////////////////////////////////////////
    // 内部処理
    ////////////////////////////////////////////////////////////////////////////////////////////// 

    // 使用可能か判定する
    protected bool isUsable()
    {
        // カードが設定されていない
        return (this._card == null) ? false : this._isUsable(this._card.data, this._noEffectStrings);
    }

    // 使用不可のメッセージを表示する
    protected void dispUnusableCardMsg(Action buttonCallback = null)
    {
        // 何かしらのオーバーレイを表示中なら出さない
        OverlayManager overlayManager = SingletonBaseWithGameObject<OverlayManager>.getInstance();
        // Returns without a dialog when any overlay is already shown, so buttonCallback is never
        // called in that case.
        if (overlayManager.isDispAnyOverLay()) { return; }

        // ダイアログの設定
        CommonDialogSingleButtonParam param = new CommonDialogSingleButtonParam();
        MasterLocaleDriver mld = SingletonBase<DataManager>.getInstance().masterLocale;
        param.titleLabel = mld.get(LocaleDef.COMMON.CONFIRM).msg;
        param.contentLabel = mld.get(LocaleDef.COMMON.CARD_UNUSABLE).msg;
        param.button.label = mld.get(LocaleDef.COMMON.OK).msg;
        param.onClose = buttonCallback;

        // ダイアログ表示タスクを登録
        TaskSystem.Tasks tasks = new TaskSystem.Tasks();
        tasks.Add(new GameMainWaitDialogTask(param, null, true, false));
        // Queued without force, so if the queue is busy the dialog is dropped with no notice.
        this.addTasks(tasks);
    }

    // タスクをキューに詰める
    protected bool addTasks(TaskSystem.Tasks tasks, bool isForce = false)
    {
        // タスクがもう入っている
        if ((!isForce) && !this._taskQ.isEmpty) { return false; }

        // タスクに登録
        this._taskQ.add(tasks);

        // With isForce set, tasks are added even to a non-empty queue; false tells the caller
        // nothing was added.
        return true;
    }
}
