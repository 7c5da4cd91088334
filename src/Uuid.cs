/*
 * Holds this device's local save identity and settings: a generated GUID, the resource version,
 * CRC and app version recorded at the last save, three sound volumes, and skip flags kept in an
 * EnumBit64. Saving reads the resource and volume values live from ResourceManager and
 * SoundManager. Loading stores those values in this object's own fields, so the getters report
 * what was last loaded, not the current manager state.
 */
using System.Collections;
using System.Collections.Generic;
using System;

public class Uuid : AbstractData, ILocalSaveData {
    /// <summary>
    /// REAL_PC_EVENT to MOVE_FEAR_DIALOG take 0 to 3 and RELAX_RESTRICTIONS takes 4; these are the
    /// values setSkip and isSkip pass to EnumBit64.
    /// </summary>
    public enum SKIP_OPTIONS {
        REAL_PC_EVENT,
        REAL_PC_PLAY,
        REAL_PC_COOP_DIALOG,
        MOVE_FEAR_DIALOG,
        // A name the callers use, with a value (a skipOptions bit) of its own.
        RELAX_RESTRICTIONS = 4,
    }

    /// <summary>
    /// Defaults the constructor applies: only REAL_PC_EVENT starts enabled.
    /// </summary>
    static readonly Hashtable OPTION_INIT_VALUES = new Hashtable() {
        {SKIP_OPTIONS.REAL_PC_EVENT, true},
    };

    //=========================================================================
    // 変数(private).
    //=========================================================================
    string _guid = string.Empty;
    int _localResVer = 0;
    uint _localResCrc = 0;
    string _localAppVer = string.Empty;
    float _volumeBGM = 0f;
    float _volumeSE = 0f;
    float _volumeVoice = 0f;
    EnumBit64<SKIP_OPTIONS> _skipOptions = new EnumBit64<SKIP_OPTIONS>();
    //=========================================================================
    // プロパティ(public).
    //=========================================================================
    public bool isValid {
        // False until generateGuid runs or a non-empty guid is loaded, and false again after
        // clearGuid.
        get { return !string.IsNullOrEmpty(_guid); }
    }
    public string guid {
        get { return _guid; }
    }
    public string localAppVer {
        get { return this._localAppVer; }
    }
    public int localResVer {
        get { return this._localResVer; }
    }
    public uint localResCrc {
        get { return this._localResCrc; }
    }
    public float volumeBGM {
        get { return this._volumeBGM; }
    }
    public float volumeSE {
        get { return this._volumeSE; }
    }
    public float volumeVoice {
        get { return this._volumeVoice; }
    }
    //=========================================================================
    // public関数.
    //=========================================================================
    public Uuid() {
        // オプション値の初期化
        foreach (DictionaryEntry entry in OPTION_INIT_VALUES) {
            SKIP_OPTIONS option = (SKIP_OPTIONS)entry.Key;
            bool enable = (bool)entry.Value;
            this.setSkip(option, enable);
        }
    }
    public void serializeLocalSave(Dictionary<string, object> dstData) {
        dstData["guid"] = this._guid;
        // The app version is written as a fixed literal, which localAppVer returns after the next
        // load.
        dstData["appVer"] = "1.2.3";
        var resourceManager = SingletonBaseWithGameObject<ResourceManager>.getInstance();
        dstData["resInfoVer"] = resourceManager.resInfoVer;
        dstData["resInfoCrc"] = resourceManager.resInfoCrc;
        var soundManager = SingletonBaseWithGameObject<SoundManager>.getInstance();
        dstData["volBGM"] = soundManager.volumeBGM;
        dstData["volSE"] = soundManager.volumeSE;
        dstData["volVo"] = soundManager.volumeVo;
        dstData["skipOptions"] = this._skipOptions.bits;
    }
    public void deserializeLocalSave(Dictionary<string, object> srcData) {
        DataParser.parse<string>(srcData, "guid", id => { this._guid = id; });
        DataParser.parse<string>(srcData, "appVer", ver => { this._localAppVer = ver; });
        DataParser.parse<int>(srcData, "resInfoVer", ver => { this._localResVer = ver; });
        DataParser.parse<uint>(srcData, "resInfoCrc", crc => { this._localResCrc = crc; });
        DataParser.parse<float>(srcData, "volBGM", v => { this._volumeBGM = v; });
        DataParser.parse<float>(srcData, "volSE", v => { this._volumeSE = v; });
        DataParser.parse<float>(srcData, "volVo", v => { this._volumeVoice = v; });
        // The saved bits replace the whole flag set, so whatever was saved overwrites the
        // constructor's REAL_PC_EVENT default, even when that bit is clear.
        DataParser.parse<System.UInt64>(srcData, "skipOptions", v => { this._skipOptions = new EnumBit64<SKIP_OPTIONS>(v); });
    }
    public void generateGuid() {
        // NewGuid yields a random 36-character string of hyphen-joined hex groups, so isValid
        // becomes true.
        this._guid = Guid.NewGuid().ToString();
    }
    public void clearGuid() {
        this._guid = string.Empty;
    }
    public void setSkip(SKIP_OPTIONS option, bool enable) {
        if (enable) {
            this._skipOptions.up(option);
        } else {
            this._skipOptions.drop(option);
        }
    }
    public bool isSkip(SKIP_OPTIONS option) {
        return this._skipOptions.isUp(option);
    }
}
