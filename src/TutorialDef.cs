/// <summary>
/// Fixed lists for the guided tutorial, grouped as four nested enums. Each member takes an implicit
/// int value from its position, counting up from zero. Inserting, removing or reordering members
/// therefore renumbers every member after that point.
/// </summary>
public static class TutorialDef
{
	// for enum.

	// IDに紐付く処理を保持
	public enum ACTION
	{
		/// <summary>
		/// Zero, so a default ACTION field or an uninitialised array slot reads as NONE without any
		/// explicit assignment.
		/// </summary>
		NONE,				// 何もしない

		/// <summary>
		/// Each entry names a kind of work a tutorial step performs. The ID enum names the steps
		/// themselves, so the two lists are independent and their numeric values never correspond.
		/// </summary>
		MESSAGE,			// メッセージの追加
		CHANGE_UI_STATUS,	// BaseSceneDirector の UI のステータス変更例外用
		ADD_CARD,			// フィールドにカードの追加
		ADD_ITEM,			// アイテムの追加
		CHANGE_FLAG,		// チュートリアルフラグの操作
		CHECK_TRIGGER,		// トリガーチェック関数
		CHECK_TRAP,			// トラップのタイプチェック
		CHECK_HP,			// HPのチェック
		CHECK_POINT,		// チェックポイント制御
		MOVE_CAMERA,		// カメラ移動
		CHECK_ITEM,			// アイテムネーム制御
		CHECK_DECK_CARD_TYPE,	// デッキにあるカードタイプ
		REAL_PLAYER,		// リアルプレイヤーの操作
		END,				// 終了
		CHECK_DECK,			// デッキ内のカードチェック
		CHECK_LV,			// レベルチェック
		SUB_HP,				// HP減少

		/// <summary>
		/// Grouped apart from the checks and effects above, but the blank line has no effect on
		/// numbering: this member simply takes the next value after SUB_HP.
		/// </summary>
		ADD_TO_HAND_CARD,		// 指定カードを推奨カードにする

		ADD_ARROW_ICON,			// 指定したカードやメニュー画面にあるものに矢印アイコンの追加
		REMOVE_ARROW_ICON,		// 指定したカードやメニュー画面にある矢印アイコンを削除
		ADD_CB_TO_BUTTON,		// UI overの上にあるものにタッチ時の関数を登録する
		LIMIT_HAND_CARD,		// 手札を推奨カードにする処理
		CHECK_ASSIST,			// アシスト中かどうか
		// Names the callers use: values of their own, then other names of the values above.
		DESIGNATE_POINT_UNLOCK = 24,
		CROSS_BORDER = CHECK_TRIGGER,
		DECK_CHECK = CHECK_DECK,
		FORMATIONCARD_CHECK = CHECK_ASSIST,
		DISPLAY = MESSAGE,
		MODAL = CHANGE_UI_STATUS,
		CHANGE_SCENE = CHECK_TRAP,
		CHECK_LEVEL = CHECK_LV,
		CHECK_POINT_ID = CHECK_POINT,
		CAMERA_FORCUS = MOVE_CAMERA,
		CHANGE_HADN = ADD_TO_HAND_CARD,
		DISP_POINT_SELECTION_ICON = ADD_ARROW_ICON,
		CLEAR_POINT_SELECTION_ICON = REMOVE_ARROW_ICON,
		ADD_CALLBACK_TO_BUTTON = ADD_CB_TO_BUTTON,
		FORCE_REMOVE_HANDCARD = LIMIT_HAND_CARD,
		ITEM_CHECK = CHECK_ITEM,
	}

	// スクリプトのドキュメントを簡単に探し出すためにIDの名前にタグを付ける
	public enum ID
	{
		/// <summary>
		/// Zero, so default(ID) and any uninitialised ID field mean no tutorial step.
		/// </summary>
		NONE,					// Default値

		// ダンジョン入口

		/// <summary>
		/// 「出発：強敵ダンジョン！」へ指記号
		/// </summary>
		FIRST_SUPPORT,

		/// <summary>
		/// 名前を入力
		/// </summary>
		NAME_INPUT,

		/// <summary>
		/// 最初の世界地図のUI制御
		/// </summary>
		FIRST_WORLDMAP_UI_SET,

		/// <summary>
		/// 初見
		/// </summary>
		BEFOR_INFO,

		/// <summary>
		/// 訓練の塔へ指記号
		/// </summary>
		ADD_ARROW_TO_TRAINING_BABEL,

		/// <summary>
		/// 先に訓練の塔へ指記号消去
		/// </summary>
		REMOVE_ARROW_TO_TRAINING_BABEL_01,


		/// <summary>
		/// 出発地点へ指記号
		/// </summary>
		ADD_ARROW_TO_START,

		/// <summary>
		/// 出発地点へ指記号消去
		/// </summary>
		REMOVE_ARROW_TO_START,

		/// <summary>
		/// 訓練の塔へ指記号
		/// </summary>
		ADD_ARROW_TO_TRAINING_BABEL_02,

		/// <summary>
		/// 出発ボタンに説明処理
		/// </summary>
		ADD_ONCLICK_START_DUNGEON,

		/// <summary>
		/// 出発ボタンへ指記号(消す)
		/// </summary>
		REMOVE_ARROW_TO_START_1F,

		/// <summary>
		/// 出発ボタンへ指記号
		/// </summary>
		ADD_ARROW_TO_START_1F,

		/// <summary>
		/// 出発ボタンに説明処理(フロア画面の出発ボタン
		/// </summary>
		ADD_ON_CLICK_CLOSE_SELECT_FLOOR,

		/// <summary>
		/// 移動カードのUIに設定してある&移動ボタンの指記号を消す
		/// </summary>
		REMOVE_ARROW_TO_START_FLOOR,

		/// <summary>
		/// 移動カードのUIに設定してある&移動ボタンの指記号を表示
		/// </summary>
		ADD_ARROW_TO_START_FLOOR,

		/// <summary>
		/// 訓練の塔へ指記号
		/// </summary>
		SKIP_ADD_ARROW_TO_TRAINING_BABEL_02,

		// 1F

		/// <summary>
		/// 移動
		/// </summary>
		D1F_ADD_MOVE,

		/// <summary>
		/// 手札1制限
		/// </summary>
		D1F_LIMIT_HANDCARD,

		/// <summary>
		/// カードに関して説明
		/// </summary>
		D1F_DESCRIPTION_1,

		/// <summary>
		/// 移動カードのイベント付き説明(8行目
		/// </summary>
		D1F_MOVE_CARD_DESCRIPTION,

		/// <summary>
		/// 移動カードの移動先説明追加
		/// </summary>
		D1F_MOVE_CARD_ADD,

		/// <summary>
		/// 移動カードに説明関数の設置
		/// </summary>
		D1F_ADD_ONCLICK_MOVE_CARD_CB,

		/// <summary>
		/// 移動カードボタンへ指記号
		/// </summary>
		D1F_ADD_ARROW_TO_MOVE_CARD_BUTTON,

		/// <summary>
		/// 移動カードボタンへ指記号消去
		/// </summary>
		D1F_REMOVE_ARROW_MOVE_CARD_BUTTON,

		/// <summary>
		/// 移動カード選択
		/// </summary>
		D1F_SELECT_MOVE_CARD_01,

		/// <summary>
		/// 移動カード選択
		/// </summary>
		D1F_SELECT_MOVE_CARD_02,

		/// <summary>
		/// 移動カードを消す
		/// </summary>
		D1F_REMOVE_ARROW_BY_FRAME_IN_HANDCARD,

		/// <summary>
		/// 移動カードを表示
		/// </summary>
		D1F_ADD_ARROW_BY_FRAME_IN_HANDCARD,

		/// <summary>
		/// 移動カード02 の指記号
		/// </summary>
		D1F_ADD_ARROW_MOVE_CARD_02,

		/// <summary>
		/// キャラクター選択画面で指記号消去用
		/// </summary>
		D1F_OPEN_CHARA_SELECT_REMOVE_ARROW,

