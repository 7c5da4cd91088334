/*
 * Lets an object fill its state from a string-keyed dictionary of server save data.
 */
using System.Collections.Generic;

public interface IServerSaveData
{
	void deserializeServerSave(Dictionary<string, object> data);
}
