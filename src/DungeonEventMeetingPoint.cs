/*
 * Rally-point parameter object that shows a RALLY icon in an OTHER frame, ignores its values and
 * is never reported as a buff or debuff.
 */
using UnityEngine;

/// <summary>
/// 集合ポイントダンジョンイベントパラメータ
/// </summary>
public class DungeonEventMeetingPoint : AbstractDungeonEvent {
	
	override public CockpitIconDungeonPoint.ICON_TYPE iconType				{ get { return CockpitIconDungeonPoint.ICON_TYPE.RALLY; } }
	override public CockpitIconDungeonPoint.FRAME_TYPE frameType			{ get { return CockpitIconDungeonPoint.FRAME_TYPE.OTHER; } }

	override public bool buff { get { return false; } }
	override public bool debuff { get { return false; } }
	public DungeonEventMeetingPoint(MasterDungeonEventMeetingPoint master, uint[] values) : base(master) {
	}
}
