/*
 * Builds the dungeon update_status request from values the caller sets: experience, HP, luck,
 * condition and resistance changes, and a point ID. createRequest adds each parameter only when
 * its number is nonzero or its list is non-empty, so an unset field is left out of the request
 * rather than sent as zero. Enabled conditions are sent as a JSON object keyed by condition type,
 * and the other lists are sent as comma-separated strings.
 */
using System.Collections.Generic;

/// <summary>
/// ボタン発動/反動処理.
/// </summary>
public class NetworkApiDungeonUpdateStatus : AbstractNetworkApiDungeon
{
	//
	// 定数
	//
	
	/// <summary>
	/// 有効状態情報の区切り文字.
	/// </summary>
	private const string CONDITION_PARAM_DELIM = ",";
	
	/// <summary>
	/// 有効耐性情報の区切り文字.
	/// </summary>
	private const string ATTR_PARAM_DELIM = ",";
	
	//
	// フィールド
	//
	
	/// <summary>
	/// 経験値.
	/// </summary>
	private int _exp;
	
	/// <summary>
	/// HP.
	/// </summary>
	private int _hp;
	
	/// <summary>
	/// 神々の加護値.
	/// </summary>
	private int _luck;
	
	/// <summary>
	/// 有効になる状態情報.
	/// </summary>
	private List<AbstractUnit.ConditionParam> _enabledConditions = new List<AbstractUnit.ConditionParam>();
	
	/// <summary>
	/// 無効になる状態情報リスト.
	/// </summary>
	private List<AbstractUnit.CONDITION> _disabledConditionTypes = new List<AbstractUnit.CONDITION>();

	/// <summary>
	/// 有効になる耐性情報.
	/// </summary>
	private List<AbstractUnit.AttrParam> _enabledAttrs = new List<AbstractUnit.AttrParam>();
	
	/// <summary>
	/// 無効になる耐性情報.
	/// </summary>
	private List<BattleAttr.ATTR> _disabledAttrs = new List<BattleAttr.ATTR>();
	
	/// <summary>
	/// 対象地点ID.
	/// </summary>
	uint _pointId;
	
	//
	// プロパティ
	//
	
	/// <summary>
	/// API接続先のURLパス.
	/// </summary>
	public override string connectPath
	{
		get { return "app/api/dungeon/update_status"; }
	}
	
	/// <summary>
	/// exp
	/// </summary>
    public int exp 
	{
		get {
			return _exp;
		}
		set {
			_exp = value;
		}
	}
	
	/// <summary>
	/// hp
	/// </summary>
    public int hp 
	{
		get {
			return _hp;
		}
		set {
			_hp = value;
		}
	}
	
	/// <summary>
	/// luck
	/// </summary>
    public int luck 
	{
		get {
			return _luck;
		}
		set {
			_luck = value;
		}
	}
	
	/// <summary>
	/// enabledConditions
	/// </summary>
	public List<AbstractUnit.ConditionParam> enabledConditions 
	{
		get {
			return _enabledConditions;
		}
		set {
			_enabledConditions = value;
		}
	}
	
	/// <summary>
	/// disabledConditionTypes
	/// </summary>
    public List<AbstractUnit.CONDITION> disabledConditionTypes 
	{
		get {
			return _disabledConditionTypes;
		}
		set {
			_disabledConditionTypes = value;
		}
	}
	
	/// <summary>
	/// enabledAttrs
	/// </summary>
    public List<AbstractUnit.AttrParam> enabledAttrs 
	{
		get {
			return _enabledAttrs;
		}
		set {
			_enabledAttrs = value;
		}
	}
	/// <summary>
	/// disabledAttrs
	/// </summary>
    public List<BattleAttr.ATTR> disabledAttrs 
	{
		get {
			return _disabledAttrs;
		}
		set {
			_disabledAttrs = value;
		}
	}

	public uint pointId
	{
		get
		{
			return _pointId;
		}
		set
		{
			_pointId = value;
		}
	}

	//
	// パブリックメソッド
	//
	
