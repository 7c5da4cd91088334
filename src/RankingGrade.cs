/*
 * Defines the fixed set of seven ranking grades, each with a string key, a server value from 1 to
 * 7 and a locale key for its star text, and links each to a MasterClass.GRADE. getByRank picks a
 * grade from a season's rank thresholds, getByServerValue maps server data back to an instance,
 * and getLower and getUpper step to the neighbouring entry in INSTANCES. Neighbour lookups are
 * memoised in two static tables keyed by grade key until clearCache is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/**
 * @brief ランキンググレード
 */
public class RankingGrade {

	//! シルバー
	public static readonly RankingGrade GRADE_1 = new RankingGrade("grade1", 1, LocaleDef.RANKING.GRADE_1_STARS);
	//! ゴールド
	public static readonly RankingGrade GRADE_2 = new RankingGrade("grade2", 2, LocaleDef.RANKING.GRADE_2_STARS);
	//! プラチナ
	public static readonly RankingGrade GRADE_3 = new RankingGrade("grade3", 3, LocaleDef.RANKING.GRADE_3_STARS);
	//! ダイヤモンド
	public static readonly RankingGrade GRADE_4 = new RankingGrade("grade4", 4, LocaleDef.RANKING.GRADE_4_STARS);
	//! ルビー
	public static readonly RankingGrade GRADE_5 = new RankingGrade("grade5", 5, LocaleDef.RANKING.GRADE_5_STARS);
	//! サファイア
	public static readonly RankingGrade GRADE_6 = new RankingGrade("grade6", 6, LocaleDef.RANKING.GRADE_6_STARS);
	//! ジール
	public static readonly RankingGrade GRADE_7 = new RankingGrade("grade7", 7, LocaleDef.RANKING.GRADE_7_STARS);

	//! 個々のインスタンスのリスト
	static readonly List<RankingGrade> INSTANCES = new List<RankingGrade>(){
		GRADE_1,
		GRADE_2,
		GRADE_3,
		GRADE_4,
		GRADE_5,
		GRADE_6,
		GRADE_7,
	};

	//! マスターでのクラスグレードとのリンク
	static readonly Hashtable GRADE_LINK = new Hashtable(){
		{GRADE_1, MasterClass.GRADE.GRADE_1},
		{GRADE_2, MasterClass.GRADE.GRADE_2},
		{GRADE_3, MasterClass.GRADE.GRADE_3},
		{GRADE_4, MasterClass.GRADE.GRADE_4},
		{GRADE_5, MasterClass.GRADE.GRADE_5},
		{GRADE_6, MasterClass.GRADE.GRADE_6},
		{GRADE_7, MasterClass.GRADE.GRADE_7},
	};

	//! キー
	string _key;

	//! サーバー側の値
	uint _serverValue;

	//! 星表示のロケールキー
	LocaleDef.RANKING _starLocaleKey;

	//! グレードよりランクの下限値のキャッシュ
	static Hashtable _cachedLower = new Hashtable();

	//! グレードよりランクの上限値のキャッシュ
	static Hashtable _cachedUpper = new Hashtable();

	//! constructor
	RankingGrade(string key, uint serverValue, LocaleDef.RANKING starLocaleKey) {
		_key = key;
		_serverValue = serverValue;
		_starLocaleKey = starLocaleKey;
	}

	//! キーのプロパティ
	public string key { get { return _key; } }

	//! 星の文字列のプロパティ
	public string stars { get { return DataManager.getInstance().masterLocale.get(_starLocaleKey).msg; } }

	/**
	 * @brief グレードとシーズンから現在のグレードを取得
	 * @param season 対象のシーズン
	 * @param rank 対象のランク
	 * @return グレード
	 */
	public static RankingGrade getByRank(RankingSeason season, uint rank) {
		// 1位は設定されているシーズンデータですらブロンズだったのでちと特殊化
		if (rank == 0) {
			// Rank 0 bypasses the threshold search and always yields the first grade.
			return GRADE_1;
		}

		RankingGrade hitRankingGrade = null;
		uint seasonRankHighest = 0;	// 対象より1つ上のシーズンランク
		foreach (var rankingGrade in INSTANCES) {
			// Each grade's threshold comes from the season through that grade's linked class
			// grade.
			var seasonRankHighestAddTarget = season.getRankHighest(getTargetClassGrade(rankingGrade));

			if (rank >= seasonRankHighestAddTarget) {
				// Among grades whose threshold is at or below rank, the one with the highest
				// threshold wins, and on equal thresholds the later grade in INSTANCES replaces
				// the earlier. With thresholds 1, 10 and 50 for the first three grades and rank
				// 30, the first two qualify and the second is returned.
				if (hitRankingGrade == null || seasonRankHighest <= seasonRankHighestAddTarget) {
					hitRankingGrade = rankingGrade;
					seasonRankHighest = seasonRankHighestAddTarget;
				}
			}
		}

		// The assert fires when rank is below every grade's threshold.
		Sys.assert(hitRankingGrade != null, "instance is null.");

		return hitRankingGrade;
	}

