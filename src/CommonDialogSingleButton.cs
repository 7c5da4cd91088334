/*
 * Base one-button dialog. initDialog fills the title, content and button labels from the param. A
 * click passes the param's button to the shared button handling, with a guard that is true only
 * while the dialog is not closed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*
	ユーザーへの報告に使用できるUIDialog。
	タイトル、メッセージ、ボタン１つ。
*/
public class CommonDialogSingleButton : AbstractDialog<ICommonDialogSingleButtonParam> {
	[SerializeField]
	UILabel _labelTitle;
	[SerializeField]
	UILabel _labelContent;
	[SerializeField]
	UILabel _labelButton;

	protected string content { get { return _labelContent.text; } }

	public void onClick() {
		buttonCallbackProc(
			() => { return !closed; },
			param.button
		);
	}

	protected override IEnumerator initDialog() {
		updateLabels();
		yield return null;
	}

	public void updateLabels() {
		// With no param, the labels keep whatever text they already had.
		if (param == null) {
			return;
		}
		setLabel(_labelTitle, param.titleLabel);
		setLabel(_labelContent, param.contentLabel);
		setLabel(_labelButton, param.button);
	}
}
