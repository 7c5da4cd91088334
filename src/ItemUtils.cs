/// <summary>
/// アイテムのユーティリティ.
/// </summary>
public static class ItemUtils
{
	/// <summary>
	/// 冒険でアイテムが使えるかどうか.
	/// </summary>
	/// <returns><c>true</c> if this instance is able to use the specified master; otherwise, <c>false</c>.</returns>
	/// <param name="dungeonId">Dungeon identifier</param>
	/// <param name="floorId">Floor identifier</param>
	/// <param name="itemId">Item identifier</param>
	public static bool useItemEnabled( uint dungeonId, uint floorId, uint itemId )
	{
		DataManager				dMng = SingletonBase<DataManager>.getInstance();
		
		MasterItem				mItem		= dMng.masterItem.get( itemId );
		MasterDungeonRequireDriver	dungeonReq	= dMng.masterDungeonRequire;
		
		// ヒーローダンジョンと英雄の塔で使用不可とするアイテムの場合はfalseを返す.
		if( !dungeonReq.isHeroDungeon( dungeonId ) && !dungeonReq.isBabelHighFloor( dungeonId, floorId ) )
		{
			return	true;
		}
		
		// マスターアイテムのフラグで判定.
		return mItem.enableUseInHeroDungeon;
	}
}
