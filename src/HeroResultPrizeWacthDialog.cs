/*
 * Shows the reward for the player's adoption rate in the current hero dungeon: getAdoptCount
 * counts how many of the player's stored votes match an adopted result, and initDialog turns that
 * into a whole-number percentage of the dungeon's displayNo, which selects a MasterQuestionReward.
 * Without a reward the dialog ends at once; otherwise the prize icon, counts, rate and description
 * are shown. The param carries no data, so all input comes from DataManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeroResultPrizeWacthDialogParam : AbstractDialogParam
{
	public HeroResultPrizeWacthDialogParam()
	{
	}
}

public class HeroResultPrizeWacthDialog : AbstractDialog<HeroResultPrizeWacthDialogParam>
{
	[SerializeField]
	Transform _treasureIconParent = null;

	[SerializeField]
	TreasureIcon _treasureIconPrefab = null;

	[SerializeField]
	UILabel _execQuestionLabel = null;

	[SerializeField]
	UILabel _adaptionCountLabel = null;

	[SerializeField]
	UILabel _adaptionRateLabel = null;

	[SerializeField]
	UILabel _prizeNameLabel = null;

	[SerializeField]
	UILabel _prizeCountLabel = null;

	[SerializeField]
	UILabel _prizeDescLabel = null;

	TreasureIcon _treasureIcon;

	void Awake()
	{
		Sys.assert(_treasureIconParent != null, "treasureIconParent is null.");
		Sys.assert(_treasureIconPrefab != null, "treasureIconPrefab is null.");

		GameObject go = GameObject.Instantiate(_treasureIconPrefab.gameObject) as GameObject;
		go.transform.SetParent(_treasureIconParent, false);

		_treasureIcon = go.GetComponent<TreasureIcon>();
		Sys.assert(_treasureIcon != null, "treasureIcon is null.");
	}

	protected override IEnumerator initDialog()
	{
		Sys.assert(_execQuestionLabel != null, "execQuestion Label is null.");
		Sys.assert(_adaptionCountLabel != null, "adaption Count Label is null.");
		Sys.assert(_adaptionRateLabel != null, "adaption Rate Label is null.");
		Sys.assert(_prizeNameLabel != null, "prize Name Label is null.");
		Sys.assert(_prizeCountLabel != null, "prize Count Label is null.");
		Sys.assert(_prizeDescLabel != null, "prize Desc Label is null.");

		DataManager dm = SingletonBase<DataManager>.getInstance();
		PlayerCharacter chara = dm.player.getMine().getCurrentPlayerCharacter();
		// The current dungeon's displayNo is the denominator of the rate and is also shown in the
		// executed-question label.
		HeroDungeon heroDungeon = dm.dungeon.get(chara.dungeon.dungeonId).heroDungeon;

		uint adoptCnt = getAdoptCount();
		// The percentage is floored: 3 adopted out of a displayNo of 7 gives 42.857..., shown and
		// looked up as 42.
		float rate = Mathf.Floor((float)adoptCnt / (float)heroDungeon.displayNo * 100);
		MasterQuestionReward reward = dm.masterQuestion.getReward((uint)rate);

		// With no reward for this rate the end callback runs and the labels keep their scene
		// values.
		if (reward == null)
		{
			onEnd();
			yield break;
		}

		Treasure prize = Gift.exchangeGiftToTreasure(reward.contentType, reward.contentId, reward.count);

		_execQuestionLabel.text = heroDungeon.displayNo.ToString();
		_adaptionCountLabel.text = adoptCnt.ToString();
		_adaptionRateLabel.text = rate.ToString();

		_treasureIcon.set(prize.item, AbstractTreasureImage.IMAGE_SIZE.SMALL);

		_prizeNameLabel.text = prize.item.name;
		// Unlike the single-prize dialog, the count uses an X prefix, for example X5.
		_prizeCountLabel.text = "X" + prize.count.ToString();

		MasterLocaleDriver ml = SingletonBase<DataManager>.getInstance().masterLocale;
		_prizeDescLabel.text = UIFormat.replaceDescs(ml.get(LocaleDef.PUBLIC_VIEWING._1369_HERO_RESULT__04_NORMAL).msg, rate.ToString());
	}

	private uint getAdoptCount()
	{
		DataManager dm = SingletonBase<DataManager>.getInstance();
		PlayerCharacter player_chara = dm.player.getMine().getCurrentPlayerCharacter();
		CharacterDungeon dungeon_chara = player_chara.getCharacterDungeon(player_chara.dungeon.dungeonId);
		Dungeon dungeon = dm.dungeon.get(player_chara.dungeon.dungeonId);

		System.Collections.Generic.Dictionary<uint, uint> votes = dungeon_chara.getQuestionVotes();

		uint count = 0;
		// Each entry maps a question uid to the player's chosen index; votes on questions that
		// have no result yet are skipped rather than counted.
		foreach (var it in votes)
		{
			QuestionResult result = dungeon.heroDungeon.getQuestionResult(it.Key);
			if (result == null)
			{
				continue;
			}

			if (result.isAdopt(it.Value))
			{
				count++;
			}
		}
		return count;
	}
}
