/*
 * Shows the header for one condition category: a sprite, a localized name and a count label. Three
 * static Hashtables map buff categories, debuff categories and attribute tolerances to
 * MidIconDispData, a sprite name plus a locale key. Each init overload sets _dispMode before
 * looking up its key, because setName reads _dispMode to pick which label to show. A key missing
 * from its table leaves the sprite and name as they were, but the count is still updated.
 */
using System.Collections;

using UnityEngine;

public class ConditionDialogMidCatIcon : MonoBehaviour
{
	/// <summary>
	/// Read-only pair of a sprite name and a locale key, set only through the constructor.
	/// </summary>
	public class MidIconDispData
	{
		private string _spriteName = string.Empty;
		/// <summary>
		/// This default is always replaced, since the only constructor assigns the field.
		/// </summary>
		private LocaleDef.CONDITION _localeDefName = LocaleDef.CONDITION.TAIL;//なんとなく...

		public MidIconDispData( string spriteName, LocaleDef.CONDITION localeDefName )
		{
			_spriteName = spriteName;
			_localeDefName = localeDefName;
		}

		public string spriteName
		{
			get{ return _spriteName;}
		}

		public LocaleDef.CONDITION localeDefName
		{
			get{ return _localeDefName;}
		}
	}

	/// <summary>
	/// Keys are boxed enum values, so a lookup matches only with the same enum type; a DEBUFF value
	/// never finds a BUFF entry.
	/// </summary>
	public static readonly Hashtable BUFF_ICON_DATA_TABLE = new Hashtable
	{
		{ AbstractUnit.BUFF.HEAL, new MidIconDispData( "omega_icon_bu_hp", LocaleDef.CONDITION.JOB_HEALER ) },// +HP
		{ AbstractUnit.BUFF.BONUS, new MidIconDispData( "omega_icon_bu_bns", LocaleDef.CONDITION.JOB_FIGHTER ) },// バフ
		{ AbstractUnit.BUFF.RATE, new MidIconDispData( "omega_icon_bu_rate", LocaleDef.CONDITION.JOB_SACRIFICES ) },// 率
		{ AbstractUnit.BUFF.AVOIDANCE, new MidIconDispData( "omega_icon_bu_shun", LocaleDef.CONDITION.JOB_SPECIALIST ) },// 速
		{ AbstractUnit.BUFF.BURST, new MidIconDispData( "omega_icon_bu_burst", LocaleDef.CONDITION.CONDITION_BURST ) },//跳
		{ AbstractUnit.BUFF.DEFENCE, new MidIconDispData( "omega_icon_bu_type", LocaleDef.CONDITION.CONDITION_ATTR ) },// 属
	};

	public static readonly Hashtable DEBUFF_ICON_DATA_TABLE = new Hashtable
	{
		{ AbstractUnit.DEBUFF.HP, new MidIconDispData( "omega_icon_de_hp", LocaleDef.CONDITION.DEBUFF_CATEGORY_2 ) },// HP
		{ AbstractUnit.DEBUFF.LUCK, new MidIconDispData( "omega_icon_de_luck", LocaleDef.CONDITION.DEBUFF_CATEGORY_3 ) },// 運
		{ AbstractUnit.DEBUFF.ACT, new MidIconDispData( "omega_icon_de_act", LocaleDef.CONDITION.DEBUFF_CATEGORY_4 ) },//動
		{ AbstractUnit.DEBUFF.SEAL, new MidIconDispData( "omega_icon_de_seal", LocaleDef.CONDITION.DEBUFF_CATEGORY_5 ) },// 封印
	};

	/// <summary>
	/// Every tolerance here except WEAKNESS uses the same sprite name as the BUFF.DEFENCE entry,
	/// and all five share one locale key.
	/// </summary>
	public static readonly Hashtable ATTR_DEBUFF_ICON_DATA_TABLE = new Hashtable
	{
		{ BattleAttr.TOLERANCE.WEAKNESS, new MidIconDispData( "omega_icon_de_type", LocaleDef.CONDITION.CONDITION_ATTR ) },// 弱点
		{ BattleAttr.TOLERANCE.HALF, new MidIconDispData( "omega_icon_bu_type", LocaleDef.CONDITION.CONDITION_ATTR ) },// 半減
		{ BattleAttr.TOLERANCE.INVALID, new MidIconDispData( "omega_icon_bu_type", LocaleDef.CONDITION.CONDITION_ATTR ) },// 無効
		{ BattleAttr.TOLERANCE.REFLECT, new MidIconDispData( "omega_icon_bu_type", LocaleDef.CONDITION.CONDITION_ATTR ) },// 反射
		{ BattleAttr.TOLERANCE.ABSORPTION, new MidIconDispData( "omega_icon_bu_type", LocaleDef.CONDITION.CONDITION_ATTR ) },// 吸収
	};

	[SerializeField]
	private UISprite _categoryIcon = null;

	[SerializeField]
	private UILabel _labelCount = null;

