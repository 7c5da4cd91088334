/// <summary>
/// Found treasure that pairs an ITreasureContent with its Treasure.TYPE.
/// </summary>
public interface IFoundTreasureContent
{
	ITreasureContent treasure	{ get; }
	Treasure.TYPE treasureType	{ get; }
}
