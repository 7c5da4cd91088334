/*
 * Shows one status icon, made of a sprite chosen by condition id and two labels for the remaining
 * and maximum turns. The public CONDITION_IMAGE_LIST table maps each condition id the icon can
 * draw to one of the sprite-name constants declared above it. updateConditionImage looks the id up
 * in that table and swaps the sprite. The type property only stores an id, and neither update
 * method reads it, so callers pass the id they want drawn. The sprite and the labels come from the
 * prefab and are asserted only when the matching update runs.
 */
using System.Collections;
using UnityEngine;

/*
	状態アイコン

	・ゲームメインのフレームにおいての用途でしか使われていない
	  バトルコックピットのフレームに使う場合は設定を存分変える必要があるのであしからず
	  主にサイズ周り
*/
public class CockpitCondition : MonoBehaviour
{
	//========================================================================
	/*
		クラス定数を宣言
	*/
	
	/** 状態アイコンスプライト名 */
	public static readonly string WEAK_IMAGE				= "statusIcon_weak";	/** 力尽きアイコンのスプライト名 */
	/// <summary>
	/// In the table, the WEAK and FRACTURE conditions map to these statusIcon sprites, not to
	/// DEBUFF_WEAK_IMAGE or DEBUFF_FRACTURE_IMAGE below, and FEAR maps to FEAR_IMAGE.
	/// </summary>
	public static readonly string FRACTURE_IMAGE			= "statusIcon_bone";	/** 骨折アイコンのスプライト名 */
	public static readonly string FEAR_IMAGE				= "omega_icon_de_scream"; /** 恐慌アイコンのスプライト名 */
	
	/* デバフ強 */
	public static readonly string DEBUFF_ALL_IMAGE			= "omega_icon_de_all";		/** デバフ強(総合)のスプライト名 */
	/// <summary>
	/// From this group, the POISON, DISEASE and JAM conditions map in the table to the venom, ill
	/// and jam names.
	/// </summary>
	public static readonly string DEBUFF_HP_IMAGE			= "omega_icon_de_hp";		/** デバフ強(体力)のスプライト名 */
	public static readonly string DEBUFF_POISON_IMAGE		= "omega_icon_de_hp_venom";	/** デバフ強(猛毒)のスプライト名 */
	public static readonly string DEBUFF_DISEASE_IMAGE		= "omega_icon_de_hp_ill";	/** デバフ強(病魔)のスプライト名 */
	public static readonly string DEBUFF_WEAK_IMAGE			= "omega_icon_de_hp_weak";	/** デバフ強(衰弱)のスプライト名 */
	public static readonly string DEBUFF_FRACTURE_IMAGE		= "omega_icon_de_hp_break";	/** デバフ強(骨折)のスプライト名 */
	public static readonly string DEBUFF_JAM_IMAGE			= "omega_icon_de_hp_jam";	/** デバフ強(鈍足)のスプライト名 */
	
	/* デバフ運 */
	public static readonly string DEBUFF_LUCK_IMAGE					= "omega_icon_de_luck";			/** デバフ運(総合)のスプライト名 */
	/// <summary>
	/// LESSER_GOOD_LUCK, BAD_LUCK, CALAMITY and AROUND_HEAVEN map one to one onto these four
	/// specific luck names.
	/// </summary>
	public static readonly string DEBUFF_LESSER_GOOD_LUCK_IMAGE		= "omega_icon_de_luck_tiny";	/** デバフ運(小吉)のスプライト名 */
	public static readonly string DEBUFF_BAD_LUCK_IMAGE				= "omega_icon_de_luck_non";		/** デバフ運(凶)のスプライト名 */
	public static readonly string DEBUFF_CALAMITY_IMAGE				= "omega_icon_de_luck_bad";		/** デバフ運(大凶)のスプライト名 */
	public static readonly string DEBUFF_AROUND_HEAVEN_IMAGE		= "omega_icon_de_luck_veer";	/** デバフ運(回天無動)のスプライト名 */

	/* デバフ行動 */
	public static readonly string DEBUFF_PARALYSIS_IMAGE			= "omega_icon_de_act_palsy";	/** デバフ行動(麻痺)のスプライト名 */
	/// <summary>
	/// Each of the six action-debuff conditions has its own table entry pointing at the constant
	/// with the matching name.
	/// </summary>
	public static readonly string DEBUFF_DARKNESS_IMAGE				= "omega_icon_de_act_dark";		/** デバフ行動(暗黒)のスプライト名 */
	public static readonly string DEBUFF_CONFUSION_IMAGE			= "omega_icon_de_act_chaos";	/** デバフ行動(混乱)のスプライト名 */
	public static readonly string DEBUFF_FAINT_IMAGE				= "omega_icon_de_act_faint";	/** デバフ行動(眩暈)のスプライト名 */
	public static readonly string DEBUFF_CONSTRAINT_IMAGE			= "omega_icon_de_act_limit";	/** デバフ行動(束縛)のスプライト名 */
	public static readonly string DEBUFF_CURSE_IMAGE				= "omega_icon_de_act_curse";	/** デバフ行動(呪縛)のスプライト名 */
	
