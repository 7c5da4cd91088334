/*
 * One drawn result of a gacha, filled from a server dictionary by Gacha for each element of its
 * results list. Each of the four fields is set only inside its DataParser.parse callback and
 * otherwise stays at zero or false.
 */
using System.Collections.Generic;

public class GachaResult : AbstractData, IServerSaveData
{
	// =========================================================================
	// variable
	// =========================================================================

	private uint _classId;
	private uint _classGrade;
	private uint _pattern;
	private bool _exchanged;

	// =========================================================================
	// property
	// =========================================================================

	public uint classId{
		get{ return _classId; }
	}
	
	public uint classGrade{
		get{ return _classGrade; }
	}
	
	public uint pattern{
		get{ return _pattern; }
	}

	public bool exchanged{
		get{ return _exchanged; }
	}
	
	// =========================================================================
	// from : IServerSaveData
	// =========================================================================
	
	public void deserializeServerSave(Dictionary<string, object> data)
	{
		// No id is read or checked here, unlike GachaType and GachaBanner, so a result with
		// classId 0 is kept as it is.
		DataParser.parse<uint>(data, "classId", delegate(uint classId)
		{
			_classId = classId;
		});
		
		DataParser.parse<uint>(data, "classGrade", delegate(uint classGrade)
		{
			_classGrade = classGrade;
		});

		DataParser.parse<uint>(data, "pattern", delegate(uint pattern)
		{
			_pattern = pattern;
		});
		
		DataParser.parse<bool>(data, "exchanged", delegate(bool exchanged)
		{
			_exchanged = exchanged;
		});
	}

}
