/*
 * Cockpit prefab that groups the dungeon floor and time displays and exposes them through
 * read-only properties. It adds no buttons to either cockpit, returning null for both button
 * arrays. setParam only moves it to the local position carried by a
 * CockpitDungeonInfoDispControllerParam and ignores other parameter types. Start asserts both
 * child controllers are assigned.
 */
using UnityEngine;

public class CockpitDungeonInfoDispController : AbstractPrefab, IBattleCockpitPrefab, IGameMainCockpitPrefab {
	[SerializeField]
	CockpitDungeonFloorController _dungeonFloorCtrl;

	[SerializeField]
	CockpitDungeonTimeController _dungeonTimeCtrl;

    public CockpitDungeonFloorController dungeonFloorCtrl { get { return _dungeonFloorCtrl; } }
    public CockpitDungeonTimeController dungeonTimeCtrl { get { return _dungeonTimeCtrl; } }

    #region IBattleCockpitPrefab
    public BattleCockpit.Button[] battleCockpitButtons { get { return null; } }
    #endregion // IBattleCockpitPrefab

    #region IGameMainCockpitPrefab
    public GameMainCockpit.Button[] gameMainCockpitButtons { get { return null; } }
    #endregion // IGameMainCockpitPrefab

    #region AbstractPrefab
    public override void setParam(AbstractPrefabParam prefabParam) {
        CockpitDungeonInfoDispControllerParam param = prefabParam as CockpitDungeonInfoDispControllerParam;
        if (param == null) {
            return;
        }

        transform.localPosition = param.localPosition;
    }
    #endregion // AbstractPrefab

    // Use this for initialization
	void Start () {
        Sys.assert(_dungeonFloorCtrl != null, "dungeonFloorCtrl is null.");
        Sys.assert(_dungeonTimeCtrl != null, "dungeonTimeCtrl is null.");
	}
}
