/// <summary>
/// Wraps the mask of INFO entries that CockpitInfoDialog.initDialog enables; isEnabled tests one
/// entry at a time.
/// </summary>
public class CockpitInfoDialogParam : AbstractDialogParam
{
	private EnumBit32<CockpitInfoDialog.INFO> _enables = new EnumBit32<CockpitInfoDialog.INFO>();

	public CockpitInfoDialogParam(EnumBit32<CockpitInfoDialog.INFO> enables)
	{
		_enables = enables;
	}

	public bool isEnabled(CockpitInfoDialog.INFO info)
	{
		return _enables.isUp(info);
	}
}
