/*
 * Tracks the live state of one dungeon event on top of its master record: an enabled flag, an
 * absolute time limit, and an extension pair of incidence and expiry time. Server save data fills
 * these fields. A non-empty eventParam JSON string is passed to the virtual updateFromEventParam
 * so subclasses can read their own parameters. setTimeLimit and setExtParam turn relative
 * durations into absolute timestamps from TimeManager. isTimeLimit, isExtTimeLimit and label
 * compare those timestamps with the current time.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using NodeDictionary = System.Collections.Generic.Dictionary<string, object>;

public abstract class AbstractDungeonEvent : AbstractData, IDungeonPointIconInfo, IServerSaveData {
	/// <summary>
	/// Zero means unlimited: isTimeLimit, isExtTimeLimit, label, setTimeLimit and setExtParam all
	/// treat a stored limit of 0 as never expiring.
	/// </summary>
	public const uint NO_TURN_LIMIT = 0u;
	public const uint NO_TIME_LIMIT = 0u;


	public struct ExtensionParam {
		public uint incidence;	// 発生率
		public uint limitTime;	// 期限
	}


	protected AbstractMasterDungeonEvent _m;
	protected uint _timeLimit;
	protected bool _isEnabled = true;
    private ExtensionParam _extParam = new ExtensionParam();


    public AbstractDungeonEvent(AbstractMasterDungeonEvent master) {
        Sys.assert(master != null, "master is null.");
        _m = master;
        initExtParam();
    }


    #region プロパティ
    public AbstractMasterDungeonEvent m { get { return _m; } }
    public virtual Vector3 offsetPos { get { return Vector3.zero; } }
    public bool isEnabled { get { return _isEnabled; } }
	public ExtensionParam extParam { get { return _extParam; } }
	public uint timeLimit { get { return _timeLimit; } }
	/// <summary>
	/// Expires once the clock reaches the stored timestamp. With _timeLimit 1060 this is false at
	/// 1059 and true from 1060 on.
	/// </summary>
	public bool isTimeLimit { get { return _timeLimit == 0u ? false : _timeLimit <= TimeManager.getInstance().nowTs(); } }
	public bool isExtTimeLimit { get { return _extParam.limitTime == 0u ? false : _extParam.limitTime <= TimeManager.getInstance().nowTs(); } }
	public abstract CockpitIconDungeonPoint.ICON_TYPE iconType { get; }
	public virtual CockpitIconDungeonPoint.LEFT_BOTTOM_ICON leftBottomIcon { get { return CockpitIconDungeonPoint.LEFT_BOTTOM_ICON.NONE; } }
	public virtual CockpitIconDungeonPoint.RIGHT_TOP_ICON rightTopIcon { get { return CockpitIconDungeonPoint.RIGHT_TOP_ICON.NONE; } }
	public CockpitIconDungeonPoint.CENTER_BOTTOM_ICON centerBottomIcon { get { return CockpitIconDungeonPoint.CENTER_BOTTOM_ICON.NONE; } }
	public abstract CockpitIconDungeonPoint.FRAME_TYPE frameType { get; }
	public string label {
		get {
			uint remain = 0u;
			uint now = TimeManager.getInstance().nowTs();

			// A positive incidence makes the extension expiry the source of the countdown, and
			// _timeLimit is then ignored. The chosen limit alone decides the empty-string result,
			// even if the other limit is set.
			if(_extParam.incidence > 0u) {
				if(_extParam.limitTime == 0u) {
					return string.Empty;
				}

				// Clamping before subtracting keeps the uint from wrapping once the limit has
				// passed. For example, limit 1000 at now 1005 gives remain 0, which shows "00:00".
				remain = (_extParam.limitTime > now) ? (_extParam.limitTime - now) : 0u;
			} else {
				if(_timeLimit == 0u) {
					return string.Empty;
				}

				remain = (_timeLimit > now) ? (_timeLimit - now) : 0u;
			}

			// Formats the remaining seconds as two-digit minutes and seconds, so remain 125
			// becomes "02:05".
			TimeSpan fromNow = new TimeSpan(0, 0, (int)remain);

			StringBuilder ret = new StringBuilder();
			ret.AppendFormat("{0:D2}:", fromNow.Minutes);
			ret.AppendFormat("{0:D2}", fromNow.Seconds);
			return ret.ToString();
		}
	}
    public abstract bool buff { get; }
    public abstract bool debuff { get; }
    #endregion


    #region デシリアライズ
    public virtual void deserializeServerSave(NodeDictionary data) {
		DataParser.parse<bool>(data, "eventEnabled", delegate(bool isEnabled) {
			_isEnabled = isEnabled;
		});

        DataParser.parse<uint>(data, "eventLimit", delegate(uint timeLimit) {
			_timeLimit = timeLimit;
		});

        DataParser.parse<string>(data, "eventParam", delegate(string eventParam) {
			if(string.IsNullOrEmpty(eventParam)) {
				return;
			}

            // The JSON must decode to an object; an array or scalar fails the cast and trips the
            // assertion before subclasses see it.
            NodeDictionary eventParamDic = MiniJSON.Json.Deserialize(eventParam) as NodeDictionary;
            Sys.assert(eventParamDic != null, "eventParam deserialize failed.");
			updateFromEventParam(eventParamDic);
		});

		DataParser.parse<uint>(data, "eventExtensionIncidence", delegate(uint incidence) {
			_extParam.incidence = incidence;
		});

		DataParser.parse<uint>(data, "eventExtensionLimit", delegate(uint limitTime) {
			_extParam.limitTime = limitTime;
		});
	}

    public virtual void updateFromEventParam(NodeDictionary eventParam) {
	}
	#endregion


	/// <summary>
	/// Incidence is capped at 100. A non-zero duration becomes an absolute expiry, so (150, 30) at
	/// now 1000 stores incidence 100 and limitTime 1030, while a duration of 0 stays 0 and means no
	/// expiry.
	/// </summary>
	public void setExtParam(uint incidence, uint effectTime) {
		if(incidence > 100u) {
			incidence = 100u;
		}

		if(effectTime != 0u) {
			effectTime = effectTime + TimeManager.getInstance().nowTs();
		}

		_extParam.incidence = incidence;
		_extParam.limitTime = effectTime;
	}


	public void setTimeLimit(uint time) {
		_timeLimit = (time == 0u) ? 0u : (TimeManager.getInstance().nowTs() + time);
	}


    /// <summary>
    /// Besides clearing the enabled flag, this zeroes the extension pair, so label falls back to
    /// _timeLimit afterwards.
    /// </summary>
    public void disable() {
        _isEnabled = false;
		initExtParam();
    }


	private void initExtParam() {
		_extParam.incidence = 0u;
		_extParam.limitTime = 0u;
	}
}
