/*
 * One way to buy a gacha: how many draws, at what price, paid in which currency, and where it is
 * placed. Gacha creates each instance with the gachaTypeId taken from the element, then calls
 * deserializeServerSave, which reads the remaining keys but not the id.
 */
using System.Collections.Generic;

public class GachaType : AbstractData, IServerSaveData
{
	// =========================================================================
	// constant
	// =========================================================================

	public const uint INVALID_GACHA_TYPE_ID = 0;
	/// <summary>
	/// positionNumber defaults to 0, so a missing positionNumber key leaves a value equal to this
	/// constant.
	/// </summary>
	public const uint INVALID_POSITION_NUMBER = 0;

	// =========================================================================
	// variable
	// =========================================================================

	private uint _gachaTypeId;
	/// <summary>
	/// Defaults to null, not to string.Empty as the text fields in Gacha do.
	/// </summary>
	private string _name;
	private uint _count;
	private uint _price;
	private CONSUMPTION_TYPE _consumptionType = CONSUMPTION_TYPE.INVALID;
	private uint _positionNumber;

	// =========================================================================
	// enum
	// =========================================================================

	public enum CONSUMPTION_TYPE
	{
		INVALID	= 0,
		STONE	= 1,
		TICKET	= 2,
		// Other names the callers use for the values above.
		GEAR_COIN = TICKET,
		POS = STONE,
		ERASER = TICKET,
	}

	// =========================================================================
	// constructor
	// =========================================================================
	
	public GachaType(uint gachaTypeId)
	{
		// Zero is reserved as INVALID_GACHA_TYPE_ID.
		Sys.assert(gachaTypeId != INVALID_GACHA_TYPE_ID, "gachaTypeId is invalid.");
		_gachaTypeId = gachaTypeId;
	}
	

	// =========================================================================
	// property
	// =========================================================================

	public uint gachaTypeId{
		get{ return _gachaTypeId; }
	}
	
	public string name{
		get{ return _name; }
	}
	
	public uint count{
		get{ return _count; }
	}
	
	public uint price{
		get{ return _price; }
	}
	
	public CONSUMPTION_TYPE consumptionType {
		get{ return _consumptionType; }
	}
	
	public uint positionNumber{
		get{ return _positionNumber; }
	}

	// =========================================================================
	// from : IServerSaveData
	// =========================================================================
	
	public void deserializeServerSave(Dictionary<string, object> data)
	{
		DataParser.parse<string>(data, "name", delegate(string name)
		{
			_name = name;
		});
		
		DataParser.parse<uint>(data, "count", delegate(uint count)
		{
			_count = count;
		});
		
		DataParser.parse<uint>(data, "price", delegate(uint price)
		{
			_price = price;
		});
		
		DataParser.parse<uint>(data, "consumptionType", delegate(uint consumptionType)
		{
			// There is no range check, so a server value of 3 becomes an unnamed CONSUMPTION_TYPE,
			// not INVALID.
			_consumptionType = (CONSUMPTION_TYPE)consumptionType;
		});
		
		DataParser.parse<uint>(data, "positionNumber", delegate(uint positionNumber)
		{
			_positionNumber = positionNumber;
		});
	}

}
