/*
 * A banner with a display window: the base class reads the shared banner keys, then the
 * TimeManager singleton turns the startTime and endTime strings into DateTime values.
 */
using System;
using System.Collections.Generic;

public class Banner : AbstractBanner
{
	// =========================================================================
	// variable
	// =========================================================================

	private DateTime _startTime = DateTime.MaxValue;
	private DateTime _endTime = DateTime.MaxValue;

	// =========================================================================
	// constructor
	// =========================================================================

	public Banner(uint bannerId)
	{
		// Zero is reserved as INVALID_BANNER_ID.
		Sys.assert(bannerId != INVALID_BANNER_ID, "bannerId is invalid.");
		_bannerId = bannerId;
	}

	// =========================================================================
	// property
	// =========================================================================

	public DateTime startTime {
		get{ return _startTime; }
	}
	
	public DateTime endTime {
		get{ return _endTime; }
	}

	// =========================================================================
	// override : IServerSaveData
	// =========================================================================

	public override void deserializeServerSave(Dictionary<string, object> data)
	{
		base.deserializeServerSave(data);
		
		// Fetched once before the parse calls, so both closures share it.
		TimeManager tm = SingletonBaseWithGameObject<TimeManager>.getInstance();
		
		DataParser.parse<string>(data, "startTime", delegate(string startTime)
		{
			_startTime = tm.parse(startTime);
		});
		
		DataParser.parse<string>(data, "endTime", delegate(string endTime)
		{
			_endTime = tm.parse(endTime);
		});
	}

}