		/// <summary>
		/// キャラクター選択画面から世界窯に戻る正引き用
		/// </summary>
		D1F_CLOSE_CHARA_SELECT_ADD_ARROW,

		/// <summary>
		/// These four carry no summary. The names pair each with an arrow or selection step above,
		/// following the CHANGE_FLAG action's naming. Appending here shifts every later ID by one.
		/// </summary>
		D1F_CHANGE_FLAG_ADD_ARROW_MOVE_CARD_01,
		D1F_CHANGE_FLAG_ADD_ARROW_MOVE_CARD_02,
		D1F_CHANGE_FLAG_CLOSE_CHARA_SELECT_ADD_ARROW,
		D1F_CHANGE_FLAG_SELECT_MOVE_CARD_02,

		/// <summary>
		/// 説明&TurnEnd
		/// </summary>
		D1F_AFTER_MOVE_CARD_USE_1,

		/// <summary>
		/// 幸運の区画、テレポートのアナウンス
		/// </summary>
		LUCK_UP_AREA_CAMERA_MOVE,

		/// <summary>
		/// 説明&TurnEnd
		/// </summary>
		D1F_AFTER_MOVE_CARD_USE_2,

		/// <summary>
		/// 宝箱エリアのチェック
		/// </summary>
		TRESURE_AREA_CHECK,

		/// <summary>
		/// 連続行動に備えてカメラ移動
		/// </summary>
		TRESURE_AREA_CAMERA_MOVE,

		/// <summary>
		/// 宝箱エリア説明
		/// </summary>
		TRESURE_AREA_MESSAGE,

		/// <summary>
		/// 宝箱アイコンに指記号を
		/// </summary>
		D1F_ADD_ARROW_ICON_TO_TREASURE_ICON_01,

		/// <summary>
		/// 宝箱のUI内の宝箱アイコンに指記号を
		/// </summary>
		D1F_ADD_ARROW_ICON_TO_TREASURE_ICON_02,

		/// <summary>
		/// 宝箱選択を促す
		/// </summary>
		TRESURE_SELECT,

		/// <summary>
		/// 宝箱アイコンの指記号を消す
		/// </summary>
		D1F_REMOVE_ARROW_ICON_TREASURE_01,


		/// <summary>
		/// お宝入手の見出し
		/// </summary>
		TRESURE_AREA_GET,

		/// <summary>
		/// The spelling differs from the TRESURE_ entries around it. Callers must use each name
		/// exactly as written, since both spellings exist side by side.
		/// </summary>
		TREASURE_AREA_GET_MESSAGE,

		/// <summary>
		/// 連続行動に備えてのカメラ移動先Setのストップウォッチで
		/// サボり防止チェック
		/// </summary>
		D1F_END_CHECK,


		/// <summary>
		/// The floor-two steps have no comments; their order is only the order they are declared
		/// in.
		/// </summary>
		D2F_CAMERA_MOVE,
		D2F_DESCRIPTION_IN,
		D2F_BATTLE_UI,
		D2F_ENEMY_ENCOUNTER,
		D2F_AFTER_BATTLE,
		D2F_ENEMY_CAMERA_MOVE,
		D2F_LUCK_INFO,
		D2F_SECOND_BATTLE,
		D2F_LV_UP,

		/// <summary>
		/// 索敵エリアへの説明追加
		/// </summary>
		D3F_ADD_SEARCH_ENEMY,

		/// <summary>
		/// 手札1制限
		/// </summary>
		D3F_LIMIT_HANDCARD,

		/// <summary>
		/// 先輩Rpの登場
		/// </summary>
		D3F_RP_ENTRY,

		/// <summary>
		/// 協力プレイのカードに関する説明コールバック追加
		/// </summary>
		D3F_ADD_ONCLICK_COOP_CARD_CB,

		/// <summary>
		/// 協力プレイのカードに関する説明
		/// </summary>
		D3F_DESCRIPTION_IN,

		/// <summary>
		/// 交換するカードに説明追加
		/// </summary>
		D3F_COOP_CARD_ADD,

		/// <summary>
		/// 協力カードに矢印追加
		/// </summary>
		D3F_ADD_ARROW_TO_COOP_CARD_BUTTON,

		/// <summary>
		/// 協力カード01に矢印消去
		/// </summary>
		D3F_REMOVE_ARROW_COOP_CARD_01,

		/// <summary>
		/// 協力カードの説明を見たらここへ
		/// </summary>
		D3F_ADD_ARROW_TO_COOP_CARD_BUTTON_BY_ON_CLICK_COOP,

		/// <summary>
		/// 協力カードに矢印消去
		/// </summary>
		D3F_REMOVE_ARROW_COOP_CARD_BUTTON,

		/// <summary>
		/// 協力カードに矢印追加
		/// </summary>
		D3F_ADD_ARROW_COOP_CARD_01,

		/// <summary>
		/// 使うカードを選択させる指記号消去
		/// </summary>
		D3F_REMOVE_ARROW_COOP_CARD_02,

		/// <summary>
		/// 使うカードを選択させる指記号追加
		/// </summary>
		D3F_ADD_ARROW_COOP_CARD_02,

		/// <summary>
		/// キャラクター選択画面で使うカードを選択させる指記号消去
		/// </summary>
		D3F_OPEN_CHARA_SELECT_REMOVE_ARROW,

		/// <summary>
		/// キャラクター選択画面から世界窯に戻る正引き用
		/// </summary>
		D3F_CLOSE_CHARA_SELECT_ADD_ARROW,

		/// <summary>
		/// 協力プレイのカードの詳細UI表示
		/// </summary>
		D3F_COOP_CARD_USE_UI,

		/// <summary>
		/// The numbered suffixes 01 to 04 are distinct members. Adding one to this group renumbers
		/// everything declared after it.
		/// </summary>
		D3F_CHANGE_FLAG_ADD_ARROW_COOP_CARD_01,
		D3F_CHANGE_FLAG_ADD_ARROW_COOP_CARD_02,
		D3F_CHANGE_FLAG_ADD_ARROW_COOP_CARD_03,
		D3F_CHANGE_FLAG_ADD_ARROW_COOP_CARD_04,

		/// <summary>
		/// Rpの返信
		/// </summary>
		D3F_RP_REPLY,

		/// <summary>
		/// 使用時の説明
		/// </summary>
		D3F_COOP_CARD_USE_DESC,


		D3F_AFTER_COOP_CARD_USE,
		D3F_EXEC_INFO,

		/// <summary>
		/// 情報交換チェック
		/// </summary>
		D3F_AREA_CHECK,

		D3F_INFO_EXCHANGE_CAMERA_MOVE,
		D3F_INFO_EXCHANGE,

		/// <summary>
		/// 先輩レンジャーの呪いでデバフを起こす処理
		/// </summary>
		D4F_CURE_HP_DEBUFF,

		/// <summary>
		/// 先輩Rpの登場
		/// </summary>
		D4F_RP_ENTRY,

		/// <summary>
		/// Rpの情報の独自演出
		/// </summary>
		D4F_RP_OPEN_POINT,

		D4F_DESCRIPTION_IN,

		// 敵発見
		D4F_GOOD_JOB_UI,
		D4F_GOOD_JOB,
		D4F_UI,

		D4F_TRAP_POISON_FLAG,
		D4F_TRAP_POISON,
		D4F_FIRST_KILL_ENEMY_FLAG,

		/// <summary>
		/// トラップかかった後の救援要請演出
		/// </summary>
		D4F_RP_TRAP_POISON,

		/// <summary>
		/// Rpの情報によるカード制限
		/// </summary>
		D4F_LIMIT_COOP_CARD,

		/// <summary>
		/// Rpの情報によるカードの説明追加
		/// </summary>
		D4F_RP_TRAP_MSG,

		/// <summary>
		/// 交換するカードに説明追加
		/// </summary>
		D4F_COOP_CARD_ADD,

