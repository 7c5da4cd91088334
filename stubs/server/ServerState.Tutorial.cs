// Part of the game server's stand-in (see GameServer.cs): the new player's tutorial. Its steps are
// the client's master data (Tutorial/MasterTutorial, a chain by id); the client completes them
// itself and sends the last one done as "ti" with each game request while the tutorial runs
// (AbstractNetworkGameApi), which the account keeps as its tutorialId: the tutorial has ended once
// the chain's last step is done. tutorial/up_tutorial reports a step of Tutorial/MasterTutorialBase
// whose action the server takes part in (MasterTutorialBasePack.isNeedSyncServer: a card or an
// item added, the end), which it does as the step's row says.
using System.Collections.Generic;

public partial class ServerState
{
	// a game request's tutorial progress: the chain's last step done, as the client sends it
	void takeTutorialProgress(Call c)
	{
		uint done;
		if (c.session == null || !uint.TryParse(c.get("ti"), out done) || done <= num(c.account.player, "tutorialId")) return;
		setTutorial(c.account.player, done);
	}

	ApiResult upTutorial(Call c)
	{
		Dictionary<string, string> step = _master.find("Tutorial/MasterTutorialBase", "id", c.get("tutorial"));
		if (step == null) return error(GameServer.ERROR_INVALID_ARGUMENT, "no such tutorial");
		switch (step["action"]) {
		case "ADD_CARD": give(c, 4, ServerMaster.toUint(step, "value0"), 1); break;	// Gift.TYPE.CARD
		case "ADD_ITEM": give(c, 3, ServerMaster.toUint(step, "value0"), ServerMaster.toUint(step, "value1")); break;	// Gift.TYPE.ITEM
		case "END": c.account.player["isTutorialEnd"] = true; break;
		}
		return sections(c, "player");
	}
}
