/*
 * Collects per-ranking results, current value and point, keyed by ranking id. Server data lists
 * rankings, and each one is created on first sight and then updated in place. Later loads
 * therefore overwrite existing entries and keep rankings that the new data omits. getRanking
 * asserts that the id exists, so callers can check with isExistsRanking first.
 */
using System.Collections.Generic;
using NodeDictionary = System.Collections.Generic.Dictionary<string, object>;

public class DungeonResult : AbstractData, IServerSaveData {
	public class Ranking {
		private uint _rankingId;
		private uint _current;
		private uint _point;


		public Ranking(uint rankingId) {
			// An id of 0 is rejected, so a ranking entry with rankingId 0 fails here during
			// deserialization.
			Sys.assert(rankingId != 0u, "rankingId is invalid.");
			_rankingId = rankingId;
		}


		#region プロパティ
		public uint rankingId { get { return _rankingId; } }
		public uint current { get { return _current; } }
		public uint point { get { return _point; } }
		#endregion


        public void deserializeServerSave(NodeDictionary data) {
            DataParser.parse<uint>(data, "current", delegate(uint current) {
                _current = current;
            });

			DataParser.parse<uint>(data, "point", delegate(uint point) {
                _point = point;
            });
		}
	}



	/// <summary>
	/// Keys are boxed uint. A lookup with an int holding the same number does not match, because
	/// boxed int and boxed uint never compare equal.
	/// </summary>
	private System.Collections.Hashtable _rankings = new System.Collections.Hashtable();
	public System.Collections.Hashtable rankings { get { return _rankings; } }



    public void deserializeServerSave(NodeDictionary data) {
		DataParser.parse<List<object>>(data, "rankingPoints", delegate(List<object> rankings) {
			foreach(NodeDictionary ranking in rankings) {
                DataParser.parse<uint>(ranking, "rankingId", delegate(uint rankingId) {
                    if(_rankings.ContainsKey(rankingId) == false) {
                        addRanking(rankingId);
                    }
                    // Runs for both new and existing entries, so a repeated id in one list leaves
                    // the values from its last occurrence.
                    getRanking(rankingId).deserializeServerSave(ranking);
                });
            }
        });
	}


	public Ranking getRanking(uint rankingId) {
		Sys.assert(_rankings.ContainsKey(rankingId), "unknown rankingId.");
		return (Ranking)_rankings[rankingId];
	}


	public bool isExistsRanking(uint rankingId) {
		return _rankings.ContainsKey(rankingId);
	}


    private void addRanking(uint rankingId) {
        _rankings.Add(rankingId, new Ranking(rankingId));
    }
}
