/// <summary>
/// Treasure content data: name, icon name, treasure type, plate name and price.
/// </summary>
public interface ITreasureContent
{
	string				name			{ get; }
	string				iconName		{ get; }
	Treasure.TYPE		treasureType	{ get; }
	string				plateName		{ get; }
	uint				price			{ get; }
}
