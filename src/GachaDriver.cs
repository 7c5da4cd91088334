/*
 * Keeps the current gachas from server save responses in a table keyed by gachaId and returns them
 * through getAll and getDatas.
 */
using System.Collections;
using System.Collections.Generic;

public class GachaDriver : AbstractDriver, IServerSaveDriver
{
	private Hashtable _gachaList = new Hashtable();
	
    public GachaDriver() : base(DRIVER_TYPE.SERVER_SAVE) {}

	public override List<AbstractData> getDatas()
	{
		List<AbstractData> ret = new List<AbstractData>();
		
		foreach (Gacha gacha in _gachaList.Values)
		{
			ret.Add(gacha);
		}
		
		return ret;
	}
	
	//---------------------------------------------------
	public void updateFromServerSave(object response)
	{
		Dictionary<string, object> res = response as Dictionary<string, object>;
		if (res == null)	return;
		
		// Gacha
		DataParser.parse<List<object>>(res, "gachaList", delegate(List<object> gachaList)
		{
			// The table is emptied when gachaList is handled, so a response replaces all previous
			// gachas.
			_gachaList.Clear();
			foreach (Dictionary<string, object> gacha in gachaList)
			{
				Gacha data = new Gacha();
				data.deserializeServerSave(gacha);
				// The key comes from the deserialized gachaId, so it is known only after
				// deserializeServerSave; a repeated id makes Hashtable.Add throw.
				_gachaList.Add(data.gachaId, data);
			}
		});
	}

	//---------------------------------------------------
	public Dictionary<uint, Gacha> getAll()
	{
		return _gachaList.ToDictionary<uint, Gacha>();
	}
}
