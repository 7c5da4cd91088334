/*
 * Defines the static master record shared by dungeon events: the event id enum, the stop behaviour
 * enum, and two id sets that split ids into beneficial events and traps. A master is built for one
 * defined id, then deserializeMaster copies its display texts and icon name from a CSV header and
 * row pair. The text getters are virtual so subclasses can replace them, and stopType defaults to
 * NONE.
 */
using System;

public abstract class AbstractMasterDungeonEvent : AbstractData, IMasterData {
    #region init
	public const uint TMP_OPEN_TRAP_INVOCATION_RATE = 50u;
	public const uint FORCE_OPEN_TRAP_INVOCATION_RATE = 10u;

	/// <summary>
	/// Ids after TREASURE_BOX take implicit consecutive values ending at HP_DOWN = 55. Inserting a
	/// member anywhere but the end shifts the number of every later member.
	/// </summary>
	public enum EVENT_ID {
		NONE = 0,

        TREASURE_BOX = 1,	// 宝箱	【Buff】
		HEAL_AREA,			// 回復地帯	【Buff】
		ENEMY,				// 敵
		WEAK_TRAP,			// 脱力の罠
		FRACTURE_TRAP,		// 骨折の罠
        EXIT,				// 脱出	【Buff】
        RANDOM,				// ランダムな罠
		SURVEY,				// 調査	【Buff】
        LUCK_UP,			// 幸運上昇	【Buff】
        LUCK_DOWN,			// 幸運低下
        CURE,				// 清浄	【Buff】
        POISON_TRAP,		// 毒の罠
        DISEASE_TRAP,		// 病気の罠
        JAM_TRAP,			// 詰まりの罠
        PARALYSIS_TRAP,		// 麻痺の罠
        FAINT_TRAP,			// 失神の罠
        DARKNESS_TRAP,		// 暗闇の罠
        CONFUSION_TRAP,		// 混乱の罠
        CURSE_TRAP,			// 呪いの罠
        CONSTRAINT_TRAP,	// 束縛の罠
		MEETING_POINT,		// 集合地点	【Buff】
		HEAL_HP_TURN,		// 自回復	【Buff】
		CANDLE_EVNENT,		// 謎のイベント
        ESCAPE_MODE_ONLY_EXIT,  // 脱出のみ（脱出モード）
		SHORTEN_RELOAD,		// ガンナー：リロード短縮	【Buff】
		HEAL_HP_MOVE,		// ストライカー：移動での回復	【Buff】
		BONUS_LUCK,			// 戦闘後のボーナスが増える	【Buff】
		BONUS_ATTR,			// 属性の恩恵	【Buff】
		BONUS_BURST,		// バーストの恩恵	【Buff】
		UP_CRITICAL,		// クリティカル上昇	【Buff】
        UP_GRANT_DEBUFF,    // デバフ付与上昇	【Buff】
        AVOIDANCE_RELOAD,   // 回避リロード	【Buff】
        AVOIDANCE_DEBUFF,   // 回避デバフ	【Buff】
        ENEMY_BURST,        // 敵バースト	【Buff】
        DOWN_DAMAGE,        // ダメージダウン	【Buff】
        LESSER_GOOD_LUCK_TRAP,  // やや幸運の罠
        BAD_LUCK_TRAP,          // 不運の罠
        CALAMITY_TRAP,          // 災いの罠
        AROUND_HEAVEN_TRAP,     // 天地がひっくり返る罠
        SEAL_ITEM,				// アイテムの封印の罠
        SEAL_ASSIST,			// アシストの封印の罠
        SEAL_RELOAD,			// リロードの封印の罠
        SEAL_EXIT,				// 進行方向の封印の罠
        BUFF_RANDOM,			// ランダムな罠
        SEAL_ATTR_FIRE,			// 火属性の封印の罠
        SEAL_ATTR_ICE,			// 氷属性の封印の罠
        SEAL_ATTR_THUNDER,		// 雷属性の封印の罠
        SEAL_ATTR_EARTH,		// 土属性の封印の罠
        SEAL_ATTR_WIND,			// 風属性の封印の罠
        WEAK_ATTR_FIRE,			// お手上げの罠（火）
        WEAK_ATTR_ICE,			// お手上げの罠（氷）
        WEAK_ATTR_THUNDER,		// お手上げの罠（雷）
        WEAK_ATTR_EARTH,		// お手上げの罠（土）
        WEAK_ATTR_WIND,			// お手上げの罠（風）
        HP_DOWN,				// 衰弱の罠
    }

	public enum STOP_TYPE {
		NONE,	// 強制停止しない
		FORCE,	// 強制停止するもの
		OPTION,	// オプション設定で停止するか変えられるもの
	}


