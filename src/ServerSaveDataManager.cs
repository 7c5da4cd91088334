using System;

/// <summary>
/// Server save data. Every game API response carries the server's state in its body, which
/// ServerSaveDataManagerExtension.update hands to the drivers as it arrives; the game's own
/// requests (data/get and the rest) are what fetch and store that state. So a driver already holds
/// the server's state when it is pulled, and pushing has nothing of its own to send: both finish at
/// once.
/// </summary>
public class ServerSaveDataManager : SingletonBase<ServerSaveDataManager> {
	public void pull(IServerSaveDriver driver, Action onFinished) {
		if (onFinished != null) onFinished();
	}

	public void push(IServerSaveDriver driver, Action onFinished) {
		if (onFinished != null) onFinished();
	}
}
