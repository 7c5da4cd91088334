/*
 * Prefab parameter type for the archive center object. It holds no data.
 */
using UnityEngine;

public class LostArchiveUICenterObjectParam : AbstractPrefabParam {
	public LostArchiveUICenterObjectParam() : base() {}
}
