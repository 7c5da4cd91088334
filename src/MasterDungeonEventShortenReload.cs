// 再使用をショートカットするを.
public class MasterDungeonEventShortenReload : AbstractMasterDungeonEvent {
	public MasterDungeonEventShortenReload() : base(EVENT_ID.SHORTEN_RELOAD) {
	}
}

/// <summary>
/// The runtime event built from the master above, drawn with the reload-heal icon in a positive
/// frame and granting neither buff nor debuff.
/// </summary>
public class DungeonEventShortenReload : AbstractDungeonEvent {
	uint _turn;

	public DungeonEventShortenReload(MasterDungeonEventShortenReload master, uint[] values) : base(master) {
		Sys.assert(values.Length >= 1, "values is invalid.");

		// Only the first value is kept and exposed through turn; any further values are ignored.
		_turn = values[0];
	}


	public uint turn { get { return _turn; } }


	public override CockpitIconDungeonPoint.ICON_TYPE iconType { get { return CockpitIconDungeonPoint.ICON_TYPE.HEAL_RELOAD; } }
	public override CockpitIconDungeonPoint.FRAME_TYPE frameType { get { return CockpitIconDungeonPoint.FRAME_TYPE.POSITIVE; } }
	public override bool buff { get { return false; } }
	public override bool debuff { get { return false; } }
}
