/*
 * Master record fixed to the RANDOM event ID, with no other state.
 */
using UnityEngine;

/// <summary>
/// ランダムダンジョンイベント
/// </summary>
public class MasterDungeonEventRandom : AbstractMasterDungeonEvent {

	public MasterDungeonEventRandom() : base(AbstractMasterDungeonEvent.EVENT_ID.RANDOM) {}
}
