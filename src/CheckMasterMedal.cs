using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// メダル装備チェック.
/// </summary>
public class CheckMasterMedal : AbstractSceneParam {
	/// <summary>
	/// Medal item ids held when this object is built, in the order returned by the possession
	/// lookup; null when none were held.
	/// </summary>
	uint[] _haveMedalIds;

	/// <summary>
	/// Player.
	/// </summary>
	public CheckMasterMedal( Player player ) : base( AbstractSceneParam.TYPE.CHECK_MASTER_MEDAL ) {
		// Snapshot taken once at construction; exec compares the current holdings against it.
		_haveMedalIds = getHaveItemMasterMedalId( player );
	}

	/// <summary>
	/// Exec the specified player.
	/// 開始時の装備と差があった場合、確認ダイアログのタスクを追加する
	/// </summary>
	/// <param name="player">Player.</param>
	public bool exec( TaskSystem.Tasks dst, Player player ) {
		// Nothing held at the start means nothing to compare, so no dialog is queued even if
		// medals were gained since.
		if( _haveMedalIds == null ) {
			return false;
		}

		// Current holdings, null when none are held now.
		uint[] was = getHaveItemMasterMedalId( player );

		// Losing all medals counts as a change, because after is null while before is not.
		if( !isChanged( _haveMedalIds, was ) ) {
			return false;
		}

		MasterLocaleDriver locale = DataManager.getInstance().masterLocale;
		CommonDialogSingleButtonParam dialogParam = new CommonDialogSingleButtonParam();
		dialogParam.titleLabel = locale.get(LocaleDef.COMMON.TXT_CONFIRM).msg;
		dialogParam.contentLabel = locale.get(LocaleDef.WORLD_MAP.TXT_HOLD_MASTER_MEDAL_INFO).msg;
		dialogParam.button.label = locale.get(LocaleDef.COMMON.BTN_OK).msg;

		// The caller owns dst; this only appends the dialog task and returns true so the caller
		// knows one was added.
		dst.Add( new GameMainWaitDialogTask( dialogParam ) );

		return true;
	}

	/// <summary>
	/// Ges the have item medal identifier.
	/// </summary>
	/// <returns>The have item medal identifier.</returns>
	/// <param name="player">Player.</param>
	private uint[] getHaveItemMasterMedalId( Player player ) {
		List<AbstractItem> medals = player.getPossessionItemsByEffectType( MasterItem.EFFECT_TYPE.MASTER_MEDAL );

		// Returns null rather than an empty array, so callers and isChanged treat "none held" as
		// null.
		if( medals.Count <= 0 ) {
			return null;
		}

		int max = medals.Count;
		uint[] ids = new uint[max];
		for( int i = 0 ; i < max ; i ++ ) {
			ids[i] = medals[i].m.itemId;
		}
		return ids;
	}

	/// <summary>
	/// Determines whether this instance is changed the specified before after.
	/// </summary>
	/// <returns><c>true</c> if this instance is changed the specified before after; otherwise, <c>false</c>.</returns>
	/// <param name="before">Before.</param>
	/// <param name="after">After.</param>
	private bool isChanged( uint[] before, uint[] after ) {
		// exec never passes a null before, so before.Length below is only reached with both arrays
		// set.
		if( before == null && after == null ) {
			return false;
		}
		if( after == null ) {
			return true;
		}

		if( before.Length != after.Length ) {
			return true;
		}

		// Comparison is positional: the same ids in a different order count as a change, e.g.
		// [3,5] against [5,3].
		for( int i = 0, max = before.Length ; i < max ; ++ i ) {
			if( before[ i ] != after[ i ] ) {
				return true;
			}
		}
		return false;
	}

}
