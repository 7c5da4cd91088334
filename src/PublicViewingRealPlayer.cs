/// <summary>
/// 公開観戦用他プレイヤー管理クラス.
/// </summary>
public class PublicViewingRealPlayer : GameMainRealPlayer {

	public PublicViewingScene pvScene {
		get { return _scene as PublicViewingScene; }
	}

	/// <summary>
	/// 他プレイヤーのポイント解放処理.
	/// </summary>
	public void openRealPlayerMovedPoint() {
		// For every real player, each point in its openedPointIds that is not yet open is
		// force-opened.
		GameMainDungeon dungeon = scene.dungeonCtrl;

		foreach( System.Collections.DictionaryEntry kv in _rPlayers ) {
			// 他ユーザーなので、PublicViewingRealPlayerUnitとしてキャストして進む
			PublicViewingRealPlayerUnit chara = kv.Value as PublicViewingRealPlayerUnit;
			// Assumes every unit is a PublicViewingRealPlayerUnit; createUnit below makes only
			// that type.
			var points = chara.chara.openedPointIds;

			// 移動済みのポイントを開放する
			foreach( uint pointId in points ) {
				GameMainDungeonPoint point = dungeon.getPoint( pointId );
				if( point.isOpened() ) {
					continue;
				}

				point.forceOpen();
			}
		}
	}

	override public bool addForceKillTasks( ITaskHolder tasks, string charaCode ) {
		// The base kill tasks are added first, even when the code turns out to be unknown.
		base.addForceKillTasks( tasks, charaCode );

		// 再生用の情報追加
		if( !_rPlayers.ContainsKey( charaCode ) ) {
			return false;
		}

		// For a known code, an ELIMINATE live event naming the character is recorded on the scene.
		GameMainRealPlayerUnit realPC = _rPlayers[charaCode] as GameMainRealPlayerUnit;
		pvScene.addLiveEvent( PublicViewingScene.LIVE_EVENT.ELIMINATE, realPC.chara.name );

		return true;
	}

	override protected GameMainRealPlayerUnit createUnit( ITaskHolder tasks, AbstractCharacter chara, bool noEntry = false ) {
		Sys.assert( chara != null, "chara is null" );
		var item = chara as RealPlayerCharacter;
		// Only RealPlayerCharacter instances are accepted; the assert message includes the
		// offending character code.
		Sys.assert(
			item != null,
			"character is not RealPC. character code : " + chara.characterCode
		);

		PublicViewingRealPlayerUnit unit = new PublicViewingRealPlayerUnit( item, scene );

		// 登場演出
		if( !noEntry ) {
			// The entry animation is queued unless noEntry is set; the unit is returned in either
			// case.
			tasks.add( createUnitTask(
				unit,
				delegate( GameMainRealPlayerUnit u ) {
					u.startEntry();
				}
			) );
		}

		return unit;
	}
}