		/// <summary>
		/// 協力プレイのカードに関する説明コールバック追加
		/// </summary>
		D4F_ADD_ONCLICK_COOP_CARD_CB,

		/// <summary>
		/// 交換するカードから先輩カードUIをみるへ指記号
		/// </summary>
		D4F_ADD_ARROW_TO_COOP_CARD_BUTTON,

		/// <summary>
		/// 協力カードに矢印消去
		/// </summary>
		D4F_REMOVE_ARROW_COOP_CARD_01,

		/// <summary>
		/// 協力カードの説明を見たらここへ
		/// </summary>
		D4F_ADD_ARROW_TO_COOP_CARD_BUTTON_BY_ON_CLICK_COOP,

		/// <summary>
		/// 協力カードに矢印消去
		/// </summary>
		D4F_REMOVE_ARROW_COOP_CARD_BUTTON,

		/// <summary>
		/// 協力カードに矢印追加
		/// </summary>
		D4F_ADD_ARROW_COOP_CARD_01,

		/// <summary>
		/// 使うカードを選択させる指記号消去
		/// </summary>
		D4F_REMOVE_ARROW_COOP_CARD_02,

		/// <summary>
		/// 使うカードを選択させる指記号追加
		/// </summary>
		D4F_ADD_ARROW_COOP_CARD_02,

		/// <summary>
		/// キャラクター選択画面で使うカードを選択させる指記号消去
		/// </summary>
		D4F_OPEN_CHARA_SELECT_REMOVE_ARROW,

		/// <summary>
		/// キャラクター選択画面から世界窯に戻る正引き用
		/// </summary>
		D4F_CLOSE_CHARA_SELECT_ADD_ARROW,

		/// <summary>
		/// 協力プレイのカードの詳細UI表示
		/// </summary>
		D4F_COOP_CARD_USE_UI,

		/// <summary>
		/// Same pattern as the floor-three group, but with only three members.
		/// </summary>
		D4F_CHANGE_FLAG_ADD_ARROW_COOP_CARD_01,
		D4F_CHANGE_FLAG_ADD_ARROW_COOP_CARD_02,
		D4F_CHANGE_FLAG_ADD_ARROW_COOP_CARD_03,

		/// <summary>
		/// 敵発見&チェックポイントのオメデトウ
		/// </summary>
		D4F_BATTLE_CHECK_POINT,

		D4F_AFTER_BATTLE,

		/// <summary>
		/// 敗北チェック
		/// </summary>
		D4F_CHECK_LOST_01,


		D5F_DESCRIPTION_IN,
		D5F_CHECK_LOST_01,


		D6F_DESCRIPTION_IN,

		/// <summary>
		/// 大迷宮クリアの担保処理
		/// </summary>
		FIRST_DUNGEON_CLEAR_FLAG,

		/// <summary>
		/// Pairs with D6F_CHECK_STAIRS_02 further down; the two are separate members with separate
		/// values.
		/// </summary>
		D6F_CHECK_STAIRS,					// 次へ進む処理

		FIRST_DUNGEON_CLEAR_UI,				// 大迷宮クリア関数
		FIRST_DUNGEON_CLEAR_01,				// 大迷宮クリア(クリアしたメッセージの小見出し
		FIRST_DUNGEON_CLEAR_02,				// 大迷宮クリア(クリアしたメッセージの内容

		ADD_ARROW_TO_BASE_01,				// 世界窯導入の説明

		FIRST_BASE_IN_MESSAGE,				// 初世界窯メッセージ

		FIRST_BASE_IN_UI,					// 初世界海 Base Director の UIの設定

		ADD_ONCLICK_ARCHIVE_01,				// 書庫に説明を追加する
		ADD_ONCLICK_ARCHIVE_BACK,			// 書庫から戻るボタンに説明を追加する

		ADD_ONCLICK_LOST_BUTTON_01,			// 失われた物探しの受注メニュー開くに説明を追加する

		ADD_ARROW_TO_ARCHIVE_01,			// 書庫で指記号
		REMOVE_ARROW_ARCHIVE_01,
		ADD_ARROW_LOST_BUTTON_01,			// 失われた物探しの受注メニュー開く
		REMOVE_ARROW_LOST_02,

		ADD_ARROW_ARCHIVE_02,				// 書庫で指記号(バック作業有り
		REMOVE_ARROW_LOST_BUTTON_01,		// 失われた物探しの受注メニュー開く

		// skip
		SKIP_ADD_ARROW_ARCHIVE_02,			// 書庫で指記号(バック作業有り)

		ARCHIVE_DESCRIPTION_IN,				// 1Dダンジョンクリア後の、書庫侵入初回時の説明
		CONV_FLORENCE,						// フローレンスとの会話
		CARD_ADD,							// 2Fへ向うカードの追加とアイテムの付与

		SHOP_OPEN,							// 店開くの追加
		ADD_ONCLICK_SHOP,					// お店で指記号

		ADD_ONCLICK_ITEM_BUTTON,				// アイテム屋で指記号
		ADD_ONCLICK_STONE_BUTTON,			// マナストーンで指記号

		ADD_ARROW_TO_SHOP_01,				// お店で指記号
		REMOVE_ARROW_SHOP,
		ADD_ARROW_ITEM_BUTTON,				// アイテム屋で指記号
		REMOVE_ARROW_ITEM_02,
		ADD_ARROW_SHOP_02,					// お店で指記号
		SKIP_ADD_ARROW_SHOP_01,				// お店で指記号
		REMOVE_ARROW_ITEM_BUTTON,			// アイテム屋で指記号
		SKIP_ADD_ARROW_SHOP_02,				// お店で指記号
		REMOVE_ARROW_STONE_BUTTON,

		SHOP_DESCRIPTION_IN,				// お店マニュアル描画

		UNION_ITEM_OPEN,					// 倉庫説明
		CONV_BARCA,							// バルカ隊長との会話

		SKIP_CONV_BARCA_RESTART,			// スキップ時のバルカ隊長との会話
		CONV_BARCA_RESTART,					// バルカ隊長との会話

		SKIP_CONV_BARCA,					// スキップ時のバルカ隊長との会話

		UNION_DECK_OPEN,					// デッキ編成への説明
		UNION_DECK_OPEN_RESTART,			// リスタート時のデッキ編成への説明

		ADD_ONCLICK_MYROOM_DECK_EDIT_01,	// 編成で指記号
		ADD_ARROW_TO_MYROOM_DECK_EDIT_01,	// 編成で指記号

		/// <summary>
		/// SKIP_ variants sit between the normal ones rather than at the end. Each is still its own
		/// value, so matching must use the exact name.
		/// </summary>
		SKIP_ADD_ONCLICK_MYROOM_DECK_EDIT_02,// 編成で指記号
		SKIP_ADD_ARROW_TO_MYROOM_DECK_EDIT_02,// 編成で指記号

		ADD_ONCLICK_MYROOM_DECK_EDIT_02,	// 編成で指記号
		ADD_ARROW_TO_MYROOM_DECK_EDIT_02,	// 編成で指記号

		SKIP_ADD_ONCLICK_MYROOM_DECK_EDIT_01,	// 編成で指記号
		SKIP_ADD_ARROW_TO_MYROOM_DECK_EDIT_01,	// 編成で指記号
		REMOVE_ARROW_MYROOM_DECK_EDIT_01,

		ADD_ARROW_DECK_EDIT_01,				// デッキ編成へ指記号
		ADD_ONCLICK_DECK_EDIT_BUTTON_01,
		REMOVE_ARROW_DECK_EDIT_02,
		ADD_ARROW_DECK_EDIT_02,				// バルカ隊長での世界窯画面のデッキ編成手続きボタンへ指記号
		REMOVE_ARROW_DECK_EDIT_BUTTON_01,

		DECK_EDIT_FIRST,					// デッキ編成到達のしおり
		DECK_EDIT_DESC,						// デッキ編成の説明

