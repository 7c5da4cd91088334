/*
 * Holds one gift entry. The server load fills the type, content, count, send time, a
 * comma-separated value list and the message data, while only the read flag goes to and from local
 * save. The display strings are built on demand from the master locale: name by type, time as
 * elapsed days, hours or minutes since sending, and getMessage by placeholder substitution. For
 * PRIVILEGE gifts, values holds a season id at index 0 followed by groups of four numbers, read
 * through privilegeRankingSeason, privilegeValueCount and getPrivilegeValue.
 * exchangeGiftToTreasure maps a gift type onto a Treasure.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// プレゼント
/// </summary>
public class Gift : AbstractData, ILocalSaveData, IServerSaveData {

	public const uint INVALID_GIFT_ID = 0;

	/// <summary>
	/// Upper bound for the day count shown by time, so a very old send time still shows at most
	/// 9999 days.
	/// </summary>
	private const int MAX_DAYS = 9999;

	/// <summary>
	/// Size of one privilege group in _values: class type, grade, pattern and rank, matching the
	/// four fields of PrivilegeValue.
	/// </summary>
	private const int PRIVILEGE_VALUE_ELEMENT_COUNT = 4;

	/// <summary>
	/// The server's contentType is cast straight to this enum, so the order starting from EURO = 0
	/// must match the server's numbering.
	/// </summary>
	public enum TYPE {
		EURO = 0,
		STONE,
		PRIVILEGE,
		ITEM,
		CARD,
		LOST
	}

	public struct PrivilegeValue {
		public uint classType;
		public MasterClass.GRADE classGrade;
		public uint classPattern;
		public uint rank;
	}

	/// <summary>
	/// Parsed from the server's "created" string and used as the reference point by time.
	/// </summary>
	private DateTime _sentTime;

	/// <summary>
	/// Kept only in local save; set once by read().
	/// </summary>
	private bool _isRead = false;

	/// <summary>
	/// True for any nonzero server "received" value; paid() also sets it, but it is not written to
	/// local save.
	/// </summary>
	private bool _received = false;

	private uint _giftId;

	private TYPE _type;

	private uint _contentId;

	private uint _count;

	/// <summary>
	/// Stays null until the server sends a non-empty "values" string.
	/// </summary>
	private uint[] _values;

	private string _characterCode;

	/// <summary>
	/// The server's messageId is an offset added to this GIFT_ITEM base.
	/// </summary>
	private LocaleDef.GIFT _messageId = LocaleDef.GIFT.GIFT_ITEM;

	/// <summary>
	/// Replacement strings for the {0}, {1}, ... placeholders, in order.
	/// </summary>
	private List<string> _messageValues;


	public Gift(uint giftId) {
		this._giftId = giftId;
	}

	/// <summary>
	/// .
	/// </summary>
	public DateTime sentTime {
		get { return this._sentTime; }
	}

	/// <summary>
	/// 名前.
	/// </summary>
	public string name {
		// Returns an empty string for a PRIVILEGE gift with season 0 and for any type not listed.
		// ITEM and CARD look up the master entry by contentId.
		get {
			MasterLocaleDriver tl = DataManager.getInstance().masterLocale;
			string spName = String.Empty;
			switch(this._type) {
				case TYPE.EURO:
					spName = tl.get(LocaleDef.TREASURE.TREASURE_EURO).msg;
					break;
				case TYPE.STONE:
					spName = tl.get(LocaleDef.TREASURE.TREASURE_STONE).msg;
					break;

				case TYPE.PRIVILEGE:

					uint seasonId = this.privilegeRankingSeason;

					// seasonIdが0の時はビジター報酬とする
					if (seasonId != 0) {
						spName = string.Format(tl.get(LocaleDef.GIFT.GIFT_PAYMENT_SEASON).msg, seasonId);
					}
					break;
				case TYPE.ITEM:
					spName = DataManager.getInstance().masterItem.get(this._contentId).name;
					break;
				case TYPE.CARD:
					spName = DataManager.getInstance().masterCard.get(this._contentId).name;
					break;
				case TYPE.LOST:
					spName = tl.get(LocaleDef.TREASURE.TREASURE_LOST).msg;
					break;
			}
			return spName;
		}
	}

	/// <summary>
	/// .
	/// </summary>
	public string time {
		get {
			MasterLocaleDriver tl = DataManager.getInstance().masterLocale;
			DateTime nowTime = TimeManager.getInstance().now();

			TimeSpan timeSpan = nowTime-this._sentTime;
			// Adding the send time-of-day turns the span into a count of calendar days. Example:
			// sent yesterday at 23:00 and now 01:00 gives a 2h span, but 2h + 23h = 25h, so it
			// shows 1 day. Sent at 10:00 two days ago and now 09:00 gives 1d23h + 10h = 2d9h,
			// which shows 2 days.
			if(timeSpan.Days>0||this._sentTime.Day<nowTime.Day) {
				timeSpan=timeSpan.Add(new TimeSpan(this._sentTime.Hour,this._sentTime.Minute,this._sentTime.Second));
				// tl.N日以上前 = {0}日以上前
				return string.Format(tl.get(LocaleDef.GIFT.GIFT_SINCE_SENT_DAYS).msg,Math.Min(timeSpan.Days,MAX_DAYS));
			} else if((timeSpan).Hours > 0) {
				//tl.N時間前 = {0}時間前
				return string.Format(tl.get(LocaleDef.GIFT.GIFT_SINCE_SENT_HOURS).msg,timeSpan.Hours);
			} else {
				// tl.N分前 = {0}分前
				return string.Format(tl.get(LocaleDef.GIFT.GIFT_SINCE_SENT_MINUTES).msg,(timeSpan).Minutes);
			}
		}
	}

	/// <summary>
	/// .
	/// </summary>
	public UInt32 giftId {
		get { return this._giftId; }
	}

	/// <summary>
	/// .
	/// </summary>
	public TYPE type {
		get { return this._type; }
	}


	/// <summary>
	/// .
	/// </summary>
	public UInt32 count {
		get { return this._count; }
	}

	/// <summary>
	/// .
	/// </summary>
	public UInt32 contentId {
		get { return this._contentId; }
	}

	/// <summary>
	/// It is already read?.
	/// </summary>
	public bool isRead {
		get { return this._isRead; }
	}

	/// <summary>
	/// It is already received?.
	/// </summary>
	public bool received
	{
		get {
			return this._received;
		}
	}

	/// <summary>
	/// .
	/// </summary>
	public UInt32[] values {
		get { return this._values; }
	}

	/// <summary>
	/// .
	/// </summary>
	public string characterCode {
		get { return this._characterCode; }
	}

	/// <summary>
	/// .
	/// </summary>
	public uint privilegeRankingSeason {
		get {

			// valueが存在しない場合は0. 
			if (this._values == null || this._values.Length <= 0) {
				return 0;
			}
			return this._values[0];
		}
	}

	/// <summary>
	/// 称号プレゼントの得点値要素の数を取得する.
	/// 返ってくるのは配置の最大値なので用途に注意.
	/// </summary>
	public int privilegeValueCount {
		get {
			if (this._values == null) {
				return 0;
			}

			int count = this._values.Length;

			if (count <= 1) {
				return 0;
			}

			// Example: 9 values give (9 - 1) / 4 = 2 groups. 8 values give 7 / 4 = 1, and the 3
			// trailing values are ignored.
			return (count - 1) / PRIVILEGE_VALUE_ELEMENT_COUNT;
		}
	}

	/// <summary>
	/// ギフト情報からトレジャー情報に変換する.
	/// </summary>
	/// <param name="gift">変換もとのギフト情報.</param>
	/// <returns>変換先のトレジャー情報.</returns>
	static public Treasure exchangeGiftToTreasure(Gift gift) {

		return  exchangeGiftToTreasure(gift.type, gift.contentId, gift.count);
	}

	/// <summary>
	/// ギフトタイプからトレジャー情報に変換する.
	/// </summary>
	/// <param name="giftType">変換もとのギフトタイプ.</param>
	/// <param name="contentId">変換もとのコンテントID.</param>
	/// <param name="count">変換数.</param>
	/// <returns>変換先のトレジャー情報.</returns>
	static public Treasure exchangeGiftToTreasure(Gift.TYPE giftType, uint contentId, uint count) {

		// Giftの種類をTreasureに変換する.
		Treasure treasure = new Treasure();
		// PRIVILEGE and ITEM both become ITEM treasures for contentId, while EURO and STONE ignore
		// contentId. Every listed case uses rank C and 0 for the last argument.
		switch (giftType) {
		case Gift.TYPE.EURO:
			treasure.setTreasure (Treasure.TYPE.MONEY, 0, Treasure.RANK.C, count, 0);
			break;
		case Gift.TYPE.STONE:
			treasure.setTreasure (Treasure.TYPE.STONE, 0, Treasure.RANK.C, count, 0);
			break;
		case Gift.TYPE.PRIVILEGE:
			treasure.setTreasure (Treasure.TYPE.ITEM, contentId, Treasure.RANK.C, count, 0);
			break;
		case Gift.TYPE.ITEM:
			treasure.setTreasure (Treasure.TYPE.ITEM, contentId, Treasure.RANK.C, count, 0);
			break;
		case Gift.TYPE.CARD:
			treasure.setTreasure (Treasure.TYPE.CARD, contentId, Treasure.RANK.C, count, 0);
			break;
		case Gift.TYPE.LOST:
			treasure.setTreasure (Treasure.TYPE.LOST_SERIES, contentId, Treasure.RANK.C, count, 0);
			break;
		default:
			Sys.assert(false, "unknown gift type");
			break;
		}

		return treasure;
	}

	/// <summary>
	/// .
	/// </summary>
	/// <param name="index">得点値のどの要素から取得するか(指定0は一つ目)</param>
	/// <returns>称号情報</returns>
	public PrivilegeValue getPrivilegeValue(int index) {
		// Group index 0 reads _values[1..4]. Index 1 gives startIndex 5 and needs _values[5..8],
		// so Length must be at least 9.
		int startIndex = index * PRIVILEGE_VALUE_ELEMENT_COUNT + 1;
		if (startIndex + PRIVILEGE_VALUE_ELEMENT_COUNT <= this._values.Length) {
			return new PrivilegeValue() {
				classType		= this._values[startIndex]		,
				classGrade		= (MasterClass.GRADE)this._values[startIndex + 1],
				classPattern	= this._values[startIndex + 2]	,
				rank			= this._values[startIndex + 3]	};
		} else {
			// For a group past the end of the list, every field is zero except the grade, which is
			// GRADE_1.
			return new PrivilegeValue() {
				classGrade = MasterClass.GRADE.GRADE_1 };
		}
	}
	/// <summary>
	/// サーバーデータで逆シリアライズ.
	/// </summary>
	/// <param name="data">.</param>
	public void deserializeServerSave(Dictionary<string, object> data) {
		// キャラクターコード
		DataParser.parse<string>(data, "characterCode",	(string characterCode) => {
			this._characterCode = characterCode;
		});
		// 受取状態
		DataParser.parse<uint>(data, 	"received"		, (uint received) => {
			this._received = (received != 0);

		});
		// 種類
		DataParser.parse<uint>(data, 	"contentType"	, (uint contentType) => {
			this._type = (TYPE)contentType;
		});
		// 対象物
		DataParser.parse<uint>(data, 	"contentId"		, (uint contentId) => {
			this._contentId = contentId;
		});
		// 個数
		DataParser.parse<uint>(data, 	"count"			, (uint count) => {
			this._count = count;
		});
		// 生成日付.
		DataParser.parse<string>(data, 	"created"		, (string created) => {

			this._sentTime = TimeManager.getInstance().parse(created);

		});
		// 得点情報
		DataParser.parse<string>(data, "values", (string valuesStr) => {
			// An empty string leaves _values as it was before.
			if(string.IsNullOrEmpty(valuesStr)) {
				return;
			}

			var splitValues = valuesStr.Split(',');
			int valuesLength = splitValues.Length;
			if(valuesLength <= 0) {
				return;
			}

			this._values=new uint[valuesLength];
			for(var i = 0; i < valuesLength; i++) {
				// Example: "3,1,2,0,5" becomes [3, 1, 2, 0, 5]. A piece that is not a number makes
				// Convert.ChangeType throw.
				this._values[i] = (uint)Convert.ChangeType(splitValues[i],typeof(uint));
			}
		});

		// メッセージコード
		DataParser.parse<uint>(data, "messageId", messageId => {
			// Example: a messageId of 2 selects the enum value two above GIFT_ITEM.
			this._messageId = (LocaleDef.GIFT)((uint)LocaleDef.GIFT.GIFT_ITEM + messageId);
		});

		// メッセージの置換文字列
		DataParser.parse<string>(data, "messageValues", (string messageValuesStr) => {
			var messageValues = messageValuesStr.Split(',');
			// Each comma-separated piece becomes one replacement value, in order.
			this._messageValues = new List<string>(messageValues);
		});
	}

	/// <summary>
	/// .
	/// </summary>
	/// <param name="dstData">.</param>
	public void serializeLocalSave(Dictionary<string, object> dstData) {
		// 既読状態
		dstData["isRead"]		= this._isRead;
	}

	/// <summary>
	/// .
	/// </summary>
	/// <param name="srcData">.</param>
	public void deserializeLocalSave(Dictionary<string, object> srcData) {
		// 既読状態
		DataParser.parse<bool>(	srcData, 	"isRead"	, 	(bool isRead) => {
			this._isRead 			= isRead;
		});
	}

	/// <summary>
	/// 既読にしておく.
	/// </summary>
	/// <returns>true is read now, false is already read.</returns>
	public bool read() {
		// Returns true only on the change from unread to read, so a caller can tell whether the
		// state changed.
		if(!this._isRead) {
			this._isRead = true;
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// 配った.
	/// </summary>
	public void paid() {
		this._received = true;
	}


	/// <summary>
	/// .
	/// </summary>
	/// <returns></returns>
	public string getMessage() {
		MasterLocaleDriver tl = DataManager.getInstance().masterLocale;

		// PRIVILEGE gifts ignore _messageId and format GIFT_TITLE_WIN with the name of the
		// character found by the stored character code.
		if (this.type == TYPE.PRIVILEGE) {
			return string.Format(tl.get(LocaleDef.GIFT.GIFT_TITLE_WIN).msg,
				DataManager.getInstance().player.get(this._characterCode).findCharacterByCode(this._characterCode).name);
		} else {

			string message = tl.get(this._messageId).msg;

			if(this._messageValues != null) {
				int count = 0;
				this._messageValues.ForEach(value => {
					// count++ makes the first value replace {0}, the second {1}, and so on, and
					// Replace changes every occurrence. Example: "{0} x{1}" with ["Potion", "3"]
					// gives "Potion x3".
					message = message.Replace("{" + (count++) + "}", value);
				});
			}

			return message;
		}

	}
}
