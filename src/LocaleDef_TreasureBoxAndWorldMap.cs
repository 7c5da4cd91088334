/// <summary>
/// テーブルとそのIDをenum定数の形で定義したもの[のようなもの]
/// LocaleDefSerializerクラスで作成可能
/// </summary>
public static partial class LocaleDef
{
    /// <summary>
    /// Each member's value is a numeric key into the shared localized text table, so a value must
    /// not change or be reused unless the table row it points to changes with it. The members run
    /// without gaps from 775 to 799, and the keys that come next in the table continue from that
    /// range.
    /// </summary>
    public enum TREASURE_BOX
    {
        /// <summary>
        /// 通常の宝箱
        /// </summary>
        TITLE_NORMAL = 775,

        /// <summary>
        /// 銀の宝箱
        /// </summary>
        TITLE_SILVER = 776,

        /// <summary>
        /// 金の宝箱
        /// </summary>
        TITLE_GOLD = 777,

        /// <summary>
        /// シークレットの宝箱・ロックしている段階
        /// </summary>
        TITLE_LOCKED = 778,

        /// <summary>
        /// シークレットの宝箱・期限付き
        /// </summary>
        TITLE_TIME_LIMIT = 779,

        /// <summary>
        /// シークレットの宝箱・自然解錠
        /// </summary>
        TITLE_ORDER_ARRIVAL = 780,

        /// <summary>
        /// プラチナの宝箱
        /// </summary>
        TITLE_PLATINUM = 781,

        /// <summary>
        /// 失われた最果ての宝箱
        /// </summary>
        TITLE_LOST = 782,

        /// <summary>
        /// This title sits between the plain locked title (778) and the level 3 variant (784). Code
        /// that computes a title from a lock level can only rely on that spacing where the values
        /// are consecutive, for example 783 + 1 = 784 for level 3, while level 1 uses 778 and is
        /// not next to either.
        /// </summary>
        TITLE_LOCKED_LV_2 = 783,

        TITLE_LOCKED_LV_3 = 784,

        /// <summary>
        /// This key has no summary. Its text comes from the table entry at 785, and it is kept in
        /// order between the locked level titles and the button keys.
        /// </summary>
        TITLE_BATTLE = 785,

        /// <summary>
        /// ダンジョン中の開ける画面
        /// </summary>
        USE_BUTTON = 786,

        /// <summary>
        /// 一覧
        /// </summary>
        LOCKED = 787,

        /// <summary>
        /// 解除ボタン
        /// </summary>
        UNLOCK = 788,

        /// <summary>
        /// 特例リストの「強制開錠」
        /// </summary>
        FORCE_OPEN = 789,

        /// <summary>
        /// 特例リストの「開錠可 ※ゲームクリア時」
        /// </summary>
        FORCE_OPEN_RESULT = 790,

        /// <summary>
        /// 特例リストの「ダンジョン探索結果で開錠出来ます」
        /// </summary>
        FORCE_OPEN_DESC = 791,

        /// <summary>
        /// 宝箱の名前の「名もなき宝箱」
        /// </summary>
        NAME_BRONZE = 792,

        /// <summary>
        /// 宝箱の名前の「白銀の宝箱」
        /// </summary>
        NAME_SILVER = 793,

        /// <summary>
        /// 宝箱の名前の「黄金の宝箱」
        /// </summary>
        NAME_GOLD = 794,

        /// <summary>
        /// 宝箱の名前の「白金の宝箱」
        /// </summary>
        NAME_PLATINUM = 795,

        /// <summary>
        /// 宝箱の名前の「？？？」
        /// </summary>
        NAME_LOCKED = 796,

        /// <summary>
        /// 宝箱の名前の「期間限定の宝箱」
        /// </summary>
        NAME_TIME_LIMIT = 797,

        /// <summary>
        /// 宝箱の名前の「めぐる縁の宝箱」
        /// </summary>
        NAME_ORDER_ARRIVAL = 798,

        /// <summary>
        /// 宝箱の名前の「失われた最後の宝箱」
        /// </summary>
        NAME_LOST = 799,
        // Other names the callers use for the texts above.
        TT790 = FORCE_OPEN_RESULT,
        TT791 = FORCE_OPEN_DESC,
        TT787 = LOCKED,
        TT788 = UNLOCK,
        TT789 = FORCE_OPEN,
        NAME_NORMAL = TITLE_NORMAL,
        x307 = TITLE_NORMAL,
        x308 = TITLE_SILVER,
        x309 = TITLE_GOLD,
        x30A = TITLE_LOCKED,
        x30B = TITLE_TIME_LIMIT,
        x30C = TITLE_ORDER_ARRIVAL,
        x30D = TITLE_PLATINUM,
        x30E = TITLE_LOST,
        x30F = TITLE_LOCKED_LV_2,
        x310 = TITLE_LOCKED_LV_3,
        x311 = TITLE_BATTLE,

    }

