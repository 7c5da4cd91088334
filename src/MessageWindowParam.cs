/*
 * Plain settable holder for a message queue, four callbacks and a turn flag, read by
 * MessageWindow.
 */
using System;
using System.Collections.Generic;

public class MessageWindowParam : IMessageWindowParam {
	public Queue<IMessageParam> messageParamQueue {
		get {return _messageParamQueue;}
		set {_messageParamQueue = value;}
	}

	public Action startCallback {
		get {return _startCallback;}
		set {_startCallback = value;}
	}

	public Action openedCallback {
		get {return _openedCallback;}
		set {_openedCallback = value;}
	}

	public Action closeCallback {
		get {return _closeCallback;}
		set {_closeCallback = value;}
	}

	public Action endCallback {
		get {return _endCallback;}
		set {_endCallback = value;}
	}

	public bool turnEnabled {
		get {return _turnEnabled;}
		set {_turnEnabled = value;}
	}

	/// <summary>
	/// The queue starts empty rather than null, so messages can be enqueued straight away; the
	/// setter can replace the whole queue.
	/// </summary>
	Queue<IMessageParam>		_messageParamQueue									= new Queue<IMessageParam>();
	Action						_startCallback;
	Action						_openedCallback;
	Action						_closeCallback;
	Action						_endCallback;
	bool						_turnEnabled		= false;	// 形だけ複数ターン待てるが、grimoireではタップしか使わないので仕方なし.
}