	/// <summary>
	/// No id appears in both this set and TRAP_ID_BITS. NONE, ENEMY, RANDOM, CANDLE_EVNENT and
	/// ESCAPE_MODE_ONLY_EXIT are in neither, so code that sorts ids with these sets must handle
	/// those five on its own.
	/// </summary>
	public static readonly EnumBit64<EVENT_ID> BUFF_ID_BITS = new EnumBit64<EVENT_ID>(new EVENT_ID[] {
        EVENT_ID.TREASURE_BOX,
        EVENT_ID.HEAL_AREA,
        EVENT_ID.EXIT,
        EVENT_ID.SURVEY,
        EVENT_ID.LUCK_UP,
        EVENT_ID.CURE,
		EVENT_ID.MEETING_POINT,
		EVENT_ID.HEAL_HP_TURN,
        EVENT_ID.SHORTEN_RELOAD,
        EVENT_ID.HEAL_HP_MOVE,
		EVENT_ID.BONUS_LUCK,
		EVENT_ID.BONUS_ATTR,
		EVENT_ID.BONUS_BURST,
		EVENT_ID.UP_CRITICAL,
		EVENT_ID.UP_GRANT_DEBUFF,
        EVENT_ID.AVOIDANCE_RELOAD,
        EVENT_ID.AVOIDANCE_DEBUFF,
        EVENT_ID.ENEMY_BURST,
        EVENT_ID.DOWN_DAMAGE,
        EVENT_ID.BUFF_RANDOM,
	});

    /// <summary>
    /// Holds the 31 harmful ids, including every SEAL_* and WEAK_ATTR_* variant. LUCK_DOWN and
    /// HP_DOWN are listed here even though their names lack the trap suffix.
    /// </summary>
    public static readonly EnumBit64<EVENT_ID> TRAP_ID_BITS = new EnumBit64<EVENT_ID>(new EVENT_ID[] {
		EVENT_ID.LUCK_DOWN,
		EVENT_ID.WEAK_TRAP,
		EVENT_ID.FRACTURE_TRAP,
		EVENT_ID.POISON_TRAP,
		EVENT_ID.DISEASE_TRAP,
		EVENT_ID.JAM_TRAP,
		EVENT_ID.PARALYSIS_TRAP,
		EVENT_ID.FAINT_TRAP,
		EVENT_ID.DARKNESS_TRAP,
		EVENT_ID.CONFUSION_TRAP,
		EVENT_ID.CURSE_TRAP,
		EVENT_ID.CONSTRAINT_TRAP,
        EVENT_ID.LESSER_GOOD_LUCK_TRAP,
        EVENT_ID.BAD_LUCK_TRAP,
        EVENT_ID.CALAMITY_TRAP,
        EVENT_ID.AROUND_HEAVEN_TRAP,
        EVENT_ID.SEAL_ITEM,
        EVENT_ID.SEAL_ASSIST,
        EVENT_ID.SEAL_RELOAD,
        EVENT_ID.SEAL_EXIT,
        EVENT_ID.SEAL_ATTR_FIRE,
        EVENT_ID.SEAL_ATTR_ICE,
        EVENT_ID.SEAL_ATTR_THUNDER,
        EVENT_ID.SEAL_ATTR_EARTH,
        EVENT_ID.SEAL_ATTR_WIND,
        EVENT_ID.WEAK_ATTR_FIRE,
        EVENT_ID.WEAK_ATTR_ICE,
        EVENT_ID.WEAK_ATTR_THUNDER,
        EVENT_ID.WEAK_ATTR_EARTH,
        EVENT_ID.WEAK_ATTR_WIND,
        EVENT_ID.HP_DOWN,
	});


	protected EVENT_ID _eventId;
    protected string _name;
    protected string _desc;
    protected string _detailDesc;
    protected string _iconName;
	protected string _cutInMessage;


    public AbstractMasterDungeonEvent(EVENT_ID eventId) {
        // Enum.IsDefined rejects any cast integer without a member, such as 99, so a master always
        // carries a named id.
        Sys.assert(Enum.IsDefined(typeof(EVENT_ID), eventId), "eventId is invalid.");
        _eventId = eventId;
    }
    #endregion


    #region プロパティ
    public EVENT_ID eventId { get { return _eventId; } }
    public virtual string name { get { return _name; } }
    public virtual string desc { get { return _desc; } }
    public virtual string detailDesc { get { return _detailDesc; } }
    public virtual string iconName { get { return _iconName; } }
	public virtual string cutInMessage { get { return _cutInMessage; } }
	public virtual STOP_TYPE stopType { get { return STOP_TYPE.NONE; } }
    #endregion

    
    #region デシリアライズ
    /// <summary>
    /// Each column goes to its own field. A subclass that overrides a text getter can ignore the
    /// value stored here.
    /// </summary>
    public void deserializeMaster(CSVObj.Row header, CSVObj.Row data) {
		Sys.assert(header != null, "header is null.");
		Sys.assert(data != null, "data is null.");

        HeaderCSVObj.find(header, data, "name", delegate(string name) {
            _name = name;
        });

        HeaderCSVObj.find(header, data, "desc", delegate(string desc) {
            _desc = desc;
        });

        HeaderCSVObj.find(header, data, "detailDesc", delegate(string detailDesc) {
            _detailDesc = detailDesc;
        });

        HeaderCSVObj.find(header, data, "iconName", delegate(string iconName) {
            _iconName = iconName;
        });

		HeaderCSVObj.find(header, data, "cutInMessage", delegate(string cutInMessage) {
			_cutInMessage = cutInMessage;
		});
    }
    #endregion
}
