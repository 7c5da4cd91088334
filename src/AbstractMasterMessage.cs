/*
 * Base for master-data message rows: deserializeMaster copies named CSV columns into private
 * fields that callers read through getters, and derived classes may override it to read more
 * columns.
 */
using UnityEngine;

public abstract class AbstractMasterMessage : AbstractData, IMasterData {
    /// <summary>
    /// Equals the default of _messageId, so a message whose messageId was never set compares equal
    /// to it.
    /// </summary>
    public static uint INVALID_MESSAGE_ID = 0;

    uint _messageId = 0;
    uint _pageNo = 0;
    string _message = string.Empty;
    float _volumeRateBGM = 1.0f;
    bool _animFaceImage = false;

    protected AbstractMasterMessage() {
    }

    public uint messageId {
        get { return this._messageId; }
    }
    public uint pageNo {
        get { return this._pageNo; }
    }
    public string message {
        get { return this._message; }
    }
    public float volumeRateBGM {
        get { return this._volumeRateBGM; }
    }
    public bool animFaceImage {
        get { return this._animFaceImage; }
    }

    public virtual void deserializeMaster(CSVObj.Row header, CSVObj.Row data) {
        HeaderCSVObj.find(header, data, "messageId"     , v => { this._messageId   = uint.Parse(v); });
        HeaderCSVObj.find(header, data, "pageNo"        , v => { this._pageNo      = uint.Parse(v); });
        HeaderCSVObj.find(header, data, "message"       , v => { this._message     = v; });
        // InvariantCulture makes "0.5" parse as 0.5 on every device, whatever the decimal mark of
        // its locale.
        HeaderCSVObj.find(header, data, "volumeRateBGM" , v => { this._volumeRateBGM = float.Parse(v, System.Globalization.CultureInfo.InvariantCulture); });
        HeaderCSVObj.find(header, data, "animFaceImage" , v => { this._animFaceImage = bool.Parse(v); });
    }
}
