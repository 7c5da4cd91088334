/*
 * Holds, as serialized Unity data, the animation controllers a battle cut plays for the player,
 * enemy, support and assist sides, plus the support character's model and scale. Every property
 * only returns its field, so anything left unset in the asset comes back as null.
 */
using UnityEngine;

/// <summary>
/// インゲームのカットデータクラス.
/// </summary>
public class BattleCutData : AbstractCutData
{
	/// <summary>アシスト用リソースパスの数(デフォルト).</summary>
	public const int ASSIST_RESOURCE_PATH_DEFAULT_COUNT = 10;

	[SerializeField] private RuntimeAnimatorController _playerActionAnim = null;
	[SerializeField] private RuntimeAnimatorController _enemyActionAnim = null;
	[SerializeField] private RuntimeAnimatorController _supportActionAnim = null;
	[SerializeField] private GameObject _supportCharaModel = null;
	[SerializeField] private float _supportCharaScale = 1f;
	/// <summary>
	/// Starts with ten null slots, but Unity stores the serialized array's size in the asset, so
	/// callers should read its Length rather than assume ten.
	/// </summary>
	[SerializeField] private RuntimeAnimatorController[] _assistActionAnims = new RuntimeAnimatorController[ASSIST_RESOURCE_PATH_DEFAULT_COUNT];

	/// <summary>味方キャラのアニメーションコントローラ.</summary>
	public RuntimeAnimatorController playerActionAnim
	{
		get { return _playerActionAnim; }
	}
	/// <summary>敵キャラのアニメーションコントローラ.</summary>
	public RuntimeAnimatorController enemyActionAnim
	{
		get { return _enemyActionAnim; }
	}
	/// <summary>支援キャラのアニメーションコントローラ.</summary>
	public RuntimeAnimatorController supportActionAnim
	{
		get { return _supportActionAnim; }
	}
	/// <summary>支援キャラのモデル.</summary>
	public GameObject supportCharaModel
	{
		get { return _supportCharaModel; }
	}
	/// <summary>支援キャラの大きさ.</summary>
	public float supportCharaScale
	{
		get { return _supportCharaScale; }
	}
	/// <summary>アシストキャラのアニメーションコントローラ.</summary>
	public RuntimeAnimatorController[] assistActionAnims
	{
		// Returns the stored array itself, so writing into its elements changes this object's
		// data.
		get { return _assistActionAnims; }
	}
}
