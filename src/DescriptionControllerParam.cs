/*
 * Adds the UI root that DescriptionController.setParam anchors its frame's left and right sides
 * to.
 */
using UnityEngine;

public class DescriptionControllerParam : AbstractPrefabParam {
	[SerializeField]
	private UIRoot _uiRoot;

	public UIRoot uiRoot {
		get { return _uiRoot; }
	}
}
