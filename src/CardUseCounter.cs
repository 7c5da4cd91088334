/// <summary>
/// Keeps in-memory usage counts of cards, keyed three ways: by card name, by master card type, and
/// by a fixed list of four func names. It moves these counts to and from a local save. countUp on a
/// master card raises both its name count and its type count, while func counts are raised
/// separately and only for names in COUNTABLE_FUNCS. Reads return zero for anything never counted,
/// and sub clamps at zero rather than wrapping the unsigned count.
/// </summary>
public class CardUseCounter : ILocalSaveData
{
	private System.Collections.Generic.Dictionary<string, uint> _useCountsByCardName = new System.Collections.Generic.Dictionary<string, uint>();
	private System.Collections.Generic.Dictionary<string, uint> _useCountsByFunc = new System.Collections.Generic.Dictionary<string, uint>();
	private System.Collections.Generic.Dictionary<MasterCard.TYPE, uint> _useCountsByMasterType = new System.Collections.Generic.Dictionary<MasterCard.TYPE, uint>();

	/// <summary>
	/// Func names outside this list are ignored by countUp, reset and sub, and getCount returns
	/// zero for them.
	/// </summary>
	private static readonly string[] COUNTABLE_FUNCS = new string[] { "abandonMoney", "abandonExp", "abandonLuck", "abandonItem" };

	public void serializeLocalSave(System.Collections.Generic.Dictionary<string, object> dstData)
	{
		System.Collections.Generic.Dictionary<string, object> byCardName = new System.Collections.Generic.Dictionary<string, object>();
		System.Collections.Generic.Dictionary<string, uint>.Enumerator cardNameEnumerator = this._useCountsByCardName.GetEnumerator();
		while (cardNameEnumerator.MoveNext())
		{
			System.Collections.Generic.KeyValuePair<string, uint> cardNameCount = cardNameEnumerator.Current;
			byCardName.Add(cardNameCount.Key, cardNameCount.Value);
		}
		dstData["useCountsByCardName"] = byCardName;
		System.Collections.Generic.Dictionary<string, object> byFunc = new System.Collections.Generic.Dictionary<string, object>();
		System.Collections.Generic.Dictionary<string, uint>.Enumerator funcEnumerator = this._useCountsByFunc.GetEnumerator();
		while (funcEnumerator.MoveNext())
		{
			System.Collections.Generic.KeyValuePair<string, uint> funcCount = funcEnumerator.Current;
			byFunc.Add(funcCount.Key, funcCount.Value);
		}
		dstData["useCountsByFunc"] = byFunc;
		System.Collections.Generic.Dictionary<string, object> byMasterType = new System.Collections.Generic.Dictionary<string, object>();
		System.Collections.Generic.Dictionary<MasterCard.TYPE, uint>.Enumerator masterTypeEnumerator = this._useCountsByMasterType.GetEnumerator();
		while (masterTypeEnumerator.MoveNext())
		{
			System.Collections.Generic.KeyValuePair<MasterCard.TYPE, uint> masterTypeCount = masterTypeEnumerator.Current;
			// Enum keys are stored as their integer value in text because the save dictionary is
			// keyed by string; for example, a type whose value is 3 is saved under "3".
			int key = (int)masterTypeCount.Key;
			byMasterType.Add(key.ToString(), masterTypeCount.Value);
		}
		dstData["useCountsByMasterType"] = byMasterType;
	}

	/// <summary>
	/// Each map is emptied before its section is parsed, so a section missing from the save leaves
	/// that map empty rather than keeping older counts.
	/// </summary>
	public void deserializeLocalSave(System.Collections.Generic.Dictionary<string, object> srcData)
	{
		this._useCountsByCardName.Clear();
		DataParser.parse<System.Collections.Generic.Dictionary<string, object>>(srcData, "useCountsByCardName", delegate(System.Collections.Generic.Dictionary<string, object> saveUseCountsByCardName)
		{
			System.Collections.Generic.Dictionary<string, object>.Enumerator enumerator = saveUseCountsByCardName.GetEnumerator();
			while (enumerator.MoveNext())
			{
				System.Collections.Generic.KeyValuePair<string, object> current = enumerator.Current;
				string key = current.Key;
				// Convert.ChangeType accepts whatever numeric type the save delivers and turns it
				// into uint.
				uint value = (uint)System.Convert.ChangeType(current.Value, typeof(uint));
				this._useCountsByCardName.Add(key, value);
			}
		});
		this._useCountsByFunc.Clear();
		DataParser.parse<System.Collections.Generic.Dictionary<string, object>>(srcData, "useCountsByFunc", delegate(System.Collections.Generic.Dictionary<string, object> saveUseCountsByFunc)
		{
			System.Collections.Generic.Dictionary<string, object>.Enumerator enumerator = saveUseCountsByFunc.GetEnumerator();
			while (enumerator.MoveNext())
			{
				System.Collections.Generic.KeyValuePair<string, object> current = enumerator.Current;
				string key = current.Key;
				uint value = (uint)System.Convert.ChangeType(current.Value, typeof(uint));
				this._useCountsByFunc.Add(key, value);
			}
		});
		this._useCountsByMasterType.Clear();
		DataParser.parse<System.Collections.Generic.Dictionary<string, object>>(srcData, "useCountsByMasterType", delegate(System.Collections.Generic.Dictionary<string, object> saveUseCountsByMasterType)
		{
			System.Collections.Generic.Dictionary<string, object>.Enumerator enumerator = saveUseCountsByMasterType.GetEnumerator();
			while (enumerator.MoveNext())
			{
				System.Collections.Generic.KeyValuePair<string, object> current = enumerator.Current;
				// Reverses the string key written on save: "3" becomes 3 and is cast back to the
				// enum type.
				int num = (int)System.Convert.ChangeType(current.Key, typeof(int));
				uint value = (uint)System.Convert.ChangeType(current.Value, typeof(uint));
				this._useCountsByMasterType.Add((MasterCard.TYPE)num, value);
			}
		});
	}