	/* デバフ封殺 */
	public static readonly string DEBUFF_SEAL_IMAGE					= "omega_icon_de_seal";			/** デバフ封殺(総合)のスプライト名 */
	/// <summary>
	/// SEAL_ITEM, SEAL_ASSIST, SEAL_RELOAD and SEAL_EXIT each map to the matching seal name here.
	/// </summary>
	public static readonly string DEBUFF_SEAL_ITEM_IMAGE			= "omega_icon_de_seal_item";	/** デバフ封殺(道具封)のスプライト名 */
	public static readonly string DEBUFF_SEAL_ASSIST_IMAGE			= "omega_icon_de_seal_pal";		/** デバフ封殺(パル封)のスプライト名 */
	public static readonly string DEBUFF_SEAL_RELOAD_IMAGE			= "omega_icon_de_seal_load";	/** デバフ封殺(静止封)のスプライト名 */
	public static readonly string DEBUFF_SEAL_EXIT_IMAGE			= "omega_icon_de_seal_exit";	/** デバフ封殺(逃亡封)のスプライト名 */

	/* バフ強化 */
	public static readonly string BUFF_ALL_IMAGE					= "omega_icon_bu_all";		/** バフ強化(総合)のスプライト名 */
	public static readonly string BUFF_HEAL_HP_IMAGE				= "omega_icon_bu_hp";		/** バフ強化(体力)のスプライト名 */
	/// <summary>
	/// HEAL_HP_TURN and HEAL_HP_MOVE map to this constant and the next one, so the constant names
	/// are what tell the two sprites apart.
	/// </summary>
	public static readonly string BUFF_HEAL_HP_TURN_IMAGE			= "omega_icon_bu_hp_turn";	/** バフ強化(体力)のスプライト名 */
	public static readonly string BUFF_HEAL_HP_MOVE_IMAGE			= "omega_icon_bu_hp_move";	/** バフ強化(体力)のスプライト名 */
	
	/* バフ運 */
	public static readonly string BUFF_BONUS_IMAGE					= "omega_icon_bu_bns";		/** バフ運(総合)のスプライト名 */
	/// <summary>
	/// BONUS_LUCK, BONUS_ATTR and BONUS_BURST use these three names.
	/// </summary>
	public static readonly string BUFF_BONUS_LUCK_IMAGE				= "omega_icon_bu_bns_luck";	/** バフ運(運)のスプライト名 */
	public static readonly string BUFF_BONUS_ATTR_IMAGE				= "omega_icon_bu_bns_type";	/** バフ運(ステータス属性)のスプライト名 */
	public static readonly string BUFF_BONUS_BURST_IMAGE			= "omega_icon_bu_bns_burst";/** バフ運(特殊属性)のスプライト名 */

	/* バフ行動 */
	public static readonly string BUFF_UP_CRITICAL_IMAGE			= "omega_icon_bu_rate_sore";/** バフ行動(会心率)のスプライト名 */
	/// <summary>
	/// UP_CRITICAL and UP_GRANT_DEBUFF map to this constant and the one above it.
	/// </summary>
	public static readonly string BUFF_UP_GRANT_DEBUFF_IMAGE		= "omega_icon_bu_rate_debf";/** バフ行動(状態異常付与率)のスプライト名 */

	/* バフ耐性 */
	public static readonly string BUFF_AVOIDANCE_RELOAD_IMAGE		= "omega_icon_bu_shun_load";/** バフ耐性(緊縛回退)のスプライト名 */
	/// <summary>
	/// AVOIDANCE_RELOAD and AVOIDANCE_DEBUFF map to this constant and the one above it, and
	/// DOWN_DAMAGE maps to the damage-reduction name below.
	/// </summary>
	public static readonly string BUFF_AVOIDANCE_DEBUFF_IMAGE		= "omega_icon_bu_shun_debf";/** バフ耐性(異常耐性)のスプライト名 */
	
	/* バフダメージ */
	public static readonly string BUFF_DOWN_DAMAGE_IMAGE			= "omega_icon_bu_dmg_down";/** バフダメージ(ダメージ軽減)のスプライト名 */

