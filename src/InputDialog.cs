/*
 * Shows a title, a message and one text field filled from an InputDialogParam, then reports back
 * when it closes. Deciding hands the typed text to the param's setText, and any other close also
 * fires the param's onCancel.
 */
using System;
using System.Collections;
using UnityEngine;

// 入力ダイアログ
public class InputDialog : AbstractDialog<InputDialogParam> {
	//----------------------------------
	// public methods
	//----------------------------------
	public void	onClickDecide() {
		// Calls base.close directly and skips this class's close override, so onCancel is not
		// fired when the user confirms.
		UIInteractionUtils.clickDecideButtonProc(
			() => {
				return base.close(() => {
					param.setText(_input.value);
				});
			}
		);
	}

	public void	onClickPaste() {
	}

	//----------------------------------
	// protected methods
	//----------------------------------
	protected override IEnumerator	initDialog() {
		Sys.assert(_title != null, "title is null.");
		Sys.assert(_content != null, "content is null.");
		Sys.assert(_input != null, "input is null.");

		_title.text							= param.title;
		_content.text						= param.content;

		// The placeholder and the current value both start as the default label, so deciding
		// without typing returns that label.
		_input.defaultText					= param.defaultLabel;
		_input.value						= param.defaultLabel;
		_input.characterLimit				= param.characterLimit;
		_input.label.maxLineCount			= param.maxLineCount;

		yield break;
	}

	protected override bool	close(Action callback = null) {
		return base.close(() => {
			// キャンセル時に追加で.
			callCallback(callback);
			callCallback(param.onCancel);
		});
	}

	//----------------------------------
	// private params
	//----------------------------------
	[SerializeField]
	UILabel							_title				= null;
	[SerializeField]
	UILabel							_content			= null;
	[SerializeField]
	UIInput							_input				= null;
}