	/// <summary>
	/// Swaps in new empty maps instead of clearing the existing ones.
	/// </summary>
	public void init()
	{
		this._useCountsByCardName = new System.Collections.Generic.Dictionary<string, uint>();
		this._useCountsByFunc = new System.Collections.Generic.Dictionary<string, uint>();
		this._useCountsByMasterType = new System.Collections.Generic.Dictionary<MasterCard.TYPE, uint>();
	}

	/// <summary>
	/// Returns 0 for a card name never counted; the name is read from the master card, so cards
	/// sharing a name share one count.
	/// </summary>
	public uint getCount(MasterCard card)
	{
		uint result = 0u;
		if (this._useCountsByCardName.ContainsKey(card.name))
		{
			result = this._useCountsByCardName[card.name];
		}
		return result;
	}

	public uint getCount(MasterCard.TYPE type)
	{
		uint result = 0u;
		if (this._useCountsByMasterType.ContainsKey(type))
		{
			result = this._useCountsByMasterType[type];
		}
		return result;
	}

	public uint getCount(string funcName)
	{
		uint result = 0u;
		if (this._useCountsByFunc.ContainsKey(funcName))
		{
			result = this._useCountsByFunc[funcName];
		}
		return result;
	}

	public void countUp(MasterCard card)
	{
		if (this._useCountsByCardName.ContainsKey(card.name))
		{
			this._useCountsByCardName[card.name] += 1u;
		}
		else
		{
			this._useCountsByCardName[card.name] = 1u;
		}
		// Each name increment also bumps the type total, so a type count covers every card name of
		// that type; resetting or subtracting by name leaves the type count untouched.
		this.countUp(card.type);
	}

	public void countUp(string funcName)
	{
		if (System.Array.IndexOf<string>(CardUseCounter.COUNTABLE_FUNCS, funcName) != -1)
		{
			if (this._useCountsByFunc.ContainsKey(funcName))
			{
				this._useCountsByFunc[funcName] += 1u;
			}
			else
			{
				this._useCountsByFunc[funcName] = 1u;
			}
		}
	}

	/// <summary>
	/// Only an existing entry is zeroed; an unknown name is not added.
	/// </summary>
	public void resetByCardName(string name)
	{
		if (this._useCountsByCardName.ContainsKey(name))
		{
			this._useCountsByCardName[name] = 0u;
		}
	}

	public void reset(MasterCard.TYPE type)
	{
		if (this._useCountsByMasterType.ContainsKey(type))
		{
			this._useCountsByMasterType[type] = 0u;
		}
	}

	/// <summary>
	/// Unlike the other resets, this writes 0 even when the func has no entry yet, which adds it to
	/// the map and so to the next save.
	/// </summary>
	public void reset(string funcName)
	{
		if (System.Array.IndexOf<string>(CardUseCounter.COUNTABLE_FUNCS, funcName) != -1)
		{
			this._useCountsByFunc[funcName] = 0u;
		}
	}

	public void subByCardName(string name, uint num)
	{
		if (this._useCountsByCardName.ContainsKey(name))
		{
			// Clamped at zero: a count of 2 minus 5 becomes 0, while 5 minus 2 becomes 3.
			this._useCountsByCardName[name] = ((this._useCountsByCardName[name] >= num) ? (this._useCountsByCardName[name] - num) : 0u);
		}
	}

	public void sub(MasterCard.TYPE type, uint num)
	{
		if (this._useCountsByMasterType.ContainsKey(type))
		{
			this._useCountsByMasterType[type] = ((this._useCountsByMasterType[type] >= num) ? (this._useCountsByMasterType[type] - num) : 0u);
		}
	}

	public void sub(string funcName, uint num)
	{
		if (System.Array.IndexOf<string>(CardUseCounter.COUNTABLE_FUNCS, funcName) != -1 && this._useCountsByFunc.ContainsKey(funcName))
		{
			this._useCountsByFunc[funcName] = ((this._useCountsByFunc[funcName] >= num) ? (this._useCountsByFunc[funcName] - num) : 0u);
		}
	}

	/// <summary>
	/// Private, so outside code raises type totals only through countUp on a master card.
	/// </summary>
	private void countUp(MasterCard.TYPE type)
	{
		if (this._useCountsByMasterType.ContainsKey(type))
		{
			this._useCountsByMasterType[type] += 1u;
		}
		else
		{
			this._useCountsByMasterType[type] = 1u;
		}
	}
}