		/// <summary>
		/// These five share one comment but are five distinct members, numbered consecutively.
		/// </summary>
		SKIP_UNION_DECK_OPEN_01,			// デッキ編成の説明02
		SKIP_UNION_DECK_OPEN_02,			// デッキ編成の説明02
		SKIP_UNION_DECK_OPEN_03,			// デッキ編成の説明02
		SKIP_UNION_DECK_OPEN_04,			// デッキ編成の説明02
		SKIP_UNION_DECK_OPEN_05,			// デッキ編成の説明02

		CONV_WILLIAM,						// 兄貴との会話

		REST,								// 休憩説明
		REST_DESC,							// 休憩説明モード始め
		REST_UI,							// 休憩説明モード始め

		ADD_ONCLICK_MYROOM_REST,			// マイルーム休憩
		ADD_ONCLICK_REST_BUTTON,			// マイルーム休憩2
		ADD_ARROW_TO_MYROOM_REST,			// マイルーム休憩
		REMOVE_ARROW_MYROOM_REST,			// マイルーム休憩

		ADD_ARROW_REST,						// バルカ隊長での休憩へ指記号
		REMOVE_ARROW_REST_02,
		ADD_ARROW_MYROOM_REST_02,			// バルカ隊長でのマイルーム画面の休憩ボタンへ指記号
		REMOVE_ARROW_REST_BUTTON_01,
		REMOVE_ARROW_REST_BUTTON_02,

		WORLD_REOPEN,						// 世界地図再生成イベント

		ADD_ARROW_BACK_WORLDMAP,			// 世界地図へ
		SKIP_ADD_ARROW_BACK_WORLDMAP,		// スキップ世界地図へ

		SECOND_DUNGEON_APPER,				// 次のダンジョン出現処理

		THIRD_WORLDMAP_CHANGE_UI,			// 3章世界地図の設定への切り替え

		ADD_ARROW_TO_TRAINING_BABEL_THIRD_WORLDMAP,				// 訓練の塔へ指記号
		REMOVE_ARROW_TO_TRAINING_BABEL_THIRD_WORLDMAP,			// 先に訓練の塔へ指記号消去
		ADD_ARROW_TO_START_THIRD_WORLDMAP,						// 出発地点へ指記号
		REMOVE_ARROW_TO_START_THIRD_WORLDMAP,					// 出発地点へ指記号消去
		ADD_ARROW_TO_TRAINING_BABEL_02_THIRD_WORLDMAP,			// 訓練の塔へ指記号
		ADD_ONCLICK_START_DUNGEON_THIRD_WORLDMAP,				// 出発ボタンに説明処理
		REMOVE_ARROW_TO_START_1F_THIRD_WORLDMAP,				// 出発ボタンへ指記号(消す)
		ADD_ARROW_TO_START_1F_THIRD_WORLDMAP,					// 出発ボタンへ指記号
		ADD_ON_CLICK_CLOSE_SELECT_FLOOR_THIRD_WORLDMAP,			// 出発ボタンに説明処理(フロア画面の出発ボタン
		REMOVE_ARROW_TO_START_FLOOR_THIRD_WORLDMAP,				// 移動カードのUIに設定してある&移動ボタンの指記号を消す
		ADD_ARROW_TO_START_FLOOR_THIRD_WORLDMAP,				// 移動カードのUIに設定してある&移動ボタンの指記号を表示
		SKIP_ADD_ARROW_TO_TRAINING_BABEL_02_THIRD_WORLDMAP,	// 訓練の塔へ指記号

		// 6F
		D6F_DESCRIPTION_IN_02,				// カード説明(1F)
		/// <summary>
		/// Despite the _02 suffix this is unrelated in value to FIRST_DUNGEON_CLEAR_FLAG; it is
		/// simply the next number after D6F_DESCRIPTION_IN_02.
		/// </summary>
		FIRST_DUNGEON_CLEAR_FLAG_02,	// 4Fクリア時に入る担保処理
		D6F_CHECK_STAIRS_02,				// 次へ進む処理

		// 7F
		D7F_RP_ENTRY,

		D7F_DESCRIPTION_IN,					// カードマニュアル描画
		D7F_FIRST_BATTLE_ADD_CARD,		// バーストカード追加

		D7F_FIRST_BATTLE,					// ファーストバトルイベント
		D7F_FIRST_BATTLE_UI,

		D7F_REMOVE_ARROW_BURST_CARD_01,		// 指記号消去バーストカード01
		D7F_ADD_ARROW_TO_BATTLE_CARD_BUTTON_BY_FRAME_OUT_CARD,	// バトルカードボタンへ矢記号（カードが見えていない場合)
		D7F_REMOVE_ARROW_BATTLE_CARD_BUTTON,	// 消去バトルカードボタンへ矢記号

		D7F_ADD_ARROW_BURST_CARD_02,		// 指記号バーストカード01
		D7F_REMOVE_ARROW_BURST_CARD_02,		// 指記号消去カード02

		D7F_ADD_ARROW_BURST_CARD_03,		// 指記号バーストカード03

		D7F_USE_BURST_CARD,					// バーストカード利用イベント
		D7F_CHANGE_FLAG_ADD_ARROW_BATTLE_CARD_01,	// 指記号バーストカード03
		D7F_CHANGE_FLAG_ADD_ARROW_BATTLE_CARD_02,	// 指記号バーストカード03
		D7F_CHANGE_FLAG_ADD_ARROW_BATTLE_CARD_03,	// 指記号バーストカード03
		D7F_CHANGE_FLAG_ADD_ARROW_BATTLE_CARD_04,	// 指記号バーストカード03

		D7F_AFTER_BATTLE,					// バーストカード終演イベント

		D7F_AFTER_BATTLE_UI,

		D7F_ENEMY_ENCOUNTER,
		D7F_ENEMY_BATTLE_UI,
		D7F_HP_DAMAGE_MESSAGE,
		D7F_SUB_HP,

		D7F_HP_DAMAGE_ITEM,
		D7F_HP_DAMAGE_MESSAGE_02,
		D7F_ITEM_UI,

		D7F_ADD_ARROW_ITEM_ICON,			// アイテムアイコンに指記号
		D7F_HP_ITEM_USE,

		D7F_REMOVE_ARROW_ITEM_ICON,			// アイテムアイコンに指記号

		D7F_ITEM_UI_02,
		D7F_ITEM_AFTER_MESSAGE,

		// 8F
		D8F_RP_ENTRY,

		D8F_GET_WEAK_TRAP,

		D8F_LIMIT_HANDCARD,					// 手札1制限

		D8F_DESCRIPTION_IN,					// 基本のカード説明
		D8F_COOP_CARD_UI,					// 先輩RPのカードUI表示一時停止

		D8F_ADD_ONCLICK_COOP_CARD_CB,		// 先輩RPのカードUI表示一時停止CB設置
		D8F_ADD_ARROW_TO_COOP_CARD_BUTTON,	// 先輩RPのカードボタンへIN
		D8F_REMOVE_ARROW_COOP_CARD,		// 先輩RPのカードボタンへOUT
		D8F_ADD_ARROW_TO_COOP_CARD_BUTTON_BY_ON_CLICK_COOP,	// 先輩RPのカードボタンへIN
		D8F_REMOVE_ARROW_COOP_CARD_BUTTON,	// 先輩RPのカードボタンへOUT
		D8F_ADD_ARROW_COOP_CARD,			// 先輩RPのカードへIN
		D8F_REMOVE_ARROW_COOP_CARD_02,
		D8F_ADD_ARROW_COOP_CARD_02,
		D8F_OPEN_CHARA_SELECT_REMOVE_ARROW,	// キャラクター選択画面で使うカードを選択させる指記号消去
		D8F_CLOSE_CHARA_SELECT_ADD_ARROW,	// キャラクター選択画面から世界窯に戻る正引き用

		D8F_RP_REPLY,						// 先輩RPからRPに返信

		D8F_COOP_CARD_USE_UI,				// 先輩RPのカードUI表示(使ってみる体験)

