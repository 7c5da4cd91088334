/*
 * Holds the player's birth date, age and monthly spending as loaded from server save data, and
 * derives whether a monthly spending limit is active and how much of it is left.
 */
using System.Collections.Generic;
using Row = CSVObj.Row;

public class ChargeMoney : AbstractData {
	private uint _birthYear;	// 誕生年
	private uint _birthMonth;	// 誕生月
	private uint _age;		// 年齢
	private uint _usedMonth;	// 課金制限解除の為の今月利用済み金額

	// UnitMaster側でもgetできるので必要ないかも
	private int  _limitMonth;	// 課金制限解除の為の月毎の額

	public uint birthYear {
		get { return _birthYear; }
	}

	public uint birthMonth {
		get { return _birthMonth; }
	}

	public uint age {
		get { return _age; }
	}

	public int limitMonth {
		get { return _limitMonth; }
	}
	public uint usedMonth {
		get { return _usedMonth; }
		set { _usedMonth = value; }
	}
	public bool isRegisteredBirth {
		get { return (0 < _birthYear) && (0 < _birthMonth); }
	}
	public bool isLimitUsing {
		get { return (0 < _limitMonth); }
	}
	public bool isOverUsedMonth {
		// True once spending reaches the limit, not only past it: with a limit of 5000, 5000 used
		// gives true and 4999 gives false. It is always false while no limit is set.
		get { return isLimitUsing && !(_limitMonth > _usedMonth); }
	}
	public int remainderThisMonth {
		// -1 stands for no limit; a limit of 5000 with 3200 used gives 1800.
		get { return (isLimitUsing) ? (_limitMonth - (int)_usedMonth) : -1; }
	}

	public void deserializeServerSave(Dictionary<string, object> data){
		// 誕生年
		DataParser.parse(data, "birthYear",      delegate(uint birthYear) { _birthYear = birthYear; });
		// 誕生月
		DataParser.parse(data, "birthMonth",     delegate(uint birthMonth) { _birthMonth = birthMonth; });
		// 年齢
		DataParser.parse(data, "age",            delegate(uint age) { _age = age; });
		// 課金制限解除の為の今月利用済み金額
		DataParser.parse(data, "usedMonth",      delegate(uint usedMonth) { _usedMonth = usedMonth; });
		// 課金制限解除の為の月毎の額(UnitMaster側でもgetできるので必要ないかも)
		DataParser.parse(data, "limitMonth",     delegate(int limitMonth) { _limitMonth = limitMonth; });
	}
}
