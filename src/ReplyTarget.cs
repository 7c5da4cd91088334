// 応援発動対象
public class ReplyTarget : AbstractData
{
	//========================================
	// 変数
	//========================================
	// キャラクタ
	private AbstractCharacter _character;

	// カード
	private Card _card;

	//========================================
	// プロパティ
	//========================================
	// キャラクタ
	public AbstractCharacter character { get { return _character; } }

	// カード
	public Card card { get { return _card; } }

	//========================================
	// メソッド
	//========================================
	// コンストラクタ
	public ReplyTarget(AbstractCharacter character, Card card)
	{
		// Both parts are required, because a target pairs a specific character with the
		// player-owned Card used for the support effect.
		Sys.assert(character != null, "character is null.");
		Sys.assert(card != null, "card is null.");

		_character = character;
		// The references are stored as given and exposed read-only afterwards, so a target cannot
		// be re-pointed once built.
		_card = card;
	}
}