    /// <summary>
    /// Values run without gaps from 262 to 322, and this range does not overlap the TREASURE_BOX
    /// range. Because the keys are global to the whole table, a new member needs a number that is
    /// unused by every enum in LocaleDef, not just by this one.
    /// </summary>
    public enum WORLD_MAP
    {
        /// <summary>
        /// 出撃ボタン
        /// </summary>
        START_BUTTON = 262,

        /// <summary>
        /// 確認ダイアログ　はじめから捕獲する
        /// </summary>
        CAPTURE_FROM_THE_BEGINNING = 263,

        /// <summary>
        /// 確認ダイアログ　アバターを編成する？メッセージ
        /// </summary>
        CONFIRM_AVATAR_CONTENT = 264,

        /// <summary>
        /// 確認ダイアログ　アバターを編成する？
        /// </summary>
        CONFIRM_AVATAR_TITLE = 265,

        /// <summary>
        /// 確認ダイアログ　出陣 or 出陣する？
        /// </summary>
        DEPARTURE = 266,

        /// <summary>
        /// 確認ダイアログ　共闘モードで出陣
        /// </summary>
        DEPARTURE_COOP = 267,

        /// <summary>
        /// 確認ダイアログ　単独モードで出陣
        /// </summary>
        DEPARTURE_SOLO = 268,

        /// <summary>
        /// 階層
        /// </summary>
        DUNGEON_FLOOR = 269,

        /// <summary>
        /// ダンジョンクリアした後のメッセージ
        /// </summary>
        DUNGEON_RE_CHALLENGE_MSG = 270,

        /// <summary>
        /// 確認ダイアログ　前の階からスタート
        /// </summary>
        ESCAPE_POINT_FROM_THE_PREVIOUS = 271,

        /// <summary>
        /// 確認ダイアログ　階層選択
        /// </summary>
        FLOOR_SELECTION = 272,

        /// <summary>
        /// ゲートチャージ時間
        /// </summary>
        GATE_CHARGE_NEXT_TIME = 273,

        /// <summary>
        /// アバター獲得したの表示する？
        /// </summary>
        GET_AVATAR_DETAIL_TITLE = 274,

        /// <summary>
        /// アバター獲得メッセージ
        /// </summary>
        GET_AVATAR_CONTENT = 275,

        /// <summary>
        /// 獲得したアバター
        /// </summary>
        GET_AVATAR_TITLE = 276,

        /// <summary>
        /// ギフトボックス画面　すべて削除確定ボタン
        /// </summary>
        GIFT_BOX_DIALOG_ALL_DELETE = 277,

        /// <summary>
        /// ギフトボックス　すべて削除の警告メッセージ
        /// </summary>
        GIFT_BOX_DIALOG_ALL_DELETE_MSG = 278,

        /// <summary>
        /// ギフトボックス　すべて削除の警告メッセージ(全て受け取り済みの場合)
        /// </summary>
        GIFT_BOX_DIALOG_ALL_DELETE_NOTHING_MSG = 279,

        /// <summary>
        /// ギフトボックス画面 一括受取
        /// </summary>
        GIFT_BOX_DIALOG_ALL_RECEIVE = 280,

        /// <summary>
        /// ギフトボックス　一括受取の警告メッセージ
        /// </summary>
        GIFT_BOX_DIALOG_ALL_RECEIVE_MSG = 281,

        /// <summary>
        /// ギフトボックス　一括受取の警告メッセージ(全て受け取り済みの場合)
        /// </summary>
        GIFT_BOX_DIALOG_ALL_RECEIVE_NOTHING_MSG = 282,

        /// <summary>
        /// ギフトボックス画面 カテゴリ選択
        /// </summary>
        GIFT_BOX_DIALOG_CATEGORY_SELECT = 283,

        /// <summary>
        /// ギフトボックス画面　削除確認ボタン
        /// </summary>
        GIFT_BOX_DIALOG_DELETE_CONFIRM = 284,

        /// <summary>
        /// ギフトボックス　削除確認の警告メッセージ
        /// </summary>
        GIFT_BOX_DIALOG_DELETE_CONFIRM_MSG = 285,

        /// <summary>
        /// 受取可能なアイテムがない本文
        /// </summary>
        GIFT_BOX_DIALOG_EMPTY_CONTENT = 286,

