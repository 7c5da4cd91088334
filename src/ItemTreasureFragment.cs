/*
 * Treasure-chest fragment item: using it only subtracts useCount from the current character's
 * stock.
 */
using UnityEngine;

public class ItemTreasureFragment : AbstractItem {
	public ItemTreasureFragment( MasterItem m ) : base( m ) {}

	public uint numOfComplete {
		// effectParams[0] is cast to uint, so a negative cell would wrap to a huge count.
		get { return (uint)m.effectParams[0]; }
	}

	override protected void useItem( AbstractData data, uint useCount, bool playingSe ) {
		//宝箱パーツは現状フレンド用には表示されないが、もしも汎用処理だとしても他プレイヤーのアイテムは使用できないので注意
		DataManager.getInstance().player.getMine().subItemCurrentCharacter( m.itemId, useCount );
	}
}
