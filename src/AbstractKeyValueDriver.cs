/*
 * Keeps keyed master values in one Hashtable, _values, which maps a parsed key to the object built
 * for it. updateFromMaster walks the supplied CSV objects in order, one per enumerator step, and
 * hands each to _values.Update with a key parser and a value factory; both receive that CSV's
 * position in the array. Subclasses supply createValue to build each value and may override
 * parseKey to rewrite keys per CSV. getValue and getDatas then read the same table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// キーのみで探索を行うタイプのマスタドライバ基底
/// </summary>
public abstract class AbstractKeyValueDriver : AbstractDriver, IMasterDriver
{
	/// <summary>
	/// キーからリソースパスを生成して戻します.
	/// </summary>
	public abstract string[] getResPaths(string[] keys);
	/// <summary>
	/// データを生成して戻します.
	/// </summary>
	protected abstract AbstractValue createValue(int index, string key);

	// ===============================================
	// 公開変数(property)
	// ===============================================
	/// <summary>
	/// 含まれるデータのリストを取得する.
	/// </summary>
	public override List<AbstractData> getDatas()
	{
		// Copies the table's values into a new list, so callers can change the list without
		// touching _values; the order follows Hashtable enumeration and is not tied to CSV order.
		List<AbstractData> list = new List<AbstractData>();
		foreach (AbstractData value in _values.Values)
		{
			list.Add(value);
		}
		return list;
	}

	// ===============================================
	// 継承関数(virtual)
	// ===============================================
	/// <summary>
	/// マスターをアップデートする.
	/// </summary>
	public virtual IEnumerator updateFromMaster(HeaderCSVObj[] csvs)
	{
		// 処理開始
		int i = 0;
		foreach (HeaderCSVObj csv in csvs)
		{
			Sys.assert(csv != null, "csv is null.");

			// キー変換
			Func<string, string> funcGetKey = (key) =>
			{
				// パース
				return parseKey(i, key);
			};

			// Both lambdas capture the variable i rather than its value, so they see this CSV's
			// index only if Update calls them before the increment below.
			Func<CSVObj.Row, CSVObj.Row, string, IMasterData> funcCreate = (header, row, key) =>
			{
				// 生成
				return createValue(i, key);
			};

			// Hashtableからに対して順次Updateを行う.
			_values.Update<string>("key", funcGetKey, funcCreate, csv);

			++i;
			// Hands control back to whoever drives this enumerator after each CSV; an empty array
			// yields nothing.
			yield return null;
		}
	}

	// ===============================================
	// 公開関数(public)
	// ===============================================
	/// <summary>
	/// 読込済のデータを取得する.
	/// キーが重複している場合は、最優先が払い出されることを保障しています.
	/// </summary>
	public AbstractValue getValue(string key)
	{
		// マスタ検索
		if (!_values.Contains(key))
		{
			return null;
		}
		// Returns null both for a missing key and for a stored entry that is not an AbstractValue,
		// because of the as cast.
		return (_values[key] as AbstractValue);
	}

	// ===============================================
	// 継承関数(virtual)
	// ===============================================
	/// <summary>
	/// CSVから取得したキー情報をパースする.
	/// </summary>
	protected virtual string parseKey(int index, string key)
	{
		return key;
	}

	// ===============================================
	// protected変数
	// ===============================================
	protected Hashtable _values = new Hashtable();


	// ===============================================
	// システム(public)
	// ===============================================
	/// <summary>
	/// Constructor.
	/// </summary>
	public AbstractKeyValueDriver()
		: base(DRIVER_TYPE.MASTER)
	{
	}
}
