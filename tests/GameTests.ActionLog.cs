using System.Collections.Generic;
using Xunit;

// The dungeon's action logs: what one player's action changed (create_action_log) reaches the
// others in their group's "actionLogs", where each kind is taken out for its own replay.
public class GameActionLogTests
{
	static AbstractUnit.ConditionParam condition(AbstractUnit.CONDITION type, uint value, int turn)
	{
		// value slot 0, turn count 3 in slot 1
		return new AbstractUnit.ConditionParam(type, new uint[] { value, 3, 0, 0, 0, 0, 0, 0 }, turn);
	}

	static DungeonActionLog.Snapshot snapshot(uint exp, uint hp, uint pointId, params AbstractUnit.ConditionParam[] conditions)
	{
		AbstractUnit.Conditions conds = new AbstractUnit.Conditions();
		foreach (AbstractUnit.ConditionParam c in conditions) {
			conds.Add(c.type, c);
		}
		// The third value is the same in every snapshot, so its delta is always 0.
		return new DungeonActionLog.Snapshot(exp, hp, 3, pointId, conds, new Dictionary<BattleAttr.ATTR, AbstractUnit.AttrParam>(), null);
	}

	static DungeonGroup group(string actionLogsJson)
	{
		DungeonGroup g = new DungeonGroup(1);
		// The logs arrive inside an "actionLogs" field, as in the server's save.
		g.deserializeServerSave((Dictionary<string, object>)MiniJSON.Json.Deserialize("{\"actionLogs\":" + actionLogsJson + "}"));
		return g;
	}

	[Fact]
	public void movePlayedHereIsReplayedByTheOthersAlongItsRoute()
	{
		DungeonActionLog.DeltaData.MoveOption route = (DungeonActionLog.DeltaData.MoveOption)DungeonActionLog.DeltaData.createOption(DungeonActionLog.DeltaData.TYPE.USE_MOVE);
		route.add(11);
		route.add(12);
		bool changed;
		// HP and exp are unchanged; the change of point from 10 to 12 is enough to set changed.
		DungeonActionLog.DeltaData sent = new DungeonActionLog.DeltaData(out changed, DungeonActionLog.DeltaData.TYPE.USE_MOVE, snapshot(10, 50, 10), snapshot(10, 50, 12), route);
		Assert.True(changed);

		// option is a string, so Serialize quotes it, and the log carries the option as a JSON
		// string.
		string option = MiniJSON.Json.Serialize(sent.option);
		DungeonGroup g = group("[{\"logId\":3,\"playerId\":7,\"characterCode\":\"A\",\"type\":" + (int)sent.type
			+ ",\"pointId\":" + sent.pointId + ",\"option\":" + option
			+ ",\"snapshot\":{\"lastActionLogId\":2,\"exp\":10,\"hp\":50,\"pointId\":10}}]");

		// An empty code drops no character.
		SortedList<uint, DungeonActionLog> moves = g.popMoveActionLogs(string.Empty);
		DungeonActionLog log = moves[3];
		Assert.Equal("A", log.characterCode);
		Assert.Equal(7u, log.playerId);
		// The snapshot holds the point before the move, and the delta holds the point it ends on.
		Assert.Equal(10u, log.snapshot.pointId);
		Assert.Equal(2u, log.snapshot.lastActionLogId);
		Assert.Equal(12u, log.deltaData.pointId);
		Assert.Equal(new List<uint>() { 11, 12 }, log.deltaData.getOption<DungeonActionLog.DeltaData.MoveOption>().moveRoute);
		// Asking for an option of another type gives null.
		Assert.Null(log.deltaData.getOption<DungeonActionLog.DeltaData.CoopCardOption>());
		// A pop takes the logs out, so a second pop finds none.
		Assert.Empty(g.popMoveActionLogs(string.Empty));
	}

