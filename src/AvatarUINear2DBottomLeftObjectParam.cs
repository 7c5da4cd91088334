/*
 * Empty marker type that the bottom-left object's setParam casts to before applying localPosition.
 */
using UnityEngine;

public class AvatarUINear2DBottomLeftObjectParam : AbstractPrefabParam {
}
