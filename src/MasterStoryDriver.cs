/*
 * Loads lost stories and ex-ranker stories from two CSVs, and indexes the lost stories by series
 * id and by completion count. updateFromMaster needs the CSVs in getResPaths order. It fills both
 * story tables, then fills two secondary maps with storyId values, which the lookup methods
 * resolve back through _lostStorys.
 */
using System.Collections;

public class MasterStoryDriver : AbstractDriver, IMasterDriver
{
	private Hashtable _lostStorys = new Hashtable();

	/// <summary>
	/// Maps a series id to a single story id. Each lost story goes into at most one of this map and
	/// the completion-count map.
	/// </summary>
	private Hashtable _lostStoryIdListByLostSeriesId = new Hashtable();

	private Hashtable _lostStoryIdListByLostCompleteNum = new Hashtable();

	private Hashtable _exRankerStorys = new Hashtable();

	public MasterStoryDriver()
		: base(AbstractDriver.DRIVER_TYPE.MASTER)
	{
	}

	public override System.Collections.Generic.List<AbstractData> getDatas()
	{
		return null;
	}

	public string[] getResPaths(string[] keys)
	{
		return new string[2]
		{
			"Story/MasterLostStory",
			"Story/MasterExRankerStory"
		};
	}

	public System.Collections.IEnumerator updateFromMaster(HeaderCSVObj[] csvs)
	{
		// The checks below pin the order: index 0 must be the lost story CSV and index 1 the
		// ex-ranker CSV.
		Sys.assert(csvs.Length == getResPaths(null).Length, "There is not enough csv or it isnt lost story csvs.");
		HeaderCSVObj lostStoryCsvObj = csvs[0];
		HeaderCSVObj exRankerCsvObj = csvs[1];
		Sys.assert(lostStoryCsvObj.name.Equals("MasterLostStory"), "csvs index 0 is not master lost story.");
		Sys.assert(exRankerCsvObj.name.Equals("MasterExRankerStory"), "csvs index 1 is not master ex ranker story.");
		_lostStorys.Update("storyId", (string key) => uint.Parse(key), (CSVObj.Row h, CSVObj.Row r, uint k) => new MasterLostStory(k), lostStoryCsvObj);
		_exRankerStorys.Update("storyId", (string key) => uint.Parse(key), (CSVObj.Row h, CSVObj.Row r, uint k) => new MasterExRankerStory(k), exRankerCsvObj);
		// A nonzero seriesId takes precedence, and completeNum is used only when seriesId is 0, so
		// a story with both at 0 is indexed in neither map. When stories share a seriesId or
		// completeNum, the one enumerated last overwrites the others, and Hashtable order is not
		// specified.
		foreach (MasterLostStory story in _lostStorys.Values)
		{
			if (story.seriesId != 0)
			{
				if (_lostStoryIdListByLostSeriesId.Contains(story.seriesId))
				{
					_lostStoryIdListByLostSeriesId[story.seriesId] = story.storyId;
				}
				else
				{
					_lostStoryIdListByLostSeriesId.Add(story.seriesId, story.storyId);
				}
			}
			else if (story.completeNum != 0)
			{
				if (_lostStoryIdListByLostCompleteNum.Contains(story.completeNum))
				{
					_lostStoryIdListByLostCompleteNum[story.completeNum] = story.storyId;
				}
				else
				{
					_lostStoryIdListByLostCompleteNum.Add(story.completeNum, story.storyId);
				}
			}
		}
		// All the work runs on the first MoveNext, so the coroutine has no intermediate steps.
		yield break;
	}

	public MasterLostStory getLostStoryByLostSeriesId(uint seriesId)
	{
		if (_lostStoryIdListByLostSeriesId.ContainsKey(seriesId))
		{
			uint storyId = (uint)_lostStoryIdListByLostSeriesId[seriesId];
			return _lostStorys[storyId] as MasterLostStory;
		}
		return null;
	}

	public MasterLostStory getLostStoryByLostCompleteNum(uint completeNum)
	{
		if (_lostStoryIdListByLostCompleteNum.ContainsKey(completeNum))
		{
			uint storyId = (uint)_lostStoryIdListByLostCompleteNum[completeNum];
			return _lostStorys[storyId] as MasterLostStory;
		}
		return null;
	}

	public System.Collections.Generic.List<MasterExRankerStory> getExRankerStoryList()
	{
		System.Collections.Generic.List<MasterExRankerStory> list = new System.Collections.Generic.List<MasterExRankerStory>();
		// Copies into a new list on each call, in the Hashtable's order, which is not specified.
		foreach (MasterExRankerStory value in _exRankerStorys.Values)
		{
			list.Add(value);
		}
		return list;
	}
}
