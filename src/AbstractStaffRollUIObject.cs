/*
 * Base class for staff roll overlay prefabs that slide in and out. frameIn plays the start list of
 * the serialized tween player and frameOut plays its end list. Start asserts that the player was
 * assigned.
 */
using UnityEngine;

/** <summary>スタッフロールのUIオブジェクト.</summary> */
public abstract class AbstractStaffRollUIObject : AbstractPrefab, IStaffRollUIObject
{
	//******************************************************************
	// Member
	//******************************************************************
	/** トゥイーンプレイヤー. */
	[SerializeField] private TweenersPlayer _player = null;

	#region IStaffRollUIObject
	//------------------------------------------------------------------
	public void frameIn()
	{
		_player.playStartTweenerList();
	}
	
	public void frameOut()
	{
		_player.playEndTweenerList();
	}
	#endregion

	//******************************************************************
	// Protected/Private Method
	//******************************************************************
	/** <summary> Use this for initialization.</summary> */
	virtual protected void Start()
	{
		// Subclasses that override Start call base.Start, which keeps this check.
		Sys.assert(_player != null, "player is null.");
	}
}
