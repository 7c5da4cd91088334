/*
 * Models one gacha as the server sends it: text fields and ids, a list of purchase types, a list
 * of results, and two banner tables keyed by bannerId. deserializeServerSave reads each key
 * through DataParser.parse. For each nested list it clears the old contents and builds GachaType,
 * GachaResult or GachaBanner objects, passing every element dictionary to that object's own
 * deserializeServerSave. The banner tables are exposed only through getAllGachaBanner and
 * getAllGachaRecommendBanner.
 */
using System.Collections.Generic;
using System.Linq;

public class Gacha : AbstractData, IServerSaveData
{
	// =========================================================================
	// constant
	// =========================================================================

	public const uint INVALID_GACHA_ID = 0;
	public const uint INVALID_ITEM_LIST_NUMBR = 0;
	public const uint SEASON_ID = 10000;	// 現在は固定とする

	// =========================================================================
	// variable
	// =========================================================================

	private uint _gachaId;
	private uint _itemListNumber;
	private string _name = string.Empty;
	private string _desc = string.Empty;
	private string _attention = string.Empty;
	private string _subAttention = string.Empty;
	private string _rateListUrl = string.Empty;
	private List<GachaType> _gachaTypes = new List<GachaType>();
	private List<GachaResult> _results = new List<GachaResult>();
	/// <summary>
	/// Non-generic Hashtables keyed by boxed uint bannerId; the getters at the end convert them
	/// into typed dictionaries.
	/// </summary>
	private System.Collections.Hashtable _bannerList = new System.Collections.Hashtable();
	private System.Collections.Hashtable _recommendBannerList = new System.Collections.Hashtable();

	// =========================================================================
	// property
	// =========================================================================

	public uint gachaId{
		get{ return _gachaId; }
	}
	
	public string name{
		get{ return _name; }
	}
	
	public string desc{
		get{ return _desc; }
	}
	
	public string attention{
		get{ return _attention; }
	}

	public string subAttention{
		get{ return _subAttention; }
	}

	public string rateListUrl{
		get{ return _rateListUrl; }
	}
	
	public uint itemListNumber{
		get{ return _itemListNumber; }
	}
	
	/// <summary>
	/// Returns the field itself, so callers hold the same list that the next deserializeServerSave
	/// clears and refills.
	/// </summary>
	public List<GachaType> gachaTypes{
		get{ return _gachaTypes; }
	}
	
	public List<GachaResult> results{
		get{ return _results; }
	}

	// =========================================================================
	// from : IServerSaveData
	// =========================================================================
	
	public void deserializeServerSave(Dictionary<string, object> data)
	{
		DataParser.parse<uint>(data, "gachaId", delegate(uint gachaId)
		{
			_gachaId = gachaId;
		});
		
		DataParser.parse<string>(data, "name", delegate(string name)
		{
			_name = name;
		});
		
		DataParser.parse<string>(data, "desc", delegate(string desc)
		{
			_desc = desc;
		});
		
		DataParser.parse<string>(data, "attention", delegate(string attention)
		{
			_attention = attention;
		});

		DataParser.parse<string>(data, "subAttention", delegate(string subAttention)
		{
			_subAttention = subAttention;
		});

		DataParser.parse<string>(data, "rateListUrl", delegate(string rateListUrl)
		{
			_rateListUrl = rateListUrl;
		});

		DataParser.parse<uint>(data, "itemListNumber", delegate(uint itemListNumber)
		{
			_itemListNumber = itemListNumber;
		});
		
		DataParser.parse<List<object>>(data, "gachaTypes", delegate(List<object> gachaTypes)
		{
			// The clear sits inside the callback, so the list is emptied only when this callback
			// runs; otherwise the earlier types stay.
			_gachaTypes.Clear();
			// Each element is cast to Dictionary<string, object>, and an element of any other type
			// throws InvalidCastException.
			foreach(Dictionary<string, object> gachaType in gachaTypes) {
				DataParser.parse<uint>(gachaType, "gachaTypeId", delegate(uint gachaTypeId)
				{
					// A type is built only inside the gachaTypeId callback, and the GachaType
					// constructor asserts that the id is non-zero.
					var obj = new GachaType(gachaTypeId);
					obj.deserializeServerSave(gachaType);
					_gachaTypes.Add(obj);
				});
			}
		});

		DataParser.parse<List<object>>(data, "results", delegate(List<object> results)
		{
			_results.Clear();
			foreach(Dictionary<string, object> result in results) {
				// Results carry no id, so every element becomes a GachaResult, kept in list order.
				var obj = new GachaResult();
				obj.deserializeServerSave(result);
				_results.Add(obj);
			}
		});

		// バナー
		DataParser.parse<List<object>>(data, "banners", delegate(List<object> bannerList)
		{
			_bannerList.Clear();
			foreach(Dictionary<string, object> banner in bannerList) {
				DataParser.parse<uint>(banner, "bannerId", delegate(uint bannerId)
				{
					GachaBanner obj = new GachaBanner(bannerId);
					obj.deserializeServerSave(banner);
					// Hashtable.Add throws ArgumentException if the same bannerId appears twice in
					// one list.
					_bannerList.Add(bannerId, obj);
				});
			}
		});

		// おすすめバナー
		DataParser.parse<List<object>>(data, "recommendBanners", delegate(List<object> recommendBannerList)
		{
			_recommendBannerList.Clear();
			foreach(Dictionary<string, object> recommendBanner in recommendBannerList) {
				DataParser.parse<uint>(recommendBanner, "bannerId", delegate(uint bannerId)
				{
					// Recommended banners use the same GachaBanner type as plain banners but live
					// in a separate table, so one bannerId can appear in both tables without
					// conflict.
					GachaBanner obj = new GachaBanner(bannerId);
					obj.deserializeServerSave(recommendBanner);
					_recommendBannerList.Add(bannerId, obj);
				});
			}
		});
	}
	// =========================================================================
	// method
	// =========================================================================

	public System.Collections.Generic.Dictionary<uint, GachaBanner> getAllGachaBanner() {
		// Converted with HashtableExtension.ToDictionary, so the keys must be uint, as they are
		// stored above.
		return HashtableExtension.ToDictionary<uint, GachaBanner> (_bannerList);
	}

	public System.Collections.Generic.Dictionary<uint, GachaBanner> getAllGachaRecommendBanner() {
		return HashtableExtension.ToDictionary<uint, GachaBanner> (_recommendBannerList);
	}
}
