/// <summary>
/// Carries the reward treasure that the reward card dialog shows.
/// </summary>
public class LostArchiveGetCardParam : AbstractDialogParam
{
	public LostArchiveGetCardParam(Treasure treasure)
	{
		_treasure = treasure;
	}

	public Treasure treasure
	{
		get { return _treasure; }
		set { _treasure = value; }
	}

	Treasure _treasure = null;
}
