/// <summary>
/// Abstract holder for one dungeon message: an ID, a message kind, a page number, a first-display
/// flag and the texts, face image and voice to show, each exposed only through a read-only
/// property. Nothing here assigns them beyond their defaults, so subclasses set the protected
/// fields; the ID starts as INVALID_MESSAGE_ID (0), the kind as NONE, the flag as false and the
/// voice as an empty string.
/// </summary>
public abstract class AbstractDungeonMessage : AbstractData
{
	//=========================================================================
	//	定数
	//=========================================================================
	public const uint INVALID_MESSAGE_ID = 0;



	//=========================================================================
	//	enum
	//=========================================================================
	// メッセージ種別
	public enum TYPE
	{
		/// <summary>
		/// Default kind held by _type until a subclass sets another.
		/// </summary>
		NONE = 0,                   // 空
		INTRO,                      // イントロ
		OUTRO,                      // アウトロ
		CLEAR,                      // クリア
	}
	


	//=========================================================================
	//	変数。
	//=========================================================================
	// メッセージデータ
	protected uint _messageId = INVALID_MESSAGE_ID;   // メッセージID
	protected TYPE _type = TYPE.NONE;                 // タイプ
	/// <summary>
	/// Read through firstDispFlg; stays false unless a subclass sets it.
	/// </summary>
	protected bool _firstDispFlg = false;             // 初回表示フラグ

	/// <summary>
	/// Read through pageNo; starts at 0.
	/// </summary>
	protected uint _pageNo = 0;

	// 内容
	protected string _name;                           // 名称
	protected string _faceImageName;                  // 顔画像
	protected string _title;                          // タイトル
	protected string _content;                        // セリフ番号

	protected string _message;                        // 説明文
	/// <summary>
	/// Only the voice starts as an empty string; _name, _faceImageName, _title, _content and
	/// _message start as null until a subclass sets them.
	/// </summary>
	protected string _voice = string.Empty;           // 音声

	// メッセージID
	public uint messageId { get { return _messageId; } }
	// 名称
	public string name { get { return _name; } }
	// タイプ
	public TYPE type { get { return _type; } }
	// ページ番号
	public uint pageNo{ get { return _pageNo; } }
	// タイトル
	public string title { get { return _title; } }
	// コンテンツ
	public string content { get { return _content; } }
	// 顔画像
	public string faceImageName { get { return _faceImageName; } }
	// 説明文
	public string message { get { return _message; } }
	// 音声
	public string voice { get { return _voice; } }
	// 初回表示フラグ
	public bool firstDispFlg{ get { return _firstDispFlg; } }


	//=========================================================================
	//	実装
	//=========================================================================
	// コンストラクタ
	public AbstractDungeonMessage()
	{
	}
}
