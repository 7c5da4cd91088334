/*
 * Runs the cut-in as a task: when the base effect finishes, emit calls onFinished and then sets
 * _isEnd, so update returns SUCCESS.
 */
using static TaskSystem;
using UnityEngine;

public class BattleBonusCutIn : AbstractCutInEffect, ITask
{
	private bool _isEnd;
	
	public override void emit(System.Action onFinished = null)
	{
		base.emit(() =>
		{ 
			if(onFinished != null)
			{
				onFinished();
			}
			_isEnd = true;
		});
	}
	
	public void init()
	{
	}
	
	public RESULT update()
	{
		return _isEnd ? RESULT.SUCCESS : RESULT.CONTINUE;
	}
	public void end()
	{
	}
}
