/*
 * Holds fixed battle layout tables with seven entries each: support positions, attack-entry
 * positions, attack positions, attack yaw angles and a left-entry flag. The support and entry
 * tables have separate versions for party level 2. Every position has y set to zero, so placement
 * lies on the horizontal plane, and every rotation turns only about the Y axis.
 */
using UnityEngine;

/// <summary>
/// Values are read by index. The HIGH_ tables start with the origin at index 0. LEFT_FLAG_TABLE
/// alternates starting with true, so indices 0, 2, 4 and 6 are true and the odd ones false. Attack
/// yaw grows outward from 0 at index 0, reaching ±25 at indices 5 and 6.
/// </summary>
public static class FormationData
{
	/// <summary>
	/// サポートポジション
	/// </summary>
	public static readonly Vector3[] SUPPORT_POSITIONS =
	{
		new Vector3(  -90.0f, 0, -095.0f ),
		new Vector3(  -20.0f, 0,   45.0f ),
		new Vector3( -165.0f, 0,   40.0f ),
		new Vector3(   55.0f, 0,  -45.0f ),
		new Vector3( -260.0f, 0,  -90.0f ),
		new Vector3(  130.0f, 0,  -75.0f ),
		new Vector3( -265.0f, 0,    0.0f ),
	};

	/// <summary>
	/// サポートポジション(パーティLv2)
	/// </summary>
	public static readonly Vector3[] HIGH_SUPPORT_POSITIONS =
	{
		new Vector3(     0.0f, 0,     0.0f ),
		new Vector3(   -80.0f, 0,  -500.0f ),
		new Vector3(    90.0f, 0,  -480.0f ),
		new Vector3(  -190.0f, 0,  -380.0f ),
		new Vector3(   250.0f, 0,  -400.0f ),
		new Vector3(  -300.0f, 0,  -170.0f ),
		new Vector3(   330.0f, 0,  -300.0f ),
	};

	/// <summary>
	/// 攻撃時登場ポジション
	/// </summary>
	public static readonly Vector3[] ATTACK_APPEAR_POSITIONS =
	{
		new Vector3(   -20.0f, 0,  25.0f ),
		new Vector3(    80.0f, 0,  45.0f ),
		new Vector3(  -210.0f, 0,  20.0f ),
		new Vector3(  -120.0f, 0, -50.0f ),
		new Vector3(  -280.0f, 0, -150.0f ),
		new Vector3(   170.0f, 0, -50.0f ),
		new Vector3(  -360.0f, 0, -50.0f ),
	};

	/// <summary>
	/// 攻撃時登場ポジション(パーティLv2)
	/// </summary>
	public static readonly Vector3[] HIGH_ATTACK_APPEAR_POSITIONS =
	{
		new Vector3(     0.0f, 0,     0.0f ),
		new Vector3(    50.0f, 0,  -850.0f ),
		new Vector3(  -120.0f, 0,  -450.0f ),
		new Vector3(   140.0f, 0,  -600.0f ),
		new Vector3(  -230.0f, 0,  -380.0f ),
		new Vector3(  -250.0f, 0,  -430.0f ),
		new Vector3(  -300.0f, 0,  -820.0f ),
	};

	/// <summary>
	/// 攻撃ポジション
	/// </summary>
	public static readonly Vector3[] ATTACK_POSITIONS =
	{
		new Vector3(    -30.0f, 0, -1050.0f ),
		new Vector3(    150.0f, 0, -1080.0f ),
		new Vector3(   -180.0f, 0,  -970.0f ),
		new Vector3(    270.0f, 0,  -900.0f ),
		new Vector3(   -250.0f, 0,  -800.0f ),
		new Vector3(    320.0f, 0,  -675.0f ),
		new Vector3(   -360.0f, 0,  -730.0f ),
	};

	/// <summary>
	/// 攻撃向き
	/// </summary>
	public static readonly Vector3[] ATTACK_ROTATIONS =
	{
		new Vector3( 0.0f,   0.0f, 0 ),
		new Vector3( 0.0f, -10.0f, 0 ),
		new Vector3( 0.0f,  10.0f, 0 ),
		new Vector3( 0.0f, -15.0f, 0 ),
		new Vector3( 0.0f,  20.0f, 0 ),
		new Vector3( 0.0f, -25.0f, 0 ),
		new Vector3( 0.0f,  25.0f, 0 ),
	};

	/// <summary>
	/// 左イン
	/// </summary>
	public static readonly bool[] LEFT_FLAG_TABLE =
	{
		true,	false,
		true,	false,
		true,	false,
		true,
	};

}
