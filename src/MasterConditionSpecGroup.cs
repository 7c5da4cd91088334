/*
 * Keeps the icon to show for each buff or debuff condition type, plus a description, read from CSV
 * rows of one group. Rows name the type and icon by enum member name, parsed with Enum.Parse, and
 * get maps a type back to its icon or NONE.
 */
using UnityEngine;
using System.Collections;

public class MasterConditionSpecGroup : IMasterData {
    uint _groupId;
    string _desc;
    Hashtable _icons = new Hashtable();
    public virtual string desc {
        get {
            return this._desc;
        }
    }
    public MasterConditionSpecGroup(uint groupId) {
        this._groupId = groupId;
    }
    public void deserializeMaster(CSVObj.Row header, CSVObj.Row data) {
        Sys.assert(header != null, "header is null.");
        Sys.assert(data   != null, "data is null.");
        AbstractUnit.CONDITION_TYPE type = AbstractUnit.CONDITION_TYPE.BUFF;
        CockpitIconDungeonPoint.ICON_TYPE icon = CockpitIconDungeonPoint.ICON_TYPE.NONE;
        HeaderCSVObj.find(header, data, "type", delegate(string t) {
            type = (AbstractUnit.CONDITION_TYPE)System.Enum.Parse(typeof(AbstractUnit.CONDITION_TYPE), t);
        });
        HeaderCSVObj.find(header, data, "icon", delegate(string i) {
            icon = (CockpitIconDungeonPoint.ICON_TYPE)System.Enum.Parse(typeof(CockpitIconDungeonPoint.ICON_TYPE), i);
        });
        HeaderCSVObj.find(header, data, "desc", delegate(string desc) {
            this._desc = desc;
        });

        // The first row for a type keeps its icon and later rows for that type are ignored, while
        // desc is overwritten by every row; missing type or icon columns fall back to BUFF and
        // NONE.
        if (_icons.ContainsKey(type)) {
            return;
        }
        _icons.Add(type, icon);
    }
    public CockpitIconDungeonPoint.ICON_TYPE get(AbstractUnit.CONDITION_TYPE type) {
        if (!_icons.ContainsKey(type)) {
            return CockpitIconDungeonPoint.ICON_TYPE.NONE;
        }
        return (CockpitIconDungeonPoint.ICON_TYPE)_icons[type];
    }
}
