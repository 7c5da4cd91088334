/*
 * Master record for the ENEMY event ID whose stop type is FORCE, like the trap master's.
 */
using UnityEngine;

/// <summary>
/// 敵ダンジョンイベント
/// </summary>
public class MasterDungeonEventEnemy : AbstractMasterDungeonEvent {
	override public AbstractMasterDungeonEvent.STOP_TYPE stopType { get { return AbstractMasterDungeonEvent.STOP_TYPE.FORCE; } }

	public MasterDungeonEventEnemy() : base(AbstractMasterDungeonEvent.EVENT_ID.ENEMY) {}
}