	/**
	 * @brief 次のグレードの取得
	 * @param rankingGrade グレード
	 * @return 次のグレード
	 */
	public static RankingGrade getLower(RankingGrade rankingGrade) {
		Sys.assert(rankingGrade != null, "rankingGrade is null.");

		// キャッシュにあればキャッシュから返す
		if (_cachedLower.ContainsKey(rankingGrade.key)) {
			// A null neighbour is cached too, so the first grade's lookup is also served from the
			// table on later calls.
			return _cachedLower[rankingGrade.key] as RankingGrade;
		}

		// 比較対象をリストから探す
		int hitIndex = INSTANCES.IndexOf(rankingGrade);
		Sys.assert(0 <= hitIndex && hitIndex < INSTANCES.Count, "rankingGrade is not found.");

		// 見つかった一つ上(配列的には1つ前)の要素を返す(一番初めに見つかればnull)
		var ret = 0 < hitIndex ? INSTANCES[hitIndex -1] : null;

		// 探しにくくなるので見つけた結果をキャッシュに保存
		_cachedLower.Add(rankingGrade.key, ret);

		// Returns the entry one position earlier in INSTANCES; for GRADE_3 this is GRADE_2, and
		// GRADE_1 yields null.
		return ret;
	}

	/**
	 * @brief 前のグレードの取得
	 * @param rankingGrade グレード
	 * @return 前のグレード
	 */
	public static RankingGrade getUpper(RankingGrade rankingGrade) {
		Sys.assert(rankingGrade != null, "rankingGrade is null.");

		// キャッシュにあればキャッシュから返す
		if (_cachedUpper.ContainsKey(rankingGrade.key)) {
			return _cachedUpper[rankingGrade.key] as RankingGrade;
		}

		// 比較対象をリストから探す
		int hitIndex = INSTANCES.IndexOf(rankingGrade);
		Sys.assert(0 <= hitIndex && hitIndex < INSTANCES.Count, "rankingGrade is not found.");

		// 見つかった一つ下(配列的には1つ後)の要素を返す(最後に見つかればnull)
		var ret = hitIndex < INSTANCES.Count - 1 ? INSTANCES[hitIndex + 1] : null;

		// 探しにくくなるので見つけた結果をキャッシュに保存
		_cachedUpper.Add(rankingGrade.key, ret);

		// Returns the entry one position later; for GRADE_3 this is GRADE_4, and GRADE_7 yields
		// null.
		return ret;
	}

	/**
	 * @brief サーバー値とグレードの紐付け
	 * @param serverValue サーバー値
	 * @return グレード
	 */
	public static RankingGrade getByServerValue(uint serverValue) {
		// Linear search over the seven instances; an unmatched value such as 0 or 8 asserts and
		// returns null.
		for (int i=0; i<INSTANCES.Count; i++) {
			if (serverValue == INSTANCES[i]._serverValue) {
				return INSTANCES[i];
			}
		}

		Sys.assert(false, "Does not match serverValue. " + serverValue);
		return null;
	}

	/**
	 * @brief 内部で使用しているキャッシュを初期化
	 */
	public static void clearCache() {
		// Both neighbour tables are emptied, so the next getLower or getUpper call recomputes from
		// INSTANCES.
		_cachedLower.Clear();
		_cachedUpper.Clear();
	}

	/**
	 * @brief クラスのグレードを取得
	 * @param rankingGrade ランキンググレード
	 * @return クラスのグレード
	 */
	public static MasterClass.GRADE getTargetClassGrade(RankingGrade rankingGrade) {
		Sys.assert(GRADE_LINK.Contains(rankingGrade), "unknown ranking grade. " + rankingGrade.ToString());
		// The instance itself is the table key, and the constructor is private, so only the seven
		// static grades can be found.
		return (MasterClass.GRADE)GRADE_LINK[rankingGrade];
	}

}
