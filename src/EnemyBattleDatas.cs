/*
 * Stores, as a ScriptableObject asset, what battle code needs to show one enemy: its model and
 * scale, and one BattleCutData per battle situation. These situations are appearing, idling, being
 * hit or missed by player or assist, being healed, attacking, dying, winning, special attacks,
 * counters, bursts, poison, confusion and being unable to act. It also holds hit spheres for the
 * normal, formation and dead states, and a shadow scale. Every property only returns its
 * serialized field.
 */
using UnityEngine;

/// <summary>
/// 敵キャラの戦闘設定データクラス.
/// </summary>
public class EnemyBattleDatas : ScriptableObject
{
	[SerializeField] private GameObject _model = null;
	/// <summary>
	/// Each cut reference is null until assigned in the asset, and the getters pass null through,
	/// so callers must handle situations an enemy has no cut for.
	/// </summary>
	[SerializeField] private BattleCutData _appear = null;
	[SerializeField] private BattleCutData _idle = null;
	[SerializeField] private BattleCutData _receivePlayer = null;
	[SerializeField] private BattleCutData _missPlayer = null;
	[SerializeField] private BattleCutData _receiveHealPlayer = null;
	[SerializeField] private BattleCutData _receiveAssist = null;
	[SerializeField] private BattleCutData _missAssist = null;
	[SerializeField] private BattleCutData _attack = null;
	[SerializeField] private BattleCutData _dead = null;
	[SerializeField] private BattleCutData _win = null;
	[SerializeField] private BattleCutData _specialAttack = null;
	[SerializeField] private BattleCutData _counter = null;
	[SerializeField] private BattleCutData _burst = null;
	[SerializeField] private BattleCutData _poison = null;
	[SerializeField] private BattleCutData _confusionDamage = null;
	[SerializeField] private BattleCutData _confusionBehaviorIncapacity = null;
	[SerializeField] private BattleCutData _behaviorIncapacity = null;
	/// <summary>
	/// Defaults to 1 so an unedited asset keeps the model's own size.
	/// </summary>
	[SerializeField] private float _modelScale = 1f;
	/// <summary>
	/// Each hit pair is a center offset with a radius; positions start at the origin and radii at
	/// 0, so an unedited state has a zero-radius sphere.
	/// </summary>
	[SerializeField] private Vector3 _defaultHitPos = new Vector3();
	[SerializeField] private float _defaultHitRadius;
	[SerializeField] private Vector3 _formationHitPos = new Vector3();
	[SerializeField] private float _formationHitRadius;
	[SerializeField] private Vector3 _deadHitPos = new Vector3();
	[SerializeField] private float _deadHitRadius;
	/// <summary>
	/// Defaults to one on all axes, leaving the shadow unscaled unless set.
	/// </summary>
	[SerializeField] private Vector3 _shadowScale = Vector3.one;

	/// <summary>モデルデータ.</summary>
	public GameObject model
	{
		get { return _model; }
	}

	/// <summary>モデルの大きさ.</summary>
	public float modelScale
	{
		// Only returns the stored value; applying it to the model is left to the caller.
		get { return _modelScale; }
	}

	/// <summary>登場カットデータ.</summary>
	public BattleCutData appear
	{
		get { return _appear; }
	}

	/// <summary>待機カットデータ.</summary>
	public BattleCutData idle
	{
		get { return _idle; }
	}

	/// <summary>プレイヤーの攻撃を受けた時のカットデータ.</summary>
	public BattleCutData receivePlayer
	{
		get { return _receivePlayer; }
	}

	/// <summary>プレイヤーの攻撃が外れた時のカットデータ.</summary>
	public BattleCutData missPlayer
	{
		get { return _missPlayer; }
	}

	/// <summary>回復を受けた時のカットデータ.</summary>
	public BattleCutData receiveHealPlayer
	{
		get { return _receiveHealPlayer; }
	}

	/// <summary>アシストの攻撃を受けた時のカットデータ.</summary>
	public BattleCutData receiveAssist
	{
		get { return _receiveAssist; }
	}

	/// <summary>アシストの攻撃が外れた時のカットデータ.</summary>
	public BattleCutData missAssist
	{
		get { return _missAssist; }
	}

	/// <summary>攻撃時のカットデータ.</summary>
	public BattleCutData attack
	{
		get { return _attack; }
	}

	/// <summary>死亡時のカットデータ.</summary>
	public BattleCutData dead
	{
		get { return _dead; }
	}

	/// <summary>勝利時のカットデータ.</summary>
	public BattleCutData win
	{
		get { return _win; }
	}

	/// <summary>必殺技のカットデータ.</summary>
	public BattleCutData specialAttack
	{
		get { return _specialAttack; }
	}

	/// <summary>カウンターのカットデータ.</summary>
	public BattleCutData counter
	{
		get { return _counter; }
	}

	/// <summary>ブーストのカットデータ.</summary>
	public BattleCutData burst
	{
		get { return _burst; }
	}

	/// <summary>毒のカットデータ.</summary>
	public BattleCutData poison
	{
		get { return _poison; }
	}

	/// <summary>混乱のダメージ時カットデータ.</summary>
	public BattleCutData confusionDamage
	{
		get { return _confusionDamage; }
	}

	/// <summary>混乱の行動不能時カットデータ.</summary>
	public BattleCutData confusionBehaviorIncapacity
	{
		get { return _confusionBehaviorIncapacity; }
	}

	/// <summary>行動不能時のカットデータ.</summary>
	public BattleCutData behaviorIncapacity
	{
		get { return _behaviorIncapacity; }
	}

	/// <summary>通常時のヒット判定オフセット.</summary>
	public Vector3 defaultHitPos
	{
		get { return _defaultHitPos; }
	}

	/// <summary>通常時のヒット判定半径(ギリギリ当たる距離).</summary>
	public float defaultHitRadius
	{
		get { return _defaultHitRadius; }
	}

	/// <summary>陣形構築時のヒット判定オフセット.</summary>
	public Vector3 formationHitPos
	{
		get { return _formationHitPos; }
	}

	/// <summary>陣形構築時のヒット判定半径(ギリギリ当たる距離).</summary>
	public float formationHitRadius
	{
		get { return _formationHitRadius; }
	}

	/// <summary>死亡時のヒット判定オフセット.</summary>
	public Vector3 deadHitPos
	{
		get { return _deadHitPos; }
	}

	/// <summary>死亡時のヒット判定半径(ギリギリ当たる距離).</summary>
	public float deadHitRadius
	{
		// Like the other radii, it is returned as stored, with no check that it is positive.
		get { return _deadHitRadius; }
	}

	/// <summary>影のスケール値.</summary>
	public Vector3 shadowScale
	{
		get { return _shadowScale; }
	}
}
