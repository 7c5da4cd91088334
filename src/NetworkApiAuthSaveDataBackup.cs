/*
 * Uploads a server backup of the save data as a game call. Its response skips every post task
 * except the overlay close, error skipping is switched on, and the saveData parameter is kept out
 * of encryption along with s and ct.
 */
using System.Collections.Generic;

/// <summary>
/// セーブデータバックアップ.
/// </summary>
public class NetworkApiAuthSaveDataBackup : AbstractNetworkGameApi
{
	// public methods.
	// ------------------------------------------------------------
	// ============================================================



	// public properties.
	// ------------------------------------------------------------
	/// <summary>
	/// 接続先のパス.
	/// </summary>
	public override string connectPath {
		get {
			return "app/api/auth/savedata_backup";
		}
	}

	/// <summary>
	/// 通信エラーをスキップするかの判定.
	/// </summary>
	public override bool skipError {
		get {
			return true;
		}
	}

	/// <summary>
	/// 通信後処理をスキップするかの判定.
	/// </summary>
	public override bool skipPostTasks {
		// The response is not decrypted or decoded; only postProcess runs, closing the overlay.
		get {
			return true;
		}
	}

	/// <summary>
	/// 暗号化無視キー.
	/// </summary>
	protected override List<string> cryptIgnoreParamKeys {
		get {
			List<string> ignore = new List<string>();
			ignore.Add(SESSION_ID_PARAM_KEY);
			ignore.Add(CAMOUFLAGE_TIME);
			ignore.Add("saveData");
			return ignore;
		}
	}
	// ============================================================



	// protected methods.
	// ------------------------------------------------------------
	/// <summary>
	/// リクエストを生成して返す.
	/// </summary>
	protected override NetworkRequest createRequest() {
		// The data manager produces the export string sent as saveData, which the ignore list
		// above leaves unencrypted.
		NetworkRequest request = base.createRequest();
		// バックアップはdataコンテナが持っている.
		string saveData = SingletonBase<DataManager>.getInstance().exportServerBackup();
		request.setUrlParam("saveData", saveData);
		return request;
	}
	// ============================================================
}
