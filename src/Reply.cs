/*
 * Represents one supporting character entry, identified by a non-zero id, with a character, a card
 * and a maximum luck bonus. These come either from the four-argument constructor or from a server
 * save dictionary. deserializeServerSave resolves the character through the player data in
 * DataManager and the card through the card master.
 */
using System.Collections.Generic;

// 応援キャラ
public class Reply : AbstractData
{
	//========================================
	// 定数
	//========================================
	public const uint INVALID_REPLY_ID = 0;

	//========================================
	// 変数
	//========================================
	// 応援キャラID
	private uint _replyId;

	// キャラクタ
	private AbstractCharacter _character;

	// カード
	private MasterCard _card;

	// ラックの最大ボーナス値
	private uint _luckMaxBonus;

	//========================================
	// プロパティ
	//========================================
	// 応援キャラID
	public uint replyId { get { return _replyId; } }

	// キャラクタ
	public AbstractCharacter character { get { return _character; } }

	// カード
	public MasterCard card { get { return _card; } }

	// ラックの最大ボーナス値
	public uint luckMaxBonus { get { return _luckMaxBonus; } }

	//========================================
	// メソッド
	//========================================
	// コンストラクタ
	public Reply(uint replyId)
	{
		Sys.assert(replyId != INVALID_REPLY_ID, "replyId is invalid.");
		// This constructor sets only the id. The character, card and bonus stay unset until
		// deserializeServerSave runs.
		_replyId = replyId;
	}

	// コンストラクタ
	public Reply(uint replyId, AbstractCharacter character, MasterCard card, uint luckMaxBonus)
	{
		Sys.assert(replyId != INVALID_REPLY_ID, "replyId is invalid.");
		_replyId = replyId;
		_character = character;
		_card = card;
		_luckMaxBonus = luckMaxBonus;
	}

	// サーバセーブデータをデシリアライズ
	public void deserializeServerSave(Dictionary<string, object> data)
	{
		var dm = SingletonBase<DataManager>.getInstance();

		// キャラクタ
		DataParser.parse<string>(data, "characterCode", (characterCode) =>
		{
			// The same characterCode both selects the player entry and finds the character within
			// it.
			var player = dm.player.get(characterCode);

			_character = player.findCharacterByCode(characterCode);
		});

		// カード
		DataParser.parse<uint>(data, "cardId", (cardId) =>
		{
			// The stored value is the master card, not a player-owned Card as in ReplyTarget.
			_card = dm.masterCard.get(cardId);
		});

		// 応援発動ボーナス加算値
		DataParser.parse<uint>(data, "luckMaxBonus", (luckMaxBonus) =>
		{
			// The bonus is stored exactly as the server sends it in luckMaxBonus.
			_luckMaxBonus = luckMaxBonus;
		});
	}
}
