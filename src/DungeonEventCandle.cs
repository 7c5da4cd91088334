/*
 * Declares the candle event's master record and its parameter object, which shows a LAMP icon in
 * an OTHER frame and is never a buff or debuff.
 */
using UnityEngine;

public class MasterDungeonEventCandle : AbstractMasterDungeonEvent {
	public MasterDungeonEventCandle() : base(AbstractMasterDungeonEvent.EVENT_ID.CANDLE_EVNENT) {}
}

public class DungeonEventCandle : AbstractDungeonEvent {
	
	override public CockpitIconDungeonPoint.ICON_TYPE iconType						{ get { return CockpitIconDungeonPoint.ICON_TYPE.LAMP; } }
	override public CockpitIconDungeonPoint.FRAME_TYPE frameType					{ get { return CockpitIconDungeonPoint.FRAME_TYPE.OTHER; } }

	override public bool buff { get { return false; } }
	override public bool debuff { get { return false; } }

	/// <summary>
	/// values is accepted but not read.
	/// </summary>
	public DungeonEventCandle(MasterDungeonEventCandle master, uint[] values) : base(master) {
		
	}
}
