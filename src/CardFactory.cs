/*
 * Builds Card objects from master card data by dispatching on the master's type to one of five
 * constructors held in a table. The static constructor fills that table once. create checks that
 * the type is defined, then indexes the table with it, passing the UID and the optional random
 * values straight through. createUniques uses create to prebuild a fixed set of cards from a
 * MasterCardDriver and returns them in a Hashtable keyed by card ID.
 */
using UnityEngine;

using System.Collections;

/// <summary>
/// カードファクトリ.
/// </summary>
public static class CardFactory
{
    #region const

    /// <summary>
    /// カード生成関数.
    /// </summary>
    /// <param name="uid">カードUID.</param>
    /// <param name="master">元にするマスターカード.</param>
    /// <param name="randomValues">ランダムで生成された数値たち.</param>
    /// <returns>作成したカード.</returns>
    private delegate Card CreateCard(uint uid, MasterCard master, uint[] randomValues);

    /// <summary>生成関数.</summary>
    private static readonly CreateCard[] CREATE_FUNCS;

    #endregion


    #region 構築処理

    /// <summary>
    /// 初回処理.
    /// </summary>
    static CardFactory()
    {
        // Indexed by the integer value of MasterCard.TYPE, so entry order must follow the enum's
        // values from zero; the assert below compares only counts, not order.
        CREATE_FUNCS = new CreateCard[]
        {
            createMove,
            createSolo,
            createCoop,
            createBattle,
            createFormation
        };
        Sys.assert(CREATE_FUNCS.Length == EnumExtension.Length<MasterCard.TYPE>(), "CREATE_FUNCS.Length is invalid.");
    }
    #endregion

    #region Public メソッド

    /// <summary>
    /// カード作成.
    /// </summary>
    /// <param name="uid">カードUID.</param>
    /// <param name="master">元にするマスターカード.</param>
    /// <param name="randomValues">ランダムで生成された数値たち.</param>
    /// <returns>作成したカード.</returns>
    public static Card create(uint uid, MasterCard master, uint[] randomValues = null)
    {
        // Rejects a type outside the enum before it is used as an array index.
        Sys.assert(System.Enum.IsDefined(typeof(MasterCard.TYPE), master.type),
            "invalid type. " + master.type);
        return CREATE_FUNCS[(int)master.type](uid, master, randomValues);
    }

    /// <summary>
    /// 汎用カードを作成する.
    /// </summary>
    /// <param name="mcd">マスターカードドライバー.</param>
    /// <returns>マスターカードをキーにした生成済みカードコレクション.</returns>
    public static Hashtable createUniques(MasterCardDriver mcd)
    {
        Hashtable cards = new Hashtable();

        // 歩くカード.
        System.Action<uint> registerUnique = delegate(uint cardId)
        {
            MasterCard masterCard = mcd.get(cardId);
            Card card = CardFactory.create(cardId, masterCard);
            cards.Add(cardId, card);
        };
        // These two cards are registered by fixed ID and built through create like the rest.
        registerUnique(1u);
        registerUnique(2u);

        // 陣形カード.
        MasterCard[] masterCards = mcd.getCards(MasterCard.TYPE.FORMATION);
        foreach (MasterCard masterCard in masterCards)
        {
            registerUnique( masterCard.cardId );
        }

        // バトルカード.
        MasterCard[] masterBattleCards = mcd.getCards(MasterCard.TYPE.BATTLE);
        foreach (MasterCard masterBattleCard in masterBattleCards)
        {
            // Only battle cards with IDs from 499000 to 499999 inclusive are kept; for example,
            // 498999 and 500000 are both skipped.
            if (masterBattleCard.cardId < 499000u) continue;
            if (masterBattleCard.cardId > 499999u) continue;
            registerUnique(masterBattleCard.cardId);
        }

        // 協力バトルカード.
        MasterCard[] masterCoopCards = mcd.getCards(MasterCard.TYPE.COOP);
        foreach (MasterCard masterCoopCard in masterCoopCards)
        {
            // Same inclusive filter for coop cards, with the range 399000 to 399999.
            if (masterCoopCard.cardId < 399000u) continue;
            if (masterCoopCard.cardId > 399999u) continue;
            registerUnique(masterCoopCard.cardId);
        }

        // Hashtable does not keep insertion order, so look cards up by ID rather than enumerating
        // in order.
        return cards;
    }

    #endregion

    #region Private メソッド

    /// <summary>
    /// カード作成.
    /// </summary>
    /// <param name="uid">カードUID.</param>
    /// <param name="master">元にするマスターカード.</param>
    /// <param name="randomValues">ランダムで生成された数値たち.</param>
    /// <returns>作成したカード.</returns>
    private static Card createMove(uint uid, MasterCard master, uint[] randomValues = null)
    {
        return new MoveCard(uid, master, randomValues);
    }

    /// <summary>
    /// カード作成.
    /// </summary>
    /// <param name="uid">カードUID.</param>
    /// <param name="master">元にするマスターカード.</param>
    /// <param name="randomValues">ランダムで生成された数値たち.</param>
    /// <returns>作成したカード.</returns>
    private static Card createSolo(uint uid, MasterCard master, uint[] randomValues = null)
    {
        return new SoloCard(uid, master, randomValues);
    }

    /// <summary>
    /// カード作成.
    /// </summary>
    /// <param name="uid">カードUID.</param>
    /// <param name="master">元にするマスターカード.</param>
    /// <param name="randomValues">ランダムで生成された数値たち.</param>
    /// <returns>作成したカード.</returns>
    private static Card createCoop(uint uid, MasterCard master, uint[] randomValues = null)
    {
        return new CoopCard(uid, master, randomValues);
    }

    /// <summary>
    /// カード作成.
    /// </summary>
    /// <param name="uid">カードUID.</param>
    /// <param name="master">元にするマスターカード.</param>
    /// <param name="randomValues">ランダムで生成された数値たち.</param>
    /// <returns>作成したカード.</returns>
    private static Card createBattle(uint uid, MasterCard master, uint[] randomValues = null)
    {
        return new BattleCard(uid, master, randomValues);
    }

    /// <summary>
    /// カード作成.
    /// </summary>
    /// <param name="uid">カードUID.</param>
    /// <param name="master">元にするマスターカード.</param>
    /// <param name="randomValues">ランダムで生成された数値たち.</param>
    /// <returns>作成したカード.</returns>
    private static Card createFormation(uint uid, MasterCard master, uint[] randomValues = null)
    {
        // The formation constructor needs the MasterFormationCard subtype, so the master is
        // checked and cast before construction.
        Sys.assert(master is MasterFormationCard , "master is not MasterBattleCard.");
        MasterFormationCard c = (MasterFormationCard)master;
        return new FormationCard(uid, c, randomValues);
    }


    #endregion

}
