/*
 * Finds story episodes the local player has unlocked but not yet viewed and queues their display
 * in a task list. getOccurLostStorys and getTips choose the candidate, and the addDispMessageTask
 * overloads append a dialog task, a task that marks the story complete, and a local save task.
 * Viewing state is read from and written to the player's story state, and getTips also marks
 * stories complete when their skip rule applies.
 */
using System;
using System.Collections.Generic;

/**
 * @brief 週末ストーリーの管理
 */
public class StoryManager : SingletonBase<StoryManager> {

	//! 除外対象のシリーズID
	static readonly List<uint> IGNORE_SERIES_IDS = new List<uint>() {
		// 進化素材メダルコンプリート
		199101,
	};

	/**
	 * @brief 未視聴の週末ストーリー表示をTaskSystemに登録
	 * @param destTasks 登録する先のタスク
	 * @param notificationSpeakerExRanker 通知で表示するキャラクター
	 * @return 表示があったのか
	 */
	public bool addLostStoryTask(TaskSystem.Tasks destTasks, TutorialMessageWindowParam.NotificationSpeakerExRanker notificationSpeakerExRanker = null) {
		// getOccurLostStorys returns at most one story, so at most one set of three tasks is
		// appended here.
		var occurLostStorys = getOccurLostStorys(); // 発生中の字幕リスト
		if (occurLostStorys.Count <= 0) {
			return false;
		}

		foreach (var lostStory in occurLostStorys) {
			addDispMessageTask(destTasks, PlayerStoryState.STORY_TYPE.LOST, lostStory, notificationSpeakerExRanker);
		}

		return true;
	}

	/**
	 * @brief 発生中の週末ストーリーをリストアップ
	 * @return 発生しているもの
	 */
	public List<MasterLostStory> getOccurLostStorys() {
		var dm = DataManager.getInstance();
		var player = dm.player.getMine();

		var masterStory = dm.masterStory;
		uint lostCompleteNum = 0;

		var ret = new List<MasterLostStory>();

		// Completed series are checked in dictionary order. The first one with its own unviewed
		// story is returned at once, while completed series with no story of their own are only
		// counted.
		foreach (var lostSeries in player.getLostSerieses().Values) {
			if (!lostSeries.isCompleted || IGNORE_SERIES_IDS.Contains(lostSeries.m.seriesId)) {
				continue;
			}

			var lostStory = masterStory.getLostStoryByLostSeriesId(lostSeries.m.seriesId);
			if (lostStory == null) {
				lostCompleteNum++;
				continue;
			}

			if (player.playerStoryState.isComplete(PlayerStoryState.STORY_TYPE.LOST, lostStory.storyId)) {
				continue;
			}

			ret.Add(lostStory);
			return ret;
		}

		// That count then selects stories keyed by completion number; with three such series,
		// numbers 1 to 3 are checked and the first unviewed one is returned.
		for (uint index=1; index<=lostCompleteNum; index++) {
			var lostStory = masterStory.getLostStoryByLostCompleteNum(index);
			if (lostStory == null) {
				continue;
			}

			if (player.playerStoryState.isComplete(PlayerStoryState.STORY_TYPE.LOST, lostStory.storyId)) {
				continue;
			}

			ret.Add(lostStory);
			return ret;
		}

		return ret;
	}

	/**
	 * @brief 条件を満たしているExRankerからExRankerStoryの未開放のものを表示
	 * @param tasks 登録するタスク
	 * @param notificationSpeakerExRanker 通知で表示するキャラクター
	 * @return データをセットできたか
	 */
	public bool addExRankerStoryTasks(TaskSystem.Tasks tasks, TutorialMessageWindowParam.NotificationSpeakerExRanker notificationSpeakerExRanker = null) {
		var dm = DataManager.getInstance();
		// Stops after the first ex-ranker whose tips were queued, so at most one story is added
		// per call.
		foreach (var exRankerId in dm.masterExRanker.getAll().Keys) {
			var tips = getTips(exRankerId);
			if (tips == null) {
				continue;
			}

			if (!addDispMessageTask(tasks, PlayerStoryState.STORY_TYPE.EX_RANKER, tips, notificationSpeakerExRanker)) {
				continue;
			}

			break;
		}

		// The result reflects every entry in tasks, including any added before this call.
		return tasks.Count > 0;
	}

