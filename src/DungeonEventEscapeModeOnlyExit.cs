/*
 * Exit parameter object that differs from DungeonEventExit only in showing the
 * ESCAPE_MODE_ONLY_EXIT icon; it accepts only the escape-only master.
 */
using UnityEngine;

/// <summary>
/// 脱出限定出口ダンジョンイベントパラメータ
/// </summary>
public class DungeonEventEscapeModeOnlyExit : DungeonEventExit {
	override public CockpitIconDungeonPoint.ICON_TYPE iconType				{ get { return CockpitIconDungeonPoint.ICON_TYPE.ESCAPE_MODE_ONLY_EXIT; } }

	public DungeonEventEscapeModeOnlyExit(MasterDungeonEventEscapeModeOnlyExit master) : base(master) {
	}
}