        /// <summary>
        /// 受取可能なアイテムがない時のタイトル
        /// </summary>
        GIFT_BOX_DIALOG_EMPTY_TITLE = 287,

        /// <summary>
        /// ギフトボックス画面 全て削除
        /// </summary>
        GIFT_BOX_DIALOG_HEADER_ALL_DELETE = 288,

        /// <summary>
        /// ギフトボックス画面 全て受取
        /// </summary>
        GIFT_BOX_DIALOG_HEADER_ALL_RECEIVE = 289,

        /// <summary>
        /// ギフトボックス画面 描写切り替え
        /// </summary>
        GIFT_BOX_DIALOG_HEADER_CATEGORY_SELECT = 290,

        /// <summary>
        /// ギフトボックス　受け取り確認ボタン
        /// </summary>
        GIFT_BOX_DIALOG_RECEIVE_CONFIRM = 291,

        /// <summary>
        /// ギフトボックス画面　受取判定
        /// </summary>
        GIFT_BOX_DIALOG_RECEIVED = 292,

        /// <summary>
        /// ギフトボックス　受取済みアイテムある時のメッセージ
        /// </summary>
        GIFT_BOX_DIALOG_RECEIVED_MSG = 293,

        /// <summary>
        /// ギフトボックス画面 受取状態
        /// </summary>
        GIFT_BOX_DIALOG_STATUS = 294,

        /// <summary>
        /// ギフトボックス画面 受取済み
        /// </summary>
        GIFT_BOX_DIALOG_STATUS_RECEIVED = 295,

        /// <summary>
        /// ギフトボックス画面 未受取
        /// </summary>
        GIFT_BOX_DIALOG_STATUS_UN_RECEIVED = 296,

        /// <summary>
        /// ギフトボックス画面 タイトル
        /// </summary>
        GIFT_BOX_DIALOG_TITLE = 297,

        /// <summary>
        /// ギフトボックス　未受取
        /// </summary>
        GIFT_BOX_DIALOG_UN_RECEIVED = 298,

        /// <summary>
        /// お金
        /// </summary>
        GIFT_BOX_ITEM_LABEL_MONEY = 299,


        /// <summary>
        /// 特権
        /// </summary>
        GIFT_BOX_ITEM_LABEL_PRIVILEGE = 300,

        /// <summary>
        /// 確認ダイアログ　突入する階層を選択してください
        /// </summary>
        SELECT_ENTRY_FLOOR = 301,

        /// <summary>
        /// 確認ダイアログ　出撃しますか？
        /// </summary>
        SORTIE_CONFIRMATION = 302,

        /// <summary>
        /// 確認ダイアログ　ヘルレイザと共に死出の世界へと旅立ちますか？ [and] フィールドに最大5名のパーティを編成可能
        /// </summary>
        SORTIE_CONFIRMATION_MSG = 303,

        /// <summary>
        /// アバター編成パネル　データーなし
        /// </summary>
        WARNING_DECK_EMPTY_CONTENT = 304,

        /// <summary>
        /// アバター編成　プレイヤー編成されたのに、軍用データーはないの警告メッセージ
        /// </summary>
        WARNING_DECK_EMPTY_TITLE = 305,

        /// <summary>
        /// 確認ダイアログ　軍用の宝箱の解除に必要なマスターメダルが足りない
        /// </summary>
        WARNING_HAVENT_MASTER_MEDAL_TITLE = 306,

        /// <summary>
        /// 確認ダイアログ　軍用の宝箱の解除に必要なマスターメダルが足りない
        /// </summary>
        WARNING_HAVENT_MASTER_MEDAL_CONTENT = 307,

        /// <summary>
        /// 確認ダイアログ　共闘モードで他プレイヤーと一緒にダンジョンを攻略できます
        /// </summary>
        DEPARTURE_COOP_MSG_TOP = 308,

        /// <summary>
        /// 確認ダイアログ　お互いがかける迷惑を誰かを助けることが出来る
        /// </summary>
        DEPARTURE_COOP_MSG_BOTTOM = 309,

        /// <summary>
        /// 確認ダイアログ　共闘に参加する為に、必須情報を入力してください
        /// </summary>
        INPUT_CLAN_ID_TITLE = 310,

        /// <summary>
        /// 確認ダイアログ　クランMGOで作られた<br>1234567890から1234567899までの10桁のIDをここに入力してください
        /// </summary>
        INPUT_CLAN_ID_CONTENT = 311,