	/** 状態異常IDと状態異常アイコン画像のスプライト名のハッシュ */
	public static readonly Hashtable	CONDITION_IMAGE_LIST =
		new Hashtable() {
			{ AbstractUnit.CONDITION.POISON,				DEBUFF_POISON_IMAGE },
			{ AbstractUnit.CONDITION.DISEASE,				DEBUFF_DISEASE_IMAGE },
			{ AbstractUnit.CONDITION.WEAK,					WEAK_IMAGE },
			{ AbstractUnit.CONDITION.FRACTURE,				FRACTURE_IMAGE },
			{ AbstractUnit.CONDITION.JAM,					DEBUFF_JAM_IMAGE },
			{ AbstractUnit.CONDITION.LESSER_GOOD_LUCK,		DEBUFF_LESSER_GOOD_LUCK_IMAGE },
			{ AbstractUnit.CONDITION.BAD_LUCK,				DEBUFF_BAD_LUCK_IMAGE },
			{ AbstractUnit.CONDITION.CALAMITY,				DEBUFF_CALAMITY_IMAGE },
			{ AbstractUnit.CONDITION.AROUND_HEAVEN,			DEBUFF_AROUND_HEAVEN_IMAGE },
			{ AbstractUnit.CONDITION.PARALYSIS,				DEBUFF_PARALYSIS_IMAGE },
			{ AbstractUnit.CONDITION.FAINT,					DEBUFF_FAINT_IMAGE },
			{ AbstractUnit.CONDITION.DARKNESS,				DEBUFF_DARKNESS_IMAGE },
			{ AbstractUnit.CONDITION.CONFUSION,				DEBUFF_CONFUSION_IMAGE },
			{ AbstractUnit.CONDITION.CURSE,					DEBUFF_CURSE_IMAGE },
			{ AbstractUnit.CONDITION.CONSTRAINT,			DEBUFF_CONSTRAINT_IMAGE },
			{ AbstractUnit.CONDITION.SEAL_ITEM,				DEBUFF_SEAL_ITEM_IMAGE },
			{ AbstractUnit.CONDITION.SEAL_ASSIST,			DEBUFF_SEAL_ASSIST_IMAGE },
			{ AbstractUnit.CONDITION.SEAL_RELOAD,			DEBUFF_SEAL_RELOAD_IMAGE },
			{ AbstractUnit.CONDITION.SEAL_EXIT,				DEBUFF_SEAL_EXIT_IMAGE },
			{ AbstractUnit.CONDITION.FEAR,					FEAR_IMAGE },
			{ AbstractUnit.CONDITION.AVOIDANCE_RELOAD,		BUFF_AVOIDANCE_RELOAD_IMAGE },
			{ AbstractUnit.CONDITION.AVOIDANCE_DEBUFF,		BUFF_AVOIDANCE_DEBUFF_IMAGE },
			{ AbstractUnit.CONDITION.BONUS_LUCK,			BUFF_BONUS_LUCK_IMAGE },
			{ AbstractUnit.CONDITION.BONUS_ATTR,			BUFF_BONUS_ATTR_IMAGE },
			{ AbstractUnit.CONDITION.BONUS_BURST,			BUFF_BONUS_BURST_IMAGE },
			{ AbstractUnit.CONDITION.UP_CRITICAL,			BUFF_UP_CRITICAL_IMAGE },
			{ AbstractUnit.CONDITION.UP_GRANT_DEBUFF,		BUFF_UP_GRANT_DEBUFF_IMAGE },
			{ AbstractUnit.CONDITION.HEAL_HP_TURN,			BUFF_HEAL_HP_TURN_IMAGE },
			{ AbstractUnit.CONDITION.HEAL_HP_MOVE,			BUFF_HEAL_HP_MOVE_IMAGE },
			{ AbstractUnit.CONDITION.DOWN_DAMAGE,			BUFF_DOWN_DAMAGE_IMAGE },
		};

	//========================================================================
	/*
		Unityにシリアライズされるデータメンバ
	*/

	/* アイコン */
	[SerializeField]	private UISprite	_sprite					= null;	/** 定型状態異常アイコンスプライトのレンダラー */

	/* テキスト */
	[SerializeField]	private UILabel		_leftTurn				= null;	/** 残りターンラベル */
	/// <summary>
	/// updateTurnLabel is the only code here that writes either label.
	/// </summary>
	[SerializeField]	private UILabel		_maxTurn				= null;	/** 最大ターンラベル */

	//========================================================================
	/*
		Unityにシリアライズされないデータメンバ
	*/

	private AbstractUnit.CONDITION	_type		= AbstractUnit.CONDITION.WEAK;	/** 状態異常ID */

	//========================================================================
	/*
		プロパティ
	*/

	/** 状態異常ID */
	public AbstractUnit.CONDITION type { get { return _type; } set { _type = value; } }
	
	//========================================================================
	/*
		メンバ関数
	*/

	/** 定型アイコン画像を更新 */
	public void updateConditionImage( AbstractUnit.CONDITION type )
	{
		// The id must be a key in CONDITION_IMAGE_LIST. Hashtable keys are boxed enum values that
		// compare by value. If execution continues after this assert, the indexer returns null for
		// a missing key, and the as-cast then sets spriteName to null.
		Sys.assert(
			CONDITION_IMAGE_LIST.ContainsKey( type ),
			"Invalid key. : " + type
		);
		
		// アイコンがない状態で呼ばれたらエラー
		Sys.assert( _sprite != null, "Sprite is null." );

		// アイコンスプライトを切り替え
		_sprite.spriteName = CONDITION_IMAGE_LIST[type] as string;
	}

	/** ターンラベルを更新 */
	public void updateTurnLabel( uint leftTurn, uint maxTurn )
	{
		Sys.assert( _leftTurn != null, "Left Turn Label is null." );
		Sys.assert( _maxTurn != null, "Max Turn Label is null." );

		// Both uint values are written with plain ToString, so 3 and 10 become "3" and "10", with
		// no padding.
		_leftTurn.text = leftTurn.ToString();
		_maxTurn.text = maxTurn.ToString();
	}
}
