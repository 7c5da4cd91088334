/// <summary>
/// Game-main controller lifecycle: init with a scene, update, destroy, a loading-finished query and
/// onLoaded.
/// </summary>
public interface IGameMainController
{
	GameMainScene scene { get; }
	void init( GameMainScene scene );
	void update();
	void destroy();
	bool isFinishedLoading();
	void onLoaded();
}
