/*
 * Steps through a tutorial message pack, one message per updateMessageWindow call, setting speaker
 * name, text with the player character's name, face image, voice and BGM volume rate. A message
 * can add speaker notification tasks and can open an extra display: a treasure dialog, an image
 * dialog or a target arrow. These displays are tracked in _tutorialDisps and closed before a
 * message's new displays and on frameOut. Dialogs open through a private task queue run each
 * Update. On end it calls the param's onEnd and fires the FINISH_TUTORIAL_MESSAGE tutorial timing.
 */
using System.Collections.Generic;
using static TaskSystem;

public class TutorialMessageWindow : AbstractMessageWindow
{
	private TutorialMessageWindowParam	_param;
	/// <summary>
	/// Index of the next message to show.
	/// </summary>
	private int							_curMessage;
	
	/// <summary>
	/// Displays to close on the next undisp; entries join through creation callbacks.
	/// </summary>
	private List<ITutorialDisp>			_tutorialDisps = new List<ITutorialDisp>();
	private TaskQueue	_dialogTaskQ = new TaskQueue();
	
	public TutorialMessageWindow()
	{
	}
	
	public TutorialMessageWindowParam param
	{
		set{_param = value;}
	}
	
	override protected int messageCount
	{
		get
		{
			// Without a param, no messages remain.
			if(_param == null)
			{
				return 0;
			}
			
			// Messages still to show; for example, 5 messages with _curMessage 2 gives 3.
			return _param.tutorialMessagePack.getMessages().Count - _curMessage;
		}
	}
	
	override protected bool turnEnabled
	{
		get{return true;}
	}
	
	public override void frameOut()
	{
		// Extra displays are closed before the base frame-out runs.
		undisp();
		base.frameOut();
	}
	
	override protected void onEnd()
	{
		base.onEnd();
		
		// Requires _param to be set; onEnd itself is optional.
		if(_param.onEnd != null)
		{
			_param.onEnd();
		}
		
		NewTutorialManager.getInstance().execTutorial(NewTutorialDef.TIMING.FINISH_TUTORIAL_MESSAGE, null);
	}
	
	protected override void Update()
	{
		base.Update();
		// Advances queued dialog tasks each frame, after the base update.
		_dialogTaskQ.execute();
	}
	
	override protected void updateMessageWindow()
	{
		MasterTutorialMessagePack	tmp	= _param.tutorialMessagePack;
		List<MasterTutorialMessagePack.Message> messages = tmp.getMessages();
		// Precondition: _curMessage is below the message count.
		MasterTutorialMessagePack.Message message = messages[_curMessage];
		
		string exRankerName = getExRankerName(message);
		notificationExRanker(tmp, message);
		
		MessageParam param = new MessageParam();
		param.name					= exRankerName;
		// The text is the message after UIFormat.replaceCharacterName with the current player
		// character's name.
		param.contentString			= UIFormat.replaceCharacterName(message.message, DataManager.getInstance().player.getMine().getCurrentPlayerCharacter().name);
		param.faceSpriteName		= message.image;
		param.voice					= message.se;
		param.volumeRateBGM         = message.volumeRateBGM;
		param.animFaceImage			= message.animFaceImage;
		
		setMessageWindow(param);
		
		// Displays are changed only when the message enables them; otherwise earlier ones stay
		// open.
		if(message.addDispEnabled)
		{
			addDispControll(message);
		}
		
		// Advancing after setup makes messageCount drop by one.
		++_curMessage;
	}
	
	private string getExRankerName(MasterTutorialMessagePack.Message message)
	{
		string exRankerName = string.Empty;
		// No speaker id gives an empty name. With dispName the name is the ranker's own, otherwise
		// a fixed locale string.
		if(message.exRankerId == 0)
		{
			return exRankerName;
		}
		
		if(message.dispName)
		{
			MasterExRanker masterExRanker = DataManager.getInstance().masterExRanker.get(message.exRankerId);
			exRankerName = masterExRanker.name;
		}
		else
		{
			exRankerName = DataManager.getInstance().masterLocale.get(LocaleDef.COMMON.COMMON_147).msg;
		}
		return exRankerName;
	}
	
