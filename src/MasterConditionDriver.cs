/*
 * Loads condition master rows into a Hashtable keyed by the numeric "type" column and serves them
 * by AbstractUnit.CONDITION value. Only the first CSV is read, and its name must be
 * "MasterCondition".
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 条件マスタ駆動クラス.
/// </summary>
public class MasterConditionDriver : AbstractDriver , IMasterDriver {
	/// <summary>
	/// Condition配列.
	/// </summary>
	protected Hashtable _condition = new Hashtable();
	/// <summary>
	/// Initializes a new instance of the <see cref="MasterConditionDriver"/> class.
	/// </summary>
	public MasterConditionDriver() : base(new AbstractDriver.DRIVER_TYPE[]{AbstractDriver.DRIVER_TYPE.MASTER}) {}
	///<see cref="AbstractDriver.getDatas"/>
	public override List<AbstractData> getDatas() {
		var result = new List<AbstractData>();
		foreach(MasterCondition data in _condition.Values) {
			result.Add(data);
		}
		return result;
	}
	/// <summary>
	/// ExcelからConditionのデータを作成する.
	/// </summary>
	public IEnumerator updateFromMaster(HeaderCSVObj[] csvs) {
		// getResPaths lists one path, so at least one CSV is required; any extra CSVs are ignored.
		Sys.assert(csvs.Length >= getResPaths(null).Length, "Not match csv array size.");
		var specCsv = csvs[0];
		Sys.assert(specCsv.name.Equals("MasterCondition"), "csvs index 0 is not master condition spec.");
		_condition.Update<uint>("type", delegate(string key){
			return uint.Parse(key);
		}, delegate(CSVObj.Row header, CSVObj.Row row, uint key){
			// The row key is cast straight to the CONDITION enum, so the numbers in the "type"
			// column must match that enum's values.
			return new MasterCondition((AbstractUnit.CONDITION)key);
		}, specCsv);
		
		// The whole load finishes on the first MoveNext; yield break only makes this method an
		// iterator for the common master-loading interface.
		yield break;
	}
	/// <summary>
	/// IDでコンディションを取得.
	/// </summary>
	public MasterCondition get(AbstractUnit.CONDITION type) {
		// Converting the enum to uint gives the same boxed-uint key type the table was filled
		// with; a boxed enum would not match any key.
		uint typeUInt = (uint)type;
		Sys.assert(_condition.ContainsKey(typeUInt), "typeUInt is nothing. typeUInt:" + typeUInt);
		return _condition[typeUInt] as MasterCondition;
	}

	/// <summary>
	/// メモリ上に存在する全ての<see cref="MasterCondition"/>データを取得する.
	/// </summary>
	public Dictionary<uint, MasterCondition> getAll() {
		return _condition.ToDictionary<uint, MasterCondition>();
	}
	
	/// <summary>
	/// <see cref="AbstractDriver.getResPaths" />
	/// </summary>
	public string[] getResPaths(string[] keys) {
		return new string[]{
			"Condition/" + "MasterCondition"
		};
	}
	
	/// <summary>
	/// <see cref="AbstractDriver.getSubPath" />
	/// </summary>
	public string getSubPath(int subPathKey) {
		return null;
	}
}
