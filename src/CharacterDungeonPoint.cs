/*
 * Tracks the live state of one dungeon point built from a DungeonPoint: a 32-bit attribute set, an
 * optional event, a found flag and a timed-open window. Server save data replaces the attribute
 * bits and creates or refreshes the event. Local save data carries the open window's start and end
 * as strings. isLimitOpen and getLimitOpenRate compare that window with the TimeManager clock, so
 * they give meaningful answers only after setLimitTime or deserializeLocalSave has filled it. The
 * remaining flags are read from the attribute bits or from the event's master data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class CharacterDungeonPoint:AbstractData, ILocalSaveData, IServerSaveData {
    private DungeonPoint _data = null;
    private EnumBit32<DungeonPointAttr.TYPE> _attrBits = null;
    private AbstractDungeonEvent _eve = null;
    private bool _isFoundByRealPC = false;
    /// <summary>
    /// Left at MinValue, the window reads as closed: isLimitOpen is false and getLimitOpenRate
    /// returns 0.
    /// </summary>
    private DateTime _limitOpenStartTime = DateTime.MinValue;
    private DateTime _limitOpenEndTime = DateTime.MinValue;

    public DungeonPoint data {
        get {
            return _data;
        }
    }

    public EnumBit32<DungeonPointAttr.TYPE> attrBits {
        get {
            return _attrBits;
        }
    }

    public AbstractDungeonEvent eve {
        get {
            return _eve;
        }
    }

    public bool isFoundByRealPC {
        get {
            return _isFoundByRealPC;
        } 
        set {
            _isFoundByRealPC = value;
        }
    }

    public DateTime limitOpenEndTime {
        get {
            return _limitOpenEndTime;
        }
    }

    public bool isLimitOpen {
        get {
            // The test is strictly before, so at exactly the end time the point already counts as
            // closed.
            return SingletonBaseWithGameObject<TimeManager>.getInstance().now() < _limitOpenEndTime;
        }
    }

    public bool isExistsEvent {
        get {
            // An event object whose master id is NONE counts as no event.
            return _eve != null && _eve.m.eventId != AbstractMasterDungeonEvent.EVENT_ID.NONE;
        }
    }

    public bool isEnabledEvent {
        get {
            return isExistsEvent && _eve.isEnabled;
        }
    }

    public bool isExistsTrap {
        get {
            return isExistsEvent && AbstractMasterDungeonEvent.TRAP_ID_BITS.isUp(_eve.m.eventId);
        }
    }

    public bool isExistsNoTrap {
        get {
            // This is the complement of isExistsTrap only among existing events; with no event,
            // both are false.
            return isExistsEvent && AbstractMasterDungeonEvent.TRAP_ID_BITS.isUp(_eve.m.eventId) == false;
        }
    }

    public bool isExistsTreasure {
        get {
            return isExistsEvent && _eve.m.eventId == AbstractMasterDungeonEvent.EVENT_ID.TREASURE_BOX;
        }
    }

    public bool isForceOpen {
        get {
            return _attrBits.isUp(DungeonPointAttr.TYPE.FORCE_OPEN);
        }
        set {
            if (value) {
                _attrBits.up(DungeonPointAttr.TYPE.FORCE_OPEN);
            } else {
                _attrBits.drop(DungeonPointAttr.TYPE.FORCE_OPEN);
            }
        }
    }

    /// <summary>
    /// このポイントは鍵がかかっているか?
    /// </summary>
    public bool isLocked {
        get {
            // True as soon as any listed lock type is set; an empty lock list gives false.
            foreach (var a in DungeonPointAttr.LOCK_ATTR) {
                if (isUpAttr(a)) {
                    return true;
                }
            }
            return false;
        }
    }

    public bool isEliminatorBan {
        get {
            return _attrBits.isUp(DungeonPointAttr.TYPE.ELIMINATOR_BAN);
        }
        set {
            if (value) {
                _attrBits.up(DungeonPointAttr.TYPE.ELIMINATOR_BAN);
            } else {
                _attrBits.drop(DungeonPointAttr.TYPE.ELIMINATOR_BAN);
            }
        }
    }

    /// <summary>
    /// このポイントは（メイン宝箱おとり）でしょうか？
    /// </summary>
    public bool isTrail {
        get {
            return _attrBits.isUp(DungeonPointAttr.TYPE.TRAIL);
        }
        set {
            if (value) {
                _attrBits.up(DungeonPointAttr.TYPE.TRAIL);
            } else {
                _attrBits.drop(DungeonPointAttr.TYPE.TRAIL);
            }
        }
    }

    public CharacterDungeonPoint(DungeonPoint data) {
        // Checked first because init reads data.defaultAttrBits.
        Sys.assert(data != null, "data is null.");
        _data = data;
        init();
    }

    public void deserializeServerSave(Dictionary<string, object> data) {
        DataManager dm = SingletonBase<DataManager>.getInstance();
        DataParser.parse<uint>(data, "attr", delegate(uint attr) {
            // The server value replaces the whole bit set; it is not merged with the current bits.
            _attrBits = new EnumBit32<DungeonPointAttr.TYPE>(attr);
        });
        DataParser.parse<uint>(data, "eventId", delegate(uint id) {
            var eid = (AbstractMasterDungeonEvent.EVENT_ID)(int)id;
            if (eid == AbstractMasterDungeonEvent.EVENT_ID.NONE) {
                // A NONE id from the server drops the event entirely.
                clearEvent();
                return;
            }
            // A current event with the same id is kept and refreshed in place. Otherwise a new one
            // is built from the master entry and "eventValues".
            if (_eve == null || _eve.m.eventId != eid) {
                var m = dm.masterDungeonEvent.get(id);
                var tmp = DataParser.parse<List<object>>(data, "eventValues");
                var eveValues = new List<uint>();
                foreach (var t in tmp) {
                    // The values arrive boxed as long, so they are unboxed to long before
                    // narrowing to uint; casting the boxed value straight to uint would throw
                    // InvalidCastException.
                    eveValues.Add((uint)(long)t);
                }
                _eve = DungeonEventFactory.create(m, eveValues.ToArray());
            }
            // The event then reads its own state from the same dictionary, whether it was reused
            // or just created.
            _eve.deserializeServerSave(data);
        });
    }

    public void serializeLocalSave(Dictionary<string, object> dstData) {
        dstData["limitOpenStartTime"] = _limitOpenStartTime.ToLongTimeString();
        dstData["limitOpenEndTime"] = _limitOpenEndTime.ToLongTimeString();
    }

    public void deserializeLocalSave(Dictionary<string, object> srcData) {
        DataParser.parse<string>(srcData, "limitOpenStartTime", delegate(string saveValue) {
            // Both times are parsed through TimeManager, so they must be in a form its parse
            // accepts.
            _limitOpenStartTime = SingletonBaseWithGameObject<TimeManager>.getInstance().parse(saveValue);
        });
        DataParser.parse<string>(srcData, "limitOpenEndTime", delegate(string saveValue) {
            _limitOpenEndTime = SingletonBaseWithGameObject<TimeManager>.getInstance().parse(saveValue);
        });
    }
    
    public void addAttr(params DungeonPointAttr.TYPE[] attrs) {
        foreach (var a in attrs) {
            _attrBits.up(a);
        }
    }
    public void removeAttr(params DungeonPointAttr.TYPE[] attrs) {
        foreach (var a in attrs) {
            _attrBits.drop(a);
        }
    }
    public bool isUpAttr(DungeonPointAttr.TYPE attr) {
        return _attrBits.isUp(attr);
    }

    /// <summary>
    /// No checks are made; passing null has the same effect as clearEvent.
    /// </summary>
    public void setEvent(AbstractDungeonEvent eve) {
        _eve = eve;
    }

    public void clearEvent() {
        _eve = null;
    }

    public void setLimitTime(DateTime limitOpenEndTime) {
        // An end earlier than the current one is ignored, so the window can only grow. For
        // example, with the current end at 12:00, a call with 11:30 is dropped, while a call with
        // 12:30 resets the start to now.
        if (limitOpenEndTime < _limitOpenEndTime) {
            return; // 短く出来ない？
        }
        _limitOpenStartTime = SingletonBaseWithGameObject<TimeManager>.getInstance().now();
        _limitOpenEndTime = limitOpenEndTime;
    }

    public float getLimitOpenRate() {
        TimeSpan elapsed = SingletonBaseWithGameObject<TimeManager>.getInstance().now() - _limitOpenStartTime;
        TimeSpan total = _limitOpenEndTime - _limitOpenStartTime;
        // A window of zero or negative length returns 0 instead of dividing by zero. This includes
        // the unset case where both times are MinValue.
        if (total.TotalSeconds <= 0.0) {
            return 0f;
        }
        // The rate falls from 1 at the start to 0 at the end, and it is not clamped. For example,
        // with start 10:00, end 10:10 and now 10:05, elapsed is 300 s and total is 600 s, giving
        // 0.5. After the end the rate goes negative.
        float rate = 1f - (float)elapsed.TotalSeconds / (float)total.TotalSeconds;
        return rate;
    }
    
    private void init() {
        _attrBits = new EnumBit32<DungeonPointAttr.TYPE>(_data.defaultAttrBits.bits); // 必ずしもdefaultAttrなわけではない。サーバー同期される。
    }
}
