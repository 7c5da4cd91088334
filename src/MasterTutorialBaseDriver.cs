/*
 * Loads tutorial base packs from one CSV and indexes their ids by location and timing.
 * updateFromMaster fills _tutorialBasePacks, then rebuilds _locationToIdListTable from scratch. It
 * gives every LOCATION and TIMING pair an empty list before appending each pack's id, so every
 * defined pair can be looked up. Of the two getTutorialBasePackIdList overloads, one merges all
 * timings of a location and the other returns one sorted list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class MasterTutorialBaseDriver : AbstractDriver, IMasterDriver
{
	private Hashtable _tutorialBasePacks = new Hashtable();

	/// <summary>
	/// Nested index from location to timing to the ids of the packs with that pair.
	/// </summary>
	private Dictionary<TutorialDef.LOCATION, Dictionary<TutorialDef.TIMING, List<TutorialDef.ID>>> _locationToIdListTable = new Dictionary<TutorialDef.LOCATION, Dictionary<TutorialDef.TIMING, List<TutorialDef.ID>>>();

	public MasterTutorialBaseDriver()
		: base(AbstractDriver.DRIVER_TYPE.MASTER)
	{
	}

	public override System.Collections.Generic.List<AbstractData> getDatas()
	{
		System.Collections.Generic.List<AbstractData> list = new System.Collections.Generic.List<AbstractData>();
		foreach (MasterTutorialBasePack value in _tutorialBasePacks.Values)
		{
			list.Add(value);
		}
		return list;
	}

	public string[] getResPaths(string[] keys)
	{
		return new string[1]
		{
			"Tutorial/MasterTutorialBase"
		};
	}

	public System.Collections.IEnumerator updateFromMaster(HeaderCSVObj[] csvs)
	{
		Sys.assert(csvs.Length == getResPaths(null).Length, "There is not enough csv or it isnt tutorials csvs.");
		HeaderCSVObj tutorialBaseCsv = csvs[0];
		Sys.assert(tutorialBaseCsv.name.Equals("MasterTutorialBase"), "csvs index 0 is not master tutorial base.");
		_tutorialBasePacks.Update("id", (string key) => uint.Parse(key), (CSVObj.Row h, CSVObj.Row r, uint k) => new MasterTutorialBasePack(k), tutorialBaseCsv);
		TutorialDef.LOCATION[] array = (TutorialDef.LOCATION[])Enum.GetValues(typeof(TutorialDef.LOCATION));
		foreach (TutorialDef.LOCATION location in array)
		{
			// Assigning a fresh dictionary drops the ids from any earlier load, so repeated
			// updates do not pile up duplicates.
			_locationToIdListTable[location] = new Dictionary<TutorialDef.TIMING, List<TutorialDef.ID>>();
			TutorialDef.TIMING[] array2 = (TutorialDef.TIMING[])Enum.GetValues(typeof(TutorialDef.TIMING));
			foreach (TutorialDef.TIMING timing in array2)
			{
				_locationToIdListTable[location][timing] = new List<TutorialDef.ID>();
			}
		}
		foreach (MasterTutorialBasePack value in _tutorialBasePacks.Values)
		{
			// A pack whose location or timing is not a defined enum value has no slot here, and
			// the lookup throws KeyNotFoundException.
			_locationToIdListTable[value.location][value.timing].Add(value.id);
		}
		yield break;
	}

	public MasterTutorialBasePack getTutorialBasePack(uint id)
	{
		Sys.assert(_tutorialBasePacks.ContainsKey(id), "unknown base id.");
		return _tutorialBasePacks[id] as MasterTutorialBasePack;
	}

	public List<TutorialDef.ID> getTutorialBasePackIdList(TutorialDef.LOCATION location)
	{
		Sys.assert(_locationToIdListTable.ContainsKey(location), "unknown tutorial location.");
		Dictionary<TutorialDef.TIMING, List<TutorialDef.ID>> dictionary = _locationToIdListTable[location];
		List<TutorialDef.ID> list = new List<TutorialDef.ID>();
		// The per-timing lists are appended in the dictionary's enumeration order and are not
		// sorted, unlike in the other overload.
		foreach (KeyValuePair<TutorialDef.TIMING, List<TutorialDef.ID>> item in dictionary)
		{
			list.AddRange(item.Value);
		}
		return list;
	}

	public List<TutorialDef.ID> getTutorialBasePackIdList(TutorialDef.LOCATION location, TutorialDef.TIMING timing)
	{
		Sys.assert(_locationToIdListTable.ContainsKey(location), "unknown tutorial location.");
		Sys.assert(_locationToIdListTable[location].ContainsKey(timing), "unknown tutorial timing.");
		List<TutorialDef.ID> list = _locationToIdListTable[location][timing];
		// Sorts the stored list in place by numeric id, so 7, 2, 5 becomes 2, 5, 7. It returns
		// that same list rather than a copy, so changes made by a caller alter the index.
		list.Sort(delegate(TutorialDef.ID a, TutorialDef.ID b)
		{
			return (int)a - (int)b;
		});
		return list;
	}
}
