/*
 * Supplies the box prefab path to AbstractGachaObject's shared load and destroy flow.
 */
using UnityEngine;

public class GachaBox : AbstractGachaObject {
	
	protected override PathDef.TYPE pathType {
		get { return PathDef.TYPE.GACHA_BOX; }
	}
	protected override string objPath {
		get { return "gacha_box_01"; }
	}
}
