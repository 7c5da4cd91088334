using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The player's part in the tests: a fresh engine and fresh managers, then the program's own start
// (player/Program.start) and its taps, so that a test goes the way a user goes.
public static class Play
{
	// the program from Entrance, on a new data folder (or the one given, to come back to it);
	// onScene hears each scene that the engine loads; server: another's running server, as a
	// second device uses it
	public static string start(string folder = null, Action<string> onScene = null, string server = null)
	{
		StandIn.reset();
		foreach (Type t in typeof(Entrance).Assembly.GetTypes()) {
			for (Type b = t.BaseType; b != null; b = b.BaseType) {
				if (!b.IsGenericType || b.ContainsGenericParameters) continue;
				Type d = b.GetGenericTypeDefinition();
				if (d == typeof(SingletonBase<>) || d == typeof(SingletonBaseWithGameObject<>)) b.GetMethod("reset").Invoke(null, null);
			}
		}
		// the packs' handles that the resource manager's extension keeps, as the game's Reset drops them
		ResourceManagerExtension.clearHandle();
		if (onScene != null) StandIn.sceneLoaded += onScene;
		if (folder == null) folder = Path.Combine(Path.GetTempPath(), "play-tests-" + Guid.NewGuid().ToString("N"));
		Program.start(folder, server);
		return folder;
	}

	public static void stop(string folder)
	{
		GameServer.stop();
		StandIn.reset();
		// the app's in-app bundles stay where the first run wrote them: ApplicationConfig keeps
		// that path for the process, as the engine's never changes
		string streaming = Path.Combine(Path.GetFullPath(folder), "StreamingAssets");
		try {
			if (!ApplicationConfig.INT_RES_FULL_PATH_ROOT.StartsWith(streaming + "/")) Directory.Delete(folder, true);
			else foreach (string d in Directory.GetDirectories(folder).Where(d => Path.GetFullPath(d) != streaming)) Directory.Delete(d, true);
		} catch (IOException) { }
	}

	// frames until done, at most max
	public static void until(Func<bool> done, int max = 3000)
	{
		for (int i = 0; i < max && !done(); ++i) Program.frames(1);
		Assert.True(done(), "not done in " + max + " frames");
	}

	// a tap as the player gives it ("Class.method" or an object's name), then one frame
	public static void tap(string target)
	{
		Assert.True(Program.tap(target), "nothing active called " + target);
		Program.frames(1);
	}

	// the move card in the hand, on a point it reaches (the first, or the one the tap names), confirmed
	public static void move(string point = "CockpitIconSelectPoint.onClick")
	{
		tap("GameMainCockpitBottomLeftObject.onClickMoveCardButton");
		Program.frames(30);
		tap("HandCard.onClick");
		until(() => find<CockpitIconSelectPoint>() != null);
		tap(point);
		until(() => find<CommonDialogDoubleButton>() != null);
		tap("CommonDialogDoubleButton.onClickRightButton");
	}

	// the active component of that class, or null (GetComponents: a placeholder asked for a
	// component would make one)
	public static T find<T>() where T : Component
	{
		return StandIn.allObjects().Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<T>()).FirstOrDefault();
	}

	// the text of the active label on the object of that name
	public static string label(string name)
	{
		return StandIn.allObjects().Where(o => o.activeInHierarchy && o.name == name).SelectMany(o => o.GetComponents<UILabel>()).Select(l => l.text).FirstOrDefault();
	}

	public static string scene()
	{
		return SingletonBaseWithGameObject<SceneManager>.getInstance().getCurSceneName();
	}

	// a request of the game's, run until answered (a failure fails the test)
	public static void request(AbstractNetworkApi api)
	{
		bool done = false;
		api.successConnectCallback = (req, res) => done = true;
		api.failConnectCallback = (req, res) => Assert.Fail(api.GetType().Name + " failed");
		api.addRequest();
		until(() => done);
	}

	// on the idle Title: an account with its first character "chara1", as the Title's start
	// (TitleStartTask) and CharaMake leave them
	public static void newCharacter()
	{
		until(() => find<TitleScene>() != null && find<TitleScene>().isIdle());
		DataManager dm = SingletonBase<DataManager>.getInstance();
		TaskQueue q = new TaskQueue();
		bool started = false;
		dm.uuid.uuid.generateGuid();
		q.add(new TitleStartTask(null, () => started = true, TitleStartTask.MODE.MINIMUM));
		until(() => { q.execute(); return started; }, 20000);
		request(new NetworkApiAuthCreate());
		Player mine = dm.player.getMine();
		PlayerCharacter created = (PlayerCharacter)mine.findDisabledCharacter();
		created.name = "chara1";
		request(new NetworkApiCharacterAdd() { character = created });
		mine.setCurrentCharacterId(created.characterId);
	}
}

// A test from Entrance whose player has an account and a character (Play.newCharacter), on the idle
// Title; the scenes that it went through
public abstract class NewCharacterFixture : IDisposable
{
	protected readonly string _folder;
	protected readonly System.Collections.Generic.List<string> _scenes = new System.Collections.Generic.List<string>();

	protected NewCharacterFixture()
	{
		_folder = Play.start(null, _scenes.Add);
		Play.newCharacter();
	}

	public void Dispose()
	{
		Play.stop(_folder);
	}

	protected static DataManager dm { get { return SingletonBase<DataManager>.getInstance(); } }
	protected static PlayerCharacter chara { get { return dm.player.getMine().getCurrentPlayerCharacter(); } }
}
