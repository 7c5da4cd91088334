/*
 * Empty parameter type that adds no members to AbstractPrefabParam.
 */
using UnityEngine;

public class AvatarUICenterObjectParam : AbstractPrefabParam {
}
