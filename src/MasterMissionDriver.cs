/*
 * Loads mission master data from five CSVs into five tables: missions, sub-missions, sub-mission
 * details, rewards and reward details. updateFromMaster fills them in getResPaths order, yielding
 * between tables, and each getter reads one table by its key. Sub-mission details are keyed by a
 * string joining missionId and subMissionId with '-', while the other tables use uint ids.
 * getRewardCount chains three of the tables, from a sub-mission detail to its reward detail and
 * then to each reward, counting the filled reward entries.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// master mission driver.
/// </summary>
public class MasterMissionDriver : AbstractDriver, IMasterDriver
{
	///////////////////////////////////////////////////////////////////////////

	private Hashtable _missions = new Hashtable();
	/// <summary>
	/// Keyed by subMissionId alone; the detail for a mission and sub-mission pair lives in
	/// _subMissionDetails.
	/// </summary>
	private Hashtable _subMissions = new Hashtable();
	/// <summary>
	/// Keyed by strings such as "12-3" for missionId 12 and subMissionId 3, built the same way in
	/// updateFromMaster and in getSubMission(missionId, subMissionId).
	/// </summary>
	private Hashtable _subMissionDetails = new Hashtable();
	private Hashtable _missionRewards = new Hashtable();
	/// <summary>
	/// Keyed by rewardDetailId; getRewardCount reads each detail's rewardIds at indices 0 to 4.
	/// </summary>
	private Hashtable _missionRewardDetails = new Hashtable();

	///////////////////////////////////////////////////////////////////////////

	/// <summary>
	///  constructor
	/// </summary>
	public MasterMissionDriver()
		: base(
			DRIVER_TYPE.MASTER
		)
	{
	}

	/// <summary>
	/// get datas.
	/// </summary>
	public override List<AbstractData> getDatas()
	{
		List<AbstractData> collection = new List<AbstractData>();
		// Only missions are returned; the other four tables are not included.
		foreach (MasterMission master in _missions.Values) {
			collection.Add(master);
		}
		return collection;
	}

	/// <summary>
	/// update from master.
	/// </summary>
	public IEnumerator updateFromMaster(HeaderCSVObj[] csvs)
	{
		// Five CSVs are required, one per getResPaths entry, and the name checks below pin each to
		// its position.
		Sys.assert(csvs.Length == getResPaths(null).Length, "There is not mission csv or it isnt mission csv.");
		HeaderCSVObj missionCsv = csvs[0];
		HeaderCSVObj subMissionCsv = csvs[1];
		HeaderCSVObj subMissionDetailCsv = csvs[2];
		HeaderCSVObj missionRewardCsv = csvs[3];
		HeaderCSVObj missionRewardDetailCsv = csvs[4];
		Sys.assert(missionCsv.name.Equals("MasterMission"), "csvs index 0 is not master mission.");
		Sys.assert(subMissionCsv.name.Equals("MasterSubMission"), "csvs index 1 is not master sub mission.");
		Sys.assert(subMissionDetailCsv.name.Equals("MasterSubMissionDetail"), "csvs index 2 is not master sub mission detail.");
		Sys.assert(missionRewardCsv.name.Equals("MasterMissionReward"), "csvs index 3 is not master mission reward.");
		Sys.assert(missionRewardDetailCsv.name.Equals("MasterMissionRewardDetail"), "csvs index 4 is not master mission reward detail.");

		_missions.Update<uint>(
			"missionId",
			(string key) => {
				return uint.Parse(key);
			},
			(CSVObj.Row header, CSVObj.Row row, uint key) => {	
				MasterMission master = new MasterMission(key);
				return master;
			},
			missionCsv
		);

		// Each yield return null hands control back to whatever steps this enumerator, so the five
		// tables can load over separate steps; under a Unity coroutine that is one frame each.
		yield return null;

		_subMissions.Update<uint>(
			"subMissionId",
			(string key) => {
				return uint.Parse(key);
			},
			(CSVObj.Row header, CSVObj.Row row, uint key) => {	
				MasterSubMission master = new MasterSubMission(key);
				return master;
			},
			subMissionCsv
		);
		
		yield return null;

		_subMissionDetails.Update<string>(
			new string[]{ "missionId", "subMissionId" },
			(string[] keys) => {
				// The two key texts are joined with '-', for example "12" and "3" give "12-3"; the
				// factory below splits on the same character.
				return string.Empty + keys[0] + "-" + keys[1];
			},
			(CSVObj.Row header, CSVObj.Row row, string key) => {	
				// Splitting on '-' recovers the two ids, which must be plain numbers or uint.Parse
				// fails.
				string[] ids = key.Split('-');
				MasterSubMissionDetail master = new MasterSubMissionDetail(uint.Parse(ids[0]),uint.Parse(ids[1]));
				return master;
			},
			subMissionDetailCsv
		);
		
		yield return null;

		_missionRewards.Update<uint>(
			"rewardId",
			(string key) => {
				return uint.Parse(key);
			},
			(CSVObj.Row header, CSVObj.Row row, uint key) => {	
				MasterMissionReward master = new MasterMissionReward(key);
				return master;
			},
			missionRewardCsv
		);

		yield return null;

		// The last table has no yield after it; the enumerator ends once this Update returns.
		_missionRewardDetails.Update<uint>(
			"rewardDetailId",
			(string key) => {
				return uint.Parse(key);
			},
			(CSVObj.Row header, CSVObj.Row row, uint key) => {	
				MasterMissionRewardDetail master = new MasterMissionRewardDetail(key);
				return master;
			},
			missionRewardDetailCsv
		);
	}

	public string[] getResPaths(string[] keys) {
		return new string[] {
			"Mission/MasterMission",
			"Mission/MasterSubMission",
			"Mission/MasterSubMissionDetail",
			"Mission/MasterMissionReward", 
			"Mission/MasterMissionRewardDetail"
		};
	}

	/// <summary>
	/// get mission.
	/// </summary>
	public MasterMission getMission(uint missionId)
	{
		Sys.assert(_missions.ContainsKey(missionId), "unknown missionId. " + missionId);
		return (MasterMission)_missions[missionId];
	}

	/// <summary>
	/// get all missions.
	/// </summary>
	public Dictionary<uint, MasterMission> getAllMissions()
	{
		return _missions.ToDictionary<uint, MasterMission>();
	}

	/// <summary>
	/// get subMission.
	/// </summary>
	public MasterSubMission getSubMission(uint subMissionId)
	{
		Sys.assert(_subMissions.ContainsKey(subMissionId), "unknown subMissionId. " + subMissionId);
		return (MasterSubMission)_subMissions[subMissionId];
	}

	/// <summary>
	/// get all subMissions.
	/// </summary>
	public Dictionary<uint, MasterSubMission> getAllSubMissions()
	{
		return _subMissions.ToDictionary<uint, MasterSubMission>();
	}

	/// <summary>
	/// get subMissionDetail.
	/// </summary>
	public MasterSubMissionDetail getSubMission(uint missionId, uint subMissionId)
	{
		// Must match the format built in updateFromMaster: missionId 12 and subMissionId 3 give
		// "12-3".
		string key = string.Empty + missionId + "-" + subMissionId;
		Sys.assert(_subMissionDetails.ContainsKey(key), "unknown subMissionDetailKey. " + key);
		return (MasterSubMissionDetail)_subMissionDetails[key];
	}

	/// <summary>
	/// get all subMissionDetails.
	/// </summary>
	public Dictionary<string, MasterSubMissionDetail> getAllSubMissionDetails()
	{
		return _subMissionDetails.ToDictionary<string, MasterSubMissionDetail>();
	}

	/// <summary>
	/// get missionReward.
	/// </summary>
	public MasterMissionReward getMissionReward(uint rewardId)
	{
		Sys.assert(_missionRewards.ContainsKey(rewardId), "unknown missionReward key. " + rewardId);
		return (MasterMissionReward)_missionRewards[rewardId];
	}

	/// <summary>
	/// get all missionRewards.
	/// </summary>
	public Dictionary<uint, MasterMissionReward> getAllMissionRewards()
	{
		return _missionRewards.ToDictionary<uint, MasterMissionReward>();
	}

	/// <summary>
	/// get missionRewardDetail.
	/// </summary>
	public MasterMissionRewardDetail getMissionRewardDetail(uint rewardDetailId)
	{
		Sys.assert(_missionRewardDetails.ContainsKey(rewardDetailId), "unknown missionRewardDetail key. " + rewardDetailId);
		return (MasterMissionRewardDetail)_missionRewardDetails[rewardDetailId];
	}

	/// <summary>
	/// get all missionRewardDetails.
	/// </summary>
	public Dictionary<uint, MasterMissionRewardDetail> getAllMissionRewardDetails()
	{
		return _missionRewardDetails.ToDictionary<uint, MasterMissionRewardDetail>();
	}

	/// <summary>
	/// Get reward count.
	/// </summary>
	public uint getRewardCount(uint missionId, uint subMissionId){
		// Reads through the DataManager singleton rather than this instance, so it counts against
		// whichever mission driver the singleton holds.
		DataManager dm = DataManager.getInstance();
		MasterSubMissionDetail masterSubMissionDetail = dm.masterMission.getSubMission(missionId, subMissionId);
		MasterMissionRewardDetail masterRewardDetail = dm.masterMission.getMissionRewardDetail(masterSubMissionDetail.rewardDetailId);
		uint num = 0;
		// 5件までループ.
		for (uint j=0; j<5; j++) {
			uint rewardId = masterRewardDetail.rewardIds[j];
			if (rewardId != 0) {
				MasterMissionReward masterReward = dm.masterMission.getMissionReward(rewardId);
				// 構造体5件までループ.
				for (uint i=0; i < 5; i++) {
					// A reward's entries are counted up to the first one whose type, id and count
					// are all zero. With reward ids {4, 0, 9, 0, 0}, where reward 4 has two filled
					// entries before an empty one and reward 9 has all five filled, the result is
					// 2 + 5 = 7.
					if (masterReward.rewardTypes[i] == 0 &&
						masterReward.rewardIds[i] == 0 &&
						masterReward.rewardCounts[i] == 0) { break; }
					num ++;
				}
			}
		}
		return num;
	}
	
	///////////////////////////////////////////////////////////////////////////
}
