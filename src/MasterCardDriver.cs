/*
 * Keeps card master records in a Hashtable keyed by card ID and returns them through typed
 * lookups. updateFromMaster empties the table and then reads each given CSV in turn. For each row
 * it builds a card through a MasterCardFactory method chosen by the row's "type" column, and it
 * yields after each CSV so a coroutine can spread the load over frames. The single-card getters
 * assert that the ID is present before casting. getCards filters the stored cards by type, and
 * getAll and getDatas expose every stored card.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// カードマスタ駆動クラス.
/// </summary>
public class MasterCardDriver : AbstractDriver , IMasterDriver {
	/// <summary>
	/// ストラグル移動のカードID.
	/// </summary>
	public const uint STRUGGLE_MOVE_CARD_ID = 1;

	/// <summary>
	/// ストラグル戦闘のカードID.
	/// </summary>
	public const uint STRUGGLE_BATTLE_CARD_ID = 2;

	/// <summary>
	/// ターン制戦闘カードのIDレンジ.
	/// </summary>
	public const uint BATTLE_CLASS_CARD_ID_MIN = 499000;

	/// <summary>
	/// Upper end of the battle card ID range that starts at BATTLE_CLASS_CARD_ID_MIN; counting both
	/// ends, the range holds 499999 - 499000 + 1 = 1000 IDs.
	/// </summary>
	public const uint BATTLE_CLASS_CARD_ID_MAX = 499999;

	/// <summary>
	/// 協力参加のカードIDレンジ
	/// </summary>
	public const uint COOP_CLASS_CARD_ID_MIN = 399000;

	/// <summary>
	/// Upper end of the coop card ID range that starts at COOP_CLASS_CARD_ID_MIN; counting both
	/// ends, this range also holds 1000 IDs.
	/// </summary>
	public const uint COOP_CLASS_CARD_ID_MAX = 399999;

	/// <summary>
	/// Maps a boxed uint card ID to a MasterCard. Lookups must pass a uint, because in a Hashtable
	/// a boxed int with the same value is not equal to a boxed uint.
	/// </summary>
	private Hashtable _cards = new Hashtable();

	/// <summary>
	/// Initializes a new instance of the <see cref="MasterCardDriver"/> class.
	/// </summary>
	public MasterCardDriver() : base(new AbstractDriver.DRIVER_TYPE[]{AbstractDriver.DRIVER_TYPE.MASTER}) {}
	///<see cref="AbstractDriver.getDatas"/>
	public override List<AbstractData> getDatas() {
		var result = new List<AbstractData>();
		// Copies the values in Hashtable enumeration order, which is unspecified, so callers must
		// not rely on any ID ordering.
		foreach(MasterCard data in _cards.Values) {
			result.Add(data);
		}
		return result;
	}

	/// <summary>
	/// マスタの更新.
	/// </summary>
	public IEnumerator updateFromMaster(HeaderCSVObj[] csvs) {
		// An empty array fails this assertion; any number of CSVs from one upward is accepted.
		Sys.assert(csvs.Length >= 1, "Not match csv array size.");
		//白紙化.
		_cards.Clear();
		// Because the table was emptied first, cards from an earlier load that are absent from
		// these CSVs are gone afterwards. Every CSV in the array feeds the same table.
		foreach(HeaderCSVObj csv in csvs) {
			_cards.Update<uint>("cardId", delegate(string key){
				// The key text is parsed as a signed int and then cast to uint. For example, "-1"
				// becomes 4294967295, while text above int.MaxValue makes int.Parse throw.
				return (uint)int.Parse(key);
			}, delegate(CSVObj.Row header, CSVObj.Row row, uint cardId){
				IMasterData result = null;
				// If the header has no "type" column, result stays null for every row of this CSV.
				int index = header.findIndex("type");
				if(-1 != index) {
					// Enum.Parse accepts either a member name or its numeric text; a name that is
					// not in MasterCard.TYPE throws.
					MasterCard.TYPE type = (MasterCard.TYPE)Enum.Parse(typeof(MasterCard.TYPE), row.values[index]);
					switch(type) {
					case MasterCard.TYPE.MOVE://移動/コマンドのみ.
					case MasterCard.TYPE.SOLO://ソロ参加.
					case MasterCard.TYPE.COOP://協力参加.
						// Move, solo and coop cards share one dungeon factory, and the type is
						// passed along to tell them apart.
						result = MasterCardFactory.createDungeon(cardId, type);
						break;
					case MasterCard.TYPE.BATTLE://戦闘.
						result = MasterCardFactory.createBattle(cardId);
						break;
					case MasterCard.TYPE.FORMATION://編成.
						result = MasterCardFactory.createFormation(cardId);
						break;
					default:
						// Any other TYPE value reaches this assertion and leaves result null.
						Sys.assert(false, "cannot find card type" + type);
						break;
					}
				}
				return result;
			}, csv);
			// Yielding once per CSV gives a frame boundary between CSVs; the rows inside one CSV
			// are all processed without a pause.
			yield return null;
		}
	}

	/// <summary>
	/// <see cref="AbstractDriver.getResPaths" />
	/// </summary>
	public string[] getResPaths(string[] keys) {
		return new string[]{
			"Card/" + "MasterCardBase",
			"Card/" + "MasterCardEffect",
			"Card/" + "MasterCardSelect",
			"Card/" + "MasterCardRate",
			"Card/" + "MasterCardRequirement",
			"Card/" + "MasterCardBattleBase",
			"Card/" + "MasterCardBattleEffect",
			"Card/" + "MasterCardBattleRate",
			"Card/" + "MasterCardBattleRequirement",
			"Card/" + "MasterCardBattleSubskill",
			"Card/" + "MasterCardEnemyBase",
			"Card/" + "MasterCardEnemyEffect",
			"Card/" + "MasterCardEnemyRate",
			"Card/" + "MasterCardEnemyRequirement",
			"Card/" + "MasterCardFormationBase",
			"Card/" + "MasterCardFormationEffect",
			"Card/" + "MasterCardFormationRate",
			"Card/" + "MasterCardFormationRequirement"
		};
	}
	/// <summary>
	/// IDでカードを取得.
	/// </summary>
	public MasterCard get(uint cardId) {
		// The cast key must be a uint; the assertion reports an unknown ID before the indexer
		// would return null.
		Sys.assert(_cards.ContainsKey(cardId), "unknown cardId. " + cardId);
		return (MasterCard)_cards[cardId];
	}

	/// <summary>
	/// Gets the dungeon.
	/// </summary>
	public MasterDungeonCard getDungeon(uint cardId) {
		MasterCard card = get(cardId);
		// Unlike getBattle and getFormation, there is no type assertion here; a card that is not a
		// MasterDungeonCard makes this cast throw InvalidCastException.
		return (MasterDungeonCard)card;
	}
	
	/// <summary>
	/// Gets the battle.
	/// </summary>
	/// <returns>The battle.</returns>
	/// <param name="cardId">Card identifier.</param>
	public MasterBattleCard getBattle(uint cardId) {
		MasterCard card = get(cardId);
		Sys.assert(card.type == MasterCard.TYPE.BATTLE, "invalid type. " + card.type);
		return (MasterBattleCard)card;
	}
	
	/// <summary>
	/// Gets the formation.
	/// </summary>
	/// <returns>The formation.</returns>
	/// <param name="cardId">Card identifier.</param>
	public MasterFormationCard getFormation(uint cardId) {
		MasterCard card = get(cardId);
		Sys.assert(card.type == MasterCard.TYPE.FORMATION, "invalid type. " + card.type);
		return (MasterFormationCard)card;
	}
	
	/// <summary>
	/// タイプによってカードを取得.
	/// </summary>
	public MasterCard[] getCards(MasterCard.TYPE type) {
		var list = new List<MasterCard>();
		// Scans every stored card on each call, so the cost grows with the table size; the output
		// order follows the Hashtable.
		foreach(DictionaryEntry entry in _cards) {
			MasterCard card = entry.Value as MasterCard;
			if(card.type != type) {
				continue;
			}
			list.Add(card);
		}
		return list.ToArray();
	}

	/// <summary>
	/// メモリ上に存在する全ての<see cref="MasterCard"/>データを取得する.
	/// </summary>
	public Dictionary<uint, MasterCard> getAll() {
		// Converts the Hashtable into a typed dictionary keyed by card ID.
		return _cards.ToDictionary<uint, MasterCard>();
	}
}
