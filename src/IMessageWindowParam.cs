/*
 * Settings for a message window: a queue of messages, four callbacks and the turnEnabled flag, all
 * settable.
 */
using System;
using System.Collections.Generic;


public interface IMessageWindowParam
{
	Queue<IMessageParam> messageParamQueue { get; set; }

	Action startCallback { get; set; }
	Action openedCallback { get; set; }
	Action closeCallback { get; set; }
	Action endCallback { get; set; }

	bool turnEnabled { get; set; }
}
