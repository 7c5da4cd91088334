/*
 * Pairs a master record fixed to HP_DOWN with a parameter object holding the HP to subtract, shown
 * as a TRAP_HP icon in a NEGATIVE frame; buff and debuff are both false.
 */
using UnityEngine;

public class MasterDungeonEventHpDownArea : AbstractMasterDungeonEvent {
	public MasterDungeonEventHpDownArea() : base(AbstractMasterDungeonEvent.EVENT_ID.HP_DOWN) {}
}

public class DungeonEventHpDownArea : AbstractDungeonEvent {
	private uint _subHpVal;

	public uint subHpVal { get { return _subHpVal; } }

	override public CockpitIconDungeonPoint.ICON_TYPE iconType						{ get { return CockpitIconDungeonPoint.ICON_TYPE.TRAP_HP; } }
	override public CockpitIconDungeonPoint.FRAME_TYPE frameType					{ get { return CockpitIconDungeonPoint.FRAME_TYPE.NEGATIVE; } }

	override public bool buff { get { return false; } }
	override public bool debuff { get { return false; } }

	public DungeonEventHpDownArea(MasterDungeonEventHpDownArea master, uint[] values) : base(master) {
		// values[0] becomes subHpVal, so at least one value is required.
		Sys.assert(values.Length >= 1, "eveParams is invalid.");
		this._subHpVal = values[0];
	}
}
