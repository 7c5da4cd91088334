/*
 * Loads item definitions from a single CSV into a table keyed by itemId and offers lookups by id,
 * by effect type, or as a whole. The effect-type searches scan every loaded item, so their cost
 * grows with the table and the order of their results follows Hashtable enumeration, which is
 * unspecified. A few fixed item ids are exposed as public constants.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// master item driver.
/// </summary>
public class MasterItemDriver : AbstractDriver, IMasterDriver
{
	///////////////////////////////////////////////////////////////////////////

	public const uint TREASURE_KEY_ID			= 7;
	public const uint TREASURE_KEY_FRAGMENT_ID	= 8;
    public const uint SECOND_CURRENCY_ITEM_ID = 3001;

    protected Hashtable _items = new Hashtable();

	///////////////////////////////////////////////////////////////////////////

	/// <summary>
	///  constructor
	/// </summary>
	public MasterItemDriver()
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
		foreach (MasterItem master in _items.Values) {
			collection.Add(master);
		}
		return collection;
	}

	/// <summary>
	/// update from master.
	/// </summary>
	public IEnumerator updateFromMaster(HeaderCSVObj[] csvs)
	{
		// Exactly one CSV is expected, matching the single path in getResPaths.
		Sys.assert(csvs.Length == 1, "There is not item csv or it isnt item csv.");
		_items.Update<uint>(
			"itemId",
			(string key) => {
				// Item ids are parsed as uint; get must be called with the same numeric id.
				return uint.Parse(key);
			},
			(CSVObj.Row header, CSVObj.Row row, uint key) => {	
				MasterItem master = new MasterItem(key);
				return master;
			},
			csvs[0]
		);
		yield break;
	}

	public string[] getResPaths(string[] keys) {
		return new string[] { "Item/MasterItem" };
	}

	/// <summary>
	/// get.
	/// </summary>
	public MasterItem get(uint itemId)
	{
		// Checked first because the Hashtable indexer gives null for an unknown key.
		Sys.assert(_items.ContainsKey(itemId), "unknown itemId. " + itemId);
		return (MasterItem)_items[itemId];
	}

	/// <summary>
	/// find first effect type.
	/// </summary>
	public MasterItem findFirstEffType(MasterItem.EFFECT_TYPE t)
	{
		// Returns the first item with this effect type in enumeration order; when several share
		// the type, which one comes back is not fixed, and null means none.
		foreach (DictionaryEntry kv in _items) {
			// The as cast skips any entry that is not a MasterItem instead of throwing.
			MasterItem master = kv.Value as MasterItem;
			if (master == null) {
				continue;
			}
			if (master.effectType != t) {
				continue;
			}
			return master;
		}
		return null;
	}

	/// <summary>
	/// find effect type.
	/// </summary>
	public List<MasterItem> findEffType(MasterItem.EFFECT_TYPE t)
	{
		List<MasterItem> collection = new List<MasterItem>();
		// Same scan as findFirstEffType but keeps every match; no match gives an empty list.
		foreach (DictionaryEntry kv in _items) {
			MasterItem master = kv.Value as MasterItem;
			if (master == null) {
				continue;
			}
			if (master.effectType != t) {
				continue;
			}
			collection.Add(master);
		}
		return collection;
	}

	/// <summary>
	/// get all.
	/// </summary>
	public Dictionary<uint, MasterItem> getAll()
	{
		return _items.ToDictionary<uint, MasterItem>();
	}

	///////////////////////////////////////////////////////////////////////////
}
