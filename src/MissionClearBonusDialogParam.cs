/// <summary>
/// Carries the cleared mission and sub-mission; their ids select the sub-mission detail whose
/// rewards the bonus dialog lists.
/// </summary>
public class MissionClearBonusDialogParam : AbstractDialogParam
{
	// コンストラクタ
	public MissionClearBonusDialogParam(Mission mission, SubMission subMission)
	{
		_mission = mission;
		_subMission = subMission;
	}

	// プロパティ
	public Mission mission
	{
		get{ return _mission; }
		set{ _mission = value; }
	}
	public SubMission subMission
	{
		get{ return _subMission; }
		set{ _subMission = value; }
	}

	Mission			_mission = null;
	SubMission	_subMission = null;
}
