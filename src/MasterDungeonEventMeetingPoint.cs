/*
 * Master record fixed to the MEETING_POINT event ID, adding no other state.
 */
using UnityEngine;

/// <summary>
/// 集合ポイントダンジョンイベント
/// </summary>
public class MasterDungeonEventMeetingPoint : AbstractMasterDungeonEvent {
	public MasterDungeonEventMeetingPoint() : base(AbstractMasterDungeonEvent.EVENT_ID.MEETING_POINT) {}
}
