/*
 * Shows the continue-or-give-up choice with localized labels. The right button calls the caller's
 * continue callback and lets the dialog close. The left button opens a second dialog through the
 * TaskQueue: a plain confirm when nothing is held temporarily, and a TempItemDialog otherwise.
 * Both inner choices lead back here: continue clears the _touched lock so a button can be pressed
 * again, and give-up queues the give-up callback followed by end(). Closing calls any given
 * callback and then frames out the optional message window; ending also ends the queue.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ダイアログパラメータのクラス
/// </summary>
public class ContinueDialogParam : AbstractDialogParam {
	// グローバル変数.
	private System.Action _continueCallback;
	private System.Action _giveUpCallback;
	private MessageWindow _messageWindow;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public ContinueDialogParam(System.Action continueCallback = null, System.Action giveUpCallback = null, MessageWindow messageWindow = null) {
		// All three are optional; a null message window is skipped when closing.
		_continueCallback = continueCallback;
		_giveUpCallback = giveUpCallback;
		_messageWindow = messageWindow;
	}

	/// <summary>
	/// 出ていくコールバック
	/// </summary>
	public System.Action giveUpCallback{
		get{return _giveUpCallback;}
	}

	/// <summary>
	/// コンティニューを選択したときのコールバック
	/// </summary>
	public System.Action continueCallback{
		get{return _continueCallback;}
	}

	/// <summary>
	/// メッセージウィンドウを取得
	/// </summary>
	public MessageWindow messageWindow{
		get{return _messageWindow;}
	}
}

/// <summary>
/// コンティニューダイアログのクラス
/// </summary>
public class ContinueDialog : AbstractDialog <ContinueDialogParam> {
	//=========================================================================
	// インスペクタで設定するフィールド.
	//=========================================================================
	[SerializeField] private UILabel _labelTitle;		// タイトルラベル
	[SerializeField] private UILabel _labelContent;		// コンテンツラベル

	[SerializeField] private UILabel _labelLeftButton;	// 左ボタンラベル
	[SerializeField] private UILabel _labelRightButton;	// 右ボタンラベル
	//=========================================================================

	//=========================================================================
	// フィールド.
	//=========================================================================
	private bool _touched;	// タッチしたかどうか.

	// タスクキュー
	private TaskQueue _taskQ = new TaskQueue();
	//=========================================================================

	//=========================================================================
	// コールバック.
	//=========================================================================

	/// <summary>
	/// 左ボタンを押したときのコールバック
	/// </summary>
	public void onClickLeftButton() {
		UIInteractionUtils.clickCancelButtonProc(

			() => {
				if(_touched) {
					return false;
				}

				if(closed) {
					return false;
				}

                // Reads the current character's temporary holdings to choose which confirmation to
                // show.
                PlayerCharacter playerCharacter = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter();
				// 再度確認アイテムがあるかどうか.
                int posCardCount = playerCharacter.getTempPosCards().Count;
                int itemCount = playerCharacter.getTempItems().Count;
                int lostCount = playerCharacter.getTempLosts().Count;
                uint money = playerCharacter.tempMoney;
                uint stone = playerCharacter.tempStones;

				// The counts are added as int and then promoted to long when the uint money is
				// added. For example, 0 cards, 2 items, 0 losts, 0 money and 0 stones give 2,
				// which takes the TempItemDialog path.
				long typeCount = posCardCount + itemCount + lostCount + money + stone;

				if(typeCount == 0) {
					DataManager dm = SingletonBase<DataManager>.getInstance();
					MasterLocaleDriver ml = dm.masterLocale;

					CommonDialogDoubleButtonParam param = new CommonDialogDoubleButtonParam();
					param.titleLabel = ml.get(LocaleDef.DUNGEON.ContinueConfirmTitle).msg;
					param.contentLabel = ml.get(LocaleDef.DUNGEON.ContinueConfirmText).msg;
					param.rightButton.label = ml.get(LocaleDef.DUNGEON.ContinueConfirmButton_Continue).msg;
					// Continue only unlocks the buttons; give-up runs the give-up path.
					param.rightButton.callback = onClickContinue;
					param.leftButton.label = ml.get(LocaleDef.DUNGEON.ContinueConfirmButton_GiveUp).msg;
					param.leftButton.callback = onClickGiveUp;
					
					_taskQ.add(
						new GameMainWaitDialogTask(
							param
						)
					);

				} else {
					// Passes the same give-up and continue handlers as the plain confirm.
					_taskQ.add(
						new GameMainWaitDialogTask(
							new TempItemDialogParam(
								TempItemDialog.TYPE.CONTINUE,
								null,
								onClickGiveUp,
								onClickContinue
							)
						)
					);
				}

				// Locks both buttons until onClickContinue clears the flag; give-up ends the
				// dialog instead.
				_touched = true;

				return true;
			}
		);

	}

	/// <summary>
	/// 右ボタンを押したときのコールバック
	/// </summary>
	public void onClickRightButton() {
		UIInteractionUtils.clickDecideButtonProc(

			() => {
				if(_touched) {
					return false;
				}

				if(closed) {
					return false;
				}

                // Unlike the left button, the caller's continue callback is called directly with
                // no confirmation.
                callCallback(param.continueCallback);

				// closeしたいのでtrue.
				return true;
			}
		);
	}
	//=========================================================================

	/// <summary>
	/// Update処理.
	/// </summary>
	private void Update() {
		_taskQ.execute();
	}

	/// <summary>
	/// 終了時の処理
	/// </summary>
	protected override void onEnd() {
		base.onEnd();

		// The queue is ended together with the dialog, after the base end handling.
		_taskQ.end();
	}

	//=========================================================================
	// 処理.
	//=========================================================================

	/// <summary>
	/// ダイアログの初期化
	/// </summary>
	protected override IEnumerator initDialog() {
		updateLabels();
		yield break;
	}

	/// <summary>
	/// ダイアログを閉じる
	/// </summary>
	/// <param name="callback">閉じた後のコールバック</param>
	/// <returns>処理結果</returns>
	protected override bool close(System.Action callback = null) {
		return base.close(
			() => {
				// The caller's callback runs first; then the message window, if one was given, is
				// framed out.
				callCallback(callback);
				if(param.messageWindow != null) {
					param.messageWindow.frameOut();
				}
			}
		);
	}

	/// <summary>
	/// ラベルを更新
	/// </summary>
	private void updateLabels() {
		// 文言取得
		DataManager dm = SingletonBase<DataManager>.getInstance();
		MasterLocaleDriver ml = dm.masterLocale;

		// タイトルラベル
		setLabel(_labelTitle, ml.get(LocaleDef.DUNGEON.DialogTitle_ContinueConfirm).msg);

		// コンテンツラベル
		setLabel(_labelContent, ml.get(LocaleDef.DUNGEON.LabelText_ContinueConfirmMessage).msg);

		// 左ボタンラベル
		setLabel(_labelLeftButton, ml.get(LocaleDef.DUNGEON.DialogButton_ContinueConfirmLeft).msg);

		// 右ボタンラベル
		setLabel(_labelRightButton, ml.get(LocaleDef.DUNGEON.DialogButton_ContinueConfirmRight).msg);

	}

	/// <summary>
	/// 出ていくボタンを押したときのコールバック
	/// </summary>
	private void onClickGiveUp() {
		// Queued rather than run at once, so the give-up callback and end() happen from Update
		// through the queue.
		_taskQ.add(
			new Task(
				() => {
					callCallback(param.giveUpCallback);
					end();
				}
			)
		);
	}

	/// <summary>
	/// コンティニューコールバック
	/// </summary>
	private void onClickContinue() {
		// Only unlocks the buttons; the continue dialog stays open for another choice.
		_touched = false;
	}
	//=========================================================================
}
