/*
 * Extends the base dungeon enemy data with settings for an eliminating enemy: barrier and seal
 * scales and offsets, jump timing, an attack landing time and camera distance, and a steal move
 * with its start time, speed and position offset. Effect names are exposed as plain strings. Sound
 * fields are stored as strings and turned into SoundDef.SE_DUNGEON_ENEMY values by getSound each
 * time their property is read.
 */
using System;
using UnityEngine;

/// <summary>
/// 排除敵の設定データクラス.
/// </summary>
public class EliminatorDungeonDatas : EnemyDungeonDatas
{
	/// <summary>
	/// Vectors default to zero and floats to 0 until set in the asset, so an unedited asset gives a
	/// zero-size barrier and seal and zero timings.
	/// </summary>
	[SerializeField] private Vector3 _barrierScale = Vector3.zero;
	[SerializeField] private Vector3 _barrierOffset = Vector3.zero;
	[SerializeField] private Vector3 _sealScale = Vector3.zero;
	[SerializeField] private Vector3 _sealOffset = Vector3.zero;
	[SerializeField] private float _jumpStartWaitTime;
	[SerializeField] private float _jumpTime;
	/// <summary>
	/// Names default to empty rather than null.
	/// </summary>
	[SerializeField] private string _attackHitEffName = string.Empty;
	[SerializeField] private string _stealAttackEffName = string.Empty;
	[SerializeField] private string _stealAttackHitEffName = string.Empty;
	[SerializeField] private string _stealPlayerHitEffName = string.Empty;
	[SerializeField] private Vector3 _posOffset = Vector3.zero;
	[SerializeField] private float _attackLandTime;
	/// <summary>
	/// Sound fields hold cue names, not enum values; they are matched against SoundDef cue names on
	/// every read.
	/// </summary>
	[SerializeField] private string _attackLandSound = string.Empty;
	[SerializeField] private float _stealStartTime;
	[SerializeField] private float _stealSpeed;
	[SerializeField] private string _stealStartSound = string.Empty;
	[SerializeField] private string _stealHitSound = string.Empty;
	[SerializeField] private string _stealPlayerHitSound = string.Empty;
	[SerializeField] private Vector3 _stealPosOffset = Vector3.zero;
	[SerializeField] private float _attackCameraDist;

	/// <summary>バリアサイズ.</summary>
	public Vector3 barrierScale
	{
		get { return _barrierScale; }
	}

	/// <summary>バリアオフセット.</summary>
	public Vector3 barrierOffset
	{
		get { return _barrierOffset; }
	}

	/// <summary>封印サイズ.</summary>
	public Vector3 sealScale
	{
		get { return _sealScale; }
	}

	/// <summary>封印オフセット.</summary>
	public Vector3 sealOffset
	{
		get { return _sealOffset; }
	}

	/// <summary>ジャンプ開始までの待機時間.</summary>
	public float jumpStartWaitTime
	{
		get { return _jumpStartWaitTime; }
	}

	/// <summary>ジャンプ時間.</summary>
	public float jumpTime
	{
		get { return _jumpTime; }
	}

	/// <summary>攻撃時エフェクト名.</summary>
	public string attackHitEffName
	{
		get { return _attackHitEffName; }
	}

	/// <summary>盗み移動時エフェクト名.</summary>
	public string stealAttackEffName
	{
		get { return _stealAttackEffName; }
	}

	/// <summary>盗み攻撃エフェクト名.</summary>
	public string stealAttackHitEffName
	{
		get { return _stealAttackHitEffName; }
	}

	/// <summary>盗みプレイヤーヒットエフェクト名.</summary>
	public string stealPlayerHitEffName
	{
		get { return _stealPlayerHitEffName; }
	}

	/// <summary>エフェクト座標オフセット.</summary>
	public Vector3 posOffset
	{
		get { return _posOffset; }
	}

	/// <summary>攻撃着地時のサウンドパス.</summary>
	public SoundDef.SE_DUNGEON_ENEMY attackLandSound
	{
		// Resolved through getSound, so the result is NONE when the stored name is empty or
		// matches no cue.
		get { return getSound(_attackLandSound); }
	}

	/// <summary>攻撃着地時間.</summary>
	public float attackLandTime
	{
		get { return _attackLandTime; }
	}

	/// <summary>盗み開始時間.</summary>
	public float stealStartTime
	{
		get { return _stealStartTime; }
	}

	/// <summary>盗み速度.</summary>
	public float stealSpeed
	{
		get { return _stealSpeed; }
	}

	/// <summary>盗み開始時のサウンドパス.</summary>
	public SoundDef.SE_DUNGEON_ENEMY stealStartSound
	{
		get { return getSound(_stealStartSound); }
	}

	/// <summary>盗み攻撃命中時のサウンドパス.</summary>
	public SoundDef.SE_DUNGEON_ENEMY stealHitSound
	{
		get { return getSound(_stealHitSound); }
	}

	/// <summary>盗みプレイヤー命中時のサウンドパス.</summary>
	public SoundDef.SE_DUNGEON_ENEMY stealPlayerHitSound
	{
		get { return getSound(_stealPlayerHitSound); }
	}

	/// <summary>盗みのポジションオフセット.</summary>
	public Vector3 stealPosOffset
	{
		get { return _stealPosOffset; }
	}

	/// <summary>攻撃時のカメラのズーム距離.</summary>
	public float attackCameraDist
	{
		get { return _attackCameraDist; }
	}

	/// <summary>
	/// パスからサウンド定義を返します.
	/// </summary>
	/// <returns>サウンド定義.</returns>
	/// <param name="soundPath">Sound path.</param>
	private SoundDef.SE_DUNGEON_ENEMY getSound(string soundPath)
	{
		// Null and empty paths map to NONE without a search.
		if (string.IsNullOrEmpty(soundPath))
		{
			return SoundDef.SE_DUNGEON_ENEMY.NONE;
		}
		// Linear search: each enum value is turned into its cue name through SoundDef.getValue and
		// compared by exact, case-sensitive match, and the first match wins.
		SoundDef.SE_DUNGEON_ENEMY[] se_dungeon_enemys = EnumExtension.Values<SoundDef.SE_DUNGEON_ENEMY>();
		foreach (SoundDef.SE_DUNGEON_ENEMY s in se_dungeon_enemys)
		{
			string soundCueName = SoundDef.getValue((int)s);
			if (soundCueName.Equals(soundPath))
			{
				return s;
			}
		}
		// An unmatched name also yields NONE, so to callers a misspelled cue name looks the same
		// as an empty one.
		return SoundDef.SE_DUNGEON_ENEMY.NONE;
	}
}
