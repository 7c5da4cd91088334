/// <summary>
/// Battle controller lifecycle: init with a BattleScene, update, destroy and onLoaded.
/// </summary>
public interface IBattleController
{
	BattleScene scene { get; }
	void init( BattleScene scene );
	void update();
	void destroy();
	void onLoaded();
}
