/*
 * Supplies the background prefab path to AbstractGachaObject's shared load and destroy flow.
 */
using UnityEngine;

public class GachaBg : AbstractGachaObject {

	protected override PathDef.TYPE pathType {
		get { return PathDef.TYPE.GACHA_FIELD; }
	}
	protected override string objPath {
		get { return "gacha_bg_01"; }
	}
}
