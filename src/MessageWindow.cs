/*
 * Message window that takes its messages and callbacks from an IMessageWindowParam. messageCount
 * reports the queue length, and updateMessageWindow dequeues and shows one message per call, so
 * the count drops by one each time. With no param the count is 0, turns are off and the callbacks
 * are skipped.
 */
using System;

public class MessageWindow : AbstractMessageWindow {
	public IMessageWindowParam param {
		get {return _param;}
		set {_param = value;}
	}

	protected override int messageCount {
		get {
			if(_param == null) {
				return 0;
			}

			return _param.messageParamQueue.Count;
		}
	}

	protected override bool turnEnabled {
		get {return _param != null && _param.turnEnabled;}
	}

	public override void onStart(Action<AbstractOverlay> endCallback = null) {
		base.onStart(endCallback);

		if(_param != null && _param.startCallback != null) {
			_param.startCallback();
		}
	}

	/// <summary>
	/// param must be assigned before Start for its turn setting to be applied here.
	/// </summary>
	protected override void Start() {
		base.Start();

		// パラメータからターン周りを設定
		if(_param != null) {
			setTurnEnabled(_param.turnEnabled);
		}
	}

	protected override void onOpened() {
		if(_param == null) {
			return;
		}

		// 開き終わった時
		if(_param.openedCallback != null) {
			_param.openedCallback();
		}
	}

	void onClose() {
		if(_param == null) {
			return;
		}

		// 閉じる演出が終わった時
		if(_param.closeCallback != null) {
			_param.closeCallback();
		}
	}

	protected override void onEnd() {
		base.onEnd();
		if(_param != null && _param.closeCallback != null) {
			_param.closeCallback();
		}
	}

	protected override void updateMessageWindow() {
		// Assumes a param with a non-empty queue, because Queue.Dequeue throws
		// InvalidOperationException when the queue is empty.
		IMessageParam param		= _param.messageParamQueue.Dequeue();
		setMessageWindow(param);
	}

	IMessageWindowParam								_param					= null;
}
