/// <summary>
/// Master row describing one sub mission: a TYPE parsed from the integer type column, with values 0
/// to 3, plus a name, a description and the texts shown on clear and on failure. The constructor
/// rejects id 0. Columns missing from the header leave their field at its default, so strings start
/// empty and type starts as NONE, since the default enum value is 0.
/// </summary>
public class MasterSubMission : AbstractData, IMasterData
{
	public const uint INVALID_SUB_MISSION_ID = 0;

	public enum TYPE {
		NONE = 0,		///なし
		WAIT_TIME = 1,	///待機時間
		COLLECT = 2,	///素材採集
		DEFEAT = 3,		///モンスター討伐
	}

	private uint _subMissionId;
	private TYPE _type;
	private string _name = string.Empty;
	private string _desc = string.Empty;
	private string _clearDesc = string.Empty;
	private string _failedDesc = string.Empty;

	public MasterSubMission(uint subMissionId)
	{
		Sys.assert(INVALID_SUB_MISSION_ID != subMissionId, "sub mission id is invalid.");
		_subMissionId = subMissionId;
	}
	public uint subMissionId { get { return _subMissionId; } }
	public TYPE type { get { return _type; } }
	public string name { get { return _name; } }
	public string desc { get { return _desc; } }
	public string clearDesc { get { return _clearDesc; } }
	public string failedDesc { get { return _failedDesc; } }

	public void deserializeMaster(
		CSVObj.Row header,
		CSVObj.Row data)
	{
		Sys.assert(null != header, "header is null.");
		Sys.assert(null != data, "data is null.");

		HeaderCSVObj.find(header, data, "type", 
		(string v)=> { _type = (TYPE)int.Parse(v); });
		HeaderCSVObj.find(header, data, "name", 
		(string v)=> { _name = v; });
		HeaderCSVObj.find(header, data, "desc", 
		(string v)=> { _desc = v; });
		HeaderCSVObj.find(header, data, "clearDesc", 
		(string v)=> { _clearDesc = v; });
		HeaderCSVObj.find(header, data, "failedDesc", 
		(string v)=> { _failedDesc = v; });
	}
}
