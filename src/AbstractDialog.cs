/*
 * Base for dialogs opened through the overlay system. init stores the parameter object, drops
 * panel alpha to near zero and starts initCoroutine. That coroutine hooks onOpened and onEnd to
 * the start and end tween lists, starts the subclass's initDialog, waits a frame, plays the start
 * animation and, one frame later, restores alpha. close is guarded by _isClosed, so its callbacks
 * and end animation run once, and the end animation finishing leads to onEnd. The button helpers
 * read CommonButtonParam to set labels and enabled state and to run a callback that may also close
 * the dialog.
 */
using System; // Action利用に必要.
using System.Collections; // IEnumerator使用に必要.
using System.Collections.Generic;
using UnityEngine;

/**
 * ダイアログ基底.
 */
public abstract class AbstractDialog<T> : AbstractOverlay, IDialog where T : class, IDialogParam
{
	#region フィールド
	/// アニメーション
	[SerializeField]
	private TweenersPlayer _dialogAnimPlayer;

	/// タッチマスクを消すかどうか.
	[SerializeField]
	private bool _closeTouchMask = false;
	#endregion

	#region プロパティ
	/**
	 * タッチマスクを消すかどうか.
	 */
	public bool closeTouchMask
	{
		get { return _closeTouchMask; }
	}
	/**
	 * ダイアログのアニメーション.
	 */
	protected TweenersPlayer player
	{
		get { return _dialogAnimPlayer; }
	}
	/**
	 * 閉じているかどうか.
	 */
	protected bool closed
	{
		get { return _isClosed; }
		set { _isClosed = value; }
	}
	/**
	 * ダイアログを閉じたか.
	 */
	private bool _isClosed = false;

	/**
	 * ダイアログパラメータ
	 */
	protected T param
	{
		get { return _param; }
	}
	private T _param = null;
	#endregion

	#region generic定義
	/**
	 * ダイアログの初期化関数.
	 * 派生クラスはここで初期化を行う.
	 */
	protected abstract IEnumerator initDialog();
	#endregion

	#region メンバ関数
	/**
	 * 初期化関数
	 */
	public void init(T param)
	{
		_param = param;
		// Panels stay almost transparent until initCoroutine sets alpha back to 1 after its second
		// frame wait.
		setPanelsAlpha(0.01f);
		StartCoroutine(initCoroutine());
	}

	/**
	 * OverlayManagerに生成された時に呼ばれる.
	 */
	public override void onStart(Action<AbstractOverlay> endCallback = null)
	{
		base.onStart(endCallback);

		// 開始が呼ばれたタイミングでコールバックを呼ぶ.
		callCallback(_param.onStart);
	}

	/**
	 * 閉じるボタンが押された時に呼ばれる.
	 */
	public virtual void onClickClose()
	{
		// The condition lambda returns close()'s result, which is false once the dialog has
		// already closed.
		UIInteractionUtils.clickCancelButtonProc(
			() => { return close(); },
			null,
			null,
			SoundDef.SE_COMMON.MENU_OK,
			SoundDef.SE_COMMON.MENU_CANCEL,
			SoundDef.SE_COMMON.MENU_CANCEL
		);
	}

	/**
	 * ダイアログを閉じる.
	 */
	public override void end()
	{
		// Routed through close, so calls after the first are ignored.
		close();
	}
	#endregion

	#region 継承関数オーバーライド
	/**
	 * コンポーネントの確認.
	 */
	void Start()
	{
		Sys.assert(_dialogAnimPlayer != null, "dialogAnimPlayer is null." + name);
		// _param is set only by init, so init has to run before Start for this check to pass.
		Sys.assert(_param != null, "param is null." + name);
	}
	#endregion

	#region 仮想関数
	/**
	 * ダイアログの初期化終了
	 */
	protected virtual void onOpened()
	{
		// Reached through the start-tween finish hook that initCoroutine registers.
		callCallback(_param.onOpened);
	}

	/**
	 * 終了直前.
	 */
	protected override void onEnd()
	{
		base.onEnd();
		// The base end handling runs first, then the parameter's onEnd callback, then the tutorial
		// check for closed popups.
		callCallback(_param.onEnd);
		NewTutorialManager.getInstance().execTutorial(NewTutorialDef.TIMING.CLOSE_POPUP_DIALOG);
	}

	/**
	 * ダイアログを閉じる.
	 */
	protected virtual bool close(Action callback = null)
	{
		// 既に閉じていたら処理しない
		if (_isClosed)
		{
			// A second close returns false without repeating callbacks or the end animation.
			return false;
		}

		// Set before the callbacks, so a close triggered from inside one of them stops at the guard.
		_isClosed = true;

		// 閉じる直前にコールバックを呼ぶ.
		callCallback(_param.onClose);
		// The caller's callback runs after the parameter's onClose.
		callCallback(callback);

		// 終了アニメーション再生開始.
		_dialogAnimPlayer.playEndTweenerList();

		// The end animation is only started here; onEnd follows when it finishes.
		return true;
	}
	#endregion

