// Part of the game server's stand-in (see GameServer.cs): card/use. The card that the current
// character plays goes with it as its "cardEffect" (PlayerDungeonPlay reads its "card": uid and
// cardId), so that a dungeon taken up again while a card was at work finds the card it played.
using System.Collections.Generic;

public partial class ServerState
{
	ApiResult useCard(Call c)
	{
		uint uid = c.getUint("uid");
		if (!holdsCard(c, uid)) return error(GameServer.ERROR_INVALID_ARGUMENT, "card not possessed");
		// a held or found card names its card id; the cards every player has are their own id (CardFactory.createUniques)
		Dictionary<string, object> card = findCard(c, uid) ?? findTemp(c, "tempCards", "uid", uid);
		Dictionary<string, object> ch = current(c);
		if (ch != null) ch["cardEffect"] = new Dictionary<string, object> { { "card", new Dictionary<string, object> { { "uid", uid }, { "cardId", card == null ? uid : num(card, "cardId") } } } };
		return dungeonAnswer(c, false);
	}
}
