/*
 * A choice button in a question dialog that shows one choice's text and reports its index to the
 * owning dialog when clicked.
 */
using UnityEngine;

public class QuestionChoiceDialogButton : MonoBehaviour {
	[SerializeField]
	private QuestionChoiceDialog _dialog;
	[SerializeField]
	private UILabel _label;
	[SerializeField]
	private UILabel _voteLabel;
	private QuestionChoice _choice;

	public void setChoiceInfo(QuestionChoice choice) {
		_label.text = choice.getChoiceText();
		_choice = choice;
	}


	public void onClick() {
		// Once the dialog is marked as touched, further clicks are ignored, so only the first
		// choice counts.
		if(_dialog.touched) {
			return;
		}
		
		// The index must be set before onClickButton, which acts on the chosen index.
		_dialog.setQuestionChoiceIndex(_choice.index);
		_dialog.onClickButton();
	}

	void Start() {
		Sys.assert(_dialog != null, "dialog is null.");
		Sys.assert(_label != null, "label is null.");
		Sys.assert(_voteLabel != null, "vote label is null.");
	}
}
