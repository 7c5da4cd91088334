/*
 * Holds the fields common to every banner and fills them from a server dictionary; Banner and
 * GachaBanner derive from it, set _bannerId in their constructors, and call this
 * deserializeServerSave before reading their own keys. Each field is written inside a
 * DataParser.parse callback, so a field keeps its previous value whenever that callback is not
 * invoked.
 */
using System.Collections.Generic;

public abstract class AbstractBanner : AbstractData, IServerSaveData
{
	// =========================================================================
	// constant
	// =========================================================================

	public const uint INVALID_BANNER_ID = 0;

	// =========================================================================
	// enum
	// =========================================================================

	public enum TYPE
	{
		INVALID		= 0,
		OPEN_URL	= 1,
		OPEN_HTML	= 2,
		MOVE_GACHA	= 3,
		MOVE_UNIONBASE	= 4,
		NO_ACTION	= 5,
		// Other names the callers use for the values above.
		OPEN_WEB_VIEW = OPEN_URL,
		GET_AND_OPEN_WEB_VIEW = OPEN_HTML,
		MOVE_SCENE_GACHA = MOVE_GACHA,
		MOVE_SCENE_UNION_BASE = MOVE_UNIONBASE,
		NONE = NO_ACTION,
	}

	// =========================================================================
	// variable
	// =========================================================================

	protected uint _bannerId = INVALID_BANNER_ID;
	private TYPE _type = TYPE.INVALID;
	private string _option = null;
	private float _dispSec = 0;
	private int _dispPriority;
	private string _imageUrl = null;
	private string _htmlSource = null;

	// =========================================================================
	// constructor
	// =========================================================================

	protected AbstractBanner()
	{
	}

	// =========================================================================
	// property
	// =========================================================================

	public uint bannerId{
		get{ return _bannerId; }
	}

	public TYPE type{
		get{ return _type; }
	}

	public string option{
		get{ return _option; }
	}

	public float dispSec{
		get{ return _dispSec; }
	}

	public int dispPriority {
		get{ return _dispPriority; }
	}

	public string imageUrl{
		get{ return _imageUrl; }
	}

	public string htmlSource{
		get{ return _htmlSource; }
	}

	// =========================================================================
	// from : IServerSaveData
	// =========================================================================

	public virtual void deserializeServerSave(Dictionary<string, object> data)
	{
		DataParser.parse<uint>(data, "type", delegate(uint type)
		{
			// The cast does no range check, so a server value such as 9 is stored as an unnamed
			// TYPE and not as INVALID.
			_type = (TYPE)type;
		});
		
		DataParser.parse<string>(data, "option", delegate(string option)
		{
			_option = option;
		});
		
		DataParser.parse<uint>(data, "dispSec", delegate(uint dispSec)
		{
			// The value arrives as a whole number of seconds and is widened to float, so 5 becomes
			// 5.0f.
			_dispSec = (float)dispSec;
		});
		
		DataParser.parse<string>(data, "imageUrl", delegate(string imageUrl)
		{
			_imageUrl = imageUrl;
		});
		DataParser.parse<int>(data, "dispPriority", delegate(int dispPriority)
		{
			_dispPriority = dispPriority;
		});
		
		// 不具合のためhtml指定時は空文字のjsonが送られてくるので対策
		DataParser.parse<string>(data, "htmlSource", delegate(string htmlSource)
		{
			// A null or empty value leaves _htmlSource as it was (null on a new object), so a
			// blank value never overwrites one that is already set.
			if (! string.IsNullOrEmpty(htmlSource)) {
				_htmlSource = htmlSource;
			}
		});
	}

}
