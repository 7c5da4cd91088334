/*
 * Holds, per screen, which UI buttons are enabled, disabled, hidden or left unchanged, read from
 * one master CSV row. The base class fixes the state names, the screen types and three counts. The
 * generic class implements them for any button enum E by keeping one bit set per non-default
 * state. Each subclass supplies only its BUTTON enum. deserializeMaster reads one column per
 * button name and passes its text to setState, which raises bits; getState and the counts then
 * read those bits. Bits are only raised, never cleared, so a second deserializeMaster call adds to
 * the earlier result.
 */
using System;

/// <summary>
/// ボタンの状態を格納するマスターの共通処理クラス.
/// </summary>
public abstract class AbstractMasterUIButtonStateBase : IMasterData
{
	/// <summary>
	/// 初期データのID.
	/// </summary>
	public static readonly uint DEFAULT_ID = 1;

	/// <summary>
	/// Because the aliases share values, DELETE compares equal to NOT_CHANGE and INVISIBLE to HIDE.
	/// </summary>
	public enum STATE
	{
		ENABLED,
		DISABLED,
		HIDE,
		NOT_CHANGE,
		// Other names the callers use for the values above.
		DELETE = NOT_CHANGE,
		INVISIBLE = HIDE,
	}

	/// <summary>
	/// Implicit values run from 0 for CHANGE_CLASS to 13 for LOGO, so GACHA = 14 is the next free
	/// value and collides with none of them.
	/// </summary>
	public enum TYPE
	{
		CHANGE_CLASS,
		CHARA_MAKE,
		GAME_MAIN_COCKPIT,
		BATTLE_COCKPIT,
		BINDER,
		DECK_EDIT,
		FIRST_LOAD,
		LOST_ARCHIVE,
		NOTICE,
		RANKERS_UNION_BASE,
		RANKING_BOARD,
		WORLD_MAP,
		STAFF_ROLL,
		LOGO,
		// Names the callers use: values of their own, then other names of the values above.
		GACHA = 14,
		AVATAR = CHANGE_CLASS,
		BTLCOCKPIT = BATTLE_COCKPIT,
		MASTER_FIRST_LOAD = FIRST_LOAD,
		IN_GAME = GAME_MAIN_COCKPIT,
		NOTICES = NOTICE,
		WorldMap = WORLD_MAP,
	}

	/// <summary>
	/// 有効数.
	/// </summary>
	/// <value>The enabled count.</value>
	public abstract int enabledCount
	{
		get;
	}

	/// <summary>
	/// 無効数.
	/// </summary>
	/// <value>The disabled count.</value>
	public abstract int disabledCount
	{
		get;
	}

	/// <summary>
	/// 非表示数.
	/// </summary>
	/// <value>The hide count.</value>
	public abstract int hideCount
	{
		get;
	}

	/// <summary>
	/// Derived classes fill their state from one CSV row; the implementation below asserts that
	/// both rows are non-null.
	/// </summary>
	public abstract void deserializeMaster(CSVObj.Row header, CSVObj.Row data);
}
/// <summary>
/// Each member name of E is used as a CSV column name, and each member gets one bit in each of the
/// three sets below.
/// </summary>
public abstract class AbstractMasterUIButtonState<E> : AbstractMasterUIButtonStateBase where E : struct, IComparable, IFormattable, IConvertible
{
	/// <summary>
	/// 変更なしのビット群.
	/// </summary>
	private EnumBit32<E> _notChange = new EnumBit32<E>();

	/// <summary>
	/// 有効のビット群.
	/// </summary>
	private EnumBit32<E> _enabled = new EnumBit32<E>();

	/// <summary>
	/// 非表示のビット群.
	/// </summary>
	private EnumBit32<E> _hide = new EnumBit32<E>();

	/// <summary>
	/// 有効数.
	/// </summary>
	/// <value>The enabled count.</value>
	public override int enabledCount
	{
		get
		{
			// Counts only buttons whose cell was ENABLED; NOT_CHANGE buttons are counted neither
			// here nor in hideCount.
			return getUpCount(_enabled);
		}
	}

