/*
 * Holds the master data for one treasure-box kind: its TYPE, the luck needed for each treasure
 * rank, and the resource paths for the closed and opened box. The needLucks array has one slot per
 * Treasure.RANK value, indexed by the rank's integer (S=0 to C=3), and deserializeMaster fills
 * those slots from the sRankLuck to cRankLuck columns. The lock state comes only from whether the
 * type is in LOCKED_TYPE.
 */
using System;
using System.Collections.Generic;

// 宝箱番号
public class MasterTreasureBox : AbstractData, IMasterData
{
	//========================================
	// 列挙型
	//========================================
	// 識別タイプ
	public enum TYPE
	{
		// 通常
		NORMAL = 0,

		// 銀
		SILVER = 1,

		// 金
		GOLD = 2,

		// 未解禁
		LOCKED = 3,

		// 時間制限
		TIME_LIMIT = 4,

		// オーダー達成
		ORDER_ARRIVAL = 5,

		// プラチナ箱
		PLATINUM = 6,

		// ロスト
		LOST = 7,

		// 未解禁(ロスト紐づけ)
		LOCKED_LV_2 = 8,

		// 未解禁(フロアイベント紐づけ)
		LOCKED_LV_3 = 9,
	}

	//========================================
	// const(static readonly)
	//========================================
	// 解禁状態の宝箱識別タイプ
	public static readonly List<TYPE> LOCKED_TYPE = new List<TYPE>
	{
		TYPE.LOCKED,
		TYPE.LOCKED_LV_2,
		TYPE.LOCKED_LV_3,
	};

	//========================================
	// 変数
	//========================================
	// 宝箱識別子
	private TYPE _type;

	// 必要なラック
	private uint[] _needLucks = new uint[EnumExtension.Values<Treasure.RANK>().Length];

	// リソース
	private string _resource = string.Empty;

	// 開封リソース
	private string _breakResource = string.Empty;

	//========================================
	// プロパティ
	//========================================
	// 識別子
	public TYPE type
	{
		get { return _type; }
	}

	// 必要なラック
	public uint[] needLucks
	{
		// The array itself is returned, so writes through this property change the stored luck
		// values.
		get { return _needLucks; }
	}

	// リソース
	public string resource
	{
		get { return _resource; }
	}

	// 開封リソース
	public string breakResource
	{
		get { return _breakResource; }
	}

	// 解禁状態
	public bool isLocked
	{
		// True only for LOCKED, LOCKED_LV_2 and LOCKED_LV_3. Every other type counts as unlocked.
		get { return LOCKED_TYPE.Contains(_type); }
	}

	//========================================
	// メソッド
	//========================================
	// コンストラクタ
	public MasterTreasureBox(TYPE type)
	{
		// The constructor's type is only a starting value. A type column read by deserializeMaster
		// replaces it.
		Sys.assert(Enum.IsDefined(typeof(TYPE), type), "type is not defind.");
		_type = type;
	}

	// マスタデータをデシリアライズ
	public void deserializeMaster(CSVObj.Row header, CSVObj.Row data)
	{
		Sys.assert(header != null, "header is null.");
		Sys.assert(data != null, "data is null.");

		// 識別子
		HeaderCSVObj.find(header, data, "type", (v) =>
		{
			// The cell is parsed as a signed integer and cast directly, so 6 gives PLATINUM.
			_type = (TYPE)int.Parse(v);
		});

		// Sランクの必要ラック
		HeaderCSVObj.find(header, data, "sRankLuck", (v) =>
		{
			// Index 0 matches Treasure.RANK.S, and the next three columns fill indices 1 to 3 in
			// A, B, C order. This is the same indexing that getLuck uses.
			_needLucks[0] = uint.Parse(v);
		});

		// Aランクの必要ラック
		HeaderCSVObj.find(header, data, "aRankLuck", (v) =>
		{
			_needLucks[1] = uint.Parse(v);
		});

		// Bランクの必要ラック
		HeaderCSVObj.find(header, data, "bRankLuck", (v) =>
		{
			_needLucks[2] = uint.Parse(v);
		});

		// Cランクの必要ラック
		HeaderCSVObj.find(header, data, "cRankLuck", (v) =>
		{
			_needLucks[3] = uint.Parse(v);
		});

		// リソース
		HeaderCSVObj.find(header, data, "resourcePath", (v) =>
		{
			_resource = v;
		});

		// 開封リソース
		HeaderCSVObj.find(header, data, "breakResourcePath", (v) =>
		{
			_breakResource = v;
		});
	}

	//========================================
	// アクセサ
	//========================================
	// ランクに必要なラックを取得
	public uint getLuck(Treasure.RANK rank)
	{
		Sys.assert(_needLucks.Length > (int)rank, "There is no luck. rank = " + rank);
		// For example, getLuck(RANK.B) reads _needLucks[2], the value loaded from the bRankLuck
		// column.
		return _needLucks[(int)rank];
	}
}
