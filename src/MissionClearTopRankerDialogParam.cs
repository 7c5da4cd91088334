/// <summary>
/// Carries the sub-mission whose top rankers MissionClearTopRankerDialog lists in its scroll view.
/// </summary>
public class MissionClearTopRankerDialogParam : AbstractDialogParam
{

	//	Property
	private SubMission _subMission;
	public SubMission subMission
	{
		get { return _subMission; }
		set { _subMission = value; }
	}


	//	Method
	public MissionClearTopRankerDialogParam(SubMission subMission)
	{
		_subMission = subMission;
	}

}
