/*
 * Reports a player's actions to the public-viewing scene as live events, then defers to the base
 * unit. Battle start and entry each post one event, while moving onto a point not yet force-opened
 * opens it and plays a sound. Using a cooperative card posts OPEN_KEY if one of its effects
 * removes a lock attribute, otherwise USE_COOP.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class PublicViewingRealPlayerUnit : GameMainRealPlayerUnit
{
	public PublicViewingRealPlayerUnit(RealPlayerCharacter chara, GameMainScene gameMainScene)
		: base( chara, gameMainScene ) {
	}

	public PublicViewingScene pvScene { get { return _game as PublicViewingScene; } }

	public override void startBattleEff() {
		base.startBattleEff();

		pvScene.addLiveEvent( PublicViewingScene.LIVE_EVENT.BATTLE_ENEMY, chara.name );
	}

	protected override bool addEntryTasks( TaskSystem.Tasks dstTasks, Vector3? startPos = null ) {
		pvScene.addLiveEvent( PublicViewingScene.LIVE_EVENT.ENTRY, chara.name );

		return base.addEntryTasks( dstTasks, startPos );
	}

	protected override void onMovePoint( GameMainDungeonPoint fromPoint, GameMainDungeonPoint toPoint ) {
		base.onMovePoint( fromPoint, toPoint );

		// SE
		if ( !toPoint.data.isForceOpen ) {
			toPoint.forceOpen();

			SoundManager.getInstance().playSE( SoundDef.SE_DUNGEON.BUTTON_AUTO_OPEN_MAP );
		}
	}

	protected override bool addCoopTasks(
		TaskSystem.Tasks tasks,
		Card card, CardFunc.Target target,
		Dictionary<string, List<string>> effectsValues,
		bool onlyUpdateData
	) {
		// 鍵で解除された場合には、ライブ配信用にメッセージを変える
		var effects = card.m.effects;
		// A card with no effects returns false before any event is posted or base tasks run.
		if ( effects == null ) {
			return false;
		}

		var added = false;
		foreach ( var effect in effects ) {
			if ( !effect.name.Equals( "RemoveAttr" ) ) {
				continue;
			}

			var attr = 0u;
			if ( effect.values == null ) {
				continue;
			}

			// Effects whose values don't parse as an unsigned attribute are skipped.
			if ( !CardFunc.tryParseUInt( effect.values, 0u, out attr ) ) {
				continue;
			}

			if ( !DungeonPointAttr.LOCK_ATTR.Contains( (DungeonPointAttr.TYPE)attr ) ) {
				continue;
			}

			pvScene.addLiveEvent( PublicViewingScene.LIVE_EVENT.OPEN_KEY, chara.name );
			added = true;
			// Stopping here posts at most one OPEN_KEY per card.
			break;
		}

		// No lock-removing effect was found, so the generic cooperative event is posted.
		if ( !added ) {
			pvScene.addLiveEvent( PublicViewingScene.LIVE_EVENT.USE_COOP, chara.name );
		}

		return base.addCoopTasks( tasks, card, target, effectsValues, onlyUpdateData );
	}
}