	#region 各種設定
	/**
	 * ラベルを設定する.
	 */
	protected void setLabel(UILabel label, CommonButtonParam param)
	{
		// 存在しないパラメータの場合は処理しない.
		if (param == null)
		{
			// A missing button parameter leaves the label's current text and visibility unchanged.
			return;
		}

		// ラベルを設定.
		setLabel(label, param.label);
	}

	/**
	 * ラベルを設定する.
	 */
	protected void setLabel(UILabel label, string str)
	{
		if (label == null)
		{
			return;
		}

		// ラベルが非表示だったら、表示する.
		if (!label.gameObject.activeSelf)
		{
			// Any call with a non-null label makes it visible, even when str is empty.
			label.gameObject.SetActive(true);
		}

		// ラベルのテキスト反映.
		label.text = str;
	}
	#endregion

	#region ボタン処理
	/**
	 * ボタンの状態をパラメータに合わせて更新する.
	 */
	protected void setButtonState(UIButtonCustom button, CommonButtonParam param)
	{
		// 存在しないパラメータの場合は処理しない.
		if (param == null)
		{
			return;
		}

		// ボタンがNULLなら、処理しない.
		if (button == null)
		{
			// Both the parameter and the button must exist before the enabled state is copied.
			return;
		}

		// ボタンの状態を設定.
		button.isEnabled = param.enabled;
	}

	/**
	 * ボタンのコールバック処理.
	 */
	protected void buttonCallbackProc(UIInteractionUtils.If ifCB, CommonButtonParam param)
	{
		UIInteractionUtils.clickButtonProc(
			() =>
			{
				// パラメータが設定されていなかったら処理しない.
				if (param == null)
				{
					// Without a parameter the click condition fails, so no callback runs; the
					// click sound is NONE in that case.
					return false;
				}

				// 個別で設定している条件.
				return ifCB();
			},
			() =>
			{
				// コールバック処理.
				callCallback(param);
			},
			null,
			(param != null) ? param.se : SoundDef.SE_COMMON.NONE,
			SoundDef.SE_COMMON.MENU_CANCEL,
			SoundDef.SE_COMMON.MENU_CANCEL
		);
	}

	/**
	 * コールバックを呼ぶ.
	 */
	protected void callCallback(CommonButtonParam param)
	{
		// パラメータが存在しなければ処理しない.
		if (param == null)
		{
			// A null parameter does nothing, including not closing.
			return;
		}

		// コールバックを呼ぶ.
		callCallback(param.callback);

		// ダイアログを閉じる.
		if (!param.close)
		{
			return;
		}
		// Closing comes after the callback; if that callback already closed the dialog, the
		// _isClosed guard makes this call a no-op.
		close();
	}

	/**
	 * コールバックを呼ぶ.
	 */
	protected void callCallback(Action callback)
	{
		// callbackがnullだった場合は処理しない.
		if (callback == null)
		{
			return;
		}

		// Every Action passed here, including the parameter's onStart, onOpened, onClose and
		// onEnd, goes through this null check.
		callback();
	}
	#endregion

	#region 独自処理
	/**
	 * コルーチンの初期化.
	 */
	protected IEnumerator initCoroutine()
	{
		// 開始アニメーション終了時のコールバック対策.
		_dialogAnimPlayer.onStartTweenerFinished.Add(new EventDelegate(onOpened));

		// 終了コールバック対策.
		_dialogAnimPlayer.onEndTweenerFinished.Add(new EventDelegate(onEnd));

		// 派生クラスの初期化.
		StartCoroutine(initDialog());

		// 1フレーム待つ.
		yield return new WaitForEndOfFrame();

		// 開始前アニメーション
		preStartAnim();

		// 開始アニメーション再生.
		_dialogAnimPlayer.playStartTweenerList();

		//1フレーム待つ
		yield return new WaitForEndOfFrame();
		//UIパネルのalphaを1に戻す
		setPanelsAlpha(1.0f);
	}

	/**
	 * ダイアログ開始後アニメーション後onFinished対策関数.
	 */
	protected void addDialogStartAnimOnFinishedCB(Action callback)
	{
		// Adds to the same list that holds initCoroutine's onOpened hook.
		_dialogAnimPlayer.onStartTweenerFinished.Add(new EventDelegate(() =>
			{
				callback();
			}
		));
	}

	/**
	 * ダイアログ開始後アニメーション後onFinished対策の新規追加を一旦クリアする.
	 */
	protected void clearDialogStartAnimOnFinishedCB()
	{
		// Clears every start-finish handler, including the onOpened hook added in initCoroutine.
		_dialogAnimPlayer.onStartTweenerFinished.Clear();
	}

	/**
	 * 開始前アニメーション
	 */
	protected virtual void preStartAnim()
	{
		// tutorialの起動タイミングチェック.
		NewTutorialManager.getInstance().execTutorial(NewTutorialDef.TIMING.DECISIVE_DIALOG_BANNER);
	}

	/**
	 * 溜まってるUIパネルのアルファをセット.
	 */
	private void setPanelsAlpha(float alpha)
	{
		// Used with 0.01 during init and 1.0 once the start animation has begun.
		foreach (UIPanel uiPanel in uiPanels)
		{
			uiPanel.alpha = alpha;
		}
	}
	#endregion
}
