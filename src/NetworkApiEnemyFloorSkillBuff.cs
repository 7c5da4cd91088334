/*
 * Sends a condition applied by an enemy floor skill, together with the units it was applied to, on
 * top of the enemy appear and skill IDs that the base class adds.
 */
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// バトル中の敵行動(常時発動)
/// 条件を満たした場合にユニットへ付与した状態を保存する.
/// </summary>
public class NetworkApiEnemyFloorSkillBuff : AbstractNetworkApiEnemyFloorSkill
{
	/// <summary>
	/// 条件.
	/// </summary>
	private AbstractUnit.CONDITION _condition;

	/// <summary>
	/// 付与したユニットのリスト.
	/// </summary>
	private List<ISceneUnit> _target;

	/// <summary>
	/// NetworkApiEnemyFloorSkillBuffの新しいインスタンスを初期化.
	/// </summary>
	/// <param name="enemyAppearId">Enemy appear identifier.</param>
	/// <param name="skillId">Skill identifier.</param>
	/// <param name="condition">Condition.</param>
	/// <param name="target">Target.</param>
	public NetworkApiEnemyFloorSkillBuff(uint enemyAppearId, uint skillId, AbstractUnit.CONDITION condition, List<ISceneUnit> target) : base(enemyAppearId, skillId)
	{
		_condition = condition;
		_target = target;
	}

	/// API接続先のURLパス.
	public override string connectPath
	{
		get { return "app/api/enemy/floor_skill_buff"; }
	}

	/// 条件
	public AbstractUnit.CONDITION condition
	{
		get { return _condition; }
	}

	/// 影響を与えるユニットのリスト
	public List<ISceneUnit> target
	{
		get { return _target; }
	}

	/// リクエストのパラメータを作る.
	protected override NetworkRequest createRequest()
	{
		NetworkRequest request = base.createRequest();

		Dictionary<string, System.Object> unitsList = new Dictionary<string, System.Object>();

		// With a null target list the "units" key is omitted, and target is sent as the empty JSON
		// object {}.
		if (_target != null)
		{
			List<string> units = new List<string>();
			_target.ForEach(delegate(ISceneUnit unit)
			{
				// Each unit becomes "type,id" text, so unit type 2 with id 15 gives "2,15" and
				// target serializes as {"units":["2,15"]}.
				units.Add(((uint)unit.unit.unitType) + "," + unit.unit.unitId);
			});
			unitsList.Add("units", units);
		}

		// The condition is sent as its numeric value.
		request.setUrlParam("condition", (uint)_condition);
		request.setUrlParam<string>("target", MiniJSON.Json.Serialize(unitsList));

		return request;
	}
}
