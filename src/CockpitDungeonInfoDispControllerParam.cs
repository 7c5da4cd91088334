/*
 * Parameter type accepted by the dungeon info display's setParam; it adds no members of its own.
 */
using UnityEngine;

public class CockpitDungeonInfoDispControllerParam : AbstractPrefabParam {
    public CockpitDungeonInfoDispControllerParam() {
    }
}