		D8F_CHANGE_FLAG_ADD_ARROW_COOP_CARD_01,
		D8F_CHANGE_FLAG_ADD_ARROW_COOP_CARD_02,
		D8F_CHANGE_FLAG_ADD_ARROW_COOP_CARD_03,

		D8F_COOP_CARD_USE,					// 協力カードの仕様解説

		D8F_COOP_CARD_USE_UI_02,			// 最後に出る10秒UI

		D8F_FORMATION_UI,					// 後衛カードの仕様解説
		D8F_FIRST_BATTLE,					// 後衛カードのバトルイベント

		D8F_ADD_ARROW_ASSIST_BUTTON,		// Locked付近の後衛カードのボタンへ指記号
		D8F_ADD_ON_CLICK_ASSIST_BUTTON,		// 後衛カードのボタンへ関数設置

		D8F_ADD_ARROW_TO_ASSIST_CARD_BUTTON_BY_FRAME_OUT_CARD,		// 後衛カードが非表示だった場合の誘導
		D8F_REMOVE_ARROW_ASSIST_BUTTON_02,

		D8F_REMOVE_ARROW_ASSIST_BUTTON_01,
		/// <summary>
		/// The REVOME spelling is part of the member name and must be used exactly as written.
		/// </summary>
		D8F_REVOME_ARROW_01,
		D8F_REVOME_ARROW_02,
		D8F_ADD_ARROW_ASSIST_BY_FRAME_IN,
		D8F_REMOVE_ARROW_ASSIST_BY_FRAME_OUT,

		D8F_FORMATION_UI_02,				// 前衛後衛カードの仕様解説

		D8F_ADD_ONCLICK_BATTLE_BUTTON,			//戦闘状況ボタンに関数設置
		D8F_REVOME_ARROW_00,					// 戦闘状況ボタンの指記号消す
		D8F_ADD_ARROW_BATTLE_BUTTON,			// 戦闘状況ボタンへ指記号

		D8F_SKIP_ADD_ARROW_ASSIST_BY_FRAME_IN,	// スキップ後衛カードIN正引き

		D8F_REMOVE_ARROW_BY_FOCUS_IN_HAND_CARD,
		D8F_ADD_ARROW_BY_FOCUS_OUT_HAND_CARD,
		D8F_REMOVE_ARROW_BATTLE_BUTTON,
		D8F_SKIP_ADD_ARROW_BY_FOCUS_OUT_HAND_CARD,

		D8F_ASSIST_CHECK,							// 後衛カードを使ったかどうかのチェック

		D8F_ENEMY_BATTLE_AFTER,				// 先輩レンジャーバトルアフタリザルト・トラップ説明
		D8F_ENEMY_ENCOUNTER,				// 先輩レンジャーバトルイベント
		D8F_ENEMY_UI_STATUS,				// 先輩レンジャーバトルイベントUIステータス切り替え
		D8F_LOCKED_MESSAGE,					// 封印されし扉説明
		D8F_BEFORE_GOAL,					// 8F扉前説明
		D8F_HP_DAMAGE_ITEM,					// HP1ダメージ体験
		D8F_LOCKED_UI,						// 戦闘表示
		D8F_AFTER_LOCKED,					// 扉破れて越えていった後

		D8F_LOCKED_UPSTAIR,					// 最後は戦争

		// ダンジョン攻略クリアのUI制御とか

		// 9F
		D9F_DESCRIPTION_IN,					// カードマニュアル描画

		D9F_RP_ENTRY,				// 後輩RPの登場

		D9F_BATTLE_CHECK_POINT_01,

		D9F_BATTLE_CHECK_POINT_03,	// ファーストバトル
		D9F_BATTLE_01,				// ファーストバトル

		D9F_SKIPBATTLE_02,	// 敵戦闘モード
		D9F_BATTLE_02,		// 敵戦闘モード

		D9F_SKIP_BATTLE_01,	// 敵戦闘モード
		D9F_CHECK_POINT,

		D9F_AFTER_BATTLE_02,				// 敵戦闘モードEND

		D9F_BATTLE_CHECK_POINT_02,				// 敵戦闘モードEND
		D9F_AFTER_BATTLE_03,				// 敵戦闘モードEND

		D9F_CHECK_LOST_01,					// 1F 敗北チェック

		// 10F
		D10F_DESCRIPTION_IN,
		D10F_CHECK_LOST_01,					// 1F 敗北チェック
		D10F_CLEAR,							// ダンジョンクリアチェック

		SECOND_DUNGEON_CLEAR,				// 2迷宮クリアの担保処理

		SECOND_DUNGEON_CLEAR_UI,			// 大迷宮クリア関数

		ADD_ARROW_TO_BASE_03,				// 世界窯導入の説明

		BEFORE_LOST_REGIST,					// 失われたものデータの登録
		SECOND_BASE_IN_UI_02,				// 世界窯UIの再編

		SECOND_BASE_IN_UI,					// 書庫Dから喋る

		ADD_ONCLICK_ARCHIVE_02,				// 書庫に説明を追加する

		ADD_ONCLICK_LOST_BUTTON_02,			// 失われた物Tipsの説明

		ADD_ARROW_ARCHIVE_03,				// 書庫で指記号
		REMOVE_ARROW_ARCHIVE_03,

		ADD_ARROW_LOST_BUTTON_02,			// 失われた物探しの受注メニュー開く
		REMOVE_ARROW_LOST_03,

		ADD_ARROW_ARCHIVE_04,				// 書庫で指記号(バック作業有り
		REMOVE_ARROW_LOST_BUTTON_02,		// 失われた物探しの受注メニュー開く

		// skip
		SKIP_ADD_ARROW_ARCHIVE_04,			// 書庫で指記号(バック作業有り

		ARCHIVE_ROOM_IN,					// 書庫侵入での説明追加

		COMP_TUTORIAL_CARD_ADD,				// 確実に授与するためのカード追加

		AFTER_LOST_REGIST,					// 失われたものデータの登録

		// ランキングチュートリアル04
		RANKING_RELEASE,					// ランキングアンロック
		FIRST_RANKING_BOARD_DESC_1,			// ランキングの説明
		SKIP_FIRST_RANKING_BOARD_DESC_2,	// ランキングの説明
		SKIP_SKIP_RANKING_BOARD_DESC,		// ランキングの説明

		FIRST_RANKING_BOARD_DESC_2,			// ランキングの説明
		SKIP_RANKING_START_DESC,			// ランキングの説明
		RANKING_START_DESC,					// ランキングの説明
		OPEN_RANKING_UI,					// ランキングの説明
		BEFORE_DECK_EDIT_UI,				// デッキ編集のためのUI変更


		// デッキ編集チュートリアル05
		TUTORIAL_END_UI_STATUS,				// チュートリアル終了後から表示するようUIを変更する
		/// <summary>
		/// The 29F prefix in these comments labels the group; it is not encoded in the values.
		/// </summary>
		CHECK_DECK_EDIT,					// 29F - 行ってねチェック
		ADD_ONCLICK_MYROOM_DECK_EDIT_03,	// 29F - 世界にスキップされる手続き
		ADD_ONCLICK_DECK_EDIT_BUTTON_02,	// 29F - 世界にスキップされる手続き

		ADD_ARROW_TO_MYROOM_DECK_EDIT_05,	// 29F - 世界にスキップされる手続き

		ADD_ARROW_TO_MYROOM_DECK_EDIT_03,	// 29F - 世界地図へ
		REMOVE_ARROW_MYROOM_DECK_EDIT_03,
		ADD_ARROW_DECK_EDIT_03,				// 29F - デッキ編成へ指記号

		REMOVE_ARROW_DECK_EDIT_03,
		ADD_ARROW_DECK_EDIT_04,				// 29F - デッキ編成へ指記号
		SKIP_ADD_ARROW_DECK_EDIT_04,		// 29F - デッキ編成へ指記号