	/// <summary>
	/// 無効数.
	/// </summary>
	/// <value>The disabled count.</value>
	public override int disabledCount
	{
		get
		{
			// Anything not enabled or hidden counts as disabled, including NOT_CHANGE buttons and
			// buttons never set. For example, with a length of 9 for E, 3 enabled and 2 hidden
			// give 9 - (3 + 2) = 4.
			return EnumExtension.Length<E>() - (enabledCount + hideCount);
		}
	}

	/// <summary>
	/// 非表示数.
	/// </summary>
	/// <value>The hide count.</value>
	public override int hideCount
	{
		get
		{
			return getUpCount(_hide);
		}
	}

	public override void deserializeMaster(CSVObj.Row header, CSVObj.Row data)
	{
		Sys.assert(header != null, "header is null.");
		Sys.assert(data != null, "data is null.");

		// csvからステートをセットする.
		foreach(E button in EnumExtension.Values<E>())
		{
			// A button for which setState never runs keeps no bit and reads back as DISABLED.
			HeaderCSVObj.find(header, data, button.ToString(), state=>
			{
				setState(button, state);
			});
		}
	}

	/// <summary>
	/// ボタンの状態を返す.
	/// </summary>
	/// <param name="button">Button.</param>
	public STATE getState(E button)
	{
		// Checked first, so a NOT_CHANGE bit wins over any other; after it, ENABLED wins over
		// HIDE. With no bit raised the result is DISABLED, the same as an explicit DISABLED cell.
		if(_notChange.isUp(button))
		{
			return STATE.NOT_CHANGE;
		}

		if(_enabled.isUp(button))
		{
			return STATE.ENABLED;
		}

		if(_hide.isUp(button))
		{
			return STATE.HIDE;
		}

		return STATE.DISABLED;
	}

	/// <summary>
	/// ステートをセットする.
	/// </summary>
	/// <param name="button">Button.</param>
	/// <param name="state">State.</param>
	protected void setState(E button, string state)
	{
		// DISABLED raises no bit because it is the fallback in getState; each parsed value matches
		// at most one branch below.
		STATE retState = EnumExtension.Parse<STATE>(state);
		if(retState == STATE.NOT_CHANGE)
		{
			_notChange.up(button);
		}

		if(retState == STATE.ENABLED)
		{
			_enabled.up(button);
		}
		else if(retState == STATE.HIDE)
		{
			_hide.up(button);
		}
	}

	/// <summary>
	/// ビット群から立っているビットの数を取得する.
	/// </summary>
	/// <returns>The up count.</returns>
	/// <param name="bits">Bits.</param>
	private int getUpCount(EnumBit32<E> bits)
	{
		// Walks every value of E and asks the set about each, so only bits belonging to E's
		// members are counted.
		int count = 0;
		foreach(E button in EnumExtension.Values<E>())
		{
			if(!bits.isUp(button))
			{
				continue;
			}

			++count;
		}

		return count;
	}
}

/// <summary>
/// バトルコクピットのボタンの状態を格納するマスター.
/// </summary>
public class MasterBattleCockpitUIButtonState : AbstractMasterUIButtonState<MasterBattleCockpitUIButtonState.BUTTON>
{
	/// <summary>
	/// Member names must match the CSV headers exactly as spelled here, e.g. ASSISIT and SHAFFLE.
	/// </summary>
	public enum BUTTON
	{
		INFO,
		ITEM,
		BUFF,
		DEBUFF,
		BATTLE,
		ASSISIT,
		ESCAPE,
		SHAFFLE,
		DECK_CARD,
		PRIZE_CARD,
		CLASS_CARD,
		ASSIST_CARD,
		PARTY_CARD,
		EX_RANKER_CARD
	}
}

/// <summary>
/// バインダーのボタンの状態を格納するマスター.
/// </summary>
public class MasterBinderUIButtonState : AbstractMasterUIButtonState<MasterBinderUIButtonState.BUTTON>
{
	public enum BUTTON
	{
		BACK,
		ALL,
		MOVE,
		SOLO,
		COOP,
		SKILL,
		BURST,
		SORT,
		BUY
	}
}

/// <summary>
/// キャラメイクのボタンの状態を格納するマスター.
/// </summary>
public class MasterCharaMakeUIBUttonState : AbstractMasterUIButtonState<MasterCharaMakeUIBUttonState.BUTTON>
{
	public enum BUTTON
	{
		GENDER,
		CLASS,
		PERSONALITY,
		HAIR,
		EYE,
		MOUTH,
		COLOR,
		ACCESSORY,
		AVATAR_SKILL,
		RECOMMEND,
		DECIDE
	}
}

