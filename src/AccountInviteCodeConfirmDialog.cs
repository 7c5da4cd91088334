/*
 * Shows an invite code, the used invite count against its maximum, a notes text and a stone icon.
 * The dialog parameter and the locale master supply the labels, which are filled once when the
 * dialog initialises. The copy button puts the code on the clipboard, and the OK button closes the
 * dialog.
 */
using System.Collections;
using UnityEngine;

public class AccountInviteCodeConfirmDialog : AbstractDialog<AccountInviteCodeConfirmDialogParam>
{
	[SerializeField]
	private UILabel _inviteCode;

	[SerializeField]
	private UILabel _inviteCount;

	[SerializeField]
	private UILabel _notes;

	[SerializeField]
	private TreasureImage _stoneIcon;

	public void onClickCopy()
	{
		UIInteractionUtils.clickDecideButtonProc(() => true, delegate
		{
			// Copies the code held in the parameter, not the label's text.
			SingletonBase<ClipBoardManager>.getInstance().setText(param.inviteCode);
		}, null, SoundDef.SE_COMMON.TOUCH_SWITCH_COMPLETE, SoundDef.SE_COMMON.TOUCH_SWITCH_NONE, SoundDef.SE_COMMON.TOUCH_SWITCH_NONE);
	}

	public void onClickOk()
	{
		UIInteractionUtils.clickDecideButtonProc(() => close(), null, null, SoundDef.SE_COMMON.TOUCH_SWITCH_COMPLETE, SoundDef.SE_COMMON.TOUCH_SWITCH_NONE, SoundDef.SE_COMMON.TOUCH_SWITCH_NONE);
	}

	protected override IEnumerator initDialog()
	{
		Sys.assert(_inviteCode != null, "inviteCode is null.");
		Sys.assert(_inviteCount != null, "inviteCount is null.");
		Sys.assert(_notes != null, "notes is null.");
		Sys.assert(_stoneIcon != null, "stoneIcon is null.");
		MasterLocaleDriver ml = SingletonBase<DataManager>.getInstance().masterLocale;
		// Invites count as complete once the count reaches the maximum. So 3 of 3, or 4 of 3,
		// picks the complete texts, and 2 of 3 picks the in-progress ones.
		bool isSucceed = param.inviteCount >= param.inviteCountMax;
		_inviteCode.text = param.inviteCode;
		// The max placeholder is filled first and the count placeholder second, in whichever
		// locale text was chosen.
		_inviteCount.text = UIFormat.replaceCount(UIFormat.replaceCountMax(ml.get((!isSucceed) ? LocaleDef.ACCOUNT_INVITE.MODAL_INVITE_TEXT_1_2 : LocaleDef.ACCOUNT_INVITE.MODAL_INVITE_COMPLETE_TEXT_1_2).msg, param.inviteCountMax), param.inviteCount);
		_notes.text = ml.get((!isSucceed) ? LocaleDef.ACCOUNT_INVITE.MODAL_INVITE_TEXT_7_1 : LocaleDef.ACCOUNT_INVITE.MODAL_INVITE_COMPLETE_TEXT_7_1).msg;
		_stoneIcon.set(new Stone(), AbstractTreasureImage.IMAGE_SIZE.MIDDLE);
		yield break;
	}
}
