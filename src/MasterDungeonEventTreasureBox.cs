/*
 * Models a treasure box dungeon point. The constructor picks the box type from the master values
 * and reads a time limit for locked boxes and a series id for lost boxes; updateFromEventParam
 * later fills in the rewards and, for locked boxes, whether the lock was broken. The icon getters
 * map the box type through two static tables, and a positive extParam.incidence overrides the
 * corner icons. setTreasureDiscountTime lets a quest pass a higher rate to setExtParam.
 */
using System.Collections;
using System.Collections.Generic;

// 宝箱.
public class MasterDungeonEventTreasureBox : AbstractMasterDungeonEvent {
	public MasterDungeonEventTreasureBox() : base(EVENT_ID.TREASURE_BOX) {
	}
}


public class DungeonEventTreasureBox : AbstractDungeonEventTreasure {
	const int		EVENT_PARAM_NUM		= 13;

	/// <summary>
	/// TIME_LIMIT and ORDER_ARRIVAL reuse the plain box icon; they are told apart by
	/// LEFT_BOTTOM_ICONS below.
	/// </summary>
	static readonly Hashtable ICON_NAMES = new Hashtable() {
		{ MasterTreasureBox.TYPE.NORMAL,		CockpitIconDungeonPoint.ICON_TYPE.TREASURE_BOX },
		{ MasterTreasureBox.TYPE.SILVER,		CockpitIconDungeonPoint.ICON_TYPE.TREASURE_BOX_RARE },
		{ MasterTreasureBox.TYPE.GOLD,			CockpitIconDungeonPoint.ICON_TYPE.TREASURE_BOX_GOLD },
		{ MasterTreasureBox.TYPE.LOCKED,		CockpitIconDungeonPoint.ICON_TYPE.TREASURE_BOX_KEY },
		{ MasterTreasureBox.TYPE.TIME_LIMIT,	CockpitIconDungeonPoint.ICON_TYPE.TREASURE_BOX },
		{ MasterTreasureBox.TYPE.ORDER_ARRIVAL, CockpitIconDungeonPoint.ICON_TYPE.TREASURE_BOX },
		{ MasterTreasureBox.TYPE.PLATINUM,		CockpitIconDungeonPoint.ICON_TYPE.TREASURE_BOX_PLATINUM },
		{ MasterTreasureBox.TYPE.LOST,			CockpitIconDungeonPoint.ICON_TYPE.TREASURE_BOX_LOST },
		{ MasterTreasureBox.TYPE.LOCKED_LV_2,	CockpitIconDungeonPoint.ICON_TYPE.TREASURE_BOX_KEY_LV_2 },
		{ MasterTreasureBox.TYPE.LOCKED_LV_3,	CockpitIconDungeonPoint.ICON_TYPE.TREASURE_BOX_KEY_LV_3 }	
	};
	static readonly Hashtable LEFT_BOTTOM_ICONS = new Hashtable() {
		{ MasterTreasureBox.TYPE.NORMAL,		CockpitIconDungeonPoint.LEFT_BOTTOM_ICON.NONE },
		{ MasterTreasureBox.TYPE.SILVER,		CockpitIconDungeonPoint.LEFT_BOTTOM_ICON.NONE },
		{ MasterTreasureBox.TYPE.GOLD,			CockpitIconDungeonPoint.LEFT_BOTTOM_ICON.NONE },
		{ MasterTreasureBox.TYPE.LOCKED,		CockpitIconDungeonPoint.LEFT_BOTTOM_ICON.NONE },
		{ MasterTreasureBox.TYPE.TIME_LIMIT,	CockpitIconDungeonPoint.LEFT_BOTTOM_ICON.HOURGLASS },
		{ MasterTreasureBox.TYPE.ORDER_ARRIVAL, CockpitIconDungeonPoint.LEFT_BOTTOM_ICON.FIRST_ARRIVAL },
		{ MasterTreasureBox.TYPE.PLATINUM,		CockpitIconDungeonPoint.LEFT_BOTTOM_ICON.NONE },
		{ MasterTreasureBox.TYPE.LOST,			CockpitIconDungeonPoint.LEFT_BOTTOM_ICON.NONE },
		{ MasterTreasureBox.TYPE.LOCKED_LV_2,	CockpitIconDungeonPoint.LEFT_BOTTOM_ICON.NONE },
		{ MasterTreasureBox.TYPE.LOCKED_LV_3,	CockpitIconDungeonPoint.LEFT_BOTTOM_ICON.NONE }
	};

	TreasureBox			_treasureBox;
	uint				_seriesId;
	bool				_isBreaked;

	public TreasureBox		treasureBox { get { return _treasureBox; } }
	public uint				seriesId	{ get { return _seriesId; } }
	public bool				isBreaked	{ get { return _isBreaked; } }


