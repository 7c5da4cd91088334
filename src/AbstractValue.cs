/*
 * Base for master rows that carry a single string value: a subclass names the column, and
 * deserializeMaster copies that column's cell from a CSV row into _value, replacing whatever the
 * constructor stored.
 */
using UnityEngine;


/// <summary>
/// バリューデータ加工基底.
/// </summary>
public abstract class AbstractValue : AbstractData, IMasterData
{
	/// <summary>
	/// バリューValue名を取得する.
	/// </summary>
	protected abstract string getValueColName();

	// ===============================================
	// 継承関数(virtual)
	// ===============================================

	/// <summary>
	/// マスターで取得したCSVを展開する.
	/// </summary>
	public virtual void deserializeMaster(CSVObj.Row header, CSVObj.Row data)
	{
		Sys.assert(!(header == null), "header is null.");
		Sys.assert(!(data == null), "data is null.");

		// ValueIndexの参照
		int valueIndex = header.findIndex(getValueColName());
		// A result of -1 marks a header without the column, and the next check also rejects a
		// header wider than this data row. Example: header key,value with column name value gives
		// index 1, so data.values[1] is stored.
		Sys.assert(!(valueIndex == -1), "valueIndex is invalid.");
		Sys.assert(0 <= valueIndex && valueIndex < data.values.Length, "valueIndex is out of range data.values.");

		// valueを割り当て
		_value = data.values[valueIndex];
	}

	// ===============================================
	// protected変数
	// ===============================================
	protected string _value = string.Empty;

	// ===============================================
	// protected変数
	// ===============================================
	/// <summary>
	/// 割り当てられたvalue情報などを取得する.
	/// </summary>
	protected string value
	{
		get
		{
			return _value;
		}
	}

	// ===============================================
	// システム(public)
	// ===============================================
	/// <summary>
	/// Constructor.
	/// </summary>
	public AbstractValue(string value)
	{
		_value = value;
	}
}
