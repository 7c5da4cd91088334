/// <summary>
/// Carries the id of the series whose archive popup to show.
/// </summary>
public class LostArchiveDialogPopupParam : AbstractDialogParam
{
	public LostArchiveDialogPopupParam(uint seriesId)
	{
		_seriesId = seriesId;
	}

	public uint seriesId
	{
		get { return _seriesId; }
	}

	uint _seriesId = 0;
}
