using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The dungeon's moves: a unit walks its route through the scene's task queue, one engine frame
// at a time (1/30 s a frame).
[Collection("engine")]
public class GameTests
{
	static void runFrames(TaskQueue q, int frames)
	{
		for (int i = 0; i < frames; i++) {
			UnityEngine.StandIn.runFrame();
			q.execute();
		}
	}

	[Fact]
	public void unitWalksItsRouteAndArrivesAtEachPointInTurn()
	{
		UnityEngine.StandIn.reset();
		GameObject obj = new GameObject("unit");
		List<string> arrived = new List<string>();
		List<GameMainEntityMoveTask.RoutePoint> route = new List<GameMainEntityMoveTask.RoutePoint>() {
			new GameMainEntityMoveTask.RoutePoint() { pos = new Vector3(300f, 0f, 0f), callback = () => arrived.Add("a") },
			new GameMainEntityMoveTask.RoutePoint() { pos = new Vector3(300f, 0f, 400f), callback = () => arrived.Add("b") },
		};
		TaskQueue q = new TaskQueue();
		// 3000 units a second: 100 a frame, so 3 frames to the first point and 4 more to the second.
		q.add(new GameMainEntityMoveTask(obj, route, 3000f));

		runFrames(q, 2);
		Assert.Empty(arrived);
		Assert.Equal(200f, obj.transform.localPosition.x, 3);
		runFrames(q, 1);
		Assert.Equal(new List<string>() { "a" }, arrived);
		runFrames(q, 3);
		Assert.False(q.isEmpty);
		runFrames(q, 1);
		Assert.Equal(new List<string>() { "a", "b" }, arrived);
		Assert.Equal(new Vector3(300f, 0f, 400f), obj.transform.localPosition);
		Assert.True(q.isEmpty);
	}

	[Fact]
	public void routeOfAGoneUnitStillRunsItsPointCallbacks()
	{
		UnityEngine.StandIn.reset();
		GameObject obj = new GameObject("unit");
		List<string> arrived = new List<string>();
		List<GameMainEntityMoveTask.RoutePoint> route = new List<GameMainEntityMoveTask.RoutePoint>() {
			new GameMainEntityMoveTask.RoutePoint() { pos = new Vector3(1000f, 0f, 0f), callback = () => arrived.Add("a") },
			new GameMainEntityMoveTask.RoutePoint() { pos = new Vector3(2000f, 0f, 0f), callback = () => arrived.Add("b") },
		};
		TaskQueue q = new TaskQueue();
		q.add(new GameMainEntityMoveTask(obj, route, 300f));
		runFrames(q, 1);
		Object.Destroy(obj);
		runFrames(q, 2);
		Assert.Equal(new List<string>() { "a", "b" }, arrived);
		Assert.True(q.isEmpty);
	}

	[Fact]
	public void cameraMoveWaitsItsFramesThenStartsAndEndsOnce()
	{
		UnityEngine.StandIn.reset();
		GameObject cam = new GameObject("camera");
		int started = 0;
		int ended = 0;
		TaskQueue q = new TaskQueue();
		q.add(new GameMainEntityMoveTask(cam, new List<Vector3>() { new Vector3(0f, 0f, 40f) }, 1200f, 2, () => started++, () => ended++));
		runFrames(q, 2);
		Assert.Equal(0, started);
		Assert.Equal(Vector3.zero, cam.transform.localPosition);
		// The third frame starts the move, covers the 40 units and ends it.
		runFrames(q, 1);
		Assert.Equal(1, started);
		Assert.Equal(1, ended);
		Assert.Equal(new Vector3(0f, 0f, 40f), cam.transform.localPosition);
		Assert.True(q.isEmpty);
	}

	[Fact]
	public void arcMovePassesTheViaSideAndEndsOnTheTarget()
	{
		UnityEngine.StandIn.reset();
		GameObject eff = new GameObject("effect");
		Vector3 start = Vector3.zero;
		Vector3 via = new Vector3(300f, 1500f, 0f);
		Vector3 end = new Vector3(1000f, 0f, 0f);
		TaskQueue q = new TaskQueue();
		q.add(new GameMainEntityViaMoveTask(eff, start, via, end, 1f));
		runFrames(q, 15);
		// Half way the curve is a quarter start, half via, a quarter end.
		Vector3 half = eff.transform.position;
		Assert.Equal(400f, half.x, 1);
		Assert.Equal(750f, half.y, 1);
		runFrames(q, 16);
		Assert.Equal(end, eff.transform.position);
		Assert.True(q.isEmpty);
	}

	// two players on one server: the first stands on point 4, by its enemy; the second, in the
	// first one's dungeon through its invite code, walks onto that enemy from point 3: its battle's
	// list of the players in the fight has a row for the first, whose collider the list turns off
	[Fact]
	public void theBattlesPlayerListTurnsOffTheCollidersOfItsRows()
	{
		string host = Play.start();
		string guest = null;
		try {
			Play.newCharacter();
			Play.request(new NetworkApiDungeonEntry() { dungeonId = 1, floorId = 1, appearId = 1 });
			Play.request(new NetworkApiDungeonMove() { pointIds = new List<uint> { 4 } });
			string code = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter().dungeon.inviteCode;
			guest = Play.start(null, null, NetworkConfig.URL_ROOT);
			Play.newCharacter();
			Play.request(new NetworkApiDungeonGetInviteDetail() { inviteCode = code });
			Play.request(new NetworkApiDungeonEntryFromInvite() { inviteCode = code });
			Play.request(new NetworkApiDungeonMove() { pointIds = new List<uint> { 3 } });
			SingletonBaseWithGameObject<SectionManager>.getInstance().moveToDungeon(Play.find<TitleScene>(), 1, 1, 1);
			Play.until(() => {
				if (Play.find<MissionDialog>() != null) Program.tap("MissionDialog.onClickClose");
				return Play.find<GameMainScene>() != null && Play.find<GameMainScene>().isIdle;
			}, 20000);
			Program.frames(30);
			Play.move();
			// meeting the first one there, the two exchange what they know first
			Play.until(() => {
				if (Play.find<CommonDialogSingleButton>() != null) Program.tap("CommonDialogSingleButton.onClick");
				return Play.find<BattleScene>() != null && Play.find<BattleScene>().isIdle;
			}, 20000);
			// the idle state's entry, which builds the list, runs on the frame after the state is set
			Program.frames(60);
			CockpitSimpleRPCCell row = Play.find<CockpitSimpleRPCCell>();
			Assert.NotNull(row);
			Play.find<CockpitSimpleRPCListController>().setCellsCollider(false);
			Assert.False(((BoxCollider)LayoutTests.field(row, "_collider")).enabled);
		} finally {
			if (guest != null) Directory.Delete(guest, true);
			Play.stop(host);
		}
	}
}
