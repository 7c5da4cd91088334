/*
 * Extends the auth base for game calls: requests are encrypted with the shared key and pack table
 * from the auth data instead of the auth ones, and carry the app session id and, when a local
 * player exists, the tutorial id and current character code. The session id and camouflage time
 * are kept out of encryption.
 */
using System.Collections.Generic;

/// <summary>
/// GAME関連APIの基底クラス.
/// </summary>
public abstract class AbstractNetworkGameApi : AbstractNetworkAuthApi
{
	/// <summary>
	/// セッションIDパラメータのキー.
	/// </summary>
	protected const string SESSION_ID_PARAM_KEY = "s";

    /// <summary>
    ///現在選択しているキャラクターコードパラメータのキー.
    /// </summary>
    protected const string CURRENT_CHARACTER_CODE_PARAM_KEY = "cccode";
    /// <summary>
    /// チュートリアルIDパラメータのキー
    /// </summary>
    protected const string TUTORIAL_ID = "ti";
	// public properties.
	// ------------------------------------------------------------
	/// <summary>
	/// 暗号化キー.
	/// </summary>
	protected override string cryptKey {
		get {
			DataManager dataManager = SingletonBase<DataManager>.getInstance();
			Auth auth               = dataManager.auth.get();
			return auth.sharedCryptKey;
		}
	}

	/// <summary>
	/// PACK.
	/// </summary>
	protected override int[] cryptPackReplaceTable {
		get {
            DataManager dataManager = SingletonBase<DataManager>.getInstance();
            Auth auth = dataManager.auth.get();
			return auth.sharedPackReplaceTable;
		}
	}

	/// <summary>
	/// 暗号化無視キー.
	/// </summary>
	protected override List<string> cryptIgnoreParamKeys {
		// The session id key must match the one createRequest sets, so that parameter goes out
		// unencrypted.
		get {
			List<string> ignore = new List<string>();
			ignore.Add(SESSION_ID_PARAM_KEY);
			ignore.Add(CAMOUFLAGE_TIME);
			return ignore;
		}
	}

    /// <summary>
    /// チュートリアルIDを送信するかどうか.
    /// </summary>
	protected virtual bool sendTutorialId{
        // Subclasses return false to hold back the ti parameter even while the tutorial is
        // unfinished.
        get{
            return true;
        }
    }
	// ============================================================



	// protected methods.
	// ------------------------------------------------------------
	/// <summary>
	/// リクエストを生成して返す.
	/// </summary>
	protected override NetworkRequest createRequest() {
		NetworkRequest request = base.createRequest();

		DataManager dataManager = SingletonBase<DataManager>.getInstance();
		Auth auth = dataManager.auth.get();
		// A null session id is simply left out rather than asserted.
		if (auth.appSessionId != null) {
			request.setUrlParam(SESSION_ID_PARAM_KEY, auth.appSessionId);
		}

        // With no local player neither ti nor cccode is sent; ti goes only while the tutorial is
        // unfinished, e.g. tutorial id 3 is sent as "3", and cccode only when a current character
        // exists.
        Player player = dataManager.player.getMine();
        if (player != null)
        {
            if (!player.playerTutorialState.isTutorialEnd && sendTutorialId)
            {
                request.setUrlParam(TUTORIAL_ID, player.playerTutorialState.tutorialId.ToString());
            }

            if (player.isExistsCurrentCharacter())
            {
                request.setUrlParam(CURRENT_CHARACTER_CODE_PARAM_KEY, player.getCurrentPlayerCharacter().characterCode);
            }
        }

		return request;
	}
	// ============================================================
}
