//! 公開観戦プレイヤー管理クラス
public class PublicViewingPlayer : GameMainPlayer {
	public override void onLoaded() {
	}

	protected override void load() {
		// Sets _isLoaded to true without loading anything else.
		_isLoaded = true;
	}
}
