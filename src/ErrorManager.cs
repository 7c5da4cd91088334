/// <summary>
/// エラー管理
/// </summary>
public class ErrorManager : SingletonBase<ErrorManager> {
	//================================================================================
	// Inner Class
	//================================================================================
	public enum ERROR {
		/// <summary>
		/// NONE must stay 0, because it is the default of _execErrorCode and marks that no error is
		/// being shown. The ranges are NT_ codes 1–31, further server codes 32–67, SYS_ codes
		/// 100–106 and client codes 107–110. Names after that are aliases that share earlier
		/// numbers; UNKNOWN, OTHER and NT_DEFAULT are all 1. Aliases cannot be separate cases in
		/// one switch, and ToString on such a value may return any of its names. A new distinct
		/// code needs an unused number, because a repeated number silently makes it an alias.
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
		// Server errors of the callers that have no NT_ value above: a value each, past NT_COMMON_RESET
		,API_NOT_FOUND = 32
		,API_INVALID_TOKEN = 33
		,TIMEOUT = 34
		,INVALID_TOKEN = 35
		,LOGIN_BONUS_CHECK_FAIL = 36
		,ALREADY_CLEAR_REWARD = 37
		,NOT_ENOUGH_DRAW_POINT = 38
		,NOT_ENOUGH_GOLD = 39
		,NOT_MASTER_DATA = 40
		,INVALID_BATTLE_LOG_HASH = 41
		,INVALID_CURRENT_DUNGEON = 42
		,INVALID_FLOOR_CLEAR_CONDITION = 43
		,INVALID_MOVE_FLOOR_REQUEST = 44
		,UN_EXPECTED = 45
		,SET_CARD_BOX_INDEX = 46
		,EXIST_CARD = 47
		,NOT_INPUT_BOOL_PARAM_SETTING = 48
		,INVALID_DUNGEON_KEYS = 49
		,INVALID_MATCHING_API = 50
		,WORLDMAP_DATA_CHANGED = 51
		,INVALID_REQUEST_PARAM = 52
		,NOT_ENOUGH_REST = 53
		,INVALID_RANKERS_UNION_STATE = 54
		,ERROR_WITHOUT_DETAIL = 55
		,OLD_RESPONSE = 56
		,INVALID_RANKERS_UNION_TOKEN = 57
		,STAMINA_UPDATE_BEFORE_MASTER = 58
		,INVALID_PARALLEL_REQUEST = 59
		,INVALID_GET_GUILD_PROFILE = 60
		,INVALID_GET_GUILD_DECK = 61
		,RANKERS_UNION_ERROR_102 = 62
		,RANKERS_UNION_ERROR_103 = 63
		,RANKERS_UNION_ERROR_104 = 64
		,RANKERS_UNION_ERROR_105 = 65
		,RANKERS_UNION_ERROR_106 = 66
		,MAINTENANCE = 67

