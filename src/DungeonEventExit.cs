/*
 * Declares the exit master record and the exit parameter object, which shows a STEP_EXIT icon in
 * an OTHER frame, reads no values and is never a buff or debuff.
 */
using UnityEngine;

/// <summary>
/// 出口ダンジョンイベント
/// </summary>
public class MasterDungeonEventExit : AbstractMasterDungeonEvent {
	/// <summary>
	/// Defaults to EXIT; the escape-only master passes its own event ID through here.
	/// </summary>
	public MasterDungeonEventExit(AbstractMasterDungeonEvent.EVENT_ID eventId = AbstractMasterDungeonEvent.EVENT_ID.EXIT) : base(eventId) {}
}

/// <summary>
/// 出口ダンジョンイベントパラメータ
/// </summary>
public class DungeonEventExit : AbstractDungeonEvent {

	/// <summary>
	/// HUD上に表示するアイコンの種類
	/// </summary>
	override public CockpitIconDungeonPoint.ICON_TYPE iconType				{ get { return CockpitIconDungeonPoint.ICON_TYPE.STEP_EXIT; } }
	/// <summary>
	/// HUD上に表示する枠の種類
	/// </summary>
	override public CockpitIconDungeonPoint.FRAME_TYPE frameType			{ get { return CockpitIconDungeonPoint.FRAME_TYPE.OTHER; } }

	override public bool buff { get { return false; } }
	override public bool debuff { get { return false; } }
	public DungeonEventExit(MasterDungeonEventExit master) : base(master) {
	}
}
