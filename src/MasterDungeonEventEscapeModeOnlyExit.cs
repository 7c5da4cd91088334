/*
 * Exit master that passes ESCAPE_MODE_ONLY_EXIT instead of the default EXIT event ID.
 */
using UnityEngine;

/// <summary>
/// 脱出限定出口ダンジョンイベント
/// </summary>
public class MasterDungeonEventEscapeModeOnlyExit : MasterDungeonEventExit {

	public MasterDungeonEventEscapeModeOnlyExit() : base(AbstractMasterDungeonEvent.EVENT_ID.ESCAPE_MODE_ONLY_EXIT) {}

}