/// <summary>
/// クラスチェンジボタンの状態を格納するマスター.
/// </summary>
public class MasterClassChangeUIButtonState : AbstractMasterUIButtonState<MasterClassChangeUIButtonState.BUTTON>
{
	public enum BUTTON
	{
		BACK,
		AVATAR_SKILL,
		CHANGE,
		ALL,
		ACCE
	}
}

/// <summary>
/// デッキ編集のボタンの状態を格納するマスター.
/// </summary>
public class MasterDeckEditUIButtonState : AbstractMasterUIButtonState<MasterDeckEditUIButtonState.BUTTON>
{
	public enum BUTTON
	{
		BACK,
		MOVE,
		SOLO,
		COOP,
		SKILL,
		BURST,
		DECK_MENU,
		SORT,
		RECOMMEND,
		SAVE,
		SELL
	}
}

/// <summary>
/// ゲームメインコクピットのボタンの状態を格納するマスター.
/// </summary>
public class MasterGameMainCockpitUIButtonState : AbstractMasterUIButtonState<MasterGameMainCockpitUIButtonState.BUTTON>
{
	public enum BUTTON
	{
		INFO,
		ITEM,
		GOOD_JOB,
		MOVE,
		SOLO,
		COOP,
		SHUFFLE,
		DECK_CARD,
		PRIZE_CARD,
		CLASS_CARD,
		REAL_PC_LIST,
		MISSION,
		RELOAD_WINDOW,
        BUFF,
        DEBUFF,
	}
}

/// <summary>
/// ロストアーカイブのボタンの状態を格納するマスター.
/// </summary>
public class MasterLostArchiveUIButtonState : AbstractMasterUIButtonState<MasterLostArchiveUIButtonState.BUTTON>
{
	public enum BUTTON
	{
		BACK,
		SORT
	}
}

/// <summary>
/// お知らせのボタンの状態を格納するマスター.
/// </summary>
public class MasterNoticeUIButtonState : AbstractMasterUIButtonState<MasterNoticeUIButtonState.BUTTON>
{
	public enum BUTTON
	{
		BACK,
		CHANGE
	}
}

/// <summary>
/// ランカーズユニオンベースのボタンの状態を格納するマスター.
/// </summary>
public class MasterRankersUnionBaseUIButtonState : AbstractMasterUIButtonState<MasterRankersUnionBaseUIButtonState.BUTTON>
{
	public enum BUTTON
	{
		BACK,
		ITEM,
		INFO,
		MY_RANK,
		DUNGEON_INFO,
		PRIZE,
		HELP,
		GIFT_CODE,
		INVITATION_CODE,
		OPTION,
		STONE_BREAKDOWN,
		TERMS_OF_USE,
		CONTACT_US,
		RIGIT_NONATION,
		PRIVACY_POLICY,
		MY_ROOM,
		REST,
		CHANGE_CLASS,
		DECK_EDIT,
		BINDER,
		SHOP,
		BILLING_SHOP,
		NORMAL_SHOP,
		RANKING,
		RANKER_POINT_BONUS,
		ARCHIVE,
		SERIES_LOST,
		OTHOR,
		NOTICE
	}
}

/// <summary>
/// ランキングボードのボタンの状態を格納するマスター.
/// </summary>
public class MasterRankingBoardUIButtonState : AbstractMasterUIButtonState<MasterRankingBoardUIButtonState.BUTTON>
{
	public enum BUTTON
	{
		BACK,
	}
}

/// <summary>
/// ワールドマップのボタンの状態を格納するマスター.
/// </summary>
public class MasterWorldMapUIButtonState : AbstractMasterUIButtonState<MasterWorldMapUIButtonState.BUTTON>
{
	/// <summary>
	/// These names are the column headers that this screen's row is read by.
	/// </summary>
	public enum BUTTON
	{
		RANKERS_UNION_BASE,
		CHANGE_CHARACTER,
		GIFT,
		NOTICE,
		CLAN,
		DEPARTURE_SOLO,
		DEPARTURE_COOP
	}
}