        /// <summary>
        /// 確認ダイアログ　例 : 1234-5678-90
        /// </summary>
        INPUT_CLAN_ID_SUB_CONTENT = 312,

        /// <summary>
        /// 確認ダイアログ　IDが存在しない([and])入力文字数が足りない、入力文字が数字以外含む等
        /// </summary>
        NOT_FOUND_CLAN_ID = 313,

        /// <summary>
        /// 確認ダイアログ　入力してくだ
        /// </summary>
        EMPTY_CLAN_ID = 314,

        /// <summary>
        /// 確認ダイアログ　共闘に参加
        /// </summary>
        DEPARTURE_PARTICIPATION = 315,

        /// <summary>
        /// 確認ダイアログ　共闘に見学
        /// </summary>
        DEPARTURE_WATCHING = 316,

        /// <summary>
        /// ヒーローダンジョン敵入場不可メッセージ
        /// </summary>
        HERO_DUNGEON_ADMISSION_UNAVAILABLE_MESSAGE = 317,

        /// <summary>
        /// ？？？階
        /// </summary>
        UNKNOWN_FLOOR_COUNT = 318,

        /// <summary>
        /// 確認ダイアログ　指定したチケットは有効ではありません
        /// </summary>
        ENTRY_DUNGEON_CONFIRM_TITLE = 319,

        /// <summary>
        /// 確認ダイアログ　このチケットでは指定したダンジョンに入場できません。<br>チケットかダンジョン選択を確認してください。
        /// </summary>
        ENTRY_DUNGEON_CONFIRM_CONTENT = 320,

        /// <summary>
        /// マスターメダルを最初から全て消費する
        /// </summary>
        AUTO_DELETE_MASTER_MEDAL = 321,

        /// <summary>
        /// 装備カードを所持可能数以上所持できません
        /// </summary>
        POS_CARD_OVER_WARNING = 322,
        // Names the callers use: aliases of the texts above, then texts of their own (ids from 1388 on, rows in LocaleDef_Table.cs).
        TXT_HOLD_MASTER_MEDAL_INFO = 1625,
        RE_CHALLENGE_CONFIRM_TITLE = 1626,
        GIFT_BUTTON = 1627,
        GIFT_RECEIVE_BUTTON = 1628,
        MOVE_WARNING_001 = 1629,
        MOVE_WARNING_001_DESC = 1630,
        HPTFPD_22 = 1631,
        ADVENTURE_NOT_YET_CONTINUE = 1632,
        DUNGEON_INVITE_TITLE_1 = 1633,
        DUNGEON_INVITE_DETAIL_1 = 1634,
        DUNGEON_INVITE_TITLE_2 = 1635,
        DUNGEON_INVITE_DETAIL_2 = 1636,
        DUNGEON_INVITE_TITLE_3 = 1637,
        DUNGEON_INVITE_DETAIL_3 = 1638,
        RE_CHALLENGE_CONFIRM_MSG = DUNGEON_RE_CHALLENGE_MSG,
        GIFT_ITEM_EURO = GIFT_BOX_ITEM_LABEL_MONEY,
        MOVE_WARNING_AID_EMPTY = WARNING_DECK_EMPTY_TITLE,
        MOVE_WARNING_EMPTY = WARNING_DECK_EMPTY_CONTENT,
        MOVE_WARNING_MEDAL_001 = WARNING_HAVENT_MASTER_MEDAL_TITLE,
        MOVE_WARNING_MEDAL_001_DESC = WARNING_HAVENT_MASTER_MEDAL_CONTENT,
        FLOOR_ESCAPE_VALUE = ESCAPE_POINT_FROM_THE_PREVIOUS,
        FLOOR_VALUE = DUNGEON_FLOOR,
        DECIDE_SOLO_BUTTON = DEPARTURE_SOLO,
        DECIDE_COOP_BUTTON = DEPARTURE_COOP,
        DECIDE_HERODUNGEON_LEFT = DEPARTURE_PARTICIPATION,
        DECIDE_HERODUNGEON_RIGHT = DEPARTURE_WATCHING,
        DUNGEON_FLOOR_UNKNOWN = UNKNOWN_FLOOR_COUNT,
        CARD_POSSESSION_NUM_WARNING = POS_CARD_OVER_WARNING,
        INVITATION_CLAN_ID_SUGGEST_TITLE = INPUT_CLAN_ID_TITLE,
        INVITATION_CLAN_ID_SUGGEST_DETAIL = INPUT_CLAN_ID_CONTENT,
        INVITATION_CLAN_ID_NONE = NOT_FOUND_CLAN_ID,
    }



}
