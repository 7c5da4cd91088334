/// <summary>
/// バトル中の敵行動APIの基底クラス.
/// </summary>
public abstract class AbstractNetworkApiEnemyFloorSkill : AbstractNetworkGameApi
{
	//
	// フィールド
	//

	/// <summary>
	/// 敵出現ID.
	/// </summary>
	private uint _enemyAppearId;

	/// <summary>
	/// スキルID.
	/// </summary>
	private uint _skillId;

	//
	// コンストラクタ
	//

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="enemyAppearId">Enemy appear identifier.</param>
	/// <param name="skillId">Skill identifier.</param>
	public AbstractNetworkApiEnemyFloorSkill(uint enemyAppearId, uint skillId)
	{
		// Both IDs are fixed at construction and sent by every subclass; no zero check is made.
		_enemyAppearId = enemyAppearId;
		_skillId = skillId;
	}

	//
	// プロパティ
	//

	/// <summary>
	/// enemyAppearId
	/// </summary>
	public uint enemyAppearId
	{
		get { return _enemyAppearId; }
	}

	/// <summary>
	/// skillId
	/// </summary>
	public uint skillId
	{
		get { return _skillId; }
	}

	/// リクエストのパラメータを作る.
	protected override NetworkRequest createRequest()
	{
		NetworkRequest request = base.createRequest();
		request.setUrlParam("enemy_appear_id", _enemyAppearId);
		request.setUrlParam("skill_id", _skillId);
		return request;
	}
}
