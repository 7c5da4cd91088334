/// <summary>
/// Uses require a PlayerCharacter target. Each use stamps the character's retry-enable time with
/// the current time and removes the used count from the current character's items.
/// </summary>
public class ItemDungeonRetry : AbstractItem {

	public ItemDungeonRetry (MasterItem m) : base(m) {
	}

	protected override void useItem(AbstractData data, uint useCount, bool playingSe) {
		// データ.
		var characterDungeon = data as PlayerCharacter;
		Sys.assert (characterDungeon != null, "data is cannot cast to CharacterDungeon.");

		// 現在日時を入れる.
		characterDungeon.setCurrentTimeToEnableRetryTime();

		// アイテム使用.
		DataManager.getInstance().player.getMine().subItemCurrentCharacter (this.m.itemId, useCount);
	}
}
