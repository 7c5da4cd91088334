/// <summary>
/// Holds one row of level master data: the exp value, maximum HP, maximum luck and the number of
/// cards a deck may hold at a given level. The constructor asserts that the level is not
/// INVALID_LEVEL (0). deserializeMaster then reads the CSV columns headed level, exp, hp, luck and
/// deckCardNum and parses each cell with uint.Parse or int.Parse, so a non-numeric cell throws. The
/// level column can overwrite the value passed to the constructor.
/// </summary>
public class MasterLevel : AbstractData, IMasterData {
	public const uint INVALID_LEVEL = 0;

	public MasterLevel( uint level ) {
		Sys.assert(level != INVALID_LEVEL, "level is invalid.");
		_level = level;
	}


	public uint level {
		get { return _level; }
	}

	public uint exp {
		get { return _exp; }
	}

	public uint hpMax {
		get { return _hpMax; }
	}

	public uint luckMax {
		get { return _luckMax; }
	}

	public int deckCardNum {
		get { return _deckCardNum; }
	}

	//--------------------------------
	// デシリアライズ
	//--------------------------------
	public void deserializeMaster( CSVObj.Row header, CSVObj.Row data ) {
		Sys.assert(header != null, "header is null.");
		Sys.assert(data != null, "data is null.");
		HeaderCSVObj.find(header, data, "level", (level)=>{
			_level = uint.Parse(level);
		});
		HeaderCSVObj.find(header, data, "exp", (exp)=>{
			_exp = uint.Parse(exp);
		});
		HeaderCSVObj.find(header, data, "hp", (hp)=>{
			_hpMax = uint.Parse(hp);
		});
		HeaderCSVObj.find(header, data, "luck", (luck)=>{
			_luckMax = uint.Parse(luck);
		});
		HeaderCSVObj.find(header, data, "deckCardNum", (deckCardNum)=>{
			_deckCardNum = int.Parse(deckCardNum);
		});
	}


	// レベル.
	private uint _level			= INVALID_LEVEL;
	// 経験値.
	private uint _exp = 0;
	// 最大HP.
	private uint _hpMax = 0;
	// 最大LUCK.
	private uint _luckMax = 0;
	//デッキに編成できるカードの枚数.
	private int _deckCardNum = 0;
}