		,SYS_LOAD_FAILED					= 100	/*通信に失敗しました <br> 電波の良い所で通信をして下さい。*/
		,SYS_REQUIRE_RES_UPDATE				= 101	/*アプリを更新して下さい。 <br> ゲーム終了後、ダウンロードし直して下さい。*/
		,SYS_DISK_CAPACITY_LACK				= 102	/*端末の容量不足により、ゲームを起動することが出来ません です <br> ゲーム終了後、端末の空き容量を確認して下さい。*/
		,SYS_FILE_IO_FAILED					= 103	/*ゲームデータへアクセス出来ません。 <br> ゲーム終了後、端末の再起動を行って下さい*/
		,SYS_BILLING_FAILED_ANDROID			= 104	/*購入処理に失敗しました。 <br> 通信状態を確認してください <br> 端末にインストールされているGoogleウォレットに十分な容量があることを確認してください <br> それでも解決しない場合は、端末のアプリケーション情報から本アプリと、Google Play ストア、Googleウォレットのデータを削除後、再度お試しください。*/
		,SYS_BILLING_FAILED_IOS				= 105	/*購入処理に失敗しました。 <br> 通信状態を確認してください*/
		,SYS_ERROR_BATTLE_LOG				= 106	/*バトルログが破損しています。 <br> このバトルログの閲覧が出来ません。*/
		// Client errors of the callers with no SYS_ value above: a value each, past SYS_ERROR_BATTLE_LOG
		,ILLEGAL_PENDING_OPERATION = 107
		,PLEASE_CALL_DEVELOPER = 108
		,BATTLE_EXIT_AND_RELOAD = 109
		,PURCHASE_FAILURE = 110
		// Other names the callers use for the values above
		,INVALID_DATA = NT_INVALID_DATA
		,SESSION_EXPIRED = NT_SESSION_EXPIRED
		,REDIRECT_WITH_ERROR = NT_COMMON_RETURN_TITLE
		,REQUIRE_APP_UPDATE = NT_REQUIRE_APP_UPDATE
		,ACCOUNT_BAN = NT_ACCOUNT_BAN
		,COMMON_NO_RETURN = NT_COMMON_NO_RETURN
		,COMMON_RETURN_TITLE = NT_COMMON_RETURN_TITLE
		,COMMON_RETURN_WORLDMAP = NT_COMMON_RETURN_WORLDMAP
		,COMMON_RETURN_RANKERS_UNION = NT_COMMON_RETURN_RANKERS_UNION
		,COMMON_DELETE_BATTLE_LOG = NT_COMMON_DELETE_BATTLE_LOG
		,COMMON_RELOAD_WORLDMAP = NT_COMMON_RELOAD_WORLDMAP
		,COMMON_RELOAD_RANKERS_UNION = NT_COMMON_RELOAD_RANKERS_UNION
		,COMMON_RELOAD_MAINGAME = NT_COMMON_RELOAD_MAINGAME
		,COMMON_RESET = NT_COMMON_RESET
		,DUNGEON_CLOSED = NT_DUNGEON_CLOSED
		,INVALID_DUNGEON_INVITE_CODE = NT_INVALID_DUNGEON_INVITE_CODE
		,DUNGEON_INVITE_COUNT_OVER = NT_DUNGEON_INVITE_COUNT_OVER
		,DUNGEON_INVITE_DISSOLUTION = NT_DUNGEON_INVITE_DISSOLUTION
		,INVALID_SERIAL_CODE = NT_INVALID_SERIAL_CODE
		,USED_SERIAL_CODE = NT_USED_SERIAL_CODE
		,INVALID_INVITE_CODE = NT_INVALID_INVITE_CODE
		,DUNGEON_SESSION_EXPIRED = NT_DUNGEON_SESSION_EXPIRED
		,HERO_DUNGEON_ENDED = NT_HERO_DUNGEON_ENDED
		,DUNGEON_ENDED = NT_DUNGEON_ENDED
		,INVALID_BATTLE_LOG = NT_INVALID_BATTLE_LOG
		,DUNGEON_REQUIRE_FAILED = NT_DUNGEON_REQUIRE_FAILED
		,TAKEOVER_MISSING = NT_TAKEOVER_MISSING
		,TAKE_OVER = NT_TAKEOVER_MISSING
		,SHOP_CLOSED = NT_SHOP_CLOSED
		,UNKNOWN = NT_DEFAULT
		,OTHER = NT_DEFAULT
		,NETWORK_PROC_FAILED = NT_BAD_CONNECTION
		,NETWORK = NT_BAD_CONNECTION
		,NOT_ONLINE = NT_DISCONNECTION
		,NOT_FOUND_SAVEDATA = NT_TAKEOVER_MISSING
		,DUNGEON_DATA_INVALID = NT_INVALID_DATA
		,ASSET_BUNDLE = SYS_LOAD_FAILED
		,ASSET_LOAD = SYS_LOAD_FAILED
		,RESOURCE_LOAD_FAILED = SYS_LOAD_FAILED
		,NOT_LOAD_RESOURCE = SYS_LOAD_FAILED
		,CDN_RETRY = SYS_LOAD_FAILED
		,RESOURCE_UNMATCH = SYS_REQUIRE_RES_UPDATE
		,RESOURCE_DL_SPACE_NO_LONGER = SYS_DISK_CAPACITY_LACK
	}

	//================================================================================
	// Member
	//================================================================================
	private System.Action<ERROR, string, System.Action>	_callback;
	/// <summary>
	/// The code currently being shown; any value other than NONE blocks new errors until the
	/// handler's completion action resets it.
	/// </summary>
	private ERROR											_execErrorCode;


	//================================================================================
	// 実装
	//================================================================================
	/// <summary>
	/// 初期化する
	/// </summary>
	public void												init(System.Action<ERROR, string, System.Action> callback) {
		// Must be called before error, which asserts that a callback exists; a later call replaces
		// the handler.
		_callback = callback;
	}


	//============================================================
	// メソッド
	//------------------------------
	/// <summary>
	/// エラーの表示
	/// </summary>
	public void												error(ERROR error, string option = null) {
		Sys.assert(_callback != null, "error manager is not initialized.");
		// Only one error is handled at a time; later calls are dropped, not queued. For example,
		// TIMEOUT reported while NT_SESSION_EXPIRED is still being shown is lost.
		if(_execErrorCode != ERROR.NONE)
			return;

		// Set before the callback runs, so an error raised from inside the handler is ignored as
		// well.
		_execErrorCode = error;
		// The handler receives the code, the optional text and an action it must invoke once the
		// error is dealt with. If it never invokes the action, every later error is ignored.
		_callback(error, option, () => {
			// Resets to NONE without checking which code is current, so invoking a stale action
			// after a newer error has started also clears that newer one.
			_execErrorCode = ERROR.NONE;
		});
	}
}
