/*
 * Keeps one Uuid that is saved to and restored from local save only, under the saveKey "uuid".
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ローカルセーブ、ファイルセーブのどちらかで扱うユーザー情報を保持するドライバー
/// </summary>
[System.Serializable]
public class UuidDriver : AbstractDriver, ILocalSaveDriver {
	//================================================================================
	// Member
	//================================================================================
	private Uuid									_uuid = new Uuid();


	public 											UuidDriver() : base(AbstractDriver.DRIVER_TYPE.LOCAL_SAVE) {;}

	//============================================================
	// 実装
	//------------------------------
	public string									saveKey { get { return "uuid"; } }

	//============================================================
	// データ取得
	//------------------------------
	public Uuid										uuid { get { return _uuid; } }

	public override List<AbstractData>				getDatas() {
		var ret = new List<AbstractData>();
		if(_uuid != null)
			ret.Add(_uuid);
		return ret;
	}


	//============================================================
	// セーブ
	//------------------------------
	public IEnumerator								updateToLocalSave(System.Collections.Generic.Dictionary<string, object> datas) {
		// With no Uuid nothing is written. datas itself is passed, not a nested dictionary as
		// NewsDriver builds for each entry. This runs only when enumerated.
		if(_uuid == null)
			yield break;

		//データ更新
		_uuid.serializeLocalSave(datas);
	}

	/// <summary>
	/// The assertion and the read from datas both run on the first MoveNext, not when this method
	/// is called.
	/// </summary>
	public IEnumerator								updateFromLocalSave(System.Collections.Generic.Dictionary<string, object> datas) {
		Sys.assert(_uuid != null, "uuid is null.");

		//データ更新
		_uuid.deserializeLocalSave(datas);
		
		yield break;
	}
}
