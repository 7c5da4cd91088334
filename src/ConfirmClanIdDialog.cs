/// <summary>
/// A single-button dialog whose copy handler puts its content text on the clipboard through the
/// shared manager.
/// </summary>
public class ConfirmClanIdDialog : CommonDialogSingleButton {
	public void onClickCopy() {
		UIInteractionUtils.clickDecideButtonProc(
			() => {
				return true;
			},
			() => {
				ClipBoardManager m = SingletonBase<ClipBoardManager>.getInstance();
				m.setText(content);
			}
		);
	}
}
