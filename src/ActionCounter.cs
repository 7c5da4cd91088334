/*
 * Keeps a uint counter per action type for local saves; tmpCountUp collects increments aside, and
 * they reach the saved count only when commitTmpCount adds them and clears the temporary value.
 */
using System.Collections.Generic;

public class ActionCounter : ILocalSaveData
{
	public enum TYPE
	{
		HIT_TRAP,
		HIT_BUFF_TRAP,
		HIT_DEBUFF_TRAP,
		FIND_TREASURE,
		IN_BATTLE,
		GET_REPLY,
		MOVE_STEP,
		ASSIST,
	}
	
	private Dictionary<TYPE, uint> _count		= new Dictionary<TYPE, uint>();
	private Dictionary<TYPE, uint> _tmpCount	= new Dictionary<TYPE, uint>();

	public ActionCounter()
	{
		foreach (TYPE type in System.Enum.GetValues(typeof(TYPE)))
		{
			// Every type must be present in _count, because getCount, sub and countUp index it
			// directly and would throw on a missing key.
			_count.Add(type, 0);
			reset(type);
		}
	}

	public void serializeLocalSave(Dictionary<string, object> dstData)
	{
		Dictionary<string, object> countData = new Dictionary<string, object>();
		foreach (KeyValuePair<TYPE, uint> pair in _count)
		{
			// Keys are the enum number as text, so MOVE_STEP is stored as "6".
			countData.Add(((int)pair.Key).ToString(), pair.Value);
		}

		dstData["count"] = countData;
	}

	public void deserializeLocalSave(Dictionary<string, object> data)
	{
		DataParser.parse<System.Collections.Generic.Dictionary<string, object>>(data, "count",
			(System.Collections.Generic.Dictionary<string, object> saveCount) =>
			{
				foreach (KeyValuePair<string, object> pair in saveCount)
				{
					TYPE type	= (TYPE)System.Convert.ChangeType(pair.Key, typeof(int));
					uint count	= (uint)System.Convert.ChangeType(pair.Value, typeof(uint));
					// Numbers not in TYPE are still added, and types absent from the save keep
					// their current value.
					if (!_count.ContainsKey(type))
					{
						_count.Add(type, 0);
					}
					_count[type] = count;
				}
			}
		);
	}

	public void init()
	{
		foreach (TYPE type in System.Enum.GetValues(typeof(TYPE)))
		{
			reset(type);
			resetTmp(type);
		}
	}
	
	public uint	getCount(TYPE type)
	{
		return _count[type];
	}
	
	public void sub(TYPE type, uint num)
	{
		// Counts clamp at zero: 3 minus 5 gives 0 rather than wrapping the uint.
		if (_count[type] < num)
		{
			_count[type] = 0;
			return;
		}
		
		_count[type] -= num;
	}
	
	public void countUp(TYPE type)
	{
		_count[type]++;
	}
	
	public void reset(TYPE type)
	{
		_count[type] = 0;
	}

	public void tmpCountUp(TYPE type)
	{
		if (! _tmpCount.ContainsKey(type))
		{
			resetTmp(type);
		}
		_tmpCount[type]++;
	}
	
	public void commitTmpCount(TYPE type)
	{
		if (! _tmpCount.ContainsKey(type))
		{
			resetTmp(type);
		}
		uint tmpCount = _tmpCount[type];
		// A temporary count of 4 calls countUp four times, then the temporary value returns to 0.
		for (int i = 0; i < tmpCount; ++i)
		{
			countUp(type);
		}

		resetTmp(type);
	}
	
	private void resetTmp(TYPE type)
	{
		_tmpCount[type] = 0;
	}
}
