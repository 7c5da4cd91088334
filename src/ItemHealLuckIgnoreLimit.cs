/// <summary>
/// 気力上限突破する気力回復アイテム
/// </summary>
public class ItemHealLuckIgnoreLimit : ItemHealLuck {

	public ItemHealLuckIgnoreLimit (MasterItem m) : base (m) {

	}

	/// <summary>
	/// Same as ItemHealLuck.useItem except that the last addLuck argument is true. The SE, the
	/// amount and the item subtraction are unchanged, and addDirection and addUseTasks are
	/// inherited.
	/// </summary>
	protected override void useItem(AbstractData data, uint useCount, bool playingSe) {
		var character = data as PlayerCharacter;
		Sys.assert (character != null, "data is cannot cast to AbstractUnit.");

		// SE
		if (playingSe) {
			SoundManager.getInstance ().playSE (SoundDef.SE_COMMON.USE_LUCK);
		}

		// 回復.
		character.addLuck (this.getHealLuckValue(character,useCount),true,true);

		// アイテム使用.
		DataManager.getInstance().player.getMine().subItemCurrentCharacter (this.m.itemId, useCount);
	}
}
