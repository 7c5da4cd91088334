/*
 * Base for one dungeon appearance condition read from master CSV data. A subclass fixes the
 * condition kind through the constructor, then deserializeMaster fills up to five integer
 * parameters from the columns require_param0 to require_param4. The parameters are not interpreted
 * here; their meaning depends on the kind.
 */
using UnityEngine;

// ダンジョン出現条件規定基底クラス
public abstract class AbstractMasterDungeonRequire : AbstractData, IMasterData
{
	//=========================================================================
	//	定数
	//=========================================================================
	public const int REQUIRE_PARAM_COUNT_MAX = 5; // 登録できる条件値の最大数



	//=========================================================================
	//	enum
	//=========================================================================
	// 条件タイプ
	public enum REQUIRE_TYPE
	{
		INVALID = 0,		// 不正値
		LEVEL,				// ギルドランク
		FINISH_COUNT,		// クリア回数
		APPEAR_TIME,		// 出現時間
		REACHED_COUNT,		// 到達回数
		HERO_DUNGEON, 		// ヒーローダンジョンのイベント完トレ数
		BONUS_DUNGEON,		// ボーナスダンジョンのイベント完トレ数
		ABSOLUTE_SEAL,		// 封印の解除状態
		ENTRY_COUNT,		// 挑戦回数条件
	}


	//=========================================================================
	//	変数
	//=========================================================================
	private REQUIRE_TYPE _requireType = REQUIRE_TYPE.INVALID;	//条件タイプ
	/// <summary>
	/// Fixed length of REQUIRE_PARAM_COUNT_MAX; slots that deserializeMaster does not fill keep 0.
	/// </summary>
	private int[] _requireParams = new int[REQUIRE_PARAM_COUNT_MAX];

	public REQUIRE_TYPE requireType { get { return _requireType; } }//条件タイプ
	/// <summary>
	/// Returns the array itself, so a caller that writes into it changes this object's parameters.
	/// </summary>
	public int[] requireParams { get { return _requireParams; } }//条件値



	//=========================================================================
	//	実装
	//=========================================================================
	// コンストラクタ
	public AbstractMasterDungeonRequire(REQUIRE_TYPE requireType)
	{
		// INVALID is the unset default of _requireType, so a real kind must be given.
		Sys.assert(requireType != REQUIRE_TYPE.INVALID, "requireType is invalid.");
		_requireType = requireType;
	}

	// マスターデータの解析
	public void deserializeMaster(CSVObj.Row header, CSVObj.Row data)
	{
		Sys.assert(header != null, "header is null.");
		Sys.assert(data != null, "data is null.");

		for (int i = 0 ; i < REQUIRE_PARAM_COUNT_MAX ; ++i)
		{
			// Copies i so the callback writes to the slot of this pass even if it runs after the
			// loop variable has moved on.
			int idx = i;
			HeaderCSVObj.find(header, data, "require_param" + i, (requireParam) =>
			{
				// Null or empty text becomes 0; any other text must parse as an int, e.g. "12" in
				// require_param3 stores 12 in slot 3.
				_requireParams[idx] = string.IsNullOrEmpty(requireParam) ? 0 : int.Parse(requireParam);
			});
		}
	}
}
