/// <summary>
/// Carries the invite code and the used and maximum invite counts into the invite confirm dialog.
/// All three are set once in the constructor and are read-only afterwards.
/// </summary>
public class AccountInviteCodeConfirmDialogParam : AbstractDialogParam
{
	private string _inviteCode = string.Empty;

	private uint _inviteCount;

	private uint _inviteCountMax;

	public string inviteCode
	{
		get
		{
			return _inviteCode;
		}
	}

	public uint inviteCount
	{
		get
		{
			return _inviteCount;
		}
	}

	public uint inviteCountMax
	{
		get
		{
			return _inviteCountMax;
		}
	}

	public AccountInviteCodeConfirmDialogParam(string inviteCode, uint inviteCount, uint inviteCountMax)
	{
		_inviteCode = inviteCode;
		_inviteCount = inviteCount;
		_inviteCountMax = inviteCountMax;
	}
}
