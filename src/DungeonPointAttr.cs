/*
 * Describes a dungeon point attribute that is drawn as a cockpit icon. Lookup tables map the
 * attribute types to lock icons and record which types need an icon or force it to show. An
 * instance may only be created for a type that needs an icon, and its iconType is resolved through
 * the Hashtable. Every other icon slot, the frame, the label and the buff flags return fixed
 * values.
 */
using System.Collections;
using System.Collections.Generic;

public class DungeonPointAttr : IDungeonPointIconInfo {
    /// <summary>
    /// Members take implicit values 0 to 10, in declaration order, from FORCE_OPEN to LOCK_LV_5.
    /// </summary>
    public enum TYPE
    {
        FORCE_OPEN,
        UNUSED_1,
        LOCKED,
        ELIMINATOR_BAN,
        GOAL,
        TRAIL,

        LOCK_LV_1,
        LOCK_LV_2,
        LOCK_LV_3,
        LOCK_LV_4,
        LOCK_LV_5,
    }
    /// <summary>
    /// The plain LOCKED type counts as a lock here, but it is absent from the two bit sets below.
    /// </summary>
    public static readonly List<TYPE> LOCK_ATTR = new List<TYPE>()
    {
        TYPE.LOCKED,
        TYPE.LOCK_LV_1,
        TYPE.LOCK_LV_2,
        TYPE.LOCK_LV_3,
        TYPE.LOCK_LV_4,
        TYPE.LOCK_LV_5,
    };
    private static readonly EnumBit32<TYPE> NEED_ICON_TYPES = new EnumBit32<TYPE>(new TYPE[]{
        TYPE.LOCK_LV_1,
        TYPE.LOCK_LV_2,
        TYPE.LOCK_LV_3,
        TYPE.LOCK_LV_4,
        TYPE.LOCK_LV_5,
    });
    /// <summary>
    /// Holds the same five lock levels as NEED_ICON_TYPES, so isNeedIcon and isForceDispIcon agree
    /// for every TYPE.
    /// </summary>
    private static readonly EnumBit32<TYPE> FORCE_DISP_ICON_TYPES = new EnumBit32<TYPE>(new TYPE[] {
        TYPE.LOCK_LV_1,
        TYPE.LOCK_LV_2,
        TYPE.LOCK_LV_3,
        TYPE.LOCK_LV_4,
        TYPE.LOCK_LV_5,
    });
    private static readonly Hashtable ICON_TYPES = new Hashtable()
    {
        {TYPE.LOCKED, CockpitIconDungeonPoint.ICON_TYPE.LOCKED},
        {TYPE.LOCK_LV_1, CockpitIconDungeonPoint.ICON_TYPE.LOCK_LV_1},
        {TYPE.LOCK_LV_2, CockpitIconDungeonPoint.ICON_TYPE.LOCK_LV_2},
        {TYPE.LOCK_LV_3, CockpitIconDungeonPoint.ICON_TYPE.LOCK_LV_3},
        {TYPE.LOCK_LV_4, CockpitIconDungeonPoint.ICON_TYPE.LOCK_LV_4},
        {TYPE.LOCK_LV_5, CockpitIconDungeonPoint.ICON_TYPE.LOCK_LV_5},
    };

    private TYPE _type = TYPE.UNUSED_1;

    /// <summary>
    /// Keys are boxed TYPE values, so LOCK_LV_3 yields ICON_TYPE.LOCK_LV_3. A type with no entry
    /// would give null, and the cast would throw.
    /// </summary>
    public CockpitIconDungeonPoint.ICON_TYPE iconType { get { return (CockpitIconDungeonPoint.ICON_TYPE)ICON_TYPES[_type]; } }
    public CockpitIconDungeonPoint.LEFT_BOTTOM_ICON leftBottomIcon { get { return CockpitIconDungeonPoint.LEFT_BOTTOM_ICON.NONE; } }
    public CockpitIconDungeonPoint.RIGHT_TOP_ICON rightTopIcon { get { return CockpitIconDungeonPoint.RIGHT_TOP_ICON.NONE; } }
    public CockpitIconDungeonPoint.CENTER_BOTTOM_ICON centerBottomIcon { get { return CockpitIconDungeonPoint.CENTER_BOTTOM_ICON.NONE; } }
    public CockpitIconDungeonPoint.FRAME_TYPE frameType { get { return CockpitIconDungeonPoint.FRAME_TYPE.NEGATIVE; } }

    public string label { get { return string.Empty; } }
    public bool isEnabled { get { return true; } }

    public bool buff { get { return false; } }
    public bool debuff { get { return false; } }

    public static bool isNeedIcon(TYPE type)
    {
        return NEED_ICON_TYPES.isUp(type);
    }

    public static bool isForceDispIcon(TYPE type)
    {
        return FORCE_DISP_ICON_TYPES.isUp(type);
    }

    public DungeonPointAttr(TYPE type)
    {
        Sys.assert(EnumExtension.IsDefined<TYPE>(type), "unknown DungeonPointAttr.TYPE value : " + type);
        // Only LOCK_LV_1 to LOCK_LV_5 pass this check, which also guarantees that iconType finds
        // an entry.
        Sys.assert(isNeedIcon(type), "The type that do not require the icon : " + type);

        _type = type;
    }
}
