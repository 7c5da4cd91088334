/*
 * Builds dialog tasks for using an item on a player character. getUseConfirm picks an
 * IUseItemConfirm subclass by the item's effect type and binds it to the player and character. The
 * caller then passes the item and use count to checkUsable or addUseConfirmTasks. The common
 * condition is checked before the type-specific ones, and the first one that holds queues a
 * single-button notice. Otherwise HP and luck are previewed and a two-button confirmation is
 * queued. Every dialog is appended to the caller's task list as a GameMainWaitDialogTask.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class UIItem
{
	/// <summary>
	/// Queues a single-button notice with localized title, body and button text; no callback is
	/// passed, so the button callback stays null.
	/// </summary>
	public static void addAutoDeleteMasterMedalDialog( TaskSystem.Tasks dst )
	{
		MasterLocaleDriver ml = DataManager.getInstance().masterLocale;
		addCommonDialogSingleButtonTasks( dst
										, ml.get( LocaleDef.COMMON.MSG_10021 ).msg
										, ml.get( LocaleDef.WORLD_MAP.HPTFPD_22 ).msg
										, ml.get( LocaleDef.COMMON.MSG_10063 ).msg
										);
	}

	/// <summary>
	/// Finds the item through getItemWithTemp using the character's id and returns null when it is
	/// absent. The returned confirm keeps only player and character, so the item must be passed
	/// again to its methods.
	/// </summary>
	public static IUseItemConfirm getUseConfirm( uint itemId, Player player, PlayerCharacter character )
	{
		AbstractItem item = player.getItemWithTemp( itemId, character.characterId );
		if( item == null )
		{
			return null;
		}

		AbstractUseItemConfirm confirm = null;
		// MASTER_MEDAL gets the revival confirm, so it shares revival's message and its zero-HP
		// condition.
		switch( item.m.effectType )
		{
			case MasterItem.EFFECT_TYPE.HEAL_HP:
				confirm = new UseItemConfirmHealHp( player, character );
				break;
			case MasterItem.EFFECT_TYPE.REVIVAL:
				confirm = new UseItemConfirmRevival( player, character );
				break;
			case MasterItem.EFFECT_TYPE.MASTER_MEDAL:
				confirm = new UseItemConfirmRevival( player, character );
				break;
			case MasterItem.EFFECT_TYPE.DUNGEON_RETRY_TICKET:
				confirm = new UseItemConfirmDungeonRetry( player, character );
				break;
			case MasterItem.EFFECT_TYPE.HEAL_LUCK:
				confirm = new UseItemConfirmHealLuck( player, character );
				break;
			case MasterItem.EFFECT_TYPE.HEAL_HP_SUB_LUCK:
				confirm = new UseItemConfirmHealHpSubLuck( player, character );
				break;
			case MasterItem.EFFECT_TYPE.HEAL_LUCK_IGNORE_LIMIT:
				confirm = new UseItemConfirmHealLuckIgnoreLimit( player, character );
				break;
		default:
			// An unsupported effect type trips the assert and still returns null, so callers must
			// handle a null result.
			Sys.assert( false, "No supported type. : " + item.m.effectType );
				return null;
		}
		return confirm;
	}

	private static void addCommonDialogSingleButtonTasks( TaskSystem.Tasks dst, string titleLabel, string contentLabel, string buttonLabel, Action buttonCB = null )
	{
		CommonDialogSingleButtonParam param = new CommonDialogSingleButtonParam();
		param.titleLabel = titleLabel;
		param.contentLabel = contentLabel;
		param.button.label = buttonLabel;
		param.button.callback = buttonCB;

		dst.Add( new GameMainWaitDialogTask( param ) );
	}

	public interface IUseItemConfirm
	{
		bool checkUsable( AbstractItem item, uint useCount, TaskSystem.Tasks dst = null, Action disableProc = null );
		bool addUseConfirmTasks( TaskSystem.Tasks dst, AbstractItem item, uint useCount, Action enableProc, Action disableProc );
	}

	/// <summary>
	/// Pairs a deferred predicate with the message shown when it returns true; the predicate reads
	/// character state when it is checked, not when it is built.
	/// </summary>
	private class ItemUnuseableCondition
	{
		private Func<bool> _isUnusable;
		private LocaleDef.ITEM _unusableMsg;
		public ItemUnuseableCondition( Func<bool> isUnusable, LocaleDef.ITEM unusableMsg )
		{
			_isUnusable = isUnusable;
			_unusableMsg = unusableMsg;
		}

		public Func<bool> isUnusable { get { return _isUnusable; } }
		public LocaleDef.ITEM unusableMsg { get { return _unusableMsg; } }
	}

	/// <summary>
	/// One previewed stat: before and after both start at the current value, and after changes only
	/// through calcAfterValue.
	/// </summary>
	private class CharacterValueInfo
	{
		private uint _before;
		private uint _after;
		private uint _max;
		public CharacterValueInfo( uint currentValue, uint max )
		{
			_before = currentValue;
			_after = currentValue;
			_max = max;
		}
		public uint before { get { return _before; } }
		public uint after { get { return _after; } }
		public uint max { get { return _max; } }

		public void calcAfterValue( int effectValue )
		{
			calcAfterValue( effectValue, _max );
		}
		/// <summary>
		/// Adds the signed effect to before, not to after, so a repeated call replaces the result
		/// instead of stacking it. Example: before 30, effect +50, cap 60 gives Clamp(80, 0, 60) =
		/// 60. The cap argument applies only to this call, and max still returns the stored value.
		/// </summary>
		public void calcAfterValue( int effectValue, uint max )
		{
			_after = ( uint )Mathf.Clamp( ( int )_before + effectValue, 0, ( int )max );
		}
	}
	/// <summary>
	/// The luck cap is the larger of luck and luckMax, so luck that is already above luckMax is not
	/// pulled down. Luck 120, luckMax 100 and effect -10 give 110.
	/// </summary>
	private class CharacterInfo
	{
		private CharacterValueInfo _hp;
		private CharacterValueInfo _luck;
		public CharacterInfo( PlayerCharacter character )
		{
			_hp = new CharacterValueInfo( character.hp, character.hpMax );
			_luck = new CharacterValueInfo( character.luck, character.luck > character.luckMax ? character.luck : character.luckMax );
		}

		public CharacterValueInfo hp { get { return _hp; } }
		public CharacterValueInfo luck { get { return _luck; } }
	}

	/// <summary>
	/// Subclasses supply the confirm message key, the HP and luck change and their own conditions;
	/// this class runs the checks and builds both dialogs.
	/// </summary>
	private abstract class AbstractUseItemConfirm : IUseItemConfirm
	{
		private Player _player;
		private PlayerCharacter _character;

		protected abstract LocaleDef.ITEM useConfirmMsg { get; }
		protected abstract void setCharacterInfo( CharacterInfo characterInfo, AbstractItem item, uint useCount );
		protected abstract ItemUnuseableCondition[] getUnusableConditions( AbstractItem item, uint useCount );

		protected AbstractUseItemConfirm( Player player, PlayerCharacter character )
		{
			_player = player;
			_character = character;
		}

		protected Player player { get { return _player; } }
		protected PlayerCharacter character { get { return _character; } }

		/// <summary>
		/// A null dst only evaluates the conditions. A hit in the common list returns before the
		/// subclass list runs, so at most one notice is queued per call. The item must be non-null
		/// because item.m is read first.
		/// </summary>
		public bool checkUsable( AbstractItem item, uint useCount, TaskSystem.Tasks dst = null, Action disableProc = null )
		{
			MasterItem m = item.m;
			ItemUnuseableCondition[] commonUnusableConditions = getCommonUnusableConditions( item, useCount );
			if( unusableCheck( dst, m, disableProc, commonUnusableConditions ) )
			{
				return false;
			}
			ItemUnuseableCondition[] unusableConditions = getUnusableConditions( item, useCount );
			if( unusableCheck( dst, m, disableProc, unusableConditions ) )
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns true on both paths; when the item is unusable, checkUsable queues the notice and
		/// no confirmation is added. A new CharacterInfo is built on each call, so the preview
		/// shows the character's current state.
		/// </summary>
		public bool addUseConfirmTasks( TaskSystem.Tasks dst, AbstractItem item, uint useCount, Action enableProc, Action disableProc )
		{
			if( !checkUsable( item, useCount, dst, disableProc ) )
			{
				return true;
			}

			CharacterInfo characterInfo = new CharacterInfo( character );
			// Must run before the parameter is built, because the content reads the after-values
			// set here.
			setCharacterInfo( characterInfo, item, useCount );

			MasterItem m = item.m;
			uint num = item.count;
			CharacterValueInfo hpValue = characterInfo.hp;
			CharacterValueInfo luckValue = characterInfo.luck;

			MasterLocaleDriver l = DataManager.getInstance().masterLocale;
			CommonDialogDoubleButtonParam param = new CommonDialogDoubleButtonParam();
			param.titleLabel = UIFormat.replaceItemName( l.get( LocaleDef.ITEM.MSG_1188 ).msg, m.name );
			// The formatter gets name, description, held count, the count left after useCount, and
			// HP and luck before and after.
			param.contentLabel = UIFormat.replaceUseItemConfirm( l.get( useConfirmMsg ).msg, m.name, m.desc, num, num - useCount, hpValue.before, hpValue.after, luckValue.before, luckValue.after );
			param.rightButton.label = l.get( LocaleDef.COMMON.MSG_10122 ).msg;
			// The right button plays the push sound and calls enableProc, and the left button
			// calls disableProc; neither callback runs here.
			param.rightButton.se = SoundDef.SE_COMMON.PUSH;
			param.rightButton.callback = enableProc;
			param.leftButton.label = l.get( LocaleDef.COMMON.MSG_10069 ).msg;
			param.leftButton.callback = disableProc;

			dst.Add( new GameMainWaitDialogTask( param ) );
			return true;
		}

		/// <summary>
		/// The item is unusable when it is not enabled at the character's dungeon and floor, read
		/// when the predicate runs.
		/// </summary>
		private ItemUnuseableCondition[] getCommonUnusableConditions( AbstractItem item, uint useCount )
		{
			return new List<ItemUnuseableCondition>
			{
				new ItemUnuseableCondition( () => { return !ItemUtils.useItemEnabled( character.dungeon.dungeonId, character.dungeon.floorId, item.m.itemId ); }, LocaleDef.ITEM.MSG_1187 ),
			}.ToArray();
		}

		/// <summary>
		/// Null conditions count as usable. Conditions are tried in array order, so list order
		/// decides which message appears when several hold.
		/// </summary>
		private bool unusableCheck( TaskSystem.Tasks dst, MasterItem item, Action disableProc, params ItemUnuseableCondition[] conditions )
		{
			if( conditions == null )
			{
				return false;
			}
			foreach( ItemUnuseableCondition condition in conditions )
			{
				if( !condition.isUnusable() )
				{
					continue;
				}
				if( dst != null )
				{
					dispDisableDialog( dst, item, condition.unusableMsg, disableProc );
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// The body is the condition's message with the item name filled in, and the button calls
		/// disableProc.
		/// </summary>
		private void dispDisableDialog( TaskSystem.Tasks dst, MasterItem item, LocaleDef.ITEM content, Action disableProc )
		{
			MasterLocaleDriver l = DataManager.getInstance().masterLocale;
			CommonDialogSingleButtonParam param = new CommonDialogSingleButtonParam();
			param.titleLabel = l.get( LocaleDef.COMMON.MSG_10021 ).msg;
			param.contentLabel = UIFormat.replaceItemName( l.get( content ).msg, item.name );
			param.button.label = l.get( LocaleDef.COMMON.MSG_10063 ).msg;
			param.button.callback = disableProc;
			dst.Add( new GameMainWaitDialogTask( param ) );
		}
	}
	/// <summary>
	/// HP heal preview capped at hpMax; blocked at full HP, by DISEASE or by SEAL_ITEM, checked in
	/// that order.
	/// </summary>
	private class UseItemConfirmHealHp : AbstractUseItemConfirm
	{
		public UseItemConfirmHealHp( Player player, PlayerCharacter character ) : base( player, character )
		{
		}
		protected override LocaleDef.ITEM useConfirmMsg { get { return LocaleDef.ITEM.MSG_1189; } }

		protected override void setCharacterInfo( CharacterInfo characterInfo, AbstractItem item, uint useCount )
		{
			// If the item is not an ItemHealHp, the cast gives null, the heal is 0 and after
			// equals before.
			characterInfo.hp.calcAfterValue( ( int )getHealHpValue( item as ItemHealHp, useCount ) );
		}

		protected override ItemUnuseableCondition[] getUnusableConditions( AbstractItem item, uint useCount )
		{
			return new List<ItemUnuseableCondition>
			{
				new ItemUnuseableCondition( () => { return character.hp == character.hpMax; }, LocaleDef.ITEM.MSG_1179 ),
				new ItemUnuseableCondition( () => { return character.isCondition( AbstractUnit.CONDITION.DISEASE ); }, LocaleDef.ITEM.MSG_1180 ),
				new ItemUnuseableCondition( () => { return character.isCondition( AbstractUnit.CONDITION.SEAL_ITEM ); }, LocaleDef.ITEM.MSG_1185 ),
			}.ToArray();
		}

		private uint getHealHpValue( ItemHealHp item, uint useCount )
		{
			if( item == null )
			{
				return 0;
			}
			return item.getHealHpValue( character, useCount );
		}
	}
	/// <summary>
	/// Usable only at exactly 0 HP, and SEAL_ITEM also blocks it. With a heal of 40 and hpMax 100,
	/// the preview shows HP going from 0 to 40.
	/// </summary>
	private class UseItemConfirmRevival : AbstractUseItemConfirm
	{
		public UseItemConfirmRevival( Player player, PlayerCharacter character ) : base( player, character )
		{
		}
		protected override LocaleDef.ITEM useConfirmMsg { get { return LocaleDef.ITEM.MSG_1189; } }

		protected override void setCharacterInfo( CharacterInfo characterInfo, AbstractItem item, uint useCount )
		{
			characterInfo.hp.calcAfterValue( ( int )getHealHpValue( item as ItemRevival, useCount ) );
		}

		protected override ItemUnuseableCondition[] getUnusableConditions( AbstractItem item, uint useCount )
		{
			return new List<ItemUnuseableCondition>
			{
				new ItemUnuseableCondition( () => { return character.hp != 0; }, LocaleDef.ITEM.MSG_1181 ),
				new ItemUnuseableCondition( () => { return character.isCondition( AbstractUnit.CONDITION.SEAL_ITEM ); }, LocaleDef.ITEM.MSG_1185 ),
			}.ToArray();
		}

		private uint getHealHpValue( ItemRevival item, uint useCount )
		{
			if( item == null )
			{
				return 0;
			}
			return item.getHealHpValue( character, useCount );
		}
	}
	/// <summary>
	/// No stat changes, so HP and luck show before equal to after. The item is blocked while
	/// isEnableRetry is true.
	/// </summary>
	private class UseItemConfirmDungeonRetry : AbstractUseItemConfirm
	{
		public UseItemConfirmDungeonRetry( Player player, PlayerCharacter character ) : base( player, character )
		{
		}
		protected override LocaleDef.ITEM useConfirmMsg { get { return LocaleDef.ITEM.MSG_1193; } }
		protected override void setCharacterInfo( CharacterInfo characterInfo, AbstractItem item, uint useCount )
		{
		}
		protected override ItemUnuseableCondition[] getUnusableConditions( AbstractItem item, uint useCount )
		{
			return new List<ItemUnuseableCondition>
			{
				new ItemUnuseableCondition( () => { return character.isEnableRetry; }, LocaleDef.ITEM.MSG_1186 ),
			}.ToArray();
		}
	}
	/// <summary>
	/// Luck heal whose cap comes from getLuckMax, replacing the CharacterInfo cap. It is blocked
	/// once luck reaches that cap, or by BAD_LUCK or SEAL_ITEM.
	/// </summary>
	private abstract class AbstractUseItemConfirmHealLuck : AbstractUseItemConfirm
	{
		protected AbstractUseItemConfirmHealLuck( Player player, PlayerCharacter character ) : base( player, character )
		{
		}

		protected override void setCharacterInfo( CharacterInfo characterInfo, AbstractItem item, uint useCount )
		{
			// Example: luck 90 and heal 30 give 100 with cap luckMax 100, and 120 with cap 999.
			characterInfo.luck.calcAfterValue( ( int )getHealLuckValue( item as ItemHealLuck, useCount ), getLuckMax() );
		}
		protected override ItemUnuseableCondition[] getUnusableConditions( AbstractItem item, uint useCount )
		{
			return new List<ItemUnuseableCondition>
			{
				new ItemUnuseableCondition( () => { return character.luck >= getLuckMax(); }, LocaleDef.ITEM.MSG_1182 ),
				new ItemUnuseableCondition( () => { return character.isCondition( AbstractUnit.CONDITION.BAD_LUCK ); }, LocaleDef.ITEM.MSG_1183 ),
				new ItemUnuseableCondition( () => { return character.isCondition( AbstractUnit.CONDITION.SEAL_ITEM ); }, LocaleDef.ITEM.MSG_1185 ),
			}.ToArray();
		}

		protected uint getHealLuckValue( ItemHealLuck item, uint useCount )
		{
			if( item == null )
			{
				return 0;
			}
			return item.getHealLuckValue( character, useCount );
		}
		protected abstract uint getLuckMax();
	}
	private class UseItemConfirmHealLuck : AbstractUseItemConfirmHealLuck
	{
		public UseItemConfirmHealLuck( Player player, PlayerCharacter character ) : base( player, character )
		{
		}
		protected override LocaleDef.ITEM useConfirmMsg { get { return LocaleDef.ITEM.MSG_1190; } }
		protected override uint getLuckMax() { return character.luckMax; }
	}
	private class UseItemConfirmHealLuckIgnoreLimit : AbstractUseItemConfirmHealLuck
	{
		public UseItemConfirmHealLuckIgnoreLimit( Player player, PlayerCharacter character ) : base( player, character )
		{
		}
		protected override LocaleDef.ITEM useConfirmMsg { get { return LocaleDef.ITEM.MSG_1191; } }
		/// <summary>
		/// A fixed cap of 999 blocks use only once luck reaches 999.
		/// </summary>
		protected override uint getLuckMax() { return 999; }
	}
	/// <summary>
	/// Raises HP and lowers luck by the item's cost. Blocked at full HP, when luck is below the
	/// cost, or by DISEASE or SEAL_ITEM.
	/// </summary>
	private class UseItemConfirmHealHpSubLuck : AbstractUseItemConfirm
	{
		public UseItemConfirmHealHpSubLuck( Player player, PlayerCharacter character ) : base( player, character )
		{
		}
		protected override LocaleDef.ITEM useConfirmMsg { get { return LocaleDef.ITEM.MSG_1192; } }

		protected override void setCharacterInfo( CharacterInfo characterInfo, AbstractItem item, uint useCount )
		{
			// If the cast gives null, both heal and cost are 0, so the preview shows no change.
			ItemHealHpSubLuck equipItem = item as ItemHealHpSubLuck;
			characterInfo.hp.calcAfterValue( ( int )getHealHpValue( equipItem, useCount ) );
			// The cost is negated, so luck 20 with cost 15 previews 5. The luck condition stops
			// the item first when luck is below the cost.
			characterInfo.luck.calcAfterValue( -( int )getSubLuckValue( equipItem, useCount ) );
		}
		protected override ItemUnuseableCondition[] getUnusableConditions( AbstractItem item, uint useCount )
		{
			return new List<ItemUnuseableCondition>
			{
				new ItemUnuseableCondition( () => { return character.hp == character.hpMax; }, LocaleDef.ITEM.MSG_1179 ),
				new ItemUnuseableCondition( () => { return character.luck < getSubLuckValue( item as ItemHealHpSubLuck, useCount ); }, LocaleDef.ITEM.MSG_1184 ),
				new ItemUnuseableCondition( () => { return character.isCondition( AbstractUnit.CONDITION.DISEASE ); }, LocaleDef.ITEM.MSG_1180 ),
				new ItemUnuseableCondition( () => { return character.isCondition( AbstractUnit.CONDITION.SEAL_ITEM ); }, LocaleDef.ITEM.MSG_1185 ),
			}.ToArray();
		}

		private uint getHealHpValue( ItemHealHpSubLuck item, uint useCount )
		{
			if( item == null )
			{
				return 0;
			}
			return item.getHealHpValue( character, useCount );
		}
		private uint getSubLuckValue( ItemHealHpSubLuck item, uint useCount )
		{
			if( item == null )
			{
				return 0;
			}
			return item.getSubLuckValue( character, useCount );
		}
	}
}
