/*
 * A banner shown for a gacha: the base class reads the shared banner keys, and this class adds the
 * gachaId the banner points to. Gacha builds one for each element of its banners and
 * recommendBanners lists.
 */
using System.Collections.Generic;

public class GachaBanner : AbstractBanner
{
	// =========================================================================
	// variable
	// =========================================================================

	private uint _gachaId;

	// =========================================================================
	// constructor
	// =========================================================================

	public GachaBanner(uint bannerId)
	{
		// Zero is INVALID_BANNER_ID; Gacha passes the id it read from the element.
		Sys.assert(bannerId != INVALID_BANNER_ID, "bannerId is invalid.");
		_bannerId = bannerId;
	}
	
	// =========================================================================
	// property
	// =========================================================================

	public uint gachaId{
		get{ return _gachaId; }
	}

	// =========================================================================
	// override : IServerSaveData
	// =========================================================================

	public override void deserializeServerSave(Dictionary<string, object> data)
	{
		base.deserializeServerSave(data);
		
		// gachaId stays 0 when this callback does not run.
		DataParser.parse<uint>(data, "gachaId", delegate(uint gachaId)
		{
			_gachaId = gachaId;
		});
	}

}
