/// <summary>
/// Master row that maps a progress value to a reward id through up to five thresholds in values,
/// each paired by index with an entry in rewardIds. getRewardId handles only TYPE.TURN; for any
/// other type it asserts and returns 0. The turn lookup takes the first slot whose threshold is 0
/// as a fallback, then prefers the slot with the largest threshold not above the input, and the
/// earliest slot wins ties. Example: with values {0, 10, 20, 0, 0}, input 15 picks slot 1 and input
/// 5 picks slot 0. With no zero slot and an input below every threshold it returns 0. Empty cells
/// store 0.
/// </summary>
public class MasterMissionRewardDetail : AbstractData, IMasterData
{
	public const uint INVALID_MISSION_REWARD_DETAIL_ID = 0;

	public const int MAX_REWARD_COUNT = 5;

	public enum TYPE {
		TURN,
	}

	private uint _rewardDetailId;
	private TYPE _rewardDetailType;
	private uint[] _values = new uint[MAX_REWARD_COUNT];
	private uint[] _rewardIds = new uint[MAX_REWARD_COUNT];

	public MasterMissionRewardDetail(uint rewardDetailId)
	{
		Sys.assert(INVALID_MISSION_REWARD_DETAIL_ID != rewardDetailId, "mission reward detail id is invalid.");
		_rewardDetailId = rewardDetailId;
	}
	public uint rewardDetailId { get { return _rewardDetailId; } }
	public TYPE rewardDetailType { get { return _rewardDetailType; } }
	public uint[] values { get { return _values; } }
	public uint[] rewardIds { get { return _rewardIds; } }

	public void deserializeMaster(
		CSVObj.Row header,
		CSVObj.Row data)
	{
		Sys.assert(null != header, "header is null.");
		Sys.assert(null != data, "data is null.");

		HeaderCSVObj.find(header, data, "rewardDetailType", 
		(string v)=> { _rewardDetailType = (TYPE)int.Parse(v); });
		for( int i=0; i<MAX_REWARD_COUNT; ++i) {
			HeaderCSVObj.find(header, data, "value" + i, 
			(string v)=> { _values[i] = string.IsNullOrEmpty(v) ? 0 : uint.Parse(v); });
			HeaderCSVObj.find(header, data, "rewardId" + i, 
			(string v)=> { _rewardIds[i] = string.IsNullOrEmpty(v) ? 0 : uint.Parse(v); });
		}
	}

	public uint getRewardId(uint value)
	{
		uint rewardId = 0;

		switch(_rewardDetailType) {
		case TYPE.TURN:
			rewardId = getTurnPassedRewardId(value);
			break;
		default:
			Sys.assert(false, "Unknown reward detail type." + _rewardDetailType);
			break;
		}

		return rewardId;
	}

	private uint getTurnPassedRewardId(uint value)
	{
		uint currentValue = 0;
		int currentIndex = -1;

		for( int i=0; i<MAX_REWARD_COUNT; ++i) {
			///The first retrieval.
			if( currentIndex < 0 && 0 == _values[i] ) {
				currentIndex = i;
			}
			else if ( currentValue < _values[i] && value >= _values[i] ) {
				///The valid reward.
				currentValue = _values[i];
				currentIndex = i;
			}
		}

		if( currentIndex < 0 ) {
			return 0;
		}

		return _rewardIds[currentIndex];
	}
}
