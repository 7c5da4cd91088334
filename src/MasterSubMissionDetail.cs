/// <summary>
/// Master row that ties a sub mission to a mission. The constructor takes both ids and asserts that
/// each is nonzero. deserializeMaster reads three further ids, successSubMissionId,
/// failedSubMissionId and rewardDetailId, each with uint.Parse, so an empty cell throws. These ids
/// are stored as plain numbers, and nothing here resolves them to master rows.
/// </summary>
public class MasterSubMissionDetail : AbstractData, IMasterData
{
	public const int MAX_REWARD_COUNT = 5;

	private uint _missionId;
	private uint _subMissionId;
	private uint _successSubMissionId;
	private uint _failedSubMissionId;
	private uint _rewardDetailId;

	public MasterSubMissionDetail(uint missionId, uint subMissionId)
	{
		Sys.assert(0 != missionId, "mission id is invalid.");
		Sys.assert(MasterSubMission.INVALID_SUB_MISSION_ID != subMissionId, "sub mission id is invalid.");
		_missionId = missionId;
		_subMissionId = subMissionId;
	}
	public uint missionId { get { return _missionId; } }
	public uint subMissionId { get { return _subMissionId; } }
	public uint successSubMissionId { get { return _successSubMissionId; } }
	public uint failedSubMissionId { get { return _failedSubMissionId; } }
	public uint rewardDetailId { get { return _rewardDetailId; } }
	

	public void deserializeMaster(
		CSVObj.Row header,
		CSVObj.Row data)
	{
		Sys.assert(null != header, "header is null.");
		Sys.assert(null != data, "data is null.");

		HeaderCSVObj.find(header, data, "successSubMissionId", 
		(string v)=> { _successSubMissionId = uint.Parse(v); });
		HeaderCSVObj.find(header, data, "failedSubMissionId", 
		(string v)=> { _failedSubMissionId = uint.Parse(v); });
		HeaderCSVObj.find(header, data, "rewardDetailId", 
		(string v)=> { _rewardDetailId = uint.Parse(v); });
	}
}
