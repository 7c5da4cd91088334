/*
 * Shows queued text messages one at a time in a sliding banner. addInfomation only enqueues;
 * Update checks the queue and, while the state machine is idle, shows the panel and enters
 * FRAME_IN, which dequeues the next message into the label and plays the text tween.
 * finishedFrameIn, which nothing here calls, records a target one label width to the left and
 * switches to WAIT. After _waitTime seconds, FRAME_OUT slides the label left until it reaches that
 * target, then clears it and returns to NONE. Awake disables the component, so Update runs only
 * once something enables it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ゲーム共通ディレクター枠用プレハブコントローラー
/// </summary>
public class InfomationController : AbstractPrefab,IGameMainCockpitPrefab
{
    /// 情報非表示用オブジェクト
    [SerializeField]
    private GameObject _infoObjects = null;

    /// 情報表示用ラベル
    [SerializeField]
    private UILabel _infoLabel = null;

    /// 情報を表示したまま待っている時間
    [SerializeField]
    private float _waitTime = 0f;

    /// フレームアウトのスピード
    [SerializeField]
    private float _frameOutSpeed = 0f;

    /// テキスト部分のTweenersPlayer
    [SerializeField]
    private TweenersPlayer _multipleTweenPlayer = null;

    /// 情報部分のTweenersPlayer
    [SerializeField]
    private TweenersPlayer _objectMtp = null;

    /// <summary>
    /// Holds the pending messages as objects, and each one is turned into text with ToString when
    /// dequeued.
    /// </summary>
    private Queue _infoQueue = new Queue();

    private FSMSystem _fsmSystem = new FSMSystem();

    private Vector3 _frameOutPosition = Vector3.zero;

    /// <summary>
    /// Seconds spent in WAIT for the current message; it is reset to zero on leaving that state.
    /// </summary>
    private float _waitCurrentTime = 0f;

    public GameMainCockpit.Button[] gameMainCockpitButtons {
        get { return null; }
    }

    #region [プレフィックス共通メソッド]
    public override void setParam( AbstractPrefabParam prefabParam ) {
        InfomationControllerParam par = prefabParam as InfomationControllerParam;
        if ( par == null ) {
            return;
        }

        transform.localPosition = par.localPosition;
    }
    #endregion
    #region [外部呼び出しメソッド]

    /// <summary>
    /// フレームイン終了時の処理
    /// </summary>
    public void finishedFrameIn() {

        // フレームアウトのターゲット座標を保存
        var framePosition = _infoLabel.transform.localPosition;
        // The target is one label width to the left: at x 100 with width 300, the slide ends at x
        // -200.
        framePosition.x -= _infoLabel.width;
        _frameOutPosition = framePosition;

        _fsmSystem.setState( INFOMATION_STATE.STATE_WAIT );
    }


    public void addInfomation(string info) {
        _infoQueue.Enqueue( info );
    }
    #endregion
    #region [内部メソッド]

    private void Awake() {
        // Updateメソッドを止める
        enabled = false;
    }

    private void Start(){
        Sys.assert( _infoObjects != null, "info Objects is null." );
        Sys.assert( _infoLabel != null, "info Label is null." );
        Sys.assert( _multipleTweenPlayer != null, "multiple TweenPlayer is null." );
        Sys.assert( _objectMtp != null, "object Mtp is null." );

        // 情報テキストの初期化
        _infoLabel.text = string.Empty;

        initFsmSystem();

        // 情報テキストを非表示にする
        _infoObjects.SetActive( false );
    }

    private void Update() {

        // 新しい情報があるか確認
        checkNewInformation();

        _fsmSystem.execute();
    }

    /// <summary>
    /// ステートマシンの初期化
    /// </summary>
    private void initFsmSystem() {
        // NONE has no state object; FRAME_IN only has an entry action, and WAIT and FRAME_OUT only
        // run each frame. FRAME_IN can dequeue without checking, because checkNewInformation
        // enters it only with a non-empty queue.
        _fsmSystem.init( new Dictionary<INFOMATION_STATE, FSMState> {
			{ INFOMATION_STATE.STATE_NONE, null },
			{ INFOMATION_STATE.STATE_FRAME_IN, new FSMState( entryFrameIn, null, null ) },
            { INFOMATION_STATE.STATE_WAIT, new FSMState( null, executeWait, null ) },
			{ INFOMATION_STATE.STATE_FRAME_OUT, new FSMState( null, executeFrameOut, null ) }
		} );

        // 状態を次へ
        _fsmSystem.setState( INFOMATION_STATE.STATE_NONE );
    }

    /// <summary>
    /// 情報文を入れてフレームイン
    /// </summary>
    private void entryFrameIn( FSMSystem fsm ) {
        // 情報文を入れる
        _infoLabel.text = _infoQueue.Dequeue().ToString();

        // フレームイン処理
        _multipleTweenPlayer.playStartTweenerList();
    }

    private FSMSystem.ACTION executeWait( FSMSystem fsm ) {

        _waitCurrentTime += Time.deltaTime;

        // 指定時間表示したままになったら
        if ( _waitCurrentTime >= _waitTime ) {

            // フレームアウト処理へ
            _fsmSystem.setState( INFOMATION_STATE.STATE_FRAME_OUT );
            _waitCurrentTime = 0f;
        }

        // Always loops; the state changes only through setState.
        return FSMSystem.ACTION.LOOP;
    }

    /// <summary>
    /// フレームアウト
    /// </summary>
    private FSMSystem.ACTION executeFrameOut( FSMSystem fsm ) {

        // Slides left by speed times frame time: at speed 200 and 0.016 s, the label moves 3.2
        // units.
        _infoLabel.transform.SetLocalPosX( _infoLabel.transform.localPosition.x - _frameOutSpeed * Time.deltaTime );

        // Uses at-or-past, so a slide that overshoots the target still ends.
        if ( _frameOutPosition.x >= _infoLabel.transform.localPosition.x ) {
            _fsmSystem.setState( INFOMATION_STATE.STATE_NONE );

            finishedFrameOut();
        }

        return FSMSystem.ACTION.LOOP;
    }

    /// <summary>
    /// フレームアウト終了
    /// </summary>
    private void finishedFrameOut(){
        // 情報文を消去
        _infoLabel.text = string.Empty;

        // The label returns to the origin, not to where it was before sliding.
        _infoLabel.transform.SetLocalPos( 0f, 0f, 0f );

        // ステートを初期化
        _fsmSystem.setState( INFOMATION_STATE.STATE_NONE );

        _objectMtp.playEndTweenerList();
    }

    /// <summary>
    /// フレームアウト終了時に処理
    /// </summary>
    private void onFinished() {
        // 情報テキストを非表示に
        _infoObjects.SetActive( false );
    }

    /// <summary>
    /// 新しい情報を確認
    /// </summary>
    private void checkNewInformation() {
        // 新しい情報があるか
        if ( _infoQueue.Count <= 0 ) {
            return;
        }

        // 現ステートが初期化状態でなかったら
        if ( _fsmSystem.getCurState<INFOMATION_STATE>() != INFOMATION_STATE.STATE_NONE ) {
            // Only one message is on screen at a time, and later ones wait in the queue.
            return;
        }

        // 情報オブジェクトが非アクティブであるか
        if ( !_infoObjects.activeSelf ) {
            // The panel tween and sound play only when the panel was hidden, so back-to-back
            // messages reuse the visible panel.
            _infoObjects.SetActive( true );

            // オブジェクトのフレームイン
            _objectMtp.playStartTweenerList();

            SoundManager.getInstance().playSE( SoundDef.SE_COMMON.WINDOW_2 );
        }

        // フレームイン処理へ
        _fsmSystem.setState( INFOMATION_STATE.STATE_FRAME_IN );
    }
    #endregion
    #region [列挙型]

    enum INFOMATION_STATE {
		/// NONE
		STATE_NONE = 0,

        /// フレームイン処理
        STATE_FRAME_IN,

        /// 情報を表示したまま待つ
        STATE_WAIT,

		/// フレームアウト処理
		STATE_FRAME_OUT
	}
    #endregion
}

public class InfomationControllerParam : AbstractPrefabParam {
}
