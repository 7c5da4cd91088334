/** 処理の定義 */
public static class NewTutorialDef
{
	/** 行動タイプ */
	public enum ACTION
	{
		/// <summary>
		/// NONE stays 0, the default value, so an unset action does nothing.
		/// </summary>
		NONE = 0,					// なし

		/// <summary>
		/// Values after NONE are implicit, so inserting one shifts every later value.
		/// </summary>
		MESSAGE,					// メッセージ表示
		MOVE_CAMERA,				// カメラ移動
		/// <summary>
		/// Battle version; ADD_FORMATIONCARD_TO_HAND_CARD adds cards during formation.
		/// </summary>
		ADD_TO_HAND_CARD,			// 手札にカードを追加（バトル用）
		WAIT_BUTTON,				// ボタン待ち
		/// <summary>
		/// Waits for the task started by the button, not just the press.
		/// </summary>
		WAIT_BUTTON_TASK,			// ボタンを押したタスク終了待ち
		EX_RANKER_APPEAR,			// EXランカー出現
		EX_RANKER_VANISH,			// EXランカー消滅
		CHECK_ALL_CARD_IN_DECK,		// デッキを確認させる(編成の最序盤で使用)
		ADD_FORMATIONCARD_TO_HAND_CARD, // 手札にカードを追加（編成用）
		DELIMIT_ACTION,				// 行動リミットを変動させる
		/// <summary>
		/// Mask show and end come as a pair, like the tap-lock set and unset.
		/// </summary>
		DISP_SCREEN_MASK,			// 画面マスク表示
		END_DISP_SCREEN_MASK,		// 画面マスク終了
		/// <summary>
		/// Blocks taps on the whole screen until UNSET_INVALID_ALL_ONCLICK runs.
		/// </summary>
		SET_INVALID_ALL_ONCLICK,	// 画面全体でタップ出来ないようにする
		UNSET_INVALID_ALL_ONCLICK,	// 画面全体でタップ出来ないように切る
		SET_BUTTON_ENEBLE_TRUE,		// ボタン常時押下可能
		SET_BUTTON_ENEBLE_FALSE,	// ボタン常時押下不可
		// Other names the callers use for the values above.
		M_MESSAGE_WINDOW = MESSAGE,
		CAMERA_MOVE = MOVE_CAMERA,
		ADD_HAND_CARD = ADD_TO_HAND_CARD,
		WAIT_BUTTON_CLICK = WAIT_BUTTON,
		WAIT_BUTTON_CLICK_TO_MESSAGE = WAIT_BUTTON_TASK,
		ALL_CARD_IN_DECK = CHECK_ALL_CARD_IN_DECK,
		SET_FORMATION_CARD_TO_HAND_CARD = ADD_FORMATIONCARD_TO_HAND_CARD,
		SET_VALID_ALL_ONCLICK = SET_INVALID_ALL_ONCLICK,
		UNSET_VALID_ALL_ONCLICK = UNSET_INVALID_ALL_ONCLICK,
		SET_ENABLE_BUTTON = SET_BUTTON_ENEBLE_TRUE,
		SET_DISABLE_BUTTON = SET_BUTTON_ENEBLE_FALSE,
	}

