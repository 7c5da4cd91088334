/*
 * Three-button dialog. initDialog copies the title, content and three button labels from the
 * param, then applies each button param's state to its button. Each click handler passes its own
 * button param to the shared handler, guarded to act only while the dialog is not closed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*
	CommonDialogThreeButtonでユーザーへの報告に使用できるUIDialog。
	タイトル、コンテント、３つのボタン
*/
public class CommonDialogThreeButton : AbstractDialog<ICommonDialogThreeButtonParam> {
	[SerializeField]
	UILabel _labelTitle;
	[SerializeField]
	UILabel _labelContent;
	[SerializeField]
	UILabel _labelLeftButton;
	[SerializeField]
	UIButtonCustom _leftButton;
	[SerializeField]
	UILabel _labelCenterButton;
	[SerializeField]
	UIButtonCustom _centerButton;
	[SerializeField]
	UILabel _labelRightButton;
	[SerializeField]
	UIButtonCustom _rightButton;

	public void onClickLeftButton() {
		buttonCallbackProc(
			() => { return !closed; },
			param.leftButton
		);
	}

	public void onClickCenterButton() {
		buttonCallbackProc(
			() => { return !closed; },
			param.centerButton
		);
	}

	public void onClickRightButton() {
		buttonCallbackProc(
			() => { return !closed; },
			param.rightButton
		);
	}

	protected override IEnumerator initDialog() {
		// Labels are set before button state. The param must be set here, because neither method
		// checks it for null.
		updateLabels();
		updateButtonState();
		yield break;
	}

	public void updateLabels() {
		setLabel(_labelTitle, param.titleLabel);
		setLabel(_labelContent, param.contentLabel);
		setLabel(_labelLeftButton, param.leftButton);
		setLabel(_labelCenterButton, param.centerButton);
		setLabel(_labelRightButton, param.rightButton);
	}

	public void updateButtonState() {
		setButtonState(_leftButton, param.leftButton);
		setButtonState(_centerButton, param.centerButton);
		setButtonState(_rightButton, param.rightButton);
	}
}