	public DungeonEventTreasureBox(MasterDungeonEventTreasureBox master, uint[] values) : base(master) {
		var treasureBoxMaster = SingletonBase<DataManager>.getInstance().masterTreasureBox;

		// Fewer than EVENT_PARAM_NUM values falls back to a NORMAL box and reads nothing else,
		// leaving the time limit and series id unset.
		if (values.Length < EVENT_PARAM_NUM) {
			_treasureBox = new TreasureBox(treasureBoxMaster.get(MasterTreasureBox.TYPE.NORMAL));
			return ;
		}
		Sys.assert(values.Length >= EVENT_PARAM_NUM, "eveParam is invalid.");

		var typeNumber = (MasterTreasureBox.TYPE)values[0];

		// 宝箱.
		_treasureBox = new TreasureBox(treasureBoxMaster.get(typeNumber));

		// 制限タイム.
		if (_treasureBox.m.isLocked) {
			// The time limit sits right after the base parameters at index 13, so a locked box
			// needs at least 14 values.
			Sys.assert(EVENT_PARAM_NUM < values.Length, "eventParam timeLimit is none.");
			_timeLimit = values[EVENT_PARAM_NUM];
		}

		// The series id is at index 15, so 16 values are needed; e.g. a locked box sent with 14
		// values stops here after reading its time limit.
		if (15 >= values.Length) {
			return ;
		}

		// ロスト系シリーズ番号.
		if (_treasureBox.m.type == MasterTreasureBox.TYPE.LOST) {
			Sys.assert(15 < values.Length, "eventParam serirsId is none.");
			_seriesId = values[15];
		}
	}


	// アイコン系.
	public override CockpitIconDungeonPoint.ICON_TYPE	iconType	{ 
		get { 
			Sys.assert(ICON_NAMES.ContainsKey(_treasureBox.m.type), "unknown treasure icon type");
			return (CockpitIconDungeonPoint.ICON_TYPE)ICON_NAMES[_treasureBox.m.type]; 
		}
	}
	// 左下アイコン系.
	public override CockpitIconDungeonPoint.LEFT_BOTTOM_ICON		leftBottomIcon	{
		get {
			// Any positive incidence replaces the type-based corner icon with LUCK, and
			// rightTopIcon likewise switches to a ribbon.
			if (extParam.incidence > 0) {
				return CockpitIconDungeonPoint.LEFT_BOTTOM_ICON.LUCK;
			}
			Sys.assert(LEFT_BOTTOM_ICONS.ContainsKey(_treasureBox.m.type), "unknown treasure left bottom icon type.");
			return (CockpitIconDungeonPoint.LEFT_BOTTOM_ICON)LEFT_BOTTOM_ICONS[_treasureBox.m.type];
		}
	}
	// 右上アイコン.
	public override CockpitIconDungeonPoint.RIGHT_TOP_ICON		rightTopIcon	{ 
		get {
			if (extParam.incidence > 0) {
				return CockpitIconDungeonPoint.RIGHT_TOP_ICON.RIBBON;
			}
			return CockpitIconDungeonPoint.RIGHT_TOP_ICON.NONE;
		}
	}
	// フレームカラー系.
	public override CockpitIconDungeonPoint.FRAME_TYPE	frameType		{ get { return CockpitIconDungeonPoint.FRAME_TYPE.POSITIVE; } }
	// 攻撃力バフ/デバフ獲得系.
	public override bool buff	{ get { return false; } }
	public override bool debuff	{ get { return false; } }


	public override void updateFromEventParam(Dictionary<string, object> eventParam) {
		// Base parsing runs before the null check.
		base.updateFromEventParam(eventParam);

		if (eventParam == null) {
			return;
		}

		// 宝の設定.
		DataParser.parse<List<object>>(
			eventParam,
			"treasures",
			(treasureDatas) => {
				var data = new List<Treasure>();
				foreach (Dictionary<string, object> treasureData in treasureDatas) {
					var rank = DataParser.parse<long>(treasureData, "rank");
					var type = DataParser.parse<long>(treasureData, "treasure_type");
					var id = DataParser.parse<long>(treasureData, "treasure_id");
					var count = DataParser.parse<long>(treasureData, "count");
					var luck = DataParser.parse<long>(treasureData, "sub_luck");
					var treasure = createTreasure((Treasure.RANK)rank, (Treasure.TYPE)type, (uint)id, (uint)count, (uint)luck);
					// Each treasure records the incidence that is current when it is parsed.
					treasure.treasureDiscount = extParam.incidence;
					data.Add(treasure);
				}
				// An empty or absent list leaves the box's existing treasures in place.
				if (data.Count > 0) {
					_treasureBox.treasures = data.ToArray();
				}
			}
		);

		// 鍵付きの勝敗.
		if (_treasureBox.m.isLocked) {
			// The broken flag is only read for locked boxes; for any other box it stays false.
			DataParser.parse<bool>(eventParam, "breaked", (b) => { _isBreaked = b; });
		}
	}


	// 宝付きクエスト用の特殊処理.
	public void setTreasureDiscountTime(uint treasureDiscountTime, uint rate) {
		// Only a larger rate is applied: e.g. with incidence 20, rate 10 returns without change,
		// while rate 30 calls setExtParam(30, treasureDiscountTime).
		if (extParam.incidence >= rate) {
			return ;
		}
		setExtParam(rate, treasureDiscountTime);
	}	
}
