/*
 * Represents one news item whose fields come from server data through deserializeServerSave, while
 * only the read flag goes to and from local save storage. The id is fixed at construction and must
 * not be 0. Start and end times are converted by TimeManager. A message that arrives empty leaves
 * any earlier message in place, and isDownloaded reports whether one is held.
 */
using System;
using System.Collections.Generic;

public class News : AbstractData, ILocalSaveData {
    public const uint INVALID_NEWS_ID = 0;

    /// <summary>
    /// Primary values run from INVALID = 0 to ETCETERA = 10; NOTICE_PR and NOTICE_NEWS take 11 and
    /// 12, and the other NOTICE names share values, so NOTICE_TROUBLE equals FAILURE, which is 7.
    /// </summary>
    public enum CATEGORY_ID {
        INVALID,
        IMPORTANT,
        UPDATE,
        CLOSE,
        MAINTENANCE,
        RESTORATION,
        CAMPAIGN,
        FAILURE,
        EVENT,
        DEFAULT,
        ETCETERA,
        // Names the callers use: values of their own, then other names of the values above.
        NOTICE_PR = 11,
        NOTICE_NEWS = 12,
        NOTICE_MAINTENANCE = MAINTENANCE,
        NOTICE_GLOBAL = IMPORTANT,
        NOTICE_INFORMATION = DEFAULT,
        NOTICE_TROUBLE = FAILURE,
        NOTICE_GENERIC = ETCETERA,
        NOTICE_CAMPAIGN = CAMPAIGN,
        NOTICE_EVENT = EVENT,
        NOTICE_UPDATE = UPDATE,
    }

	//=========================================================================
	// 変数(private).
	//=========================================================================
	uint _newsId = 0;
    CATEGORY_ID _categoryId = CATEGORY_ID.INVALID;
    /// <summary>
    /// Both times stay at DateTime.MaxValue until deserializeServerSave parses one.
    /// </summary>
    DateTime _startTime = DateTime.MaxValue;
    DateTime _endTime = DateTime.MaxValue;
    string _title;
    string _message;
    bool _isRead = false;
    bool _isFeature = false;
    //=========================================================================
    // プロパティ(public).
    //=========================================================================
    public News(uint newsId) {
        Sys.assert(INVALID_NEWS_ID != newsId, "newsId is invalid.");
        this._newsId = newsId;
    }
    public uint newsId { get { return _newsId; } }
    public CATEGORY_ID categoryId { get { return _categoryId; } }
    public DateTime startTime { get { return _startTime; } }
    public DateTime endTime { get { return _endTime; } }
    public string title { get { return _title; } }
    public string message { get { return _message; } }
    /// <summary>
    /// True once any non-empty message has been stored; a server payload with only a title leaves
    /// it false.
    /// </summary>
    public bool isDownloaded { get { return !string.IsNullOrEmpty(_message); } }
    public bool isRead {
        get { return _isRead; }
        set { _isRead = value; }
    }
    public bool isFeature { get { return _isFeature; } }
    
    public void deserializeServerSave(Dictionary<string, object> srcData) {
        // The uint is cast without a range check, so a server value such as 20 becomes a
        // CATEGORY_ID that has no declared name.
        DataParser.parse<uint>(srcData, "categoryId", categoryId => { this._categoryId = (CATEGORY_ID)categoryId; });
        DataParser.parse<string>(srcData, "startTime", startTime => { this._startTime = SingletonBaseWithGameObject<TimeManager>.getInstance().parse(startTime); });
        DataParser.parse<string>(srcData, "endTime", endTime => { this._endTime = SingletonBaseWithGameObject<TimeManager>.getInstance().parse(endTime); });
        DataParser.parse<string>(srcData, "title", title => { this._title = title; });
        DataParser.parse<string>(srcData, "message", message => {
            if (!string.IsNullOrEmpty(message)) {
                this._message = message;
            }
        });
        // Any positive number counts as featured: 2 gives true, and 0 gives false.
        DataParser.parse<uint>(srcData, "feature", feature => { this._isFeature = 0 < feature; });
    }
#region ILocalSaveData
	//=========================================================================
	// public関数.
	//=========================================================================
    public void serializeLocalSave(Dictionary<string, object> dstData) {
        // Only isRead is saved locally; every other field is rebuilt from server data.
        dstData["isRead"] = _isRead;
    }
    public void deserializeLocalSave(Dictionary<string, object> data) {
        DataParser.parse<bool>(data, "isRead", isRead => {
            _isRead = isRead;
        });
    }
#endregion // ILocalSaveData
}