	// リクエストのパラメータを作る.
	
	/// <summary>
	/// リクエストのパラメータを作る.
	/// </summary>
	protected override NetworkRequest createRequest()
	{
		NetworkRequest request = base.createRequest();
		
		// 経験値.
		if (_exp != 0)
		{
			// Zero means no change and is omitted; negative values are sent as signed text, so -5
			// becomes "-5".
			request.setUrlParam("exp", _exp.ToString());
		}
		
		// HP.
		if (_hp != 0)
		{
			request.setUrlParam("hp", _hp.ToString());
		}
		
		// 加護.
		if (_luck != 0)
		{
			request.setUrlParam("luck", _luck.ToString());
		}
		
		// 状態.
		if (_enabledConditions.Count > 0)
		{
			// Maps each condition type, cast to uint and written as text, to an object holding its
			// values joined by commas; type 3 with values 10 and 2 serializes as
			// {"3":{"values":"10,2"}}.
			Dictionary<string, Dictionary<string, string>> conditions = new Dictionary<string, Dictionary<string, string>>();
			
			_enabledConditions.ForEach(delegate(AbstractUnit.ConditionParam condition) {
				Dictionary<string, string> param = new Dictionary<string, string>();
				string values = string.Empty;
				for (int cnt = 0; cnt < condition.values.Length; cnt++)
				{
					values += (condition.values[cnt] + CONDITION_PARAM_DELIM);
				}
				// A condition with no values yields an empty string, so the trailing comma is only
				// stripped when something was appended.
				if (values.Length > 0)
				{
					values = values.Substring(0, values.Length - CONDITION_PARAM_DELIM.Length);
				}
				param.Add("values", values);
				// Dictionary.Add throws on a repeated key, so the list must not hold two entries
				// with the same condition type.
				conditions.Add(((uint)condition.type).ToString(), param);
			});
			
			request.setUrlParam("enabled_conditions", MiniJSON.Json.Serialize(conditions));
		}
		
		// 状態.
		if (_disabledConditionTypes.Count > 0)
		{
			string conditions = string.Empty;
			_disabledConditionTypes.ForEach(delegate(AbstractUnit.CONDITION conditionType) {
				// Condition types are sent as their numeric uint values, e.g. "2,5".
				conditions += ((uint)conditionType + CONDITION_PARAM_DELIM);
			});
			
			request.setUrlParam("disabled_conditions", conditions.Substring(0, conditions.Length - CONDITION_PARAM_DELIM.Length));
		}
		
		// 耐性.
		if (_enabledAttrs.Count > 0)
		{
			string attrs = string.Empty;
			_enabledAttrs.ForEach(delegate(AbstractUnit.AttrParam attr) {
				// Each resistance adds four fields in this order: attribute, tolerance, turnStr
				// and turnMax. All entries are flattened into one list, so two entries give eight
				// comma-separated values, read in groups of four.
				attrs += (((int)attr.attr) + ATTR_PARAM_DELIM);
				attrs += (((int)attr.tolerance) + ATTR_PARAM_DELIM);
				attrs += (attr.turnStr + ATTR_PARAM_DELIM);
				attrs += (attr.turnMax + ATTR_PARAM_DELIM);
			});

			// 最後の区切り文字をとる
			request.setUrlParam("enabled_attrs", attrs.Substring(0, attrs.Length - ATTR_PARAM_DELIM.Length));
		}
		
		// 耐性.
		if (_disabledAttrs.Count > 0)
		{
			string attrs = string.Empty;
			_disabledAttrs.ForEach(delegate(BattleAttr.ATTR attr) {
				attrs += (((int)attr) + ATTR_PARAM_DELIM);
			});
			
			request.setUrlParam("disabled_attrs", attrs.Substring(0, attrs.Length - ATTR_PARAM_DELIM.Length));
		}
		
		// This reads the property getter; as with the other numeric fields, a point ID of zero is
		// left out.
		if (pointId != 0)
		{
			request.setUrlParam("point_id", pointId.ToString());
		}

		return request;
	}
}
