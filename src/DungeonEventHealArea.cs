/*
 * Pairs a master record fixed to HEAL_AREA with a parameter object holding the heal amount, shown
 * as a HEAL_HP icon in a POSITIVE frame and never flagged as buff or debuff.
 */
using UnityEngine;

public class MasterDungeonEventHealArea : AbstractMasterDungeonEvent {
	public MasterDungeonEventHealArea() : base(AbstractMasterDungeonEvent.EVENT_ID.HEAL_AREA) {}
}

public class DungeonEventHealArea : AbstractDungeonEvent {
	private uint _healVal;

	public uint healVal { get { return _healVal; } }

	override public CockpitIconDungeonPoint.ICON_TYPE iconType						{ get { return CockpitIconDungeonPoint.ICON_TYPE.HEAL_HP; } }
	override public CockpitIconDungeonPoint.FRAME_TYPE frameType					{ get { return CockpitIconDungeonPoint.FRAME_TYPE.POSITIVE; } }

	override public bool buff { get { return false; } }
	override public bool debuff { get { return false; } }

	public DungeonEventHealArea(MasterDungeonEventHealArea master, uint[] values) : base(master) {
		// values[0] becomes healVal, so at least one value is required.
		Sys.assert(values.Length >= 1, "eveParams is invalid.");
		this._healVal = values[0];
	}
}
