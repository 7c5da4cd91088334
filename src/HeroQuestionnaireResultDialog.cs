/*
 * Shows the outcome of one questionnaire question: the param carries a QuestionResult, and
 * initDialog fills one button per choice with its vote total, takes the most-voted choice as
 * adopted, and builds the title and body text from locale messages. If the current player's stored
 * vote matches the adopted choice, an extra line is appended and that button recolored; its
 * highlight waits for the start tween.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeroQuestionnaireResultDialogParam : AbstractDialogParam
{
	private QuestionResult _questionResult;

	public QuestionResult questionResultList
	{
		get { return _questionResult; }
		set { _questionResult = value; }
	}

	public HeroQuestionnaireResultDialogParam(QuestionResult questionResult)
	{
		_questionResult = questionResult;
	}
}

public class HeroQuestionnaireResultDialog : AbstractDialog<HeroQuestionnaireResultDialogParam>
{
	[SerializeField]
	UILabel _labelTitle = null;

	[SerializeField]
	UILabel _labelContent = null;

	[SerializeField]
	List<QuestionResultDialogButton> _buttons = new List<QuestionResultDialogButton>();

	protected override IEnumerator initDialog()
	{
		Sys.assert(_labelTitle != null, "Title Label is null.");
		Sys.assert(_labelContent != null, "Content Label is null.");

		// Button i is filled from the i-th choice in enumeration order, so the two counts must
		// match or the indexing below runs past the list.
		Sys.assert(_buttons.Count == param.questionResultList.question.choices.Count, "It is not match count buttons and masters.");

		int count = 0;
		uint adoptIndex = 0;
		uint maxCount = 0;
		QuestionChoice choice = null;

		foreach (var it in param.questionResultList.question.choices.Values)
		{
			_buttons[count].setChoiceInfo(it);

			// Votes are looked up by 1-based position in the loop (count + 1), not by the choice's
			// own index field.
			uint voteValue = param.questionResultList.getVoteValue((uint)(count + 1));
			_buttons[count].setVoteValue(voteValue);

			// Strict comparison keeps the earliest choice on a tie: votes 3, 5, 5 adopt the second
			// choice. If every total is 0, choice stays null and adoptIndex stays 0, so nothing is
			// adopted or highlighted.
			if (maxCount < voteValue)
			{
				maxCount = voteValue;
				adoptIndex = it.index;
				choice = it;
			}
			count++;
		}

		DataManager dm = SingletonBase<DataManager>.getInstance();
		MasterLocaleDriver ml = dm.masterLocale;
		PlayerDriver player = dm.player;

		_labelTitle.text = UIFormat.replaceCount(ml.get(LocaleDef.HERO.HERO_RESULT__03_LIST_CAPTION).msg, param.questionResultList.question.displayNo);


		string text = string.Empty;
		if (param.questionResultList.question.m.selectType == MasterQuestion.SELECT_TYPE.TARGET)
		{
			if (0 < param.questionResultList.characterCodes.Count && !string.IsNullOrEmpty(param.questionResultList.characterCodes[0]))
			{
				string charaCode = param.questionResultList.characterCodes[0];
				AbstractCharacter character = player.get(charaCode).findCharacterByCode(charaCode);
				text = ml.get(LocaleDef.HERO.HERO_RESULT__03_ADOPT_0_AND_CHARA).msg;
				text = text.Replace("<<questionname>>", param.questionResultList.question.m.title);
				text = text.Replace("<<charaname>>", character.name);
			}
			else
			{
				text = ml.get(LocaleDef.HERO.HERO_RESULT__03_ADOPT_0_AND_NOT_CHARA).msg;
				text = text.Replace("<<questionname>>", param.questionResultList.question.m.title);
			}

		}
		else
		{
			text = ml.get(LocaleDef.HERO.HERO_RESULT__03_ADOPT_0).msg;
			text = text.Replace("<<questionname>>", choice != null ? choice.getChoiceText() : string.Empty);
		}
		PlayerCharacter player_chara = player.getMine().getCurrentPlayerCharacter();
		CharacterDungeon dungeon_chara = player_chara.getCharacterDungeon(player_chara.dungeon.dungeonId);
		System.Collections.Generic.Dictionary<uint, uint> votes = dungeon_chara.getQuestionVotes();

		// If the player never voted on this question, no vote line is added.
		uint vote_index;
		// The player's votes are keyed by question uid and hold the chosen index, which is
		// compared with the adopted choice's index.
		if (votes.TryGetValue(param.questionResultList.uid, out vote_index) && choice != null && choice.index == vote_index)
		{
			text += "\n" + ml.get(LocaleDef.PUBLIC_VIEWING._1372_HERO_RESULT_VOTE_YOU).msg;
			_buttons[(int)adoptIndex - 1].setAdoptColor();
		}

		_labelContent.text = text;

		// this.player is the dialog's own member, not the local PlayerDriver; the highlight is
		// deferred until the opening tween has finished.
		this.player.onStartTweenerFinished.Add(new EventDelegate(() =>
		{
			if (0 < adoptIndex)
			{
				_buttons[(int)adoptIndex - 1].sethighLight();
			}
		}));
		yield break;
	}
}
