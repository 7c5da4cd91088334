/*
 * Converts master message records into IMessageParam queues for display, keeping list order; one
 * variant picks a random group from a dictionary, another maps dungeon tips with the title as
 * name.
 */
using System.Collections.Generic;

public static class MessageUtils
{
	public static IMessageParam getMessgeParam(AbstractMasterExRankerMessage message, System.Func<string, string> replaceContent = null)
	{
		DataManager dataMgr = SingletonBase<DataManager>.getInstance();

		MessageParam param = new MessageParam();
		// An exRankerId of 0 leaves name and face sprite unset.
		if (0 != message.exRankerId)
		{
			MasterExRanker exRanker = dataMgr.masterExRanker.get(message.exRankerId);
			param.name			= exRanker.name;
			param.faceSpriteName	= ExRankerUtils.getImagePatternName(exRanker.id, message.imagePattern);
		}
		param.contentString	= message.message;
		// The optional replacer rewrites the message text before it is stored; without one the
		// text is used as is.
		if (null != replaceContent)
		{
			param.contentString = replaceContent(param.contentString);
		}
		param.voice			= message.voice;
		param.volumeRateBGM	= message.volumeRateBGM;
		param.animFaceImage	= message.animFaceImage;

		return param;
	}

	public static Queue<IMessageParam> getMessageQueue<T>(List<T> messages, System.Func<string, string> replaceContent = null) where T : AbstractMasterExRankerMessage
	{
		Queue<IMessageParam> messageParamQueue = new Queue<IMessageParam>();

		foreach(T masterMessage in messages)
		{
			IMessageParam param = getMessgeParam(masterMessage, replaceContent);
			messageParamQueue.Enqueue(param);
		}

		return messageParamQueue;
	}
	
	public static Queue<IMessageParam> getDungeonTipsMessageQueue(List<MasterDungeonTipsMessage> messages)
	{
		Queue<IMessageParam> messageParamQueue = new Queue<IMessageParam>();
		
		foreach(MasterDungeonTipsMessage masterMessage in messages)
		{
			// Tips carry only name, text and BGM volume; voice and face fields stay at their
			// defaults.
			MessageParam param = new MessageParam();

			param.name			= masterMessage.title;
			param.contentString	= masterMessage.message;
			param.volumeRateBGM	= masterMessage.volumeRateBGM;
			
			messageParamQueue.Enqueue(param);
		}
		
		return messageParamQueue;
	}

	public static Queue<IMessageParam> getMessageQueue<T>(System.Func<Dictionary<uint, List<T>>> getMessages, System.Func<string, string> replaceContent = null) where T : AbstractMasterExRankerMessage
	{
		Dictionary<uint, List<T>> messages = getMessages();
		
		List<uint> keys = new List<uint>(messages.Keys);
		
		// An empty dictionary yields an empty queue.
		if( keys.Count <= 0 ) {
			return new Queue<IMessageParam>();
		}
		
		// One key is picked at random and only its list becomes the queue, e.g. keys 3 and 7 give
		// either group 3 or group 7.
		uint key = ListExtension.Rand<uint>( keys );
		
		List<T> masterMessages = messages[key];
		
		return getMessageQueue<T>(masterMessages, replaceContent);
	}
}
