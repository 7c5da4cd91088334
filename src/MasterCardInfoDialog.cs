/*
 * Card information dialog for a master card. Awake instantiates a MasterCardObject under a parent
 * transform, and initDialog feeds it the card from the param, then fills in the description, the
 * rarity and the parameter rows. The rows are chosen by card type, and for battle cards by battle
 * card type. Each helper writes rows from index 0 upward and passes the next free index to
 * setEmptyParams.
 */
using System;
using System.Collections;
using UnityEngine;

/** マスターカード用情報ダイヤログ */
public class MasterCardInfoDialog : AbstractCardInfoDialog<MasterCardInfoDialogParam> {
	// public & protected panel.
	[Serializable]
	class CardParamDisp : AbstractCardParamDisp {}

	[SerializeField]
	CardParamDisp[]					_params				= null;
	[SerializeField]
	Transform						_masterCardObjParent	= null;
	[SerializeField]
	MasterCardObject				_masterCardObjPrefab	= null;
	MasterCardObject				_masterCardObj			= null;

	//-----------------------------------------
	// protected methods.
	//-----------------------------------------
	protected override AbstractCardParamDisp[]	cardParams {
		get {return _params;}
	}

	//--------------------------------------------------
	// private methods.
	//--------------------------------------------------
	void Awake () {
		Sys.assert(_masterCardObjParent != null, "masterCardObjParent is null.");
		Sys.assert(_masterCardObjPrefab != null, "masterCardObjPrefab is null.");

		// Created in Awake so the card object exists before initDialog, which asserts it.
		GameObject obj						= Instantiate(_masterCardObjPrefab.gameObject) as GameObject;
		obj.transform.SetParent(_masterCardObjParent, false);

		_masterCardObj						= obj.GetComponent<MasterCardObject>();
		Sys.assert(_masterCardObj != null, "masterCardObj is null.");
	}

	protected override IEnumerator	initDialog() {
		base.initDialog();
		Sys.assert(_masterCardObj != null, "cardObj is null.");

		var masterCard						= param.masterCard;
		// The card object is updated even for a null card; only after that does the method stop,
		// leaving the description, rarity and rows unset.
		_masterCardObj.updateCardInfo(masterCard);

		if(masterCard == null) {
			yield break;
		}

		setCardDesc(masterCard.getPreDesc());
		setSubSkillButtonEnabled(false);

		clearRarity();
		initRarity(masterCard.rarity);

		// A card type without a case here leaves the rows as they were.
		switch(masterCard.type) {
		case MasterCard.TYPE.MOVE:			setMoveCardParam();							break;
		case MasterCard.TYPE.SOLO:			setSoloCard();								break;
		case MasterCard.TYPE.COOP:			setCoopCard();								break;
		// The as-cast gives null when the card is not a MasterBattleCard, and setBattleCard
		// returns on null.
		case MasterCard.TYPE.BATTLE:		setBattleCard(masterCard as MasterBattleCard);	break;
		case MasterCard.TYPE.FORMATION:		setFormationCard();							break;
		}

		yield break;
	}

	void setMoveCardParam() {
		MasterLocaleDriver localeMaster						= SingletonBase<DataManager>.getInstance().masterLocale;

		int index											= 0;
		// Every card type starts with the same CARD_KIND_MOVE row; move cards add one more row.
		setParam(index++, localeMaster.get(LocaleDef.COMMON.CARD_KIND_MOVE).msg, String.Empty, String.Empty);
		setParam(index++, localeMaster.get(LocaleDef.COMMON.PARAM_USE_AT_ONCE).msg, String.Empty, String.Empty);

		setEmptyParams(index);
	}

	void setSoloCard() {
		MasterLocaleDriver localeMaster						= SingletonBase<DataManager>.getInstance().masterLocale;

		int index											= 0;
		setParam(index++, localeMaster.get(LocaleDef.COMMON.CARD_KIND_MOVE).msg, String.Empty, String.Empty);

		setEmptyParams(index);
	}

	void setCoopCard() {
		MasterLocaleDriver localeMaster						= SingletonBase<DataManager>.getInstance().masterLocale;

		int index											= 0;
		setParam(index++, localeMaster.get(LocaleDef.COMMON.CARD_KIND_MOVE).msg, String.Empty, String.Empty);
		setParam(index++, localeMaster.get(LocaleDef.COMMON.CARD_KIND_COOP).msg, String.Empty, String.Empty);
		setParam(index++, localeMaster.get(LocaleDef.CARD.HINT_APPLY_COOP_SKILL).msg, String.Empty, String.Empty);

		setEmptyParams(index);
	}

	void setBattleCard(MasterBattleCard card) {
		if(card == null) {
			return;
		}

		// A battle card type other than SKILL or BURST sets no rows.
		switch(card.battleCardType) {
		case MasterBattleCard.BATTLE_CARD_TYPE.SKILL:		setSkillCard(card);			break;
		case MasterBattleCard.BATTLE_CARD_TYPE.BURST:		setBurstCard();				break;
		}
	}

	void setSkillCard(MasterBattleCard card) {
		MasterLocaleDriver localeMaster						= SingletonBase<DataManager>.getInstance().masterLocale;

		int index											= 0;
		setParam(index++, localeMaster.get(LocaleDef.COMMON.CARD_KIND_MOVE).msg, String.Empty, String.Empty);

		// ここが違う.
		setParam(index++, localeMaster.get(getNameLocale(card.dispEffectName)).msg, String.Empty, String.Empty);

		// Reads only dispValues[9] and dispValues[11], because i steps from 9 to 11; a null or
		// empty entry is skipped, so this loop adds zero to two rows.
		for(int i = 9; i < 12; i+=2) {
			string name						= card.dispValues[i];
			if(string.IsNullOrEmpty(name)) {
				continue;
			}
			string attr						= string.Empty;

			// 名前の変換
			var nameLocale					= getNameLocale(name);
			// nameLocale is kept so the check below can compare the key itself; only a
			// HINT_PARAMETER_ATTRIBUTE row gets the card's attribute text as its last setParam
			// argument.
			name							= localeMaster.get(nameLocale).msg;

			// 属性
			if(nameLocale == LocaleDef.CARD.HINT_PARAMETER_ATTRIBUTE) {
				attr						= localeMaster.get(getAttrLocale(card.dispAttribute)).msg;
			}
			setParam(index++, name, String.Empty, attr);
		}

		setEmptyParams(index);
	}

	void setBurstCard() {
		MasterLocaleDriver localeMaster						= SingletonBase<DataManager>.getInstance().masterLocale;

		int index											= 0;
		setParam(index++, localeMaster.get(LocaleDef.COMMON.CARD_KIND_MOVE).msg, String.Empty, String.Empty);
		setParam(index++, localeMaster.get(LocaleDef.CARD.HINT_EFFECT_BURST).msg, String.Empty, String.Empty);

		setEmptyParams(index);
	}

	void setFormationCard() {
		MasterLocaleDriver localeMaster						= SingletonBase<DataManager>.getInstance().masterLocale;

		int index											= 0;
		setParam(index++, localeMaster.get(LocaleDef.COMMON.CARD_KIND_MOVE).msg, String.Empty, String.Empty);

		setEmptyParams(index);
	}
}
