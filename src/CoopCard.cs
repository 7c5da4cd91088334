/*
 * A cooperative card that reads its target range, area, area category and effect time limit from
 * its resolved display values, and writes the area into its description. Display values that
 * cannot be parsed fall back to 0, empty text or SEND.
 */
using UnityEngine;
using System;
using static Rpn;

public class CoopCard : DungeonCard {

    public enum AREA_CATEGORY {
        SEND = 0,
        SELECT
    }

    public CoopCard(uint uid, MasterCard master, uint[] randomValues = null)
    : base(uid, master, randomValues) {
        Sys.assert(master.type == MasterCard.TYPE.COOP, "type is invalid. " + m.type);
    }


    //-------------------
    // public
    public uint targetRange {
        get {
            
            uint targetRange;
            if (!uint.TryParse(dispValues[(int)MasterDungeonCard.DISP_INDEX.DISP_TARGET_RANGE], out targetRange)) {
                return 0;
            }
            return targetRange;
        }
    }

    public string area {
        get {

            int area;
            if (!int.TryParse(dispValues[(int)MasterDungeonCard.DISP_INDEX.DISP_AREA], out area)) {
                return String.Empty;
            }

            // Area 0 means every area; other values are stored one higher than the shown index, so
            // 3 is reported as "2".
            if (area == 0) {
                return "ALL";
            }
            return (area - 1).ToString();
        }
    }

    public AREA_CATEGORY areaCategory {
        get {
            int areaCategory;
            if (int.TryParse(dispValues[(int)MasterDungeonCard.DISP_INDEX.DISP_AREA_CATEGORY], out areaCategory)
                && Enum.IsDefined(typeof(AREA_CATEGORY), areaCategory)
            ) {
                return (AREA_CATEGORY)areaCategory;
            }
            
            return AREA_CATEGORY.SEND;
        }
    }

    public string effectTimeLimit {
        get {
            if (String.IsNullOrEmpty(dispValues[(int)MasterDungeonCard.DISP_INDEX.DISP_EFFECT_TIME_LIMIT])) {
                return String.Empty;
            }
            
            return dispValues[(int)MasterDungeonCard.DISP_INDEX.DISP_EFFECT_TIME_LIMIT];
        }
    }

    protected override void updateDesc() {

        base.updateDesc();

        // Runs after base.updateDesc; updateRandomParams rebuilds display values before the
        // description, so area reads current data.
        _desc = _desc.Replace("<<area>>", area);
    }

}
