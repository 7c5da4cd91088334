/// <summary>
/// エラー管理
/// </summary>
public class ErrorManager : SingletonBase<ErrorManager> {
	//================================================================================
	// Inner Class
	//================================================================================
	public enum ERROR {
		/// <summary>
		/// NONE also marks that no error dialog is open.
		/// </summary>
		NONE								= 0
		//============================================================
		// COMMON
		,NT_DEFAULT							= 1
		,NT_INVALID_DATA					= 2		/*不正にデータが破壊されています <br> タイトルに戻ります。*/
		,NT_SESSION_EXPIRED					= 3		/*セッションが切れているため、再度アクセスが必要です。 <br> タイトルに戻ります。*/
		,NT_DUNGEON_CLOSED					= 4
		,NT_INVALID_DUNGEON_INVITE_CODE		= 5
		,NT_DUNGEON_INVITE_COUNT_OVER		= 6
		,NT_DUNGEON_INVITE_DISSOLUTION		= 7
		,NT_INVALID_SERIAL_CODE				= 8
		,NT_USED_SERIAL_CODE				= 9
		,NT_INVALID_INVITE_CODE				= 10
		,NT_DUNGEON_SESSION_EXPIRED			= 11
		,NT_HERO_DUNGEON_ENDED				= 12
		,NT_DUNGEON_ENDED					= 13
		,NT_INVALID_BATTLE_LOG				= 14
		,NT_TAKEOVER_MISSING				= 15
		,NT_REQUIRE_APP_UPDATE				= 16
		,NT_ACCOUNT_BAN						= 17
		,NT_SHOP_CLOSED						= 18
		,NT_DISCONNECTION					= 19
		,NT_DUNGEON_REQUIRE_FAILED			= 20
		,NT_BAD_CONNECTION					= 21
		,NT_WORLDMAP_SESSION_EXPIRED		= 22
		,NT_COMMON_NO_RETURN				= 23
		,NT_COMMON_RETURN_TITLE				= 24
		,NT_COMMON_RETURN_WORLDMAP			= 25
		,NT_COMMON_RETURN_RANKERS_UNION		= 26
		,NT_COMMON_DELETE_BATTLE_LOG		= 27
		,NT_COMMON_RELOAD_WORLDMAP			= 28
		,NT_COMMON_RELOAD_RANKERS_UNION		= 29
		,NT_COMMON_RELOAD_MAINGAME			= 30
		,NT_COMMON_RESET					= 31

		,SYS_LOAD_FAILED					= 100	/*通信に失敗しました <br> 電波の良い所で通信をして下さい。*/
		,SYS_REQUIRE_RES_UPDATE				= 101	/*アプリを更新して下さい。 <br> ゲーム終了後、ダウンロードし直して下さい。*/
		,SYS_DISK_CAPACITY_LACK				= 102	/*端末の容量不足により、ゲームを起動することが出来ません です <br> ゲーム終了後、端末の空き容量を確認して下さい。*/
		,SYS_FILE_IO_FAILED					= 103	/*ゲームデータへアクセス出来ません。 <br> ゲーム終了後、端末の再起動を行って下さい*/
		,SYS_BILLING_FAILED_ANDROID			= 104	/*購入処理に失敗しました。 <br> 通信状態を確認してください <br> 端末にインストールされているGoogleウォレットに十分な容量があることを確認してください <br> それでも解決しない場合は、端末のアプリケーション情報から本アプリと、Google Play ストア、Googleウォレットのデータを削除後、再度お試しください。*/
		,SYS_BILLING_FAILED_IOS				= 105	/*購入処理に失敗しました。 <br> 通信状態を確認してください*/
		,SYS_ERROR_BATTLE_LOG				= 106	/*バトルログが破損しています。 <br> このバトルログの閲覧が出来ません。*/
	}

	//================================================================================
	// Member
	//================================================================================
	private System.Action<ERROR, string, System.Action>	_callback;
	/// <summary>
	/// The error code currently being shown; NONE when idle.
	/// </summary>
	private ERROR											_execErrorCode;


	//================================================================================
	// 実装
	//================================================================================
	/// <summary>
	/// 初期化する
	/// </summary>
	public void												init(System.Action<ERROR, string, System.Action> callback) {
		// Must be called before error(). The callback shows the error and has to call the given
		// action when the dialog closes.
		_callback = callback;
	}


	//============================================================
	// メソッド
	//------------------------------
	/// <summary>
	/// エラーの表示
	/// </summary>
	public void												error(ERROR error, string option = null) {
		// While one error is shown, later errors are dropped, not queued.
		Sys.assert(_callback != null, "error manager is not initialized.");
		if(_execErrorCode != ERROR.NONE)
			return;

		_execErrorCode = error;
		// If the handler never calls the completion action, all later errors stay blocked.
		_callback(error, option, () => {
			_execErrorCode = ERROR.NONE;
		});
	}
}
