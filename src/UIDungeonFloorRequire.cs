/*
 * Builds localized text for a dungeon floor's unlock condition: its title, the condition itself,
 * and what remains to meet it. Each string comes from a locale key made of DUNGEON_FLOOR_REQUIRE_,
 * the numeric condition type and a suffix. Its <<...>> placeholders are then replaced with values
 * from the master condition, the dungeon's start time, or the server's current progress.
 */
using System;
using UnityEngine;

/// <summary>
/// ダンジョンフロア解放条件画面に関するユーティリティ
/// </summary>
public static class UIDungeonFloorRequire 
{
	// 解放条件の時間系情報のパラメータIDX
	private const int REQUIRE_PARAM_IDX_APPEAR_TIME = 0;

	// ローカライズキー前方共通文字列
	private const string LOCALE_PREFIX = "DUNGEON_FLOOR_REQUIRE_";
	
	/// <summary>
	/// ステージ解放条件のタイトル文字列を取得する
	/// </summary>
	/// <param name="requireType">
	/// 解放条件タイプ
	/// </param>
	/// <returns>プレースフォルダ変換済みの文字列</returns>
	public static string getTitle(AbstractMasterDungeonRequire.REQUIRE_TYPE requireType)
	{
		// Example: a type whose value is 3 reads the key DUNGEON_FLOOR_REQUIRE_TYPE_3_TITLE.
		MasterLocaleDriver locale = SingletonBase<DataManager>.getInstance().masterLocale;

		// ロケールデータより文字列を取得して
		return locale.@get(LOCALE_PREFIX + getTypeStr(requireType) + "_TITLE").msg;
	}
	
	/// <summary>
	/// ステージ解放条件文字列を取得する
	/// </summary>
	/// <param name="masterRequire">
	/// マスタの解放条件情報
	/// </param>
	/// <param name="dungeon">
	/// ダンジョン情報
	/// </param>
	/// <returns>プレースフォルダ変換済みの文字列</returns>
	public static string getRequire(MasterDungeonFloorRequire masterRequire, Dungeon dungeon)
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
			// The first parameter is a minute offset from the dungeon start; for example, a 10:00
			// start with 90 gives 11:30 on the same day.
			DateTime time = dungeon.startTime.AddMinutes(masterRequire.requireParams[REQUIRE_PARAM_IDX_APPEAR_TIME]);
			requireStr = requireStr.Replace("<<year>>", time.Year.ToString());
			requireStr = requireStr.Replace("<<month>>", time.Month.ToString());
			requireStr = requireStr.Replace("<<day>>", time.Day.ToString());
			requireStr = requireStr.Replace("<<hour>>", time.Hour.ToString());
			requireStr = requireStr.Replace("<<min>>", time.Minute.ToString());
			break;

		default:
			// Other types need at least five parameters, which fill <<require0>> to <<require4>>
			// with their raw values; placeholders absent from the template are left as they are.
			for (int i = 0; i < 5; i++)
			{
				requireStr = requireStr.Replace("<<require" + i + ">>", masterRequire.requireParams[i].ToString());
			}
			break;
		}

		return requireStr;
	}
	
	/// <summary>
	/// ステージ解放条件の残り文字列を取得する
	/// </summary>
	/// <param name="masterRequire">
	/// マスタの解放条件情報
	/// </param>
	/// <param name="require">
	/// サーバの解放条件情報
	/// </param>
	/// <returns>プレースフォルダ変換済みの文字列</returns>
	public static string getRemaining(MasterDungeonFloorRequire masterRequire, DungeonRequire require)
	{
		MasterLocaleDriver locale = SingletonBase<DataManager>.getInstance().masterLocale;
		
		// ロケールデータより文字列を取得して
		string remainStr = locale.@get(LOCALE_PREFIX + getTypeStr(masterRequire.requireType) + "_REMAINING").msg;
		
		// 残存時間を計算する
		AbstractMasterDungeonRequire.REQUIRE_TYPE requireType = masterRequire.requireType;
		switch (requireType) 
		{
		// 出現時刻タイプなら
		case AbstractMasterDungeonRequire.REQUIRE_TYPE.APPEAR_TIME:
			// master - current = 残りの分数
			int remainingMin = masterRequire.requireParams[REQUIRE_PARAM_IDX_APPEAR_TIME] - require.currentParams[REQUIRE_PARAM_IDX_APPEAR_TIME];
			
			// 分で算出された残明時間を減産して時/分を算出し適用する
			TimeSpan remainingTime = new TimeSpan(0, remainingMin, 0);
			// Example: master 180 and current 45 leave 135 minutes. TotalSeconds is then 8100,
			// giving 135 % 60 = 15 minutes and floor(2.25) = 2 hours.
			int remainingMinStr = Mathf.FloorToInt((float)remainingTime.TotalSeconds / 60f) % 60;
			int remainingHourStr = Mathf.FloorToInt((float)remainingTime.TotalSeconds / 3600f);
			remainStr = remainStr.Replace("<<hour>>", remainingHourStr.ToString());
			remainStr = remainStr.Replace("<<min>>", remainingMinStr.ToString());
			break;
			
		default:
			// Each <<remainingN>> gets master minus current for index N, so both parameter sets
			// need at least five entries.
			for (int i = 0; i < 5; i++)
			{
				// master - current = 残りの数
				int remaining = masterRequire.requireParams[i] - require.currentParams[i];
				remainStr = remainStr.Replace("<<remaining" + i + ">>", remaining.ToString());
			}
			break;
		}

		return remainStr;
	}
	
	private static string getTypeStr(AbstractMasterDungeonRequire.REQUIRE_TYPE requireType)
	{
		// The key uses the enum's integer value rather than its name, so renumbering the enum
		// changes which locale text is read.
		return "TYPE_" + (int)requireType;
	}
}
