/*
 * Settings for TutorialMessageWindow: a message pack plus optional hooks for speaker
 * notifications, target arrows and the end of the window, each null unless set.
 */
using UnityEngine;
using System;
using static TaskSystem;

public class TutorialMessageWindowParam
{
	/// <summary>
	/// Adds tasks to the given list; the window queues the list only if it ends up non-empty.
	/// </summary>
	public delegate void NotificationSpeakerExRanker(Tasks tasks, MasterTutorialMessagePack.IMessageNotification messageNotification);
	/// <summary>
	/// Must call onCreated with the created display, since that is the only way the window tracks
	/// it for closing.
	/// </summary>
	public delegate void SetTargetPointIcon(uint id, Action<ITutorialDisp> onCreated);
	
	private MasterTutorialMessagePack				_tutorialMessagePack;
	private NotificationSpeakerExRanker				_notificationSpeakerExRanker;
	private SetTargetPointIcon						_setTargetPointIcon;
	private Action									_onEnd;
	
	public TutorialMessageWindowParam(MasterTutorialMessagePack tutorialMessagePack)
	{
		_tutorialMessagePack = tutorialMessagePack;
	}
	
	/// <summary>
	/// Read-only; fixed at construction.
	/// </summary>
	public MasterTutorialMessagePack tutorialMessagePack
	{
		get{return _tutorialMessagePack;}
	}
	
	public NotificationSpeakerExRanker notificationSpeakerExRanker
	{
		get{return _notificationSpeakerExRanker;}
		set{_notificationSpeakerExRanker = value;}
	}
	
	public SetTargetPointIcon setTargetPointIcon
	{
		get{return _setTargetPointIcon;}
		set{_setTargetPointIcon = value;}
	}
	
	public Action onEnd
	{
		get{return _onEnd;}
		set{_onEnd = value;}
	}
}
