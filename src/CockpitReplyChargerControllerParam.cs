/*
 * Hands the controller the GameMainScene that onPressButton notifies.
 */
using UnityEngine;

public class CockpitReplyChargerControllerParam : AbstractPrefabParam {
	[SerializeField]
	private GameMainScene _scene;

	public GameMainScene scene {
		get { return _scene; }
	}
}
