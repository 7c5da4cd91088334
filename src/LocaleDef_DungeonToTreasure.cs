public static partial class LocaleDef
{
	/// <summary>
	/// ダンジョン
	/// </summary>
	public enum DUNGEON
	{
		/// <summary>
		/// 返信(ダンジョン接続中)
		/// </summary>
		REPLY_CHARGE_SEARCHING = 390,

		/// <summary>
		/// 返信(コマンド受付終了)
		/// </summary>
		REPLY_CHARGE_LOCK_FINISH = 391,

		/// <summary>
		/// 返信(ダンジョン脱出(お礼))
		/// </summary>
		REPLY_BACK_GRATITUDE = 392,

		/// <summary>
		/// 返信(ダンジョン脱出(お礼)(マルチプレイ))
		/// </summary>
		REPLY_BACK_GRATITUDE_MULTI = 393,

		/// <summary>
		/// 宝箱(該当のカードの所持枚数が上限に満たない時)
		/// </summary>
		PRIZE_EMPTY = 394,

		/// <summary>
		/// Explicit at 395, so the preceding explicit run from 390 stays in step. These numbers are
		/// the lookup keys for the localized text, so changing one shows a different string.
		/// </summary>
		PRIZE_EMPTY_MSG = 395,

		/// <summary>
		/// 外部祝福(祝福小瓶着用時)
		/// </summary>
		HERITAGE_SET = 396,

		/// <summary>
		/// 外部祝福(祝福小瓶着用時(説明文))
		/// </summary>
		HERITAGE_SET_MSG = 397,

		/// <summary>
		/// 外部祝福選択文
		/// </summary>
		HERITAGE_CONFIRM = 398,

		/// <summary>
		/// 外部祝福(祝福小瓶着用時(説明文))
		/// </summary>
		HERITAGE_CONFIRM_MSG = 399,

		/// <summary>
		/// 外部祝福(祝福小瓶着用時(説明文))
		/// </summary>
		HERITAGE_CONFIRM_EMPTY_MSG = 400,

		/// <summary>
		/// 確認ウィンドウ
		/// </summary>
		CONFIRM_AREA = 401,

		/// <summary>
		/// 確認ウィンドウ
		/// </summary>
		CONFIRM_GRID = 402,

		/// <summary>
		/// The explicit value 403 keeps this member one above CONFIRM_GRID. The explicit values in
		/// this enum must stay in step with the keys the text lookup expects.
		/// </summary>
		CONTINUE_MSG = 403,

		/// <summary>
		/// 階層を移動する際の確認メッセージ
		/// </summary>
		CONTINUE_DIALOG_TITLE = 404,

		/// <summary>
		/// 階層を移動する際の確認メッセージ
		/// </summary>
		CONTINUE_DIALOG_MSG = 405,

		/// <summary>
		/// 階層を移動する際の確認メッセージ
		/// </summary>
		CONTINUE_DIALOG_LEFT_BUTTON = 406,

		/// <summary>
		/// 階層を移動する際の確認メッセージ
		/// </summary>
		CONTINUE_DIALOG_RIGHT_BUTTON = 407,

		/// <summary>
		/// ダンジョンクリア時モーダル文言
		/// </summary>
		CLEAR_MSG = 408,

		/// <summary>
		/// 階層移動時「階層を移動しますか？」のダイアログテキスト
		/// </summary>
		DIALOG_MSG_MOVE_FLOOR = 409,

		/// <summary>
		/// ダンジョンクリアモーダルダイアログテキスト
		/// </summary>
		DIALOG_MSG_CLEAR_DUNGEON = 410,

		/// <summary>
		/// 到達階層のアンロックに条件が必要なフロアに移動しようとした時のテキスト
		/// </summary>
		DIALOG_MSG_REQUIRE_UNRELEASED = 411,

		/// <summary>
		/// 到達階層のアンロックに条件が必要なフロアに移動しようとした時のテキスト（ウィンドウ）
		/// </summary>
		WINDOW_MSG_REQUIRE_UNRELEASED = 412,

		/// <summary>
		/// 冒険カットイン(脱出モード開始)
		/// </summary>
		START_ESCAPE_CUTIN_TITLE = 413,

		/// <summary>
		/// 冒険カットイン(脱出モード開始)
		/// </summary>
		START_ESCAPE_CUTIN_MSG = 414,

		/// <summary>
		/// 冒険ダイアログ(脱出モード開始)
		/// </summary>
		START_ESCAPE_DIALOG_TITLE = 415,

		/// <summary>
		/// 冒険ダイアログ(脱出モード開始)
		/// </summary>
		START_ESCAPE_DIALOG_MSG = 416,

		/// <summary>
		/// 冒険ログ(脱出モード開始)
		/// </summary>
		START_ESCAPE_NAVI_MSG = 417,

		/// <summary>
		/// 冒険ダイアログ(脱出成功)」
		/// </summary>
		SUCCESS_ESCAPE_DIALOG_TITLE = 418,

		/// <summary>
		/// 冒険ダイアログ(脱出成功)」
		/// </summary>
		SUCCESS_ESCAPE_DIALOG_MSG = 419,

		/// <summary>
		/// 冒険ログ(脱出成功)
		/// </summary>
		SUCCESS_ESCAPE_NAVI_MSG = 420,

		/// <summary>
		/// 冒険ダイアログ(脱出失敗)
		/// </summary>
		FAIL_ESCAPE_DIALOG_TITLE = 421,

		/// <summary>
		/// 冒険ダイアログ(脱出失敗)
		/// </summary>
		FAIL_ESCAPE_DIALOG_MSG = 422,

		/// <summary>
		/// 冒険カットイン(脱出失敗)
		/// </summary>
		FAIL_ESCAPE_CUTIN_TITLE = 423,

		/// <summary>
		/// 冒険カットイン(脱出失敗)
		/// </summary>
		FAIL_ESCAPE_CUTIN_MSG = 424,

		/// <summary>
		/// GOOD JOB情報ポップアップ
		/// </summary>
		GOODJOB_INFO_TITLE = 425,

		/// <summary>
		/// GOOD JOB情報ポップアップ
		/// </summary>
		GOODJOB_INFO_HEADER = 426,

		/// <summary>
		/// GOOD JOB情報ポップアップ
		/// </summary>
		GOODJOB_INFO_CONTENT = 427,

		/// <summary>
		/// もう少し情報ポップアップ
		/// </summary>
		REQUEST_INFO_TITLE = 428,

		/// <summary>
		/// もう少し情報ポップアップ
		/// </summary>
		REQUEST_INFO_HEADER = 429,

		/// <summary>
		/// MissionProgress
		/// </summary>
		REQUEST_INFO_CONTENT_MISSION_PROGRESS = 430,

		/// <summary>
		/// Value 431. Inserting a member before this one without an explicit value would not shift
		/// it, because each member here carries its own number.
		/// </summary>
		REQUEST_INFO_CONTENT_ELIMINATOR_VIGILANCE = 431,

		/// <summary>
		/// Value 432. The REQUEST_INFO_CONTENT_* members run as one contiguous block from 430 to
		/// 443.
		/// </summary>
		REQUEST_INFO_CONTENT_MASS_OPEN = 432,

		/// <summary>
		/// 発見した宝箱文言
		/// </summary>
		REQUEST_INFO_CONTENT_TREASURE_BOX_POS = 433,

		/// <summary>
		/// 発見したトラップ文言
		/// </summary>
		REQUEST_INFO_CONTENT_TRAP_POS = 434,

		/// <summary>
		/// 発見した敵文言
		/// </summary>
		REQUEST_INFO_CONTENT_ENEMY_POS = 435,

		/// <summary>
		/// トラップがある文言
		/// </summary>
		REQUEST_INFO_CONTENT_TRAP_RELEASE = 436,

		/// <summary>
		/// 敵がいる文言
		/// </summary>
		REQUEST_INFO_CONTENT_ENEMY_DISTURBED = 437,

		/// <summary>
		/// 瀕死文言
		/// </summary>
		REQUEST_INFO_CONTENT_DYING = 438,

		/// <summary>
		/// HP文言
		/// </summary>
		REQUEST_INFO_CONTENT_HP = 439,

		/// <summary>
		/// 幸運文言
		/// </summary>
		REQUEST_INFO_CONTENT_LUCK = 440,

		/// <summary>
		/// 行動文言
		/// </summary>
		REQUEST_INFO_CONTENT_ACT = 441,

		/// <summary>
		/// 封印文言
		/// </summary>
		REQUEST_INFO_CONTENT_SEAL = 442,

		/// <summary>
		/// 補正文言
		/// </summary>
		REQUEST_INFO_CONTENT_ATTR = 443,

		/// <summary>
		/// 入口＆脱出ログ(入口チャージ中)
		/// </summary>
		IN_THE_GATE_CHARGE = 444,

		/// <summary>
		/// 入口＆脱出ログ(一方通行まで)
		/// </summary>
		ESCAPE_GATE_UNTIL_THE_POSSIBLE_RE_USE = 445,

		/// <summary>
		/// 敵のターン
		/// </summary>
		ENEMY_TURN = 446,

		/// <summary>
		/// 敵のターン
		/// </summary>
		ENEMY_TURN_DESC = 447,

		/// <summary>
		/// 出現ボタンの説明ウィンドウ
		/// </summary>
		ENEMY_APPEAR_DESC = 448,

		/// <summary>
		/// 消去ボタンの説明ウィンドウ
		/// </summary>
		ENEMY_VANISH_DESC = 449,

		/// <summary>
		/// 脱出確認ポップアップ
		/// </summary>
		CONFIRM_ESCAPE = 450,

		/// <summary>
		/// 脱出確認ポップアップ(再チャージ時間なし)
		/// </summary>
		CONFIRM_ESCAPE_WITHOUT_CHARGE = 451,

		/// <summary>
		/// Values 452 to 454 form the exchange dialog's title, success and failure texts, in that
		/// order.
		/// </summary>
		EXCHANGE_INFO_DIALOG_TITLE = 452,

		EXCHANGE_INFO_DIALOG_SUCCESS = 453,

		EXCHANGE_INFO_DIALOG_FAILURE = 454,

		/// <summary>
		/// Value 455. Together with SUCCESS_ADVENTURE_CUTIN_MSG at 520 it gives the failure and
		/// success cut-in texts.
		/// </summary>
		FAIL_ADVENTURE_CUTIN_MSG = 455,

		/// <summary>
		/// イベント(調査イベント)設置メッセージ
		/// </summary>
		SURVEY_EVENT_SET = 456,

		/// <summary>
		/// イベント(調査イベント)の冒険ログ
		/// </summary>
		SURVEY_EVENT_MSG = 457,

		/// <summary>
		/// 調査イベントの説明文（未更新）
		/// </summary>
		SURVEY_EVENT_STILL_MSG = 458,

		/// <summary>
		/// 調査イベントの説明文（見つからなかったとき）
		/// </summary>
		SURVEY_EVENT_NOTHING_MSG = 459,

		/// <summary>
		/// 調査イベントの説明文（失敗）
		/// </summary>
		SURVEY_EVENT_FAILURE_MSG = 460,

		/// <summary>
		/// イベント(宝箱GetChoice)設置メッセージ
		/// </summary>
		TREASURE_GET_SET = 461,

		/// <summary>
		/// イベント(宝箱GetChoice)の冒険ログ
		/// </summary>
		TREASURE_GET_MSG = 462,

		/// <summary>
		/// モノリスルーレット
		/// </summary>
		MONOLITH_ROULETTE_SET = 463,

		/// <summary>
		/// モノリスルーレットの冒険ログ
		/// </summary>
		MONOLITH_ROULETTE_MSG = 464,

		/// <summary>
		/// 階層を移動する際の確認メッセージ(持ち込みアイテム)
		/// </summary>
		TEMP_ITEM_CONFIRM_TITLE_NORMAL = 465,

		/// <summary>
		/// 階層を移動する際の確認メッセージ(持ち込みアイテム)
		/// </summary>
		TEMP_ITEM_CONFIRM_TITLE_CONTINUE = 466,

		/// <summary>
		/// ダンジョン断念ポップアップ
		/// </summary>
		GIVE_UP_DIALOG_TITLE = 467,

		/// <summary>
		/// ダンジョン断念ポップアップ
		/// </summary>
		GIVE_UP_DIALOG_CONTENT,

		/// <summary>
		/// ダンジョン断念ポップアップ
		/// </summary>
		GIVE_UP,

		/// <summary>
		/// ダンジョン断念ポップアップ
		/// </summary>
		DONT_GIV_UP,

		/// <summary>
		/// 状態異常回復(病気)
		/// </summary>
		HEAL_EVENT_DISEASE_SET,

		/// <summary>
		/// 状態異常回復(病気)
		/// </summary>
		HEAL_EVENT_DISEASE_MSG,

		/// <summary>
		/// モノリス病気回復文言
		/// </summary>
		MONOLITH_HEAL_DISEASE_MSG,

		/// <summary>
		/// 停止確認ポップアップ
		/// </summary>
		CONFIRM_STOP = 474,

		/// <summary>
		/// うける病気回避
		/// </summary>
		AVOIDANCE_DEBUFF_SET,

		/// <summary>
		/// うける病気回避
		/// </summary>
		AVOIDANCE_DEBUFF_MSG,

		/// <summary>
		/// ダンジョン情報ポップアップ
		/// </summary>
		INFO_DIALOG_DESC,

		/// <summary>
		/// ダンジョン情報ポップアップ
		/// </summary>
		USE_CARD_RANKERS,

		/// <summary>
		/// トラップ情報のポップアップのタイトル
		/// </summary>
		TRAP_INFO_TITLE,

		/// <summary>
		/// ギミック情報のポップアップのタイトル
		/// </summary>
		GIMMICK_INFO_TITLE,

		/// <summary>
		/// イベント情報のポップアップのタイトル
		/// </summary>
		EVENT_INFO_TITLE,

		/// <summary>
		/// 宝箱情報のポップアップのタイトル
		/// </summary>
		TREASURE_BOX_INFO_TITLE = 482,

		/// <summary>
		/// 敵情報のポップアップのタイトル
		/// </summary>
		ENEMY_INFO_TITLE,

		/// <summary>
		/// トラップのポップアップの概要
		/// </summary>
		TRAP_INFO_HEADER,

		/// <summary>
		/// 外部祝福のポップアップの概要
		/// </summary>
		HERITAGE_INFO_HEADER,

		/// <summary>
		/// デコイのポップアップの概要
		/// </summary>
		DECOY_INFO_HEADER,

		/// <summary>
		/// デコイのポップアップの概要
		/// </summary>
		DECOY_INFO_SUB_HEADER,

		/// <summary>
		/// 現在の歩数のポップアップの概要
		/// </summary>
		STEP_INFO_HEADER_NORMAL,

		/// <summary>
		/// 現在の歩数のポップアップの概要
		/// </summary>
		STEP_INFO_HEADER_ESCAPE_MODE,

		/// <summary>
		/// 現在の歩数のポップアップの概要
		/// </summary>
		STEP_INFO_HEADER_GOAL,

		/// <summary>
		/// 現在の歩数のポップアップの概要
		/// </summary>
		STEP_INFO_HEADER_SEAL,

		/// <summary>
		/// 現在の歩数のポップアップの概要
		/// </summary>
		STEP_INFO_SUB_HEADER_SEAL,

		/// <summary>
		/// 宝箱情報のポップアップの概要
		/// </summary>
		TREASURE_BOX_INFO_HEADER_TIME_LIMIT = 493,

		/// <summary>
		/// 敵情報のポップアップの概要
		/// </summary>
		ENEMY_INFO_HEADER,

		/// <summary>
		/// 敵情報のポップアップの概要のサブ
		/// </summary>
		ENEMY_INFO_SUB_HEADER_NORMAL,

		/// <summary>
		/// 敵情報のポップアップの概要のサブ
		/// </summary>
		ENEMY_INFO_SUB_HEADER_RARE,

		/// <summary>
		/// 敵情報のポップアップの概要のサブ
		/// </summary>
		ENEMY_INFO_SUB_HEADER_ELIMINATOR,

		/// <summary>
		/// モノリスのポップアップの内容
		/// </summary>
		MONOLITH_INFO_CONTENT,

		/// <summary>
		/// 調査イベントのポップアップの内容
		/// </summary>
		SURVEY_INFO_CONTENT,

		/// <summary>
		/// 外部祝福のポップアップの内容
		/// </summary>
		HERITAGE_INFO_CONTENT,

		/// <summary>
		/// 脱出出口のポップアップの内容
		/// </summary>
		ESCAPE_MODE_EXIT_INFO_CONTENT,

		/// <summary>
		/// イベントのポップアップの内容
		/// </summary>
		EVENT_INFO_CONTENT_TIME,

		/// <summary>
		/// 脱出出口のポップアップの内容
		/// </summary>
		EXIT_INFO_CONTENT = 503,

		/// <summary>
		/// 脱出出口のポップアップの内容
		/// </summary>
		EXIT_INFO_CONTENT_CHARGE_TIME,

		/// <summary>
		/// 現在の歩数のポップアップの内容
		/// </summary>
		STEP_INFO_CONTENT_NORMAL,

		/// <summary>
		/// 現在の歩数のポップアップの内容
		/// </summary>
		STEP_INFO_CONTENT_ESCAPE_MODE,

		/// <summary>
		/// 現在の歩数のポップアップの内容
		/// </summary>
		STEP_INFO_CONTENT_GOAL,

		/// <summary>
		/// 現在の歩数のポップアップの内容
		/// </summary>
		STEP_INFO_CONTENT_SEAL,

		/// <summary>
		/// 宝箱のポップアップの内容
		/// </summary>
		TREASURE_BOX_INFO_CONTENT_BRONZE = 509,

		/// <summary>
		/// 宝箱のポップアップの内容
		/// </summary>
		TREASURE_BOX_INFO_CONTENT_SILVER,

		/// <summary>
		/// 宝箱のポップアップの内容
		/// </summary>
		TREASURE_BOX_INFO_CONTENT_GOLD,

		/// <summary>
		/// 宝箱のポップアップの内容
		/// </summary>
		TREASURE_BOX_INFO_CONTENT_PLATINUM,

		/// <summary>
		/// 宝箱のポップアップの内容
		/// </summary>
		TREASURE_BOX_INFO_CONTENT_LOCKED,

		/// <summary>
		/// 宝箱のポップアップの内容
		/// </summary>
		TREASURE_BOX_INFO_CONTENT_TIME_LIMIT,

		/// <summary>
		/// 宝箱のポップアップの内容
		/// </summary>
		TREASURE_BOX_INFO_CONTENT_ORDER_ARRIVAL,

		/// <summary>
		/// 宝箱のポップアップの内容
		/// </summary>
		TREASURE_BOX_INFO_CONTENT_LOST,

		/// <summary>
		/// 敵情報のポップアップの内容
		/// </summary>
		ENEMY_INFO_CONTENT_ELIMINATOR = 517,

		/// <summary>
		/// 勇者がいるフロアでの行動ログ
		/// </summary>
		ELIMINATOR_ACTION,

		/// <summary>
		/// 勇者がいるフロアをロストした時
		/// </summary>
		ELIMINATOR_LOST,

		/// <summary>
		/// Explicit at 520. Every member after this one in DUNGEON has an implicit value counted up
		/// from here, so adding, removing or reordering a member below shifts the key of every
		/// later member.
		/// </summary>
		SUCCESS_ADVENTURE_CUTIN_MSG = 520,

		/// <summary>
		/// Value 521, with INVITE_CODE at 522.
		/// </summary>
		INTRO_INVITE,

		INVITE_CODE,

		/// <summary>
		/// 回復封じ
		/// </summary>
		NOT_CURE_DEBUFF,

		/// <summary>
		/// イベントポップアップ
		/// </summary>
		EVENT_CONDITION,

		/// <summary>
		/// イベントポップアップ
		/// </summary>
		EVENT_CONDITION_NONE,

		/// <summary>
		/// イベントポップアップ
		/// </summary>
		EVENT_CONDITION_DONE,

		/// <summary>
		/// Value 527. The EVENT_CONDITION_* members run from EVENT_CONDITION at 524 to
		/// EVENT_CONDITION_ELIMINATOR_SEALED at 535.
		/// </summary>
		EVENT_CONDITION_TRAP_WEAK,

		EVENT_CONDITION_TREASURE_DISCOUNT,

		EVENT_CONDITION_TREASURE_ACQUIRED,

		EVENT_CONDITION_ENEMY_WEAK,

		EVENT_CONDITION_ENEMY_FAINT,

		EVENT_CONDITION_ENEMY_UP_CRITICAL,

		EVENT_CONDITION_ENEMY_BATTLE,

		/// <summary>
		/// イベントポップアップ
		/// </summary>
		EVENT_CONDITION_ELIMINATOR_DECOY,

		/// <summary>
		/// Value 535, the last EVENT_CONDITION_* key.
		/// </summary>
		EVENT_CONDITION_ELIMINATOR_SEALED,

		/// <summary>
		/// 入手できなかった破片文言
		/// </summary>
		FRAGMENT_NOT_GET_MSG,

		/// <summary>
		/// 入手できた破片文言
		/// </summary>
		FRAGMENTGET_MSG,

		/// <summary>
		/// 入手できた破片文言（完成）
		/// </summary>
		FRAGMENTGET_COMP_MSG,

		/// <summary>
		/// 調査
		/// </summary>
		SURVEY,

		/// <summary>
		/// 宝箱が壊れました
		/// </summary>
		BROKEN_TREASURE_BOX,

		/// <summary>
		/// cure_Multiple_debug
		/// </summary>
		CURE_MULTIPLE_DEBUG,

		/// <summary>
		/// Value 542. CURE_MULTIPLE_DEBUG sits just above at 541 and still takes part in the
		/// numbering, so removing it would move this member and all later ones down by one.
		/// </summary>
		START_ADVENTURE_CUTIN_UNDER_MSG,

		EVENT_CUTIN_TOP_LABEL,

		REAL_PC_CUTIN_TOP_MSG,

		REAL_PC_CUTIN_UNDER_MSG,

		REAL_PC_CUTIN_COOP_OTHER_COUNT,

		REAL_PC_CUTIN_COOP_USE,

		REAL_PC_CUTIN_EVENT_DISCOVERY,

		REAL_PC_CUTIN_ENEMY_ENCOUNT,

		REAL_PC_CUTIN_GOODJOB_TOP_MSG,

		REAL_PC_CUTIN_GOODJOB_UNDER_MSG,

		/// <summary>
		/// Value 552. The REAL_PC_CUTIN_* members run from 544 to this one.
		/// </summary>
		REAL_PC_CUTIN_INCAPACITATED,



		/// <summary>
		/// 説明ポップアップ
		/// </summary>
		CARD_SELECT_NOTICE,

		/// <summary>
		/// 説明ポップアップ
		/// </summary>
		CARD_SELECT_RESULT_NOT_FOUND_VALID_POINT,

		/// <summary>
		/// 宝箱が壊れました
		/// </summary>
		TREASURE_BOX_LOST_NOT_OPEN,

		/// <summary>
		/// Value 556. The members that follow run implicitly up to MOVE_ROUTE_EXIST_FEAR at 569,
		/// which ends DUNGEON right below DUNGEON_REQUIRE, which starts at 570.
		/// </summary>
		NOT_EFFECT_EVENT,

		/// <summary>
		/// 幸運バッドイベント
		/// </summary>
		LUCK_UP_EVENT_BAD_LUCK_SET,

		/// <summary>
		/// 幸運バッドイベント
		/// </summary>
		LUCK_UP_EVENT_BAD_LUCK_MSG,

		/// <summary>
		/// 充填縮小イベント
		/// </summary>
		SHORTEN_RELOAD_EVENT_CURSE_SET,

		/// <summary>
		/// 充填縮小イベント
		/// </summary>
		SHORTEN_RELOAD_EVENT_CURSE_MSG,

		/// <summary>
		/// 施錠×罠情報ポップアップ
		/// </summary>
		LOCK_INFO_TITLE,

		/// <summary>
		/// 施錠×罠情報ポップアップ
		/// </summary>
		LOCK_INFO_CONTENT,

		/// <summary>
		/// 施錠×罠情報ポップアップ
		/// </summary>
		LOCK_INFO_HEADER,

		/// <summary>
		/// 施錠×罠情報のレベル低
		/// </summary>
		LOCK_INFO_NAME_LV1,

		/// <summary>
		/// 施錠×罠情報のレベル中
		/// </summary>
		LOCK_INFO_NAME_LV2,

		/// <summary>
		/// 施錠×罠情報のレベル中上
		/// </summary>
		LOCK_INFO_NAME_LV3,

		/// <summary>
		/// 施錠×罠情報のレベル上
		/// </summary>
		LOCK_INFO_NAME_LV4,

		/// <summary>
		/// 施錠×罠情報のレベル最上
		/// </summary>
		LOCK_INFO_NAME_LV5,

		/// <summary>
		/// ダンジョン脱出作戦不可能文言
		/// </summary>
		MOVE_ROUTE_EXIST_FEAR,
		// Names the callers use: aliases of the texts above, then texts of their own (ids from 1388 on, rows in LocaleDef_Table.cs).
		DUNGEON_CARD_USE_FAILED = 1539,
		DUNGEON_CARD_USE_FAILED_DESC_1 = 1540,
		DUNGEON_TURN_END_CONTEXT_2 = 1541,
		DUNGEON_TURN_END_CONTEXT_3 = 1542,
		DUNGEON_CARD_RECOMMEND_LEVEL_CONFIRM = 1543,
		ANY_CURE_TITLE = 1544,
		ESCAPE_DIALOG_MSG = 1545,
		ESCAPE_POSSIBLE_DIALOG_MSG = 1546,
		D042 = 1547,
		D043 = 1548,
		D213 = 1549,
		GACHA_HIT = 1550,
		GACHA_EVENT_AILMENT_MESSAGE = 1551,
		GACHA_HIT_MESSAGE = 1552,
		SKIP_ABSENT_TITLE = 1553,
		SKIP_ABSENT_MSG = 1554,
		MSG_FRAGMENT_DESCRIPTION = 1555,
		MENU_FLOOR_RESISTING_FINISH = 1556,
		MENU_FLOOR_FINISH = 1557,
		MENU_COMPLETE_FINISH = 1558,
		MENU_ESCAPE = 1559,
		MENU_ESCAPE_REW_WARNING = 1560,
		MENU_CLEAR = 1561,
		MENU_CLEAR_DIALOG = 1562,
		dungeon_event_dialog_msg = 1563,
		ICON_INFO_CONDITION_REAL_PLAYER = 1564,
		ICON_INFO_DETAIL_REQUIRE = 1565,
		ICON_INFO_DETAIL_STEP_EXIT_ENABLED = 1566,
		BUFF_AILMENT_INVALID = 1567,
		ICON_INFO_CONDITION_INCIDENCE = 1568,
		ICON_INFO_CONDITION_DISABLED = 1569,
		ICON_INFO_CONDITION_TREASURE_BOX_INCIDENCE = 1570,
		ICON_INFO_CONDITION_TREASURE_BOX_DISABLED = 1571,
		ADV_NEXT_ROOM = SUCCESS_ADVENTURE_CUTIN_MSG,
		ADV_TIMEUP_TEXT = FAIL_ADVENTURE_CUTIN_MSG,
		COCKPIT_ACT_MULTIPLE_SENT_REACTION = REPLY_BACK_GRATITUDE_MULTI,
		COCKPIT_ACT_SINGLE_SENT_REACTION = REPLY_BACK_GRATITUDE,
		GIVE_UP_BATTLE_TITLE = GIVE_UP_DIALOG_TITLE,
		GIVE_UP_BATTLE_CONTENT = GIVE_UP_DIALOG_CONTENT,
		ContinueConfirmTitle = CONTINUE_DIALOG_TITLE,
		ContinueConfirmText = CONTINUE_DIALOG_MSG,
		ContinueConfirmButton_Continue = CONTINUE_DIALOG_RIGHT_BUTTON,
		ContinueConfirmButton_GiveUp = CONTINUE_DIALOG_LEFT_BUTTON,
		DialogTitle_ContinueConfirm = CONTINUE_DIALOG_TITLE,
		LabelText_ContinueConfirmMessage = CONTINUE_DIALOG_MSG,
		DialogButton_ContinueConfirmLeft = CONTINUE_DIALOG_LEFT_BUTTON,
		DialogButton_ContinueConfirmRight = CONTINUE_DIALOG_RIGHT_BUTTON,
		DUNGEON_START_CUTIN = START_ADVENTURE_CUTIN_UNDER_MSG,
		M0446_CUTIN_0_0 = ENEMY_TURN,
		M0448_CUTIN_0_1 = ENEMY_APPEAR_DESC,
		M0424_STR_ESCAPE_END = FAIL_ESCAPE_CUTIN_MSG,
		M0449_CUTIN_0_2 = ENEMY_VANISH_DESC,
		M0414_STR_ESCAPE_NUMBER = START_ESCAPE_CUTIN_MSG,
		M0543 = EVENT_CUTIN_TOP_LABEL,
		M0447_CUTIN_0 = ENEMY_TURN_DESC,
		M0518_CUTIN_19 = ELIMINATOR_ACTION,
		M0519_CUTIN_19_0 = ELIMINATOR_LOST,
		CURE_AILMENT_INVALID = NOT_CURE_DEBUFF,
		EVENT_HEAL_AREA_CANCEL_TITLE = HEAL_EVENT_DISEASE_SET,
		EVENT_HEAL_AREA_CANCEL_DESCRIPTION = HEAL_EVENT_DISEASE_MSG,
		EVENT_LUCK_UP_AREA_CANCEL_TITLE = LUCK_UP_EVENT_BAD_LUCK_SET,
		EVENT_LUCK_UP_AREA_CANCEL_DESCRIPTION = LUCK_UP_EVENT_BAD_LUCK_MSG,
		WARNING_T = SHORTEN_RELOAD_EVENT_CURSE_SET,
		DEVELOP_CURSE = SHORTEN_RELOAD_EVENT_CURSE_MSG,
		ESCAPE_MSG = START_ESCAPE_NAVI_MSG,
		ESCAPE_TITLE = START_ESCAPE_DIALOG_TITLE,
		ESCAPE_DIALOG = START_ESCAPE_DIALOG_MSG,
		MSG_SURVEY_TITLE = SURVEY_EVENT_SET,
		MSG_SURVEY_NO_FACILITY = SURVEY_EVENT_NOTHING_MSG,
		MSG_SURVEY_RE_INIT = SURVEY_EVENT_STILL_MSG,
		MSG_SURVEY_INIT = SURVEY_EVENT_MSG,
		MSG_SURVEY_SUCCESS = TREASURE_GET_SET,
		MSG_SURVEY_GET = TREASURE_GET_MSG,
		GET_TREASURE = TREASURE_GET_SET,
		GET_TREASURE_MESSAGE = TREASURE_GET_MSG,
		MSG_FRAGMENT_COMPLETE = FRAGMENTGET_COMP_MSG,
		MSG_FRAGMENT_GET = FRAGMENTGET_MSG,
		MSG_SURVEY_FAILURE = SURVEY_EVENT_FAILURE_MSG,
		TT536 = FRAGMENT_NOT_GET_MSG,
		TT538 = FRAGMENTGET_COMP_MSG,
		TT537 = FRAGMENTGET_MSG,
		TT540 = BROKEN_TREASURE_BOX,
		TT555 = TREASURE_BOX_LOST_NOT_OPEN,
		F0399 = HERITAGE_CONFIRM_MSG,
		F0398 = HERITAGE_CONFIRM,
		F0400 = HERITAGE_CONFIRM_EMPTY_MSG,
		dlg_info_exchange_title = EXCHANGE_INFO_DIALOG_TITLE,
		dlg_info_exchange_fail_msg = EXCHANGE_INFO_DIALOG_FAILURE,
		dlg_info_exchange_result_msg = EXCHANGE_INFO_DIALOG_SUCCESS,
		ICON_INFO_DETAIL_MONOLITH = MONOLITH_INFO_CONTENT,
		ICON_INFO_DETAIL_SEARCH = SURVEY_INFO_CONTENT,
		ICON_INFO_DETAIL_GRAVEPOST = HERITAGE_INFO_CONTENT,
		ICON_INFO_DETAIL_ESCAPE_MODE_ONLY_EXIT = ESCAPE_MODE_EXIT_INFO_CONTENT,
		ICON_INFO_DETAIL_STEP_EXIT = EXIT_INFO_CONTENT,
		ICON_INFO_DETAIL_TREASURE_BOX_NORMAL = TREASURE_BOX_INFO_CONTENT_BRONZE,
		ICON_INFO_DETAIL_TREASURE_BOX_SILVER = TREASURE_BOX_INFO_CONTENT_SILVER,
		ICON_INFO_DETAIL_TREASURE_BOX_GOLD = TREASURE_BOX_INFO_CONTENT_GOLD,
		ICON_INFO_DETAIL_TREASURE_BOX_PLATINUM = TREASURE_BOX_INFO_CONTENT_PLATINUM,
		ICON_INFO_DETAIL_TREASURE_BOX_LOCKED = TREASURE_BOX_INFO_CONTENT_LOCKED,
		ICON_INFO_DETAIL_TREASURE_BOX_TIME_LIMIT = TREASURE_BOX_INFO_CONTENT_TIME_LIMIT,
		ICON_INFO_DETAIL_TREASURE_BOX_ORDER_ARRIVAL = TREASURE_BOX_INFO_CONTENT_ORDER_ARRIVAL,
		ICON_INFO_DETAIL_TREASURE_BOX_LOST = TREASURE_BOX_INFO_CONTENT_LOST,
		ICON_INFO_HEADER_STEP = STEP_INFO_HEADER_NORMAL,
		ICON_INFO_HEADER_GOAL = STEP_INFO_HEADER_GOAL,
		ICON_INFO_HEADER_STEP_ESCAPE_MODE = STEP_INFO_HEADER_ESCAPE_MODE,
		ICON_INFO_DETAIL_STEP = STEP_INFO_CONTENT_NORMAL,
		ICON_INFO_DETAIL_GOAL = STEP_INFO_CONTENT_GOAL,
		ICON_INFO_DETAIL_STEP_ESCAPE_MODE = STEP_INFO_CONTENT_ESCAPE_MODE,
		REQUEST_DETAIL_MISSION_PROGRESS = REQUEST_INFO_CONTENT_MISSION_PROGRESS,
		REQUEST_DETAIL_ELIMINATOR_VIGILANCE = REQUEST_INFO_CONTENT_ELIMINATOR_VIGILANCE,
		REQUEST_DETAIL_MASS_OPEN = REQUEST_INFO_CONTENT_MASS_OPEN,
		REQUEST_DETAIL_TREASURE_BOX_POS = REQUEST_INFO_CONTENT_TREASURE_BOX_POS,
		REQUEST_DETAIL_TRAP_POS = REQUEST_INFO_CONTENT_TRAP_POS,
		REQUEST_DETAIL_ENEMY_POS = REQUEST_INFO_CONTENT_ENEMY_POS,
		REQUEST_DETAIL_TRAP_RELEASE = REQUEST_INFO_CONTENT_TRAP_RELEASE,
		REQUEST_DETAIL_ENEMY_DISTURBED = REQUEST_INFO_CONTENT_ENEMY_DISTURBED,
		REQUEST_DETAIL_DYING = REQUEST_INFO_CONTENT_DYING,
		REQUEST_DETAIL_HP = REQUEST_INFO_CONTENT_HP,
		REQUEST_DETAIL_LUCK = REQUEST_INFO_CONTENT_LUCK,
		REQUEST_DETAIL_ACT = REQUEST_INFO_CONTENT_ACT,
		REQUEST_DETAIL_SEAL = REQUEST_INFO_CONTENT_SEAL,
		REQUEST_DETAIL_ATTR = REQUEST_INFO_CONTENT_ATTR,
		LOCK_TYPE_LV_1 = LOCK_INFO_NAME_LV1,
		LOCK_TYPE_LV_2 = LOCK_INFO_NAME_LV2,
		LOCK_TYPE_LV_3 = LOCK_INFO_NAME_LV3,
		LOCK_TYPE_LV_4 = LOCK_INFO_NAME_LV4,
		LOCK_TYPE_LV_5 = LOCK_INFO_NAME_LV5,
		ICON_INFO_TITLE_TRAP = TRAP_INFO_TITLE,
		ICON_INFO_HEADER_TRAP = TRAP_INFO_HEADER,
		ICON_INFO_TITLE_GIMMICK = GIMMICK_INFO_TITLE,
		ICON_INFO_TITLE_EVENT = EVENT_INFO_TITLE,
		ICON_INFO_HEADER_GRAVEPOST = HERITAGE_INFO_HEADER,
		ICON_INFO_HEADER_DECOY = DECOY_INFO_HEADER,
		ICON_INFO_HEADER_DECOY_SUB = DECOY_INFO_SUB_HEADER,
		ICON_INFO_TITLE_TREASURE_BOX = TREASURE_BOX_INFO_TITLE,
		ICON_INFO_TITLE_ENEMY = ENEMY_INFO_TITLE,
		ICON_INFO_HEADER_ENEMY = ENEMY_INFO_HEADER,
		ICON_INFO_ENEMY_RANK_NORMAL = ENEMY_INFO_SUB_HEADER_NORMAL,
		ICON_INFO_ENEMY_RANK_RARE = ENEMY_INFO_SUB_HEADER_RARE,
		ICON_INFO_CONDITION = EVENT_CONDITION,
		ICON_INFO_CONDITION_UP_CRITICAL = EVENT_CONDITION_ENEMY_UP_CRITICAL,
		ICON_INFO_CONDITION_WEAK = EVENT_CONDITION_ENEMY_WEAK,
		ICON_INFO_CONDITION_FAINT = EVENT_CONDITION_ENEMY_FAINT,
		ICON_INFO_CONDITION_NONE = EVENT_CONDITION_NONE,
		ICON_INFO_HEADER_STEP_SEAL = STEP_INFO_HEADER_SEAL,
		ICON_INFO_HEADER_STEP_SEAL_SUB = STEP_INFO_SUB_HEADER_SEAL,
		ICON_INFO_HEADER_ELIMINATOR_SUB = ENEMY_INFO_SUB_HEADER_ELIMINATOR,
		ICON_INFO_TITLE_REPLY = GOODJOB_INFO_TITLE,
		ICON_INFO_HEADER_REPLY = GOODJOB_INFO_HEADER,
		ICON_INFO_DETAIL_REPLY = GOODJOB_INFO_CONTENT,
		ICON_INFO_TITLE_REQUEST = REQUEST_INFO_TITLE,
		ICON_INFO_HEADER_REQUEST_SUB = REQUEST_INFO_HEADER,
		ICON_INFO_TITLE_LOCK = LOCK_INFO_TITLE,
		ICON_INFO_HEADER_LOCK = LOCK_INFO_HEADER,
		ICON_INFO_DETAIL_LOCK = LOCK_INFO_CONTENT,
		REAL_PLAY_PEOPLE_L001 = REAL_PC_CUTIN_TOP_MSG,
		REAL_PLAY_PEOPLE_L002 = REAL_PC_CUTIN_UNDER_MSG,
		REAL_COOP_SKILL_L001 = REAL_PC_CUTIN_COOP_OTHER_COUNT,
		REAL_COOP_SKILL_L002 = REAL_PC_CUTIN_COOP_USE,
		REAL_EVENT_SHUFFLE_SKILL_L001 = REAL_PC_CUTIN_EVENT_DISCOVERY,
		REAL_ENEMY_SKILL_L001 = REAL_PC_CUTIN_ENEMY_ENCOUNT,
		REAL_REPLY_SKILL_L001 = REAL_PC_CUTIN_GOODJOB_TOP_MSG,
		REAL_REPLY_SKILL_L002 = REAL_PC_CUTIN_GOODJOB_UNDER_MSG,
		REAL_APRAXIA_SKILL_L001 = REAL_PC_CUTIN_INCAPACITATED,
		x1d1 = TEMP_ITEM_CONFIRM_TITLE_NORMAL,
		x1d2 = TEMP_ITEM_CONFIRM_TITLE_CONTINUE,
		x1d5 = GIVE_UP,
		x1d6 = DONT_GIV_UP,
		ICON_INFO_DETAIL_TIME_LIMIT = EVENT_INFO_CONTENT_TIME,
		ICON_INFO_CONDITION_DECOY = EVENT_CONDITION_ELIMINATOR_DECOY,
		ICON_INFO_HEADER_TREASURE_BOX_TIME_LIMIT = TREASURE_BOX_INFO_HEADER_TIME_LIMIT,
		ICON_INFO_CONDITION_SEAL = EVENT_CONDITION_ELIMINATOR_SEALED,

	}

	/// <summary>
	/// ダンジョンのフロア設定１
	/// </summary>
	public enum DUNGEON_FLOOR_REQUIRE
	{
		/// <summary>
		/// Starts at 580, right after DUNGEON_REQUIRE ends at 579. The TYPE_1 triple begins at 585,
		/// and each type takes three keys: TITLE, REQUIRE, REMAINING.
		/// </summary>
		RELEASE_DIALOG_TITLE = 580,

		RELEASE_DIALOG_MSG,

		ALL_RELEASE_DIALOG_TITLE,

		ALL_RELEASE_DIALOG_MSG,

		CLEARED,

		TYPE_1_TITLE,

		TYPE_1_REQUIRE,

		TYPE_1_REMAINING,

		TYPE_2_TITLE,

		TYPE_2_REQUIRE,

		TYPE_2_REMAINING,

		TYPE_3_TITLE,

		TYPE_3_REQUIRE,

		TYPE_3_REMAINING,

		TYPE_4_TITLE,

		TYPE_4_REQUIRE,

		TYPE_4_REMAINING,

		TYPE_5_TITLE,

		TYPE_5_REQUIRE,

		TYPE_5_REMAINING,

		TYPE_6_TITLE,

		TYPE_6_REQUIRE,

		TYPE_6_REMAINING,

		TYPE_7_TITLE,

		TYPE_7_REQUIRE,

		TYPE_7_REMAINING,

		TYPE_8_TITLE,

		TYPE_8_REQUIRE,

		/// <summary>
		/// Value 608, from 585 + 8 × 3 − 1. It is directly followed by DUNGEON_RESULT at 609, so
		/// nothing can be appended here without overlapping that enum.
		/// </summary>
		TYPE_8_REMAINING,
		// Texts the callers use, with ids of their own from 1388 on (rows in LocaleDef_Table.cs).
		UNLOCK = 1572,

	}

	/// <summary>
	/// ダンジョン情報詳細ポップアップ
	/// </summary>
	public enum DUNGEON_REQUEST
	{
		/// <summary>
		/// 敵種類
		/// </summary>
		REQUEST_TYPE_ENEMY = 1139,

		/// <summary>
		/// マップ種類
		/// </summary>
		REQUEST_TYPE_MAP,

		/// <summary>
		/// 状態異常種類
		/// </summary>
		REQUEST_TYPE_DEBUFF,

		/// <summary>
		/// オープンキー
		/// </summary>
		REQUEST_DETAIL_MAP_OPEN,

		/// <summary>
		/// 一括開錠キー
		/// </summary>
		REQUEST_DETAIL_MAP_BOX,

		/// <summary>
		/// トラップ識別キー
		/// </summary>
		REQUEST_DETAIL_MAP_TRAP,

		/// <summary>
		/// Value 1145. The REQUEST_DETAIL_MAP_* keys are 1142 to 1147, and REQUEST_DETAIL_DEBUFF_*
		/// are 1148 to 1153.
		/// </summary>
		REQUEST_DETAIL_MAP_ENEMY,

		REQUEST_DETAIL_MAP_TPCAN,

		REQUEST_DETAIL_MAP_ENCAN,

		REQUEST_DETAIL_DEBUFF_HELP,

		REQUEST_DETAIL_DEBUFF_HP,

		REQUEST_DETAIL_DEBUFF_LUCK,

		REQUEST_DETAIL_DEBUFF_TYPE,

		REQUEST_DETAIL_DEBUFF_ACT,

		REQUEST_DETAIL_DEBUFF_SEAL,

		REQUEST_DETAIL_ENEMY_MSSN,

		/// <summary>
		/// Value 1155. The REQUEST_DIALOG_* and REQUEST_CLEAR_DIALOG_* members follow at 1156 to
		/// 1161.
		/// </summary>
		REQUEST_DETAIL_ENEMY_ERICL,

		/// <summary>
		/// 勇者に依頼するポップアップ
		/// </summary>
		REQUEST_DIALOG_TITLE,

		/// <summary>
		/// 勇者に依頼するポップアップ
		/// </summary>
		REQUEST_DIALOG_CONTENT,

		/// <summary>
		/// 勇者に依頼するポップアップ
		/// </summary>
		REQUEST_DIALOG_SUCCESS,

		/// <summary>
		/// 勇者の依頼内容完了ポップアップ
		/// </summary>
		REQUEST_CLEAR_DIALOG_TITLE,

		/// <summary>
		/// 勇者の依頼内容完了ポップアップ
		/// </summary>
		REQUEST_CLEAR_DIALOG_CONTENT,

		/// <summary>
		/// 勇者の依頼内容完了ポップアップ
		/// </summary>
		REQUEST_CLEAR_DIALOG_SUCCESS,
		// Other names the callers use for the texts above.
		request_mssn = REQUEST_DETAIL_ENEMY_MSSN,
		request_ericl = REQUEST_DETAIL_ENEMY_ERICL,
		request_open = REQUEST_DETAIL_MAP_OPEN,
		request_box = REQUEST_DETAIL_MAP_BOX,
		request_trap = REQUEST_DETAIL_MAP_TRAP,
		request_enemy = REQUEST_DETAIL_MAP_ENEMY,
		request_tpcan = REQUEST_DETAIL_MAP_TPCAN,
		request_encan = REQUEST_DETAIL_MAP_ENCAN,
		request_de_help = REQUEST_DETAIL_DEBUFF_HELP,
		request_de_hp = REQUEST_DETAIL_DEBUFF_HP,
		request_de_luck = REQUEST_DETAIL_DEBUFF_LUCK,
		request_de_act = REQUEST_DETAIL_DEBUFF_ACT,
		request_de_seal = REQUEST_DETAIL_DEBUFF_SEAL,
		request_de_type = REQUEST_DETAIL_DEBUFF_TYPE,
		request_set_title = REQUEST_DIALOG_TITLE,
		request_set_msg = REQUEST_DIALOG_CONTENT,
		request_clear_title = REQUEST_CLEAR_DIALOG_TITLE,
		request_clear_msg = REQUEST_CLEAR_DIALOG_CONTENT,
		request_set_succes_msg = REQUEST_DIALOG_SUCCESS,
		request_clear_succes_msg = REQUEST_CLEAR_DIALOG_SUCCESS,
	}

	/// <summary>
	/// ダンジョンのフロア設定2
	/// </summary>
	public enum DUNGEON_REQUIRE
	{
		/// <summary>
		/// Starts at 570, directly after the last DUNGEON key, 569. Its ten members fill 570 to 579
		/// and end right below DUNGEON_FLOOR_REQUIRE at 580, so adding a member here would collide
		/// with that enum's first key.
		/// </summary>
		FLOOR_RELEASE_DIALOG_TITLE = 570,

		FLOOR_RELEASE_DIALOG_MSG,

		TYPE_1_REQUIRE,

		TYPE_2_REQUIRE,

		TYPE_3_REQUIRE,

		TYPE_4_REQUIRE,

		TYPE_5_REQUIRE,

		TYPE_6_REQUIRE,

		TYPE_7_REQUIRE,

		/// <summary>
		/// Value 579. The TYPE_n_REQUIRE members here are 572 to 579. The members of
		/// DUNGEON_FLOOR_REQUIRE with the same names have different numbers, so the enum type must
		/// match the text being asked for.
		/// </summary>
		TYPE_8_REQUIRE,
		// Other names the callers use for the texts above.
		RELEASE_DEFAULT_TITLE = FLOOR_RELEASE_DIALOG_TITLE,
		RELEASE_DEFAULT_MESSAGE = FLOOR_RELEASE_DIALOG_MSG,
	}

	/// <summary>
	/// ダンジョン結果
	/// </summary>
	public enum DUNGEON_RESULT
	{
		/// <summary>
		/// Starts at 609, right after DUNGEON_FLOOR_REQUIRE. The members end at
		/// RANKING_POINT_SYMBOL, 617.
		/// </summary>
		OVERFLOW_MSG = 609,

		PLEASE_DISCARD_MSG,

		CARD,

		ITEM,

		LOST,

		CLEAR_BONUS_TITLE,

		CLEAR_BONUS_CONTENT,

		CLEAR_BONUS_BUTTON,

		/// <summary>
		/// Value 617. RANKING begins at 650, so this enum is the only one whose members can grow
		/// into 618 to 649.
		/// </summary>
		RANKING_POINT_SYMBOL,
		// Other names the callers use for the texts above.
		CLEAR_BONUS_SUMMARY = CLEAR_BONUS_CONTENT,
		CLEAR_BONUS_CONFIRM = CLEAR_BONUS_BUTTON,
		_609 = OVERFLOW_MSG,
		_610 = PLEASE_DISCARD_MSG,
		MIRAGE_COIN_SHORT = RANKING_POINT_SYMBOL,
	}

	/// <summary>
	/// 勇者
	/// </summary>
	public enum ELIMINATOR
	{
		/// <summary>
		/// 参加パーティ数
		/// </summary>
		PARTICIPANT_COUNT = 1276,

		/// <summary>
		/// 倒した人数
		/// </summary>
		KILLED_NUM,

		/// <summary>
		/// 与えたダメージ総合
		/// </summary>
		TOTAL_DAMAGE,

		/// <summary>
		/// 得たプログレス数
		/// </summary>
		GAIN_PROGRESS,

		/// <summary>
		/// Value 1280. The last member, MISSION_LIST_CONDITION_VALUE_TURN, is 1284, just below HERO
		/// at 1285.
		/// </summary>
		CANT_GET_PRIZE_CONFIRM_TITLE,

		CANT_GET_PRIZE_CONFIRM_MSG,

		BONUS_DESC,

		/// <summary>
		/// 目標　説明ポップアップメッセージ
		/// </summary>
		MISSION_MESSAGE_WINDOW_DESC,

		/// <summary>
		/// 到着フロアターン数を表示
		/// </summary>
		MISSION_LIST_CONDITION_VALUE_TURN,
		// Names the callers use: aliases of the texts above, then texts of their own (ids from 1388 on, rows in LocaleDef_Table.cs).
		encounter_successcondition_text = 1573,
		advice_first = 1574,
		msg_reward_title = 1575,
		msg_reward_get = 1576,
		GATE_INFO_PARTICIPANT_NUM = PARTICIPANT_COUNT,
		GATE_INFO_KILL_NUM = KILLED_NUM,
		GATE_INFO_TOTAL_DAMAGE = TOTAL_DAMAGE,
		GAUGE_INFO = GAIN_PROGRESS,
		PLUS_BASE_REWARD = BONUS_DESC,
	}

	/// <summary>
	/// エラー
	/// </summary>
	public enum ERROR
	{
		/// <summary>
		/// Explicit 1165. The values 1162 to 1164 between DUNGEON_REQUEST and this enum are used by
		/// none of these enums.
		/// </summary>
		TITLE = 1165,

		NETWORK_DEFAULT = 1166,

		/// <summary>
		/// 無効データ受け取ったとき
		/// </summary>
		NETWORK_INVALID_DATA,

		/// <summary>
		/// セッション切れ
		/// </summary>
		NETWORK_SESSION_EXPIRED,

		/// <summary>
		/// ダンジョン関連
		/// </summary>
		NETWORK_DUNGEON_CLOSED,

		/// <summary>
		/// ダンジョン関連
		/// </summary>
		NETWORK_DUNGEON_UPDATED,

		/// <summary>
		/// ダンジョン関連
		/// </summary>
		NETWORK_DUNGEON_INVITE_CLOSED,

		/// <summary>
		/// ダンジョン関連
		/// </summary>
		NETWORK_DUNGEON_INVITE_COUNT_OVER,

		/// <summary>
		/// Value 1173. The serial code errors follow at 1174 and 1175, right below ITEM, which
		/// starts at 1176.
		/// </summary>
		NETWORK_DUNGEON_INVITE_DISSOLUTION,

		/// <summary>
		/// シリアルコードが存在しないか、無効なコードです
		/// </summary>
		NETWORK_INVALID_SERIAL_CODE,

		/// <summary>
		/// すでに使用されたコードです
		/// </summary>
		NETWORK_USED_SERIAL_CODE

	}

	/// <summary>
	/// ガチャ
	/// </summary>
	public enum GACHA
	{
		/// <summary>
		/// Starts at 1373 and runs to EXECUTE_CONFIRM_MESSAGE at 1387.
		/// </summary>
		NO_GACHA_CHAMPAIGN_TITLE = 1373,

		NO_GACHA_CHAMPAIGN_MESSAGE,

		EXCHANGE_MESSAGE,

		NO_COST_TITLE,

		NO_COST_MESSAGE_STONE,

		NO_COSTMESSAGE_SECOND_CURRENCY,

		INVALID_RANK_STRING,

		BANNER_TAP_STRING,

		RATE_LIST_STRING,

		BUY_STRING,

		SKILL_LIST_STRING,

		MOVE_TO_AVATAR,

		CLOSE_RESULT,

		EXECUTE_CONFIRM_TITLE,

		EXECUTE_CONFIRM_MESSAGE,
		// Names the callers use: aliases of the texts above, then texts of their own (ids from 1388 on, rows in LocaleDef_Table.cs).
		USE_CLAENDULA_CONFIRM = 1577,
		USE_CLAENDULA_EXEC = 1578,
		FESTIVAL_MENU_BANNER_ALT1 = 1579,
		FESTIVAL_MENU_BANNER_ALT2 = 1580,
		USE_BLUE_STONE_ALT1 = 1581,
		USE_BLUE_STONE_ALT2 = 1582,
		USE_BLUE_STONE_ALT3 = 1583,
		None = INVALID_RANK_STRING,
	}

	/// <summary>
	/// Starts at 749, right after TREASURE's last key, 748, and its members run implicitly up to
	/// UNRECEIVED_CARD_MSG at 774.
	/// </summary>
	public enum GIFT
	{
		/// <summary>
		/// 贈答品
		/// </summary>
		DEFAULT = 749,

		/// <summary>
		/// 無料石
		/// </summary>
		FREE,

		/// <summary>
		/// ランキング
		/// </summary>
		RANKING_REWARD,

		/// <summary>
		/// ログイン
		/// </summary>
		LOGIN_BONUS,

		/// <summary>
		/// Value 753. It takes part in the counting, so removing it shifts every later GIFT key.
		/// </summary>
		LOST_SERIES_REWARD,

		/// <summary>
		/// 踏破報酬
		/// </summary>
		DUNGEON_REWARD,

		/// <summary>
		/// Value 755.
		/// </summary>
		QUESTION_REWARD,

		/// <summary>
		/// 招待された
		/// </summary>
		INVITED_REWARD,

		/// <summary>
		/// 招待した
		/// </summary>
		INVITE_REWARD,

		/// <summary>
		/// MONTH_AGO to MINUTE_AGO are 758 to 762, from the largest unit to the smallest.
		/// </summary>
		MONTH_AGO,

		WEEK_AGO,

		DAY_AGO,

		HOUR_AGO,

		/// <summary>
		/// 分前
		/// </summary>
		MINUTE_AGO,

		/// <summary>
		/// 称号
		/// </summary>
		PRIVILEGE_TITLE,

		/// <summary>
		/// 説明
		/// </summary>
		PRIVILEGE_CONTENT,

		/// <summary>
		/// 受領済み
		/// </summary>
		RECEIVED_MSG,

		/// <summary>
		/// Value 766. COUNT_WITH_ITEM, MONEY, STONE and LOST follow at 768 to 771.
		/// </summary>
		SELECT_GET_AVATAR_TITLE,

		RECEIVE_CONFIRM_MSG,

		COUNT_WITH_ITEM,

		COUNT_WITH_MONEY,

		COUNT_WITH_STONE,

		COUNT_WITH_LOST,

		DISP_CARD,

		DISP_AVATAR,

		/// <summary>
		/// Value 774, the last GIFT key.
		/// </summary>
		UNRECEIVED_CARD_MSG,
		// Names the callers use: aliases of the texts above, then texts of their own (ids from 1388 on, rows in LocaleDef_Table.cs).
		GIFT_PAYMENT_SEASON = 1584,
		GIFT_TITLE_WIN = 1585,
		GIFT_ITEM = DEFAULT,
		GIFT_SINCE_SENT_DAYS = DAY_AGO,
		GIFT_SINCE_SENT_HOURS = HOUR_AGO,
		GIFT_SINCE_SENT_MINUTES = MINUTE_AGO,
		CLASS_DESC = DISP_AVATAR,
		ITEM_DESC = COUNT_WITH_ITEM,
		LOST_ITEM_DESC = COUNT_WITH_LOST,
		CARD_DESC = DISP_CARD,
		MONEY_DESC = COUNT_WITH_MONEY,
		STONE_DESC = COUNT_WITH_STONE,
		_766 = SELECT_GET_AVATAR_TITLE,
	}

	/// <summary>
	/// ヘルプ
	/// </summary>
	public enum HELP
	{
		/// <summary>
		/// Single key, 1212, right below SHOP at 1213.
		/// </summary>
		HEADER = 1212
	}

	/// <summary>
	/// 勇者
	/// </summary>
	public enum HERO
	{
		PRIZE_ANNOUNCE = 1285,

		CLEAR_PRIZE,

		PRIZE_DESC,

		EXEC_QUESTION,

		ADAPTION_COUNT,

		ADAPTION_RATE,

		PUBLICVIEWING_MODE,

		SELECT_FLOOR,

		SUSPENSION,

		LEAVE_PUBLICVIEWING_CONFIRM_TITLE,

		CONFIRM_LEAVE_MSG,

		QUESTION_RESULT_TITLE,

		QUESTION_RESULT_CHOICED,

		QUESTION_RESULT_CHOICED_TARGET,

		QUESTION_RESULT_CHOICED_TARGET_EMPTY,

		NOTICE_DIALOG_MSG_DEFAULT,

		NOTICE_DIALOG_MSG_ENTRY_FIX,

		NOTICE_DIALOG_MSG_AUDIENCE_FIX,

		NOTICE_DIALOG_MSG_ENTRY,

		NOTICE_DIALOG_MSG_AUDIENCE,

		QUESTION_VOTE_CONFIRM_TITLE,

		QUESTION_VOTE_CONFIRM_MSG,

		PUBLICVIEWING_UNDER_AGGREGATE,

		QUESTION_SPECTATOR_TITLE,

		QUESTION_SPECTATOR_COUNT,

		DUNGEON_CLOSED_TITLE,

		DUNGEON_CLOSED_MSG,

		PREPARE_QUESTION,

		CLOSED_QUESTION,

		QUESTION_RESULT_FOR_HERO,

		QUESTION_RESULT_FOR_HERO_ALL,

		CLEAR_DIALOG_FOR_AUDIENCE_TITLE,

		CLEAR_DIALOG_FOR_AUDIENCE_MSG,

		PRIZE_DESC_MSG,

		CLEAR_DIALOG_REWARD_TITLE,

		CLEAR_DIALOG_REWARD_MSG,
		// Names the callers use: aliases of the texts above, then texts of their own (ids from 1388 on, rows in LocaleDef_Table.cs).
		HERO_QUESTIONNAIRE_NUMBER = 1586,
		HERO_EVENT_ERR23 = 1587,
		line_26 = 1588,
		line_27 = 1589,
		line_34 = 1590,
		line_35 = 1591,
		line_20 = 1592,
		line_21 = 1593,
		小見出し_つかまりし人を助けるか_2_の2 = 1594,
		テキスト_つかまりし人を助けるか_2_の3 = 1595,
		HERO_RESULT__03_GVING = PRIZE_DESC,
		HERO_RESULT__03_LIST_CAPTION = QUESTION_RESULT_TITLE,
		HERO_RESULT__03_ADOPT_0_AND_CHARA = QUESTION_RESULT_CHOICED_TARGET,
		HERO_RESULT__03_ADOPT_0_AND_NOT_CHARA = QUESTION_RESULT_CHOICED_TARGET_EMPTY,
		HERO_RESULT__03_ADOPT_0 = QUESTION_RESULT_CHOICED,
		HERO_PUBLISHING_END = DUNGEON_CLOSED_TITLE,
		HERO_PUBLISHING_END_MESSAGE = DUNGEON_CLOSED_MSG,
		HERO_EVENT_END = CLOSED_QUESTION,
		HERO_ACCEPTANCE_PROCESSING = PUBLICVIEWING_UNDER_AGGREGATE,
		HERO_BUNDLECOUNT = QUESTION_SPECTATOR_COUNT,
		ENTRY_DUNGEON_COMPLETE = NOTICE_DIALOG_MSG_ENTRY,
		ENTRY_DUNGEON_FIX = NOTICE_DIALOG_MSG_ENTRY_FIX,
		AUDIENCE_DUNGEON_COMPLETE = NOTICE_DIALOG_MSG_AUDIENCE,
		AUDIENCE_DUNGEON_FIX = NOTICE_DIALOG_MSG_AUDIENCE_FIX,
		DUNGEON_DEFAULT = NOTICE_DIALOG_MSG_DEFAULT,
	}

	/// <summary>
	/// アイテム効果説明
	/// </summary>
	public enum ITEM
	{
		/// <summary>
		/// アイテム所持数文言
		/// </summary>
		POSSESSION_NUM = 1176,

		/// <summary>
		/// アイテム所持数文言
		/// </summary>
		DONT_HAVE_ITEM,

		/// <summary>
		/// アイテムを購入（ショップ各所）
		/// </summary>
		BUY,

		/// <summary>
		/// HPアイテム使用不可(ダンジョン内)
		/// </summary>
		DISABLE_MASSEGE_HPMAX,

		/// <summary>
		/// HPアイテム使用不可(ダンジョン内)
		/// </summary>
		DISABLE_MASSEGE_DISEASE,

		/// <summary>
		/// Value 1181.
		/// </summary>
		DISABLE_MESSAGE_DEAD,

		/// <summary>
		/// 運アイテム使用不可(上限値)
		/// </summary>
		DISABLE_MESSAGE_LUCK_MAX,

		/// <summary>
		/// 運アイテム使用不可(低下不可)
		/// </summary>
		DISABLE_MESSAGE_BAD_LUCK,

		/// <summary>
		/// 運アイテム使用不可(不足)
		/// </summary>
		DISABLE_MESSAGE_LUCK_SHORTAGE,

		/// <summary>
		/// 冒険サポートの使用化（1）
		/// </summary>
		DISABLE_MESSAGE_SEAL_ITEM,

		/// <summary>
		/// 冒険サポートの使用化（2）
		/// </summary>
		DISABLE_MESSAGE_GATE_CHARGE,

		/// <summary>
		/// 冒険サポートの使用化（3）
		/// </summary>
		DISABLE_MESSAGE_NOT_REQUIRE_FLOOR,

		/// <summary>
		/// 使用時文言
		/// </summary>
		USE_MASSEGE,

		/// <summary>
		/// 使用確認時文言
		/// </summary>
		USE_HPITEM_CONFIRM_MSG,

		/// <summary>
		/// 使用確認時文言（運）
		/// </summary>
		USE_LUCKITEM_CONFIRM_MSG,

		/// <summary>
		/// 使用確認時文言（アシスト）
		/// </summary>
		USE_LUCKIGNORELIMITITEM_CONFIRM_MSG,

		/// <summary>
		/// 使用確認時文言（運、状態異常）
		/// </summary>
		USE_HPLUCKITEM_CONFIRM_MSG,

		/// <summary>
		/// Value 1193. The explicit EFFECT_TYPE_HEAL_HP = 1194 after it assumes exactly eighteen
		/// members from 1176 to here. Adding one above without renumbering makes two names share
		/// 1194.
		/// </summary>
		USE_ITEM_CONFIRM_MSG,

		/// <summary>
		/// Explicit values from here to the end, 1194 to 1205.
		/// </summary>
		EFFECT_TYPE_HEAL_HP = 1194,

		EFFECT_TYPE_TREASURE_UNLOCK = 1195,

		EFFECT_TYPE_TREASURE_FRAGMENT = 1196,

		EFFECT_TYPE_CLASS_TICKET = 1197,

		EFFECT_TYPE_REVIVAL = 1198,

		EFFECT_TYPE_DUNGEON_RETRY_TICKET = 1199,

		EFFECT_TYPE_MASTER_MEDAL = 1200,

		EFFECT_TYPE_HEAL_LUCK = 1201,

		EFFECT_TYPE_HEAL_HP_SUB_LUCK = 1202,

		EFFECT_TYPE_ADD_CHARACTER = 1203,

		DONT_HAVE_OPEN_SHOP = 1204,

		/// <summary>
		/// Value 1205. HELP.HEADER is 1212, leaving 1206 to 1211 unused by these enums.
		/// </summary>
		NOT_ENOUGH_OPEN_SHOP = 1205,
		// Names the callers use: aliases of the texts above, then texts of their own (ids from 1388 on, rows in LocaleDef_Table.cs).
		ITEM_RETRY_CONFIRM = 1596,
		COLLECT_NO_ITEM = 1597,
		ITEM_DETAIL_PURCHASE_RESTRICTED = 1598,
		SEAL_USE_ITEM_MSG = DISABLE_MESSAGE_SEAL_ITEM,
		TT1176 = POSSESSION_NUM,
		TT1177 = DONT_HAVE_ITEM,
		TT1178 = BUY,
		TT1185 = DISABLE_MESSAGE_SEAL_ITEM,
		MSG_1192 = USE_HPLUCKITEM_CONFIRM_MSG,
		MSG_1179 = DISABLE_MASSEGE_HPMAX,
		MSG_1184 = DISABLE_MESSAGE_LUCK_SHORTAGE,
		MSG_1180 = DISABLE_MASSEGE_DISEASE,
		MSG_1185 = DISABLE_MESSAGE_SEAL_ITEM,
		_1178_WORD_BuyItem = BUY,
		MSG_1191 = USE_LUCKIGNORELIMITITEM_CONFIRM_MSG,
		MSG_1190 = USE_LUCKITEM_CONFIRM_MSG,
		MSG_1182 = DISABLE_MESSAGE_LUCK_MAX,
		MSG_1183 = DISABLE_MESSAGE_BAD_LUCK,
		MSG_1193 = USE_ITEM_CONFIRM_MSG,
		MSG_1186 = DISABLE_MESSAGE_GATE_CHARGE,
		MSG_1189 = USE_HPITEM_CONFIRM_MSG,
		MSG_1181 = DISABLE_MESSAGE_DEAD,
		MSG_1188 = USE_MASSEGE,
		MSG_1187 = DISABLE_MESSAGE_NOT_REQUIRE_FLOOR,
		x4B5 = NOT_ENOUGH_OPEN_SHOP,
		x4B4 = DONT_HAVE_OPEN_SHOP,
	}

	/// <summary>
	/// ロストアーカイブ
	/// </summary>
	public enum LOST_ARCHIVE
	{
		/// <summary>
		/// Starts at 1255. Its fifteen members run to COMPLETE_LOST at 1269, just below NOTICE at
		/// 1270.
		/// </summary>
		TITLE = 1255,

		DESC,

		DUNGEON_LIST,

		LOST_LIST,

		ZOOM,

		STORED,

		AND_SO,

		AREA,

		STORE,

		LIMIT_TIME,

		CURRENT_FLOOR,

		FLOOR_PLAYER_COUNT,

		DUNGEON_INFO,

		EMPTY_LOST,

		/// <summary>
		/// Value 1269.
		/// </summary>
		COMPLETE_LOST,
		// Other names the callers use for the texts above.
		NoResidueAll = COMPLETE_LOST,
		NoResidue = EMPTY_LOST,
		等 = AND_SO,
	}

	/// <summary>
	/// おしらせ
	/// </summary>
	public enum NOTICE
	{
		/// <summary>
		/// Starts at 1270. Its six members run to COMMENT at 1275, and ELIMINATOR begins at 1276.
		/// </summary>
		TITLE = 1270,

		HEADER,

		EXTRA_KEYWORD,

		TO_EXTRA_NOTICE,

		TO_NORMAL_NOTICE,

		COMMENT,
		// Names the callers use: aliases of the texts above, then texts of their own (ids from 1388 on, rows in LocaleDef_Table.cs).
		EXTRA_NOTICE_SUBTITLE = 1599,
		EXTRA_NOTICE_DETERMINATION = 1600,
		CHANGE_NOTICE_BUTTON_NORMAL = TO_NORMAL_NOTICE,
		CHANGE_NOTICE_BUTTON_EXTRA = TO_EXTRA_NOTICE,
	}

	/// <summary>
	/// Starts at 1363. Its ten members run to VOTE_ADOPT at 1372, directly below GACHA at 1373.
	/// </summary>
	public enum PUBLIC_VIEWING
	{
		LIVE_ELIMINATE = 1363,

		LIVE_OPEN_KEY,

		LIVE_BATTLE_ENEMY,

		LIVE_ENTRY,

		LIVE_LOW_HP,

		LIVE_USE_COOP,

		PRIZE_DESC_MSG,

		ENTER_TITLE,

		ENTER_MSG,

		/// <summary>
		/// Value 1372. Adding a member after it would take 1373, which is GACHA's first key.
		/// </summary>
		VOTE_ADOPT,
		// Other names the callers use for the texts above.
		_1372_HERO_RESULT_VOTE_YOU = VOTE_ADOPT,
		_1369_HERO_RESULT__04_NORMAL = PRIZE_DESC_MSG,
		line_04_12 = LIVE_OPEN_KEY,
		line_04_13 = LIVE_ELIMINATE,
		line_04_15 = LIVE_ENTRY,
		line_04_16 = LIVE_LOW_HP,
		line_04_14 = LIVE_BATTLE_ENEMY,
		line_04_17 = LIVE_USE_COOP,
		line_04_00 = ENTER_TITLE,
		line_04_01 = ENTER_MSG,
	}

	/// <summary>
	/// ランカーズユニオン
	/// </summary>
	public enum RANKERS_UNION_BASE
	{
		/// <summary>
		/// ダンジョン誘うメッセージ
		/// </summary>
		DUNGEON_CHALLENGE_FRIEND_MSG = 346,

		/// <summary>
		/// From 347 to 379 every member carries an explicit value, one per key, so reordering
		/// members here does not change any key.
		/// </summary>
		REST_DIALOG_TITLE = 347,

		REST_DIALOG_MSG = 348,

		REST_DIALOG_HP_HEADER = 349,

		REST_DIALOG_LUCK_HEADER = 350,

		RIVAL_DIALOG_CLASS = 351,

		RIVAL_DIALOG_GRADE = 352,

		RIVAL_DIALOG_GET_PLANS_AVATAR = 353,

		RIVAL_DIALOG_BALLOON_UP_MSG = 354,

		RIVAL_DIALOG_BALLOON_DOWN_MSG = 355,

		REST = 356,

		CHANGE_AVATAR = 357,

		DECK_EDIT = 358,

		BINDER = 359,

		ACCOUNTING_SHOP = 360,

		USUALLY_SHOP = 361,

		MY_RANK = 362,

		RANKER_POINT_BONUS = 363,

		ENEMY_LOST = 364,

		SERIES_LOST = 365,

		NOTICE = 366,

		HELP = 367,

		RANKERS_UNION = 368,

		RANKERS_UNION_SUB_NAME = 369,

		NOT_EXIST_RANKING_BOARD_TITLE = 370,

		NOT_EXIST_RANKING_BOARD_MSG = 371,

		/// <summary>
		/// クレジット
		/// </summary>
		STAFF_ROLL = 372,

		/// <summary>
		/// 警告ポップアップ（ダンジョン入口）
		/// </summary>
		WARNING_LOW_HP_TITLE = 373,

		/// <summary>
		/// 警告ポップアップ（ダンジョン入口）
		/// </summary>
		WARNING_LOW_HP_CONTENT = 374,

		/// <summary>
		/// 警告ポップアップ（ダンジョン入口）
		/// </summary>
		WARNING_DECK_EMPTY_TITLE = 375,

		/// <summary>
		/// 警告ポップアップ（ダンジョン入口）
		/// </summary>
		WARNING_DECK_EMPTY_CONTENT = 376,

		/// <summary>
		/// 警告ポップアップ（ダンジョン入口）
		/// </summary>
		WARNING_HAVENT_MASTER_MEDAL_TITLE = 377,

		/// <summary>
		/// 警告ポップアップ（ダンジョン入口）
		/// </summary>
		WARNING_HAVENT_MASTER_MEDAL_CONTENT = 378,

		/// <summary>
		/// ランカーズ→ガチャ
		/// </summary>
		GACHA = 379,
		// Names the callers use: aliases of the texts above, then texts of their own (ids from 1388 on, rows in LocaleDef_Table.cs).
		UNION_START_TOP = 1601,
		UNION_START_UNDER = 1602,
		Language_0345 = 1603,
		MOVE_WARNING_001 = WARNING_LOW_HP_TITLE,
		MOVE_WARNING_001_DESC = WARNING_LOW_HP_CONTENT,
		MOVE_WARNING_AID_EMPTY = WARNING_DECK_EMPTY_TITLE,
		MOVE_WARNING_EMPTY = WARNING_DECK_EMPTY_CONTENT,
		MOVE_WARNING_MEDAL_001 = WARNING_HAVENT_MASTER_MEDAL_TITLE,
		MOVE_WARNING_MEDAL_001_DESC = WARNING_HAVENT_MASTER_MEDAL_CONTENT,
		RANKING_NOT_FIXED_DIALOG_TITLE = NOT_EXIST_RANKING_BOARD_TITLE,
		RANKING_NOT_FIXED_DIALOG_MESSAGE = NOT_EXIST_RANKING_BOARD_MSG,
		UI_REST_CONFIRM_TITLE = REST_DIALOG_TITLE,
		UI_REST_CONFIRM_CONTENT = REST_DIALOG_MSG,
		Language_0346 = DUNGEON_CHALLENGE_FRIEND_MSG,
	}

	/// <summary>
	/// ランキング
	/// </summary>
	public enum RANKING
	{
		/// <summary>
		/// Starts at 650. GRADE_STAR_1 to GRADE_STAR_7 are 652 to 658, GRADE_1 to GRADE_7 are 661
		/// to 667, and GRADE_n_SHORT are 680 to 686. The grade number n maps to a key by adding an
		/// offset within each group.
		/// </summary>
		GET_PLANS_CLASS_LIST = 650,

		CURRENT_RANK,

		GRADE_STAR_1,

		GRADE_STAR_2,

		GRADE_STAR_3,

		GRADE_STAR_4,

		GRADE_STAR_5,

		GRADE_STAR_6,

		GRADE_STAR_7,

		UP_RANK_MSG,

		CURRENT_RANK_MSG,

		GRADE_1,

		GRADE_2,

		GRADE_3,

		GRADE_4,

		GRADE_5,

		GRADE_6,

		GRADE_7,

		RANKING,

		RANK,

		GRADE,

		LOWEST,

		POINT_SYMBOL,

		GET_POINT,

		HELD_PERIOD_FORMAT,

		RESULT_MSG,

		AGGREGATION_INTERVAL,

		POINT,

		RECEIVE_CLASS_COS_INFO_TITLE,

		RECEIVE_CLASS_COS_INFO_CONTENT,

		GRADE_1_SHORT,

		GRADE_2_SHORT,

		GRADE_3_SHORT,

		GRADE_4_SHORT,

		GRADE_5_SHORT,

		GRADE_6_SHORT,

		/// <summary>
		/// Value 686, the last RANKING key.
		/// </summary>
		GRADE_7_SHORT,
		// Names the callers use: aliases of the texts above, then texts of their own (ids from 1388 on, rows in LocaleDef_Table.cs).
		UI_MY_RANK = 1604,
		ID_7_HUNGRY = 1605,
		RESULT_TITLE = 1606,
		ID_5_RANKING_SELF = 1607,
		ID_6_RANKING_CURRENT = 1608,
		RANK_RESULT_TITLE = 1609,
		RANK_RESULT_DETAIL = 1610,
		RN_NO_PLACE = LOWEST,
		RN_PLACE_RANK = RANK,
		FORCE1 = GRADE_1,
		FORCE2 = GRADE_2,
		FORCE3 = GRADE_3,
		FORCE4 = GRADE_4,
		FORCE5 = GRADE_5,
		FORCE6 = GRADE_6,
		FORCE7 = GRADE_7,
		GRADE_1_STARS = GRADE_STAR_1,
		GRADE_2_STARS = GRADE_STAR_2,
		GRADE_3_STARS = GRADE_STAR_3,
		GRADE_4_STARS = GRADE_STAR_4,
		GRADE_5_STARS = GRADE_STAR_5,
		GRADE_6_STARS = GRADE_STAR_6,
		GRADE_7_STARS = GRADE_STAR_7,
		STRING_674 = HELD_PERIOD_FORMAT,
		STRING_671 = LOWEST,
		RANK_NOT_RANKIN = LOWEST,
		NUMBER_CHAR = RANK,
		MIRAGE_COIN_SHORT = POINT_SYMBOL,
		CURRENCY_POINT_1 = POINT_SYMBOL,
		PRESELECTION_TIME_CURRENT_NOT_RANKING = LOWEST,
		_671 = LOWEST,
	}

	/// <summary>
	/// ランキングボード
	/// </summary>
	public enum RANKING_BOARD
	{
		/// <summary>
		/// Starts at 380, right after RANKERS_UNION_BASE.GACHA at 379. It runs to NO_CANDIDATE at
		/// 389, just below DUNGEON's first key, 390.
		/// </summary>
		GET_MASTER_MEDAL_CONFIRM_TITLE = 380,

		GET_MASTER_MEDAL_CONFIRM_CONTENT,

		RECEIVE_MASTER_MEDAL_CONFIRM_TITLE,

		RECEIVE_MASTER_MEDAL_CONFIRM_CONTENT,

		GET_MASTER_MEDAL_CONFIRM_DESC,

		GET_MASTER_MEDAL_WARNING,

		GET_MASTER_MEDAL_RESULT_TITLE,

		MASTER_MEDAL_ACQUIRED_TITLE,

		MASTER_MEDAL_ACQUIRED_CONTENT,

		/// <summary>
		/// Value 389. Adding a member after it would take 390, which is already
		/// DUNGEON.REPLY_CHARGE_SEARCHING.
		/// </summary>
		NO_CANDIDATE,
		// Names the callers use: aliases of the texts above, then texts of their own (ids from 1388 on, rows in LocaleDef_Table.cs).
		POINT_UP_NAME_2 = 1611,
		M0380 = GET_MASTER_MEDAL_CONFIRM_TITLE,
		M0381 = GET_MASTER_MEDAL_CONFIRM_CONTENT,
		M0382 = RECEIVE_MASTER_MEDAL_CONFIRM_TITLE,
		M0383 = RECEIVE_MASTER_MEDAL_CONFIRM_CONTENT,
		M0386 = GET_MASTER_MEDAL_RESULT_TITLE,
		M0389 = NO_CANDIDATE,
		M0387 = MASTER_MEDAL_ACQUIRED_TITLE,
		M0388 = MASTER_MEDAL_ACQUIRED_CONTENT,
	}

	/// <summary>
	/// シリアルコード
	/// </summary>
	public enum SERIAL_CODE
	{
		/// <summary>
		/// Starts at 1321, right after HERO's last key, CLEAR_DIALOG_REWARD_MSG at 1320. Its eight
		/// members run to 1328.
		/// </summary>
		TITLE = 1321,

		HEADER,

		TOP_TITLE,

		TOP_CONTENT,

		BOTTOM_TITLE,

		BOTTOM_CONTENT,

		RECEIVED_TITLE,

		/// <summary>
		/// Value 1328. The next key used is SYMBOL.PLUS at 1349.
		/// </summary>
		RECEIVED_CONTENT,
		// Other names the callers use for the texts above.
		ENTERING_COMPLETE_TITLE = RECEIVED_TITLE,
		ENTERING_COMPLETE_CONTENT = RECEIVED_CONTENT,
	}

	/// <summary>
	/// ショップ
	/// </summary>
	public enum SHOP
	{
		/// <summary>
		/// From 1213 to 1254, every member carries an explicit value. LOST_ARCHIVE begins at 1255.
		/// </summary>
		AGE_ADULT = 1213,

		AGE_CHILDREN = 1214,

		AGE_REGIST_CONFIRM_MSG = 1215,

		AGE_REGIST_CONTENT_WARNING = 1216,

		AGE_REGIST_MSG = 1217,

		AGE_REGIST_TITLE = 1218,

		AGE_YOUTH = 1219,

		AMOUNT_LIMIT_CHILDREN = 1220,

		AMOUNT_LIMIT_YOUTH = 1221,

		BILLING_SHOP = 1222,

		BILLING_PROHIBITED_BY_AGE_LIMIT_MSG = 1223,

		BUY_CANCEL_MSG = 1224,

		BUY_CANCEL_TITLE = 1225,

		BUY_CONFIRM_TITLE = 1226,

		BUY_FAILED_MSG = 1227,

		BUY_FAILED_TITLE = 1228,

		BUY_SUCCEED_MSG = 1229,

		BUY_SUCCEED_TITLE = 1230,

		BUY_WITH_MONEY_CONFIRM_MSG = 1231,

		BUY_WITH_STONE_CONFIRM_MSG = 1232,

		DISABLED_BUY_MSG = 1233,

		INVALID_BIRTHDAY_MSG = 1234,

		NON_BILLING_SHOP = 1235,

		NON_BILLING_SHOP_CATEGORY_SELECT = 1236,

		NOT_ENOUGH_MONEY_MSG = 1237,

		NOT_ENOUGH_STONE_MSG = 1238,

		PERIOD_ADULT = 1239,

		PERIOD_CHILDREN = 1240,

		PERIOD_YOUTH = 1241,

		PRODUCT_DESC = 1242,

		PRODUCT_DESC_BONUS = 1243,

		BUY_REMAINING_TIME = 1244,

		BUY_REMAINING_COUNT = 1245,

		INVALID_PRICE = 1246,

		LIMITED_DATE = 1247,

		LIMITED_COUNT = 1248,

		DISABLE_BUY_TITLE = 1249,

		DISABLE_BUY_MSG_HERO_DUNGEON = 1250,

		DISABLE_BUY_MSG_BABEL_HIGH_FLOOR = 1251,

		DISABLE_BUY_MSG_BINDER_MAX = 1252,

		BILLING_SHOP_DISABLE_TITLE = 1253,

		BILLING_SHOP_DISABLE_MSG = 1254,
		// Names the callers use: aliases of the texts above, then texts of their own (ids from 1388 on, rows in LocaleDef_Table.cs).
		PURCHASE_NOT_ALLOWED = 1612,
		PURCHASE_ERROR = 1613,
		PURCHASE_SUCCESS = BUY_SUCCEED_MSG,
		PURCHASE_FAILURE = BUY_FAILED_MSG,
		DIALOG_OVER_BILLING_LIMIT = 1614,
		BUY_CONFIRM_095_001 = DISABLE_BUY_MSG_HERO_DUNGEON,
		BUY_CONFIRM_089_001 = DISABLE_BUY_MSG_BABEL_HIGH_FLOOR,
		HERO_MAX_STAR_COUNT_TITLE = DISABLE_BUY_TITLE,
		TITLE_BILLING = BILLING_SHOP,
		TITLE_NON_BILLING_CATEGORY = NON_BILLING_SHOP_CATEGORY_SELECT,
		TITLE_NON_BILLING = NON_BILLING_SHOP,
		NON_BILLING_TIME_LIMIT = LIMITED_DATE,
		NON_BILLING_COUNT_LIMIT = LIMITED_COUNT,
		BILL_AGE_AUTH_ERROR = INVALID_BIRTHDAY_MSG,
		NON_BILLING_TIME_LIMIT_INFO = BUY_REMAINING_TIME,
		NON_BILLING_COUNT_LIMIT_INFO = BUY_REMAINING_COUNT,
		SOLD_OUT = INVALID_PRICE,
		BILL_DESC_BONUS = PRODUCT_DESC_BONUS,
		BILL_DESC = PRODUCT_DESC,
		_1232_MESSAGE_ShopBuyToStone = BUY_WITH_STONE_CONFIRM_MSG,
		_1238_DIALOG_NotEnoughStoneToShopBuy = NOT_ENOUGH_STONE_MSG,
		_1231_MESSAGE_ShopBuyToMoney = BUY_WITH_MONEY_CONFIRM_MSG,
		_1237_DIALOG_NotEnoughMoneyToShopBuy = NOT_ENOUGH_MONEY_MSG,
		_1226_DIALOG_ShopBuyConfirm = BUY_CONFIRM_TITLE,
		TITLE_BILLING_UNAVAILABLE = BILLING_SHOP_DISABLE_TITLE,
		DIALOG_BILLING_UNAVAILABLE_ON_APP_SETTING = BILLING_SHOP_DISABLE_MSG,
		_1230_DIALOG_ShopBuySucceed = BUY_SUCCEED_TITLE,
		_1229_DIALOG_ShopBuySucceed = BUY_SUCCEED_MSG,
		_1228_DIALOG_ShopBuyFailed = BUY_FAILED_TITLE,
		_1227_DIALOG_ShopBuyFailed = BUY_FAILED_MSG,
		DIALOG_ADD_TO_MENU_CARD_OVERFLOW = DISABLE_BUY_MSG_BINDER_MAX,
	}

	/// <summary>
	/// Starts at 1349 and runs to MUL at 1352.
	/// </summary>
	public enum SYMBOL
	{
		PLUS = 1349,

		PLUS_OR_MINUS,

		PERCENT,

		MUL,
		// Texts the callers use, with ids of their own from 1388 on (rows in LocaleDef_Table.cs).
		DAT = 1615,
		USED_NUM_MSG = 1616,
	}

	/// <summary>
	/// タイトル
	/// </summary>
	public enum TITLE
	{
		/// <summary>
		/// Starts at 248 and runs implicitly to BILLING_ALERT_CONTINUE at 261.
		/// </summary>
		START_BUTTON = 248,

		CONNECT_BRIDGE_TITLE,

		CONNECT_BRIDGE_CONTENT,

		CONNECT_OFFICIAL_SITE_TITLE,

		CONNECT_OFFICIAL_SITE_CONTENT,

		BILLING_PRODUCT_DETAIL_CONNECT_FAILED_TITLE,

		BILLING_PRODUCT_DETAIL_CONNECT_FAILED_DESC,

		BILLING_ALERT_TITLE,

		BILLING_ALERT_DESC,

		BILLING_ALERT_DESC_IOS,

		BILLING_ALERT_DESC_ANDROID,

		BILLING_ALERT_DESC_QUESTION,

		BILLING_ALERT_RETURN,

		/// <summary>
		/// Value 261.
		/// </summary>
		BILLING_ALERT_CONTINUE,
		// Names the callers use: aliases of the texts above, then texts of their own (ids from 1388 on, rows in LocaleDef_Table.cs).
		TITLE_BILLING_UNAVAILABLE = 1617,
		DIALOG_BILLING_UNAVAILABLE = 1618,
		TITLE_600 = 1619,
		TITLE_601 = 1620,
		TITLE_603 = 1621,
		TITLE_604 = 1622,
		TITLE_605 = 1623,
		TITLE_606 = 1624,
		STORE_ERROR1_TITLE = BILLING_PRODUCT_DETAIL_CONNECT_FAILED_TITLE,
		STORE_ERROR1_CONTENT = BILLING_PRODUCT_DETAIL_CONNECT_FAILED_DESC,
	}

	/// <summary>
	/// 宝箱
	/// </summary>
	public enum TREASURE
	{
		/// <summary>
		/// Starts at 742. TYPE_STONE is pinned to 748 below, so the six implicit members must stay
		/// exactly six.
		/// </summary>
		TYPE_CARD = 742,

		TYPE_ITEM,

		TYPE_LOST,

		TYPE_MONEY,

		GET,

		GET_MSG,

		/// <summary>
		/// Explicit 748 equals what counting up would give, right after GET_MSG at 747. GIFT then
		/// starts at 749.
		/// </summary>
		TYPE_STONE = 748,
		// Other names the callers use for the texts above.
		FOUND_TREASURE_GET_TITLE = GET,
		FOUND_TREASURE_GET_MESSAGE = GET_MSG,
		TT746 = GET,
		TT747 = GET_MSG,
		F0746 = GET,
		F0747 = GET_MSG,
		TREASURE_EURO = TYPE_MONEY,
		TREASURE_STONE = TYPE_STONE,
		TREASURE_LOST = TYPE_LOST,
		ID_00745 = TYPE_MONEY,
		ID_00748 = TYPE_STONE,
		ID_00742 = TYPE_CARD,
		ID_00743 = TYPE_ITEM,
		ID_00744 = TYPE_LOST,
	}


}
