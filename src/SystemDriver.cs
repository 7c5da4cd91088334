/*
 * Wraps one SystemData that server responses deserialize into. Local save writes only a pushNotice
 * flag of false, and local load reads nothing back.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// サーバーセーブ、ローカルセーブ、ファイルセーブのどれかで扱うシステム情報を保持するドライバー
/// </summary>
[System.Serializable]
public class SystemDriver : AbstractDriver, ILocalSaveDriver, IServerSaveDriver {
	//================================================================================
	// Member
	//================================================================================
	private SystemData										_system = new SystemData();


	public 													SystemDriver() : base(AbstractDriver.DRIVER_TYPE.SERVER_SAVE, AbstractDriver.DRIVER_TYPE.LOCAL_SAVE) {;}

	//============================================================
	// 実装
	//------------------------------
	public string											saveKey { get { return "system"; } }

	//============================================================
	// データ取得
	//------------------------------
	public override List<AbstractData>						getDatas() {
		var ret = new List<AbstractData>();
		if(_system != null)
			ret.Add(_system);
		return ret;
	}

	//============================================================
	// セーブ
	//------------------------------
	public void												updateFromServerSave(object response) {
		// A response that is not a string-keyed dictionary reaches deserializeServerSave as null.
		var responses = (response as Dictionary<string, object>);
		Sys.assert(_system != null, "system is null.");
		_system.deserializeServerSave(responses);
	}

	/// <summary>
	/// Writes pushNotice as false whatever the data holds and leaves the other keys in datas
	/// untouched; this runs only when enumerated.
	/// </summary>
	public IEnumerator										updateToLocalSave(System.Collections.Generic.Dictionary<string, object> datas) {
		//プッシュ通知設定
		datas["pushNotice"] = false;

		yield break;
	}

	/// <summary>
	/// Empty iterator: nothing stored locally is read back.
	/// </summary>
	public IEnumerator										updateFromLocalSave(System.Collections.Generic.Dictionary<string, object> datas) {
		yield break;
	}

	//============================================================
	// メソッド
	//------------------------------
	public SystemData										getData() {
		// Recreates the data if the field was set to null, so callers get an instance.
		if(_system == null) _system = new SystemData();
		return _system;
	}
}
