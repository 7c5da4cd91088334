/*
 * Pairs a master record fixed to LUCK_DOWN with a parameter object holding the luck reduction,
 * shown as a TRAP_LUCK icon in a NEGATIVE frame; buff and debuff are both false.
 */
using UnityEngine;

public class MasterDungeonEventLuckDownArea : AbstractMasterDungeonEvent {
	public MasterDungeonEventLuckDownArea() : base(AbstractMasterDungeonEvent.EVENT_ID.LUCK_DOWN) {}
}

public class DungeonEventLuckDownArea : AbstractDungeonEvent {
	private uint _luckDownVal;

	public uint luckDownVal { get { return _luckDownVal; } }
	
	override public CockpitIconDungeonPoint.ICON_TYPE iconType						{ get { return CockpitIconDungeonPoint.ICON_TYPE.TRAP_LUCK; } }
	override public CockpitIconDungeonPoint.FRAME_TYPE frameType					{ get { return CockpitIconDungeonPoint.FRAME_TYPE.NEGATIVE; } }

	override public bool buff { get { return false; } }
	override public bool debuff { get { return false; } }

	public DungeonEventLuckDownArea(MasterDungeonEventLuckDownArea master, uint[] values) : base(master) {
		// values[0] becomes luckDownVal, so at least one value is required.
		Sys.assert(values.Length >= 1, "eveParams is invalid.");
		this._luckDownVal = values[0];
	}
}
