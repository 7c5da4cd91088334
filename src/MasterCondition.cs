/*
 * Reads one condition's master settings from a CSV header row and data row: its condition type, a
 * set of enable triggers and an elapsed-turn trigger. The constructor sets the type,
 * deserializeMaster may overwrite it from the row, and the getters expose the parsed values
 * afterward.
 */
using UnityEngine;

public class MasterCondition : AbstractData, IMasterData {
    public enum ELAPSED_TURN_TRIGGER {
        TURN_START,
        TURN_END,
        START_ACTION,
    }
    public enum ENABLE_TRIGGER {
        START_ACTION,
        END_ACTION,
        MOVE,
        HOSTILE_INTERFERENCE,
    }
    AbstractUnit.CONDITION _type;
    ELAPSED_TURN_TRIGGER _elapsedTurnTrigger;
    EnumBit32<ENABLE_TRIGGER> _enableTriggers = new EnumBit32<ENABLE_TRIGGER>();
    public AbstractUnit.CONDITION type {
        get {
            return this._type;
        }
    }
    public EnumBit32<ENABLE_TRIGGER> enableTriggers {
        get {
            return this._enableTriggers;
        }
    }
    public ELAPSED_TURN_TRIGGER elapsedTurnTrigger {
        get {
            return this._elapsedTurnTrigger;
        }
    }
    public MasterCondition(AbstractUnit.CONDITION type) {
        this._type = type;
    }
    public void deserializeMaster(CSVObj.Row header, CSVObj.Row data) {
        Sys.assert(header != null, "header is null.");
        Sys.assert(data   != null, "data is null.");
        HeaderCSVObj.find(header, data, "type", delegate(string type) {
            this._type = (AbstractUnit.CONDITION)(uint.Parse(type));
        });
        // Columns are read as enable_trigger0, enable_trigger1 and so on, and the first empty one
        // ends the loop; with enable_trigger0 and enable_trigger1 filled and enable_trigger2
        // blank, two trigger bits are raised and no later columns are read.
        int count = 0;
        while (true) {
            string enableTrigger = HeaderCSVObj.find(header, data, "enable_trigger" + count);
            if (string.IsNullOrEmpty(enableTrigger)) {
                break;
            }
            this._enableTriggers.up((MasterCondition.ENABLE_TRIGGER)(uint.Parse(enableTrigger)));
            count++;
        }
        HeaderCSVObj.find(header, data, "elapsed_trigger", delegate(string elapsedTurnTrigger) {
            this._elapsedTurnTrigger = (ELAPSED_TURN_TRIGGER)(uint.Parse(elapsedTurnTrigger));
        });
    }
}
