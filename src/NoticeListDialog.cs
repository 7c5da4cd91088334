/*
 * Hosts the notice list UI as a dialog; closeDialog exposes close to the UI's back action.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// お知らせ一覧ダイアログ
/// </summary>
public class NoticeListDialog : AbstractDialog<NoticeListDialogParam> {

	[SerializeField]
	private NoticeListDialogUI _ui = null;

	public bool closeDialog() {
		return close();
	}

	protected override void onEnd()	{
		base.onEnd();
		_ui.end();
	}

	protected override IEnumerator initDialog() {
		Sys.assert(_ui != null, "ui is null.");

		_ui.init();
		// When the UI leaves INIT, its centre object's panel depth goes one above the dialog's
		// last panel.
		_ui.setExitCallback(NoticeUI.STATE.INIT, () => {
			_ui.centerObj.setPanelDepth(uiPanels.Last().depth + 1);
		});

		yield break;
	}
}
