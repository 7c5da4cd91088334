/*
 * Carries the losts just got from an enemy and a check for whether scene work is still running.
 * The series id comes from the first lost, so every lost in the list is taken as part of that
 * series.
 */
using System;
using System.Collections.Generic;

public class LostArchiveDialogEnemyParam : AbstractDialogParam
{
	public LostArchiveDialogEnemyParam(List<Lost> lostList, Func<bool> checkRunSceneTask)
	{
		// At least one lost is required, because seriesId reads element 0.
		Sys.assert(lostList.Count > 0, "Lost List count is Zero.");
		_lostList = lostList;
		_checkRunSceneTask = checkRunSceneTask;
	}

	public uint seriesId
	{
		get { return _lostList[0].m.seriesId; }
	}

	public List<Lost> lostList
	{
		get { return _lostList; }
		set { _lostList = value; }
	}

	public Func<bool> checkRunSceneTask
	{
		get { return _checkRunSceneTask; }
	}

	List<Lost> _lostList = new List<Lost>();
	Func<bool> _checkRunSceneTask;
}
