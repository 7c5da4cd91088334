/*
 * One selectable cell in a group of card-type buttons. A click forwards the cell's type to the
 * controller, which calls select on each cell. The selected state changes only while the cell's
 * button is enabled.
 */
using UnityEngine;

public class BattleHandCardTypeCell : MonoBehaviour {
	[SerializeField] private BattleHandCardTypeController _controller = null;
	[SerializeField] private UIButtonCustom _button = null;
	[SerializeField] private PossessionCard.TYPE _type;

	public PossessionCard.TYPE type {
		get { return _type; }
	}

	public void onClick() {
		_controller.select(_type);
	}

	public void select(bool selected) {
		// A disabled button keeps whatever selected state it had, so it is neither highlighted nor
		// cleared by group selection.
		if(_button.enabled == true) {
			_button.selected = selected;
		}
	}

	//==============================
	// MonoBehaviourメソッド
	//==============================
	private void Start() {
		Sys.assert(_controller != null, "controller is null.");
		Sys.assert(_button != null, "button is null.");
		return;
	}
}
