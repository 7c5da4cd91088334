/*
 * One tutorial step row from a CSV master: where and when it applies (location, dungeon, floor,
 * timing), what it does (action), which step triggers it, a save flag, and three raw value
 * strings. The strings have no fixed meaning; the typed readers below reinterpret the same slots,
 * and nine of the fourteen readers use slot 0. A caller must pick the reader that matches action,
 * and a numeric reader whose slot is blank or not a number reports through Sys.assert.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// チュートリアルマスタ
/// </summary>
public class MasterTutorialBasePack : AbstractData, IMasterData
{
	/// <summary>
	/// getCheckItemType casts a parsed number here without a range check, so "3" yields an
	/// undefined ITEM_TYPE.
	/// </summary>
	public enum ITEM_TYPE
	{
		NONE = 0,	// チェックしない

		ITEM = 1,	// アイテム
		LOST = 2,	// ロスト
	}

	// マスタから取得
	// string	[values....]   各アクション毎の値

	// values.Lengthの最大数.
	private const int VALUES_MAX_COUNT = 3;

	// messageId 各行取り出し先インデックス
	private const int VALUES_INDEX_MESSAGE_ID = 0;

	// uiStateId 各行取り出し先インデックス
	private const int VALUES_INDEX_UI_STATE_ID = 0;

	// カード追加時、取り出し先インデックス番号
	private const int VALUES_INDEX_ADD_CARD_ID = 0;

	// アイテム追加時、ID
	private const int VALUES_INDEX_ADD_ITEM_ID = 0;
	// アイテム追加時、個数
	private const int VALUES_INDEX_ADD_ITEM_COUNT = 1;

	// アイテムチェック時のチェック対象タイプ
	private const int VALUES_INDEX_CHECK_ITEM_TYPE = 1;
	// アイテムチェック時のチェック対象ID
	private const int VALUES_INDEX_CHECK_ITEM_ID = 2;

	// カードデッキの中にあるか（チェック系処理でデッキ編集は扱わないとする）
	private const int VALUES_INDEX_CHECK_DECK_CARD_TYPE = 1;

	// カメラポイント取得時にしよするインデックス値
	private const int VALUES_INDEX_CAMERA_POINT_ID = 0;
	// レベルチェック時にしようするインデックス値
	private const int VALUES_INDEX_CHECK_LEVEL_ID = 0;

	// bit up
	private const string BIT_UP = "True";
	// bit down
	private const string BIT_DOWN = "False";

	// ポイント情報探索時に利用する 通知対象探索タイプ値.
	private const string DISP_TARGET_ICON_DESIGNATE_POINT = "DesignatePoint";// 10 位置指定
	/// <summary>
	/// These public tokens are not compared inside this class; only the private DesignatePoint
	/// token is, in isDesignateTargetPoint.
	/// </summary>
	public const string DISP_TARGET_ICON_TO_DUNGEON = "DungeonId";		// 20 対象ダンジョンへの通知設定
	public const string DISP_TARGET_ICON_TOP_LEFT = "TopLeft";				// 101 左上
	public const string DISP_TARGET_ICON_TOP_CENTER = "TopCenter";			// 102 中央上
	public const string DISP_TARGET_ICON_TOP_RIGHT = "TopRight";			// 103 右上
	public const string DISP_TARGET_ICON_MIDDLE_LEFT = "MiddleLeft";		// 104 中左
	public const string DISP_TARGET_ICON_MIDDLE_CENTER = "MiddleCenter";	// 105 中央
	public const string DISP_TARGET_ICON_MIDDLE_RIGHT = "MiddleRight";		// 106 中右
	public const string DISP_TARGET_ICON_BOTTOM_LEFT = "BottomLeft";		// 107 左下
	public const string DISP_TARGET_ICON_BOTTOM_CENTER = "BottomCenter";	// 108 中央下
	public const string DISP_TARGET_ICON_BOTTOM_RIGHT = "BottomRight";		// 109 右下
	
	// 即時メッセージ解除.
	private const string IMMEDIATE_INSTRUCTION = "Immediate";

	// 全てのダンジョンID.
	public static readonly uint ALL_DUNGEON_ID = 0;
	// 全ての階層ID.
	public static readonly uint ALL_FLOOR_ID = 0;
	// あるアクションが発生した時にサーバーと同期を取る必要があるアクションを格納したもの.
	private static readonly List<TutorialDef.ACTION> _isNeedSyncServerAction = new List<TutorialDef.ACTION>()
	{
		TutorialDef.ACTION.ADD_CARD,
		TutorialDef.ACTION.ADD_ITEM,
		TutorialDef.ACTION.END
	};

	// メッセージID
	private TutorialDef.ID _id;
	// 画面
	private TutorialDef.LOCATION _location;
	// ダンジョンID
	private uint _dungeonId;
	// 階層
	private uint _floor;
	// タイミング
	private TutorialDef.TIMING _timing;
	// アクション
	private TutorialDef.ACTION _action;
	// トリガー
	private TutorialDef.ID _trigger;
	// セーブフラグ
	private bool _saveFlg;
	// 名前
	private string _name = string.Empty;

	// 値
	private string[] _values = new string[VALUES_MAX_COUNT];


	public MasterTutorialBasePack(uint id)
	{
		// Going through the decimal string lets Enum.Parse accept any number, so an ID with no
		// named member, say 12, becomes (TutorialDef.ID)12 instead of failing.
		this._id = (TutorialDef.ID)Enum.Parse(typeof(TutorialDef.ID), id.ToString());
	}

	// ID
	public TutorialDef.ID id { get { return _id; } }
	// 名前.
	public string name { get { return _name; } }
	// 表示する画面
	public TutorialDef.LOCATION location { get { return _location; } }
	// ダンジョンID
	public uint dungeonId { get { return _dungeonId; } }
	// 階層
	public uint floor { get { return _floor; } }
	// タイミング
	public TutorialDef.TIMING timing { get { return _timing; } }
	// アクション
	public TutorialDef.ACTION action { get { return _action; } }
	// トリガー
	public TutorialDef.ID trigger { get { return _trigger; } }
	// 値
	public string[] values { get { return _values; } }

	// サーバーと同期を取る必要があるか.
	public bool isNeedSyncServer { get { return _isNeedSyncServerAction.Contains(_action); } }

	// セーブフラグ
	public bool saveFlg { get { return _saveFlg; } }


	/// <summary>
	/// マスタのデシリアライズ処理
	/// </summary>
	/// <param name="header">ヘッダー行</param>
	/// <param name="data">データ行</param>
	public void deserializeMaster(CSVObj.Row header, CSVObj.Row data)
	{
		Sys.assert(header != null, "header is null.");
		Sys.assert(data != null, "data is null.");

		HeaderCSVObj.find(header, data, "name", (string n) => { this._name = n; });
		// location and action have no blank fallback; Enum.Parse throws on empty or unknown text.
		HeaderCSVObj.find(header, data, "location", (string l) => { this._location = (TutorialDef.LOCATION)Enum.Parse(typeof(TutorialDef.LOCATION), l); });
		// Blank dungeonId and floor cells become 0 via ALL_DUNGEON_ID and ALL_FLOOR_ID.
		HeaderCSVObj.find(header, data, "dungeonId", (string d) => { this._dungeonId = string.IsNullOrEmpty(d) ? ALL_DUNGEON_ID : uint.Parse(d); });
		HeaderCSVObj.find(header, data, "floor", (string f) => { this._floor = string.IsNullOrEmpty(f) ? ALL_FLOOR_ID : uint.Parse(f); });
		HeaderCSVObj.find(header, data, "timing", (string t) =>
		{
			// Blank timing becomes NONE, as a blank trigger does below.
			if (string.IsNullOrEmpty(t))
			{
				this._timing = TutorialDef.TIMING.NONE;
			}
			else
			{
				this._timing = (TutorialDef.TIMING)Enum.Parse(typeof(TutorialDef.TIMING), t);
			}
		});
		HeaderCSVObj.find(header, data, "action", (string a) => { this._action = (TutorialDef.ACTION)Enum.Parse(typeof(TutorialDef.ACTION), a); });
		HeaderCSVObj.find(header, data, "trigger", (string r) =>
		{ 
			if(string.IsNullOrEmpty(r))
			{
				this._trigger = TutorialDef.ID.NONE;
			}else
			{
				this._trigger = (TutorialDef.ID)Enum.Parse(typeof(TutorialDef.ID), r);
			}
		});

		HeaderCSVObj.find(header, data, "saveFlag", (string saveFlag) =>
		{
			// Only the exact text "True" sets the flag; "False", "true" or anything else leaves it
			// false.
			if(saveFlag.Equals(BIT_UP) == true)
			{
				_saveFlg = true;
			}
		});
		
		for (int i = 0; i < VALUES_MAX_COUNT; i++)
		{
			// Fills value0 to value2; each slot stays null when its callback does not run, and the
			// index is right only if find calls back before i changes.
			HeaderCSVObj.find(header, data, "value" + i, (string v) => { this._values[i] = v; });
		}
	}


	/// <summary>
	/// 値のメッセージIDを返す.
	/// </summary>
	public uint getMessageId()
	{
		uint messageId;
		// Slot 0 parsed as a number; TryParse returns false for null, blank or non-numeric text
		// and sets messageId to 0, the value returned if Sys.assert lets execution continue.
		bool parseOk = uint.TryParse(this._values[VALUES_INDEX_MESSAGE_ID], out messageId);
		Sys.assert(parseOk, "message id parse error.");

		return messageId;
	}
	
	/// <summary>
	/// UI状態を返す.
	/// </summary>
	public uint getUIStateId()
	{
		uint uiStateId;
		// Same slot 0 as the message ID; the row's action decides which reading is meant.
		bool parseOk = uint.TryParse(this._values[VALUES_INDEX_UI_STATE_ID], out uiStateId);
		Sys.assert(parseOk, "ui state id parse error.");

		return uiStateId;
	}


	/// <summary>
	/// 値の追加されたカードIDを返す.
	/// </summary>
	public uint getAddCardId()
	{
		uint cardId;
		bool isSuccess = uint.TryParse(this._values[VALUES_INDEX_ADD_CARD_ID], out cardId);
		Sys.assert(isSuccess, "add card id parse error.");

		return cardId;
	}


	/// <summary>
	/// アイテム追加のIDを返す.
	/// </summary>
	public uint getAddItemId()
	{
		uint itemId;
		bool isSuccess = uint.TryParse(this._values[VALUES_INDEX_ADD_ITEM_ID], out itemId);
		Sys.assert(isSuccess, "add item id parse error.");

		return itemId;
	}
	

	/// <summary>
	/// アイテム追加の個数を返す.
	/// </summary>
	public uint getAddItemCount()
	{
		uint itemCount;
		// Slot 1, paired with slot 0 from getAddItemId: values {"105", "3", null} give item 105,
		// count 3.
		bool isSuccess = uint.TryParse(this._values[VALUES_INDEX_ADD_ITEM_COUNT], out itemCount);
		Sys.assert(isSuccess, "add item count parse error.");
		
		return itemCount;
	}


	/// <summary>
	/// アイテムチェック時のtypeを返す.
	/// </summary>
	public MasterTutorialBasePack.ITEM_TYPE getCheckItemType()
	{
		uint itemType;
		// Slot 1 again, now as the item type; with values {x, "1", "42"}, getCheckItemType gives
		// ITEM and getCheckItemId gives 42.
		bool isSuccess = uint.TryParse(this._values[VALUES_INDEX_CHECK_ITEM_TYPE], out itemType);
		Sys.assert(isSuccess, "check item id parse error.");

		return (MasterTutorialBasePack.ITEM_TYPE)itemType;
	}

	
	/// <summary>
	/// アイテムチェック時のIDを返す.
	/// </summary>
	public uint getCheckItemId()
	{
		uint itemId;
		// Slot 2 is read only by this getter.
		bool isSuccess = uint.TryParse(this._values[VALUES_INDEX_CHECK_ITEM_ID], out itemId);
		Sys.assert(isSuccess, "check item id parse error.");

		return itemId;
	}

	/// <summary>
	/// レベルチェック時のレベルを返す.
	/// </summary>
	public uint getCheckLevel()
	{
		uint level;
		// Slot 0 once more, read here as a level.
		bool isSuccess = uint.TryParse(this._values[VALUES_INDEX_CHECK_LEVEL_ID], out level);
		Sys.assert(isSuccess, "check level parse error.");
		
		return level;
	}
	
	/// <summary>
	/// デッキカードタイプのチェック値を取得.
	/// </summary>
	public string getCheckDeckCardType()
	{
		string cardType;
		// Returned as raw text; unlike the numeric getters nothing is parsed, only a non-empty
		// value is asserted.
		cardType = this._values[VALUES_INDEX_CHECK_DECK_CARD_TYPE];
		Sys.assert(string.IsNullOrEmpty(cardType) == false, "check deck card type parse error.");
		
		return cardType;
	}

	/// <summary>
	/// チェック対象のカメラポイントを返す.
	/// </summary>
	public uint getCheckCameraPoint()
	{
		uint pointId;
		bool isSuccess = uint.TryParse(this._values[VALUES_INDEX_CAMERA_POINT_ID], out pointId);
		Sys.assert(isSuccess, "point id parse error.");

		return pointId;
	}

	/// <summary>
	/// 変化するチュートリアルフラグ.
	/// </summary>
	public TutorialDef.ID getChangeFlag()
	{
		TutorialDef.ID flag = TutorialDef.ID.NONE;

		// A blank slot 0 gives NONE; any other text must be a TutorialDef.ID name or number, or
		// Enum.Parse throws.
		if(string.IsNullOrEmpty(this._values[0]) == false)
		{
			flag = (TutorialDef.ID)Enum.Parse(typeof(TutorialDef.ID), this._values[0]);
		}
				
		return flag;
	}

	// ガイド表示位置が指定ポイントかどうか.
	public bool isDesignateTargetPoint()
	{
		// Ordinal, case-sensitive comparison; a null slot simply yields false.
		return (this._values[0] == DISP_TARGET_ICON_DESIGNATE_POINT);
	}

	/// <summary>
	/// 招待モードの場合通知する相手方向のポイントIDを返す.
	/// </summary>
	public uint getTargetPointIconNullPointId()
	{
		uint pointId;
		bool isSuccess = uint.TryParse(this._values[1], out pointId);
		// Slot 1 as a point ID; the assert message appends the raw slot text to show what failed
		// to parse.
		Sys.assert(isSuccess, "target point id parse error (uint). " + this._values[1]);
		
		return pointId;
	}
	
	/// <summary>
	/// メッセージボックス非表示状態で完全に即時メッセージ送信するかどうか.
	/// </summary>
	public bool isImmediate()
	{
		// True only for the exact text "Immediate" in slot 0.
		return (this._values[0] == IMMEDIATE_INSTRUCTION);
	}
}
