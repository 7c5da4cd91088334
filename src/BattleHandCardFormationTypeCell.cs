/*
 * One selectable cell in a group of formation-type buttons. A click passes the cell's
 * inspector-set type to the controller, which calls select on every non-null cell in its list, so
 * the cell whose type matches shows as selected.
 */
using UnityEngine;

public class BattleHandCardFormationTypeCell : MonoBehaviour {
	[SerializeField] private BattleHandCardFormationTypeController _controller = null;
	[SerializeField] private UIButtonCustom _button = null;
	[SerializeField] private MasterFormationCard.FORMATION_TYPE _type;

	public MasterFormationCard.FORMATION_TYPE type {
		get { return _type; }
	}

	public void onClick() {
		// The cell does not highlight itself; the controller decides, so exactly the matching
		// cells end up selected.
		_controller.select(_type);
	}

	public void select(bool selected) {
		_button.selected = selected;
	}

	//==============================
	// MonoBehaviourメソッド
	//==============================
	private void Start() {
		// Start only checks the inspector wiring and changes no state.
		Sys.assert(_controller != null, "controller is null.");
		Sys.assert(_button != null, "button is null.");
		return;
	}
}
