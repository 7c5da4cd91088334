/*
 * Keeps the progress of one dungeon requirement: up to five current parameter values and an
 * enabled flag from the server, plus two release flags stored only in local save data. Loading
 * server data that marks the requirement disabled clears both release flags. release and
 * releaseInDungeon set the flags independently, and resetReleased clears both.
 */
using System.Collections.Generic;

public class DungeonRequire : AbstractData, ILocalSaveData, IServerSaveData {
    private AbstractMasterDungeonRequire.REQUIRE_TYPE _requireType;
    private bool _isEnabled;
	private bool _isReleased;
    private bool _isDungeonReleased;
	/// <summary>
	/// Fixed at five slots and never resized, so the server list must hold no more than five
	/// entries.
	/// </summary>
	private int[] _currentParams = new int[5];

    public DungeonRequire(AbstractMasterDungeonRequire.REQUIRE_TYPE requireType) {
        Sys.assert(requireType != AbstractMasterDungeonRequire.REQUIRE_TYPE.INVALID, "requireType is invalid.");
        _requireType = requireType;
    }


    public AbstractMasterDungeonRequire.REQUIRE_TYPE requireType { get { return _requireType; } }
	public int[] currentParams { get { return _currentParams; } }
    public bool isEnabled { get { return _isEnabled; } }
	public bool isReleased { get { return _isReleased; } }
    public bool isDungeonReleased { get { return _isDungeonReleased; } }


    public void deserializeServerSave(Dictionary<string, object> data) {
        DataParser.parse<List<object>>(data, "currentParams", delegate(List<object> currentParams) {
            // Zeroing first means a shorter list leaves the trailing slots at 0 rather than at
            // stale values.
            ArrayExtension.Fill<int>(_currentParams, 0);

            int i = 0;
            // The foreach unboxes each element as long, so the entries must be boxed longs; they
            // are then narrowed to int.
            foreach(long param in currentParams) {
                _currentParams[i++] = (int)param;
            }
        });

        DataParser.parse<bool>(data, "isEnabled", delegate(bool isEnabled) {
            _isEnabled = isEnabled;
        });

        // Runs after isEnabled is parsed, so the check uses the freshly loaded value. If the key
        // is absent, the field keeps its earlier value.
        if(!_isEnabled) {
            resetReleased();
        }
    }


    /// <summary>
    /// Writes only the two release flags; the parameters and the enabled flag come from the server.
    /// </summary>
    public void serializeLocalSave(Dictionary<string, object> dstData) {
        dstData["isReleased"] = _isReleased;
        dstData["isDungeonReleased"] = _isDungeonReleased;
    }


    public void deserializeLocalSave(Dictionary<string, object> srcData) {
        DataParser.parse<bool>(srcData, "isReleased", delegate(bool isReleased) {
            _isReleased = isReleased;
        });

        DataParser.parse<bool>(srcData, "isDungeonReleased", delegate(bool isDungeonReleased) {
            _isDungeonReleased = isDungeonReleased;
        });
    }


	public void release() {
		_isReleased = true;
	}


    public void releaseInDungeon() {
        _isDungeonReleased = true;
    }


	public void resetReleased() {
		_isReleased = false;
        _isDungeonReleased = false;
	}
}