	private void notificationExRanker(MasterTutorialMessagePack messagePack, MasterTutorialMessagePack.IMessageNotification messageNotification)
	{
		TutorialMessageWindowParam.NotificationSpeakerExRanker notificationSpeakerExRanker = _param.notificationSpeakerExRanker;
		
		// Notifies only when a speaker exists, a handler is set and the message enables
		// notification.
		if(messageNotification.exRankerId == 0)
		{
			return;
		}
		if(notificationSpeakerExRanker == null)
		{
			return;
		}
		if(!messageNotification.notificationEnabled)
		{
			return;
		}
		
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		notificationSpeakerExRanker(tasks, messageNotification);
		// Only non-empty task lists go into the inherited taskQ.
		if(tasks.Count > 0)
		{
			taskQ.add(tasks);
		}
	}
	
	private void addDispControll(MasterTutorialMessagePack.IDispControll dispControll)
	{
		// Previous displays close even when the new kind is NONE.
		undisp();
		switch(dispControll.addDisp)
		{
		case MasterTutorialMessagePack.ADD_DISP.NONE:
			break;
		case MasterTutorialMessagePack.ADD_DISP.TREASURE:
			// contentType arrives as a string and is parsed to Treasure.TYPE.
			dispTreasure(EnumExtension.Parse<Treasure.TYPE>(dispControll.contentType), dispControll.contentId);
			break;
		case MasterTutorialMessagePack.ADD_DISP.IMAGE:
			dispImage(dispControll.contentType, dispControll.contentId);
			break;
		case MasterTutorialMessagePack.ADD_DISP.ARROW:
			dispArrow(dispControll.contentId);
			break;
		default:
			return;
		}
		
	}
	
	private void undisp()
	{
		foreach(ITutorialDisp disp in _tutorialDisps)
		{
			if(disp == null)
			{
				continue;
			}
			disp.close();
		}
		_tutorialDisps.Clear();
	}
	
	private void dispTreasure(Treasure.TYPE type, uint contentId)
	{
		ITreasureContent content = null;
		// Only card, item and lost types are looked up. Money, stone or a failed lookup leaves
		// content null, and no dialog opens.
		switch(type)
		{
		case Treasure.TYPE.CARD:
			content = DataManager.getInstance().masterCard.get(contentId);
			break;
		case Treasure.TYPE.ITEM:
			content = DataManager.getInstance().masterItem.get(contentId);
			break;
		case Treasure.TYPE.LOST_SERIES:
		case Treasure.TYPE.LOST_ENEMY:
			content = DataManager.getInstance().masterLost.getLost(contentId);
			break;
		}
			
		if(content == null)
		{
			return;
		}
		
		var dialogParam = new TreasureSimpleDispDialogParam(content);
		// The dialog joins _tutorialDisps when the task's callback hands it over, not when the
		// task is queued.
		_dialogTaskQ.add(new GameMainWaitDialogTask(dialogParam, (TreasureSimpleDispDialog dialog) => { _tutorialDisps.Add(dialog); }));
	}
	
	private void dispImage(string imageName, uint sizeId)
	{
		var dialogParam = new ImageSimpleDispDialogParam(imageName, sizeId);
		// Image dialog using contentType as the image name and contentId as the size id.
		_dialogTaskQ.add(new GameMainWaitDialogTask(dialogParam, (ImageSimpleDispDialog dialog) => { _tutorialDisps.Add(dialog); }));
	}
	
	private void dispArrow(uint id)
	{
		// Without a setTargetPointIcon hook, no arrow is shown.
		if(_param.setTargetPointIcon == null)
		{
			return;
		}
		_param.setTargetPointIcon(id, 
			(disp) => 
			{
				_tutorialDisps.Add(disp);
			}
		);
	}
}