		REMOVE_ARROW_DECK_EDIT_BUTTON_03,
		SOLO_CARD_DESC,						// 29F - ソロカードの説明
		SOLO_CARDCHECK,						// 29F - ソロカードのチェック

		SKIP_ADD_ARROW_TO_MYROOM_DECKEDIT_03,	// 29F - 世界にスキップされる手続き
		SKIP_ADD_ARROW_TO_MYROOM_DECKEDIT_05,	// 29F - 世界にスキップされる手続き
		SKIP_ADD_ARROW_TO_MYROOM_DECKEDIT_06,	// 29F - 世界にスキップされる手続き

		CLASS_CARD_DESC,					// 29F - 職業専用品の説明
		SKIP_CHECK_DECK_EDIT,				// 29F - 行ってねチェック


		// tutorial end
		TUTORIAL_END,						// 29F - チュートリアル完了宣言

		TUTORIAL_END_RANLERS_UNION_BASE_UI,		// チュートリアル用UI
		TUTORIAL_END_RANLERS_UNION_BASE_UI_02,	// チュートリアル用UI(固定
		AFTER_TUTORIAL_END,						// 一種のメニュー画面

		TUTORIAL_END_WORLD_UI_SET,				// 世界窯のUI解放用
		TUTORIAL_END_WORLD_UI_RELEASE,			// 世界窯のUI解放用

		TRAINING_PUSH,							// 訓練の塔Tips

		DUNGEON_SELECT,							// ダンジョン選択のTips

		DUNGEON_INFO_FIRST_IN,					// ダンジョンInfo系第一回

		DUNGEON_IN,								// ダンジョンFirst
		DUNGEON_IN_ADD_ITEM,					// ダンジョンFirst アイテム追加

		TUTORIAL_END_DUNGEON_UI,				// UIを最新一歩手前に変更

		SOLO_DESC_TRI,							// ダンジョンFirst 2か所に限定する
		DUNGEON_IN_SOLO_DESC,					// ダンジョンFirstス

		TUTORIAL_END_BATTLE_UI,					// バトル用UI変更

		SHUFFLE_DESC,							// 敵の行動パターンシャッフル状態のTips

		// ここから後ろのTutorialIDはゲーム開始時のTips切り替え用ではなく、
		// 1回しか見られないTipsとして使用しています

		/// <summary>
		/// ダンジョンクリア誘導01
		/// </summary>
		SUGGEST_ADD_CHARACTER_01,


		// 点灯解除
		END_SUGGEST_ADD_CHARACTER_02_01,
		/// <summary>
		/// Each SUGGEST_ADD_CHARACTER_n is followed by three END_ members for the other three
		/// indices. For example, after SUGGEST_ADD_CHARACTER_01 come END_ entries 02_01, 03_01 and
		/// 04_01, never 01_01.
		/// </summary>
		END_SUGGEST_ADD_CHARACTER_03_01,
		END_SUGGEST_ADD_CHARACTER_04_01,

		/// <summary>
		/// ダンジョンクリア誘導02
		/// </summary>
		SUGGEST_ADD_CHARACTER_02,


		// 点灯解除
		END_SUGGEST_ADD_CHARACTER_01_02,
		/// <summary>
		/// Second group of the same pattern: every index except 02, each suffixed _02.
		/// </summary>
		END_SUGGEST_ADD_CHARACTER_03_02,
		END_SUGGEST_ADD_CHARACTER_04_02,

		/// <summary>
		/// ダンジョンクリア誘導03
		/// </summary>
		SUGGEST_ADD_CHARACTER_03,


		// 点灯解除
		END_SUGGEST_ADD_CHARACTER_01_03,
		/// <summary>
		/// Third group: indices 01, 02 and 04, suffixed _03.
		/// </summary>
		END_SUGGEST_ADD_CHARACTER_02_03,
		END_SUGGEST_ADD_CHARACTER_04_03,

		/// <summary>
		/// ダンジョンクリア誘導04
		/// </summary>
		SUGGEST_ADD_CHARACTER_04,


		// 点灯解除
		END_SUGGEST_ADD_CHARACTER_01_04,
		/// <summary>
		/// Fourth group: indices 01 to 03, suffixed _04.
		/// </summary>
		END_SUGGEST_ADD_CHARACTER_02_04,
		END_SUGGEST_ADD_CHARACTER_03_04,

		/// <summary>
		/// Per the comment before SUGGEST_ADD_CHARACTER_01, members from there on are used as tips
		/// shown once, not for switching tips at game start.
		/// </summary>
		ESCAPE_MODE_FIRST_IN,					// SUBシステム システム説明TIPS 退却モード
		SUBSKILL_FIRST_IN,						// SUBシステム システム説明TIPS サブスキル
		SUBSKILL_FIRST_IN_DUNGEON,				// SUBシステム システム説明TIPS サブスキル ダンジョン

		FIRST_BUY_CHARACTER,					// キャラクター購入
		FIRST_BUY_CHARACTER2,					// 複数キャラクター購入

		PARTY_CARD_ENABLE_DESC,					// 使用可能になるタイミングの説明追加（SUBシステム説明を見せた場合）

		FIRST_INVITE_BUTTON_CLICK,				// 初回のInviteボタン楽行こう

		ENEMY_FIRST_APPEAR,						// 敵出現期

		DUNGEON_EVENT_RANDOM_FIRST_IN,			// ランダムイベント
		DUNGEON_EVENT_SURVEY_FIRST_IN,			// ランダムイベント

		DUNGEON_EVENT_EXIT_FIRST_IN,			// 出口出現

		DUNGEON_REQUIRE_FIRST,					// 初のDungeonRequire授与
		DUNGEON_REQUIRE_FIRST_DESC,				// DungeonRequireの説明

		RANKING_BOARD_FIRST_IN,					// 初の掲示板

		// Lv周り説明
		LV_CHECK_STEP2,				// Lvが1上がる
		LV_CHECK_STEP2_DESC,	// Lv2到達説明
		LV_CHECK_STEP3,				// Lvが2上がる
		LV_CHECK_STEP3_DESC,		// Lv3到達説明

		DISABLE_LOST_FOUND,			// 失われたもの探しの禁止

		// Lv周り説明終了

		FIRST_AVATAR_GET,			// 初アバター獲得

		// デッキ編集周り説明
		FIRST_MISSION_START,			// ミッション周り説明
		FIRST_MISSION_START_DESC,		// ミッション周り説明

		HERITAGE_EVENT_DESC,			// 秘伝書周り

		// デッキ編集周り説明
		FIRST_DECK_EDIT_UI_STATUS,		// デッキ編集UI表示
		SECOND_DECK_EDIT_UI_STATUS,		// デッキ編集UI表示

		TUTORIAL_END_DECK_EDIT_UI_SET,		// 世界窯のUI解放用
		TUTORIAL_END_DECK_EDIT_UI_RELEASE,	// 世界窯のUI解放用


		TUTORIAL_AFTER_GJ,			// GJ以降

		TUTORIAL_AFTER_BURST_CARD,	// BC以降

		TUTORIAL_AFTER_RANKING,	// ランキング以降

		/// <summary>
		/// Last member; anything appended after it gets the next value without shifting earlier
		/// ones.
		/// </summary>
		TUTORIAL_AFTER_COMPANION,
		// Names the callers use: values of their own, then other names of the values above.
		INTO_THE_LIBRARY = ARCHIVE_ROOM_IN,
		INTO_SINGLE_QUEST = 423,
		BATTLE_INFO10 = 424,
		ULTIMA = TUTORIAL_END,
		FIRST_INVITE_USED = 426,
		FIRST_VISITED_ULTIMA = 427,
		FIRST_IMMORTAL = 428,
		FIRST_ETERNAL = 429,
		FIRST_SAVING_BARD = 430,
		UNION_BASE_RANKING_FIXED_DIALOG = 431,
		FIRST_LOSTARCHIVE = 432,
		RANKERS_ICON_CHECK1 = 433,
		RANKERS_ICON_CHECK2 = 434,
		RANKERS_ICON_CHECK3 = 435,
		RANKERSICON_CHECK4 = 436,
		RANKERS_ICON_CHECK5 = 437,
		TO_RANKING = RANKING_RELEASE,
		NEXT_DUNGEON = SECOND_DUNGEON_APPER,
		FIRST_DUNGEON_EXPLANATION = 440,
		FIRST_DUNGEON_EXPLANATION_2 = 441,
		GACHA_TUTORIAL_ID = 442,
		_IT_359 = TUTORIAL_END,
		_ST_137 = ARCHIVE_DESCRIPTION_IN,
		ID_244 = D7F_ITEM_AFTER_MESSAGE,
		ID_246 = D8F_GET_WEAK_TRAP,
		ID_359 = TUTORIAL_END,
		PLAY_359 = TUTORIAL_END,
	}


