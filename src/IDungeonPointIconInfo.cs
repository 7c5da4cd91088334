/// <summary>
/// Read-only description of a dungeon point icon: icon type, three sub-icons, frame type, label,
/// and enabled, buff and debuff flags.
/// </summary>
public interface IDungeonPointIconInfo
{
	CockpitIconDungeonPoint.ICON_TYPE iconType { get; }
	CockpitIconDungeonPoint.LEFT_BOTTOM_ICON leftBottomIcon { get; }
	CockpitIconDungeonPoint.RIGHT_TOP_ICON rightTopIcon { get; }
	CockpitIconDungeonPoint.CENTER_BOTTOM_ICON centerBottomIcon { get; }
	CockpitIconDungeonPoint.FRAME_TYPE frameType { get; }
	string label { get; }
	bool isEnabled { get; }
	bool buff { get; }
	bool debuff { get; }
}
