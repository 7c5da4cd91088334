/*
 * Shows an attribute icon and a tolerance text sprite for one battle attribute. setTolerance looks
 * up both sprite names in static tables. Only when both keys are present does it set the names and
 * colour the tolerance sprite through getToleranceColor; otherwise it clears both sprites. That
 * delegate must be assigned before setTolerance is called with keys that are both in the tables.
 */
using System.Collections;
using System;
using UnityEngine;

/// <summary>
/// 属性の耐性アイコン管理クラス.
/// </summary>
public class ToleranceIcon : MonoBehaviour
{
	/// <summary> 属性アイコンテーブル </summary>
	private static readonly Hashtable ATTR_ICON_TABLE = new Hashtable()
	{
		{ BattleAttr.ATTR.NONE,			"omega_icon_ty_none"},
		{ BattleAttr.ATTR.FIRE,			"omega_icon_ty_burn"},
		{ BattleAttr.ATTR.ICE,			"omega_icon_ty_lce"},
		{ BattleAttr.ATTR.THUNDER,		"omega_icon_ty_elec"},
		{ BattleAttr.ATTR.EARTH,		"omega_icon_ty_quake"},
		{ BattleAttr.ATTR.WIND,			"omega_icon_ty_wind"},
	};

	/// <summary> 耐性アイコンテーブル </summary>
	private static readonly Hashtable TOLERANCE_ICON_TABLE = new Hashtable()
	{
		{ BattleAttr.TOLERANCE.WEAKNESS,	"omega_text_p_weak"},
		{ BattleAttr.TOLERANCE.HALF,		"omega_text_p_tolerant"},
		{ BattleAttr.TOLERANCE.INVALID,		"omega_text_p_noeffect"},
		{ BattleAttr.TOLERANCE.REFLECT,		"omega_text_p_lashback"},
		{ BattleAttr.TOLERANCE.ABSORPTION,	"omega_text_p_absorbe"},
	};
	
	/// <summary> 属性スプライト </summary>
	[SerializeField]
	private UISprite _spriteAttr;

	/// <summary> 耐性スプライト </summary>
	[SerializeField]
	private UISprite _spriteTolerance;

	/// <summary> 耐性色取得デリゲート </summary>
	private Func<BattleAttr.TOLERANCE, Color> _getToleranceColor;

	/// <summary> 耐性色取得デリゲート </summary>
	public Func<BattleAttr.TOLERANCE, Color> getToleranceColor
	{
		get
		{
			return _getToleranceColor;
		}

		set 
		{ 
			_getToleranceColor = value; 
		} 
	}

	// ********************************************************************/
	//	MonoBehaviour
	// ********************************************************************/
	private void Start()
	{
		// These checks run at Start and only report unassigned sprite references.
		Sys.assert(_spriteAttr != null, "SpriteAttr is null.");
		Sys.assert(_spriteTolerance != null, "SpriteTolerance is null.");
	}

	// ********************************************************************/
	// public method
	// ********************************************************************/
	/// <summary> 耐性設定 </summary>
	public void setTolerance(BattleAttr.ATTR attr, BattleAttr.TOLERANCE tolerance)
	{
		//定義されていない事象には何もしない
		if(ATTR_ICON_TABLE.ContainsKey(attr) && TOLERANCE_ICON_TABLE.ContainsKey(tolerance))
		{
			// The tables are untyped, so the value is cast back to string.
			_spriteAttr.spriteName = ATTR_ICON_TABLE[attr] as string;
			_spriteTolerance.spriteName = TOLERANCE_ICON_TABLE[tolerance] as string;

			//色を設定
			_spriteTolerance.color = _getToleranceColor(tolerance);
		}
		else
		{
			// A missing key on either side clears both sprites. For example, a known attribute
			// with a tolerance outside the five table entries shows nothing.
			unsetTolerance();

		}
	}

	/// <summary> 耐性設定解除 </summary>
	public void unsetTolerance()
	{
		// Empty names are used to blank both sprites.
		_spriteAttr.spriteName = string.Empty;
		_spriteTolerance.spriteName = string.Empty;
	}
}