	[Fact]
	public void eachKindIsTakenOutAloneAndTheGivenCharactersAreDropped()
	{
		DungeonGroup g = group("["
			+ "{\"logId\":3,\"characterCode\":\"A\",\"type\":2},"
			+ "{\"logId\":4,\"characterCode\":\"B\",\"type\":2},"
			+ "{\"logId\":5,\"characterCode\":\"A\",\"type\":3,\"option\":\"{\\\"cardId\\\":9,\\\"targetCharaCodes\\\":[\\\"B\\\"],\\\"randValues\\\":[1,2]}\"},"
			+ "{\"logId\":6,\"characterCode\":\"B\",\"type\":5}]");

		// Only type 2 logs count as moves, and B's log 4 is left out.
		Assert.Equal(new List<uint>() { 3 }, new List<uint>(g.popMoveActionLogs("B").Keys));
		DungeonActionLog coop = g.popCoopActionLogs(string.Empty)[5];
		DungeonActionLog.DeltaData.CoopCardOption card = coop.deltaData.getOption<DungeonActionLog.DeltaData.CoopCardOption>();
		Assert.False(card.isInvalid);
		Assert.Equal(9u, card.cardId);
		Assert.Equal(new List<string>() { "B" }, card.targetCharaCodes);
		Assert.Equal(new List<uint>() { 1, 2 }, card.randValues);
		Assert.Equal(new List<uint>() { 6 }, new List<uint>(g.popExitActionLogs(string.Empty).Keys));
		// B's move was dropped with the first pop, not left behind.
		Assert.Empty(g.popMoveActionLogs(string.Empty));
	}

	[Fact]
	public void deltaTellsGainsLossesAndConditionChanges()
	{
		DungeonActionLog.Snapshot before = snapshot(10, 50, 10,
			condition(AbstractUnit.CONDITION.POISON, 5, 0), condition(AbstractUnit.CONDITION.FRACTURE, 2, 0));
		DungeonActionLog.Snapshot after = snapshot(25, 40, 10,
			condition(AbstractUnit.CONDITION.POISON, 5, 1), condition(AbstractUnit.CONDITION.WEAK, 4, 0));
		bool changed;
		DungeonActionLog.DeltaData delta = new DungeonActionLog.DeltaData(out changed, DungeonActionLog.DeltaData.TYPE.MOVE, before, after, null);

		Assert.True(changed);
		// 25 - 10 = 15 exp; 40 - 50 = -10 hp.
		Assert.Equal(15, delta.exp);
		Assert.Equal(-10, delta.hp);
		Assert.Equal(0, delta.luck);
		// no move: no point is sent
		Assert.Equal(0u, delta.pointId);
		// WEAK is new, FRACTURE is gone, and POISON only moved from turn 0 to 1.
		Assert.Equal(new List<AbstractUnit.CONDITION>() { AbstractUnit.CONDITION.WEAK }, new List<AbstractUnit.CONDITION>(delta.enabledConditions.Keys));
		Assert.Equal(new List<AbstractUnit.CONDITION>() { AbstractUnit.CONDITION.FRACTURE }, delta.disabledConditions);
		// a condition that only ran a turn is not sent again, it is shown as one turn less
		AbstractUnit.ConditionDelta poison = Assert.Single(delta.turnChangedConditions);
		Assert.Equal(-1, poison.dTurn);
	}

	[Fact]
	public void sameStateLogsNothingUnlessACardWasPlayed()
	{
		DungeonActionLog.Snapshot state = snapshot(10, 50, 10, condition(AbstractUnit.CONDITION.POISON, 5, 0));
		bool changed;
		new DungeonActionLog.DeltaData(out changed, DungeonActionLog.DeltaData.TYPE.USE_MOVE, state, state,
			DungeonActionLog.DeltaData.createOption(DungeonActionLog.DeltaData.TYPE.USE_MOVE));
		// The same state with an empty route logs nothing.
		Assert.False(changed);

		DungeonActionLog.DeltaData.CoopCardOption card = (DungeonActionLog.DeltaData.CoopCardOption)DungeonActionLog.DeltaData.createOption(DungeonActionLog.DeltaData.TYPE.USE_COOP);
		// A new card option is invalid until set is called.
		Assert.True(card.isInvalid);
		card.set(9, null, new List<string>() { "B" }, null, new List<uint>() { 1 });
		DungeonActionLog.DeltaData coop = new DungeonActionLog.DeltaData(out changed, DungeonActionLog.DeltaData.TYPE.USE_COOP, state, state, card);
		// A played card is logged even though the state did not change.
		Assert.True(changed);
		Assert.NotEqual(string.Empty, coop.option);
	}
}
