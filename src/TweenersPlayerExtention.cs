/// <summary>
/// Plays a group of TweenersPlayer at once.
/// </summary>
public static class TweenersPlayerExtention {
	public static void playAllStart(this TweenersPlayer[] players) {
		// players and each of its elements must not be null. Players start in array order.
		foreach (TweenersPlayer player in players) {
			// A player with an empty start list fires its delegates inside this call, before later
			// players start.
			player.playStartTweenerList();
		}
	}

	public static void playAllEnd(this TweenersPlayer[] players) {
		foreach (TweenersPlayer player in players) {
			player.playEndTweenerList();
		}
	}

	public static void playAllStartWithCurrentValue(this TweenersPlayer[] players) {
		foreach (TweenersPlayer player in players) {
			player.playStartTweenerListWithCurrentValue();
		}
	}

	public static void playAllEndWithCurrentValue(this TweenersPlayer[] players) {
		foreach (TweenersPlayer player in players) {
			player.playEndTweenerListWithCurrentValue();
		}
	}

	// 全て開始の再生を終えたか
	public static bool isAllStartTweenListEnded(this TweenersPlayer[] players) {
		// An empty array counts as all ended.
		foreach (TweenersPlayer player in players) {
			if (!player.isStartTweenerListEnded()) return false;
		}
		return true;
	}

	public static bool isAllEndTweenListEnded(this TweenersPlayer[] players) {
		foreach (TweenersPlayer player in players) {
			if (!player.isEndTweenerListEnded()) return false;
		}
		return true;
	}
}
