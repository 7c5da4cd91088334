/*
 * Holds one ranking season's state, built from two sources. deserializeServerSave loads the start
 * and end times, the fixed flag, per-ranking data and the highest rank value for each grade. The
 * local save holds only whether the result screen has been viewed. Rankings are keyed by id and
 * merged across calls: an existing Ranking is updated in place, and a new one is created only when
 * the ranking master knows its id. getRankHighest and getRankLowest turn the grade table into the
 * upper and lower score bounds of a ranking grade.
 */
using System;
using System.Collections.Generic;

// ランキングシーズン
public class RankingSeason : AbstractData, ILocalSaveData, IServerSaveData
{
	//========================================
	// 定数
	//========================================
	public const uint INVALID_SEASON_ID = 0;

	//========================================
	// 変数
	//========================================
	// シーズンID
	private uint _seasonId;

	// 固定か
	private bool _isFixed;

	// リザルト確認済みか
	private bool _isResultViewed;

	// 開始時間
	private DateTime _startTime = DateTime.MaxValue;

	// 終了時間
	private DateTime _endTime = DateTime.MaxValue;
	
	// ランキング
	private Dictionary<uint, Ranking> _rankings = new Dictionary<uint, Ranking>();

	// ランク最高値一覧
	private Dictionary<uint, uint> _rankHighests = new Dictionary<uint, uint>();

	//========================================
	// プロパティ
	//========================================
	// シーズンID
	public uint seasonId { get { return _seasonId; } }
	
	// 開始時間
	public DateTime startTime { get { return _startTime; } }

	// 終了時間
	public DateTime endTime { get { return _endTime; } }

	// 固定か
	public bool isFixed { get { return _isFixed; } }

	// リザルト確認済みか
	public bool isResultViewed { get { return _isResultViewed; } }

	//========================================
	// メソッド
	//========================================
	// コンストラクタ
	public RankingSeason(uint seasonId)
	{
		Sys.assert(seasonId != INVALID_SEASON_ID, "seasonId is invalid.");
		_seasonId = seasonId;
	}

	// サーバセーブデータをデシリアライズ
	public void deserializeServerSave(Dictionary<string, object> data)
	{
		// 開始日時
		DataParser.parse<string>(data, "startTime", (startTime) =>
		{
			// Until a startTime is received, the start stays DateTime.MaxValue, and the end time
			// defaults the same way.
			_startTime = SingletonBaseWithGameObject<TimeManager>.getInstance().parse(startTime);
		});

		// 終了日時
		DataParser.parse<string>(data, "endTime", (endTime) =>
		{
			_endTime = SingletonBaseWithGameObject<TimeManager>.getInstance().parse(endTime);
		});

		// 固定か
		DataParser.parse<bool>(data, "fixed", (isFixed) =>
		{
			// The fixed flag is taken from the server's fixed key and exposed read-only.
			_isFixed = isFixed;
		});

		// マスタランキング
		var mr = SingletonBase<DataManager>.getInstance().masterRanking;

		DataParser.parse<List<object>>(data, "rankings", (rankings) =>
		{
			// ランキング
			foreach (Dictionary<string, object> ranking in rankings)
			{
				// ランキングID
				DataParser.parse<uint>(ranking, "rankingId", (rankingId) =>
				{
					// 初登録
					if (!isExistRanking(rankingId))
					{
						// マスタ判定
						if (!mr.isExist(rankingId))
							return;
						
						// Ranking ids absent from the ranking master were skipped just above, so
						// only ids that mr knows reach this lookup.
						var _mr = mr.get(rankingId);

						// A Ranking is created once per id. Later responses reuse it, and rankings
						// missing from a response are kept rather than removed.
						_rankings.Add(rankingId, new Ranking(_mr));
					}

					// Runs for both new and existing rankings, so the same entry dictionary also
					// updates a ranking created on an earlier call.
					getRanking(rankingId).deserializeServerSave(ranking);
				});
			}
		});

		// ランク最高値一覧
		DataParser.parse<List<object>>(data, "rankHighests", (rankHighests) =>
		{
			// リストクリア
			_rankHighests.Clear();

			// ランク最高値
			foreach (Dictionary<string, object> rankHighest in rankHighests)
			{
				// ランク
				var grade = DataParser.parse<uint>(rankHighest, "grade");

				// 最高値
				var value = DataParser.parse<uint>(rankHighest, "rankHighest");

				// The table was cleared above, so it holds only this response's grades.
				// Dictionary.Add throws ArgumentException if one response lists the same grade
				// twice.
				_rankHighests.Add(grade, value);
			}
		});
	}

	// ローカルセーブデータへシリアライズ
	public void serializeLocalSave(Dictionary<string, object> dstData)
	{
		// リザルト確認済みか
		dstData["isResultViewed"] = _isResultViewed;
	}

	// ローカルセーブデータをデシリアライズ
	public void deserializeLocalSave(Dictionary<string, object> srcData)
	{
		// リザルト確認済みか
		DataParser.parse<bool>(srcData, "isResultViewed", (isResultViewed) =>
		{
			// Only this flag is restored locally. Everything else in the season comes from the
			// server.
			_isResultViewed = isResultViewed;
		});
	}

	//========================================
	// アクセサメソッド
	//========================================
	// ランキングが存在するか
	public bool isExistRanking(uint rankingId)
	{
		// Lets callers check for an id before calling getRanking, which asserts that the id
		// exists.
		return _rankings.ContainsKey(rankingId);
	}

	// ランキングを取得
	public Ranking getRanking(uint rankingId)
	{
		Sys.assert(_rankings.ContainsKey(rankingId), "unknown rankingId. " + rankingId);
		return _rankings[rankingId];
	}

	// 指定ランクのランク最高値を取得
	public uint getRankHighest(MasterClass.GRADE grade)
	{
		var key = (uint)grade;

		Sys.assert(_rankHighests.ContainsKey(key), "unknown grade. " + grade);

		// The grade enum is cast to uint to match the keys stored from the server's grade field.
		return _rankHighests[key];
	}

	// 指定ランクレベルのランク最高値を取得
	public uint getRankHighest(RankingGrade rankingGrade)
	{
		// Maps a ranking grade to its class grade first, so every ranking grade that maps to one
		// class shares the same highest value.
		return getRankHighest(RankingGrade.getTargetClassGrade(rankingGrade));
	}

	// 指定ランクレベルのランク最低値を取得
	public uint getRankLowest(RankingGrade rankingGrade)
	{
		var lower = RankingGrade.getLower(rankingGrade);

		// 下位ランクがない場合は最低値を返す
		if (lower == null)
		{
			// With no grade below, the lowest value is the floor 0.
			return 0;
		}

		// The bottom of this grade sits one below the top of the grade under it. If the lower
		// grade's highest value is 500, this grade's lowest is 499.
		return getRankHighest(lower) - 1;
	}

	// リザルト確認済みフラグを有効化
	public void upResultViewedFlag()
	{
		// The flag is only ever raised here. serializeLocalSave then writes it so that it persists
		// between sessions.
		_isResultViewed = true;
	}
}
