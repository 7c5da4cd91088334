using System;
using UnityEngine;

/// <summary>
/// メニューで使用するアイコンの基底クラス
/// </summary>
/// @note なので「cockpitIcon」と付けました
public abstract class AbstractCockpitIcon : AbstractIcon
{
    //=================================================
    // const定数系
    //=================================================
    /// <summary>カメラのdistance微調整値</summary>
    const float CAMERA_DISTANCE_DIFFRENCE = 23500;

    //=================================================
    // 定義系
    //=================================================
    /// <summary>タスクシステムに登録するための引数</summary>
    /// <param name="forceAdd">強制タスク登録用</param>
    /// <param name="tasks">登録するタスクリスト</param>
    /// <returns>登録に成功したかどうか</returns>
    public delegate bool AddTasks(bool forceAdd, params ITask[] tasks);

    //=================================================
    // serialize変数群
    //=================================================
    /// <summary>再生に使用するTweener</summary>
    [SerializeField]
    private TweenersPlayer _player = null;

    //=================================================
    // 変数群
    //=================================================
    /// <summary>使用するシーン</summary>
    private GameMainScene _scene;

    /// <summary>表示状態かどうか</summary>
    private bool _disp;

    /// <summary>終了時のコールバック関数</summary>
    private System.Action<AbstractCockpitIcon> _onEnd;

    /// <summary>タスクシステムへ登録する処理</summary>
    private AddTasks _addTasks;

    //========================================================
    // プロパティ
    //========================================================
    /// <summary>シーンへのアクセサ</summary>
    protected GameMainScene scene { get { return this._scene; } }
    /// <summary>アニメーション用Tweenerのアクセサ</summary>
    public TweenersPlayer player { get { return this._player; } }
    /// <summary>カメラとアイコンの距離を取得するためのプロパティ</summary>
    protected override float targetDistance
    {
        // Scaling uses the camera's orbit distance, not the distance from the camera to this icon,
        // so every cockpit icon in the scene shrinks by the same amount.
        get { return this._scene.cameraCtrl.distance; }
    }
    /// <summary>アイコン小さくなり始めるdistance</summary>
    protected override int cameraDistanceMin
    {
        // Below this distance the icon keeps its full size; shrinking happens between this value
        // and cameraDistanceMax.
        get { return 1500; }
    }
    /// <summary>アイコン小さくなり終わるdistance</summary>
    protected override int cameraDistanceMax
    {
        // From this distance on the icon stays at its smallest size. The range is 1500 to 17500, a
        // span of 16000.
        get { return 17500; }
    }

    /// <summary>表示状態アクセサ</summary>
    protected bool dispFlg { get { return this._disp; } }

    /// <summary>終了時のコールバック関数アクセサ</summary>
    public System.Action<AbstractCockpitIcon> onEndCB { set { this._onEnd = value; } }

    /// <summary>
    /// タスクシステムへ登録するコールバック設定
    /// </summary>
    /// <param name="addTasks">登録関数</param>
    public void setCB(AddTasks addTasks)
    {
        this._addTasks = addTasks;
	}

    //========================================================
    // 継承と実装
    //========================================================
    /// <summary>
    /// 初期化済み後に表示する
    /// </summary>
    public virtual void start()
    {
        // Repeated start calls do nothing while the icon is shown, so the start tween is not
        // restarted.
        if (this._disp){ return; }
        this._disp = true;

		// With a tweener the object is not activated here, so the start tween must take care of
		// showing it. Without one, visibility is only toggled by SetActive.
		if(this.player != null) {
			// If the start tween is still running, the call returns after the flag is already set,
			// so the icon counts as shown even though no tween was started again.
			if (this.player.isStartTweenerListEnded() == false) { return; }

			// トゥイーン再生
			this.player.playStartTweenerList();
		}
		else {
			gameObject.SetActive(true);
		}
	}

    /// <summary>
    /// 終了アニメーション開始
    /// </summary>
    public virtual void end()
    {
		// The end callback is added before undisp plays the end tween, so onEnd runs when the
		// tween finishes and destroys the icon.
		if(this.player != null) {
			if (this.player.isEndTweenerListEnded() == false) { return; }

			// 既に非表示なら終了トゥイーンは再生されないので直接終了
			if (!this._disp) { this.onEnd(); return; }

			// 終了時コールバック登録
			this.player.onEndTweenerFinished.Add(new EventDelegate(this.onEnd));
		}

		// 消去
		undisp();

		// Tweenerが無い場合はその場で終了処理
		if(this.player == null) { this.onEnd(); }
	}

    /// <summary>
    /// 表示処理
    /// </summary>
    public virtual void disp()
    {
		this.start();
    }

    /// <summary>
    /// 非表示処理
    /// </summary>
    public virtual void undisp()
    {
        if (!this._disp) { return; }
        this._disp = false;

		// _disp is cleared before the tween check, so a call made while the end tween is running
		// marks the icon hidden without replaying it.
		if(this.player != null) {
			if (this.player.isEndTweenerListEnded() == false) { return; }

			// トゥイーン再生
			this.player.playEndTweenerList();
		}
		else {
			// Without a tweener the icon is only deactivated here; end runs onEnd itself.
			gameObject.SetActive(false);
		}
    }

    /// <summary>
    /// 強制的に終了させる
    /// </summary>
    public virtual void forceEnd()
    {
		// This destroys the object at once and skips the end tween and the _onEnd callback.
		Destroy(gameObject);
	}

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="scene">使用するシーン</param>
    /// <param name="followObj">ワールド位置を下に追随する3Dオブジェクト</param>
    protected void init(GameMainScene scene, Transform followObj)
    {
        // The scene must be stored before start runs, because targetDistance reads
        // _scene.cameraCtrl.
        Sys.assert(scene != null, "scene is null.");
        this._scene = scene;

		// 親子付け
		init(followObj);

        // スタート
        this.start();
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="scene">使用するシーン</param>
    /// <param name="followObj">ワールド位置を下に追随する3Dオブジェクト</param>
    protected void init(GameMainScene scene, GameObject followObj)
    {
        // followObj must be non-null; its transform is read here with no check.
        this.init(scene, followObj.transform);
    }



    // 終了コールバック
    /// <summary>
    /// 終了時コールバック
    /// </summary>
    protected virtual void onEnd()
    {
        // コールバック呼び出し
        if (this._onEnd != null) { this._onEnd(this); }
        
        //自身破壊
        GameObject.Destroy(this.gameObject);
    }

    /// <summary>
    /// タスクリスト登録関数
    /// </summary>
    /// <param name="forceAdd">強制タスク登録</param>
    /// <param name="tasks">登録するタスク群</param>
    /// <returns>登録に成功したかどうか</returns>
    protected bool addTasks(bool forceAdd, params ITask[] tasks)
    {
        // Returns false when no register function has been set through setCB, so callers cannot
        // tell this case apart from a refused registration.
        if (this._addTasks == null) { return false; }
        return this._addTasks(forceAdd, tasks);
    }
}
