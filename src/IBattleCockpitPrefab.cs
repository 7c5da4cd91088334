/// <summary>
/// Battle cockpit prefab contract: load flag, BattleCockpit buttons and an end call.
/// </summary>
public interface IBattleCockpitPrefab
{
	bool isLoaded { get; }
	BattleCockpit.Button[] battleCockpitButtons { get; }
	void end();
}
