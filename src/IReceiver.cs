/*
 * Registers callbacks under a key of type T and returns a handle that is later passed to rmCB.
 */
using System;

public interface IReceiver<T>
{
	IHandle addCB(T key, Action<object> callback);
	void rmCB(IHandle h);
}
