/// <summary>
/// Master row for a mission reward. It has up to MAX_REWARD_COUNT slots, each holding a
/// Treasure.TYPE, an item id and a count, read from the columns rewardType0 to 4, rewardId0 to 4
/// and rewardCount0 to 4. An empty cell stores 0 in its slot, and a missing column leaves the slot
/// at its default of 0. The constructor rejects id 0. The array properties hand out the arrays
/// themselves, so a change made through them alters this row.
/// </summary>
public class MasterMissionReward : AbstractData, IMasterData
{
	public const uint INVALID_MISSION_REWARD_ID = 0;

	/// <summary>A reward id of none.</summary>
	public enum REWARD_ID : uint { NONE = INVALID_MISSION_REWARD_ID }

	/// <summary>An empty reward slot's item id.</summary>
	public enum REWARD_ITEM_ID : uint { INVALID = 0 }

	public const int MAX_REWARD_COUNT = 5;

	private uint _rewardId;

	private Treasure.TYPE[] _rewardTypes = new Treasure.TYPE[MAX_REWARD_COUNT];

	private uint[] _rewardIds = new uint[MAX_REWARD_COUNT];

	private uint[] _rewardCounts = new uint[MAX_REWARD_COUNT];

	public MasterMissionReward(uint rewardId)
	{
		Sys.assert(INVALID_MISSION_REWARD_ID != rewardId, "mission reward id is invalid.");
		_rewardId = rewardId;
	}
	public uint rewardId { get { return _rewardId; } }
	public Treasure.TYPE[] rewardTypes { get { return _rewardTypes; } }
	public uint[] rewardIds { get { return _rewardIds; } }
	public uint[] rewardCounts { get { return _rewardCounts; } }

	public void deserializeMaster(
		CSVObj.Row header,
		CSVObj.Row data)
	{
		Sys.assert(null != header, "header is null.");
		Sys.assert(null != data, "data is null.");

		for( int i=0; i<MAX_REWARD_COUNT; ++i) {
			HeaderCSVObj.find(header, data, "rewardType" + i, 
			(string v)=> { _rewardTypes[i] = (Treasure.TYPE)(string.IsNullOrEmpty(v) ? 0 : int.Parse(v)); });
			HeaderCSVObj.find(header, data, "rewardId" + i, 
			(string v)=> { _rewardIds[i] = string.IsNullOrEmpty(v) ? 0 : uint.Parse(v); });
			HeaderCSVObj.find(header, data, "rewardCount" + i, 
			(string v)=> { _rewardCounts[i] = string.IsNullOrEmpty(v) ? 0 : uint.Parse(v); });
		}
	}
}
