/*
 * Reads a trap's status condition and its numeric values from the event's JSON parameters,
 * overriding the hook that the base class calls during server deserialization.
 */
using System.Collections.Generic;
using NodeDictionary = System.Collections.Generic.Dictionary<string, object>;

public abstract class AbstractDungeonEventTrap : AbstractDungeonEvent {
    protected AbstractMasterDungeonEvent.EVENT_ID _eventId;
    protected AbstractUnit.CONDITION _condition;
    protected uint[] _values;

    public AbstractDungeonEventTrap(AbstractMasterDungeonEvent master, AbstractMasterDungeonEvent.EVENT_ID eventID) : base(master) {
        _eventId = eventID;
    }

    #region プロパティ
    public AbstractUnit.CONDITION condition { get { return _condition; } }
    public uint[] values { get { return _values; } }
    #endregion

    #region デシリアライズ
    public override void updateFromEventParam(NodeDictionary eventParam) {
        _condition = (AbstractUnit.CONDITION)DataParser.parse<uint>(eventParam, "condition");

        List<uint> values = new List<uint>();
        // The number of values read comes from the condition, not from the list, so the list must
        // hold at least that many entries, and unboxing requires each one to be a boxed long
        // before it is narrowed to uint.
        List<object> eventValues = DataParser.parse<List<object>>(eventParam, "values");
        int length = AbstractUnit.getConditionValuesLength(_condition);
        for(int i = 0; i < length; i++) {
            long val = (long)eventValues[i];
            values.Add((uint)val);
        }

        _values = values.ToArray();
    }
    #endregion
}
