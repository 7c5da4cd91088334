/*
 * Holds the mission and sub-mission that MissionDialog reads, using their ids to find rewards and
 * the sub-mission's name and description.
 */
using UnityEngine;

public class MissionDialogParam : AbstractDialogParam
{
	//	Property
	private Mission _mission;
	public Mission mission
	{
		get { return _mission; }
		set { _mission = value; }
	}

	private SubMission _subMission;
	public SubMission subMission
	{
		get { return _subMission; }
		set { _subMission = value; }
	}

	//	Method
	public MissionDialogParam(Mission mission, SubMission subMission)
	{
		_mission = mission;
		_subMission = subMission;
	}
}
