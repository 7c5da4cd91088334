/*
 * Pairs a master record fixed to LUCK_UP with a parameter object holding the luck increase, shown
 * as a HEAL_LUCK icon in a POSITIVE frame; buff and debuff are both false.
 */
using UnityEngine;

public class MasterDungeonEventLuckUpArea : AbstractMasterDungeonEvent {
	public MasterDungeonEventLuckUpArea() : base(AbstractMasterDungeonEvent.EVENT_ID.LUCK_UP) {}
}

public class DungeonEventLuckUpArea : AbstractDungeonEvent {
	private uint _luckUpVal;

	public uint luckUpVal { get { return _luckUpVal; } }
	
	override public CockpitIconDungeonPoint.ICON_TYPE iconType						{ get { return CockpitIconDungeonPoint.ICON_TYPE.HEAL_LUCK; } }
	override public CockpitIconDungeonPoint.FRAME_TYPE frameType					{ get { return CockpitIconDungeonPoint.FRAME_TYPE.POSITIVE; } }

	override public bool buff { get { return false; } }
	override public bool debuff { get { return false; } }

	public DungeonEventLuckUpArea(MasterDungeonEventLuckUpArea master, uint[] values) : base(master) {
		// values[0] becomes luckUpVal, so at least one value is required.
		Sys.assert(values.Length >= 1, "eveParams is invalid.");
		this._luckUpVal = values[0];
	}
}
