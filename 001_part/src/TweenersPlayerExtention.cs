/// <summary>
/// Plays a group of TweenersPlayer at once.
/// </summary>
public static class TweenersPlayerExtention {
	public static void playAllStartWithCurrentValue(TweenersPlayer[] players) {
		if (players == null) return;
		foreach (TweenersPlayer player in players) {
			if (player != null) player.playStartTweenerListWithCurrentValue();
		}
	}

	public static void playAllEndWithCurrentValue(TweenersPlayer[] players) {
		if (players == null) return;
		foreach (TweenersPlayer player in players) {
			if (player != null) player.playEndTweenerListWithCurrentValue();
		}
	}
}
