/*
 * Serialized link from the skip-button prefab to its owning FirstLoadUI.
 */
using UnityEngine;

public class FirstLoadUITopRightObjectParam : AbstractPrefabParam {
	[SerializeField]
	private FirstLoadUI _ui = null;

	public FirstLoadUI ui {
		get { return _ui; }
	}
}
