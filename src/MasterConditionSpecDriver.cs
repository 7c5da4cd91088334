/*
 * Holds two tables keyed by groupId: condition spec data from the first CSV and group records from
 * the second. updateFromMaster checks that the CSV names follow the getResPaths order, then fills
 * the group table before the spec table. Spec lookups assert that the group exists and hand off to
 * MasterConditionSpec, which returns one detail by condition and number, a random detail, a whole
 * per-condition dictionary, or the distinct conditions of a condition type. Group lookups return
 * the group record or its icon for a condition type.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// 条件固定マスタ駆動クラス.
/// </summary>
public class MasterConditionSpecDriver : AbstractDriver , IMasterDriver {
	/// <summary>
	/// ConditionSpec配列.
	/// </summary>
	protected Hashtable _conditionSpec = new Hashtable();
	
	/// <summary>
	/// Maps groupId to MasterConditionSpecGroup, filled from the "MasterConditionSpecGroup" CSV;
	/// getGroupIcon and getGroup read this table rather than _conditionSpec.
	/// </summary>
	private Hashtable _conditionGroup = new Hashtable();

	/// <summary>
	/// Initializes a new instance of the <see cref="MasterConditionSpecDriver"/> class.
	/// </summary>
	public MasterConditionSpecDriver() : base(new AbstractDriver.DRIVER_TYPE[]{AbstractDriver.DRIVER_TYPE.MASTER}) {}
	///<see cref="AbstractDriver.getDatas"/>
	public override List<AbstractData> getDatas() {
		var result = new List<AbstractData>();
		foreach(MasterConditionSpec data in _conditionSpec.Values) {
			result.Add(data);
		}
		return result;
	}
	/// <summary>
	/// ExcelからConditionSpecのデータを作成する.
	/// </summary>
	public IEnumerator updateFromMaster(HeaderCSVObj[] csvs) {
		Sys.assert(csvs.Length >= getResPaths(null).Length, "Not match csv array size.");
		// The indices are tied to the order of getResPaths: the spec CSV comes first and the group
		// CSV second. The name assertions below catch a swapped pair.
		var specCsv	 = csvs[0];
		var groupCsv = csvs[1];
		Sys.assert(specCsv.name.Equals("MasterConditionSpec"), "csvs index 0 is not master condition spec.");
		Sys.assert(groupCsv.name.Equals("MasterConditionSpecGroup"), "csvs index 1 is not master condition spec group.");
		_conditionGroup.Update<uint>("groupId", delegate(string key){
			return uint.Parse(key);
		}, delegate(CSVObj.Row header, CSVObj.Row row, uint key){
			return new MasterConditionSpecGroup(key);
		}, groupCsv);

		// The spec table is also keyed by the "groupId" column, so each entry stands for one group
		// and its ID is passed to the MasterConditionSpec constructor.
		_conditionSpec.Update<uint>("groupId", delegate(string key){
			return uint.Parse(key);
		}, delegate(CSVObj.Row header, CSVObj.Row row, uint key){
			return new MasterConditionSpec(key);
		}, specCsv);
		yield break;
	}
	/// <summary>
	/// IDでコンディション/コンディションNOを指定して、諸々を取得.
	/// </summary>
	public MasterConditionSpec.ConditionSpecDetail get(uint groupId, AbstractUnit.CONDITION condition, uint no) {
		Sys.assert(_conditionSpec.ContainsKey(groupId), "groupId is nothing. groupId:" + groupId);
		var masterCondition = _conditionSpec[groupId] as MasterConditionSpec;
		// The group is resolved here, and the choice by condition and number is made inside
		// MasterConditionSpec.get.
		return masterCondition.get(condition, no);
	}
	/// <summary>
	/// IDでコンディションのランダムな1データを取得.
	/// </summary>
	public MasterConditionSpec.ConditionSpecDetail getData(uint groupId, AbstractUnit.CONDITION condition) {
		Sys.assert(_conditionSpec.ContainsKey(groupId), "groupId is nothing. groupId:" + groupId);
		
		var masterCondition = _conditionSpec[groupId] as MasterConditionSpec;
		var list = masterCondition.getList(condition);
		Sys.assert(list != null, "data is nothing. groupId:" + groupId + " condition:"+condition);
		// The dictionary keys are copied into an array so a random position can be indexed.
		uint[] keys = new uint[list.Keys.Count];
		list.Keys.CopyTo(keys, 0);
		// The int overload of Random.Range excludes its upper bound; with 3 keys the index is 0, 1
		// or 2. The dictionary must hold at least one entry, or keys[index] has nothing to read.
		int index = UnityEngine.Random.Range(0, keys.Length);
		return list[keys[index]];
	}
	/// <summary>
	/// IDでコンディションのランダムな1データを取得.
	/// </summary>
	public MasterConditionSpec.ConditionSpecDetail getDataByType(uint groupId, AbstractUnit.CONDITION_TYPE type, out AbstractUnit.CONDITION condition) {
		Sys.assert(_conditionSpec.ContainsKey(groupId), "groupId is nothing. groupId:" + groupId);
		// The pick happens in two steps: first one condition from the distinct list of this type,
		// then one random detail of that condition through getData.
		List<AbstractUnit.CONDITION> list = getUniqueConditionList(groupId, type);
		AbstractUnit.CONDITION key = list.Rand();
		MasterConditionSpec.ConditionSpecDetail data = getData(groupId, key);
		// The out value is taken from the chosen detail's kind, not from the picked key.
		condition = data.kind;
		return data;
	}
	
	/// <summary>
	/// IDでコンディションを指定して、諸々を取得.
	/// </summary>
	public Dictionary<uint, MasterConditionSpec.ConditionSpecDetail> getAll(uint groupId, AbstractUnit.CONDITION condition) {
		// Returns whatever getList gives for this condition, with no null assertion, unlike
		// getData.
		Sys.assert(_conditionSpec.ContainsKey(groupId), "groupId is nothing." + groupId);
		var masterCondition = _conditionSpec[groupId] as MasterConditionSpec;
		return masterCondition.getList(condition);
	}
	/// <summary>
	/// 重複を除去したコンディションの情報を返す.
	/// </summary>
	public List<AbstractUnit.CONDITION> getUniqueConditionList(uint groupId, AbstractUnit.CONDITION_TYPE type) {
		// Removing duplicates is done by MasterConditionSpec; this method only resolves the group.
		Sys.assert(_conditionSpec.ContainsKey(groupId), "groupId is nothing." + groupId);
		var masterCondition = _conditionSpec[groupId] as MasterConditionSpec;
		return masterCondition.getUniqueConditionList(type);
	}
	
	/// <summary>
	/// Returns the icon that the group record gives for a condition type; this checks the group
	/// table, so it works even when the spec table lacks the ID.
	/// </summary>
	public CockpitIconDungeonPoint.ICON_TYPE getGroupIcon(uint groupId, AbstractUnit.CONDITION_TYPE type) {
		Sys.assert(_conditionGroup.ContainsKey(groupId), "unknown groupId " + groupId);
		return (_conditionGroup[groupId] as MasterConditionSpecGroup).get(type);
	}
	public MasterConditionSpecGroup getGroup(uint groupId) {
		Sys.assert(_conditionGroup.ContainsKey(groupId), "unknown groupId " + groupId);
		return _conditionGroup[groupId] as MasterConditionSpecGroup;
	}
	/// <summary>
	/// <see cref="AbstractDriver.getResPaths" />
	/// </summary>
	public string[] getResPaths(string[] keys) {
		return new string[]{
			"Condition/" + "MasterConditionSpec",
			"Condition/" + "MasterConditionSpecGroup"
		};
	}

	/// <summary>
	/// <see cref="AbstractDriver.getSubPath" />
	/// </summary>
	public string getSubPath(int subPathKey) {
		return null;
	}
}
