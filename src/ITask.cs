/*
 * Task contract, in the order TaskRunner drives it: init once, update until it returns END, then
 * end.
 */
using UnityEngine;


#region ITask Definition

public interface ITask {
	void init();
	TaskSystem.RESULT update();
	void end();
}


#endregion
