/*
 * Shows the current player character's dungeon floor id in a label, set once in Start, which waits
 * until something enables the component.
 */
using UnityEngine;

public class CockpitDungeonFloorController : MonoBehaviour {
	[SerializeField]
	UILabel _floorLabel;

	void Awake() {
		enabled = false;
	}

	// Use this for initialization
	void Start () {
        Sys.assert(_floorLabel != null, "Floor Label is null.");

        _floorLabel.text = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter().dungeon.floorId.ToString();
	}
}
