/*
 * Holds the entries of one ranking, keyed by rank number, for a MasterRanking, plus a joined count
 * from the server. deserializeServerSave creates a Rank for each "rank" value or reuses the
 * existing one, then lets that Rank read its point, character code, name and display rank. getRank
 * and getRanks read the table without adding entries.
 */
using System.Collections.Generic;

public class Ranking : AbstractData, IServerSaveData
{
	//--------------------------------------------------------------------------------
	//定数
	//--------------------------------------------------------------------------------
	public const uint INVALID_RANK = 0;

	//--------------------------------------------------------------------------------
	//メンバ変数
	//--------------------------------------------------------------------------------
	private MasterRanking _m;
	private uint _joined;
	private Dictionary<uint, Rank> _ranks = new Dictionary<uint, Rank>();
	public MasterRanking m { get { return this._m ; } }
	public uint joined { get { return this._joined; } }

	public Ranking(MasterRanking master) {
		Sys.assert( master != null, "master is null." );
		this._m = master;
	}

	//サーバデータ取得
	public void deserializeServerSave(Dictionary<string, object> data)
	{
		DataParser.parse<List<object>>(data, "ranks", delegate (List<object> ranks) {
			foreach (Dictionary<string, object> rankData in ranks) {
				// The inner callback captures this per-iteration copy of the entry.
				var rank = rankData;
				DataParser.parse<uint>(rank, "rank", delegate (uint r) {
					if (!this._ranks.ContainsKey(r)) {
						// Rank's constructor asserts that the number is not INVALID_RANK, so an
						// entry with rank 0 trips that check.
						this._ranks.Add(r, new Rank(r));
					}
					this.getRank(r).deserializeServerSave(rank);
				});
			}
		});
		DataParser.parse<uint>(data, "joined", delegate (uint joined) { this._joined = joined; });
	}

	public Rank getRank(uint rank) {
		if(!this._ranks.ContainsKey(rank)) {
			// A missing rank gives null rather than a placeholder, so callers must check for it.
			return null;
		}
		return this._ranks[rank];
	}

	public List<Rank> getRanks(uint startRank ,uint range ) {
		List<Rank> ret = new List<Rank>();
		// Returns exactly range slots, with null for ranks that were not loaded; startRank 11 and
		// range 10 give ranks 11 to 20. In an unchecked context, the uint sum wraps if it passes
		// uint.MaxValue.
		for ( uint rank = startRank ; rank < startRank + range ; rank++ ) {
			ret.Add(this.getRank(rank));
		}
		return ret;
	}

	//ランキング情報
	public class Rank : AbstractData, IServerSaveData
	{
		//--------------------------------------------------------------------------------
		//メンバ変数
		//--------------------------------------------------------------------------------
		private uint _rank;
		private string _characterCode; //キャラコード
		private string _characterName; //キャラ名
		private uint _point;
		/// <summary>
		/// Read from server data independently of rank.
		/// </summary>
		private uint _displayRank; //表示ランク

		public uint rank { get { return this._rank; } }
		public string characterName { get { return this._characterName; } }
		public string characterCode { get { return this._characterCode; } }
		public uint point { get { return this._point; } }
		public uint displayRank { get { return this._displayRank; } }

		public Rank(uint rank)
		{
			Sys.assert( rank != Ranking.INVALID_RANK , "rank is invalid." );
			this._rank = rank;
		}

		//サーバデータ取得
		public void deserializeServerSave(Dictionary<string, object> data)
		{
			DataParser.parse<uint>(data, "point", delegate (uint point) { this._point = point; });
			DataParser.parse<string>(data, "characterCode", delegate (string characterCode) { this._characterCode = characterCode; });
			DataParser.parse<string>(data, "characterName", delegate (string characterName) { this._characterName = characterName; });
			DataParser.parse<uint>(data, "displayRank", delegate (uint displayRank) { this._displayRank = displayRank; });
		}
	}
}
