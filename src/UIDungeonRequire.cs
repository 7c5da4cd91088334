/*
 * Builds the localized unlock-condition text for a whole dungeon from keys starting with
 * DUNGEON_REQUIRE_. An appear-time condition is filled with a calendar time, and other conditions
 * with their first five raw parameters.
 */
using System;
using UnityEngine;



/// <summary>
/// ダンジョン解放条件画面に関するユーティリティ
/// </summary>
public static class UIDungeonRequire 
{
	// 解放条件の時間系情報のパラメータIDX
	private const int REQUIRE_PARAM_IDX_APPEAR_TIME = 0;

	// ローカライズキー前方共通文字列
	private const string LOCALE_PREFIX = "DUNGEON_REQUIRE_";
    

	/// <summary>
	/// ダンジョン解放条件文字列を取得する
	/// </summary>
	/// <param name="masterRequire">
	/// マスタの解放条件情報
	/// </param>
	/// <param name="dungeon">
	/// ダンジョン情報
	/// </param>
	/// <returns>プレースフォルダ変換済みの文字列</returns>
	public static string getRequire(MasterDungeonRequire masterRequire, Dungeon dungeon)
	{
		MasterLocaleDriver locale = SingletonBase<DataManager>.getInstance().masterLocale;

		// ロケールデータより文字列を取得して
		string requireStr = locale.@get(LOCALE_PREFIX + getTypeStr(masterRequire.requireType) + "_REQUIRE").msg;

		// 各解放条件値をフォーマットに渡して文字列を作成する
		AbstractMasterDungeonRequire.REQUIRE_TYPE requireType = masterRequire.requireType;
		switch (requireType) 
		{
			// 出現時刻タイプならダンジョン開始時刻から　とする
			case AbstractMasterDungeonRequire.REQUIRE_TYPE.APPEAR_TIME:
				// Adds the first parameter as minutes to the dungeon start; for example, 23:30
				// plus 60 gives 00:30 on the next day.
				DateTime time = dungeon.startTime.AddMinutes(masterRequire.requireParams[REQUIRE_PARAM_IDX_APPEAR_TIME]);
				requireStr = requireStr.Replace("<<year>>", time.Year.ToString());
				requireStr = requireStr.Replace("<<month>>", time.Month.ToString());
				requireStr = requireStr.Replace("<<day>>", time.Day.ToString());
				requireStr = requireStr.Replace("<<hour>>", time.Hour.ToString());
				requireStr = requireStr.Replace("<<min>>", time.Minute.ToString());
				break;

			default:
				// Needs at least five parameters; each <<requireN>> takes parameter N.
				for (int i = 0; i < 5; i++)
				{
					requireStr = requireStr.Replace("<<require" + i + ">>", masterRequire.requireParams[i].ToString());
				}
				break;
		}

		return requireStr;
	}
    
	private static string getTypeStr(AbstractMasterDungeonRequire.REQUIRE_TYPE requireType)
	{
		// Example: a type value of 2 yields TYPE_2, so the key read is
		// DUNGEON_REQUIRE_TYPE_2_REQUIRE.
		return "TYPE_" + (int)requireType;
	}
}
