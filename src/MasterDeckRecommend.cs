// おすすめDeckテーブル
public class MasterDeckRecommend : AbstractData, IMasterData
{
	//=========================================================================
	//	定数
	//=========================================================================
	public const uint INVALID_RECOMMEND_ID = 0;
	
	
	
	
	//=========================================================================
	//	enum
	//=========================================================================
	// 種別
	public enum TYPE
	{
		/// <summary>
		/// Starts at 1; these values pick the builder in DeckRecommend's constructor.
		/// </summary>
		CATEGORY = 1,		// 属性別
		PARAM,				// パラメータ別
	};
	
	// パラメータ
	public enum PARAM
	{
		/// <summary>
		/// NONE is the default when no column sets it; the parameter builder has no comparison for
		/// it.
		/// </summary>
		NONE = 0,			// なし
		RARITY,				// レア度
		RELOAD,				// リロード時間
	}
	
	// 優先度
	public enum PRIORITY
	{
		/// <summary>
		/// GREATER and LESS choose ascending or descending order in the parameter builder.
		/// </summary>
		NONE = 0,			// なし
		GREATER,			// 高
		LESS,				// 低
	}
	
	
	//=========================================================================
	//	変数
	//=========================================================================
	private uint _id = 0;
	private string _name = string.Empty;
	/// <summary>
	/// Per-family limit; DeckRecommend treats cards whose cardId differs only in the last digit as
	/// one family.
	/// </summary>
	private uint _allowedCount = 0;			// 同じカードを何枚までいれていいか
	private TYPE _type = TYPE.CATEGORY;	// 種別
	/// <summary>
	/// The weights are relative and are used by the category builder only, e.g. move 2, solo 1,
	/// coop 1, skill 0, burst 0 gives move half of maxCount.
	/// </summary>
	private int _moveWeight = 0;				// 移動カードの含有量
	private int _soloWeight = 0;				// バトル１カードの含有量
	private int _coopWeight = 0;				// バトル２カードの含有量
	private int _skillWeight = 0;				// スキルカードの含有量
	private int _burstWeight = 0;				// バーストカードの含有量
	/// <summary>
	/// Used with _priority by the parameter builder only.
	/// </summary>
	private PARAM _param = PARAM.NONE;			// パラメータ
	private PRIORITY _priority = PRIORITY.NONE;	// 優先度

	// id
	public uint id { get { return _id; } }
	public string name { get { return _name; } }
	public uint allowedCount { get { return _allowedCount; } }
	public TYPE type { get { return _type; } }

	public int moveWeight { get { return _moveWeight; } }
	public int soloWeight { get { return _soloWeight; } }
	public int coopWeight { get { return _coopWeight; } }
	public int skillWeight { get { return _skillWeight; } }
	public int burstWeight { get { return _burstWeight; } }

	public PARAM param { get { return _param; } }
	public PRIORITY priority { get { return _priority; } }


	//=========================================================================
	//	実装
	//=========================================================================
	// コンストラクタ
	public MasterDeckRecommend(uint id)
	{
		// Zero is reserved as INVALID_RECOMMEND_ID.
		Sys.assert(id != INVALID_RECOMMEND_ID, "id is invalid.");
		_id = id;
	}

	// マスターデータの解析
	public void deserializeMaster(CSVObj.Row header, CSVObj.Row data)
	{
		Sys.assert(header != null, "header is null.");
		Sys.assert(data != null, "data is null.");

		// 解析
		HeaderCSVObj.find(header, data, "name", (name) => _name = name);
		// uint.Parse throws on text that is not a non-negative number, so a negative allowedCount
		// fails here.
		HeaderCSVObj.find(header, data, "allowedCount", (allowedCount) => _allowedCount = uint.Parse(allowedCount));
		// Enum.Parse accepts the member name, e.g. "PARAM", or its number, and throws on anything
		// else.
		HeaderCSVObj.find(header, data, "type", (type) => _type = (TYPE)System.Enum.Parse(typeof(TYPE), type));
		// int.Parse throws on text that is not a number, so every weight column present must hold
		// an integer.
		HeaderCSVObj.find(header, data, "move", (move) => _moveWeight = int.Parse(move));
		HeaderCSVObj.find(header, data, "solo", (solo) => _soloWeight = int.Parse(solo));
		HeaderCSVObj.find(header, data, "coop", (coop) => _coopWeight = int.Parse(coop));
		HeaderCSVObj.find(header, data, "skill", (skill) => _skillWeight = int.Parse(skill));
		HeaderCSVObj.find(header, data, "burst", (burst) => _burstWeight = int.Parse(burst));
		HeaderCSVObj.find(header, data, "param", (param) => _param = (PARAM)System.Enum.Parse(typeof(PARAM), param));
		HeaderCSVObj.find(header, data, "priority", (priority) => _priority = (PRIORITY)System.Enum.Parse(typeof(PRIORITY), priority));
	}
}
