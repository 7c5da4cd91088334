/*
 * Keeps the current banners from server save responses in a table keyed by uint bannerId.
 * updateFromServerSave rebuilds the table from bannerList and then layers bannerDetails onto
 * banners already present. get and getAll read that table, and getDatas hands every banner to the
 * base driver as AbstractData.
 */
using System.Collections;
using System.Collections.Generic;

public class BannerDriver : AbstractDriver, IServerSaveDriver
{
	private Hashtable _bannerList = new Hashtable();
	
    public BannerDriver() : base(DRIVER_TYPE.SERVER_SAVE) {}

	public override List<AbstractData> getDatas()
	{
		List<AbstractData> ret = new List<AbstractData>();
		
		foreach (Banner banner in _bannerList.Values)
		{
			ret.Add(banner);
		}
		
		return ret;
	}
	
	//---------------------------------------------------
	public void updateFromServerSave(object response)
	{
		Dictionary<string, object> res = response as Dictionary<string, object>;
		if (res == null)	return;

		DataParser.parse<List<object>>(res, "bannerList", delegate(List<object> bannerList)
		{
			// Clearing inside the callback means the table is replaced only when this callback
			// runs; a repeated bannerId makes Hashtable.Add throw.
			_bannerList.Clear();
			foreach (Dictionary<string, object> banner in bannerList)
			{
				DataParser.parse<uint>(banner, "bannerId", delegate(uint bannerId)
				{
                    Banner data = new Banner(bannerId);
					data.deserializeServerSave(banner);
					_bannerList.Add(bannerId, data);
				});
			}
		});

		// Runs after bannerList so that details for banners created above in the same response are
		// applied; details for an id not in the table are dropped.
		DataParser.parse<List<object>>(res, "bannerDetails", delegate(List<object> bannerDetails)
		{
			foreach (Dictionary<string, object> banner in bannerDetails)
			{
				DataParser.parse<uint>(banner, "bannerId", delegate(uint bannerId)
				{
                    if (_bannerList.ContainsKey(bannerId))
                        ((Banner)_bannerList[bannerId]).deserializeServerSave(banner);
				});
			}
		});
	}
	
	//---------------------------------------------------
	public Banner get(uint bannerId)
	{
		Sys.assert(_bannerList.ContainsKey(bannerId), "unknown bannerId. " + bannerId);
		return (Banner)_bannerList[bannerId];
	}
	
	public Dictionary<uint, Banner> getAll()
	{
		return _bannerList.ToDictionary<uint, Banner>();
	}
}
