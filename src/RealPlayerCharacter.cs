/*
 * Tracks the player character's dungeon state by replaying action logs: each log's snapshot resets
 * level, hp, position, conditions and attributes, then its delta adjusts them. Opened point ids
 * are kept per map under a key built from the dungeon, floor and group ids, and move deltas add
 * their route to the current map's list and place the character at the route's end. calcDefence
 * reads the DOWN_DAMAGE condition that these logs set.
 */
using UnityEngine;
using System.Collections.Generic;

public class RealPlayerCharacter : AbstractCharacter {
    const string OPENED_POINT_IDS_KEY_SEPARATOR = "-";
    uint _reflectedActionLogId = 0;
    Dictionary<string, List<uint> > _openedPointIds = new Dictionary<string, List<uint> >();
    public List<uint> openedPointIds {
        get {
            // Key example: dungeon 3, floor 2, group 1 gives "3-2-1". A new empty list is stored
            // on first access so additions made through the returned list persist.
            string mapId =
                this.dungeon.dungeonId + OPENED_POINT_IDS_KEY_SEPARATOR +
                this.dungeon.floorId   + OPENED_POINT_IDS_KEY_SEPARATOR +
                this.dungeon.groupId;
            if (this._openedPointIds.ContainsKey(mapId)) {
                return this._openedPointIds[mapId];
            }
            List<uint> array = new List<uint>();
            this._openedPointIds.Add(mapId, array);
            return array;
        }
    }
    public Dictionary<string, List<uint> > openedPointIdsDic {
        get {
            return this._openedPointIds;
        }
        set {
            this._openedPointIds = value;
        }
    }
    public RealPlayerCharacter(uint characterId) : base(characterId) {
    }
    public override uint calcDefence() {
        if (!this.isCondition(AbstractUnit.CONDITION.DOWN_DAMAGE)) {
            return 0;
        }
        AbstractUnit.ConditionParam downDamageParams = this.getConditionParam(AbstractUnit.CONDITION.DOWN_DAMAGE);
        return downDamageParams.downDamageValue;
    }
    public virtual void updateByActionLogBeforeData(DungeonActionLog.Snapshot data) {
        if (data == null) {
            return;
        }
        MasterPlayerDriver master = DataManager.getInstance().masterPlayer;
        // Level is derived from the snapshot's exp through the player master table, and conditions
        // and attributes are replaced wholesale by the snapshot's collections.
        uint level = master.getLevelByExp(data.exp).level;
        this.setLevel(level);
        this._hp = data.hp;
        this.dungeon.pointId = data.pointId;
        this._conditions = data.conditions;
        this._tmpAttrTolerance = data.attrs;
    }
    public void updateByActionLog(DungeonActionLog data) {
        if (data == null) {
            return;
        }
        // Logs are applied at most once and in rising id order: a log whose id is not above the
        // last applied one is ignored, so replaying the same log leaves state unchanged.
        if (this._reflectedActionLogId >= data.logId) {
            return;
        }
        this._reflectedActionLogId = data.logId;
        this.updateByActionLogBeforeData(data.snapshot);
        DungeonActionLog.DeltaData deltaData = data.deltaData;
        if (deltaData != null) {
            MasterPlayerDriver master = DataManager.getInstance().masterPlayer;
            // The delta is added to the snapshot's exp and clamped at 0, so snapshot exp 50 with
            // delta -80 gives 0, and level is recomputed from the result.
            uint exp = (uint)Mathf.Max(0, (int)data.snapshot.exp + deltaData.exp);
            uint level = master.getLevelByExp(exp).level;
            this.setLevel(level);
            // hp here already holds the snapshot's hp, so the delta applies to it; hp 30 with
            // delta -45 clamps to 0.
            this._hp = (uint)Mathf.Max((int)this._hp + deltaData.hp, 0);
            if (deltaData.enabledConditions != null) {
                foreach (KeyValuePair<AbstractUnit.CONDITION, AbstractUnit.ConditionParam> item in deltaData.enabledConditions) {
                    AbstractUnit.CONDITION condition = item.Key;
                    AbstractUnit.ConditionParam conditionParams = item.Value;
                    // Enabled conditions replace any existing params for the same condition;
                    // disabled ones are removed if present.
                    if (!this._conditions.ContainsKey(condition)) {
                        this._conditions.Add(condition, conditionParams);
                    } else {
                        this._conditions[condition] = conditionParams;
                    }
                }
            }
            if (deltaData.disabledConditions != null) {
                foreach (AbstractUnit.CONDITION condition in deltaData.disabledConditions) {
                    if (this._conditions.ContainsKey(condition)) {
                        this._conditions.Remove(condition);
                    }
                }
            }
            if (deltaData.enabledAttrs != null) {
                foreach (KeyValuePair<BattleAttr.ATTR, AbstractUnit.AttrParam> item in deltaData.enabledAttrs) {
                    BattleAttr.ATTR attr = item.Key;
                    AbstractUnit.AttrParam attrParams = item.Value;
                    if (!this._tmpAttrTolerance.ContainsKey(attr)) {
                        this._tmpAttrTolerance.Add(attr, attrParams);
                    } else {
                        this._tmpAttrTolerance[attr] = attrParams;
                    }
                }
            }
            if (deltaData.disabledAttrs != null) {
                foreach (BattleAttr.ATTR attr in deltaData.disabledAttrs) {
                    this._tmpAttrTolerance.Remove(attr);
                }
            }
            // Only MOVE deltas get extra handling; other types change just the fields above.
            switch (deltaData.type) {
                case DungeonActionLog.DeltaData.TYPE.MOVE:
                    this.updateByActionLogByMoveOption(deltaData.getOption<DungeonActionLog.DeltaData.MoveOption>());
                    break;
            }
        }
    }
    void updateByActionLogByMoveOption(DungeonActionLog.DeltaData.MoveOption option) {
        if (option == null) {
            return;
        }
        List<uint> moveRoute = option.moveRoute;
        if (moveRoute.Count <= 0) {
            return;
        }
        // Route points are added to the current map's opened list in route order, skipping ones
        // already present, and the character ends on the route's last point; an empty route keeps
        // the snapshot's position.
        List<uint> openedPointIds = this.openedPointIds;
        moveRoute.ForEach((pointId) => {
            if (openedPointIds.Contains(pointId)) {
                return;
            }
            openedPointIds.Add(pointId);
        });
        this.dungeon.pointId = moveRoute.Last();
    }
}
