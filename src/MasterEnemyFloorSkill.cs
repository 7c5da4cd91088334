/**
 * フロア移動時に発動するスキルのマスタ.
 */
public class MasterEnemyFloorSkill : AbstractData, IMasterData {
	/// <summary>
	/// Equal to the 0 held in an enemy's unfilled floor skill slot. The constructor does not check
	/// for it.
	/// </summary>
	public const uint INVALID_SKILL_ID = 0;
	/// <summary>
	/// Sets the size of _values, which matches the columns value0 to value15. The effect classes
	/// read fixed positions in it, up to index 6 for a set-event skill.
	/// </summary>
	public const int VALUE_COUNT_MAX = 16;

	//------------------------------------------------------------------
	// 発動タイミング.
	public enum TIMING
	{
		/// <summary>
		/// The int in the timing column is cast straight to this enum, so these positions are the
		/// data contract: IDLING is 1, VANISHED is 2 and APPEARED is 3.
		/// </summary>
		NONE = 0,
		IDLING,         // アイドル時.
		VANISHED,       // 消滅フロア移動時.
		APPEARED,       // 出現フロア移動時.
	}
	
	// 発動トリガー.
	public enum TRIGGER
	{
		/// <summary>
		/// Filled from the triggerRequirement column as a plain int, so RATE is 1 and DIST_PLAYER
		/// is 2.
		/// </summary>
		NONE = 0,
		RATE,         // 確率.
		DIST_PLAYER,  // プレイヤーとの距離.
	}

	// スキルの種類.
	public enum SKILL_TYPE
	{
		/// <summary>
		/// Filled from the type column as a plain int: SET_EVENT is 1, CHANGE_CONDITION is 2 and
		/// WARP_PLAYER is 3.
		/// </summary>
		NONE = 0,
		SET_EVENT,        // フロアイベント設置.
		CHANGE_CONDITION, // エネミーのコンディション変更.
		WARP_PLAYER,      // プレイヤーをワープさせる.
	}
	
	//------------------------------------------------------------------
	// データ.
	private uint _skillId;
	private SKILL_TYPE _type;
	private TIMING _timing;
	private TRIGGER _trigger;
	private string _name;
	private string _desc;
	/// <summary>
	/// What this number means is left to the code that reads it. The warp skill, for example, uses
	/// it as its range.
	/// </summary>
	private uint _triggerValue;
	private uint[] _values = new uint[VALUE_COUNT_MAX];
	public uint skillId { get { return _skillId; } }
	public SKILL_TYPE type { get { return _type; } }
	public TIMING timing { get { return _timing; } }
	public TRIGGER trigger { get { return _trigger; } }
	public string name { get { return _name; } }
	public string desc { get { return _desc; } }
	public uint triggerValue { get { return _triggerValue; } }
	/// <summary>
	/// Hands out the array itself, so a write through it changes the skill for every reader of this
	/// master.
	/// </summary>
	public uint[] values { get { return _values; } }
	
	/**
	 * コンストラクタ
	 */
	public MasterEnemyFloorSkill(uint skillId) {
		// Only the id is set here. Every other field keeps its default until deserializeMaster
		// runs.
		_skillId = skillId;
	}
	
	/**
	 * サーバーから取得したマスターデータからデシリアライズ.
	 */
	public void deserializeMaster(CSVObj.Row header, CSVObj.Row data) {
		Sys.assert(header != null, "header is null.");
		Sys.assert(data != null, "data is null.");
		
		HeaderCSVObj.find(header, data, "skillId", (string id) => {
			// Overwrites the id given to the constructor.
			_skillId = uint.Parse(id);
		});
		
		HeaderCSVObj.find(header, data, "name", (string name) => {
			_name = name;
		});
		
		HeaderCSVObj.find(header, data, "desc", (string desc) => {
			_desc = desc;
		});
		
		HeaderCSVObj.find(header, data, "type", (string type) => {
			// type, timing and the trigger use int.Parse, so an empty cell in these three columns
			// throws, unlike the value columns.
			_type = (SKILL_TYPE)int.Parse(type);
		});
		
		HeaderCSVObj.find(header, data, "timing", (string timing) => {
			_timing = (TIMING)int.Parse(timing);
		});
		
		HeaderCSVObj.find(header, data, "triggerRequirement", (string value) => {
			_trigger = (TRIGGER)int.Parse(value);
		});
		
		HeaderCSVObj.find(header, data, "triggerValue", (string value) => {
			// The trigger value and all sixteen value cells go through the helper below, so a
			// blank cell becomes 0.
			_triggerValue = parseToUintWithNullCheck(value);
		});
		
		HeaderCSVObj.find(header, data, "value0", (string value) => {
			_values[0] = parseToUintWithNullCheck(value);
		});

		HeaderCSVObj.find(header, data, "value1", (string value) => {
			_values[1] = parseToUintWithNullCheck(value);
		});

		HeaderCSVObj.find(header, data, "value2", (string value) => {
			_values[2] = parseToUintWithNullCheck(value);
		});

		HeaderCSVObj.find(header, data, "value3", (string value) => {
			_values[3] = parseToUintWithNullCheck(value);
		});

		HeaderCSVObj.find(header, data, "value4", (string value) => {
			_values[4] = parseToUintWithNullCheck(value);
		});

		HeaderCSVObj.find(header, data, "value5", (string value) => {
			_values[5] = parseToUintWithNullCheck(value);
		});

		HeaderCSVObj.find(header, data, "value6", (string value) => {
			_values[6] = parseToUintWithNullCheck(value);
		});

		HeaderCSVObj.find(header, data, "value7", (string value) => {
			_values[7] = parseToUintWithNullCheck(value);
		});

		HeaderCSVObj.find(header, data, "value8", (string value) => {
			_values[8] = parseToUintWithNullCheck(value);
		});

		HeaderCSVObj.find(header, data, "value9", (string value) => {
			_values[9] = parseToUintWithNullCheck(value);
		});

		HeaderCSVObj.find(header, data, "value10", (string value) => {
			_values[10] = parseToUintWithNullCheck(value);
		});

		HeaderCSVObj.find(header, data, "value11", (string value) => {
			_values[11] = parseToUintWithNullCheck(value);
		});

		HeaderCSVObj.find(header, data, "value12", (string value) => {
			_values[12] = parseToUintWithNullCheck(value);
		});

		HeaderCSVObj.find(header, data, "value13", (string value) => {
			_values[13] = parseToUintWithNullCheck(value);
		});

		HeaderCSVObj.find(header, data, "value14", (string value) => {
			_values[14] = parseToUintWithNullCheck(value);
		});

		HeaderCSVObj.find(header, data, "value15", (string value) => {
			_values[15] = parseToUintWithNullCheck(value);
		});
	}
	
	// null値を0として、num型に変換する.
	private uint parseToUintWithNullCheck(string str)
	{
		// A null or empty cell gives 0, and "12" gives 12. A cell such as "-1" or "abc" still
		// reaches uint.Parse and throws.
		if (string.IsNullOrEmpty(str)) {
			return 0;
		}
		return uint.Parse(str);
	}
}
