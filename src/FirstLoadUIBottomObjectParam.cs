/*
 * Parameter type for the bottom message prefab; declares nothing beyond its base.
 */
using UnityEngine;

public class FirstLoadUIBottomObjectParam : AbstractPrefabParam {
}
