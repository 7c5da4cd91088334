/// <summary>
/// Game-main cockpit prefab contract: load flag, GameMainCockpit buttons and an end call.
/// </summary>
public interface IGameMainCockpitPrefab
{
	bool isLoaded { get; }
	GameMainCockpit.Button[] gameMainCockpitButtons { get; }
	void end();
}