	[SerializeField]
	private UILabel _buffName = null;

	[SerializeField]
	private UILabel _debuffName = null;

	private ConditionDialog.DISP_MODE _dispMode;


	/// <summary>
	/// バフの初期化
	/// </summary>
	/// <param name="buffMidCategory">Buff mid category.</param>
	public void init( AbstractUnit.BUFF buffMidCategory, int Count )
	{
		// The locale driver is fetched even when the key turns out to be missing.
		MasterLocaleDriver driver = DataManager.getInstance().masterLocale;

		_dispMode = ConditionDialog.DISP_MODE.BUFF;

		if ( BUFF_ICON_DATA_TABLE.ContainsKey( buffMidCategory ) )
		{
			MidIconDispData mData = (MidIconDispData)BUFF_ICON_DATA_TABLE[buffMidCategory];
			setIconSprite( mData.spriteName );
			// The localized message text is what is written to the chosen label.
			setName( driver.get( mData.localeDefName ).msg );
		}

		setCount( Count );
	}

	/// <summary>
	/// デバフの初期化
	/// </summary>
	/// <param name="debuffMidCategory">Debuff mid category.</param>
	public void init( AbstractUnit.DEBUFF debuffMidCategory, int Count )
	{
		MasterLocaleDriver driver = DataManager.getInstance().masterLocale;

		_dispMode = ConditionDialog.DISP_MODE.DEBUFF;

		if ( DEBUFF_ICON_DATA_TABLE.ContainsKey( debuffMidCategory ) )
		{
			MidIconDispData mData = (MidIconDispData)DEBUFF_ICON_DATA_TABLE[debuffMidCategory];
			setIconSprite( mData.spriteName );
			setName( driver.get( mData.localeDefName ).msg );
		}			

		setCount( Count );
	}

	/// <summary>
	/// 属性耐性の初期化
	/// </summary>
	/// <param name="tolerance">Tolerance.</param>
	public void init( BattleAttr.TOLERANCE tolerance, int Count )
	{
		MasterLocaleDriver driver = DataManager.getInstance().masterLocale;

		// Tolerances are always shown in DEBUFF mode, so even HALF or ABSORPTION put their name on
		// _debuffName.
		_dispMode = ConditionDialog.DISP_MODE.DEBUFF;

		if ( ATTR_DEBUFF_ICON_DATA_TABLE.ContainsKey( tolerance ) )
		{
			MidIconDispData mData = (MidIconDispData)ATTR_DEBUFF_ICON_DATA_TABLE[tolerance];
			setIconSprite( mData.spriteName );
			setName( driver.get( mData.localeDefName ).msg );
		}			

		setCount( Count );
	}

	/// <summary>
	/// アイコンサイズのセット
	/// </summary>
	/// <param name="iconSize">Icon size.</param>
	public void setIconSize( UIWidget iconSize )
	{
		// Copies the size of the given widget onto the category sprite.
		_categoryIcon.width = iconSize.width;
		_categoryIcon.height = iconSize.height;
	}

	/// <summary>
	/// 名前を消す
	/// </summary>
	public void clearName()
	{
		// Both labels end up hidden; the next setName call turns one of them back on.
		_debuffName.text = string.Empty;
		_debuffName.gameObject.SetActive( false );

		_buffName.text = string.Empty;
		_buffName.gameObject.SetActive( false );
	}

	// Use this for initialization
	void Start()
	{
		Sys.assert( _categoryIcon != null, "characterTexture is null." );
		Sys.assert( _labelCount != null, "buffName is null." );
		Sys.assert( _buffName != null, "buffName is null." );
		Sys.assert( _debuffName != null, "debuffName is null." );
	}


	/// <summary>
	/// アイコンのセット
	/// </summary>
	/// <param name="spriteName">Sprite name.</param>
	private void setIconSprite( string spriteName )
	{
		_categoryIcon.spriteName = spriteName;
	}

	/// <summary>
	/// Set the count.
	/// </summary>
	/// <param name="count">Count.</param>
	private void setCount( int count )
	{
		// Counts of zero or less hide the label, but the text is still written, so 0 leaves a
		// hidden "0".
		_labelCount.gameObject.SetActive( count > 0 );

		_labelCount.text = count.ToString();
	}

	/// <summary>
	/// バフ、デバフの表示名
	/// </summary>
	/// <param name="name">Name.</param>
	private void setName( string name )
	{
		// Exactly one name label is shown for BUFF or DEBUFF; any other _dispMode value changes
		// neither label.
		switch ( _dispMode )
		{
			case ConditionDialog.DISP_MODE.BUFF:
				_buffName.gameObject.SetActive( true );
				_buffName.text = name;
				_debuffName.gameObject.SetActive( false );
				break;
			case ConditionDialog.DISP_MODE.DEBUFF:
				_debuffName.gameObject.SetActive( true );
				_debuffName.text = name;
				_buffName.gameObject.SetActive( false );
				break;
		}
	}
}
