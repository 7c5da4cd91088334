/*
 * Fills a card detail dialog. Awake instantiates one card display object under the configured
 * parent. initDialog passes the dialog's card and grade to that object and shows the card's
 * description. It enables the sub-skill button only for a battle card that has a sub-skill, sets
 * rarity, then branches on the card's master type to one method per type. Each of those methods
 * writes labelled rows through setParam, counting up from zero, and hands the final count to
 * setEmptyParams. The two click handlers switch the description text between the card's own text
 * and its sub-skill's, and select button 0 or 1 to match.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// カード情報ダイアログ.
/// </summary>
public class CardInfoDialog : AbstractCardInfoDialog<CardInfoDialogParam>
{
  /// <summary>
  /// カードパラメーター表示用.
  /// </summary>
  [Serializable]
  private class CardParamDisp : AbstractCardParamDisp
  {
  }

  /// <summary>
  /// Rows are written here by index from 0 through the per-type methods. The most any card writes
  /// is four (indexes 0 to 3, in setSkillCard).
  /// </summary>
  [SerializeField]
  private CardParamDisp[] _params;

  /// <summary>
  /// カード表示用 親.
  /// </summary>
  [SerializeField]
  private Transform _cardObjParent;

  /// <summary>
  /// カード表示用 プレハブ.
  /// </summary>
  [SerializeField]
  private CardObject _cardObjPrefab;

  // カードオブジェクト.
  private CardObject _cardObj;

  //--------------------------------------------------------------------------.
  // getter/setter.

  /// <summary>
  /// カードパラメーター表示用.
  /// </summary>
  protected override AbstractCardParamDisp[] cardParams
  {
    // Array covariance lets the CardParamDisp[] be returned as the base element type as it stands.
    get { return _params; }
  }

  //--------------------------------------------------------------------------.
  // デリゲートメソッド.

  /// <summary>
  /// カードの効果を表示.
  /// </summary>
  public void onClickDispCardDesc()
  {
    // The check handed to clickIconButtonProc always returns true, so this handler has no
    // condition of its own before showing param.card.desc.
    UIInteractionUtils.clickIconButtonProc(() => { return true; }, () =>
    {
      // カードの説明を表示する.
      setCardDesc(param.card.desc);

      // カードの説明ボタンを選択状態にする.
      selectButton(0);
    },
    null,
    SoundDef.SE_COMMON.CANCEL,
    SoundDef.SE_COMMON.TAP2,
    SoundDef.SE_COMMON.TAP2);
  }

  /// <summary>
  /// カードのサブスキル効果を表示.
  /// </summary>
  public void onClickDispCardSubSkill()
  {
    // Declared outside both lambdas so the check lambda can store the sub-skill it finds and the
    // action lambda can reuse it. The check has to run first, or subSkill is still null when the
    // action reads it.
    MasterBattleCard.SubSkill subSkill = null;

    UIInteractionUtils.clickIconButtonProc(
      () =>
      {
        // バトルカードでなければ処理しない.
        if (param.card as BattleCard == null)
        {
          // A card that is not a BattleCard has no sub-skill to show.
          return false;
        }

        // サブスキルを取得.
        subSkill = (param.card as BattleCard).subSkill;
        // A battle card without a sub-skill fails the check the same way. setSubSkillButton
        // disables the button in exactly these two cases.
        if (subSkill == null)
        {
          return false;
        }

        return true;
      },
      () =>
      {
        // カードの説明を表示する.
        setCardDesc(subSkill.desc);

        // カードの説明ボタンを選択状態にする.
        selectButton(1);
      },
      null,
      SoundDef.SE_COMMON.CANCEL,
      SoundDef.SE_COMMON.TAP2,
      SoundDef.SE_COMMON.TAP2);
  }

  //--------------------------------------------------------------------------.
  // ダイアログ初期化.

  /// <summary>
  /// ダイアログ初期化.
  /// </summary>
  private void Awake()
  {
    Sys.assert(_cardObjParent != null, "cardObjParent is null.");
    Sys.assert(_cardObjPrefab != null, "cardObjPrefab is null.");

    // Passing false to SetParent keeps the prefab's local position, rotation and scale relative to
    // the new parent rather than its world placement.
    GameObject obj = Instantiate(_cardObjPrefab.gameObject) as GameObject;
    obj.transform.SetParent(_cardObjParent, false);

    // initDialog calls _cardObj without a null test, so this lookup has to find a CardObject on
    // the instance.
    _cardObj = obj.GetComponent<CardObject>();
    Sys.assert(_cardObj != null, "cardObj is null.");
  }

  //--------------------------------------------------------------------------.
  // ダイアログ設定.

  /// <summary>
  /// カード情報ダイアログ初期化.
  /// </summary>
  protected override IEnumerator initDialog()
  {
    base.initDialog();

    // カード情報を取得する.
    Card card = param.card;

    // カードの情報を更新.
    _cardObj.updateCardInfo(card, param.grade);

    // The card object is updated before this check, even with a null card. The dialog then stops,
    // and the description, rarity and rows are not touched.
    if (card == null)
    {
      yield break;
    }

    // カードの説明.
    setCardDesc(card.desc);

    // カードの説明ボタンを選択状態にする.
    selectButton(0);

    // サブスキル表示ボタン.
    setSubSkillButton(card);

    // カードのレアリティ情報を設定.
    clearRarity();
    // Rarity and type come from the card's master data (card.m). Rarity is shown together with the
    // grade from the dialog parameter.
    initRarity(card.m.rarity, param.grade);

    // Type values without a case here write no rows and leave the parameter rows as they were.
    switch (card.m.type)
    {
      case MasterCard.TYPE.MOVE:
        // 移動カードの場合、移動カードの設定をする.
        setMoveCardParam(card as MoveCard);
        break;
      case MasterCard.TYPE.SOLO:
        // ソロカードの場合、ソロカードの設定をする.
        setSoloCard(card as SoloCard);
        break;
      case MasterCard.TYPE.COOP:
        // コープカードの場合、コープカードの設定をする.
        setCoopCard(card as CoopCard);
        break;
      case MasterCard.TYPE.BATTLE:
        // バトルカードの場合、バトルカードの設定をする.
        setBattleCard(card as BattleCard);
        break;
      case MasterCard.TYPE.FORMATION:
        // 陣形カードの場合、陣形カードの設定をする.
        setFormationCard(card as FormationCard);
        break;
    }
  }

  //--------------------------------------------------------------------------.
  // 情報出力.

  /// <summary>
  /// 移動カードを表示する.
  /// </summary>
  /// <param name="card">移動カード情報.</param>
  private void setMoveCardParam(MoveCard card)
  {
    // Each per-type method returns at once when the `as` cast gave null, that is, when the card's
    // runtime class does not match its master type.
    if (card == null)
    {
      return;
    }

    MasterLocaleDriver locale = SingletonBase<DataManager>.getInstance().masterLocale;
    int count = 0;
    // A move card writes rows 0 (reload) and 1 (max move), then passes 2 to setEmptyParams.
    setParam(count++, locale.get(LocaleDef.COMMON.CARD_RELOAD).msg, string.Empty, card.reload.ToString());
    setParam(count++, locale.get(LocaleDef.COMMON.CARD_MOVE_MAX).msg, string.Empty, card.dispStep);

    // 足りない部分を空のパラメーターで捌く.
    setEmptyParams(count);
  }

  /// <summary>
  /// ソロカードを表示する.
  /// </summary>
  /// <param name="card">ソロカード情報.</param>
  private void setSoloCard(SoloCard card)
  {
    if (card == null)
    {
      return;
    }

    MasterLocaleDriver locale = SingletonBase<DataManager>.getInstance().masterLocale;
    int count = 0;
    setParam(count++, locale.get(LocaleDef.COMMON.CARD_RELOAD).msg, string.Empty, card.reload.ToString());

    // 足りない部分を空のパラメーターで捌く.
    setEmptyParams(count);
  }

  /// <summary>
  /// コープカードを表示する.
  /// </summary>
  /// <param name="card">コープカード情報.</param>
  private void setCoopCard(CoopCard card)
  {
    if (card == null)
    {
      return;
    }

    MasterLocaleDriver locale = SingletonBase<DataManager>.getInstance().masterLocale;
    int count = 0;
    string time = card.effectTimeLimit;
    // Only an exact empty string is replaced; for example "" is shown as "--:--". A coop card
    // writes three rows.
    time = time == string.Empty ? "--:--" : time;
    setParam(count++, locale.get(LocaleDef.COMMON.CARD_RELOAD).msg, string.Empty, card.reload.ToString());
    setParam(count++, locale.get(LocaleDef.COMMON.CARD_TIME).msg, string.Empty, time);
    setParam(count++, locale.get(LocaleDef.CARD.AREA).msg, string.Empty, card.area);

    // 足りない部分を空のパラメーターで捌く.
    setEmptyParams(count);
  }

  /// <summary>
  /// バトルカードを表示する.
  /// </summary>
  /// <param name="card">バトル情報.</param>
  private void setBattleCard(BattleCard card)
  {
    if (card == null)
    {
      return;
    }

    // Battle card types other than SKILL and BURST write no rows.
    switch (card.cm.battleCardType)
    {
      case MasterBattleCard.BATTLE_CARD_TYPE.SKILL:
        // スキルの場合、スキルの設定をする.
        setSkillCard(card);
        break;
      case MasterBattleCard.BATTLE_CARD_TYPE.BURST:
        // バーストの場合、バーストの設定をする.
        setBurstCard(card);
        break;
    }
  }

  /// <summary>
  /// スキルカードを表示する.
  /// </summary>
  /// <param name="card">バトル情報.</param>
  private void setSkillCard(BattleCard card)
  {
    if (card == null)
    {
      return;
    }

    MasterLocaleDriver locale = SingletonBase<DataManager>.getInstance().masterLocale;
    int count = 0;
    setParam(count++, locale.get(LocaleDef.COMMON.CARD_RELOAD).msg, string.Empty, card.reload.ToString());
    // The label of the second row is resolved from the master's dispEffectName. The value mark
    // goes in the middle argument and the computed effect value goes last.
    setParam(count++, locale.get(getNameLocale(card.cm.dispEffectName)).msg, card.cm.dispEffectValueMark, card.dispEffectValue);

    // Only i = 9 and i = 11 run, since 13 fails i < 12. The loop reads name/value pairs at
    // dispValues[9],[10] and [11],[12], so dispValues must hold at least 13 entries. A pair with
    // an empty name is skipped without using up a row index, so a skill card shows 2 to 4 rows.
    for (int i = 9; i < 12; i += 2)
    {
      string name = card.dispValues[i];
      if (string.IsNullOrEmpty(name))
      {
        continue;
      }

      string value = card.dispValues[i + 1];
      LocaleDef.CARD nameLocale = getNameLocale(name);
      name = locale.get(nameLocale).msg;
      // For a target-attribute row, the value from dispValues is replaced by the localized name of
      // card.cm.dispAttribute.
      if (nameLocale == LocaleDef.CARD.TARGET_ATTRIBUTE)
      {
        value = locale.get(getAttrLocale(card.cm.dispAttribute)).msg;
      }

      // An empty value is shown as the localized NONE text rather than a blank.
      if (string.IsNullOrEmpty(value))
      {
        value = locale.get(LocaleDef.CARD.NONE).msg;
      }

      setParam(count++, name, string.Empty, value);
    }

    // 足りない部分を空のパラメーターで捌く.
    setEmptyParams(count);
  }

  /// <summary>
  /// バーストカードを表示する.
  /// </summary>
  /// <param name="card">バトル情報.</param>
  private void setBurstCard(BattleCard card)
  {
    if (card == null)
    {
      return;
    }

    MasterLocaleDriver locale = SingletonBase<DataManager>.getInstance().masterLocale;
    int count = 0;
    setParam(count++, locale.get(LocaleDef.COMMON.CARD_RELOAD).msg, string.Empty, card.reload.ToString());
    // The charge value gets a leading plus; for example "20" is displayed as "+20".
    setParam(count++, locale.get(LocaleDef.CARD.BURST_CHARGE_VALUE).msg, string.Empty, "+" + card.dispEffectValue);

    // 足りない部分を空のパラメーターで捌く.
    setEmptyParams(count);
  }

  /// <summary>
  /// 陣形カードを表示する.
  /// </summary>
  /// <param name="card">バトル情報.</param>
  private void setFormationCard(FormationCard card)
  {
    if (card == null)
    {
      return;
    }

    MasterLocaleDriver locale = SingletonBase<DataManager>.getInstance().masterLocale;
    int count = 0;
    setParam(count++, locale.get(LocaleDef.COMMON.CARD_RELOAD).msg, string.Empty, card.reload.ToString());

    // 足りない部分を空のパラメーターで捌く.
    setEmptyParams(count);
  }

  /// <summary>
  /// サブスキル表示ボタンを設定する.
  /// </summary>
  /// <param name="card">カード情報.</param>
  private void setSubSkillButton(Card card)
  {
    // The `as` cast yields null for non-battle cards, and the || short-circuits, so subSkill is
    // read only on an actual BattleCard.
    if (card as BattleCard == null || (card as BattleCard).subSkill == null)
    {
      setSubSkillButtonEnabled(false);
    }
    else
    {
      setSubSkillButtonEnabled(true);
    }
  }
}