	/**
	 * @brief ExRankerのTipsを差し替える
	 * @param exRankerId 出力したいExRankerのID
	 * @return 出力するTipsの情報
	 */
	public MasterExRankerStory getTips(uint exRankerId) {

		var dm = DataManager.getInstance();
		var player = dm.player.getMine();
		var story = player.playerStoryState;
		var driver = dm.masterStory;

		var list = driver.getExRankerStoryList();
		// Stories are checked in ascending storyId order, so the lowest eligible id is chosen.
		list.Sort((MasterExRankerStory a, MasterExRankerStory b) => { return (int)(a.storyId - b.storyId); });

		MasterExRankerStory ret = null;

		foreach (var eStory in list) {

			// 既読みの場合は無視
			if (story.isComplete(PlayerStoryState.STORY_TYPE.EX_RANKER, eStory.storyId)) {
				continue;
			}

			// 次の段階を解放した場合はisSkipWhenClearedStoryIdの情報を見て、
			// 対象のストーリが解放されていたら読まなかったことにする。
			// 廃止も考えたが、このスキップを利用するほうが理想に近いため、
			// このまま運用とする
			if (eStory.isSkipWhenClearedStoryId && story.isComplete(PlayerStoryState.STORY_TYPE.EX_RANKER, eStory.skipWhenClearedStoryId)) {
				// A story whose skip target is already viewed is marked complete here without
				// being shown; this method does not save the change.
				story.complete(PlayerStoryState.STORY_TYPE.EX_RANKER, eStory.storyId);
				continue;
			}

			// 現在のチェック対象がexRankerIdでないなら対象外
			var pack = dm.masterStoryMessage.getStoryMessagePack(eStory.messageId);
			var messages = pack.getMessages();
			if (messages.Count == 0) {
				continue;
			}

			// The first message's ex-ranker decides whom the story belongs to; a story with no
			// messages is never chosen.
			var message = messages[0];
			if (exRankerId != message.exRankerId) {
				continue;
			}

			// 変化する可能性があとで考慮に入れる
			uint triggerValue = 0;

			// Each trigger reads one cumulative player counter; a story with any other trigger is
			// passed over.
			switch(eStory.trigger) {
				case MasterExRankerStory.TRIGGER.TREASURE:
					triggerValue = player.totalGetAvatar;
					break;
				case MasterExRankerStory.TRIGGER.MEDAL:
					triggerValue = player.totalDamage;
					break;
				case MasterExRankerStory.TRIGGER.DUNGEON_GOAL:
					triggerValue = player.totalDungeonGoal;
					break;
				case MasterExRankerStory.TRIGGER.DUNGEON_FAILED:
					triggerValue = player.totalGameOver;
					break;
				case MasterExRankerStory.TRIGGER.TREASURE_LOCK:
					triggerValue = player.totalLockedTreasureTry;
					break;
				default:
					continue;
			}

			// チェック対象の値が、trigger状態に達していなかったら対象外
			if (triggerValue < eStory.value) {
				continue;
			}

			// The first story whose counter has reached its value is returned; with trigger
			// DUNGEON_GOAL, value 10 and a total of 12 goals, it qualifies.
			ret = eStory;
			break;
		}

		return ret;
	}

	/**
	 * @brief ストーリー表示をTaskSystemに登録(週末ストーリー)
	 * @param destTasks 登録する先のタスク
	 * @param type ストーリーの種類
	 * @param story ストーリー
	 * @param notificationSpeakerExRanker 通知で表示するキャラクター
	 * @return 表示があったのか
	 */
	public bool addDispMessageTask(TaskSystem.Tasks destTasks, PlayerStoryState.STORY_TYPE type, MasterLostStory story, TutorialMessageWindowParam.NotificationSpeakerExRanker notificationSpeakerExRanker = null) {
		var player = DataManager.getInstance().player.getMine();
		// An already viewed story adds no tasks and returns false.
		if (player.playerStoryState.isComplete(type, story.storyId)) {
			return false;
		}

		var pack = DataManager.getInstance().masterStoryMessage.getStoryMessagePack(story.messageId);
		var param = new TutorialMessageWindowParam(pack);
		param.notificationSpeakerExRanker = notificationSpeakerExRanker;

		// The tasks are appended in this order: the dialog, then marking the story complete, then
		// a local save.
		destTasks.Add(new GameMainWaitDialogTask(param));
		destTasks.Add(new Task(() => {
			player.playerStoryState.complete(type, story.storyId);
		}));
		destTasks.Add(new LocalSaveTask());

		return true;
	}

	/**
	 * @brief ストーリー表示をTaskSystemに登録(週末ストーリー以外)
	 * @param tasks 登録する先のタスク
	 * @param type ストーリーの種類
	 * @param story ストーリー
	 * @param notificationSpeakerExRanker 通知で表示するキャラクター
	 * @return 表示があったのか
	 */
	public bool addDispMessageTask(TaskSystem.Tasks tasks, PlayerStoryState.STORY_TYPE type, MasterExRankerStory story, TutorialMessageWindowParam.NotificationSpeakerExRanker notificationSpeakerExRanker = null) {
		// Same steps as the lost-story overload, applied to ex-ranker stories.
		var player = DataManager.getInstance().player.getMine();
		if (player.playerStoryState.isComplete(type, story.storyId)) {
			return false;
		}

		var pack = DataManager.getInstance().masterStoryMessage.getStoryMessagePack(story.messageId);
		var param = new TutorialMessageWindowParam(pack);
		param.notificationSpeakerExRanker = notificationSpeakerExRanker;

		tasks.Add(new GameMainWaitDialogTask(param));
		tasks.Add(new Task(() => {
			player.playerStoryState.complete(type, story.storyId);
		}));
		tasks.Add(new LocalSaveTask());

		return true;
	}

	public StoryManager() {}
}
