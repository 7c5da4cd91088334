/// <summary>
/// Master lost record that is also treasure content: ids, category, type, search rate, description
/// and image name.
/// </summary>
public interface IMasterLost : IMasterData, ITreasureContent
{
	uint			lostId { get; }
	MasterLostDriver.CATEGORY	category { get; }
	MasterLostDriver.LOST_TYPE	lostType { get; }
	uint			seriesId { get; }
	float			searchRate { get; }

	string			desc { get; }
	string			imageName { get; }
}