	/** タイミング */
	public enum TIMING
	{
		/// <summary>
		/// NONE stays 0 so that an unset timing never fires a step.
		/// </summary>
		NONE = 0,					// 非表示中
		/// <summary>
		/// Values are implicit and follow order, so insert new timings only at the end.
		/// </summary>
		CHARA_MAKE_IN,				// キャラメイクイン
		WORLD_MAP_IN,				// ワールドマップイン
		CHECK_GOAL,					// ゴールチェック
		PLAYER_PRE_PROCESS,			// プレイヤー事前処理
		PLAYER_INPUT,				// プレイヤー操作
		BATTLE_IN,					// 戦闘画面イン
		RANKERS_UNION_IN,			// ランカーズユニオンイン
		LOST_IN,					// lostInteractionイン
		DECK_IN,					// デッキイン
		DISP_DIALOG,				// ダイアログ表示
		DUNGEON_SIMPLEINFO_IN,		// ダンジョン戦データイン
		GAMEMAIN_BOTTOM_LEFT_FRAME_IN,	// マイルーム・ショップ・ワールドマップへ行くボタンイン
		HANDCARD_FRAME_IN,			// 手札フレームイン
		DISP_MOVE_POINT,			// 移動力表示
		BATTLE_BOTTOM_LEFT_FRAME_IN,// ゲームメイン下部左フレームイン
		DISP_DECIDE_BUTTON,			// 決定ボタン表示
		LOST_BUTTON_FRAME_IN,		// ダンジョン決定ボタンフレームイン
		CLOSE_DIALOG,				// ダイアログを閉じる
		SHOP_BUTTON_FRAME_IN,		// ショップ決定ボタンフレームイン
		MYROOM_BUTTON_FRAME_IN,		// マイルーム決定ボタンフレームイン
		DECK_OUT,					// デッキを出す
		CLOSE_LOST_GET_DIALOG,		// ロストアイテム確認ダイアログを閉じる
		AFTER_INIT_FORMATIONCARD,	// フォーメーションカード初期化した後
		AFTER_INIT_DUNGEON_ICON,	// ダンジョンアイコンを生成後
		BATTLE_HANDCARD_FRAME_IN,	// バトルの手札エリアイン
		FORMATION_HANDCARD_FRAME_IN,	// 編成の手札エリアイン
		AFTER_SET_FORMATION_CARD,	// 編成カードをセットした後
		DISP_LOST_GET_DIALOG,		// ロストアイテム確認ダイアログ表示
		DISP_TREASURE_GET_DIALOG,	// 宝箱確認ダイアログ表示
		CLOSE_MESSAGE,				// メッセージを閉じる
		CLOSE_SHOP_DIALOG,			// ショップダイアログを閉じる
		/// <summary>
		/// These newest timings carry no comment; their meaning follows from their names only.
		/// </summary>
		DISP_BILLING_PRODUCT_DETAIL_CONNECT_FAILED,
		DISP_DUNGEON_RECHALLENGE_DIALOG,
		DISP_FOUND_TREASURE_GET_DIALOG,
		GAMEMAIN_IN,
		// Names the callers use: values of their own, then other names of the values above.
		WORLD_MAP_CUTSCENE = 36,
		TIMING_DIALOG_GACHA_EMPTY = 37,
		WORLD_MAP_TUTORIAL_FIRST_BOOS_TREE_END = 38,
		ARIA = 39,
		CLOSE_POPUP_DIALOG = CLOSE_DIALOG,
		DECISIVE_DIALOG_BANNER = DISP_DIALOG,
		TAP_WAIT = DISP_MOVE_POINT,
		TAP_BUTTON = BATTLE_HANDCARD_FRAME_IN,
		NO_TICKET_TRADE_CMP = DISP_BILLING_PRODUCT_DETAIL_CONNECT_FAILED,
		BATTLE_START_ALL_CARD = BATTLE_BOTTOM_LEFT_FRAME_IN,
		BATTLE_START_PROCEED = DISP_DECIDE_BUTTON,
		BATTLE_START_ASSIST_CARD = FORMATION_HANDCARD_FRAME_IN,
		PLAYER_IDLE_STARTED = BATTLE_IN,
		BATTLE_CANCEL_ASSIST_CARD = AFTER_SET_FORMATION_CARD,
		CHARA_MAKE = CHARA_MAKE_IN,
		DECK_EDIT = DECK_IN,
		UNION_BASE_MODE = DECK_OUT,
		FLOOR_RESULT_RETRY_DIALOG_OPEN = DISP_DUNGEON_RECHALLENGE_DIALOG,
		GET_TREASURE = DISP_FOUND_TREASURE_GET_DIALOG,
		MOVE_SELECTABLE = GAMEMAIN_BOTTOM_LEFT_FRAME_IN,
		ELEMENT_TYPE_INIT = HANDCARD_FRAME_IN,
		EVENT_GET_ALL_IMAGE_ENEMY = DISP_LOST_GET_DIALOG,
		LOST_ARCHIVE_ENTER = LOST_IN,
		EVENT_GET = CLOSE_LOST_GET_DIALOG,
		UI_CHANGE_OTHERS = LOST_BUTTON_FRAME_IN,
		MY_ROOM_ENTERED = MYROOM_BUTTON_FRAME_IN,
		SHOP_SORT = SHOP_BUTTON_FRAME_IN,
		ON_RANKERS_UNION_START = RANKERS_UNION_IN,
		TIMING_CLOSE_SHOP_DIALOG = CLOSE_SHOP_DIALOG,
		FINISH_TUTORIAL_MESSAGE = CLOSE_MESSAGE,
		x1d = DISP_TREASURE_GET_DIALOG,
		WORLD_MAP_OPEN = WORLD_MAP_IN,
	}
}