	// どの画面にいるか
	public enum LOCATION
	{
		/// <summary>
		/// Zero, so a default LOCATION means no screen is set.
		/// </summary>
		NONE,

		CHARA_MAKE,	// キャラクター作成
		WORLDMAP,	// 世界地図UIがメインつかってる地図
		BATTLE,		// バトル画面
		PLAYER_BASE,	// 世界窯
		DECK_EDIT,	// デッキ編集
		LOST_ARCHIVE_ROOM, // 失われたものの収蔵庫
		DUNGEON,	// ダンジョン内
		/// <summary>
		/// Appending new screens here keeps the existing values unchanged.
		/// </summary>
		RANKING_BOARD,
		// Other names the callers use for the values above.
		EVENT_RANDOM = DUNGEON,
		TRAINING_DUNGEON = BATTLE,
		BATTLECOCKPIT = BATTLE,
		GENERIC_MOVE = DUNGEON,
		PARTS_SELECT = CHARA_MAKE,
		READ_DUNGEON = DUNGEON,
		ROULETTE = DUNGEON,
		DUNGEON_FLAG = DUNGEON,
		GAME_MAIN_STATE_IDLE = DUNGEON,
		GAME_MAIN = DUNGEON,
		ENEMY = DUNGEON,
		DUNGEON_HERITAGE = DUNGEON,
		_7_ADVENTURE = DUNGEON,
		ENHANCE_REG = DUNGEON,
		LOST_ARCHIVE = LOST_ARCHIVE_ROOM,
		RANKERS_UNION_BASE = PLAYER_BASE,
		Rankers_Union_Board = RANKING_BOARD,
		IN_DUNGEON_EVENT = DUNGEON,
		IN_DUNGEON_WITH_PLAY_EFFECT = DUNGEON,
	}

	// チュートリアルを進めるイベントのタイミング
	public enum TIMING
	{
		/// <summary>
		/// Zero, so a default TIMING means no event.
		/// </summary>
		NONE,

		// ダンジョン開始
		DUNGEON_TURN_START,		// ダンジョンのターンスタート時

		// ダンジョン終了		
		DUNGEON_TURN_END,		// ダンジョンのターンエンド時

		/// <summary>
		/// The existing comment notes this timing may change.
		/// </summary>
		WORLDMAP_IN,	// 世界地図UIの表示(上記に変わるやもしれぬ

		REMOVE_BEFORE,	// 今表示されてるボタンが使えなくなる直前のタイミング
		MOVE_AFTER,		// 移動カードを使った後のタイミング

		// バトル
		BATTLE_IN,		// バトル突入時

		// UnionBase
		RANKERS_UNION_BASE_IN,	// 世界窯進入時
		
		// ショップ
		SHOP_IN,		// ショップ進入時
		SHOP_OUT,		// ショップ退出時

		// LostArchiveRoom
		LOST_ARCHIVE_ROOM_IN,	// 失われたものの収蔵庫進入時

		// デッキ編集
		EDIT_DECK,						// デッキ編集時
		EDIT_DECK_FIRST_SOLO_CARD_IN,	// デッキ編集で初めてソロカードが入った時
		EDIT_DECK_END,					// デッキ編集終了時

		CHARA_MAKE_IN,		// キャラクター作成進入時
		BEFORE_UPSTAIRS,	// 階段を上る直前
		TREASURE_IN,		// 宝箱エリア進入時
		TREASURE_GET,		// 宝箱入手時
		TRAP_IN,			// トラップにかかった時
		ESCAPE_CHECK,		// 退却チェック
		ESCAPE_IN,			// 退却時
		STAIRS_IN,			// 階段進入時

		// 追加したUIが閉じられたタイミングでのイベント判定
		USE_CARD,		// カードを使った時
		SET_ASSIST_CARD,// アシストを使った時
		USE_ITEM,		// アイテムを使った時
		AFTER_COOP_CARD,// 使った後

		REAL_PLAYER_ENTRY,	// リアルプレイヤーの救援を要請した後
		REAL_PLAYER_ACTION,	// リアルプレイヤーの救援を要請した後

		LOCKED_IN,			// LockedMap突入

		LOCKED_TRIGGER,	// Lockedのトリガー
		LOST_ARCHIVE_ROOM_CLOSE_DIALOG,	// 失われた物のダイアログを閉じる

		FIRST_CHARA_MAKE_IN,			// 一番最初のキャラクター作成進入点

		ON_CLICK_INVITE_BUTTON,		// Inviteボタンコール時


		RANKING_BOARD_IN,				// 掲示板進入

		CLICK_RANKING_BOARD_NOT_FIXED,	// ランキング掲示板クリック興業前
		CLICK_RANKING_BOARD_FIXED,		// ランキング掲示板クリック興業前

		/// <summary>
		/// Paired with the next member; the ranking state (fixed or not) selects which one applies.
		/// </summary>
		UNION_BASE_IN_NOT_FIXED_RANKING,	// 進入ビーコン
		UNION_BASE_IN_FIXED_RANKING,	// 進入ビーコン

		EXEC_INFO,			// 情報交換
		KILL_ENEMY,			// 敵撃破

		DUNGEON_ICON_PUSH,	// 表示状態ダンジョンアイコン押下
		GOOD_JOB,			// 敵発見説明追加

		RANKERS_UNION_BASE_OUT,	// 世界窯->オンラインマップ

		RANKERS_UNION_REST_END,	// 世界窯の休憩処理

		ESCAPE_MODE_IN,			// 退却すると突入する
		ENTRY_SUBSKILL,			// サブスキルを発動した際のタイミング

		DUNGEON_EVENT_RANDOM_IN,					// ダンジョンにランダムイベントが進入
		DUNGEON_EVENT_SURVEY_IN,					// ダンジョンに測量ボタンが押されて発動したら

		ENEMY_APPEAR,						// ダンジョンで敵が出現した時

		DUNGEON_REQUIRE_PRE_EFFECT,			// DungeonRequireの演出前

		DUNGEON_EVENT_EXIT_IN,					// ダンジョンに出口出現

		DUNGEON_INFO_BEFORE,			// ダンジョン情報展開直前
		DUNGEON_INFO_AFTER,				// ダンジョン情報展開後

		/// <summary>
		/// Shares its name with ID.DISABLE_LOST_FOUND, but the two belong to different enums with
		/// unrelated values, so neither can stand in for the other without an explicit conversion.
		/// </summary>
		DISABLE_LOST_FOUND,			// 失われたもの探しor書庫往き不可

		RANKERS_UNION_BASE_OUT_2,	// ランキング開始のチュートリアルの条件ずらし

		AVATAR_LIST_OPEN,	// アバターを選ぶ、のUIが開いた時

		DUNGEON_PLAYER_INPUT_TURN,
		MISSION_START,	// ミッション開始

		BATTLE_INIT,			// バトル初期化タイミング
		BATTLE_HAND_CARD_SELECT,// 手札のカードを選択

		/// <summary>
		/// Note the spelling TREASURE here versus TRESURE_SELECT in ID; they are different enums
		/// and different names.
		/// </summary>
		TREASURE_SELECT,	// チュートリアル宝箱での宝箱種別選択
		
