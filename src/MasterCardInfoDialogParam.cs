/// <summary>
/// Carries the card for the card info dialog and an optional callback passed to the base's end
/// handler.
/// </summary>
public class MasterCardInfoDialogParam : AbstractDialogParam
{
	public MasterCardInfoDialogParam(MasterCard masterCard, global::System.Action onEnd = null)
	{
		_masterCard = masterCard;
		_onEnd = onEnd;
	}

	public MasterCard masterCard
	{
		get { return _masterCard; }
		set { _masterCard = value; }
	}

	MasterCard _masterCard = null;
}
