/*
 * Fills the two labels of a cut-in effect with localized text for real-time player events: play,
 * co-op skill, event shuffle, enemy skill, reply and apraxia. Every setter reads its messages from
 * DataManager's master locale. Any setter that gets past its null checks overwrites both labels,
 * so the last such call decides what is shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * リアルタイム専用アビリティカットイン
 */
public class RealPlayerCutIn : AbstractCutInEffect
{
	[SerializeField]
	private UILabel _labelTop;
	[SerializeField]
	private UILabel _labelUnder;
	
	public void setPlayCut(uint peopleCount, uint cardCount)
	{
		MasterLocaleDriver master_locale = SingletonBase<DataManager>.getInstance().masterLocale;
		this._labelTop.text = master_locale.get(LocaleDef.DUNGEON.REAL_PLAY_PEOPLE_L001).msg;
		this._labelUnder.text = UIFormat.replaceCount(master_locale.get(LocaleDef.DUNGEON.REAL_PLAY_PEOPLE_L002).msg, peopleCount);
	}
	
	public void setCoopCut(RealPlayerCharacter invoker, MasterCard card, uint otherCount = 0)
	{
		MasterLocaleDriver master_locale = SingletonBase<DataManager>.getInstance().masterLocale;
		// otherCount is unsigned, so the count suffix appears only when it is nonzero; with 2, the
		// invoker name is followed by the REAL_COOP_SKILL_L001 text with its count filled in as 2.
		this._labelTop.text = invoker.name + (otherCount <= 0 ? string.Empty : UIFormat.replaceCount(master_locale.get(LocaleDef.DUNGEON.REAL_COOP_SKILL_L001).msg, otherCount));
		this._labelUnder.text = card.name + master_locale.get(LocaleDef.DUNGEON.REAL_COOP_SKILL_L002).msg;
	}
	
	public void setEventCut(RealPlayerCharacter chara, AbstractMasterDungeonEvent eventData)
	{
		// Null input returns here and leaves both labels with their previous text.
		if(chara == null || eventData == null)
		{
			return;
		}
		this._labelTop.text = chara.name;
		this._labelUnder.text = eventData.name + SingletonBase<DataManager>.getInstance().masterLocale.get(LocaleDef.DUNGEON.REAL_EVENT_SHUFFLE_SKILL_L001).msg;
	}
	
	public void setEnemyCut(RealPlayerCharacter chara)
	{
		if(chara == null)
		{
			return;
		}
		this._labelTop.text = chara.name;
		this._labelUnder.text = SingletonBase<DataManager>.getInstance().masterLocale.get(LocaleDef.DUNGEON.REAL_ENEMY_SKILL_L001).msg;
	}
	
	public void setReplyCut(List<Reply> replys, int beforeAssistCnt, uint beforeLuckMax)
	{
		uint luckMaxUp = 0;
		replys.ForEach((r) => luckMaxUp += r.luckMaxBonus);

		MasterLocaleDriver master_locale = SingletonBase<DataManager>.getInstance().masterLocale;
		this._labelTop.text = master_locale.get(LocaleDef.DUNGEON.REAL_REPLY_SKILL_L001).msg;
		// Example: 7 cards already shown and 5 replies give add_cnt 3 and drop_cnt 3; a prior max
		// of 990 with bonuses totalling 20 gives a space of 9 and a shown rise of 9.
		int add_cnt = 10 - beforeAssistCnt; // 表示上の10枚制限
		int drop_cnt = Mathf.Min(add_cnt, replys.Count); // 実際に落ちた枚数
		uint luck_max_space = 999u - beforeLuckMax; // 現在の累計控えからの増加余裕値
		// The uint values go through Mathf's float overload, which is why the result is cast back
		// to uint below.
		float up_result = Mathf.Min(luck_max_space, luckMaxUp); // 実際の確率最大値の上昇
		this._labelUnder.text = UIFormat.replaceGetAssistCardMsg(master_locale.get(LocaleDef.DUNGEON.REAL_REPLY_SKILL_L002).msg, drop_cnt, (uint)up_result);
	}

	public void setApraxiaCut(RealPlayerCharacter chara)
	{
		this._labelTop.text = chara.name;
		this._labelUnder.text = SingletonBase<DataManager>.getInstance().masterLocale.get(LocaleDef.DUNGEON.REAL_APRAXIA_SKILL_L001).msg;
	}

	
	private void Start()
	{
		Sys.assert(this._labelTop != null, "label top is null.");
		Sys.assert(this._labelUnder != null, "label under is null.");
	}
}