		DUNGEON_INIT,		// ダンジョンに突入したタイミング

		HERITAGE_EVENT_IN,	// 秘伝書見たよ

		// Handカード関連
		FRAME_IN_HAND_CARD,
		FRAME_OUT_HAND_CARD,
		FOCUS_IN_HAND_CARD,
		FOCUS_OUT_HAND_CARD,
		FRAME_OUT_FOCUS_CARD,

		// Dungeon系
		ON_CLICK_MOVE,
		WORLDMAP_OPEN_DUNGEON_INFO,
		WORLDMAP_CLOSE_DUNGEON_INFO,

		ON_CLICK_START_SOLO,
		ON_CLICK_CLOSE_SELECT_FLOOR,
		ON_CLICK_MOVE_CARD,
		ON_CLICK_COOP_CARD,
		ON_CLICK_BURST_CARD,
		ON_CLICK_FORMATION_CARD,
		ON_CLICK_CANCEL,

		ON_CLICK_MYROOM,
		ON_CLICK_REST,
		ON_CLICK_DECK_EDIT,
		ON_CLICK_SHOP,
		ON_CLICK_ITEM_SHOP,
		ON_CLICK_STONE_SHOP,
		ON_CLICK_ARCHIVE,
		ON_CLICK_ARCHIVE_BACK,
		ON_CLICK_LOST,
		ON_CLICK_ASSIST,
		ON_CLICK_SHOP_BACK,
		ON_CLICK_MYROOM_BACK,

		// Battle系
		ON_CLICK_BATTLE,
		USE_BURST_CARD,

		OPEN_CHARACTER_UI,
		CLOSE_CHARACTER_UI,							// キャラクター編集画面が閉じた時

		OPEN_UNION_BASE_SUB_MENU,
		CLOSE_UNION_BASE_SUB_MENU,

		ON_CLICK_COOP,


		/// <summary>
		/// Unlike DUNGEON_TURN_START, this is a separate value, so handlers for one do not receive
		/// the other.
		/// </summary>
		OTHER_LEVEL_DUNGEON_TURN_START,


		/// <summary>
		/// Paired with the next member, and distinct from the FIXED/NOT_FIXED pair above: four
		/// separate union-base entry timings exist.
		/// </summary>
		UNION_BASE_IN_STARTED_RANKING,
		UNION_BASE_IN_NOT_STARTED_RANKING,

		PRE_USE_ITEM,
		DUNGEON_PLAYER_INPUT_TURN_ENABLE_REPLY,

		BATTLE_IN_HAVE_BURST_CARD,
		/// <summary>
		/// The last member; appending after it leaves every existing value unchanged.
		/// </summary>
		DUNGEON_PLAYER_INPUT_TURN_HP_HALF,
		// Names the callers use: values of their own, then other names of the values above.
		NORMAL_ATTACK = 104,
		MOVE_BEGINNING = 105,
		PLAYER_IDLE_START = 106,
		READ_DUNGEON_V_EVENT_DEBUFF_DIALOG = 107,
		STOCK = 108,
		DIMENSION_RENT = 109,
		FIRST_DUNGEON_CANCEL_AFTER = 110,
		GAME_MAIN_STATE_IDLE_03 = 111,
		GAME_MAIN_STATE_IDLE_04 = 112,
		TREASURE_BOX_2 = 113,
		TREASURE_BOX_NORMAL1 = 114,
		FIRST_DUNGEON_CANCEL_FAIL = 115,
		FIRST_DUNGEON_CANCEL = 116,
		ENCOUNTER_ELIMINATOR_BEFORE = 117,
		SERIETS_TREASURE_BOX_UNMATCH = 118,
		_15_INFORMATION_DISP = 119,
		_21_DUNGEON_CLEAR_INFO_DISP = 120,
		LOST_ARCHIVE_NEW_LOST = 121,
		RANKING_BOARD_FIRST_TIME = 122,
		RANKING_BOARD_DISP_EVENT_FIRST_TIME = 123,
		TUTORIAL_DUNGEON = 124,
		ON_OPEN_EVENT_WINDOW_RANDOM = DUNGEON_EVENT_RANDOM_IN,
		ON_OPEN_EVENT_WINDOW_MAP = DUNGEON_EVENT_SURVEY_IN,
		ON_OPEN_EVENT_WINDOW_EXIT = DUNGEON_EVENT_EXIT_IN,
		HAND_CARD_IN_ANIME_END = FRAME_IN_HAND_CARD,
		HAND_CARD_OUT_ANIME_END = FRAME_OUT_HAND_CARD,
		CARD_IN_ANIME_END = FOCUS_IN_HAND_CARD,
		CARD_OUT_ANIME_END = FOCUS_OUT_HAND_CARD,
		CARD_FRAME_OUT_ANIME_END = FRAME_OUT_FOCUS_CARD,
		RAID_ASSIST = SET_ASSIST_CARD,
		BATTLE_START = BATTLE_IN,
		USE_BURSTCARD = USE_BURST_CARD,
		TRAINING_ENEMY_KILLED = KILL_ENEMY,
		JUDGE_ANNOUNCE_BURSTCARD = BATTLE_IN_HAVE_BURST_CARD,
		INTRO_DISP_C_U2 = FIRST_CHARA_MAKE_IN,
		INTRO_DISP_C_U1 = CHARA_MAKE_IN,
		OPEN = EDIT_DECK,
		EXECUTE_SUBSKILL = ENTRY_SUBSKILL,
		TREASURE_BOX = TREASURE_IN,
		FIELD_APPEARED = ENEMY_APPEAR,
		TREASURE_BOX_GET = TREASURE_GET,
		DUNGEON_HERITAGE = HERITAGE_EVENT_IN,
		INFO_EXCHANGE_FINISH = EXEC_INFO,
		CARD_PRE_EXEC = USE_CARD,
		ON_CLICK_RANKING_BOARD_WHEN_RANKING_FIXED = CLICK_RANKING_BOARD_FIXED,
		ON_TOUCH_BEFORE_RANKING_FIXED_DIALOG = CLICK_RANKING_BOARD_NOT_FIXED,
		ON_CLICK_WORLD_MAP_TUTORIAL = RANKERS_UNION_BASE_OUT,
		ON_CLICK_WORLD_MAP_LOST_ARCHIVE = RANKERS_UNION_BASE_OUT_2,
		ON_CLICK_RANKERSUNIONBASE_AFTER_REST = RANKERS_UNION_REST_END,
		ON_CLICK_OPEN_SHOP = ON_CLICK_SHOP,
		ON_CLOSE_SHOP = SHOP_OUT,
		MENU_BUTTON = OPEN_UNION_BASE_SUB_MENU,
		MENU_BUTTON2 = CLOSE_UNION_BASE_SUB_MENU,
		Location_Change = RANKING_BOARD_IN,
		FIRST_IN_RANKERS_UNION_BASE = RANKERS_UNION_BASE_IN,
		BEFORE_RANKING_FIXED_NOTIFY = UNION_BASE_IN_NOT_FIXED_RANKING,
		AFTER_RANKING_FIXED_NOTIFY = UNION_BASE_IN_FIXED_RANKING,
		WORLDMAP_DUNGEON_INFO_OPEN = WORLDMAP_OPEN_DUNGEON_INFO,
		DUNGEON_ENTER = DUNGEON_INIT,
		WORLDMAP_DUNGEON_INFO_CLOSE = WORLDMAP_CLOSE_DUNGEON_INFO,
		WORLDMAP_INVITE = ON_CLICK_INVITE_BUTTON,
		WORLDMAP_PRE_DUNGEON_SINPLE_INFO_VIEW = DUNGEON_INFO_BEFORE,
		WORLDMAP_POST_DUNGEON_SINPLE_INFO_VIEW = DUNGEON_INFO_AFTER,
		WORLDMAP_OPEN_AVATAR_LIST = AVATAR_LIST_OPEN,
		START_WORLD_MAP = WORLDMAP_IN,
	}

}
