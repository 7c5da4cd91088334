/*
 * Shows one deck slot in the deck row. It takes click and selection callbacks from init, which
 * must run before setData, and displays the deck's label. The dialog calls updateView after a
 * rename to re-read the label.
 */
using UnityEngine;

public class DeckSelectDialogDeckIcon : MonoBehaviour, IOrderChoicesCell {
	[SerializeField]
	private UIButtonCustom _button;
	[SerializeField]
	private UILabel _label;

	private DeckSelectDialog.DeckChoices _deckChoices;
	private System.Action<IOrderChoices> _onClick;
	private System.Func<IOrderChoices, bool> _isSelected;

	public bool selected {
		// Unlike the character icon, this sets the selection regardless of the button's enabled
		// state.
		set { _button.selected = value; }
	}

	public IOrderChoices orderChoices {
		get { return _deckChoices; }
	}

	public void init(System.Action<IOrderChoices> onClick, System.Func<IOrderChoices, bool> isSelected) {
		_onClick = onClick;
		_isSelected = isSelected;
	}

	public void setData(DeckSelectDialog.DeckChoices deckChoices) {
		_deckChoices = deckChoices;
		selected = _isSelected(_deckChoices);
		updateView();
	}

	public void onClick() {
		UIInteractionUtils.clickIconButtonProc(
			() => _onClick != null,
			() => _onClick(_deckChoices)
		);
	}

	public void updateView() {
		_label.text = _deckChoices.label;
	}

	void Start() {
		Sys.assert(_button != null, "button is null.");
		Sys.assert(_label != null, "label is null.");
	}
}
