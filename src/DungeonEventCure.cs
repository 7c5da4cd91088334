/*
 * Pairs a master record fixed to the CURE event ID with a parameter object that stores values[0]
 * as turn and shows a CARE_DEBUF icon in a POSITIVE frame, never flagged as buff or debuff.
 */
using UnityEngine;

/// <summary>
/// キャンセル系ダンジョンイベント
/// </summary>
public class MasterDungeonEventCure : AbstractMasterDungeonEvent {
	public MasterDungeonEventCure() : base(AbstractMasterDungeonEvent.EVENT_ID.CURE) {}
}

/// <summary>
/// キャンセル系ダンジョンイベントパラメータ
/// </summary>
public class DungeonEventCure : AbstractDungeonEvent {
	private uint _turn;

	/// <summary>
	/// 効果値
	/// </summary>
	public uint			turn			{ get { return _turn; } }
	/// <summary>
	/// HUD上に表示するアイコンの種類
	/// </summary>
	override public CockpitIconDungeonPoint.ICON_TYPE iconType				{ get { return CockpitIconDungeonPoint.ICON_TYPE.CARE_DEBUF; } }
	/// <summary>
	/// HUD上に表示する枠の種類
	/// </summary>
	override public CockpitIconDungeonPoint.FRAME_TYPE frameType			{ get { return CockpitIconDungeonPoint.FRAME_TYPE.POSITIVE; } }

	override public bool buff { get { return false; } }
	override public bool debuff { get { return false; } }

	public DungeonEventCure(MasterDungeonEventCure master, uint[] values) : base(master) {
		// At least one value is required because values[0] becomes turn; extra values are ignored.
		Sys.assert(values.Length >= 1, "values is invalid.");
		this._turn = values[0];
	}
}
