/*
 * Loads tutorials from one CSV and links their ids into an ascending chain for stepping through
 * them. During the load, the factory registers each id in _idConnection. Afterwards each id is
 * pointed at the next higher one, 0 is pointed at the lowest, and the highest keeps 0 as its end
 * mark. getNextTutorialId and getNextMessageTutorial walk that chain, and getLastTutorialId
 * returns its final id.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class MasterTutorialDriver : AbstractDriver, IMasterDriver
{
	private uint _lastTutorialId;

	private Hashtable _masterTutorials = new Hashtable();

	private SortedDictionary<uint, uint> _idConnection = new SortedDictionary<uint, uint>();

	public MasterTutorialDriver()
		: base(AbstractDriver.DRIVER_TYPE.MASTER)
	{
	}

	public override System.Collections.Generic.List<AbstractData> getDatas()
	{
		System.Collections.Generic.List<AbstractData> list = new System.Collections.Generic.List<AbstractData>();
		foreach (MasterTutorial value in _masterTutorials.Values)
		{
			list.Add(value);
		}
		return list;
	}

	public string[] getResPaths(string[] keys)
	{
		return new string[1]
		{
			"Tutorial/MasterTutorial"
		};
	}

	public IEnumerator updateFromMaster(HeaderCSVObj[] csvs)
	{
		Sys.assert(csvs.Length == getResPaths(null).Length, "There is not enough csv or it isnt tutorials csvs.");
		HeaderCSVObj tutorialCsv = csvs[0];
		Sys.assert(tutorialCsv.name.Equals("MasterTutorial"), "csvs index 0 is not master tutorial base.");
		_masterTutorials.Update("id", (string key) => uint.Parse(key), (CSVObj.Row h, CSVObj.Row r, uint k) =>
		{
			// SortedDictionary.Add throws on a key that is already present, so a second load of
			// the same id throws here. A row with id 0 makes the later Add(0u, ...) throw.
			_idConnection.Add(k, 0u);
			return new MasterTutorial(k);
		}, tutorialCsv);
		uint lowestId = 0u;
		uint highestId = 0u;
		// over a copy: a value set while the dictionary itself is walked ends the walk
		foreach (KeyValuePair<uint, uint> item in new List<KeyValuePair<uint, uint>>(_idConnection))
		{
			// A highestId of 0 means that no id has been seen yet. For example, ids 3, 7 and 10
			// give 3 to 7, 7 to 10, 10 keeps 0, and then 0 to 3, with a last id of 10. With no
			// rows the chain is just 0 to 0.
			if (highestId != 0)
			{
				_idConnection[highestId] = item.Key;
			}
			else
			{
				lowestId = item.Key;
			}
			highestId = item.Key;
		}
		_idConnection.Add(0u, lowestId);
		_lastTutorialId = highestId;
		yield break;
	}

	public MasterTutorial getData(uint id)
	{
		Sys.assert(_masterTutorials.ContainsKey(id), "There is not exist master tutorial data. id = " + id);
		return _masterTutorials[id] as MasterTutorial;
	}

	public uint getNextTutorialId(uint id)
	{
		if (!_idConnection.ContainsKey(id))
		{
			return 0u;
		}
		return _idConnection[id];
	}

	public MasterTutorial getNextMessageTutorial(uint id, NewTutorialDef.TIMING timing = default(NewTutorialDef.TIMING))
	{
		// The walk starts at id itself, so a matching id is returned as it is. An id of 0, or one
		// missing from the chain, gives null. A timing of NONE accepts any timing.
		for (uint nextTutorialId = id; nextTutorialId != 0; nextTutorialId = getNextTutorialId(nextTutorialId))
		{
			if (!_idConnection.ContainsKey(nextTutorialId))
			{
				break;
			}
			MasterTutorial data = getData(nextTutorialId);
			if (data.action == NewTutorialDef.ACTION.MESSAGE && (timing == NewTutorialDef.TIMING.NONE || data.timing == timing))
			{
				return data;
			}
		}
		return null;
	}

	public uint getLastTutorialId()
	{
		return _lastTutorialId;
	}
}
